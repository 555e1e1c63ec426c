/*
 * Moves the camera horizontally inside a bounded zone: the Set methods pick the bounds and the
 * target x, and Update eases the camera toward that target each frame. The bounds start as the
 * background's width on both sides of zero, and can be switched to a numbered camera zone. When
 * the view is wider than the zone, the camera is centred. Otherwise the target is clamped so that
 * neither screen edge passes a bound. The target is the controller's x while floating, or a fixed
 * x when not.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{

	Vector3 rightPointCamera;
	Vector3 leftPointCamera;

	bool Floating = false;
	
	private Vector3 pos;
	private Vector3 posTo;

	private Vector3 widthRight;
	private Vector3 widthLeft;

	private Vector3 camSizeR;
	private Vector3 camSizeL;
	
	private bool now;

	public void SetFloating(bool floating){
		// Snaps straight to x 0 at the current depth, unlike SetFloatingToggle, which only moves
		// the target and lets Update ease there.
		pos = new Vector3(0, 0, transform.position.z);
		transform.position = pos;
		Floating = floating;
	}

	public void SetFloatingToggle(bool floating){
		posTo = new Vector3(0, 0, transform.position.z);
		Floating = floating;
	}

	public void SetFloatingTo(Vector3 inPos){
		posTo.x = inPos.x;
		Floating = false;
	}
	
	/// <summary>
	/// Id 0 restores the background's symmetric bounds; any other id reads zone id-1, whose x is
	/// the left bound and y the right.
	/// </summary>
	public void SetLeftRightWidth(int id, bool inNow = false){
		if (id == 0) {
			widthRight = new Vector3(Main.scene.GetWidthBackground(), 0, 0);
			widthLeft = new Vector3(-Main.scene.GetWidthBackground(), 0, 0);
			
		} else {
			Vector2 zone = Main.scene.GetCameraZone(id-1);
			widthLeft = new Vector3(zone.x, 0, 0);
			widthRight = new Vector3(zone.y, 0, 0);
			if (inNow) {
				// Sets transform.position directly, so the camera jumps instead of easing.
				posTo.x = widthLeft.x / 2;
				pos = posTo;
				transform.position = pos;
				now = inNow;       
			}
		}

	}

	// Use this for initialization
	public void Start ()
	{
		if (Main.scene == null) {
			pos = new Vector3(0, 0, transform.position.z);
			transform.position = pos;
			return;
		}
		widthRight = new Vector3(Main.scene.GetWidthBackground(), 0, 0);
		widthLeft = new Vector3(-Main.scene.GetWidthBackground(), 0, 0);
		posTo = new Vector3(0, 0, transform.position.z);
		pos = new Vector3(0, 0, transform.position.z);
		camSizeR = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, 0, 0));
		camSizeL = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
	}

	// Update is called once per frame
	public void Update () 
	{	
		if (Main.scene == null) {
			return;
		}
		rightPointCamera = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth,0,0));
		leftPointCamera = Camera.main.ScreenToWorldPoint(new Vector3(0,0,0));
		camSizeR = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, 0, 0));
		camSizeL = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));

		// Turns the edge points into offsets from the camera, so posTo.x plus an offset gives
		// where that edge would land.
		camSizeR -= transform.localPosition;
		camSizeL -= transform.localPosition;

		Debug.DrawLine(camSizeL,camSizeR,Color.red);
		Debug.DrawLine(widthLeft,widthRight,Color.green);

		if ((camSizeR-camSizeL).magnitude > (widthRight-widthLeft).magnitude){
			Vector3 loc = transform.position;
			// Zone midpoint, e.g. bounds -10 and 10 give 10 - 20/2 = 0.
			loc.x = widthRight.x-(widthRight-widthLeft).magnitude/2;
			transform.position = Vector3.Lerp(transform.position, loc, 2.5f * Time.deltaTime);
			return;
		}
		if (Main.scene != null){
			if (Floating)
				posTo.x = Main.scene.GetPosController().x;
			else{
				posTo.x = posTo.x;
			}
			
			
			
			
			if (posTo.x + camSizeR.x < widthRight.x && posTo.x + camSizeL.x > widthLeft.x){
				pos.x = posTo.x;
			}
				
			// Clamp example: right bound 10, right offset 4 and target 8 give 12 > 10, so pos.x
			// becomes 6.
			if (posTo.x + camSizeR.x > widthRight.x){
				pos.x = widthRight.x - camSizeR.x;	
			}
			if (posTo.x + camSizeL.x < widthLeft.x){
				pos.x = widthLeft.x - camSizeL.x;	
			}
		}
		
		transform.position = Vector3.Lerp(transform.position, pos, 2.5f * Time.deltaTime);
		
		


		
	}
}
