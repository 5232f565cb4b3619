/*
 * Checks the camera in the garage menu and in level 1's race. In the race it covers the follow
 * camera's offset, distance and field of view through the intro, speed, turbo and the V and C
 * keys; the shake and blur after hits; the trap and crash slow motions; and the end-of-race swing.
 * In the garage it covers the orbit's drag, coasting and pitch limit. Each test builds its scene
 * through the host, then reads the camera's components and the master clock multiplier between
 * scripted waits.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class CameraTests
	{
		/// <summary>
		/// These properties look the objects up again on every read, so they follow whatever the
		/// current scene holds after a level load.
		/// </summary>
		static Transform Cam { get { return Host.Find("Main Camera").transform; } }
		static Transform Car { get { return Host.Find("Player/veh_chassis_rb").transform; } }
		static float Fov { get { return Cam.camera.fieldOfView; } }
		/// <summary>
		/// The master time source's multiplier: 1 is normal speed, and lower values are slow
		/// motion.
		/// </summary>
		static float Clock { get { return TimeManager.Instance.MasterSource.TimeMultiplier; } }

		[Fact]
		public void FollowCameraTrailsTheCarFromTheIntroAndWidensWithSpeedAndTurboVSwitchesAndCLooksBack()
		{
			Host host = Play.Start("wait 1", "click btPlaySP", "wait 3", "click btContinue", "wait 1");
			FollowVehicle follow = Cam.GetComponent<FollowVehicle>();
			Assert.Equal(0, GameCamera.Instance.State);
			// During the intro, the offset is further back than -6.6 and higher than 2.2. After
			// the start wall, it settles at exactly (0, 2.2, -6.5), with the car 3 to 6 ahead of
			// the camera.
			Assert.True(follow.sourceOffset.z < -6.6f && follow.sourceOffset.y > 2.2f, "the intro starts further back and higher");
			Play.Run(host, "wait 6", "place Player/veh_chassis_rb 0 0.5 -41", "trigger enter StartWallTrigger Player/veh_chassis_rb",
				"place Player/veh_chassis_rb 0 0.5 -38", "trigger exit StartWallTrigger Player/veh_chassis_rb", "wait 3");
			Assert.Equal(new Vector3(0f, 2.2f, -6.5f), follow.sourceOffset);
			Assert.InRange(Car.position.z - Cam.position.z, 3f, 6f);
			Assert.InRange(Fov, 44.9f, 45.1f);

			// Worked range: at rest the field of view is 45. At 20 m/s it must reach 52.5 to 53.1
			// within a second, and holding Z for half a second lifts it to between 56 and 61.1.
			Play.Run(host, "velocity Player/veh_chassis_rb 0 0 20", "wait 1");
			Assert.InRange(Fov, 52.5f, 53.1f);
			Play.Run(host, "hold Z", "wait 0.5");
			Assert.InRange(Fov, 56f, 61.1f);
			// V moves to camera 1, whose offset is (0, 3.5, -9). Two more presses bring CurrentCam
			// back to 0.
			Play.Run(host, "release Z", "velocity Player/veh_chassis_rb 0 0 0", "key V", "wait 0.5");
			Assert.Equal(1, GameCamera.Instance.CurrentCam);
			Assert.Equal(new Vector3(0f, 3.5f, -9f), follow.sourceOffset);
			Play.Run(host, "key V", "key V");
			Assert.Equal(0, GameCamera.Instance.CurrentCam);

			// Holding C turns the back camera on and puts it more than 3 ahead of the car. It
			// stays on while C is held, and after the release the camera is back more than 3
			// behind the car.
			Play.Run(host, "hold C", "wait 0.5");
			Assert.True(GameCamera.Instance.BackCamOn);
			Assert.True(Cam.position.z > Car.position.z + 3f, "the back camera sits ahead of the car");
			Play.Run(host, "wait 0.5");
			Assert.True(GameCamera.Instance.BackCamOn);
			Play.Run(host, "release C", "wait 0.5");
			Assert.False(GameCamera.Instance.BackCamOn);
			Assert.True(Cam.position.z < Car.position.z - 3f);
		}

		[Fact]
		public void HitsShakeAndBlurAndAWeakerShakeDoesNotCutAStrongerOne()
		{
			// Two hits arrive in one command, 60 and then 6. The weaker second hit must not
			// replace the stronger shake, which is why the camera still turns by more than 0.2
			// degrees 0.6 s later.
			Host host = CollisionTests.Race();
			// Seeded after the race setup so that the shake's random motion repeats on every run.
			Random.seed = 11;
			DepthOfField dof = Cam.GetComponent<DepthOfField>();
			Assert.False(dof.enabled);
			Play.Run(host, "wait 2", "collide opponent_1/veh_chassis_rb Player/veh_chassis_rb 60", "collide opponent_1/veh_chassis_rb Player/veh_chassis_rb 6",
				"velocity Player/veh_chassis_rb 0 0 0", "wait 0.6");
			Assert.True(dof.enabled);
			Assert.InRange(dof.strength, 1.1f, 1.21f);

			// Records the camera's forward over 20 frames. The shake is measured as the largest
			// angle between those and the forward after the blur has ended.
			Vector3[] shaken = new Vector3[20];
			for (int i = 0; i < shaken.Length; i++)
			{
				shaken[i] = Cam.forward;
				Play.Run(host, "frames 1");
			}
			Play.Run(host, "wait 3");
			Assert.False(dof.enabled);
			float most = 0f;
			foreach (Vector3 forward in shaken)
				most = Mathf.Max(most, Vector3.Angle(forward, Cam.forward));
			Assert.True(most > 0.2f, "still shaking 0.6 s after the hits: " + most);
		}

		[Fact]
		public void TrapCameraWatchesTheTrapInSlowMotionThenGoesBack()
		{
			Host host = CollisionTests.Race();
			// Twenty times speed for 2 s lets the trap arm before the car enters it. The angle
			// check below against -Cam.position takes the trap to be at the world origin.
			TimeManager.Instance.MasterSource.TimeMultiplier = 20f;
			Play.Run(host, "wait 2");
			TimeManager.Instance.MasterSource.TimeMultiplier = 1f;
			Play.Run(host, "place Player/veh_chassis_rb 0 0.5 -3", "trigger enter TrapTrigger Player/veh_chassis_rb");
			Assert.Equal((int)GameCamera.States.TrapCam, GameCamera.Instance.State);
			Assert.True(Cam.position.z > 20f, "behind the car as seen from the trap");
			Assert.True(Vector3.Angle(Cam.forward, -Cam.position) < 5f, "looking at the trap");
			Play.Run(host, "wait 0.5");
			// Half a second in, the clock must be between 0.35 and 0.8. Three seconds later the
			// follow camera is back and the clock is exactly 1.
			Assert.InRange(Clock, 0.35f, 0.8f);
			Play.Run(host, "wait 3");
			Assert.Equal((int)GameCamera.States.FollowVehicle, GameCamera.Instance.State);
			Assert.Equal(1f, Clock);
		}

		[Fact]
		public void SpectacularCrashSlowsTimeAndBlursThenStops()
		{
			Host host = CollisionTests.Race();
			Random.seed = 3;
			Play.Run(host, "wait 1");
			// Up to three 30 m/s hits, stopping as soon as opponent_1 is dead, so the test does
			// not depend on how many hits the seeded damage needs.
			for (int i = 0; i < 3 && !Host.Find("opponent_1/veh_chassis_rb").GetComponent<Health>().Dead; i++)
				Play.Run(host, "collide Player/veh_chassis_rb opponent_1/veh_chassis_rb 30");
			Play.Run(host, "wait 0.2");
			Assert.True(Clock < 0.6f, "slow motion: " + Clock);
			Assert.True(Cam.GetComponent<DepthOfField>().enabled);
			Assert.True(Fov > 56f);
			// The wreck out of the camera's sight holds the slow motion until it is in sight again.
			Transform wreck = Host.Find("opponent_1/veh_chassis_rb").transform;
			Vector3 seen = wreck.position;
			// Moving the wreck 40 units to the camera's right takes it out of view. The clock must
			// stay below 1 until the wreck is put back, then reach 1 within 2 s.
			wreck.position = Cam.position + Cam.right * 40f;
			Play.Run(host, "wait 1");
			Assert.True(Clock < 1f, "slow motion: " + Clock);
			wreck.position = seen;
			Play.Run(host, "wait 2");
			Assert.Equal(1f, Clock);
		}

		[Fact]
		public void EndOfRaceSwingsTheCameraRoundTheCarInSlowMotion()
		{
			Host host = CollisionTests.Race();
			FollowVehicle follow = Cam.GetComponent<FollowVehicle>();
			// K brings the end-of-race slow motion at 0.25. After 1.2 s more, the offset has swung
			// left of and above the follow offset: x below -0.3 and y above 2.25.
			Play.Run(host, "key K", "wait 0.3");
			Assert.Equal(0.25f, Clock);
			Play.Run(host, "wait 1.2");
			Assert.True(follow.sourceOffset.x < -0.3f && follow.sourceOffset.y > 2.25f, follow.sourceOffset.ToString());
		}

		[Fact]
		public void GarageOrbitTurnsWithTheDragCoastsAndFramesTheDroppingCar()
		{
			// Saving veh_1_unlocked=1 before the start gives btChooseRight an unlocked car that
			// drops into view.
			Host host = Play.StartWith("veh_1_unlocked=1", "wait 1", "click btPlaySP", "wait 3");
			CameraOrbit orbit = Cam.GetComponent<CameraOrbit>();
			Assert.Equal(-80f, orbit.Beta, 1);
			// A 150 pixel drag to the left turns Beta from -80 to below -95. It leaves angular
			// velocity behind, which turns Beta more than 10 degrees further over the next second
			// while decaying to under 90% of the release speed.
			Play.Run(host, "mouse down 400 300", "mouse move 350 300", "mouse move 300 300", "mouse up 250 300");
			float beta = orbit.Beta;
			float spin = orbit.AngularVelocity.magnitude;
			Assert.True(beta < -95f, "turned by the drag: " + beta);
			Assert.True(spin > 0.1f);
			Play.Run(host, "wait 1");
			Assert.True(orbit.Beta < beta - 10f, "coasting on: " + orbit.Beta);
			Assert.InRange(orbit.AngularVelocity.magnitude, 0.01f, spin * 0.9f);

			Play.Run(host, "click btChooseRight", "wait 4.5");
			Assert.True(Car.position.y < 1f, "the car has dropped");
			// Once the car has dropped, the orbit frames it at Alpha -19 and Beta -45.
			Assert.Equal(-19f, orbit.Alpha, 1);
			Assert.Equal(-45f, orbit.Beta, 1);

			// A flick upward coasts into the pitch limit and the camera stays on it.
			Play.Run(host, "mouse down 400 300", "mouse move 400 250", "mouse move 400 150", "mouse up 400 50", "wait 1");
			Assert.Equal(-80f, orbit.Alpha, 1);
			// The offset stays within 0.1 degree of the direction that Alpha and Beta describe, so
			// the pitch clamp and the position agree.
			Assert.True(Vector3.Angle(orbit.sourceOffset, Quaternion.Euler(orbit.Alpha, orbit.Beta, 0f) * Vector3.forward) < 0.1f);
			// A release ends the drag also in a frame that has no physics step.
			for (int i = 0; i < 6; i++)
			{
				// Press and release in one command, then a single frame: the drag must end even
				// when that frame has no physics step.
				Play.Run(host, "mouse down 400 300", "mouse up 400 300", "frames 1");
				Assert.False(orbit.IsDragging);
			}
		}
	}
}
