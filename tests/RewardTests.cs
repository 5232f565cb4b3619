/*
 * Ends races with a chosen result and score and checks the reward page, the values saved to the
 * progress file, and where the player goes next. A win adds an energy score and takes off for the
 * extra car, unlocks a car and free mode, and saves the next level. The last win resets progress.
 * A loss keeps the level, shows its buttons after two seconds and sends the highscore.
 */
using System.IO;
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class RewardTests
	{
		/// <summary>
		/// Sets the score and then the game-over type, and waits 7.5 s for the reward page.
		/// </summary>
		static Host End(Host host, DD_GameManager.GameOverTypes end, int score)
		{
			Race.Manager.Score = score;
			Race.Manager.GameOverType = end;
			Play.Run(host, "wait 7.5");
			return host;
		}

		[Fact]
		public void WinAddsUpTheScoreUnlocksTheCarAndFreeModeSavesTheNextLevelAndSpaceGoesOn()
		{
			// 2000 + 1000 energy − 1500 for the extra car (value −5) gives a total of 1500. That
			// total is also saved as ts.
			Host host = End(Race.Intro(Play.Start(Race.FromGarage)), DD_GameManager.GameOverTypes.Finished, 2000);
			string screen = Play.Screen(host);
			Assert.Contains("tfCurrentScore \"2000\"", screen);
			Assert.Contains("tfEnergyScore \"1000\"", screen);
			Assert.Contains("tfExtraCarValue \"-5\"", screen);
			Assert.Contains("tfExtraCarScore \"-1500\"", screen);
			Assert.Contains("tfTotalScore \"1500\"", screen);
			Assert.Contains("tfUnlockedItem \"New car unlocked!\"", screen);
			Assert.Contains("tfFreeModeUnlockedLabel \"Free mode unlocked!\"", screen);
			string saved = File.ReadAllText(PlayerPrefs.FilePath);
			// Each value must be followed by a newline, so "cl=1" cannot match as part of a longer
			// value such as "cl=10".
			foreach (string value in new[] { "cl=1", "ts=1500", "wonderingModeLevel=0", "veh_1_unlocked=1" })
				Assert.Contains(value + "\n", saved);

			Play.Run(host, "key Space", "wait 0.5");
			Assert.Equal("level_2", Application.loadedLevelName);
		}

		[Fact]
		public void AFirstWinOffersFreeModeWhoseGoAndSeeOpensItsRaceChoice()
		{
			Host host = End(Race.Intro(Play.Start(Race.FromGarage)), DD_GameManager.GameOverTypes.Finished, 2000);
			Play.Run(host, "wait 5");
			Assert.Contains("tfPopup \"Free mode unlocked!\"", Play.Screen(host));
			Play.Run(host, "click btGoSee");
			Assert.Contains("btContinueToRace", Play.Screen(host));
		}

		[Fact]
		public void LastWinLeadsToTheFinalPageWhichResetsProgressAndPlaysAgain()
		{
			Host host = End(Race.Start("cl=6 ts=9000"), DD_GameManager.GameOverTypes.Finished, 9000);
			Play.Run(host, "wait 5", "click btRewardContinue");
			string screen = Play.Screen(host);
			Assert.Contains("mcPopupOffgame [finalreward]", screen);
			Assert.Contains("\"Game complete!\"", screen);
			Assert.DoesNotContain("btPlayAgain", screen);
			// Progress is already reset to cl=0 while the final page is showing, before Play again
			// is clicked.
			Assert.Contains("cl=0\n", File.ReadAllText(PlayerPrefs.FilePath));
			Play.Run(host, "wait 2.1", "click btPlayAgain");
			Assert.Contains("btPlaySP", Play.Screen(host));
		}

		[Fact]
		public void LossShowsTheTotalSendsTheHighscoreAndTheButtonsAfterTwoSeconds()
		{
			Host host = End(Race.Start("cl=2 ts=3000"), DD_GameManager.GameOverTypes.Timeout, 3700);
			string screen = Play.Screen(host);
			Assert.Contains("\"You lost!\"", screen);
			Assert.Contains("tfTotalScore \"3700\"", screen);
			// The buttons are hidden at first and appear 2.1 s later.
			Assert.DoesNotContain("btTryAgain", screen);
			Play.Run(host, "wait 2.1");
			Assert.Contains("btTryAgain", Play.Screen(host));
			// A loss leaves the saved level at 2.
			Assert.Contains("cl=2\n", File.ReadAllText(PlayerPrefs.FilePath));

			Play.Run(host, "click btMenu", "click btHighscore");
			Assert.Contains("1. 3700", Race.Since(host, 0));
		}
	}
}
