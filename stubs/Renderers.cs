// Stand-in for Unity's Renderer, SpriteRenderer, MeshRenderer and MeshFilter: nothing is drawn; they hold their data
// and give world-space bounds from the sprite quad or the mesh through the transform. Serialized as m_<Name> fields.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		[SerializeField] int m_SortingOrder;
		[SerializeField] string m_SortingLayerName = "Default";

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }

		// Which renderer a material was made for: reading .material gives this renderer its own copy of a shared one.
		static ConditionalWeakTable<Material, Renderer> s_Owners = new ConditionalWeakTable<Material, Renderer>();

		public Material material
		{
			get
			{
				Renderer owner;
				if (m_Material == null)
					material = new Material(Shader.Find("Sprites/Default"));
				else if (!s_Owners.TryGetValue(m_Material, out owner) || (object)owner != this)
					material = new Material(m_Material);
				return m_Material;
			}
			set
			{
				m_Material = value;
				if (value != null)
					s_Owners.AddOrUpdate(value, this);
			}
		}

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

		public Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.position, Vector3.zero);
				bool first = true;
				foreach (Vector3 p in LocalPoints())
				{
					Vector3 w = transform.TransformPoint(p);
					if (first)
						b = new Bounds(w, Vector3.zero);
					else
						b.Encapsulate(w);
					first = false;
				}
				return b;
			}
		}

		internal virtual IEnumerable<Vector3> LocalPoints() { yield break; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_FlipX;
		[SerializeField] bool m_FlipY;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }

		internal override IEnumerable<Vector3> LocalPoints()
		{
			if (m_Sprite == null)
				yield break;
			Bounds b = m_Sprite.bounds;
			Vector3 mn = b.min, mx = b.max;
			float sx = m_FlipX ? -1f : 1f, sy = m_FlipY ? -1f : 1f;
			yield return new Vector3(mn.x * sx, mn.y * sy, 0f);
			yield return new Vector3(mx.x * sx, mx.y * sy, 0f);
			yield return new Vector3(mn.x * sx, mx.y * sy, 0f);
			yield return new Vector3(mx.x * sx, mn.y * sy, 0f);
		}
	}

	public sealed class MeshRenderer : Renderer
	{
		internal override IEnumerable<Vector3> LocalPoints()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			if (mesh == null || mesh.vertices == null)
				yield break;
			foreach (Vector3 v in mesh.vertices)
				yield return v;
		}
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;

		// Like Unity, reading .mesh creates an empty mesh when there is none.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
					m_Mesh = new Mesh();
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}
}
