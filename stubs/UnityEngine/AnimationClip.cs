// Stand-in for the Unity engine's AnimationClip: a blank animation with a name and a length.
namespace UnityEngine
{
	/// <summary>A blank animation: its name, length in seconds and wrap mode.</summary>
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
	}
}
