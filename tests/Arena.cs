using DerbyHost;

namespace Derby.Tests
{
	/// <summary>Plays from the start page into the first level's race: the intro, then the car over the start wall.</summary>
	public static class Arena
	{
		public static Host Race()
		{
			return Play.Start("wait 1", "click btPlaySP", "wait 3", "click btContinue", "wait 12",
				"place Player/veh_chassis_rb 0 1 -42", "trigger enter StartWallTrigger Player/veh_chassis_rb",
				"place Player/veh_chassis_rb 0 1 -38", "trigger exit StartWallTrigger Player/veh_chassis_rb");
		}
	}
}
