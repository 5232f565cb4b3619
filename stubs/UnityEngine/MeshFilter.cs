// Stand-in for the Unity engine's MeshFilter: the mesh an object shows.
namespace UnityEngine
{
	/// <summary>Holds an object's mesh. Reading mesh gives this filter's own copy (made once), as in Unity.</summary>
	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;

		/// <summary>The mesh as assigned, possibly shared with other filters.</summary>
		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		/// <summary>This filter's own copy of its mesh (a new empty one if none).</summary>
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
					m_Mesh = new Mesh { owner = this };
				else if (!ReferenceEquals(m_Mesh.owner, this))
					m_Mesh = new Mesh(m_Mesh) { owner = this };
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}
}
