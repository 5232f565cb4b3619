// Stand-in for the Unity engine's AnimationState: the play state of one clip in an Animation; time runs with Time.time,
// and the clip's events are sent as the time passes them.
namespace UnityEngine
{
	/// <summary>One clip's playback: time advances by speed while enabled.</summary>
	public sealed class AnimationState
	{
		bool m_Enabled;
		float m_Time;		// clip time at m_Stamp
		float m_Stamp;		// Time.time when m_Time was taken
		float m_Speed = 1f;
		float m_Fired;		// clip time up to which the clip's events have been sent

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
				if (value && !m_Enabled)
					m_Fired = m_Time - 1e-5f;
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
				m_Fired = value - 1e-5f;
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

		/// <summary>
		/// While playing forwards, sends to go each event of the clip passed since the last call (every turn of a
		/// looping clip; a one-shot clip up to its end).
		/// </summary>
		internal void SendEvents(GameObject go)
		{
			if (!m_Enabled || clip.events.Count == 0 || length <= 0f)
				return;
			float now = Current();
			if (wrapMode != WrapMode.Loop)
				now = Mathf.Min(now, length);
			for (float turn = (float)System.Math.Floor(m_Fired / length) * length; turn <= now; turn += length)
			{
				foreach (AnimationEvent evt in clip.events.ToArray())
				{
					float at = turn + evt.time;
					if (at > m_Fired && at <= now)
						go.SendMessage(evt.functionName, evt.stringParameter);
				}
				if (wrapMode != WrapMode.Loop)
					break;
			}
			m_Fired = Mathf.Max(m_Fired, now);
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
