// Stand-in for the studio framework's DALTETEC.Core.StringUtils: time formatting for the race clock.
namespace DALTETEC.Core
{
	/// <summary>
	/// String formatting helpers.
	/// </summary>
	public static class StringUtils
	{
		/// <summary>
		/// Formats a time as minutes and two-digit seconds ("3:00", "0:09"). Despite the name, the game
		/// passes seconds of game time; fractions of a second are dropped and a negative time shows "0:00".
		/// </summary>
		public static string MillisecondsToTime(float time)
		{
			int totalSeconds = (int)System.Math.Floor(time);
			if (totalSeconds < 0)
			{
				totalSeconds = 0;
			}
			return (totalSeconds / 60) + ":" + (totalSeconds % 60).ToString("00");
		}
	}
}
