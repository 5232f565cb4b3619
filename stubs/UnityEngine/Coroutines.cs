// Stand-in for the Unity engine's coroutine types: Coroutine, YieldInstruction, WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation.
using System.Collections;

namespace UnityEngine
{
	/// <summary>Base of the values a coroutine yields to say when it resumes.</summary>
	public class YieldInstruction
	{
	}

	/// <summary>A running coroutine: its routine, its owner and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Behaviour owner;
		internal readonly IEnumerator routine;
		/// <summary>The value last yielded.</summary>
		internal object waitFor;
		/// <summary>The frame of the last yield: a wait for the next frame does not end in it.</summary>
		internal int yieldFrame;
		internal bool finished;

		internal Coroutine(Behaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}
	}

	/// <summary>Yielded: resume at the end of the frame, after LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>Yielded: resume after the next FixedUpdate step.</summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>A scene load in progress (Application.LoadLevelAsync): done at the next frame, when the scene has loaded.</summary>
	public sealed class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }

		/// <summary>0 until done, then 1.</summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}
}
