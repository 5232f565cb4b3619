// Stand-in for the Unity engine's AnimationClip: a blank animation with a name, a length and its events.
namespace UnityEngine
{
	/// <summary>A blank animation: its name, length in seconds, wrap mode and events.</summary>
	public sealed class AnimationClip : Object
	{
		float m_Length;

		public WrapMode wrapMode;

		/// <summary>A blank clip for the host's scenes.</summary>
		public AnimationClip(string name, float length)
		{
			this.name = name;
			m_Length = length;
		}

		AnimationClip() : this("", 0f)
		{
		}

		public float length { get { return m_Length; } }

		/// <summary>The events set on the clip, in the order they were added.</summary>
		internal readonly System.Collections.Generic.List<AnimationEvent> events = new System.Collections.Generic.List<AnimationEvent>();

		/// <summary>Adds an event to the clip (the scenes set what the editor would).</summary>
		public void AddEvent(AnimationEvent evt)
		{
			events.Add(evt);
		}
	}
}
