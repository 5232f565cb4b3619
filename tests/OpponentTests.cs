/*
 * Runs races in a prepared arena and checks how opponents arrive, how the AI driver uses throttle
 * and steering, how many cars attack at once, and which wreck is removed when there are too many
 * vehicles. Start cars stand on tagged markers. A fifth-second later a ramp car appears, and it
 * joins OpponentList only after crossing the wall.
 */
using System.Collections.Generic;
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class OpponentTests
	{
		[Fact]
		public void StartCarsStandOnTheMarkersAndRampCarsComeUntilTheMaximum()
		{
			Host host = Arena.Race();
			List<Vector3> markers = new List<Vector3>();
			// The markers are matched to opponents 1 to 3 in the order FindGameObjectsWithTag
			// returns them.
			foreach (GameObject marker in GameObject.FindGameObjectsWithTag("CarStartPos"))
				markers.Add(marker.transform.position);
			for (int i = 1; i <= 3; i++)
				Assert.Equal(markers[i - 1], Host.Find("opponent_" + i).transform.position);
			Assert.Equal(3, OpponentManager.Instance.OpponentList.Count);

			// The ramp car must be absent at 4.9 s and present 0.2 s later, which brackets its
			// arrival at about 5 s.
			Play.Run(host, "wait 4.9");
			Assert.Null(Host.Find("opponent_4"));
			Play.Run(host, "wait 0.2");
			GameObject ramp = Host.Find("opponent_4/veh_chassis_rb");
			Assert.Equal(GameObject.FindGameObjectWithTag("CarStartPosOnRamp").transform.position, ramp.transform.parent.position);
			Assert.Equal((int)DD_VehicleAi.States.StartRamp, ramp.GetComponent<DD_VehicleAi>().State);
			// While it waits on the ramp, the fourth car is not yet counted among the opponents.
			Assert.Equal(3, OpponentManager.Instance.OpponentList.Count);

			Play.Run(host, Arena.OverTheWall("opponent_4"));
			Assert.Equal(4, OpponentManager.Instance.OpponentList.Count);
			Assert.Equal((int)DD_VehicleAi.States.Chase, ramp.GetComponent<DD_VehicleAi>().State);
			Play.Run(host, "wait 10");
			// Ten more seconds bring no fifth car: four is the maximum here.
			Assert.Null(Host.Find("opponent_5"));
		}

		[Fact]
		public void TheAiDriverSteersToItsTargetHoldsItsSpeedAndReversesWhenStuck()
		{
			Host host = Arena.Race("wait 5.1");
			GameObject car = Host.Find("opponent_4/veh_chassis_rb");
			DD_VehicleAiBase driver = car.GetComponent<DD_VehicleAiBase>();
			// cruise is the driver's target speed converted to metres per second. The velocity
			// commands below use it.
			float cruise = driver.targetSpeed * VehicleUtils.ToMetersPerSecs;

			Play.Run(host, "frames 1");
			Assert.Equal(1f, driver.Throttle);
			Assert.Equal(0f, driver.Steering, 3);
			Play.Run(host, "wait 1.2");
			// After 1.2 s of driving, the throttle has gone to full reverse.
			Assert.Equal(-1f, driver.Throttle);
			// With the car at cruise speed, the throttle drops to about 0. At x = −10 it steers
			// right, and at x = +10 it steers left.
			Play.Run(host, "wait 1.6", "velocity opponent_4/veh_chassis_rb 0 0 " + cruise, "place opponent_4/veh_chassis_rb -10 2.5 -55");
			Assert.Equal(0f, driver.Throttle, 2);
			Assert.True(driver.Steering > 0f);
			Play.Run(host, "place opponent_4/veh_chassis_rb 10 2.5 -55");
			Assert.True(driver.Steering < 0f);
			// Four m/s over cruise makes the driver apply full reverse throttle.
			Play.Run(host, "velocity opponent_4/veh_chassis_rb 0 0 " + (cruise + 4f));
			Assert.Equal(-1f, driver.Throttle);
		}

		[Fact]
		public void AtMostTwoCarsAttackThePlayerAtOnce()
		{
			// The fixed seed keeps the AI's random choices the same on each run.
			Random.seed = 5;
			Host host = Arena.Race("place Player/veh_chassis_rb 0 0.5 -20");
			Vector3 player = Host.Find("Player/veh_chassis_rb").transform.position;
			int most = 0;
			TimeManager.Instance.MasterSource.TimeMultiplier = 4f;
			for (int step = 0; step < 60; step++)
			{
				Play.Run(host, "wait 0.2");
				int attacking = 0;
				foreach (GameObject car in OpponentManager.Instance.OpponentList)
				{
					DD_VehicleAi ai = car.GetComponentInChildren<DD_VehicleAi>();
					// A car counts as attacking only if it is chasing and its target lies within 1
					// mm of the player's position, because the squared distance is below 1e-6.
					if (ai.State == (int)DD_VehicleAi.States.Chase && (car.GetComponentInChildren<DD_VehicleAiBase>().targetPosition - player).sqrMagnitude < 1e-6f)
						attacking++;
				}
				most = Mathf.Max(most, attacking);
				// The ramp car is released after nine steps, so later steps can have four chasers
				// competing.
				if (step == 8)
					Play.Run(host, Arena.OverTheWall("opponent_4"));
			}
			// The highest count over the 60 samples must reach 2 and never go above it.
			Assert.Equal(2, most);
		}

		[Fact]
		public void PastTheMostVehiclesTheWreckFarthestBehindTheCameraIsRemoved()
		{
			Host host = Arena.Race();
			// At 5 energy, opponents 1 and 3 are wrecked by the trap's damage once opponent_2 sets
			// it off.
			Host.Find("opponent_1/veh_chassis_rb").GetComponent<Health>().Energy = 5f;
			Host.Find("opponent_3/veh_chassis_rb").GetComponent<Health>().Energy = 5f;
			Arena.ArmTrap(host);
			Arena.SetOffTrap(host, "opponent_2");
			Play.Run(host, "trigger stay Trap/TrapDamageTrigger opponent_1/veh_chassis_rb", "trigger stay Trap/TrapDamageTrigger opponent_3/veh_chassis_rb", "wait 0.5");

			Transform view = GameCamera.Instance.transform;
			// Points 10 m behind and 10 m ahead along the camera's view direction.
			Vector3 behind = view.position - view.forward * 10f, ahead = view.position + view.forward * 10f;
			Play.Run(host, "place opponent_1/veh_chassis_rb " + behind.x + " 0.5 " + behind.z, "place opponent_3/veh_chassis_rb " + ahead.x + " 0.5 " + ahead.z);
			Assert.NotNull(Host.Find("opponent_1"));
			// Two wrecks and one live car: one vehicle more than a scene allowing two.
			OpponentManager.Instance.maxVehiclesInWorld = 2;
			Play.Run(host, "wait 1.5");
			// The wreck behind the camera is removed, and the one ahead of it is kept.
			Assert.Null(Host.Find("opponent_1"));
			Assert.NotNull(Host.Find("opponent_3"));
		}
	}
}
