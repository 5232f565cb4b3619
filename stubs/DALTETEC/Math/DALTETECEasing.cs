// Stand-in for the studio framework's DALTETEC.Math.DALTETECEasing: quadratic easing curves.
namespace DALTETEC.Math
{
	/// <summary>
	/// Quadratic easings: at time t of a duration d, a value going from b by a change of c.
	/// </summary>
	public static class DALTETECEasing
	{
		/// <summary>Starts slow, speeds up.</summary>
		public static float EaseInQuad(float t, float b, float c, float d)
		{
			float k = t / d;
			return c * k * k + b;
		}

		/// <summary>Starts fast, slows down.</summary>
		public static float EaseOutQuad(float t, float b, float c, float d)
		{
			float k = t / d;
			return -c * k * (k - 2.0f) + b;
		}

		/// <summary>Speeds up over the first half, slows down over the second.</summary>
		public static float EaseInOutQuad(float t, float b, float c, float d)
		{
			float k = t / (d * 0.5f);
			if (k < 1.0f)
			{
				return c * 0.5f * k * k + b;
			}
			k -= 1.0f;
			return -c * 0.5f * (k * (k - 2.0f) - 1.0f) + b;
		}
	}
}
