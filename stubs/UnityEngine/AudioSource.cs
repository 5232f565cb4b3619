// Stand-in for the Unity engine's AudioSource: plays its clip for the clip's length of game time; nothing is heard.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A sound player. Play runs the clip for clip.length / pitch seconds of Time.time (for ever when looping)
	/// and tells the host through EngineHost.SoundStarted.
	/// </summary>
	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		bool m_Playing;
		float m_StartTime;		// Time.time at which the clip's position 0 was (or would have been) played
		float m_Position;		// position in the clip while stopped, used by the next Play
		float m_Volume = 1f;
		float m_Pitch = 1f;

		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float minDistance = 1f;
		public float maxDistance = 500f;

		/// <summary>The clip to play; changing it stops the source.</summary>
		public AudioClip clip
		{
			get { return m_Clip; }
			set
			{
				if (!ReferenceEquals(value, m_Clip))
				{
					m_Playing = false;
					m_Position = 0f;
				}
				m_Clip = value;
			}
		}

		/// <summary>Loudness, kept in [0, 1].</summary>
		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		/// <summary>Playback speed: the clip lasts length / pitch seconds.</summary>
		public float pitch
		{
			get { return m_Pitch; }
			set { m_Pitch = value; }
		}

		/// <summary>True from Play until the clip's end (never ends when looping) or Stop.</summary>
		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Clip == null)
					return false;
				if (loop)
					return true;
				if (Elapsed() < m_Clip.length)
					return true;
				m_Playing = false;
				m_Position = 0f;
				return false;
			}
		}

		/// <summary>The playback position in seconds within the clip.</summary>
		public float time
		{
			get
			{
				if (!isPlaying)
					return m_Position;
				float t = Elapsed();
				return loop && m_Clip.length > 0f ? t % m_Clip.length : t;
			}
			set
			{
				float t = Math.Max(0f, value);
				if (isPlaying)
					m_StartTime = Time.time - (m_Pitch != 0f ? t / Math.Abs(m_Pitch) : 0f);
				else
					m_Position = t;
			}
		}

		float Elapsed()
		{
			return (Time.time - m_StartTime) * Math.Abs(m_Pitch);
		}

		/// <summary>Called by the engine when the source wakes: plays its clip if playOnAwake.</summary>
		void Awake()
		{
			if (playOnAwake && enabled)
				Play();
		}

		/// <summary>Starts the clip from the current position (the start unless time was set); nothing without a clip.</summary>
		public void Play()
		{
			if (m_Clip == null)
				return;
			float position = isPlaying ? 0f : m_Position;
			m_StartTime = Time.time - (m_Pitch != 0f ? position / Math.Abs(m_Pitch) : 0f);
			m_Position = 0f;
			m_Playing = true;
			EngineHost.RaiseSoundStarted(this);
		}

		/// <summary>Stops playing and rewinds to the start.</summary>
		public void Stop()
		{
			m_Playing = false;
			m_Position = 0f;
		}
	}
}
