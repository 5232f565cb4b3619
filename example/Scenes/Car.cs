using UnityEngine;

namespace DerbyHost
{
	public static partial class Scenes
	{
		/// <summary>
		/// A car as its prefab would hold it: the root (graphics setup, input signals), the physical body
		/// veh_chassis_rb with every driving and damage script, the graphics veh_chassis with the pilot and the
		/// damaged parts, four wheels with their graphics, the ground placer and the HUD holders.
		/// The player's car is tagged Player; the opponent prefab is the same car, left untagged.
		/// </summary>
		static GameObject BuildCar(string name, GameObject parent, Vector3 position, Quaternion rotation)
		{
			GameObject car = Child(parent, name, Vector3.zero);
			car.transform.position = position;
			car.transform.rotation = rotation;
			car.AddComponent<VehicleGfxSetup>();
			car.AddComponent<VehicleInputSignaler>();

			// The physical body: its scripts find each other with GetComponent.
			GameObject body = Child(car, "veh_chassis_rb", Vector3.zero);
			body.transform.localRotation = Quaternion.identity;
			Rigidbody rb = body.AddComponent<Rigidbody>();
			rb.mass = 1000f;
			rb.angularDrag = 0.05f;
			BoxCollider box = body.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, 0.7f, 0f);
			box.size = new Vector3(1.9f, 1.2f, 4.4f);
			box.sharedMaterial = new PhysicMaterial("car_body");
			body.AddComponent<VehiclePhysics>();
			body.AddComponent<PlayerKeyboardInputs>();
			// The AI drivers start off: VehicleController turns them on for the ramp and for the opponents.
			DD_VehicleAiBase aiBase = body.AddComponent<DD_VehicleAiBase>();
			aiBase.enabled = false;
			DD_VehicleAi ai = body.AddComponent<DD_VehicleAi>();
			ai.enabled = false;
			ai.initialState = DD_VehicleAi.States.RunAway;
			ai.limitSpeed = 70f;
			VehicleController controller = body.AddComponent<VehicleController>();
			body.AddComponent<Health>();
			body.AddComponent<TurboBoost>();
			body.AddComponent<TrapDamageController>();
			VehicleCollisionHandler collisions = body.AddComponent<VehicleCollisionHandler>();
			collisions.smokeSrc = ParticlesPrefab("fx_collision_smoke", 20f).GetComponent<ParticleSystem>();
			collisions.debrisSrc = ParticlesPrefab("fx_collision_debris", 40f).GetComponent<ParticleSystem>();
			collisions.explSource = ParticlesPrefab("fx_car_explosion", 80f);
			DD_VehicleSounds sounds = body.AddComponent<DD_VehicleSounds>();
			sounds.lightCollision = Clip("car_hit_light", 0.6f);
			sounds.heavyCollision = Clip("car_hit_heavy", 1.2f);
			sounds.deAttachAddon = Clip("car_part_off", 1f);
			sounds.glassDamaged = Clip("glass_crack", 0.5f);
			sounds.glassBroke = Clip("glass_break", 1f);
			sounds.playerDied = Clip("car_wrecked", 2f);
			body.AddComponent<StartWallTriggerHandler>();
			body.AddComponent<PlayerAISignaler>();
			body.AddComponent<LessGrip>();
			body.AddComponent<MoreGravityController>();
			body.AddComponent<DD_VehicleRestore>();
			body.AddComponent<ShakeOnTrap>();
			DamagedSmokeController smoke = body.AddComponent<DamagedSmokeController>();
			smoke.damagedSmokeSource = ParticlesPrefab("fx_damaged_smoke", 5f);
			smoke.energyThreshold = 30;
			smoke.offsetPos = new Vector3(0f, 0.9f, 1.6f);
			smoke.rotX = -90f;
			TurboParticlesController flames = body.AddComponent<TurboParticlesController>();
			flames.nitroPrefab = NitroPrefab();
			CarDeformation deformation = body.AddComponent<CarDeformation>();

			// The HUD bars over the car, two levels below the root.
			MovieClipBehaviour playerHud = Child(body, "PlayerInterface", new Vector3(0f, 2.2f, 0f)).AddComponent<MovieClipBehaviour>();
			playerHud.symbolName = "Flash/demolition_derby.swf:mc3DhudClass";
			playerHud.gameObject.AddComponent<PlayerInterface>();
			MovieClipBehaviour opponentHud = Child(body, "OpponentInteface", new Vector3(0f, 2.2f, 0f)).AddComponent<MovieClipBehaviour>();
			opponentHud.symbolName = "Flash/demolition_derby.swf:mcEnemyDamageBarClass";
			opponentHud.gameObject.AddComponent<OpponentInteface>();

			// The ground placer (shadow), two levels below the root.
			GameObject placer = Child(body, "PlacerOnGround", Vector3.zero);
			Visual(placer, new Vector3(2.2f, 0f, 4.6f), Mat("car_shadow", "Transparent/Diffuse"));
			placer.AddComponent<PlacerOnGround>();

			// The graphics: the body, the pilot and the parts that show damage.
			GameObject chassis = Child(car, "veh_chassis", Vector3.zero);
			chassis.transform.localRotation = Quaternion.identity;
			Material paint = Mat("mdd_player_body", "Reflective/Bumped Specular RC");
			Visual(chassis, new Vector3(1.8f, 1.1f, 4.2f), paint);
			GameObject pilot = Child(chassis, "Pilot", new Vector3(-0.35f, 1.0f, 0.1f));
			Visual(pilot, new Vector3(0.5f, 0.8f, 0.5f), Mat("mdd_pilot", "Diffuse"));
			controller.pilotGo = pilot;
			deformation.optionalMeshList = new MeshFilter[]
			{
				chassis.GetComponent<MeshFilter>(),
				BuildBumper(chassis, rb, paint),
				BuildDoor(chassis, rb, paint),
				BuildCoffer(chassis, rb, paint)
			};
			BuildGlass(chassis, car);
			BuildDamagedWheel(chassis);
			BuildSpoiler(chassis, rb, paint);

			// The wheels, in VehicleUtils.WheelPos order: front left, front right, rear left, rear right.
			string[] wheelNames = { "wheel_FL", "wheel_FR", "wheel_RL", "wheel_RR" };
			Vector3[] wheelPositions =
			{
				new Vector3(-0.8f, 0.35f, 1.3f), new Vector3(0.8f, 0.35f, 1.3f),
				new Vector3(-0.8f, 0.35f, -1.3f), new Vector3(0.8f, 0.35f, -1.3f)
			};
			GameObject[] wheelParticles = { ParticlesPrefab("fx_wheel_dust", 30f), ParticlesPrefab("fx_wheel_mud", 30f) };
			Material wheelMark = Mat("wheel_mark", "Particles/Alpha Blended");
			VehiclePhysics physics = body.GetComponent<VehiclePhysics>();
			for (int i = 0; i < 4; i++)
			{
				GameObject wheel = Child(body, wheelNames[i], wheelPositions[i]);
				DD_WheelGraphics graphics = wheel.AddComponent<DD_WheelGraphics>();
				graphics.vehiclePhysics = physics;
				graphics.index = (VehicleUtils.WheelPos)i;
				graphics.polylineMaterial = wheelMark;
				graphics.particleSystems = wheelParticles;
				GameObject gfx = Child(wheel, wheelNames[i] + "_GFX", Vector3.zero);
				Visual(gfx, new Vector3(0.3f, 0.7f, 0.7f), Mat("mdd_player_wheel", "Diffuse"));
			}
			return car;
		}

		/// <summary>
		/// The front bumper: swings once its zone is hit hard.
		/// </summary>
		static MeshFilter BuildBumper(GameObject chassis, Rigidbody rb, Material paint)
		{
			GameObject go = Child(chassis, "bumper_front", new Vector3(0f, 0.45f, 2.15f));
			Visual(go, new Vector3(1.8f, 0.3f, 0.2f), paint);
			DamageZone(go, 1.0f);
			BumperDamagedController bumper = go.AddComponent<BumperDamagedController>();
			bumper.rb = rb;
			bumper.energyThreshold = 50f;
			return go.GetComponent<MeshFilter>();
		}

		/// <summary>
		/// The left door: swings open (outwards, up to 40 degrees) once its zone is hit hard.
		/// </summary>
		static MeshFilter BuildDoor(GameObject chassis, Rigidbody rb, Material paint)
		{
			GameObject go = Child(chassis, "door_left", new Vector3(-0.9f, 0.7f, 0.2f));
			Visual(go, new Vector3(0.1f, 0.7f, 1.2f), paint);
			DamageZone(go, 1.0f);
			DoorDamagedController door = go.AddComponent<DoorDamagedController>();
			door.rb = rb;
			door.energyThreshold = 50f;
			door.minRotClamp = -40f;
			door.maxRotClamp = 0f;
			return go.GetComponent<MeshFilter>();
		}

		/// <summary>
		/// The bonnet: flaps once its zone is hit hard.
		/// </summary>
		static MeshFilter BuildCoffer(GameObject chassis, Rigidbody rb, Material paint)
		{
			GameObject go = Child(chassis, "coffer", new Vector3(0f, 0.95f, 1.5f));
			Visual(go, new Vector3(1.6f, 0.1f, 1.2f), paint);
			DamageZone(go, 1.0f);
			CofferDamagedController coffer = go.AddComponent<CofferDamagedController>();
			coffer.rb = rb;
			coffer.energyThreshold = 50f;
			return go.GetComponent<MeshFilter>();
		}

		/// <summary>
		/// The windscreen: cracks (its texture shifts to the cracked half) then breaks.
		/// </summary>
		static void BuildGlass(GameObject chassis, GameObject car)
		{
			GameObject go = Child(chassis, "glass_front", new Vector3(0f, 1.25f, 0.7f));
			Visual(go, new Vector3(1.5f, 0.6f, 0.1f), Mat("mdd_glass", "Transparent/Diffuse"));
			DamageZone(go, 1.2f);
			GlassDamageController glass = go.AddComponent<GlassDamageController>();
			glass.playerRef = car;
			glass.glassSrc = ParticlesPrefab("fx_glass_shards", 60f).GetComponent<ParticleSystem>();
			GlassShiftTexture shift = go.AddComponent<GlassShiftTexture>();
			shift.playerRef = car;
			shift.origOffset = new Vector2(0f, 0f);
			shift.offset = new Vector2(0.5f, 0f);
		}

		/// <summary>
		/// The front right wheel's hub: bends with its zone's damage.
		/// </summary>
		static void BuildDamagedWheel(GameObject chassis)
		{
			GameObject go = Child(chassis, "wheel_hub_FR", new Vector3(0.8f, 0.35f, 1.3f));
			Visual(go, new Vector3(0.25f, 0.4f, 0.4f), Mat("mdd_player_hub", "Diffuse"));
			DamageZone(go, 0.8f);
			go.AddComponent<WheelDamageController>();
		}

		/// <summary>
		/// The rear spoiler: falls off (becomes a loose body) when its zone's energy reaches 0.
		/// </summary>
		static void BuildSpoiler(GameObject chassis, Rigidbody rb, Material paint)
		{
			GameObject go = Child(chassis, "spoiler", new Vector3(0f, 1.15f, -2.0f));
			Visual(go, new Vector3(1.6f, 0.1f, 0.4f), paint);
			DamageZone(go, 1.0f);
			DeAttachAddon addon = go.AddComponent<DeAttachAddon>();
			addon.physicMaterial = new PhysicMaterial("loose_part");
			addon.offset = new Vector3(0f, 0.3f, -0.3f);
			addon.vehicleRb = rb;
		}

		/// <summary>
		/// The damage bookkeeping of one part: hits near it wear its energy down.
		/// </summary>
		static void DamageZone(GameObject part, float radius)
		{
			DamageChangeHandler handler = part.AddComponent<DamageChangeHandler>();
			handler.zoneRadius = radius;
			handler.energyCoeff = 1f;
		}

		/// <summary>
		/// The turbo flames prefab: one flame per exhaust, each at its full rate (TurboParticlesController reads it).
		/// </summary>
		static GameObject NitroPrefab()
		{
			GameObject nitro = new GameObject("fx_nitro");
			GameObject left = Child(nitro, "flame_left", new Vector3(-0.4f, 0.4f, -2.2f));
			left.AddComponent<ParticleSystem>().emissionRate = 60f;
			GameObject right = Child(nitro, "flame_right", new Vector3(0.4f, 0.4f, -2.2f));
			right.AddComponent<ParticleSystem>().emissionRate = 60f;
			return EngineHost.MakePrefab(nitro);
		}
	}
}
