/*
 * Drives level 1's race through Arena.Race and checks the bonus pickups: when they spawn and how
 * they are named, what each type gives when the player's chassis enters its trigger, and when a
 * pickup is refused. The tests read DD_GameManager, Health, TurboBoost and BonusManager found by
 * path, and compare them with what the host prints and shows on screen.
 */
using System.Collections.Generic;
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class BonusTests
	{
		/// <summary>
		/// The flyer text expected on screen for each bonus type. The first test indexes this with
		/// every type it takes, so a type missing here throws KeyNotFoundException.
		/// </summary>
		static readonly Dictionary<Bonus.BonusType, string> Flyer = new Dictionary<Bonus.BonusType, string>
		{
			{ Bonus.BonusType.TIME, "+10 seconds!" }, { Bonus.BonusType.ENERGY, "Energy bonus!" }, { Bonus.BonusType.TURBO, "Turbo refilled!" }
		};

		[Fact]
		public void BonusesSpawnFiveSecondsApartAndThePlayerTakesThem()
		{
			// Fixes Random's seed so the same bonus types spawn on every run. The later check that
			// TIME is among the three taken rests on this seed.
			Random.seed = 3;
			Host host = Arena.Race();
			DD_GameManager game = Host.Find("GameManagers").GetComponent<DD_GameManager>();
			GameObject player = Host.Find("Player/veh_chassis_rb");
			Health health = player.GetComponent<Health>();
			TurboBoost turbo = player.GetComponent<TurboBoost>();

			// No bonus exists 4.8 s after the race starts, and one exists 5.2 s after it, which
			// brackets the first spawn at 5 s. Fifteen seconds more gives bonus_2 but not bonus_3,
			// so spawns come every 5 s and are numbered from 0.
			Play.Run(host, "wait 4.8");
			Assert.Null(Host.Find("bonus_0"));
			Play.Run(host, "wait 0.4");
			Assert.NotNull(Host.Find("bonus_0"));
			Play.Run(host, "wait 15");
			Assert.NotNull(Host.Find("bonus_2"));
			Assert.Null(Host.Find("bonus_3"));

			List<Bonus.BonusType> taken = new List<Bonus.BonusType>();
			for (int i = 0; i < 3; i++)
			{
				GameObject bonus = Host.Find("bonus_" + i);
				Bonus.BonusType type = bonus.GetComponent<Bonus>().bonusType;
				taken.Add(type);
				// Energy and turbo are set below full before each pickup so that a jump to 100
				// shows. An ENERGY bonus must lift energy from 90 to 100, while the other types
				// leave it at 90.
				health.Energy = 90f;
				turbo.TurboValue = 10f;
				float clock = game.GameplayTime;
				int from = host.Output.Count;
				Play.Run(host, "trigger enter bonus_" + i + " Player/veh_chassis_rb");
				string said = Arena.Since(host, from);

				// Checked with == rather than Assert.Null because Unity's overloaded equality
				// reports a destroyed object as null while the reference is still set.
				Assert.True(bonus == null);
				Assert.Contains("sound: bonus_" + type.ToString().ToLower(), said);
				Assert.Contains(Flyer[type], Play.Screen(host));
				Assert.Equal(type == Bonus.BonusType.ENERGY ? 100f : 90f, health.Energy);
				Assert.Equal(type == Bonus.BonusType.TURBO, turbo.TurboValue == 100f);
				// GameplayTime counts down (InRacePopupTests sees it fall), so a pickup may cost
				// up to 0.1 s of clock. Worked example: a TIME bonus taken at 40.0 must read
				// between 49.9 and 50.0, and any other type between 39.9 and 40.0.
				float added = type == Bonus.BonusType.TIME ? 10f : 0f;
				Assert.InRange(game.GameplayTime - clock, added - 0.1f, added);
			}
			Assert.Contains(Bonus.BonusType.TIME, taken);
			// With all three taken, the manager's count is back to 0. bonus_3 still appears 5.2 s
			// later, so spawning goes on after pickups.
			Assert.Equal(0, Host.Find("BonusManager").GetComponent<BonusManager>().bonusInWorld);
			Play.Run(host, "wait 5.2");
			Assert.NotNull(Host.Find("bonus_3"));
		}

		[Fact]
		public void ANewBonusSkipsTheSpotOfOneStillLyingAndNothingIsTakenUnderAiOrOutsideTheRace()
		{
			Host host = Arena.Race();
			// At ten times speed, the 1.6 s wait covers 16 s of game time, giving bonus_0 to
			// bonus_2. Each 1.1 s wait covers 11 s, giving two more bonuses.
			TimeManager.Instance.MasterSource.TimeMultiplier = 10f;
			Play.Run(host, "wait 1.6");
			Vector3 first = Host.Find("bonus_0").transform.position;
			// Takes bonus_1 to bonus_6 in pairs while bonus_0 stays lying, so bonus_8 spawns with
			// bonus_0 still in the world. bonus_8 must land at least 1.4 away from bonus_0's spot.
			for (int n = 1; n < 7; n += 2)
				Play.Run(host, "trigger enter bonus_" + n + " Player/veh_chassis_rb", "trigger enter bonus_" + (n + 1) + " Player/veh_chassis_rb", "wait 1.1");
			Vector3 last = Host.Find("bonus_8").transform.position;
			Assert.True((first - last).magnitude >= 1.4f);

			TimeManager.Instance.MasterSource.TimeMultiplier = 1f;
			// Keys 3 and 4 hand the car to the AI and back (see CheatsTests), so bonus_0 is
			// entered while the AI drives and must stay where it is.
			Play.Run(host, "key 3", "trigger enter bonus_0 Player/veh_chassis_rb", "key 4");
			Assert.NotNull(Host.Find("bonus_0"));
			// Setting GameOverType takes the game out of the race. A pickup 0.1 s later is
			// refused, and the manager still counts bonus_0, bonus_7 and bonus_8.
			Host.Find("GameManagers").GetComponent<DD_GameManager>().GameOverType = DD_GameManager.GameOverTypes.Timeout;
			Play.Run(host, "wait 0.1", "trigger enter bonus_0 Player/veh_chassis_rb");
			Assert.NotNull(Host.Find("bonus_0"));
			Assert.Equal(3, Host.Find("BonusManager").GetComponent<BonusManager>().bonusInWorld);
		}
	}
}
