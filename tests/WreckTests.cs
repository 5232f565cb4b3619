using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class WreckTests
	{
		/// <summary>The player's wreck of the car: placed before the player, still, and hit hard.</summary>
		static void Wreck(Host host, string car)
		{
			Play.Run(host, "place " + car + "/veh_chassis_rb -15 0.5 5", "velocity " + car + "/veh_chassis_rb 0 0 0",
				"collide Player/veh_chassis_rb " + car + "/veh_chassis_rb 90", "wait 6");
		}

		[Fact]
		public void ThePlayersWrecksReachTheTargetOnceAndThePlayersDeathLoses()
		{
			Host host = CollisionTests.Race();

			// A wreck by another opponent does not count.
			Play.Run(host, "place opponent_3/veh_chassis_rb 10 0.5 10", "collide opponent_2/veh_chassis_rb opponent_3/veh_chassis_rb 90",
				"wait 0.5");
			Assert.True(CollisionTests.Health("opponent_3").Dead);
			Assert.Contains("tfKilled \"0\"", Play.Screen(host));

			// A wreck by the player counts, and above 8 damage it is a spectacular crash: announcer and slow motion.
			int from = host.Output.Count;
			Play.Run(host, "velocity opponent_1/veh_chassis_rb 0 0 0", "collide Player/veh_chassis_rb opponent_1/veh_chassis_rb 90", "wait 0.2");
			Assert.Contains(host.Output.GetRange(from, host.Output.Count - from), l => l.StartsWith("sound: speaker_car_destroyed"));
			Assert.True(TimeManager.Instance.MasterSource.TimeMultiplier < 1f);
			Assert.Contains("tfKilled \"1\"", Play.Screen(host));

			// The fifth glows the skull once; bonus time stops.
			Play.Run(host, "wait 6");
			foreach (string car in new string[] { "opponent_2", "opponent_4", "opponent_5" })
				Wreck(host, car);
			Assert.Contains("mcSkullGlow [start]", Play.Screen(host));
			Wreck(host, "opponent_6");
			string screen = Play.Screen(host);
			Assert.Contains("tfKilled \"5\"", screen);
			Assert.Contains("mcSkullGlow [end]", screen);
			Wreck(host, "opponent_7");
			Assert.Equal(6, CollisionTests.Game().DestructionCount);
			Assert.Contains("mcSkullGlow [end]", Play.Screen(host));

			// The player's own wreck loses the race.
			Play.Run(host, "velocity Player/veh_chassis_rb 0 0 0", "velocity opponent_8/veh_chassis_rb 0 0 0",
				"place opponent_8/veh_chassis_rb -15 0.5 5", "collide opponent_8/veh_chassis_rb Player/veh_chassis_rb 120", "wait 0.5");
			Assert.True(CollisionTests.Health("Player").Dead);
			Assert.Equal(DD_GameManager.GameOverTypes.Eliminated, CollisionTests.Game().GameOverType);
		}
	}
}
