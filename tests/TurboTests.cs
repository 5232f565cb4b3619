/*
 * Checks the player's turbo. Holding Z drains TurboValue at consumeCoeff per second of game time
 * and turns on nitro power, a shorter final drive, flame particles and a wider camera view.
 * Releasing undoes these, and recharge waits about a second. A TURBO bonus refills the value to
 * 100.
 */
using DerbyHost;
using pumpkin.display;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class TurboTests
	{
		[Fact]
		public void ZDrainsAndBoostsReleaseRechargesAfterASecondAndTheBonusFills()
		{
			Host host = CollisionTests.Race();
			GameObject body = Host.Find("Player/veh_chassis_rb");
			TurboBoost turbo = body.GetComponent<TurboBoost>();
			VehiclePhysics physics = body.GetComponent<VehiclePhysics>();
			float drive = turbo.GetFinalDrive();
			Camera camera = GameObject.FindGameObjectWithTag("MainCamera").camera;
			float fov = camera.fieldOfView;
			MovieClip bar = Host.Find("Player/veh_chassis_rb/PlayerInterface").GetComponent<MovieClipBehaviour>().movieClip
				.getChildByName<MovieClip>("mcTurboBar").getChildByName<MovieClip>("mcTurboBarClip");

			// Elapsed game time is measured, not assumed. With held at 1 s and a consumeCoeff of
			// 20, the expected value is 80 and the bar scaleY 0.8.
			float start = TimeManager.Instance.MasterSource.TotalTime;
			Play.Run(host, "hold Z", "wait 1");
			float held = TimeManager.Instance.MasterSource.TotalTime - start;
			Assert.Equal(100f - held * turbo.consumeCoeff, turbo.TurboValue, 0);
			Assert.Equal(turbo.TurboValue * 0.01f, bar.scaleY, 2);
			Assert.Equal(0.8f, physics.EngineNitroPower);
			Assert.Equal(drive * 0.75f, turbo.GetFinalDrive(), 3);
			Assert.Equal(60f, Host.Find("Player/veh_chassis_rb/fx_nitro(Clone)/flame_left").GetComponent<ParticleSystem>().emissionRate);
			Assert.True(camera.fieldOfView > fov + 4f);

			Play.Run(host, "release Z");
			float left = turbo.TurboValue;
			Assert.Equal(0f, physics.EngineNitroPower);
			Assert.Equal(drive, turbo.GetFinalDrive(), 3);
			Assert.Equal(0f, Host.Find("Player/veh_chassis_rb/fx_nitro(Clone)/flame_left").GetComponent<ParticleSystem>().emissionRate);
			// Nothing is recharged after 0.9 s, but by 1.4 s the value has risen.
			Play.Run(host, "wait 0.9");
			Assert.Equal(left, turbo.TurboValue);
			Play.Run(host, "wait 0.5");
			Assert.True(turbo.TurboValue > left);

			// A turbo bonus (the first or second one to spawn, 5 s apart) fills it.
			Play.Run(host, "hold Z", "wait 4", "release Z", "wait 3");
			// Four more seconds of boost leave the value clearly below full, so the refill is
			// visible.
			Assert.True(turbo.TurboValue < 99f);
			Bonus bonus = System.Array.Find((Bonus[])Object.FindObjectsOfType(typeof(Bonus)), b => b.bonusType == Bonus.BonusType.TURBO);
			Play.Run(host, "trigger enter " + bonus.name + " Player/veh_chassis_rb");
			Assert.Equal(100f, turbo.TurboValue);
		}
	}
}
