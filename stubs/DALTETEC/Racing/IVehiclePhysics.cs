// Stand-in for the studio framework's DALTETEC.Racing.IVehiclePhysics: what any vehicle physics tells about the car.
namespace DALTETEC.Racing
{
	/// <summary>
	/// A vehicle's physics as seen from outside.
	/// </summary>
	public interface IVehiclePhysics
	{
		/// <summary>Speed along the car's forward direction, in metres per second (negative in reverse).</summary>
		float CurrentSpeed { get; }
	}
}
