using System;
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	/// <summary>Plays from the start page into the first level's race: the intro, then the car over the start wall.</summary>
	public static class Arena
	{
		public static Host Race()
		{
			return Play.Start("wait 1", "click btPlaySP", "wait 3", "click btContinue", "wait 12",
				"place Player/veh_chassis_rb 0 1 -42", "trigger enter StartWallTrigger Player/veh_chassis_rb",
				"place Player/veh_chassis_rb 0 1 -38", "trigger exit StartWallTrigger Player/veh_chassis_rb");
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
	}
}
