/*
 * Per-screen scroll amount and timer speed, both read by Credits.
 */
using UnityEngine;

public class CreditsScreen : UIControl 
{
	public float	scroll = 0.0f;
	public float	frameRate = 0.5f;
}
