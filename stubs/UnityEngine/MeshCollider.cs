// Stand-in for the Unity engine's MeshCollider: a mesh shape.
namespace UnityEngine
{
	/// <summary>A collider shaped by a mesh.</summary>
	public sealed class MeshCollider : Collider
	{
		public bool convex;
		public Mesh sharedMesh;
	}
}
