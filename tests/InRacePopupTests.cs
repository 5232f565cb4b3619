/*
 * Checks the in-race popups on level 2 started through Race.Start. Help, pause and quit stop the
 * master clock until they are closed, the P key swaps the play and pause buttons, yes on quit
 * returns to the start page, and restart reloads with the score the race began with.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class InRacePopupTests
	{
		[Fact]
		public void PauseHelpAndQuitStopTheClockUntilClosedAndYesLeavesTheRace()
		{
			Host host = Race.Start("cl=1");
			Play.Run(host, "click btHelp");
			Assert.Contains("mcPopupIngame [help]", Play.Screen(host));
			Assert.True(TimeManager.Instance.MasterSource.IsPaused);
			Play.Run(host, "click btPlayPopup");
			Assert.False(TimeManager.Instance.MasterSource.IsPaused);

			Play.Run(host, "key P");
			string screen = Play.Screen(host);
			Assert.Contains("mcPopupIngame [paused]", screen);
			Assert.Contains("btPlay [", screen);
			Assert.DoesNotContain("btPause [", screen);
			// The clock is unchanged over a paused second and more than 0.9 lower after an
			// unpaused one, which shows GameplayTime counting down.
			float clock = Race.Manager.GameplayTime;
			Play.Run(host, "wait 1");
			Assert.Equal(clock, Race.Manager.GameplayTime);
			Play.Run(host, "key P", "wait 1");
			Assert.True(Race.Manager.GameplayTime < clock - 0.9f);
			Assert.Contains("btPause [", Play.Screen(host));
			Play.Run(host, "click btHelp");
			Assert.Contains("btPlayPopup", Play.Screen(host));
			Play.Run(host, "click btPlayPopup");

			// No keeps the race with the clock running and the popup gone. Yes leaves to
			// empty_scene within a second, where btContinueSP shows.
			Play.Run(host, "click btQuit");
			Assert.True(TimeManager.Instance.MasterSource.IsPaused);
			Assert.Contains("\"Quit the race?\"", Play.Screen(host));
			Play.Run(host, "click btNo");
			Assert.False(TimeManager.Instance.MasterSource.IsPaused);
			Assert.DoesNotContain("mcPopupIngame", Play.Screen(host));

			Play.Run(host, "click btQuit", "click btYes", "wait 1");
			Assert.Equal("empty_scene", Application.loadedLevelName);
			Assert.Contains("btContinueSP", Play.Screen(host));
		}

		[Fact]
		public void RestartReloadsTheLevelWithTheScoreItStartedWith()
		{
			// ts=800 is the saved score. The 1200 added during the race must be gone after the
			// restart, with the game back in Show until Race.Intro has run.
			Host host = Race.Start("cl=1 ts=800");
			Assert.Equal(800, Race.Manager.Score);
			Race.Manager.AddToScore(1200);
			Play.Run(host, "click btPause", "click btRestartPopup", "frames 5");
			Assert.Equal(800, Race.Manager.Score);
			Assert.Equal(DD_GameManager.GameStates.Show, Race.Manager.GameState);
			Race.Intro(host);
			Assert.Equal(DD_GameManager.GameStates.Race, Race.Manager.GameState);
			Assert.Contains("tfScore \"800\"", Play.Screen(host));
		}
	}
}
