// Stand-in for TextMesh Pro: nothing is rendered. The text info is laid out from the text alone: one character info
// per character (whitespace invisible), each visible one a quad of 4 vertices (bottom-left, top-left, top-right,
// bottom-right) in a monospaced grid of fontSize / 100 units, lines split at '\n'; all in one mesh (material 0).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Center = 514,
	}

	public class FastAction<A>
	{
		List<Action<A>> m_Delegates = new List<Action<A>>();

		public void Add(Action<A> rhs)
		{
			if (!m_Delegates.Contains(rhs))
				m_Delegates.Add(rhs);
		}

		public void Remove(Action<A> rhs) { m_Delegates.Remove(rhs); }

		public void Call(A a)
		{
			foreach (Action<A> d in m_Delegates.ToArray())
				d(a);
		}
	}

	public static class TMPro_EventManager
	{
		public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
	}

	public struct TMP_CharacterInfo
	{
		public bool isVisible;
		public int materialReferenceIndex;
		public int vertexIndex;
		public Vector3 bottomLeft;
		public Vector3 topRight;
	}

	public struct TMP_LineInfo
	{
		public int firstCharacterIndex;
		public int lastCharacterIndex;
	}

	public struct TMP_MeshInfo
	{
		public Mesh mesh;
		public Vector3[] vertices;
	}

	public class TMP_TextInfo
	{
		public TMP_Text textComponent;
		public int characterCount;
		public int lineCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
		public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
	}

	public abstract class TMP_Text : Graphic
	{
		[SerializeField] string m_text = "";
		[SerializeField] float m_fontSize = 36f;
		[SerializeField] TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
		TMP_TextInfo m_TextInfo;

		public string text
		{
			get { return m_text; }
			set
			{
				if (value == m_text)
					return;
				m_text = value ?? "";
				// The layout is rebuilt at once in this stub, while TextMesh Pro only marks the
				// text dirty and regenerates it later, before rendering.
				ForceMeshUpdate();
				TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
			}
		}

		/// <summary>
		/// Changing the size does not redo the layout here until ForceMeshUpdate runs or the text
		/// changes, while TextMesh Pro marks the text dirty so it is regenerated.
		/// </summary>
		public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
		public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; } }

		public Mesh mesh { get { return textInfo.meshInfo[0].mesh; } }

		// A copy made by Instantiate still holds the original's info (and mesh): it builds its own.
		public TMP_TextInfo textInfo
		{
			get
			{
				if (m_TextInfo == null || m_TextInfo.textComponent != this)
					ForceMeshUpdate();
				return m_TextInfo;
			}
		}

		// Rebuilds the same TMP_TextInfo object in place, as TMP does.
		public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
		{
			// Both arguments are ignored in this stub, so the layout is redone even on an inactive
			// object, which TextMesh Pro skips unless ignoreActiveState is true.
			if (m_TextInfo == null || m_TextInfo.textComponent != this)
				m_TextInfo = new TMP_TextInfo { textComponent = this, meshInfo = new TMP_MeshInfo[] { new TMP_MeshInfo { mesh = new Mesh() } } };
			string t = m_text ?? "";
			float h = m_fontSize / 100f, advance = h * 0.6f;
			TMP_CharacterInfo[] chars = new TMP_CharacterInfo[t.Length];
			List<TMP_LineInfo> lines = new List<TMP_LineInfo>();
			List<Vector3> vertices = new List<Vector3>();
			int line = 0, column = 0, first = 0;
			for (int i = 0; i < t.Length; i++)
			{
				Vector3 bl = new Vector3(column * advance, -line * h * 1.2f, 0f);
				Vector3 tr = bl + new Vector3(advance, h, 0f);
				chars[i] = new TMP_CharacterInfo { isVisible = !char.IsWhiteSpace(t[i]), vertexIndex = vertices.Count, bottomLeft = bl, topRight = tr };
				if (chars[i].isVisible)
				{
					vertices.Add(bl);
					vertices.Add(new Vector3(bl.x, tr.y, 0f));
					vertices.Add(tr);
					vertices.Add(new Vector3(tr.x, bl.y, 0f));
				}
				column++;
				if (t[i] == '\n' || i == t.Length - 1)
				{
					lines.Add(new TMP_LineInfo { firstCharacterIndex = first, lastCharacterIndex = i });
					first = i + 1;
					line++;
					column = 0;
				}
			}
			m_TextInfo.characterCount = t.Length;
			m_TextInfo.characterInfo = chars;
			m_TextInfo.lineCount = lines.Count;
			m_TextInfo.lineInfo = lines.ToArray();
			Mesh m = m_TextInfo.meshInfo[0].mesh;
			m.vertices = vertices.ToArray();
			m_TextInfo.meshInfo = new TMP_MeshInfo[] { new TMP_MeshInfo { mesh = m, vertices = vertices.ToArray() } };
		}

		public virtual void UpdateGeometry(Mesh mesh, int index) { }
	}

	public class TextMeshPro : TMP_Text
	{
	}
}
