/*
 * Drives a race arena through the trap's cycle: countdown warning, arming, being set off, damage
 * while cars stay in the damage trigger, and rearming. Tests speed up the master time source to
 * reach the countdown, then step with wait commands and compare trap flags, camera state, AI
 * states and Health energy. The sound printed when the trap goes off shows which kind fired, and
 * Rate turns it into the damage rate used for expected energy.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class TrapTests
	{
		/// <summary>Energy a second that the trap whose sound was printed takes, before the car's coefficient.</summary>
		static float Rate(string said)
		{
			// Only the spring sound selects 60. Any other text, including one with no trap sound
			// at all, gives 40.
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
			// Ten-fold time shortens the wait for the timer to drop under 6 s. It is set back to 1
			// before the checks, so later waits run at normal speed.
			TimeManager.Instance.MasterSource.TimeMultiplier = 10f;
			Arena.Until(host, () => trap.TrapActivationTimer < 6f);
			TimeManager.Instance.MasterSource.TimeMultiplier = 1f;
			Assert.False(trap.TrapAlmostReady);

			int from = host.Output.Count;
			// Within 2.5 s the warning starts: countdown clip, last-seconds sound, and the icon
			// still hidden until the trap arms.
			Play.Run(host, "wait 2.5");
			Assert.True(trap.TrapAlmostReady);
			Assert.Contains("mcCountdown [", Play.Screen(host));
			Assert.Contains("sound: trap_last_seconds", Arena.Since(host, from));
			Assert.False(icon.enabled);
			Arena.Until(host, () => icon.enabled, 4f);
			Assert.Contains("Trap ready!", Play.Screen(host));
			Assert.Contains("sound: trap_active", Arena.Since(host, from));

			Play.Run(host, "place Player/veh_chassis_rb 0 0.5 0");
			string said = Arena.SetOffTrap(host, "Player");
			Assert.False(icon.enabled);
			// While the player's trap runs, the camera switches to the trap view, time slows,
			// keyboard input is off and the player's AI drives the car away.
			Assert.Equal((int)GameCamera.States.TrapCam, GameCamera.Instance.State);
			Assert.True(TimeManager.Instance.MasterSource.TimeMultiplier < 1f);
			Assert.False(player.GetComponent<PlayerKeyboardInputs>().enabled);
			Assert.Equal((int)DD_VehicleAi.States.RunAwayFromTrap, player.GetComponent<DD_VehicleAi>().State);

			// Raising energy to 1000 keeps the opponent alive, so the loss can be measured.
			opponent.Energy = 1000f;
			DD_VehicleAi ai = opponent.GetComponent<DD_VehicleAi>();
			float speed = opponent.GetComponent<DD_VehicleAiBase>().targetSpeed;
			Play.Run(host, "trigger stay Trap/TrapDamageTrigger opponent_1/veh_chassis_rb", "trigger stay Trap/TrapDamageTrigger Player/veh_chassis_rb",
				"trigger stay Trap/TrapDamageTrigger opponent_1/veh_chassis_rb", "wait 0.5");
			Assert.Equal((int)DD_VehicleAi.States.TrapDamage, ai.State);
			Assert.True(opponent.GetComponent<DD_VehicleAiBase>().targetSpeed < speed);
			Play.Run(host, "wait 2.5");
			// Expected loss is two seconds at the trap's rate times the 1.2 coefficient. For a
			// spring trap: 1000 - 60 * 1.2 * 2 = 856. Otherwise: 1000 - 96 = 904.
			Assert.Equal(1000f - Rate(said) * 1.2f * 2f, opponent.Energy, 0);
			Assert.NotEqual((int)DD_VehicleAi.States.TrapDamage, ai.State);

			// Once the run ends, the camera, time scale and keyboard control return to normal.
			Assert.Equal((int)GameCamera.States.FollowVehicle, GameCamera.Instance.State);
			Assert.Equal(1f, TimeManager.Instance.MasterSource.TimeMultiplier);
			Assert.True(player.GetComponent<PlayerKeyboardInputs>().enabled);
			Play.Run(host, "wait 1");
			// One second later the timer has restarted, so it sits within 5 s below
			// activationDeltaTime.
			Assert.InRange(trap.TrapActivationTimer, trap.activationDeltaTime - 5f, trap.activationDeltaTime);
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
			// With 5 energy, one burst of trap damage wrecks these cars.
			first.Energy = 5f;
			third.Energy = 5f;

			Arena.ArmTrap(host);
			// The trap is set off by another opponent, so there is no trap camera, and
			// opponent_3's wreck leaves DestructionCount at 0.
			string said = Arena.SetOffTrap(host, "opponent_2");
			Assert.NotEqual((int)GameCamera.States.TrapCam, GameCamera.Instance.State);
			Play.Run(host, "velocity Player/veh_chassis_rb 10 0 0", "trigger stay Trap/TrapDamageTrigger opponent_3/veh_chassis_rb",
				"trigger stay Trap/TrapDamageTrigger Player/veh_chassis_rb", "wait 0.5");
			Assert.True(third.Dead);
			Assert.InRange(player.Energy, 50f, 85f);
			// A non-spring trap slows the player's x speed from 10 to below 5. A spring trap
			// leaves it at 5 or more.
			Assert.Equal(!said.Contains("sound: trap_spring"), player.rigidbody.velocity.x < 5f);
			Assert.Equal(0, game.DestructionCount);
			player.Energy = 100f;

			Arena.ArmTrap(host);
			// A wrecked car entering the trigger leaves the icon on, so the trap stays armed for
			// the player.
			Play.Run(host, "trigger enter Trap/TrapTrigger opponent_3/veh_chassis_rb");
			Assert.True(icon.enabled);
			Arena.SetOffTrap(host, "Player");
			Play.Run(host, "trigger stay Trap/TrapDamageTrigger opponent_1/veh_chassis_rb", "wait 0.5");
			Assert.True(first.Dead);
			Assert.Equal(1, game.DestructionCount);
		}
	}
}
