/*
 * Starts the host with the LANG environment variable set to a locale, then checks which texts the
 * screen dump shows, whether the language flag button is present, and which language events the
 * host sent as HTTP pings. StartIn holds the chosen LANG only while the host starts and runs its
 * first second, and restores the previous value afterwards. The flag switches between Hungarian
 * and English. A locale with no strings, or the English layout, gives English with no flag.
 */
using System;
using DerbyHost;
using Xunit;

namespace Derby.Tests
{
	public class LanguageTests
	{
		/// <summary>Starts the host on a machine whose language is lang, with the interface in the given layout.</summary>
		static Host StartIn(string lang, DD_Interface.LangSelectorType layout = DD_Interface.LangSelectorType.mono)
		{
			// The previous value, which may be null, is put back in the finally block, so later
			// tests start with it even if starting the host throws.
			string saved = Environment.GetEnvironmentVariable("LANG");
			Environment.SetEnvironmentVariable("LANG", lang);
			try
			{
				Host host = Play.Start();
				// The layout is set before the one-second wait, so the interface runs that wait
				// with the chosen layout.
				Host.Find("Interface").GetComponent<DD_Interface>().langSelType = layout;
				Play.Run(host, "wait 1");
				return host;
			}
			finally
			{
				Environment.SetEnvironmentVariable("LANG", saved);
			}
		}

		[Fact]
		public void TheFlagSwitchesEveryTextToEnglishAndBack()
		{
			Host host = StartIn("hu_HU.UTF-8");
			Play.Run(host, "click btHelp");
			string screen = Play.Screen(host);
			// The flag names the language it switches to: EN while the texts are Hungarian, HU
			// once they are English.
			Assert.Contains("mcLangFlags [EN]", screen);
			Assert.Contains("\"Játék\"", screen);
			Assert.Contains("\"X: kézifék\"", screen);

			Play.Run(host, "click mcLangFlags");
			screen = Play.Screen(host);
			Assert.Contains("mcLangFlags [HU]", screen);
			Assert.Contains("\"Play\"", screen);
			Assert.Contains("\"X: handbrake\"", screen);

			Play.Run(host, "click mcLangFlags");
			screen = Play.Screen(host);
			Assert.Contains("\"Játék\"", screen);
			Assert.Contains("\"X: kézifék\"", screen);
			// One event is sent for each change, in order: non_en at start, click_en_flag at the
			// first click, return_to_original_language at the second.
			Assert.Equal(new[] { "non_en", "click_en_flag", "return_to_original_language" }, Pings(host));
		}

		[Fact]
		public void ALanguageTheStringsLackIsEnglishWithoutAFlag()
		{
			Host host = StartIn("de_DE.UTF-8");
			string screen = Play.Screen(host);
			Assert.Contains("\"Play\"", screen);
			Assert.DoesNotContain("mcLangFlags", screen);
			Assert.Equal(new[] { "en_version_only" }, Pings(host));
		}

		[Fact]
		public void TheEnglishLayoutHidesTheFlag()
		{
			Host host = StartIn("hu_HU.UTF-8", DD_Interface.LangSelectorType.eng);
			string screen = Play.Screen(host);
			Assert.DoesNotContain("mcLangFlags", screen);
			Assert.Equal("en", Localizations.Instance.currentLanguage);
			Assert.Contains("\"Play\"", screen);
		}

		/// <summary>The language pings the host printed, by their event name.</summary>
		static string[] Pings(Host host)
		{
			// Keeps only the host's external-link lines. The name is the text after
			// "totalwreckage_" (14 characters) up to the next slash:
			// ".../totalwreckage_non_en/..." gives "non_en".
			return host.Output.FindAll(l => l.StartsWith("external: http") && l.Contains("totalwreckage_"))
				.ConvertAll(l => l.Substring(l.IndexOf("totalwreckage_") + 14).Split('/')[0]).ToArray();
		}
	}
}
