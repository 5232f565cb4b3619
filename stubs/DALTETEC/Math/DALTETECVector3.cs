// Stand-in for the studio framework's DALTETEC.Math.DALTETECVector3: a 3D vector that converts both ways with UnityEngine.Vector3.
using UnityEngine;

namespace DALTETEC.Math
{
	/// <summary>
	/// A 3D vector. Converts implicitly to and from UnityEngine.Vector3.
	/// </summary>
	public struct DALTETECVector3
	{
		public float x;
		public float y;
		public float z;

		public DALTETECVector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static DALTETECVector3 zero
		{
			get { return new DALTETECVector3(0.0f, 0.0f, 0.0f); }
		}

		public static DALTETECVector3 up
		{
			get { return new DALTETECVector3(0.0f, 1.0f, 0.0f); }
		}

		public static DALTETECVector3 forward
		{
			get { return new DALTETECVector3(0.0f, 0.0f, 1.0f); }
		}

		public float sqrMagnitude
		{
			get { return x * x + y * y + z * z; }
		}

		/// <summary>
		/// Scales this vector to length 1 (a zero vector stays zero) and returns its length before.
		/// </summary>
		public float Normalize()
		{
			float length = (float)System.Math.Sqrt(sqrMagnitude);
			if (length > 0.0f)
			{
				x /= length;
				y /= length;
				z /= length;
			}
			return length;
		}

		/// <summary>
		/// Adds v to this vector.
		/// </summary>
		public void IncrementBy(DALTETECVector3 v)
		{
			x += v.x;
			y += v.y;
			z += v.z;
		}

		public static float Dot(DALTETECVector3 a, DALTETECVector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static DALTETECVector3 Cross(DALTETECVector3 a, DALTETECVector3 b)
		{
			return new DALTETECVector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		/// <summary>
		/// The angle between two vectors, in degrees (0 if either is zero).
		/// </summary>
		public static float Angle(DALTETECVector3 from, DALTETECVector3 to)
		{
			float lengths = (float)System.Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (lengths <= 0.0f)
			{
				return 0.0f;
			}
			double cos = System.Math.Max(-1.0, System.Math.Min(1.0, Dot(from, to) / lengths));
			return (float)(System.Math.Acos(cos) * 180.0 / System.Math.PI);
		}

		/// <summary>
		/// Linear interpolation from a to b, t clamped to [0, 1].
		/// </summary>
		public static DALTETECVector3 Lerp(DALTETECVector3 a, DALTETECVector3 b, float t)
		{
			t = t < 0.0f ? 0.0f : (t > 1.0f ? 1.0f : t);
			return a + (b - a) * t;
		}

		/// <summary>
		/// v rotated about axis by angle radians (counterclockwise seen from the axis tip, the same sense as
		/// a quaternion made with AngleAxis).
		/// </summary>
		public static DALTETECVector3 Rotate(DALTETECVector3 v, DALTETECVector3 axis, float angle)
		{
			axis.Normalize();
			float cos = (float)System.Math.Cos(angle);
			float sin = (float)System.Math.Sin(angle);
			return v * cos + Cross(axis, v) * sin + axis * (Dot(axis, v) * (1.0f - cos));
		}

		public static DALTETECVector3 operator +(DALTETECVector3 a, DALTETECVector3 b)
		{
			return new DALTETECVector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static DALTETECVector3 operator -(DALTETECVector3 a, DALTETECVector3 b)
		{
			return new DALTETECVector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static DALTETECVector3 operator *(DALTETECVector3 a, float s)
		{
			return new DALTETECVector3(a.x * s, a.y * s, a.z * s);
		}

		public static DALTETECVector3 operator *(float s, DALTETECVector3 a)
		{
			return new DALTETECVector3(a.x * s, a.y * s, a.z * s);
		}

		public static DALTETECVector3 operator /(DALTETECVector3 a, float s)
		{
			return new DALTETECVector3(a.x / s, a.y / s, a.z / s);
		}

		public static implicit operator DALTETECVector3(Vector3 v)
		{
			return new DALTETECVector3(v.x, v.y, v.z);
		}

		public static implicit operator Vector3(DALTETECVector3 v)
		{
			return new Vector3(v.x, v.y, v.z);
		}

		public override string ToString()
		{
			return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ", " + z.ToString("0.00") + ")";
		}
	}
}
