using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class TrapTests
	{
		static string Since(Host host, int from)
		{
			return string.Join("\n", host.Output.GetRange(from, host.Output.Count - from));
		}

		/// <summary>Energy a second the trap whose sound is in said takes, before the car's coefficient.</summary>
		static float Rate(string said)
		{
			return said.Contains("sound: trap_spring") ? 60f : 40f;
		}

		[Fact]
		public void TheTrapWarnsArmsAndThePlayersRunShowsItOnTheTrapCamera()
		{
			Host host = Arena.Race();
			TrapManager trap = Host.Find("Trap").GetComponent<TrapManager>();
			MeshRenderer icon = Host.Find("Trap/TrapTrigger").GetComponent<MeshRenderer>();
			GameObject player = Host.Find("Player/veh_chassis_rb");
			Health opponent = Host.Find("opponent_1/veh_chassis_rb").GetComponent<Health>();
			TimeManager.Instance.MasterSource.TimeMultiplier = 10f;
			Arena.Until(host, () => trap.TrapActivationTimer < 6f);
			TimeManager.Instance.MasterSource.TimeMultiplier = 1f;
			Assert.InRange(trap.TrapActivationTimer, 5.2f, 6f);
			Assert.False(trap.TrapAlmostReady);
			Assert.False(icon.enabled);

			int from = host.Output.Count;
			Play.Run(host, "wait 2.5");
			Assert.True(trap.TrapAlmostReady);
			Assert.Contains("mcCountdown [", Play.Screen(host));
			Assert.Contains("sound: trap_last_seconds", Since(host, from));
			Arena.Until(host, () => icon.enabled, 4f);
			Assert.Contains("Trap ready!", Play.Screen(host));
			Assert.Contains("sound: trap_active", Since(host, from));

			Play.Run(host, "place Player/veh_chassis_rb 0 0.5 0", "trigger enter Trap/TrapTrigger Player/veh_chassis_rb");
			Assert.False(icon.enabled);
			Assert.Equal((int)GameCamera.States.TrapCam, GameCamera.Instance.State);
			Assert.True(TimeManager.Instance.MasterSource.TimeMultiplier < 1f);
			Assert.False(player.GetComponent<PlayerKeyboardInputs>().enabled);
			Assert.Equal((int)DD_VehicleAi.States.RunAwayFromTrap, player.GetComponent<DD_VehicleAi>().State);

			from = host.Output.Count;
			Arena.Until(host, () => Since(host, from).Contains("TrapActive True"), 3f);
			string said = Since(host, from);
			Play.Run(host, "trigger stay Trap/TrapDamageTrigger opponent_1/veh_chassis_rb", "trigger stay Trap/TrapDamageTrigger Player/veh_chassis_rb",
				"trigger stay Trap/TrapDamageTrigger opponent_1/veh_chassis_rb", "wait 3");
			Assert.Equal(Mathf.Max(0f, 100f - Rate(said) * 1.2f * 2f), opponent.Energy, 0);
			Assert.Equal(100f, player.GetComponent<Health>().Energy);

			Assert.Equal((int)GameCamera.States.FollowVehicle, GameCamera.Instance.State);
			Assert.Equal(1f, TimeManager.Instance.MasterSource.TimeMultiplier);
			Assert.True(player.GetComponent<PlayerKeyboardInputs>().enabled);
			Play.Run(host, "wait 1");
			Assert.InRange(trap.TrapActivationTimer, 15f, 20f);
			Assert.False(trap.TrapAlmostReady);
		}

		[Fact]
		public void ATrapWreckCountsOnlyWhenThePlayerSetItOffAndAWreckCannotSetItOff()
		{
			Host host = Arena.Race();
			DD_GameManager game = Host.Find("GameManagers").GetComponent<DD_GameManager>();
			MeshRenderer icon = Host.Find("Trap/TrapTrigger").GetComponent<MeshRenderer>();
			Health player = Host.Find("Player/veh_chassis_rb").GetComponent<Health>();
			Health first = Host.Find("opponent_1/veh_chassis_rb").GetComponent<Health>();
			Health third = Host.Find("opponent_3/veh_chassis_rb").GetComponent<Health>();
			first.Energy = 5f;
			third.Energy = 5f;

			Arena.ArmTrap(host);
			int from = host.Output.Count;
			Play.Run(host, "trigger enter Trap/TrapTrigger opponent_2/veh_chassis_rb");
			Assert.NotEqual((int)GameCamera.States.TrapCam, GameCamera.Instance.State);
			Arena.Until(host, () => Since(host, from).Contains("TrapActive False"), 3f);
			Play.Run(host, "velocity Player/veh_chassis_rb 10 0 0", "trigger stay Trap/TrapDamageTrigger opponent_3/veh_chassis_rb",
				"trigger stay Trap/TrapDamageTrigger Player/veh_chassis_rb", "wait 0.5");
			Assert.True(third.Dead);
			Assert.InRange(player.Energy, 50f, 85f);
			Assert.Equal(!Since(host, from).Contains("sound: trap_spring"), player.rigidbody.velocity.x < 5f);
			Assert.Equal(0, game.DestructionCount);
			player.Energy = 100f;

			Arena.ArmTrap(host);
			Play.Run(host, "trigger enter Trap/TrapTrigger opponent_3/veh_chassis_rb");
			Assert.True(icon.enabled);
			from = host.Output.Count;
			Play.Run(host, "trigger enter Trap/TrapTrigger Player/veh_chassis_rb");
			Assert.False(icon.enabled);
			Arena.Until(host, () => Since(host, from).Contains("TrapActive True"), 3f);
			Play.Run(host, "trigger stay Trap/TrapDamageTrigger opponent_1/veh_chassis_rb", "wait 0.5");
			Assert.True(first.Dead);
			Assert.Equal(1, game.DestructionCount);
		}
	}
}
