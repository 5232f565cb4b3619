using System.Collections.Generic;
using UnityEngine;

namespace DerbyHost
{
	public static partial class Scenes
	{
		/// <summary>
		/// An arena, level_1 .. level_7 (harder levels hold more opponents). The arena's centre is the origin;
		/// the player's car waits on the start ramp to the south (z = -55), the start wall stands at z = -40,
		/// and the AI drives the car down the ramp into the arena.
		/// </summary>
		static void BuildLevel(int level)
		{
			GameObject root = LevelRootObject();

			GameObject car = BuildCar("Player", root, new Vector3(0f, 2.5f, -55f), Quaternion.identity);
			car.tag = "Player";
			car.AddComponent<EnvShiftController>();

			BuildCamera(root, car, new Vector3(0f, 4.7f, -61.5f));
			BuildRaceSounds(root);
			BuildSpeaker(root);
			Child(root, "RallentyManager", Vector3.zero).AddComponent<RallentyManager>();
			Child(root, "VehicleCollisionsManager", Vector3.zero).AddComponent<VehicleCollisionsManager>();
			BuildArena(root);
			BuildOpponents(root, level);
			BuildBonuses(root, level);
			BuildTrap(root);
			BuildStart(root);
			BuildRain(root);
			BuildBillboard(root, "Billboard_1", new Vector3(-20f, 6f, 28f));
			BuildBillboard(root, "Billboard_2", new Vector3(20f, 6f, 28f));
		}

		/// <summary>
		/// The ground, the start ramp and the arena's walls (names as the collision handler reads them).
		/// </summary>
		static void BuildArena(GameObject root)
		{
			GameObject arena = Child(root, "Arena", Vector3.zero);
			GameObject terrain = Child(arena, "terrain", new Vector3(0f, -0.5f, 0f));
			terrain.AddComponent<BoxCollider>().size = new Vector3(80f, 1f, 80f);
			GameObject ramp = Child(arena, "star_ramp", new Vector3(0f, 1.2f, -52f));
			ramp.AddComponent<BoxCollider>().size = new Vector3(8f, 0.5f, 24f);
			float[] sides = { -40f, 40f };
			foreach (float side in sides)
			{
				Child(arena, "wall_x" + side, new Vector3(side, 1.5f, 0f)).AddComponent<BoxCollider>().size = new Vector3(1f, 3f, 80f);
				Child(arena, "wall_z" + side, new Vector3(0f, 1.5f, side)).AddComponent<BoxCollider>().size = new Vector3(80f, 3f, 1f);
			}
			// Tyre stacks: hitting them does no damage.
			GameObject tyres = Child(arena, "tyres", new Vector3(0f, 0.5f, 30f));
			tyres.AddComponent<BoxCollider>().size = new Vector3(6f, 1f, 2f);
			tyres.AddComponent<AvoidDamage>();
			// A mud pool: a wheel in it throws mud instead of dust, and the car's shadow lies on its surface.
			GameObject mud = Child(arena, "mud", new Vector3(12f, 0.15f, -12f));
			BoxCollider mudTrigger = mud.AddComponent<BoxCollider>();
			mudTrigger.isTrigger = true;
			mudTrigger.size = new Vector3(10f, 0.5f, 10f);
			Visual(mud, new Vector3(10f, 0.01f, 10f), Mat("mud", "Diffuse"));
			mud.AddComponent<MudTriggerHandler>();
		}

		/// <summary>
		/// OpponentManager with the opponent car prefab, the start slots in the arena, the ramp spawn point and the
		/// run-away points at the corners.
		/// </summary>
		static void BuildOpponents(GameObject root, int level)
		{
			GameObject go = Child(root, "OpponentManager", Vector3.zero);
			OpponentManager manager = go.AddComponent<OpponentManager>();
			GameObject prefab = BuildCar("OpponentCar", null, Vector3.zero, Quaternion.identity);
			manager.carPrefab = EngineHost.MakePrefab(prefab);
			manager.carOnStart = level < 4 ? 3 : 4;
			manager.maxOpponents = 3 + (level + 1) / 2;
			manager.maxVehiclesInWorld = manager.maxOpponents + 3;
			manager.maxPlayerAttackCount = 2;
			manager.firstSpawnDeltaTime = 5f;
			manager.spawnDeltaTime = 4f - level * 0.25f;
			// Liveries Enemy01 .. Enemy08, each level starting on another.
			manager.opponentIdxList = new List<int>();
			for (int i = 0; i < 8; i++)
			{
				manager.opponentIdxList.Add((level - 1 + i) % 8 + 1);
			}

			Vector3[] starts =
			{
				new Vector3(-15f, 0.5f, 5f), new Vector3(15f, 0.5f, 5f), new Vector3(-8f, 0.5f, 20f), new Vector3(8f, 0.5f, 20f)
			};
			for (int i = 0; i < starts.Length; i++)
			{
				Marker(go, "CarStartPos_" + (i + 1), "CarStartPos", starts[i]).transform.rotation = Facing(starts[i], Vector3.zero);
			}
			Marker(go, "CarStartPosOnRamp", "CarStartPosOnRamp", new Vector3(0f, 2.5f, -55f)).transform.rotation = Quaternion.identity;
			Vector3[] corners =
			{
				new Vector3(-30f, 0f, -30f), new Vector3(30f, 0f, -30f), new Vector3(-30f, 0f, 30f), new Vector3(30f, 0f, 30f)
			};
			for (int i = 0; i < corners.Length; i++)
			{
				Marker(go, "RunAway_" + (i + 1), "RunAway", corners[i]);
			}
		}

		/// <summary>
		/// BonusManager with the three bonus prefabs, its two spawn sequences and the spawn points.
		/// </summary>
		static void BuildBonuses(GameObject root, int level)
		{
			GameObject go = Child(root, "BonusManager", Vector3.zero);
			BonusManager manager = go.AddComponent<BonusManager>();
			manager.turboBonusPrefab = BonusPrefab("bonus_turbo", Bonus.BonusType.TURBO);
			manager.timeBonusPrefab = BonusPrefab("bonus_time", Bonus.BonusType.TIME);
			manager.energyBonusPrefab = BonusPrefab("bonus_energy", Bonus.BonusType.ENERGY);
			manager.bonusSequence1 = new Bonus.BonusType[]
			{
				Bonus.BonusType.TURBO, Bonus.BonusType.ENERGY, Bonus.BonusType.TIME, Bonus.BonusType.TURBO, Bonus.BonusType.ENERGY
			};
			manager.bonusSequence2 = new Bonus.BonusType[]
			{
				Bonus.BonusType.ENERGY, Bonus.BonusType.TURBO, Bonus.BonusType.TURBO, Bonus.BonusType.TIME, Bonus.BonusType.ENERGY
			};
			manager.wantedBonusInWorld = level < 5 ? 3 : 2;
			Vector3[] spots =
			{
				new Vector3(-20f, 0f, -20f), new Vector3(20f, 0f, -20f), new Vector3(-20f, 0f, 20f), new Vector3(20f, 0f, 20f),
				new Vector3(0f, 0f, -25f), new Vector3(0f, 0f, 25f), new Vector3(-25f, 0f, 0f), new Vector3(25f, 0f, 0f)
			};
			for (int i = 0; i < spots.Length; i++)
			{
				Marker(go, "BonusPos_" + (i + 1), "bonuses", spots[i]);
			}
		}

		/// <summary>
		/// A bonus prefab: a floating pick-up with a trigger.
		/// </summary>
		static GameObject BonusPrefab(string name, Bonus.BonusType type)
		{
			GameObject go = new GameObject(name);
			SphereCollider trigger = go.AddComponent<SphereCollider>();
			trigger.isTrigger = true;
			trigger.radius = 1.2f;
			Visual(go, new Vector3(1f, 1f, 0.2f), Mat(name + "_icon", "Unlit/Transparent"));
			go.AddComponent<Bonus>().bonusType = type;
			go.AddComponent<BillboardObject>().floatingAmplitude = 0.3f;
			return EngineHost.MakePrefab(go);
		}

		/// <summary>
		/// The trap in the arena's centre: its icon trigger (a car entering it arms the trap) and its damage trigger,
		/// with the effects it spawns and the icon of each trap type.
		/// </summary>
		static void BuildTrap(GameObject root)
		{
			GameObject go = Child(root, "Trap", Vector3.zero);
			go.tag = "Trap";
			TrapManager trap = go.AddComponent<TrapManager>();
			// Short enough for level 6's mission (set off the trap 10 times) within the 3:00 race.
			trap.activationDeltaTime = 12f;
			trap.timeBeforeStart = 1f;
			trap.effectFireDuration = 3f;
			trap.effectElectricDuration = 3f;
			trap.effectBounceDuration = 0.5f;
			trap.fxAnticipation = ParticlesPrefab("fx_trap_anticipation", 30f);
			trap.fxSpawnIcon = ParticlesPrefab("fx_trap_spawn_icon", 30f);
			trap.fxElectric = ElectricPrefab();
			trap.fxFireExpl = ParticlesPrefab("fx_trap_fire_explosion", 100f);
			trap.fxFire = ParticlesPrefab("fx_trap_fire", 50f);
			trap.fxBounce = ParticlesPrefab("fx_trap_bounce", 50f);
			trap.fxBounceGround = ParticlesPrefab("fx_trap_bounce_ground", 50f);
			trap.fxOnCarElectric = ParticlesPrefab("fx_on_car_electric", 40f);
			trap.fxOnCarFire = ParticlesPrefab("fx_on_car_fire", 40f);
			trap.effectPrefabs = new GameObject[] { trap.fxElectric, trap.fxFire, trap.fxBounce };
			trap.trapIconMaterials = new TrapManager.TrapMaterial[]
			{
				TrapIcon("trap_icon_electric", TrapManager.TrapType.ELECTRIC),
				TrapIcon("trap_icon_fire", TrapManager.TrapType.FIRE),
				TrapIcon("trap_icon_bounce", TrapManager.TrapType.BOUNCE)
			};
			TrapsSounds sounds = go.AddComponent<TrapsSounds>();
			sounds.trapExplosion = Clip("trap_explosion", 2f);
			sounds.trapSpring = Clip("trap_spring", 1f);
			sounds.trapElectric = Clip("trap_electric", 2f);

			GameObject trigger = Child(go, "TrapTrigger", new Vector3(0f, 0.5f, 0f));
			SphereCollider triggerCollider = trigger.AddComponent<SphereCollider>();
			triggerCollider.isTrigger = true;
			triggerCollider.radius = 2f;
			Visual(trigger, new Vector3(3f, 0.1f, 3f), trap.trapIconMaterials[0].mat);
			trigger.AddComponent<TrapTrigger>();

			GameObject damage = Child(go, "TrapDamageTrigger", Vector3.zero);
			SphereCollider damageCollider = damage.AddComponent<SphereCollider>();
			damageCollider.isTrigger = true;
			damageCollider.radius = 8f;
			damage.AddComponent<TrapDamageTrigger>();
		}

		static TrapManager.TrapMaterial TrapIcon(string name, TrapManager.TrapType type)
		{
			TrapManager.TrapMaterial icon = new TrapManager.TrapMaterial();
			icon.mat = Mat(name, "Unlit/Transparent");
			icon.type = type;
			return icon;
		}

		/// <summary>
		/// The electric trap's effect: sparks and the scrolling electric texture.
		/// </summary>
		static GameObject ElectricPrefab()
		{
			GameObject go = new GameObject("fx_trap_electric");
			go.AddComponent<ParticleSystem>().emissionRate = 60f;
			Visual(go, new Vector3(16f, 0.1f, 16f), Mat("trap_electric_strip", "Particles/Additive"));
			ElectricFx fx = go.AddComponent<ElectricFx>();
			fx.frequency = 12f;
			fx.speed = 1f;
			return EngineHost.MakePrefab(go);
		}

		/// <summary>
		/// The start: the wall's proxy collider (its -x axis points into the arena, where the AI drives off the
		/// ramp), the start-wall trigger the car crosses, and the start line with its fireworks and flags.
		/// </summary>
		static void BuildStart(GameObject root)
		{
			Quaternion intoArena = Quaternion.Euler(0f, 90f, 0f);
			GameObject proxy = Child(root, "WallStartProxy", Vector3.zero);
			proxy.tag = "WallStartProxy";
			proxy.transform.position = new Vector3(0f, 1.5f, -40f);
			proxy.transform.rotation = intoArena;
			proxy.AddComponent<BoxCollider>().size = new Vector3(1f, 3f, 8f);

			GameObject wall = Child(root, "StartWallTrigger", Vector3.zero);
			wall.transform.position = new Vector3(0f, 1.5f, -40f);
			wall.transform.rotation = intoArena;
			BoxCollider wallTrigger = wall.AddComponent<BoxCollider>();
			wallTrigger.isTrigger = true;
			wallTrigger.size = new Vector3(2f, 3f, 8f);
			wall.AddComponent<StartWallTrigger>();

			GameObject line = Child(root, "StartLine", new Vector3(0f, 0f, -36f));
			GameObject lineTrigger = Child(line, "StartLineTrigger", new Vector3(0f, 1.5f, 0f));
			BoxCollider lineCollider = lineTrigger.AddComponent<BoxCollider>();
			lineCollider.isTrigger = true;
			lineCollider.size = new Vector3(8f, 3f, 1f);
			lineTrigger.AddComponent<StartAnimEventTrigger>().fireworks = Clip("fireworks", 3f);

			// The fireworks' clip lights the left then the right sparks, and drops a falling rack (a collider that
			// shows up, then stops colliding once it lies flat).
			GameObject fireworks = Child(line, "Fireworks", new Vector3(0f, 6f, 2f));
			Animated(fireworks, "fireworks_launch", 3f, false);
			AnimationClip launch = fireworks.GetComponent<Animation>().clip;
			ClipEvent(launch, 0.2f, "PlayEmitter", "sparks_left");
			ClipEvent(launch, 0.6f, "PlayEmitter", "sparks_right");
			ClipEvent(launch, 1.0f, "EnableCollider", "fireworks_rack");
			ClipEvent(launch, 2.5f, "DisableCollider", "fireworks_rack");
			GameObject sparksLeft = Child(fireworks, "sparks_left", new Vector3(-4f, 0f, 0f));
			GameObject sparksRight = Child(fireworks, "sparks_right", new Vector3(4f, 0f, 0f));
			GameObject rack = Child(fireworks, "fireworks_rack", new Vector3(0f, -5.5f, 1f));
			rack.AddComponent<BoxCollider>().size = new Vector3(6f, 0.5f, 0.5f);
			rack.active = false;
			AnimEvents events = fireworks.AddComponent<AnimEvents>();
			events.emitters = new ParticleSystem[] { Sparks(sparksLeft), Sparks(sparksRight) };
			events.colliders = new Collider[] { rack.GetComponent<Collider>() };

			float[] flagsX = { -5f, 5f };
			foreach (float x in flagsX)
			{
				GameObject flag = Child(line, "Flag_" + (x < 0 ? "left" : "right"), new Vector3(x, 3f, 0f));
				Visual(flag, new Vector3(1f, 0.6f, 0.05f), Mat("start_flag", "Diffuse"));
				Animated(flag, "flag_wave", 1f, true);
				DeSynchronizeAnimation desync = flag.AddComponent<DeSynchronizeAnimation>();
				desync.randomSpeedMin = 0.8f;
				desync.randomSpeedMax = 1.2f;
			}
		}

		static ParticleSystem Sparks(GameObject go)
		{
			ParticleSystem ps = go.AddComponent<ParticleSystem>();
			ps.emissionRate = 80f;
			return ps;
		}

		/// <summary>
		/// An event on clip: at time seconds the playing clip calls functionName(parameter) on its object.
		/// </summary>
		static void ClipEvent(AnimationClip clip, float time, string functionName, string parameter)
		{
			AnimationEvent evt = new AnimationEvent();
			evt.time = time;
			evt.functionName = functionName;
			evt.stringParameter = parameter;
			clip.AddEvent(evt);
		}

		/// <summary>
		/// Gives go an Animation whose default clip is a blank clip of the given name and length: a looping one
		/// that plays from the start, or a one-shot that waits for Play.
		/// </summary>
		static void Animated(GameObject go, string clipName, float length, bool looping)
		{
			Animation animation = go.AddComponent<Animation>();
			animation.playAutomatically = looping;
			AnimationClip clip = new AnimationClip(clipName, length);
			clip.wrapMode = looping ? WrapMode.Loop : WrapMode.Once;
			animation.clip = clip;
		}

		/// <summary>
		/// The rain (tag Rain) over the ramp, and the controller that lets it fall on the levels that have it.
		/// </summary>
		static void BuildRain(GameObject root)
		{
			GameObject controller = Child(root, "RainController", Vector3.zero);
			controller.AddComponent<RainController>();
			GameObject rain = Child(controller, "Rain", new Vector3(0f, 20f, -20f));
			rain.tag = "Rain";
			rain.AddComponent<ParticleSystem>().emissionRate = 500f;
		}

		static void BuildBillboard(GameObject root, string name, Vector3 position)
		{
			GameObject go = Child(root, name, position);
			Visual(go, new Vector3(8f, 4f, 0.1f), Mat(name + "_ad", "Diffuse"));
			go.AddComponent<BillboardObject>().floatingAmplitude = 0.5f;
		}

		/// <summary>
		/// An empty object with a tag, marking a place the scripts read.
		/// </summary>
		static GameObject Marker(GameObject parent, string name, string tag, Vector3 position)
		{
			GameObject go = Child(parent, name, Vector3.zero);
			go.tag = tag;
			go.transform.position = position;
			return go;
		}

		/// <summary>
		/// The rotation that looks from from towards to, level.
		/// </summary>
		static Quaternion Facing(Vector3 from, Vector3 to)
		{
			Vector3 dir = to - from;
			dir.y = 0f;
			return Quaternion.LookRotation(dir);
		}
	}
}
