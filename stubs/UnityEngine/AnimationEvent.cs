// Stand-in for the Unity engine's AnimationEvent: a call an animation clip makes at a time (set in the editor on the clip).
namespace UnityEngine
{
	/// <summary>At time seconds into its clip, the playing Animation sends functionName (with stringParameter) to its object.</summary>
	public sealed class AnimationEvent
	{
		public string functionName;
		public string stringParameter;
		public float time;
	}
}
