// Stand-in for Unity's Mesh: keeps vertices, triangles and uv (arrays are copied in and out, as in Unity).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		Vector2[] m_Uv = new Vector2[0];

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
		public Bounds bounds { get; set; }

		public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
		/// <summary>
		/// Only channel 0 is stored; other channels are dropped, while Unity keeps up to eight UV
		/// channels.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) m_Uv = uvs.ToArray(); }
		/// <summary>
		/// The submesh argument is ignored and indices go unchecked, unlike Unity.
		/// </summary>
		public void SetTriangles(int[] triangles, int submesh) { m_Triangles = (int[])triangles.Clone(); }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Triangles = new int[0];
			m_Uv = new Vector2[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}
	}
}
