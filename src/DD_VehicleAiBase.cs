using UnityEngine;

/// <summary>
/// The AI driver, read by VehiclePhysics as the car's inputs while enabled: steers toward
/// targetPosition, throttles toward targetSpeed (km/h) and brakes (full reverse throttle) on
/// forceBrake. When the car has barely moved for timeToStartStuck seconds while it wants to move,
/// it reverses with the opposite steer for timeInRearAfterStuck seconds. DD_VehicleAi sets the
/// targets; time is the master time source's.
/// </summary>
public class DD_VehicleAiBase : VehicleInputs
{
	public Vector3 targetPosition;
	public float targetSpeed;
	public bool forceBrake;
	public float timeToStartStuck = 2.0f;
	public float timeInRearAfterStuck = 1.5f;
	/// <summary>Angle to the target (degrees) that takes full steering lock.</summary>
	public float maxSteerAngle = 35.0f;
	/// <summary>Below this speed (m/s) the car counts as not moving.</summary>
	public float stuckSpeed = 1.0f;
	/// <summary>Throttle per m/s of speed missing to targetSpeed.</summary>
	public float throttleGain = 0.5f;

	protected float stuckTime;
	protected float rearTime;
	protected float throttle;
	protected float steering;

	public override float Throttle
	{
		get { return throttle; }
	}

	public override float Steering
	{
		get { return steering; }
	}

	/// <summary>The AI brakes with the throttle and never pulls the handbrake.</summary>
	public override bool Handbrake
	{
		get { return false; }
	}

	/// <summary>
	/// Forgets the time spent stuck and ends a reverse in progress.
	/// </summary>
	public void ResetStuck()
	{
		stuckTime = 0.0f;
		rearTime = 0.0f;
	}

	void Update()
	{
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		float speed = Vector3.Dot(rigidbody.velocity, transform.forward);
		float wantedSpeed = targetSpeed * VehicleUtils.ToMetersPerSecs;
		float steer = SteerToTarget();

		if (rearTime > 0.0f)
		{
			rearTime -= deltaTime;
			throttle = -1.0f;
			steering = -steer;
			if (rearTime <= 0.0f)
			{
				ResetStuck();
			}
			return;
		}

		if (!forceBrake && wantedSpeed > stuckSpeed && Mathf.Abs(speed) < stuckSpeed)
		{
			stuckTime += deltaTime;
			if (stuckTime >= timeToStartStuck)
			{
				stuckTime = 0.0f;
				rearTime = timeInRearAfterStuck;
			}
		}
		else
		{
			stuckTime = 0.0f;
		}

		steering = steer;
		throttle = forceBrake ? -1.0f : Mathf.Clamp((wantedSpeed - speed) * throttleGain, -1.0f, 1.0f);
	}

	/// <summary>
	/// Steering in [-1, 1] (positive to the right) toward targetPosition on the ground plane.
	/// </summary>
	protected float SteerToTarget()
	{
		Vector3 direction = targetPosition - transform.position;
		float angle = Mathf.Atan2(Vector3.Dot(direction, transform.right), Vector3.Dot(direction, transform.forward)) * Mathf.Rad2Deg;
		return Mathf.Clamp(angle / maxSteerAngle, -1.0f, 1.0f);
	}
}
