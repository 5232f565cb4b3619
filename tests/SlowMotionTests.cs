/*
 * Checks RallentyManager's slow motion. It takes the master time multiplier from 1 down to a
 * target over a given time in a straight line, scales Time.fixedDeltaTime with it, and
 * StopRallenty puts both back.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class SlowMotionTests
	{
		[Fact]
		public void RallentyRampsTheMultiplierAndTheFixedStepLinearlyAndStopRestoresBoth()
		{
			Host host = Play.Start("wait 0.1");
			RallentyManager rallenty = new GameObject("RallentyManager").AddComponent<RallentyManager>();
			float step = Time.fixedDeltaTime;

			float start = TimeManager.Instance.MasterSource.TotalTime;
			// From 1 down to 0.25 over 2 s of master time.
			rallenty.BeginRallenty(new RallentyManager.RallentyData(0.25f, 2f));
			Play.Run(host, "wait 1");
			float multiplier = TimeManager.Instance.MasterSource.TimeMultiplier;
			float elapsed = TimeManager.Instance.MasterSource.TotalTime - start;
			// After e seconds the multiplier should be 1 − 0.75·e/2. For example, e = 0.8 gives
			// 0.7. The range below allows e from about 0.67 to 1.07.
			Assert.Equal(1f - 0.75f * elapsed / 2f, multiplier, 1);
			Assert.InRange(multiplier, 0.6f, 0.75f);
			Assert.Equal(step * multiplier, Time.fixedDeltaTime, 4);

			Play.Run(host, "wait 4");
			// Once the ramp is over, the multiplier stays at the target.
			Assert.Equal(0.25f, TimeManager.Instance.MasterSource.TimeMultiplier);
			Assert.Equal(step * 0.25f, Time.fixedDeltaTime, 4);

			rallenty.StopRallenty();
			Assert.Equal(1f, TimeManager.Instance.MasterSource.TimeMultiplier);
			// The fixed step must come back exactly, not just to within a rounding error.
			Assert.Equal(step, Time.fixedDeltaTime);
		}
	}
}
