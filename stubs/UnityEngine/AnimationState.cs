// Stand-in for the Unity engine's AnimationState: the play state of one clip in an Animation; time runs with Time.time.
namespace UnityEngine
{
	/// <summary>One clip's playback: time advances by speed while enabled.</summary>
	public sealed class AnimationState
	{
		bool m_Enabled;
		float m_Time;		// clip time at m_Stamp
		float m_Stamp;		// Time.time when m_Time was taken
		float m_Speed = 1f;

		public readonly AnimationClip clip;
		public readonly string name;
		public WrapMode wrapMode;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
			wrapMode = clip.wrapMode;
		}

		/// <summary>A copy for another Animation (Instantiate).</summary>
		internal AnimationState Copy()
		{
			AnimationState s = new AnimationState(clip, name);
			s.wrapMode = wrapMode;
			s.m_Enabled = m_Enabled;
			s.m_Time = m_Time;
			s.m_Stamp = m_Stamp;
			s.m_Speed = m_Speed;
			return s;
		}

		public float length { get { return clip.length; } }

		/// <summary>True while playing; a Once clip stops and rewinds when it reaches its end.</summary>
		public bool enabled
		{
			get
			{
				Settle();
				return m_Enabled;
			}
			set
			{
				Settle();
				m_Time = Current();
				m_Stamp = Time.time;
				m_Enabled = value;
			}
		}

		/// <summary>The time in the clip, in seconds.</summary>
		public float time
		{
			get
			{
				Settle();
				return Current();
			}
			set
			{
				m_Time = value;
				m_Stamp = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		/// <summary>Playback speed (1 is normal, negative plays backwards).</summary>
		public float speed
		{
			get { return m_Speed; }
			set
			{
				Settle();
				m_Time = Current();
				m_Stamp = Time.time;
				m_Speed = value;
			}
		}

		float Current()
		{
			return m_Enabled ? m_Time + (Time.time - m_Stamp) * m_Speed : m_Time;
		}

		void Settle()
		{
			if (m_Enabled && wrapMode != WrapMode.Loop && Current() >= length)
			{
				m_Enabled = false;
				m_Time = 0f;
			}
		}
	}
}
