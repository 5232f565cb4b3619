// Stand-in for the Unity engine's HingeJoint: a hinge's settings (nothing is simulated).
namespace UnityEngine
{
	/// <summary>A hinge to another body (or to the world when connectedBody is null).</summary>
	public sealed class HingeJoint : Component
	{
		public Rigidbody connectedBody;
		/// <summary>Hinge point in the object's local space.</summary>
		public Vector3 anchor;
		/// <summary>Hinge axis in the object's local space.</summary>
		public Vector3 axis = Vector3.right;
	}
}
