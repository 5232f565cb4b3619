// Stand-in for the studio framework's VehicleRaceData: a car's standing in a race.
/// <summary>
/// A car's standing in a race.
/// </summary>
public class VehicleRaceData
{
	/// <summary>The car's place in the race, 1 for the leader.</summary>
	public int Position { get; set; }
}
