// Stand-in for the Unity engine's Animation: plays named clips (their states and events only; nothing moves).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// An object's animations: one AnimationState per clip, by name. The default clip starts playing when the
	/// component wakes if playAutomatically is on.
	/// </summary>
	public sealed class Animation : Behaviour
	{
		/// <summary>Which Animation each states list belongs to (a copy made by Instantiate shares its original's list at first).</summary>
		static readonly ConditionalWeakTable<Animation, List<AnimationState>> s_Owned = new ConditionalWeakTable<Animation, List<AnimationState>>();

		List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;

		public bool playAutomatically = true;

		/// <summary>The default clip; setting it adds it under its own name.</summary>
		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value == null)
					return;
				if (this[value.name] == null)
					AddClip(value, value.name);
			}
		}

		/// <summary>The state of the clip added under that name, or null.</summary>
		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in States())
				{
					if (state.name == name)
						return state;
				}
				return null;
			}
		}

		/// <summary>True while any state plays.</summary>
		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in States())
				{
					if (state.enabled)
						return true;
				}
				return false;
			}
		}

		/// <summary>Adds clip under newName (replacing a clip of that name).</summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			List<AnimationState> states = States();
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(clip, newName));
		}

		/// <summary>Called by the engine when the component wakes: plays the default clip if playAutomatically.</summary>
		void Awake()
		{
			if (playAutomatically && enabled)
				Play();
		}

		/// <summary>Called by the engine every frame: sends the events the playing clips passed.</summary>
		void Update()
		{
			foreach (AnimationState state in States().ToArray())
				state.SendEvents(gameObject);
		}

		/// <summary>Plays the default clip, stopping the others; false without one.</summary>
		public bool Play()
		{
			if (m_Clip == null)
				return false;
			AnimationState target = this[m_Clip.name];
			foreach (AnimationState state in States())
			{
				if (state != target && state.enabled)
				{
					state.enabled = false;
					state.time = 0f;
				}
			}
			if (!target.enabled)
				target.enabled = true;
			return true;
		}

		/// <summary>Stops and rewinds every state.</summary>
		public void Stop()
		{
			foreach (AnimationState state in States())
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		/// <summary>The states, copied first when this Animation is a copy made by Instantiate.</summary>
		List<AnimationState> States()
		{
			List<AnimationState> owned;
			if (s_Owned.TryGetValue(this, out owned) && ReferenceEquals(owned, m_States))
				return m_States;
			List<AnimationState> copy = new List<AnimationState>();
			foreach (AnimationState state in m_States)
				copy.Add(state.Copy());
			m_States = copy;
			s_Owned.AddOrUpdate(this, copy);
			return m_States;
		}
	}
}
