// Stand-in for the Unity engine's ForceMode: how Rigidbody.AddForce turns its argument into a velocity change.
namespace UnityEngine
{
	public enum ForceMode
	{
		/// <summary>A force over one fixed step: velocity += F * fixedDeltaTime / mass.</summary>
		Force = 0,
		/// <summary>velocity += a * fixedDeltaTime.</summary>
		Acceleration = 5,
		/// <summary>velocity += F / mass.</summary>
		Impulse = 1,
		/// <summary>velocity += v.</summary>
		VelocityChange = 2
	}
}
