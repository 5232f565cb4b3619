// Stand-in for the studio framework's VehicleUtils: units and the vehicle enums.
/// <summary>
/// Vehicle constants and enums.
/// </summary>
public static class VehicleUtils
{
	/// <summary>Multiplies a speed in km/h to give metres per second.</summary>
	public const float ToMetersPerSecs = 1.0f / 3.6f;

	/// <summary>Which wheels the engine drives.</summary>
	public enum Traction
	{
		FRONT,
		REAR,
		ALL
	}

	/// <summary>A wheel's place on the car; its value is the wheel index used by VehiclePhysics.</summary>
	public enum WheelPos
	{
		FRONT_LEFT,
		FRONT_RIGHT,
		REAR_LEFT,
		REAR_RIGHT
	}
}
