// Stand-in for the Unity engine's Time: game time advanced by the player loop in frames of 1/60 s.
namespace UnityEngine
{
	/// <summary>Time as the player loop advances it (EngineHost.Frame).</summary>
	public static class Time
	{
		internal static double elapsed;

		/// <summary>The step of the current call: 1/60 in Update, fixedDeltaTime in FixedUpdate.</summary>
		public static float deltaTime { get; internal set; }

		/// <summary>Seconds of game time since the start (or the last EngineHost.Reset).</summary>
		public static float time { get { return (float)elapsed; } }

		/// <summary>The step of FixedUpdate (0.02 s unless set).</summary>
		public static float fixedDeltaTime { get; set; } = 0.02f;

		/// <summary>Frames run so far.</summary>
		public static int frameCount { get; internal set; }

		/// <summary>Advances with the frames, as the game time does.</summary>
		public static float realtimeSinceStartup { get { return (float)elapsed; } }

		internal static void Reset()
		{
			elapsed = 0;
			deltaTime = 0f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
