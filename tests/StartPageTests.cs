/*
 * Checks the start page through a scripted host: each test starts the game with command lines,
 * then searches the printed screen text and the host's output lines for button names, labels and
 * "sound:" entries. The sound test also reads the SoundsManager singleton between steps.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class StartPageTests
	{
		[Fact]
		public void FirstRunHidesContinueAndFreeMode()
		{
			string screen = Play.Screen(Play.Start("wait 1"));
			Assert.Contains("btPlaySP", screen);
			Assert.Contains("\"Play\"", screen);
			Assert.Contains("btHighscore", screen);
			Assert.DoesNotContain("btContinueSP", screen);
			Assert.DoesNotContain("btFreeMode", screen);
		}

		[Fact]
		public void SavedProgressShowsContinue()
		{
			// Starting with the setting cl=1 is enough to show Continue, but Free Mode stays
			// hidden.
			string screen = Play.Screen(Play.StartWith("cl=1", "wait 1"));
			Assert.Contains("btContinueSP", screen);
			Assert.DoesNotContain("btFreeMode", screen);
		}

		[Fact]
		public void SoundButtonSilencesSoundAndMusicUntilClickedAgainAndHelpPageOpensAndCloses()
		{
			Host host = Play.Start("wait 1", "click btSoundOn");
			Assert.False(SoundsManager.Instance.SoundsActive);
			Assert.False(SoundsManager.Instance.MusicActive);
			string screen = Play.Screen(host);
			Assert.Contains("btSoundOff", screen);
			Assert.DoesNotContain("btSoundOn", screen);

			// Only lines printed after this count are checked, so the help click must print no
			// sound line while sound is off.
			int from = host.Output.Count;
			Play.Run(host, "click btHelp");
			screen = Play.Screen(host);
			Assert.DoesNotContain(host.Output.GetRange(from, host.Output.Count - from), l => l.StartsWith("sound:"));
			Assert.Contains("tfHelp2 \"X: handbrake\"", screen);
			Play.Run(host, "click btBack");
			Assert.DoesNotContain("tfHelp2", Play.Screen(host));

			// Turning sound back on must restart the menu music within this click's output.
			from = host.Output.Count;
			Play.Run(host, "click btSoundOff");
			Assert.True(SoundsManager.Instance.SoundsActive && SoundsManager.Instance.MusicActive);
			Assert.Contains("sound: menu_music", host.Output.GetRange(from, host.Output.Count - from));
		}
	}
}
