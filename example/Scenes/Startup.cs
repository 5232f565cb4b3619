using UnityEngine;

namespace DerbyHost
{
	/// <summary>
	/// The game's scenes, built in code as the editor's scenes would hold them: the objects the scripts look up
	/// and the values an editor would have set, with blank placeholders for art and sounds.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Registers every scene with the engine stand-in.
		/// </summary>
		public static void RegisterAll()
		{
			EngineHost.RegisterScene("startup", BuildStartup);
			EngineHost.RegisterScene("garage", BuildGarage);
			EngineHost.RegisterScene("empty_scene", BuildEmpty);
			for (int i = 1; i <= 7; i++)
			{
				int level = i;
				EngineHost.RegisterScene("level_" + level, () => BuildLevel(level));
			}
		}

		/// <summary>
		/// The persistent root: the managers and the interface, kept through every later load.
		/// </summary>
		static void BuildStartup()
		{
			GameObject root = new GameObject("PersistentRoot");
			root.AddComponent<AdvRootBehaviour2>();
			root.AddComponent<TimeManager>();
			root.AddComponent<SoundsManager>();

			GameObject managers = Child(root, "GameManagers", Vector3.zero);
			managers.tag = "GameManagers";
			managers.AddComponent<DD_GameManager>();
			Garage garage = managers.AddComponent<Garage>();
			garage.showroomEnv = new Cubemap(256);
			garage.showroomEnv.name = "showroom_env";
			managers.AddComponent<DD_Achievements>();
			DD_OffgameSoundsManager offgame = managers.AddComponent<DD_OffgameSoundsManager>();
			offgame.click = Clip("click", 0.2f);
			offgame.music = Clip("ingame_music", 90f);
			offgame.interfaceMusic = Clip("menu_music", 60f);
			offgame.endGame = Clip("end_game", 4f);
			offgame.unlock = Clip("unlock", 1.5f);
			offgame.unlockPopup = Clip("unlock_popup", 1f);
			offgame.rewardPanel = Clip("reward_panel", 1f);
			managers.AddComponent<LocalizationUtils>();
			managers.AddComponent<NorronorAPIManager>();
			managers.AddComponent<CheatsManager>();

			GameObject ui = Child(root, "Interface", Vector3.zero);
			ui.tag = "Interface";
			ui.AddComponent<DD_Interface>();
		}

		/// <summary>
		/// The scene loaded between a race and its reward page: nothing in it.
		/// </summary>
		static void BuildEmpty()
		{
		}

		// ---- small helpers shared by the scene builders ----

		/// <summary>
		/// A new object under parent (null: a root) at the given local position.
		/// </summary>
		static GameObject Child(GameObject parent, string name, Vector3 localPosition)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
			}
			go.transform.localPosition = localPosition;
			return go;
		}

		/// <summary>
		/// A blank sound of the given length in seconds.
		/// </summary>
		static AudioClip Clip(string name, float length)
		{
			return new AudioClip(name, length);
		}

		/// <summary>
		/// count blank sounds named name_1 .. name_count.
		/// </summary>
		static AudioClip[] Clips(string name, int count, float length)
		{
			AudioClip[] clips = new AudioClip[count];
			for (int i = 0; i < count; i++)
			{
				clips[i] = Clip(name + "_" + (i + 1), length);
			}
			return clips;
		}

		/// <summary>
		/// A blank material with a name and the named shader.
		/// </summary>
		static Material Mat(string name, string shader)
		{
			Material mat = new Material(Shader.Find(shader));
			mat.name = name;
			return mat;
		}

		/// <summary>
		/// A blank mesh: the eight corners of a box of the given size, centred on the origin.
		/// </summary>
		static Mesh BoxMesh(string name, Vector3 size)
		{
			Mesh mesh = new Mesh();
			mesh.name = name;
			Vector3 h = size * 0.5f;
			mesh.vertices = new Vector3[]
			{
				new Vector3(-h.x, -h.y, -h.z), new Vector3(h.x, -h.y, -h.z), new Vector3(h.x, h.y, -h.z), new Vector3(-h.x, h.y, -h.z),
				new Vector3(-h.x, -h.y, h.z), new Vector3(h.x, -h.y, h.z), new Vector3(h.x, h.y, h.z), new Vector3(-h.x, h.y, h.z)
			};
			return mesh;
		}

		/// <summary>
		/// Gives go a box mesh and a renderer with one material.
		/// </summary>
		static MeshRenderer Visual(GameObject go, Vector3 size, Material mat)
		{
			MeshFilter filter = go.AddComponent<MeshFilter>();
			filter.sharedMesh = BoxMesh(go.name + "_mesh", size);
			MeshRenderer renderer = go.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = mat;
			return renderer;
		}

		/// <summary>
		/// A prefab holding one particle system (the effects scripts instantiate).
		/// </summary>
		static GameObject ParticlesPrefab(string name, float emissionRate)
		{
			GameObject go = new GameObject(name);
			ParticleSystem ps = go.AddComponent<ParticleSystem>();
			ps.emissionRate = emissionRate;
			return EngineHost.MakePrefab(go);
		}
	}
}
