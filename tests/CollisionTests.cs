using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class CollisionTests
	{
		/// <summary>Level 1 from a new game, the car past the start wall and the clock running; the player at -15 0 0 facing opponent_1.</summary>
		public static Host Race()
		{
			Host host = Arena.Race("wait 1", "place Player/veh_chassis_rb -15 0.5 0");
			Assert.Equal(DD_GameManager.GameStates.Race, Game().GameState);
			return host;
		}

		public static DD_GameManager Game()
		{
			return GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		}

		public static Health Health(string car)
		{
			return Host.Find(car + "/veh_chassis_rb").GetComponent<Health>();
		}

		[Fact]
		public void HitsShareIntensityScoreByDamageWearThePartsAndKill()
		{
			Host host = Race();
			Health player = Health("Player"), opponent = Health("opponent_1");

			// The player drives into the standing opponent: it takes all of the 8 m/s (x 1.2), the player nothing.
			// Another pair's contact in the same physics step counts too.
			Play.Run(host, "collide Player/veh_chassis_rb opponent_1/veh_chassis_rb 8 opponent_2/veh_chassis_rb opponent_3/veh_chassis_rb 20", "wait 0.1");
			Assert.Equal(100f - 8f * 1.2f, opponent.Energy, 0);
			Assert.Equal(100f - 20f * 1.2f, Health("opponent_3").Energy, 0);
			Assert.Equal(100f, player.Energy);
			Assert.Equal(200, Game().Score);
			Assert.Contains("\"Weak hit\"", Play.Screen(host));
			// A harder hit 0.3 s later still hurts but scores nothing; 5 damage or less never scores.
			Play.Run(host, "wait 0.2", "collide Player/veh_chassis_rb opponent_1/veh_chassis_rb 15", "wait 1");
			Assert.Equal(100f - 23f * 1.2f, opponent.Energy, 0);
			Play.Run(host, "collide Player/veh_chassis_rb opponent_1/veh_chassis_rb 4", "wait 1");
			Assert.Equal(200, Game().Score);
			Play.Run(host, "collide Player/veh_chassis_rb opponent_1/veh_chassis_rb 55", "wait 1");
			Assert.Equal(600, Game().Score);

			// Below 0 from a hit under its minimum for death (4): it keeps 1. A harder one kills: 1000.
			// (No physics here: the push each hit gave the opponent stays in its velocity until it is set.)
			Play.Run(host, "velocity opponent_1/veh_chassis_rb 0 0 0", "collide Player/veh_chassis_rb opponent_1/veh_chassis_rb 3", "wait 1");
			Assert.Equal(1f, opponent.Energy);
			int from = host.Output.Count;
			Play.Run(host, "collide Player/veh_chassis_rb opponent_1/veh_chassis_rb 10", "wait 0.5");
			Assert.True(opponent.Dead);
			Assert.True(Host.Find("opponent_1/veh_chassis_rb").GetComponent<VehicleController>().IsEliminated);
			Assert.True(OpponentManager.Instance.isCarDead(Host.Find("opponent_1")));
			Assert.Contains(host.Output.GetRange(from, host.Output.Count - from), l => l.StartsWith("sound: explosion"));
			Assert.Equal(1600, Game().Score);

			// Walls deal half, and nothing again within 0.85 s; terrain, the ramp and the tyres nothing.
			Play.Run(host, "wait 3", "collide Player/veh_chassis_rb wall_x-40 20", "collide Player/veh_chassis_rb wall_x-40 20",
				"collide Player/veh_chassis_rb terrain 20", "collide Player/veh_chassis_rb star_ramp 20",
				"collide Player/veh_chassis_rb tyres 20", "wait 0.5");
			Assert.Equal(90f, player.Energy, 1);

			// opponent_2 drives into the player's windscreen: the player takes all, the glass cracks, the announcer speaks.
			from = host.Output.Count;
			Play.Run(host, "velocity Player/veh_chassis_rb 0 0 0", "place opponent_2/veh_chassis_rb -15 0.5 1.4",
				"collide opponent_2/veh_chassis_rb Player/veh_chassis_rb 30", "wait 0.5");
			Assert.Equal(60f, player.Energy, 1);
			Assert.Equal(1600, Game().Score);
			Assert.Contains(host.Output.GetRange(from, host.Output.Count - from), l => l.StartsWith("sound: speaker_player_hit"));
			GlassDamageController glass = Host.Find("Player/veh_chassis/glass_front").GetComponent<GlassDamageController>();
			Assert.True(glass.damaged);
			Assert.False(glass.broken);

			// Again, harder: the glass breaks and the smoke starts below 30.
			Play.Run(host, "velocity Player/veh_chassis_rb 0 0 0", "velocity opponent_2/veh_chassis_rb 0 0 0",
				"collide opponent_2/veh_chassis_rb Player/veh_chassis_rb 50", "wait 0.5");
			Assert.Equal(10f, player.Energy, 1);
			Assert.True(glass.broken);
			Assert.False(Host.Find("Player/veh_chassis/glass_front").GetComponent<MeshRenderer>().enabled);
			Assert.True(Host.Find("Player/veh_chassis_rb/fx_damaged_smoke(Clone)").GetComponent<ParticleSystem>().isPlaying);
		}

		[Fact]
		public void APartKnockedOffFarFromTheArenaCentreSpinsGently()
		{
			Host host = Race();
			Play.Run(host, "place Player/veh_chassis_rb 40 0.5 40", "wait 0.5");
			Transform body = Host.Find("Player/veh_chassis_rb").transform, spoiler = Host.Find("Player/veh_chassis/spoiler").transform;
			// opponent_2 rams the player's tail until the spoiler falls off.
			Vector3 behind = 2f * spoiler.position - body.position;
			for (int i = 0; i < 4 && spoiler.rigidbody == null; i++)
				Play.Run(host, "velocity Player/veh_chassis_rb 0 0 0", "place opponent_2/veh_chassis_rb " + behind.x + " 0.5 " + behind.z,
					"collide opponent_2/veh_chassis_rb Player/veh_chassis_rb 30");
			Assert.Equal("LevelRoot", spoiler.parent.name);
			Assert.InRange(spoiler.rigidbody.angularVelocity.magnitude, 0.1f, 10f);
		}
	}
}
