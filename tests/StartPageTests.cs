using DerbyHost;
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
			string screen = Play.Screen(Play.StartWith("cl=1", "wait 1"));
			Assert.Contains("btContinueSP", screen);
			Assert.DoesNotContain("btFreeMode", screen);
		}
	}
}
