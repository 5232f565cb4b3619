/*
 * Checks the garage. A locked car ghosts Continue and makes Space do nothing, while an unlocked
 * one becomes the showroom car and the saved currveh. A mouse drag turns the orbit camera, and a
 * car marked as the last unlock hangs on the crane and then drops on the first garage visit.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class GarageTests
	{
		[Fact]
		public void LockedCarGhostsContinueAndSpaceWhileAnUnlockedOneIsSelectedAndSaved()
		{
			// Car 7 is saved as unlocked with its unlock already shown. btChooseRight then shows a
			// locked car.
			Host host = Play.StartWith("veh_7_unlocked=1 veh_7_unlockedShowed=1", "wait 1", "click btPlaySP", "wait 3",
				"click btChooseRight", "wait 3");
			string screen = Play.Screen(host);
			Assert.Contains("btContinue [gh]", screen);
			Assert.Contains("mcCarLocked", screen);
			Play.Run(host, "key Space", "wait 1");
			Assert.Equal(DD_Interface.Garage, Host.Find("Interface").GetComponent<DD_Interface>().State);

			// Two LeftArrow presses, each given 3 s, land on car 7, which becomes the showroom car
			// and is saved as currveh.
			Play.Run(host, "key LeftArrow", "wait 3", "key LeftArrow", "wait 3");
			Garage garage = Host.Find("GameManagers").GetComponent<Garage>();
			Assert.Equal(7, garage.ShowroomVehicleId);
			Assert.Equal(7, PlayerPrefs.GetInt("currveh", -1));
			Assert.Contains("btContinue [up]", Play.Screen(host));

			Play.Run(host, "key Space");
			Assert.Equal(DD_Interface.ChooseRace, Host.Find("Interface").GetComponent<DD_Interface>().State);
		}

		[Fact]
		public void MouseDragTurnsTheOrbitCamera()
		{
			Host host = Play.Start("wait 1", "click btPlaySP", "wait 3");
			CameraOrbit orbit = Camera.main.GetComponent<CameraOrbit>();
			float beta = orbit.Beta;
			Play.Run(host, "mouse down 400 300", "mouse move 500 300", "mouse up 500 300");
			// A 100 pixel drag to the right turns Beta by 20 degrees, that is 0.2 degree per
			// pixel.
			Assert.Equal(beta + 20f, orbit.Beta, 1);
		}

		[Fact]
		public void FirstVisitAfterAnUnlockHangsThatCarOnTheCraneAndDropsItASecondLater()
		{
			Host host = Play.StartWith("cl=1 wonderingModeLevel=0 veh_3_unlocked=1 lastUnlockedCar=3",
				"wait 1", "click btFreeMode", "wait 1", "click btGarage", "wait 0.5");
			Transform car = Host.Find("Player/veh_chassis_rb").transform;
			Assert.True(car.position.y > 2f);
			Assert.Contains("sound: unlock", host.Output);

			Play.Run(host, "wait 1");
			// After the one-second drop, the car rests at 0.5607721. lastUnlockedCar now reads -1
			// rather than the default 0 passed to GetInt, so the key was rewritten.
			Assert.Equal(0.5607721f, car.position.y, 3);
			Assert.Contains("sound: car_landing", host.Output);
			Assert.Equal(3, PlayerPrefs.GetInt("currveh", -1));
			Assert.Equal(-1, PlayerPrefs.GetInt("lastUnlockedCar", 0));
		}
	}
}
