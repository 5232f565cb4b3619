/*
 * Checks level 2's effects in races started with Continue from a saved game. It covers rain that
 * runs from the start and stops once the race has ended, the ground placer's height on the ground,
 * in mud and in the air, each car's livery texture, and the start line's fireworks, crowd and rack
 * collider.
 */
using DerbyHost;
using UnityEngine;
using Xunit;

namespace Derby.Tests
{
	public class EffectsTests
	{
		/// <summary>The saved game's race on level 2, started from the start page's Continue.</summary>
		static Host RaceOnLevel2(string saved)
		{
			// The saved pairs follow cl=1 after a space, so an empty saved string leaves cl=1
			// alone.
			return Play.StartWith("cl=1 " + saved, "wait 2", "click btContinueSP", "wait 3");
		}

		static string Texture(string path)
		{
			// Name of the main texture on the renderer's shared material. This throws if the
			// object has no renderer or the material has no texture.
			return Host.Find(path).GetComponent<MeshRenderer>().sharedMaterial.mainTexture.name;
		}

		[Fact]
		public void RainFallsFromTheStartOnLevel2AndStopsWhenTheRaceEnds()
		{
			Host host = RaceOnLevel2("");
			GameObject rain = Host.Find("Rain");
			ParticleSystem drops = rain.GetComponent<ParticleSystem>();
			Assert.True(rain.active);
			Assert.True(drops.isPlaying);

			// A finished game-over leads to the empty_scene load within 12 s, and the rain's
			// particles must have stopped by then.
			GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>().GameOverType = DD_GameManager.GameOverTypes.Finished;
			Play.Run(host, "wait 12");
			Assert.Equal("empty_scene", Application.loadedLevelName);
			Assert.False(drops.isPlaying);
		}

		[Fact]
		public void GroundPlacerSitsOnTheWheelsContactsOnTheMudInMudAndRidesWithTheCarInTheAir()
		{
			Host host = RaceOnLevel2("");
			Transform placer = Host.Find("Player/veh_chassis_rb/PlacerOnGround").transform;
			Play.Run(host, "place Player 5 0.5 -20");
			// Compared as strings, so the placer must match (5, 0.05, -20) as Vector3 rounds it
			// for printing, not bit for bit.
			Assert.Equal(new Vector3(5f, 0.05f, -20f).ToString(), placer.position.ToString());

			// Inside the mud, the placer rises from 0.05 to 0.2 and returns on exit. With the car
			// at height 3, it sits 0.45 below at 2.55, the same gap as at 0.5, so it rides with
			// the car.
			Play.Run(host, "place Player 12 0.5 -12", "trigger enter mud Player/veh_chassis_rb");
			Assert.Equal(0.2f, placer.position.y, 3);
			Play.Run(host, "trigger exit mud Player/veh_chassis_rb");
			Assert.Equal(0.05f, placer.position.y, 3);

			Play.Run(host, "place Player 0 3 0");
			Assert.Equal(2.55f, placer.position.y, 3);
		}

		[Fact]
		public void EachCarWearsItsLiveryByNumber()
		{
			RaceOnLevel2("currveh=1 veh_1_unlocked=1");
			Assert.Equal("Player02_D", Texture("Player/veh_chassis"));
			Assert.Equal("Player02_D", Texture("Player/veh_chassis/door_left"));
			Assert.Equal("Enemy02", Texture("opponent_1/veh_chassis"));
			Assert.Equal("Enemy03", Texture("opponent_2/veh_chassis"));
			// The pilot's material has no texture, so it is checked for null here; calling Texture
			// on it would throw.
			Assert.Null(Host.Find("Player/veh_chassis/Pilot").GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
		}

		[Fact]
		public void StartLinePlaysFireworksAndCrowdAndItsClipStartsEmittersAndSwitchesACollider()
		{
			// The crowd's welcome (4 s) is over when the car comes down the ramp.
			Host host = RaceOnLevel2("");
			Play.Run(host, "wait 2");
			int from = host.Output.Count;
			// Output is counted from just before the trigger, so only the sounds that follow it
			// are searched.
			Play.Run(host, "trigger enter StartLineTrigger Player/veh_chassis_rb", "wait 1.2");
			string said = string.Join("\n", host.Output.GetRange(from, host.Output.Count - from));
			Assert.Contains("sound: fireworks", said);
			Assert.Contains("sound: crowd_cheering", said);
			Assert.True(Host.Find("sparks_left").GetComponent<ParticleSystem>().isPlaying);
			Assert.True(Host.Find("sparks_right").GetComponent<ParticleSystem>().isPlaying);
			GameObject rack = Host.Find("fireworks_rack");
			Assert.True(rack.active && rack.collider.enabled);
			// The rack's collider is on 1.2 s after the trigger and off 2 s later.
			Play.Run(host, "wait 2");
			Assert.False(rack.collider.enabled);
			// The next car over the line switches the rack's collider on again.
			Play.Run(host, "trigger enter StartLineTrigger Player/veh_chassis_rb", "wait 1.2");
			Assert.True(rack.collider.enabled);
		}
	}
}
