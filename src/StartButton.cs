/*
 * Button that consumes every tap and does nothing else.
 */
using UnityEngine;

[AddComponentMenu("QuestEditor/Menus/StartButton")]
public class StartButton : UIControl
{
    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        return true;
    }
}
