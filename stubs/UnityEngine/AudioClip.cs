// Stand-in for the Unity engine's AudioClip: a blank sound asset with a name and a length.
namespace UnityEngine
{
	/// <summary>A silent clip: only its name and length in seconds.</summary>
	public sealed class AudioClip : Object
	{
		float m_Length;

		/// <summary>A blank clip for the host's scenes.</summary>
		public AudioClip(string name, float length)
		{
			this.name = name;
			m_Length = length;
		}

		AudioClip() : this("", 0f)
		{
		}

		/// <summary>Duration in seconds at pitch 1.</summary>
		public float length { get { return m_Length; } }
	}
}
