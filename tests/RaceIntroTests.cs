using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	/// <summary>Gets a race going in the host as a player would.</summary>
	internal static class Race
	{
		public static readonly string[] FromGarage = { "wait 1", "click btPlaySP", "wait 2", "click btContinue", "frames 5" };
		public static readonly string[] StartWall =
		{
			"trigger enter StartWallTrigger Player/veh_chassis_rb", "place Player/veh_chassis_rb 0 0.5 -30",
			"trigger exit StartWallTrigger Player/veh_chassis_rb"
		};

		/// <summary>Saved progress at level 2 or later: the start page's Continue, then the intro to the Go.</summary>
		public static Host Start(string saved)
		{
			return Intro(Play.StartWith(saved, "wait 1", "click btContinueSP", "frames 5"));
		}

		/// <summary>The 7 s intro, its clock run four times faster, then through the start wall.</summary>
		public static Host Intro(Host host)
		{
			Fast(host, 4f, "wait 1.75");
			Play.Run(host, StartWall);
			return host;
		}

		/// <summary>Runs the lines with the game's master clock running factor times faster.</summary>
		public static void Fast(Host host, float factor, params string[] commands)
		{
			TimeManager.Instance.MasterSource.TimeMultiplier = factor;
			Play.Run(host, commands);
			TimeManager.Instance.MasterSource.TimeMultiplier = 1f;
		}

		public static DD_GameManager Manager
		{
			get { return GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>(); }
		}

		/// <summary>What the host printed from line from on.</summary>
		public static string Since(Host host, int from)
		{
			return string.Join("\n", host.Output.GetRange(from, host.Output.Count - from));
		}
	}

	public class RaceIntroTests
	{
		[Fact]
		public void TutorialReadyRampAndTheStartWallHandTheCarToTheKeyboard()
		{
			Host host = Play.Start(Race.FromGarage);
			Assert.Equal("level_1", Application.loadedLevelName);
			Assert.Contains("mcPopupTutorial", Play.Screen(host));
			GameObject car = Host.Find("Player/veh_chassis_rb");
			Assert.False(car.GetComponent<DD_VehicleAiBase>().enabled);

			Race.Fast(host, 4f, "wait 1.03");
			Assert.Contains("sound: ready", Race.Since(host, 0));
			Assert.Contains("\"Ready...\"", Play.Screen(host));
			Race.Fast(host, 4f, "wait 0.5");
			Assert.True(car.GetComponent<DD_VehicleAiBase>().enabled);
			Assert.False(car.GetComponent<PlayerKeyboardInputs>().enabled);
			Assert.Equal(DD_GameManager.GameStates.Show, Race.Manager.GameState);

			Play.Run(host, Race.StartWall);
			Assert.Contains("\"Go!\"", Play.Screen(host));
			Assert.Equal(DD_GameManager.GameStates.Race, Race.Manager.GameState);
			Assert.True(Race.Manager.GameplayTime < 180f);
			Assert.True(car.GetComponent<PlayerKeyboardInputs>().enabled);

			VehiclePhysics physics = car.GetComponent<VehiclePhysics>();
			Assert.All(physics.Suspensions, s => Assert.Equal(36000f, s.SpringCoeff));
			Play.Run(host, "hold UpArrow", "hold LeftArrow", "hold X", "frames 2");
			Assert.Equal(1f, physics.Engine.Throttle);
			Assert.Equal(-1f, physics.Steering);
			Assert.True(physics.Handbrake);
			Play.Run(host, "release UpArrow", "release LeftArrow", "release X", "hold DownArrow", "frames 2");
			Assert.Equal(-1f, physics.Engine.Throttle);
			Assert.False(physics.Handbrake);
		}
	}
}
