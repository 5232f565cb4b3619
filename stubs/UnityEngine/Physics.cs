// Stand-in for the Unity engine's Physics: global physics settings; there is no simulation.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>Physics settings. Nothing is simulated: the host moves bodies and reports contacts.</summary>
	public sealed class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>For each collider, those it passes through (a copy made by Instantiate starts with none).</summary>
		static readonly ConditionalWeakTable<Collider, HashSet<Collider>> s_Ignored = new ConditionalWeakTable<Collider, HashSet<Collider>>();

		/// <summary>Makes the two colliders pass through each other (or collide again).</summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore)
			{
				s_Ignored.GetOrCreateValue(collider1).Add(collider2);
				s_Ignored.GetOrCreateValue(collider2).Add(collider1);
			}
			else
			{
				s_Ignored.GetOrCreateValue(collider1).Remove(collider2);
				s_Ignored.GetOrCreateValue(collider2).Remove(collider1);
			}
		}

		/// <summary>True when IgnoreCollision keeps the two apart (the host skips such contacts).</summary>
		public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
		{
			HashSet<Collider> set;
			return s_Ignored.TryGetValue(collider1, out set) && set.Contains(collider2);
		}
	}
}
