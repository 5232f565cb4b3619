/*
 * Follows the host's "sound: " lines through a first race to check music, announcer lines and game
 * sounds. ToTheArena starts a new game and moves the car through the start wall after a chosen
 * intro time. Sounds takes the clip names printed from a given output line on. The tests cover win
 * and loss endings, the limit of seven game sounds at once, announcer lines one at a time, hit
 * volume and the sound button.
 */
using System.Collections.Generic;
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class SoundTests
	{
		/// <summary>A new game to the first race, the intro given `intro` seconds before the car enters the arena.</summary>
		static Host ToTheArena(float intro = 3f)
		{
			// The intro time is formatted with the invariant culture so it always has a decimal
			// point. The car is placed before the start wall, reported entering it, moved past it
			// and reported leaving it.
			return Play.Start("wait 0.5", "click btPlaySP", "wait 2", "click btContinue", "wait " + intro.ToString(System.Globalization.CultureInfo.InvariantCulture),
				"place Player/veh_chassis_rb 0 1 -41", "trigger enter StartWallTrigger Player/veh_chassis_rb",
				"place Player/veh_chassis_rb 0 1 -38", "trigger exit StartWallTrigger Player/veh_chassis_rb");
		}

		/// <summary>The sounds the host printed from line `from` on, by clip name.</summary>
		static List<string> Sounds(Host host, int from = 0)
		{
			List<string> sounds = new List<string>();
			for (int i = from; i < host.Output.Count; i++)
				if (host.Output[i].StartsWith("sound: "))
					sounds.Add(host.Output[i].Substring(7));
			return sounds;
		}

		[Fact]
		public void MenuAndRaceMusicTheIntroLineAndAWonRaceEndingOnTheRewardPage()
		{
			Host host = ToTheArena(11f);
			List<string> sounds = Sounds(host);
			Assert.Equal("menu_music", sounds[0]);
			Assert.Contains("ingame_music", sounds);
			// The intro is one line, or two parts, a first and a second.
			Assert.True(sounds.Contains("speaker_intro_1") || sounds.Contains("speaker_intro_2")
				|| sounds.FindAll(s => s.StartsWith("speaker_intro_first") || s.StartsWith("speaker_intro_second")).Count == 2);
			Assert.Contains("ready", sounds);

			// The cheat key wins: the jingle silences the rest, the announcer's finale follows it, then the reward page.
			int from = host.Output.Count;
			Play.Run(host, "key K", "wait 1");
			Assert.Equal(new[] { "positive_jingle" }, Sounds(host, from));
			Assert.False(System.Array.Exists(Object.FindObjectsOfType(typeof(AudioSource)) as AudioSource[], a => a.isPlaying && a.clip.name != "positive_jingle"));
			Play.Run(host, "wait 12");
			sounds = Sounds(host, from);
			// Digits and then an underscore are trimmed off the end, so a numbered variant such as
			// "speaker_final_win_2" compares as "speaker_final_win".
			Assert.Equal(new[] { "positive_jingle", "speaker_final_win", "menu_music" }, sounds.GetRange(0, 3).ConvertAll(s => s.TrimEnd('1', '2', '3').TrimEnd('_')));
			// A win plays five reward panel sounds, and the unlock popup is the last sound.
			Assert.Equal(5, sounds.FindAll(s => s == "reward_panel").Count);
			Assert.Equal("unlock_popup", sounds[sounds.Count - 1]);

			// Back to the start page: the menu music goes on, not started again.
			from = host.Output.Count;
			Play.Run(host, "click btMenu", "wait 1");
			// Only the click is printed, which shows the menu music was not started again.
			Assert.Equal(new[] { "click" }, Sounds(host, from));
		}

		[Fact]
		public void ATimeOutHasItsOwnFinaleAndTheLosingPageItsPanels()
		{
			Host host = ToTheArena();
			Host.Find("GameManagers").GetComponent<DD_GameManager>().GameOverType = DD_GameManager.GameOverTypes.Timeout;
			int from = host.Output.Count;
			Play.Run(host, "wait 10");
			List<string> sounds = Sounds(host, from);
			Assert.Equal("negative_jingle", sounds[0]);
			// The first announcer finale line is the time-up one.
			Assert.Contains("speaker_final_times_up", sounds.Find(s => s.StartsWith("speaker_final")));
			Assert.Equal(3, sounds.FindAll(s => s == "reward_panel").Count);
		}

		[Fact]
		public void SevenGameSoundsAtOnceAndTheEighthIsDropped()
		{
			Host host = ToTheArena();
			DD_SoundsManager manager = Host.Find("GameSoundManager").GetComponent<DD_SoundsManager>();
			int from = host.Output.Count;
			for (int i = 0; i < 8; i++)
				manager.OnBonusScore();
			// Eight bonus sounds are started in one go, and the eighth is dropped.
			Assert.Equal(7, Sounds(host, from).FindAll(s => s == "bonus_money").Count);
		}

		[Fact]
		public void TheAnnouncerSpeaksOneLineAtATime()
		{
			Host host = ToTheArena();
			Play.Run(host, "wait 12");
			int from = host.Output.Count;
			Play.Run(host, "trigger enter bonus_0 Player/veh_chassis_rb", "trigger enter bonus_1 Player/veh_chassis_rb", "wait 1");
			// Within the first second, only one of the two bonus announcements is spoken.
			Assert.Single(Sounds(host, from).FindAll(s => s.StartsWith("speaker_bonus")));
			Play.Run(host, "wait 2");
			List<string> sounds = Sounds(host, from);
			Assert.Equal(2, sounds.FindAll(s => s.StartsWith("speaker_bonus")).Count);
			// "bonus_" matches only the two pickup sounds, because the announcer clips start with
			// "speaker_".
			Assert.Equal(2, sounds.FindAll(s => s.StartsWith("bonus_")).Count);
		}

		[Fact]
		public void HarderHitsAreLouderAndTheSoundButtonSilencesEverything()
		{
			Host host = ToTheArena();
			Play.Run(host, "place Player/veh_chassis_rb -14 0.5 4", "collide Player/veh_chassis_rb opponent_1/veh_chassis_rb 5");
			// The source playing after the light hit is kept, so the heavy hit's clip and volume
			// are read from the same source.
			AudioSource hit = System.Array.Find(Host.Find("Player/veh_chassis_rb").GetComponents<AudioSource>(), s => s.isPlaying);
			Assert.Equal("car_hit_light", hit.clip.name);
			float light = hit.volume;
			Play.Run(host, "wait 1", "collide Player/veh_chassis_rb opponent_1/veh_chassis_rb 30");
			Assert.Equal("car_hit_heavy", hit.clip.name);
			Assert.True(hit.volume > light);

			int from = host.Output.Count;
			AudioSource crowd = System.Array.Find(Host.Find("GameSoundManager").GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "crowd_background");
			Play.Run(host, "click btSoundOn", "wait 1", "collide Player/veh_chassis_rb opponent_1/veh_chassis_rb 30");
			Assert.True(crowd.mute);
			Play.Run(host, "click btSoundOff");
			Assert.False(crowd.mute);
			// Only the button's click is printed. The hit while muted makes no sound, and turning
			// the sound back on prints the in-game music again.
			Assert.Equal(new[] { "click", "ingame_music" }, Sounds(host, from));
		}
	}
}
