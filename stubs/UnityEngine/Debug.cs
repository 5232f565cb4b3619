// Stand-in for the Unity engine's Debug: messages go to the host through EngineHost.Logged.
namespace UnityEngine
{
	/// <summary>Logging to the host (EngineHost.Logged).</summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			EngineHost.Log(LogType.Log, message);
		}

		public static void LogWarning(object message)
		{
			EngineHost.Log(LogType.Warning, message);
		}

		public static void LogError(object message)
		{
			EngineHost.Log(LogType.Error, message);
		}
	}
}
