// Stand-in for the studio framework's DALTETEC.Core.Asserts: a runtime check that logs a failed condition.
using UnityEngine;

namespace DALTETEC.Core
{
	/// <summary>
	/// Runtime checks. A failed check is logged as an error with the call stack, and the game goes on.
	/// </summary>
	public static class Asserts
	{
		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Debug.LogError("Assertion failed\n" + System.Environment.StackTrace);
			}
		}
	}
}
