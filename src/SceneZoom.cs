/*
 * Holds one integer scale value set on a scene object.
 */
using UnityEngine;

public class SceneZoom: MonoBehaviour
{
    public int scale;
}
