/*
 * Wins the first race and picks a car in the garage, quits, and starts a new host on the same
 * progress file. The level, score, best score, free mode level, tutorial flag, car and mission
 * must all come back, and Continue must lead to level 2 without the tutorial.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class SavedProgressTests
	{
		[Fact]
		public void ProgressOfAWonRaceAndTheChosenCarSurviveARestartOfTheHost()
		{
			Host host = Race.Intro(Play.Start(Race.FromGarage));
			Race.Manager.Score = 3000;
			Race.Manager.GameOverType = DD_GameManager.GameOverTypes.Finished;
			// Waits for the reward page, then goes to the garage.
			Play.Run(host, "wait 12.5", "click btRewardGarage", "wait 1.5");
			Assert.Equal(1, GameObject.FindGameObjectWithTag("GameManagers").GetComponent<Garage>().CurrentVehicleId);
			host.Quit();

			// The same prefs file is reused, so only what was saved can carry over.
			host = new Host(PlayerPrefs.FilePath);
			Play.Run(host, "wait 1");
			string screen = Play.Screen(host);
			Assert.Contains("btContinueSP", screen);
			Assert.Contains("btFreeMode", screen);
			GameObject managers = GameObject.FindGameObjectWithTag("GameManagers");
			DD_Interface.PlayerPersistentData saved = GameObject.FindGameObjectWithTag("Interface").GetComponent<DD_Interface>().playerData;
			Assert.Equal(1, saved.GetCurrentLevel());
			// The score of 3000 that was set is saved as a total of 2500, and the best score
			// matches it.
			Assert.Equal(2500, saved.GetTotalScore());
			Assert.Equal(2500, PlayerPrefs.GetInt("bs", 0));
			Assert.Equal(0, saved.WonderingModeLevel());
			Assert.True(saved.TutorialHasBeenShown);
			Assert.Equal(1, managers.GetComponent<Garage>().CurrentVehicleId);
			Assert.True(managers.GetComponent<DD_Achievements>().IsAchievementDone(0, DD_Achievements.AchievementType.NEVER_COME_UNDER_TRAP));

			Play.Run(host, "click btContinueSP");
			Assert.Contains("btArena2 [up]", Play.Screen(host));
			Play.Run(host, "frames 3");
			Assert.Equal("level_2", Application.loadedLevelName);
			Play.Run(host, "frames 5");
			// With the tutorial flag saved, level 2 shows no tutorial popup.
			Assert.DoesNotContain("mcPopupTutorial", Play.Screen(host));
			Race.Intro(host);
			Assert.Equal(DD_GameManager.GameStates.Race, Race.Manager.GameState);
		}
	}
}
