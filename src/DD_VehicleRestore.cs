/*
 * Rights the body when its up axis tilts more than maxAngle from up. It applies spring torque in
 * proportion to the extra angle and removes part of the spin about the tilt axis.
 */
using UnityEngine;
using DALTETEC.Math;

public class DD_VehicleRestore : MonoBehaviour
{
	public float maxAngle = 30.0f;
	public float restoreStrength = 800.0f;
	public float restoreDamping = 0.4f;
	public Vector3 up = Vector3.up;
	
	protected Rigidbody rigidBody;
	
	private void Awake() {
		rigidBody = rigidbody;
	}
	
	private void FixedUpdate() {
		DALTETECVector3 axis = rigidBody.rotation * Vector3.up;
		float currentAngle = DALTETECVector3.Angle(axis, up);
		DALTETECVector3 tiltAxis = DALTETECVector3.Cross(axis, up);
		
		if(currentAngle > maxAngle && tiltAxis.Normalize() > 0.0f) {
			rigidBody.AddTorque((currentAngle - maxAngle) * restoreStrength * tiltAxis, ForceMode.Force);
			// The damping removes 1-(1-restoreDamping)^dt of that spin each step, about 1% at 0.4
			// and 0.02 seconds.
			rigidbody.AddTorque(-DALTETECVector3.Dot(rigidbody.angularVelocity, tiltAxis) * (1.0f - DALTETECMath.Pow(1.0f - restoreDamping, Time.fixedDeltaTime)) * tiltAxis, ForceMode.VelocityChange);
		}
	}
}
