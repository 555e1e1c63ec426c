/*
 * Scrolls a smoke material: each update passes a y offset that cycles 0..1 about every 67 seconds,
 * a z layer that cycles 0..32 every 250 seconds, and the sprite's alpha so fades carry over.
 */
using UnityEngine;

public class UISmoke : UIControl {
	public UISmoke() {

	}
	private const float zSpeed = 0.004f;
	private const float ySpeed = 0.015f;
	private const int depth = 32;
	
	public override void SceneObjectUpdate ()
	{
		base.SceneObjectUpdate ();

		float z = Time.realtimeSinceStartup * zSpeed;
		z -= (int)z;
		z *= depth;
		float y = Time.realtimeSinceStartup * ySpeed;
		y -= (int)y;		

		Vector4 offset = new Vector4(0, -y, 0, z);
		SpriteRenderer(true).material.SetVector("_Offset", offset);
		Vector4 color = new Vector4(1.0f, 1.0f, 1.0f, SpriteRenderer(true).color.a);
		SpriteRenderer(true).material.SetVector("_Color2", color);
    }
}
