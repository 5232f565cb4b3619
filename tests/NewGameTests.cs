/*
 * Checks the start page's Play button. With no saved progress it goes straight to the garage. With
 * saved progress it first asks; No keeps cl and stays on the start page, and Yes sets cl and ts to
 * 0 and opens the garage.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class NewGameTests
	{
		[Fact]
		public void FirstRunPlayOpensTheGarageAtOnce()
		{
			Host host = Play.Start("wait 1", "click btPlaySP", "wait 3");
			Assert.Equal("garage", Application.loadedLevelName);
			Assert.Contains("tfChooseCar \"Choose your car\"", Play.Screen(host));
		}

		[Fact]
		public void PlayOverSavedProgressAsksFirstNoKeepsItYesResetsItAndOpensTheGarage()
		{
			Host host = Play.StartWith("cl=2 ts=5000", "wait 1", "click btPlaySP");
			Assert.Contains("btPopupSPYes", Play.Screen(host));

			Play.Run(host, "click btPopupSPNo", "wait 1");
			Assert.DoesNotContain("mcPopupSP", Play.Screen(host));
			// The default of -1 makes a missing key fail, as well as a changed one.
			Assert.Equal(2, PlayerPrefs.GetInt("cl", -1));
			Assert.NotEqual("garage", Application.loadedLevelName);

			Play.Run(host, "click btPlaySP", "click btPopupSPYes", "wait 3");
			Assert.Equal(0, PlayerPrefs.GetInt("cl", -1));
			Assert.Equal(0, PlayerPrefs.GetInt("ts", -1));
			Assert.Equal("garage", Application.loadedLevelName);
		}
	}
}
