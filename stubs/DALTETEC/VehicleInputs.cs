// Stand-in for the studio framework's VehicleInputs: the base of a car's driver (keyboard or AI).
using UnityEngine;

/// <summary>
/// A car's driver: what VehiclePhysics reads every physics step while this behaviour is enabled.
/// The base drives nothing; subclasses (keyboard, AI) override the getters.
/// </summary>
public class VehicleInputs : MonoBehaviour
{
	/// <summary>Pedal in [-1, 1]: above 0 accelerates, below 0 brakes and reverses.</summary>
	public virtual float Throttle
	{
		get { return 0.0f; }
	}

	/// <summary>Steering in [-1, 1]: below 0 left, above 0 right.</summary>
	public virtual float Steering
	{
		get { return 0.0f; }
	}

	public virtual bool Handbrake
	{
		get { return false; }
	}
}
