// Stand-in for the studio framework's DALTETEC.Racing.Engine: a car engine, here only its throttle.
namespace DALTETEC.Racing
{
	/// <summary>
	/// A car's engine. Throttle is the driver's pedal in [-1, 1] (below 0 brakes or reverses), set by the
	/// vehicle from its inputs.
	/// </summary>
	public class Engine
	{
		public float Throttle { get; set; }
	}
}
