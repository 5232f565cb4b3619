// Stand-in for the studio framework's DALTETEC.Racing.Differential: a differential's final drive ratio.
namespace DALTETEC.Racing
{
	/// <summary>
	/// A differential of the drivetrain; FinalDrive is its gear ratio.
	/// </summary>
	public class Differential
	{
		public float FinalDrive { get; set; }

		public Differential(float finalDrive)
		{
			FinalDrive = finalDrive;
		}
	}
}
