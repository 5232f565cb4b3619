// Stand-in for the Unity engine's Screen: a fixed 800 x 600 player.
namespace UnityEngine
{
	/// <summary>The player's size in pixels.</summary>
	public static class Screen
	{
		public static int width { get { return 800; } }
		public static int height { get { return 600; } }
	}
}
