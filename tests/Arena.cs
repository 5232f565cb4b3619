using System;
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	/// <summary>Plays from the start page into the first level's race (the intro, then the car over the start wall), and the trap.</summary>
	public static class Arena
	{
		public static Host Race(params string[] then)
		{
			Host host = Play.Start("wait 1", "click btPlaySP", "wait 3", "click btContinue", "wait 12");
			Play.Run(host, OverTheWall("Player"));
			Play.Run(host, then);
			return host;
		}

		/// <summary>The car's chassis through the start-wall trigger, from the ramp into the arena.</summary>
		public static string[] OverTheWall(string car)
		{
			string body = car + "/veh_chassis_rb";
			return new[] { "place " + body + " 0 1 -42", "trigger enter StartWallTrigger " + body, "place " + body + " 0 1 -38", "trigger exit StartWallTrigger " + body };
		}

		public static string Since(Host host, int from)
		{
			return string.Join("\n", host.Output.GetRange(from, host.Output.Count - from));
		}

		/// <summary>Runs frames until done holds, at most the given seconds of frames.</summary>
		public static void Until(Host host, Func<bool> done, float seconds = 60f)
		{
			for (int i = 0; i < seconds * 60f && !done(); i++)
				Play.Run(host, "frames 1");
			Assert.True(done());
		}

		/// <summary>Runs the game clock ten times faster until the trap arms (its icon shows).</summary>
		public static void ArmTrap(Host host)
		{
			MeshRenderer icon = Host.Find("Trap/TrapTrigger").GetComponent<MeshRenderer>();
			TimeManager.Instance.MasterSource.TimeMultiplier = 10f;
			Until(host, () => icon.enabled);
			TimeManager.Instance.MasterSource.TimeMultiplier = 1f;
		}

		/// <summary>The car drives onto the pad; waits for the effect and returns what was printed meanwhile.</summary>
		public static string SetOffTrap(Host host, string car)
		{
			int from = host.Output.Count;
			Play.Run(host, "trigger enter Trap/TrapTrigger " + car + "/veh_chassis_rb");
			Until(host, () => Since(host, from).Contains("TrapActive "), 3f);
			return Since(host, from);
		}
	}
}
