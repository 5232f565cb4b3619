// Stand-in for the Unity engine's SphereCollider: a sphere shape's centre and radius.
namespace UnityEngine
{
	/// <summary>A sphere collider, in the object's local space.</summary>
	public sealed class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}
}
