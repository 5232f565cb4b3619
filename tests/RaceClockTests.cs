/*
 * Runs a race's countdown from 3:00 to the timeout with the master clock sped up. It takes bonuses
 * until a time bonus shows up and checks that it adds 10 s, then checks that the announcer's
 * countdown lines and the hurry-up sound come in order before the time-out.
 */
using System.Globalization;
using System.Linq;
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class RaceClockTests
	{
		[Fact]
		public void ClockCountsDownWithWarningsTakesTimeBonusesAndTimeOutWithoutTheWrecksLoses()
		{
			Host host = Race.Start("cl=1");
			string hud = Play.Screen(host);
			// Either value is accepted, because the clock may already have ticked once.
			Assert.True(hud.Contains("tfTime \"3:00\"") || hud.Contains("tfTime \"2:59\""), hud);
			int from = host.Output.Count;

			Race.Fast(host, 20f, "wait 1");
			// Takes whatever bonus is first until a time bonus exists. Each loop advances the game
			// by about 6 s at 20 times speed.
			while (TimeBonus() == null)
			{
				// Bonuses come back 5 s after one is taken, in the level's sequence.
				Play.Run(host, "trigger enter " + ((Bonus[])Object.FindObjectsOfType(typeof(Bonus)))[0].name + " Player/veh_chassis_rb");
				Race.Fast(host, 20f, "wait 0.3");
			}
			float before = Race.Manager.GameplayTime;
			Play.Run(host, "trigger enter " + TimeBonus().name + " Player/veh_chassis_rb");
			// The tolerance of 0 decimal places allows for the frame in which the bonus was taken.
			Assert.Equal(before + 10f, Race.Manager.GameplayTime, 0);
			Assert.Contains("\"+10 seconds!\"", Play.Screen(host));

			// This takes the clock to about 34 s left. With 174 s left, the wait is (174 − 34) /
			// 20 = 7 host seconds at 20 times speed.
			Race.Fast(host, 20f, "wait " + ((Race.Manager.GameplayTime - 34f) / 20f).ToString(CultureInfo.InvariantCulture));
			// About 18.4 game seconds go by, leaving roughly 15.6 s, when "Hurry up!" is on
			// screen.
			Race.Fast(host, 4f, "wait 4.6");
			Assert.Contains("\"Hurry up!\"", Play.Screen(host));
			Race.Fast(host, 4f, "wait 1.9");
			Play.Run(host, "wait 3.1");
			Race.Fast(host, 20f, "wait 1");
			Assert.Equal(DD_GameManager.GameOverTypes.Timeout, Race.Manager.GameOverType);
			string said = Race.Since(host, from);
			int s30 = said.IndexOf("speaker_30_seconds"), s20 = said.IndexOf("speaker_20_seconds");
			int hurry = said.IndexOf("sound: hurry_up"), s10 = said.IndexOf("speaker_10_seconds");
			int s5 = said.IndexOf("speaker_5_seconds"), end = said.IndexOf("TIME OUT");
			// Each line must be present and after the one before it: 30, 20, hurry-up, 10 and 5
			// seconds, then TIME OUT.
			Assert.True(0 <= s30 && s30 < s20 && s20 < hurry && hurry < s10 && s10 < s5 && s5 < end, said);
		}

		/// <summary>
		/// Returns null while no time bonus exists in the scene.
		/// </summary>
		static Bonus TimeBonus()
		{
			return ((Bonus[])Object.FindObjectsOfType(typeof(Bonus))).FirstOrDefault(b => b.bonusType == Bonus.BonusType.TIME);
		}
	}
}
