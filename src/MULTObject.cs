// Sprite object that a MULT cut-scene creates under "Things" when a frame names an object the
// location lacks; a ThingObject, so it is depth-sorted like the other things.
public class MULTObject : ThingObject
{
}
