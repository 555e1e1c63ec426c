// Stand-in for Unity's Camera: an orthographic 2D camera mapping screen pixels to world units through its position,
// orthographicSize and the screen's aspect.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		[SerializeField] float m_OrthographicSize = 5f;
		[SerializeField] bool m_Orthographic = true;

		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }

		// The first enabled camera on an active object tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get {
				Camera first = null;
				foreach (Camera c in FindObjectsOfType<Camera>()) {
					if (!c.enabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					first ??= c;
				}
				return first;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float hh = orthographicSize, hw = hh * aspect;
			return new Vector3(c.x + (position.x / Screen.width * 2f - 1f) * hw, c.y + (position.y / Screen.height * 2f - 1f) * hh, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float hh = orthographicSize, hw = hh * aspect;
			return new Vector3(((position.x - c.x) / hw + 1f) * 0.5f * Screen.width, ((position.y - c.y) / hh + 1f) * 0.5f * Screen.height, position.z - c.z);
		}
	}
}
