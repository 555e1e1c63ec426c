/*
 * Scene item that caches its renderers and maps SetZ onto the renderer's sorting order. It swaps
 * sprites on mouse enter and exit when replacement sprites are assigned. It computes a
 * bottom-centre point from its sprite bounds and draws a debug line down from it every frame.
 */
using UnityEngine;

/// <summary>
/// Вещи сцены
/// </summary>
public class ThingObject : SceneObject
{

	SpriteRenderer render;
	public Renderer renderer;
	
	public Sprite MouseEnter;
	public Sprite MouseExit;

	Vector2 bottomPos = new Vector2();

	public override void SceneObjectInitialize()
	{
		base.SceneObjectInitialize();
		renderer = GetComponent<Renderer>();
		render = gameObject.GetComponent<SpriteRenderer>();
	}

	public override void SetZ(int index)
	{
		if (null != renderer) {
			renderer.sortingOrder = index;
		}
	}

	/// <summary>
	/// Returns 1 when there is no renderer.
	/// </summary>
	public int GetZ() => null != renderer ? renderer.sortingOrder : 1;

	public override Vector2 GetBottomPos()
	{
		
		if (bottomPosition != null)
			return bottomPosition.position;
		
		// Without a SpriteRenderer or a sprite, the last computed point is returned, which starts
		// at zero.
		if (render == null) 
		{
			return bottomPos;
		}
		
		Sprite sprite = render.sprite;
		
		if (sprite==null)
		{
			return bottomPos;
		}

		// Bottom-center of the sprite: the bounds center minus half the height (center (0,1) and
		// size (2,4) give (0,-1)), turned from the object's space into the world.
		bottomPos.x = sprite.bounds.center.x;
		bottomPos.y = sprite.bounds.center.y;
		
		
		Vector2 mySize = sprite.bounds.size;

		bottomPos.y -= (mySize.y / 2);
		bottomPos = transform.TransformPoint(bottomPos);

		return bottomPos;
	}
	
	public void Update()
	{
		// Draws from the bottom point straight down to y = −3 in the scene view.
		Debug.DrawLine(GetBottomPos(),new Vector2(GetBottomPos().x,-3));
	}
	
	public override void OnEnterM()
	{
		if (null!=MouseEnter)
		{
			render.sprite = MouseEnter;
		}
		
	}

	public override void OnExitM()
	{
		if (null!=MouseExit)
		{
			render.sprite = MouseExit;
		}
		
	}


}
