/*
 * Checks the race choice pages. Continue marks the saved arena and shows a loading bar at 10%, and
 * the level loads within three frames. Free mode allows only arenas already reached and shows each
 * arena's mission; its Continue starts the race, and Garage leaves for the garage.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class RaceChoiceTests
	{
		[Fact]
		public void ContinueOpensTheSavedLevelWhichLoadsByItselfWithItsBar()
		{
			Host host = Play.StartWith("cl=2", "wait 1", "click btContinueSP");
			string screen = Play.Screen(host);
			// cl=2 marks arena 3 as "up" and shows the next arena, which has not been reached, as
			// "gh".
			Assert.Contains("btArena3 [up]", screen);
			Assert.Contains("btArena4 [gh]", screen);
			Assert.Contains("mcLoading [10]", screen);
			Assert.Contains("tfLoading \"10%\"", screen);
			Play.Run(host, "frames 3");
			Assert.Equal("level_3", Application.loadedLevelName);
			Assert.Contains("tfLevelLabel \"Mud Pit\"", Play.Screen(host));
		}

		[Fact]
		public void FreeModePicksOnlyReachedArenasAndContinueOrGarageLeave()
		{
			Host host = Play.StartWith("cl=3 wonderingModeLevel=2", "wait 1", "click btFreeMode");
			string screen = Play.Screen(host);
			Assert.Contains("btArena3 [dn]", screen);
			Assert.Contains("btArena4 [gh]", screen);
			Assert.Contains("\"Wreck 5 cars with the turbo on\"", screen);
			Assert.DoesNotContain("btSoundOff", screen);

			// Clicking the arena that has not been reached changes nothing, and arena 2 then
			// becomes the chosen one.
			Play.Run(host, "click btArena4", "click btArena2");
			screen = Play.Screen(host);
			Assert.Contains("btArena2 [dn]", screen);
			Assert.Contains("tfLevelLabel \"Scrapyard\"", screen);
			Assert.Contains("\"Set off the trap 7 times\"", screen);
			Play.Run(host, "click btContinueToRace", "frames 3");
			Assert.Equal("level_2", Application.loadedLevelName);

			// A second host checks the other exit, from free mode to the garage.
			host = Play.StartWith("cl=3 wonderingModeLevel=2", "wait 1", "click btFreeMode", "click btGarage", "wait 1");
			Assert.Equal("garage", Application.loadedLevelName);
		}
	}
}
