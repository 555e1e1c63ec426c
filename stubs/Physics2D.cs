// Stand-in for Unity's 2D physics queries: no simulation; colliders are shapes in their object's local space,
// tested through its transform (point in polygon, point in box).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Physics2D
	{
		// Active, enabled colliders containing the point, in order of increasing z (nearest the camera first).
		public static Collider2D[] OverlapPointAll(Vector2 point)
		{
			return Object.FindObjectsOfType<Collider2D>()
				.Where(c => c.OverlapPoint(point))
				.OrderBy(c => c.transform.position.z)
				.ToArray();
		}
	}

	public class Collider2D : Behaviour
	{
		[SerializeField] Vector2 m_Offset;

		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

		public bool OverlapPoint(Vector2 point)
		{
			if (!isActiveAndEnabled) return false;
			Vector3 p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return ContainsLocal(new Vector2(p.x, p.y) - m_Offset);
		}

		// World-space box around the shape; empty at the object's position when the collider is off.
		public Bounds bounds
		{
			get
			{
				Vector3 pos = transform.position;
				Bounds b = new Bounds(pos, Vector3.zero);
				bool first = true;
				if (isActiveAndEnabled)
					foreach (Vector2 p in LocalPoints())
					{
						Vector3 w = transform.TransformPoint(new Vector3(p.x + m_Offset.x, p.y + m_Offset.y, 0f));
						w.z = pos.z;
						if (first) { b = new Bounds(w, Vector3.zero); first = false; }
						else b.Encapsulate(w);
					}
				return b;
			}
		}

		internal virtual bool ContainsLocal(Vector2 p) { return false; }
		internal virtual IEnumerable<Vector2> LocalPoints() { yield break; }
	}

	public sealed class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = Vector2.one;

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		internal override bool ContainsLocal(Vector2 p)
		{
			return Math.Abs(p.x) <= m_Size.x / 2f && Math.Abs(p.y) <= m_Size.y / 2f;
		}

		internal override IEnumerable<Vector2> LocalPoints()
		{
			float x = m_Size.x / 2f, y = m_Size.y / 2f;
			yield return new Vector2(-x, -y);
			yield return new Vector2(x, -y);
			yield return new Vector2(x, y);
			yield return new Vector2(-x, y);
		}
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		// Replaced, never changed in place, so a shallow copy of the component stays independent.
		// Null until first set or read; then, as Unity does when the collider is added, an outline of the sprite.
		[SerializeField] Vector2[][] m_Paths;

		Vector2[][] Paths
		{
			get { return m_Paths ?? (m_Paths = DefaultPaths()); }
		}

		void Awake()
		{
			if (m_Paths == null) m_Paths = DefaultPaths();
		}

		Vector2[][] DefaultPaths()
		{
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			if (sr != null && sr.sprite != null)
			{
				Bounds b = sr.sprite.bounds;
				Vector3 a = b.min, c = b.max;
				return new[] { new[] { new Vector2(a.x, a.y), new Vector2(c.x, a.y), new Vector2(c.x, c.y), new Vector2(a.x, c.y) } };
			}
			// No sprite: a pentagon of radius 0.5.
			Vector2[] pentagon = new Vector2[5];
			for (int i = 0; i < 5; i++)
			{
				double t = Math.PI / 2 + i * 2 * Math.PI / 5;
				pentagon[i] = new Vector2((float)(0.5 * Math.Cos(t)), (float)(0.5 * Math.Sin(t)));
			}
			return new[] { pentagon };
		}

		// Path 0; setting it leaves a single path.
		public Vector2[] points
		{
			get { return Paths.Length > 0 ? (Vector2[])Paths[0].Clone() : new Vector2[0]; }
			set { m_Paths = new[] { (Vector2[])value.Clone() }; }
		}

		public int pathCount
		{
			get { return Paths.Length; }
			set
			{
				Vector2[][] paths = new Vector2[value][];
				for (int i = 0; i < value; i++)
					paths[i] = m_Paths != null && i < m_Paths.Length ? m_Paths[i] : new Vector2[0];
				m_Paths = paths;
			}
		}

		public Vector2[] GetPath(int index) { return (Vector2[])Paths[index].Clone(); }

		// An index past the last path adds paths up to it.
		public void SetPath(int index, Vector2[] points)
		{
			if (index >= pathCount) pathCount = index + 1;
			Vector2[][] paths = (Vector2[][])m_Paths.Clone();
			paths[index] = (Vector2[])points.Clone();
			m_Paths = paths;
		}

		// Even-odd rule over all paths, so paths inside others are holes.
		internal override bool ContainsLocal(Vector2 p)
		{
			bool inside = false;
			foreach (Vector2[] path in Paths)
				for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
				{
					Vector2 a = path[i], b = path[j];
					if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
						inside = !inside;
				}
			return inside;
		}

		internal override IEnumerable<Vector2> LocalPoints() { return Paths.SelectMany(p => p); }
	}
}
