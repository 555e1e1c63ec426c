/*
 * Stores the two end points an animated object is moved along.
 */
using UnityEngine;

public class AnimateLine : MonoBehaviour {

	public Vector2 pointOne, pointTwo;

}
