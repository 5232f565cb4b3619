// Stand-in for the Unity engine's ParticleSystem: an effect's play state and emission rate; no particles exist.
namespace UnityEngine
{
	/// <summary>
	/// A particle effect that only holds state. Play and Stop act on the systems below it too, as in Unity;
	/// a system that does not loop stops by itself after duration seconds of Time.time.
	/// </summary>
	public sealed class ParticleSystem : Component
	{
		bool m_Playing;
		float m_StartTime;

		/// <summary>Particles emitted per second.</summary>
		public float emissionRate = 10f;
		public bool loop = true;
		/// <summary>Length of one cycle in seconds.</summary>
		public float duration = 5f;

		/// <summary>True from Play until Stop (or the end of the cycle when not looping).</summary>
		public bool isPlaying
		{
			get
			{
				if (m_Playing && !loop && Time.time - m_StartTime >= duration)
					m_Playing = false;
				return m_Playing;
			}
		}

		/// <summary>Starts this system and those below it (one already playing goes on).</summary>
		public void Play()
		{
			foreach (ParticleSystem system in Systems())
			{
				if (!system.isPlaying)
				{
					system.m_Playing = true;
					system.m_StartTime = Time.time;
				}
			}
		}

		/// <summary>Stops this system and those below it.</summary>
		public void Stop()
		{
			foreach (ParticleSystem system in Systems())
				system.m_Playing = false;
		}

		System.Collections.Generic.List<ParticleSystem> Systems()
		{
			System.Collections.Generic.List<ParticleSystem> list = new System.Collections.Generic.List<ParticleSystem>();
			list.Add(this);
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
			{
				if (!ReferenceEquals(system, this))
					list.Add(system);
			}
			return list;
		}
	}
}
