// Stand-in for the Unity engine's script attributes and the SendMessageOptions enum.
using System;

namespace UnityEngine
{
	/// <summary>Whether a message must find a receiver (else an error is logged).</summary>
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	/// <summary>Marks a script that also runs in the editor; no effect here.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	/// <summary>Marks a non-public field as saved with its object, so Instantiate copies it.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
