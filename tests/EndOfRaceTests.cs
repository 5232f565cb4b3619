/*
 * Follows a won race on level 2 from the finished game-over through slow motion, the win flyer and
 * jingle, and the final announcement, then the fade to the reward popup on the empty scene where
 * the clock is back at normal speed.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class EndOfRaceTests
	{
		[Fact]
		public void WinGoesThroughSlowMotionFlyerJingleFinaleAndFadeToTheRewardPage()
		{
			Host host = Race.Start("cl=1");
			int from = host.Output.Count;
			Race.Manager.GameOverType = DD_GameManager.GameOverTypes.Finished;
			Play.Run(host, "frames 2");
			Assert.Equal(0.25f, TimeManager.Instance.MasterSource.TimeMultiplier);
			Assert.False(Host.Find("Player/veh_chassis_rb").GetComponent<PlayerKeyboardInputs>().enabled);
			Assert.Contains("\"You win!\"", Play.Screen(host));
			Assert.Contains("sound: positive_jingle", Race.Since(host, from));

			// The final announcement comes within 6.5 s while level_2 is still loaded. One more
			// second brings the empty scene, a clock of 1 and the reward popup.
			Play.Run(host, "wait 6.5");
			Assert.Contains("sound: speaker_final_win", Race.Since(host, from));
			Assert.Equal("level_2", Application.loadedLevelName);
			Play.Run(host, "wait 1");
			Assert.Equal("empty_scene", Application.loadedLevelName);
			Assert.Equal(1f, TimeManager.Instance.MasterSource.TimeMultiplier);
			Assert.Contains("mcPopupOffgame [reward]", Play.Screen(host));
		}
	}
}
