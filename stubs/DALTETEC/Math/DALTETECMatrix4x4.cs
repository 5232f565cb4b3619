// Stand-in for the studio framework's DALTETEC.Math.DALTETECMatrix4x4: a rigid transform given by its axes and position.
namespace DALTETEC.Math
{
	/// <summary>
	/// A transform matrix kept as its three axis columns and its position. A new matrix is all zero.
	/// </summary>
	public struct DALTETECMatrix4x4
	{
		public DALTETECVector3 xAxis;
		public DALTETECVector3 yAxis;
		public DALTETECVector3 zAxis;
		public DALTETECVector3 position;

		/// <summary>
		/// The rotation of the axes (read from them as a rotation matrix; setting it replaces them with
		/// the rotated unit axes).
		/// </summary>
		public DALTETECQuaternion rotation
		{
			get
			{
				float m00 = xAxis.x, m01 = yAxis.x, m02 = zAxis.x;
				float m10 = xAxis.y, m11 = yAxis.y, m12 = zAxis.y;
				float m20 = xAxis.z, m21 = yAxis.z, m22 = zAxis.z;
				float trace = m00 + m11 + m22;
				DALTETECQuaternion q;
				if (trace > 0.0f)
				{
					float s = (float)System.Math.Sqrt(trace + 1.0f) * 2.0f;
					q = new DALTETECQuaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
				}
				else if (m00 > m11 && m00 > m22)
				{
					float s = (float)System.Math.Sqrt(1.0f + m00 - m11 - m22) * 2.0f;
					q = new DALTETECQuaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
				}
				else if (m11 > m22)
				{
					float s = (float)System.Math.Sqrt(1.0f + m11 - m00 - m22) * 2.0f;
					q = new DALTETECQuaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
				}
				else
				{
					float s = (float)System.Math.Sqrt(1.0f + m22 - m00 - m11) * 2.0f;
					q = new DALTETECQuaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
				}
				q.Normalize();
				return q;
			}
			set
			{
				xAxis = value * new DALTETECVector3(1.0f, 0.0f, 0.0f);
				yAxis = value * new DALTETECVector3(0.0f, 1.0f, 0.0f);
				zAxis = value * new DALTETECVector3(0.0f, 0.0f, 1.0f);
			}
		}

		/// <summary>
		/// A direction taken through the axes (no position).
		/// </summary>
		public DALTETECVector3 MultiplyVector(DALTETECVector3 v)
		{
			return xAxis * v.x + yAxis * v.y + zAxis * v.z;
		}

		/// <summary>
		/// A point taken through the axes and moved by the position.
		/// </summary>
		public static DALTETECVector3 operator *(DALTETECMatrix4x4 m, DALTETECVector3 v)
		{
			return m.MultiplyVector(v) + m.position;
		}
	}
}
