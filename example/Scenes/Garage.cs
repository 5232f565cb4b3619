using System.Collections.Generic;
using UnityEngine;

namespace DerbyHost
{
	public static partial class Scenes
	{
		/// <summary>
		/// The showroom: a level root holding the player's car, the crane's chain, the camera, the race sounds and
		/// the announcer, and the landing dust.
		/// </summary>
		static void BuildGarage()
		{
			GameObject root = LevelRootObject();

			GameObject car = BuildCar("Player", root, new Vector3(0f, 0.5607721f, 0f), Quaternion.identity);
			car.tag = "Player";
			car.AddComponent<EnvShiftController>();

			// The crane: the root moves the chain, the hook carries the car, the joint hangs between them.
			GameObject chainRoot = Child(root, "ChainRoot", new Vector3(0f, 10f, 0f));
			chainRoot.tag = "ChainRoot";
			Rigidbody chainRootRb = chainRoot.AddComponent<Rigidbody>();
			chainRootRb.isKinematic = true;
			chainRoot.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
			GameObject hook = Child(chainRoot, "Chain", new Vector3(0f, -0.7f, 0f));
			hook.tag = "Chain";
			Rigidbody hookRb = hook.AddComponent<Rigidbody>();
			hookRb.mass = 50f;
			hook.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.6f, 0.3f);
			Visual(hook, new Vector3(0.3f, 0.6f, 0.3f), Mat("garage_hook", "Diffuse"));
			GameObject joint = Child(chainRoot, "ChainJoint", new Vector3(0f, -7.39f, 0f));
			joint.tag = "ChainJoint";
			Rigidbody jointRb = joint.AddComponent<Rigidbody>();
			jointRb.mass = 20f;
			joint.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
			HingeJoint hinge = joint.AddComponent<HingeJoint>();
			hinge.connectedBody = hookRb;
			hinge.axis = Vector3.right;

			BuildCamera(root, car, new Vector3(5.5f, 1.5f, -4f));
			BuildRaceSounds(root);
			BuildSpeaker(root);

			GameObject dust = Child(root, "GarageLandedFx", Vector3.zero);
			dust.AddComponent<ParticleSystem>().emissionRate = 40f;
			dust.AddComponent<GarageLandedFx>();
		}

		/// <summary>
		/// The scene's root with its LevelRoot: the persistent managers are put under it while the scene runs.
		/// </summary>
		static GameObject LevelRootObject()
		{
			GameObject root = new GameObject("LevelRoot");
			root.AddComponent<LevelRoot>();
			return root;
		}

		/// <summary>
		/// The main camera: follow camera with its setups, showroom orbit, trap camera and depth of field.
		/// </summary>
		static GameObject BuildCamera(GameObject root, GameObject car, Vector3 position)
		{
			GameObject go = Child(root, "Main Camera", Vector3.zero);
			go.tag = "MainCamera";
			go.transform.position = position;
			Camera camera = go.AddComponent<Camera>();
			camera.fieldOfView = 45f;

			GameCamera gameCamera = go.AddComponent<GameCamera>();
			gameCamera.camSetupList = new List<GameCamera.CamSetup>
			{
				CamSetup(new Vector3(0f, 2.2f, -6.5f), new Vector3(0f, 1.0f, 2.0f), 45f, 0.4f),
				CamSetup(new Vector3(0f, 3.5f, -9.0f), new Vector3(0f, 1.0f, 3.0f), 50f, 0.3f),
				CamSetup(new Vector3(0f, 1.4f, -4.5f), new Vector3(0f, 1.0f, 2.0f), 55f, 0.5f)
			};
			gameCamera.backCamSetup = CamSetup(new Vector3(0f, 2.2f, 6.5f), new Vector3(0f, 1.0f, -2.0f), 50f, 0f);

			FollowVehicle follow = go.AddComponent<FollowVehicle>();
			follow.sourceOffset = new Vector3(0f, 2.2f, -6.5f);
			follow.targetOffset = new Vector3(0f, 1.0f, 2.0f);

			GarageCam garageCam = go.AddComponent<GarageCam>();
			garageCam.vehicle = car.transform.Find("veh_chassis_rb").gameObject;

			TrapCamera trapCamera = go.AddComponent<TrapCamera>();
			// Long enough to watch the effect go off: it starts a second of slowed game time after the car drives on.
			trapCamera.trapCameraDuration = 3f;
			trapCamera.sourceOffset = new Vector3(0f, 12f, -18f);

			go.AddComponent<DepthOfFieldController>();
			go.AddComponent<DepthOfField>();
			return go;
		}

		static GameCamera.CamSetup CamSetup(Vector3 source, Vector3 target, float fovBase, float fovSpeedMult)
		{
			GameCamera.CamSetup setup = new GameCamera.CamSetup();
			setup.sourceOffset = source;
			setup.targetOffset = target;
			setup.fovBase = fovBase;
			setup.fovSpeedMult = fovSpeedMult;
			return setup;
		}

		/// <summary>
		/// GameSoundManager: the race and garage sounds (blank clips).
		/// </summary>
		static void BuildRaceSounds(GameObject root)
		{
			GameObject go = Child(root, "GameSoundManager", Vector3.zero);
			go.tag = "GameSoundManager";
			DD_SoundsManager sounds = go.AddComponent<DD_SoundsManager>();
			sounds.hurryUp = Clip("hurry_up", 2f);
			sounds.lastSeconds = Clip("last_seconds_beep", 0.5f);
			// The jingles end within the race's 2 s ending, so the announcer's finale follows them in the arena.
			sounds.posJingle = Clip("positive_jingle", 1.5f);
			sounds.negJingle = Clip("negative_jingle", 1.5f);
			sounds.bonusMoney = Clip("bonus_money", 1f);
			sounds.bonusTurbo = Clip("bonus_turbo", 1f);
			sounds.bonusTime = Clip("bonus_time", 1f);
			sounds.bonusEnergy = Clip("bonus_energy", 1f);
			sounds.bonusTrap = Clip("bonus_trap", 1f);
			sounds.ready = Clip("ready", 1.5f);
			sounds.go = Clip("go", 1f);
			sounds.crowdOoh = Clips("crowd_ooh", 3, 2.5f);
			sounds.crowdCheering = Clips("crowd_cheering", 3, 4f);
			sounds.garageCarEnter = Clip("garage_car_enter", 1.5f);
			sounds.garageCarExit = Clip("garage_car_exit", 1.5f);
			sounds.achievOk = Clip("achievement_ok", 1.5f);
			sounds.achievFailed = Clip("achievement_failed", 1.5f);
			sounds.rainSnd = Clip("rain", 20f);
			sounds.bgPublicLoud = Clip("crowd_background", 30f);
			sounds.explosions = new List<AudioClip>(Clips("explosion", 3, 2f));
			sounds.recklessDrive = new List<AudioClip>(Clips("reckless_drive", 3, 1.5f));
			sounds.car_entry = Clip("car_entry", 1.2f);
			sounds.car_exit = Clip("car_exit", 1.2f);
			sounds.car_landing = Clip("car_landing", 0.8f);
			sounds.car_release = Clip("car_release", 0.6f);
			sounds.chains_loop = Clip("chains_loop", 2f);
			sounds.crane_entry = Clip("crane_entry", 1.5f);
			sounds.crane_exit = Clip("crane_exit", 1.5f);
			sounds.trapActive = Clip("trap_active", 1f);
			sounds.lastSecondsTrap = Clip("trap_last_seconds", 0.5f);
		}

		/// <summary>
		/// Speaker: the announcer's lines, each event with its cooldown, priority and how long a request may wait.
		/// </summary>
		static void BuildSpeaker(GameObject root)
		{
			GameObject go = Child(root, "Speaker", Vector3.zero);
			go.tag = "Speaker";
			SpeakerSounds speaker = go.AddComponent<SpeakerSounds>();
			speaker.slideshowFirstPart = Clips("speaker_intro_first", 2, 3f);
			speaker.slideshowSecondPart = Clips("speaker_intro_second", 2, 3f);
			speaker.slideshowEntire = Clips("speaker_intro", 2, 5f);
			speaker.carExploded = SpeakerEvent("speaker_car_exploded", SpeakerSounds.SoundsType.CarExploded, 3f, 1f);
			speaker.explosion = SpeakerEvent("speaker_explosion", SpeakerSounds.SoundsType.Explosion, 3f, 2f);
			speaker.carDestroyed = SpeakerEvent("speaker_car_destroyed", SpeakerSounds.SoundsType.CarDestroyed, 3f, 1f);
			speaker.carInExplosionTrap = SpeakerEvent("speaker_explosion_trap", SpeakerSounds.SoundsType.CarInExplosionTrap, 4f, 2f);
			speaker.carInElectricalTrap = SpeakerEvent("speaker_electric_trap", SpeakerSounds.SoundsType.CarInElectricalTrap, 4f, 2f);
			speaker.carInSpringTrap = SpeakerEvent("speaker_spring_trap", SpeakerSounds.SoundsType.CarInSpringTrap, 4f, 2f);
			speaker.crashes = SpeakerEvent("speaker_crash", SpeakerSounds.SoundsType.Crashes, 5f, 3f);
			speaker.randomSpeaker = SpeakerEvent("speaker_random", SpeakerSounds.SoundsType.RandomSpeaker, 10f, 5f);
			speaker.playerHitTrap = SpeakerEvent("speaker_player_hit_trap", SpeakerSounds.SoundsType.PlayerHitTrap, 4f, 2f);
			speaker.playerHit = SpeakerEvent("speaker_player_hit", SpeakerSounds.SoundsType.PlayerHit, 6f, 4f);
			speaker.playerBonusEnergy = SpeakerEvent("speaker_bonus_energy", SpeakerSounds.SoundsType.PlayerBonusEnergy, 3f, 2f);
			speaker.playerBonusTime = SpeakerEvent("speaker_bonus_time", SpeakerSounds.SoundsType.PlayerBonusTime, 3f, 2f);
			speaker.playerBonusTurbo = SpeakerEvent("speaker_bonus_turbo", SpeakerSounds.SoundsType.PlayerBonusTurbo, 3f, 2f);
			speaker.finalAfterPosJingle = SpeakerEvent("speaker_final_win", SpeakerSounds.SoundsType.FinalAfterPosJingle, 0f, 0f);
			speaker.finalAfterTimesUp = SpeakerEvent("speaker_final_times_up", SpeakerSounds.SoundsType.FinalAfterTimesUp, 0f, 0f);
			speaker.finalAfterNegJingle = SpeakerEvent("speaker_final_lose", SpeakerSounds.SoundsType.FinalAfterNegJingle, 0f, 0f);
			speaker.hurryUp30Less = Clip("speaker_30_seconds", 2f);
			speaker.hurryUp20Less = Clip("speaker_20_seconds", 2f);
			speaker.hurryUp10Less = Clip("speaker_10_seconds", 2f);
			speaker.hurryUp05Less = Clip("speaker_5_seconds", 2f);
		}

		/// <summary>
		/// One announcer event of three lines: replayed no sooner than delay seconds, lower priority first,
		/// a request dropped after waiting 3 s.
		/// </summary>
		static SpeakerSounds.SpeakerEvent SpeakerEvent(string name, SpeakerSounds.SoundsType type, float delay, float priority)
		{
			SpeakerSounds.SpeakerEvent e = new SpeakerSounds.SpeakerEvent();
			e.clip = Clips(name, 3, 2f);
			e.eventType = type;
			e.delayTime = delay;
			e.priority = priority;
			e.elapsedDelayTime = 3f;
			return e;
		}
	}
}
