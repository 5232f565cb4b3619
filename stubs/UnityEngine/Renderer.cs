// Stand-in for the Unity engine's Renderer: what an object would be drawn with; nothing is drawn.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Holds an object's materials. Reading material or materials gives this renderer's own copies (made once),
	/// as in Unity; sharedMaterial(s) give the assigned ones.
	/// </summary>
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { SetFirst(value); }
		}

		/// <summary>A copy of the array of assigned materials.</summary>
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		/// <summary>This renderer's own copy of its first material.</summary>
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
					return null;
				return Own(0);
			}
			set { SetFirst(value); }
		}

		/// <summary>This renderer's own copies of all its materials (a new array).</summary>
		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_Materials.Length];
				for (int i = 0; i < result.Length; i++)
					result[i] = Own(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		void SetFirst(Material value)
		{
			if (m_Materials.Length == 0)
				m_Materials = new Material[1];
			else
				m_Materials = (Material[])m_Materials.Clone();
			m_Materials[0] = value;
		}

		Material Own(int index)
		{
			Material m = m_Materials[index];
			if (m != null && !ReferenceEquals(m.owner, this))
			{
				m = new Material(m) { owner = this };
				m.name = m_Materials[index].name + " (Instance)";
				m_Materials = (Material[])m_Materials.Clone();
				m_Materials[index] = m;
			}
			return m;
		}
	}
}
