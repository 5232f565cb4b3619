// Stand-in for the Unity engine's Material: a shader with its property values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A shader and the values set on it.</summary>
	public class Material : Object
	{
		Dictionary<string, Matrix4x4> m_Matrices = new Dictionary<string, Matrix4x4>();

		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = Vector2.one;

		/// <summary>The renderer this copy was made for (null for a shared material).</summary>
		internal Renderer owner;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		/// <summary>A copy of source, with the same name.</summary>
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
			m_Matrices = new Dictionary<string, Matrix4x4>(source.m_Matrices);
		}

		Material() : this((Shader)null)
		{
		}

		public void SetMatrix(string propertyName, Matrix4x4 matrix)
		{
			m_Matrices[propertyName] = matrix;
		}

		/// <summary>The matrix last set under that name (identity if none).</summary>
		public Matrix4x4 GetMatrix(string propertyName)
		{
			Matrix4x4 m;
			return m_Matrices.TryGetValue(propertyName, out m) ? m : Matrix4x4.identity;
		}
	}
}
