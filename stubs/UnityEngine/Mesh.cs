// Stand-in for the Unity engine's Mesh: vertex and triangle arrays; nothing is drawn.
using System;

namespace UnityEngine
{
	/// <summary>Mesh data. The array properties copy in and out, as in Unity.</summary>
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		int[] m_Triangles = new int[0];

		/// <summary>The MeshFilter this copy was made for (null for a shared mesh).</summary>
		internal MeshFilter owner;

		public Mesh()
		{
			name = "";
		}

		/// <summary>A copy of source, named as Unity names instances.</summary>
		internal Mesh(Mesh source)
		{
			name = source.name + " Instance";
			m_Vertices = source.vertices;
			m_Normals = source.normals;
			m_Uv = source.uv;
			m_Triangles = source.triangles;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = (Vector3[])value.Clone(); }
		}

		public int vertexCount { get { return m_Vertices.Length; } }

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = (Vector2[])value.Clone(); }
		}

		/// <summary>Vertex indices, three per triangle.</summary>
		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set { m_Triangles = (int[])value.Clone(); }
		}

		/// <summary>Empties the mesh.</summary>
		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Uv = new Vector2[0];
			m_Triangles = new int[0];
		}

		/// <summary>Bounds are only for drawing and culling, which do not happen here: nothing to do.</summary>
		public void RecalculateBounds()
		{
		}

		/// <summary>Each vertex normal becomes the normalized sum of the area-weighted normals of its triangles.</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			m_Normals = n;
		}
	}
}
