/*
 * Drives secondary missions through the host. Race loads a level from saved progress and passes
 * the player car through the start wall so the clock runs, and FiveTurboWrecks rams the first five
 * opponents with the turbo held. Done and the PlayerPrefs keys then show whether a mission counts
 * after a win, a loss or a restart. The in-code level index used by Done is one below the number
 * in the saved key: level 2 is saved as "lev3_...".
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	/// <summary>Secondary missions: one a level, counted in the race, judged a second after it ends, saved.</summary>
	public class MissionTests
	{
		/// <summary>Takes the route from the start page into a level and drives the player through the start wall: the clock runs.</summary>
		static Host Race(string saved, params string[] route)
		{
			// The caller's saved values always follow tutorialShown=1, and the host stores each
			// space-separated value on its own line.
			Host host = Play.StartWith("tutorialShown=1 " + saved, "wait 1");
			// With no route given, the start page's Continue opens the saved level.
			Play.Run(host, route.Length > 0 ? route : new[] { "click btContinueSP" });
			// The car is reported entering the start-wall trigger, moved 20 m in front of the
			// origin, and reported leaving it, in that order.
			Play.Run(host, "wait 2", "trigger enter StartWallTrigger Player/veh_chassis_rb", "place Player/veh_chassis_rb 0 0.5 -20",
				"trigger exit StartWallTrigger Player/veh_chassis_rb");
			return host;
		}

		/// <summary>Rams opponents 1 to 5 with the turbo on (Z held) until each is wrecked.</summary>
		static void FiveTurboWrecks(Host host)
		{
			for (int n = 1; n <= 5; n++)
			{
				string opponent = "opponent_" + n + "/veh_chassis_rb";
				// Opponents spawn over time, so this polls in half-second steps until the next one
				// exists.
				while (Host.Find(opponent) == null)
					Play.Run(host, "wait 0.5");
				Play.Run(host, "hold Z");
				// Each pass puts the two cars 4 m apart, gives the player 30 m/s and reports a
				// collision of strength 30, repeating until the opponent's Health reports it dead.
				while (!Host.Find(opponent).GetComponent<Health>().Dead)
					Play.Run(host, "place Player/veh_chassis_rb -15 0.5 1", "place " + opponent + " -15 0.5 5",
						"velocity Player/veh_chassis_rb 0 0 30", "collide Player/veh_chassis_rb " + opponent + " 30");
				Play.Run(host, "release Z");
				// The HUD count is checked after the fourth wreck, before the fifth completes the
				// mission.
				if (n == 4)
					Assert.Contains("tfMissionNumber \"4\"", Play.Screen(host));
			}
		}

		static DD_GameManager Manager()
		{
			return Host.Find("GameManagers").GetComponent<DD_GameManager>();
		}

		static bool Done(int level, DD_Achievements.AchievementType type)
		{
			return Host.Find("GameManagers").GetComponent<DD_Achievements>().IsAchievementDone(level, type);
		}

		[Fact]
		public void TurboWrecksAreCountedOnTheHudAndAWinSavesTheMissionAndUnlocksTheNextCar()
		{
			// cl=2 gives level index 2, so the result is saved under lev3_COLLISIONS_WITH_TURBO,
			// and the reward unlocks veh_3.
			Host host = Race("cl=2 wonderingModeLevel=1");
			string hud = Play.Screen(host);
			Assert.Contains("\"Turbo wrecks\"", hud);
			Assert.Contains("tfMissionTotal \"/5\"", hud);
			FiveTurboWrecks(host);
			Assert.Contains("COLLISIONS_WITH_TURBO Achievement DONE!", host.Output);

			// K ends the race as a win. Eight seconds is enough for the one-second judgement and
			// the reward page.
			Play.Run(host, "key K", "wait 8");
			string reward = Play.Screen(host);
			Assert.Contains("mcMissionGreenCheck", reward);
			Assert.Contains("\"New car unlocked!\"", reward);
			Assert.Equal(1, PlayerPrefs.GetInt("lev3_COLLISIONS_WITH_TURBO", 0));
			Assert.Equal(1, PlayerPrefs.GetInt("veh_3_unlocked", 0));
		}

		[Fact]
		public void ACountedMissionReachedInALostRaceIsNotDone()
		{
			Host host = Race("cl=2 wonderingModeLevel=1");
			FiveTurboWrecks(host);
			// The mission counts as done as soon as its fifth wreck happens, before the race is
			// over.
			Assert.True(Done(2, DD_Achievements.AchievementType.COLLISIONS_WITH_TURBO));

			// Setting a timeout loses the race. Judging it turns the mission that was reached back
			// into a failure, and the next car stays locked.
			Manager().GameOverType = DD_GameManager.GameOverTypes.Timeout;
			Play.Run(host, "wait 6");
			Assert.Contains("COLLISIONS_WITH_TURBO Achievement FAILED!", host.Output);
			Assert.False(Done(2, DD_Achievements.AchievementType.COLLISIONS_WITH_TURBO));
			Assert.Equal(0, PlayerPrefs.GetInt("veh_3_unlocked", 0));
		}

		[Fact]
		public void ARestartTakesBackTheMissionTheLeftRaceReached()
		{
			Host host = Race("cl=2 wonderingModeLevel=1");
			FiveTurboWrecks(host);
			Play.Run(host, "key P", "click btRestartPopup", "wait 1");
			Assert.False(Done(2, DD_Achievements.AchievementType.COLLISIONS_WITH_TURBO));
			// The default of 1 means this passes only if the key was written as 0, not just left
			// unset.
			Assert.Equal(0, PlayerPrefs.GetInt("lev3_COLLISIONS_WITH_TURBO", 1));
			Assert.Contains("tfMissionNumber \"0\"", Play.Screen(host));
		}

		[Fact]
		public void EnergyMinimumFailsAtTheFirstValueBelowItWithTheRedCheckSound()
		{
			Host host = Race("cl=3 wonderingModeLevel=2");
			Assert.Contains("\"Energy 30% or more\"", Play.Screen(host));
			Health health = Host.Find("Player/veh_chassis_rb").GetComponent<Health>();
			// 30.5 − 0.5 = 30 is still at the 30% minimum and must not fail. Another 0.01 gives
			// 29.99, which is below it, and the failure shows after one frame.
			health.Energy = 30.5f;
			health.ApplyDamage(0.5f);
			Assert.DoesNotContain("ENERGY_MIN Achievement FAILED", host.Output);
			health.ApplyDamage(0.01f);
			Play.Run(host, "frames 1");
			Assert.Contains("ENERGY_MIN Achievement FAILED", host.Output);
			Assert.Contains("sound: achievement_failed", host.Output);

			Play.Run(host, "key K", "wait 8");
			Assert.False(Done(3, DD_Achievements.AchievementType.ENERGY_MIN));
			Assert.Contains("mcRedCheck", Play.Screen(host));
		}

		[Fact]
		public void AMissionIsJudgedOneSecondAfterAWinAndADoneOneIsNotReportedAgain()
		{
			Host host = Race("", "click btPlaySP", "wait 2", "click btContinue");
			Assert.Contains("\"Avoid the trap\"", Play.Screen(host));
			Play.Run(host, "key K");
			// The time of the win is read from the master clock. The loop then steps one frame at
			// a time until the mission is reported, so the gap measures the delay to within one
			// frame.
			float end = TimeManager.Instance.MasterSource.TotalTime;
			while (!host.Output.Contains("NEVER_COME_UNDER_TRAP Achievement COMPLETED!"))
				Play.Run(host, "frames 1");
			Assert.InRange(TimeManager.Instance.MasterSource.TotalTime - end, 0.95f, 1.1f);

			// A fresh host whose saved progress already holds the level-1 trap mission as done.
			// Its race shows no mission, and the win reports nothing and shows no mission module
			// or unlock.
			host = Race("cl=1 wonderingModeLevel=0 lev1_NEVER_COME_UNDER_TRAP=1", "click btFreeMode", "wait 1", "click btContinueToRace");
			Assert.DoesNotContain("\"Avoid the trap\"", Play.Screen(host));
			Play.Run(host, "key K", "wait 8");
			Assert.DoesNotContain(host.Output, l => l.StartsWith("NEVER_COME_UNDER_TRAP"));
			string reward = Play.Screen(host);
			Assert.DoesNotContain("mcSecondaryMissionModule", reward);
			Assert.DoesNotContain("New car unlocked!", reward);
		}
	}
}
