// Stand-in for the studio framework's DALTETEC.Math.DALTETECQuaternion: a rotation quaternion that converts to UnityEngine.Quaternion.
using UnityEngine;

namespace DALTETEC.Math
{
	/// <summary>
	/// A rotation as a quaternion (x, y, z vector part, w scalar part). Angles are in degrees.
	/// Converts implicitly to UnityEngine.Quaternion.
	/// </summary>
	public struct DALTETECQuaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public DALTETECQuaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>
		/// The rotation of angle degrees about axis.
		/// </summary>
		public static DALTETECQuaternion AngleAxis(float angle, DALTETECVector3 axis)
		{
			DALTETECQuaternion q = new DALTETECQuaternion();
			q.SetAngleAxis(angle, axis);
			return q;
		}

		/// <summary>
		/// Makes this the rotation of angle degrees about axis.
		/// </summary>
		public void SetAngleAxis(float angle, DALTETECVector3 axis)
		{
			axis.Normalize();
			double half = angle * System.Math.PI / 360.0;
			float sin = (float)System.Math.Sin(half);
			x = axis.x * sin;
			y = axis.y * sin;
			z = axis.z * sin;
			w = (float)System.Math.Cos(half);
		}

		/// <summary>
		/// Scales this quaternion to length 1 (a zero quaternion stays zero).
		/// </summary>
		public void Normalize()
		{
			float length = (float)System.Math.Sqrt(x * x + y * y + z * z + w * w);
			if (length > 0.0f)
			{
				x /= length;
				y /= length;
				z /= length;
				w /= length;
			}
		}

		/// <summary>
		/// Rotates v by this rotation into result.
		/// </summary>
		public void Rotate(DALTETECVector3 v, out DALTETECVector3 result)
		{
			result = this * v;
		}

		/// <summary>
		/// Spherical interpolation from a to b along the shorter arc, t clamped to [0, 1].
		/// </summary>
		public static DALTETECQuaternion Slerp(DALTETECQuaternion a, DALTETECQuaternion b, float t)
		{
			t = t < 0.0f ? 0.0f : (t > 1.0f ? 1.0f : t);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0.0f)
			{
				dot = -dot;
				b = new DALTETECQuaternion(-b.x, -b.y, -b.z, -b.w);
			}
			float ka;
			float kb;
			if (dot > 0.9995f)
			{
				// Nearly the same rotation: a linear blend is exact enough and avoids dividing by sin(0).
				ka = 1.0f - t;
				kb = t;
			}
			else
			{
				double theta = System.Math.Acos(dot);
				double sin = System.Math.Sin(theta);
				ka = (float)(System.Math.Sin((1.0 - t) * theta) / sin);
				kb = (float)(System.Math.Sin(t * theta) / sin);
			}
			DALTETECQuaternion q = new DALTETECQuaternion(a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb);
			q.Normalize();
			return q;
		}

		/// <summary>
		/// The rotation b followed by the rotation a.
		/// </summary>
		public static DALTETECQuaternion operator *(DALTETECQuaternion a, DALTETECQuaternion b)
		{
			return new DALTETECQuaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		/// <summary>
		/// v rotated by q.
		/// </summary>
		public static DALTETECVector3 operator *(DALTETECQuaternion q, DALTETECVector3 v)
		{
			DALTETECVector3 u = new DALTETECVector3(q.x, q.y, q.z);
			DALTETECVector3 t = DALTETECVector3.Cross(u, v) * 2.0f;
			return v + t * q.w + DALTETECVector3.Cross(u, t);
		}

		public static implicit operator Quaternion(DALTETECQuaternion q)
		{
			return new Quaternion(q.x, q.y, q.z, q.w);
		}
	}
}
