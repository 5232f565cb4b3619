// Stand-in for the Unity engine's Rigidbody: holds a body's motion state; forces change velocity, nothing is simulated.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A physics body that only holds state: position and rotation are its Transform's, forces change
	/// velocity and angular velocity at once by their ForceMode; the host moves bodies.
	/// </summary>
	public sealed class Rigidbody : Component
	{
		Vector3 m_Velocity;
		Vector3 m_AngularVelocity;
		float m_Mass = 1f;

		public float drag;
		public float angularDrag = 0.05f;
		public bool isKinematic;
		public bool useGravity = true;
		/// <summary>Frozen axes: forces leave the matching velocity components alone.</summary>
		public RigidbodyConstraints constraints;
		/// <summary>Centre of mass relative to the Transform's position and rotation.</summary>
		public Vector3 centerOfMass;

		/// <summary>World position: the Transform's.</summary>
		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		/// <summary>World rotation: the Transform's.</summary>
		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		/// <summary>Angular velocity in radians per second.</summary>
		public Vector3 angularVelocity
		{
			get { return m_AngularVelocity; }
			set { m_AngularVelocity = value; }
		}

		/// <summary>Mass, at least 1e-7.</summary>
		public float mass
		{
			get { return m_Mass; }
			set { m_Mass = Math.Max(value, 1e-7f); }
		}

		/// <summary>The centre of mass in world space.</summary>
		public Vector3 worldCenterOfMass
		{
			get { return transform.position + transform.rotation * centerOfMass; }
		}

		/// <summary>Changes velocity as mode says; a kinematic body is not moved by forces.</summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic)
				return;
			Vector3 dv = Change(force, mode);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0)
				dv.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0)
				dv.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0)
				dv.z = 0f;
			m_Velocity += dv;
		}

		/// <summary>A force given in the body's local axes.</summary>
		public void AddRelativeForce(Vector3 force, ForceMode mode)
		{
			AddForce(transform.rotation * force, mode);
		}

		/// <summary>
		/// Changes angular velocity as mode says, the body's inertia taken as its mass (a body of unit radius)
		/// since no shape is simulated.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (isKinematic)
				return;
			Vector3 dw = Change(torque, mode);
			if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0)
				dw.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0)
				dw.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0)
				dw.z = 0f;
			m_AngularVelocity += dw;
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			AddForceAtPosition(force, position, ForceMode.Force);
		}

		/// <summary>A force through its centre of mass plus the torque of its lever arm.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		/// <summary>The velocity of the body at a world point, turning included.</summary>
		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);
		}

		Vector3 Change(Vector3 amount, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force:
					return amount * (Time.fixedDeltaTime / m_Mass);
				case ForceMode.Acceleration:
					return amount * Time.fixedDeltaTime;
				case ForceMode.Impulse:
					return amount / m_Mass;
				default:
					return amount;
			}
		}
	}
}
