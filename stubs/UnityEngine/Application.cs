// Stand-in for the Unity engine's Application: scene loading by name, stream state, calls to the page.
namespace UnityEngine
{
	/// <summary>The running game: its scenes (all available at once) and what it sends to the web page.</summary>
	public static class Application
	{
		/// <summary>The name of the scene last loaded.</summary>
		public static string loadedLevelName { get; internal set; }

		/// <summary>Every scene is available at once.</summary>
		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return true;
		}

		public static float GetStreamProgressForLevel(string levelName)
		{
			return 1f;
		}

		/// <summary>Loads the scene at the start of the next frame (as EngineHost.LoadScene); the operation is done then.</summary>
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return EngineHost.LoadSceneAsync(levelName);
		}

		/// <summary>Script for the page: it goes to the host (EngineHost.External).</summary>
		public static void ExternalEval(string script)
		{
			EngineHost.RaiseExternal(script);
		}
	}
}
