// Stand-in for the Unity engine's ContactPoint: one point of a contact, filled in by the host.
namespace UnityEngine
{
	/// <summary>A contact point: where and with which surface normal two colliders touch.</summary>
	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}
}
