// Stand-in for the studio framework's Gearbox: the gear a car is in.
/// <summary>
/// A car's gearbox.
/// </summary>
public class Gearbox
{
	protected int gear;

	/// <summary>The current gear.</summary>
	public int Gear
	{
		get { return gear; }
	}

	public void ChangeGear(int gear)
	{
		this.gear = gear;
	}
}
