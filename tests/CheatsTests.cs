/*
 * Runs level 1's race through CollisionTests.Race and presses each developer key in turn, checking
 * what it changes: the clock speed, who drives the car, the on-screen flyers, the bumper's repair,
 * a trap going off and a won race. Each check reads the game's components or the host's output
 * right after the key.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class CheatsTests
	{
		[Fact]
		public void DeveloperKeysWorkWhileRacing()
		{
			Host host = CollisionTests.Race();
			GameObject car = Host.Find("Player/veh_chassis_rb");
			Play.Run(host, "key 1");
			Assert.Equal(0.25f, TimeManager.Instance.MasterSource.TimeMultiplier);
			Play.Run(host, "key 2");
			Assert.Equal(1f, TimeManager.Instance.MasterSource.TimeMultiplier);

			Play.Run(host, "key 3");
			Assert.True(car.GetComponent<DD_VehicleAiBase>().enabled);
			Assert.False(car.GetComponent<PlayerKeyboardInputs>().enabled);
			Play.Run(host, "key 4");
			Assert.False(car.GetComponent<DD_VehicleAiBase>().enabled);
			Assert.True(car.GetComponent<PlayerKeyboardInputs>().enabled);

			Play.Run(host, "key Keypad8", "key Keypad4", "key Keypad5");
			string screen = Play.Screen(host);
			Assert.Contains("\"+300\"", screen);
			Assert.Contains("\"Low energy!\"", screen);
			Assert.Contains("\"Time's up!\"", screen);

			DamageChangeHandler bumper = Host.Find("Player/veh_chassis/bumper_front").GetComponent<DamageChangeHandler>();
			// A 20 m/s hit and two frames damage the front bumper first, so the repair has
			// something to restore.
			Play.Run(host, "collide opponent_1/veh_chassis_rb Player/veh_chassis_rb 20", "frames 2");
			Assert.True(bumper.energy < 100f);
			Play.Run(host, "key Keypad7");
			Assert.Equal(100f, bumper.energy);

			int from = host.Output.Count;
			Play.Run(host, "key 6");
			// The trap type may differ between runs, so any of the three trap sounds printed after
			// key 6 passes.
			Assert.Contains(host.Output.GetRange(from, host.Output.Count - from),
				l => l == "sound: trap_electric" || l == "sound: trap_explosion" || l == "sound: trap_spring");

			DD_GameManager game = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
			// Key 5 ends the race as Finished with the EndGood state.
			Play.Run(host, "key 5");
			Assert.Equal(DD_GameManager.GameOverTypes.Finished, game.GameOverType);
			Assert.Equal(DD_GameManager.GameStates.EndGood, game.GameState);
		}
	}
}
