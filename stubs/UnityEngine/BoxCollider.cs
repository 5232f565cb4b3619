// Stand-in for the Unity engine's BoxCollider: a box shape's centre and size.
namespace UnityEngine
{
	/// <summary>A box collider, in the object's local space.</summary>
	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}
}
