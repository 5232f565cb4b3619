// Stand-in for the Unity engine's Random: one shared generator, re-seedable for repeatable runs.
namespace UnityEngine
{
	/// <summary>Random numbers with Unity's ranges.</summary>
	public sealed class Random
	{
		static int s_seed = System.Environment.TickCount;
		static System.Random s_generator = new System.Random(s_seed);

		/// <summary>Setting the seed restarts the sequence.</summary>
		public static int seed
		{
			get { return s_seed; }
			set
			{
				s_seed = value;
				s_generator = new System.Random(value);
			}
		}

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value
		{
			get { return (float)(s_generator.Next(0, 16777217) / 16777216.0); }
		}

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>An int in [min, max): the upper bound is never returned (min when max &lt;= min).</summary>
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return s_generator.Next(min, max);
		}
	}
}
