// Stand-in for the studio framework's DALTETEC.Math.DALTETECMath: float maths helpers.
namespace DALTETEC.Math
{
	/// <summary>
	/// Float maths (angles in radians).
	/// </summary>
	public static class DALTETECMath
	{
		public const float PI = (float)System.Math.PI;
		/// <summary>A tolerance for values that count as zero.</summary>
		public const float Epsilon = 1e-5f;
		/// <summary>Epsilon squared, for squared lengths.</summary>
		public const float SqrEpsilon = Epsilon * Epsilon;

		public static float Abs(float v)
		{
			return System.Math.Abs(v);
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static float Sin(float v)
		{
			return (float)System.Math.Sin(v);
		}

		public static float Cos(float v)
		{
			return (float)System.Math.Cos(v);
		}

		public static float Atan2(float y, float x)
		{
			return (float)System.Math.Atan2(y, x);
		}

		public static float Pow(float b, float e)
		{
			return (float)System.Math.Pow(b, e);
		}

		/// <summary>
		/// The fractional part: v minus the largest integer not above it (so always in [0, 1)).
		/// </summary>
		public static float Frac(float v)
		{
			return v - (float)System.Math.Floor(v);
		}
	}
}
