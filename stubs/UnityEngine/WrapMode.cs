// Stand-in for the Unity engine's WrapMode: what an animation does at the end of its clip.
namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		/// <summary>Stops at the end and rewinds.</summary>
		Once = 1,
		/// <summary>Starts again from the beginning.</summary>
		Loop = 2
	}
}
