/*
 * Checks PlayerKeyboardInputs on a bare object: steering is the axis value raised to the power
 * 0.55 with its sign kept, and X holds the handbrake.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class KeyboardTests
	{
		[Fact]
		public void SteeringFollowsThePowerCurveOnBothSidesAndXIsTheHandbrake()
		{
			Host host = Play.Start("wait 0.1");
			PlayerKeyboardInputs keys = new GameObject("car").AddComponent<PlayerKeyboardInputs>();

			Play.Run(host, "axis Horizontal 0.5");
			// Worked example: 0.5 gives 0.5^0.55, about 0.683, and -0.25 gives -(0.25^0.55), about
			// -0.467.
			Assert.Equal(Mathf.Pow(0.5f, 0.55f), keys.Steering, 4);
			Play.Run(host, "axis Horizontal -0.25");
			Assert.Equal(-Mathf.Pow(0.25f, 0.55f), keys.Steering, 4);

			Assert.False(keys.Handbrake);
			Play.Run(host, "hold X");
			Assert.True(keys.Handbrake);
			Play.Run(host, "release X");
			Assert.False(keys.Handbrake);
		}
	}
}
