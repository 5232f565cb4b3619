// Stand-in for the studio framework's DALTETEC.VFX.Polyline: a strip of points drawn as a mesh (wheel marks).
using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Math;

namespace DALTETEC.VFX
{
	/// <summary>
	/// A ground-hugging strip through a list of points, each with a width, drawn by its Mesh. A point
	/// flagged isFirst starts a new piece of strip, not joined to the point before. At most the given number
	/// of points is kept: the oldest go first.
	/// </summary>
	public class Polyline
	{
		/// <summary>One point of the strip: centre, direction along the strip, up normal, width and
		/// texture coordinates (u0 left edge, u1 right edge, v along the strip).</summary>
		public struct Point
		{
			public DALTETECVector3 point;
			public DALTETECVector3 tangent;
			public DALTETECVector3 normal;
			public float width;
			public float u0;
			public float u1;
			public float v;
			public bool isFirst;
		}

		/// <summary>A point closer than this to the last point kept is not kept.</summary>
		public float minDistBetweenPoints;
		/// <summary>A point sooner than this (seconds) after the last point kept is not kept.</summary>
		public float minTimeBetweenPoints;

		protected int maxPoints;
		protected Point template;
		protected List<Point> points = new List<Point>();
		protected Mesh mesh;
		protected DALTETECVector3 lastKeptPoint;
		protected float lastKeptTime;

		/// <summary>
		/// An empty strip of at most maxPoints points; template is what Back gives while it is empty.
		/// The mesh is named after name.
		/// </summary>
		public Polyline(string name, int maxPoints, Point template)
		{
			this.maxPoints = maxPoints;
			this.template = template;
			mesh = new Mesh();
			mesh.name = name;
		}

		public Mesh Mesh
		{
			get { return mesh; }
		}

		/// <summary>
		/// The length of the strip through its points (the gap before a first point does not count).
		/// </summary>
		public float Length
		{
			get
			{
				float length = 0.0f;
				for (int i = 1; i < points.Count; i++)
				{
					if (!points[i].isFirst)
					{
						length += (float)System.Math.Sqrt((points[i].point - points[i - 1].point).sqrMagnitude);
					}
				}
				return length;
			}
		}

		/// <summary>
		/// The newest point; setting it replaces that point.
		/// </summary>
		public Point Back
		{
			get { return points.Count > 0 ? points[points.Count - 1] : template; }
			set
			{
				if (points.Count > 0)
				{
					points[points.Count - 1] = value;
				}
				else
				{
					points.Add(value);
				}
			}
		}

		/// <summary>
		/// Keeps p if the strip is empty, or if p lies at least minDistBetweenPoints from, and comes at least
		/// minTimeBetweenPoints after, the last point kept. Returns whether p was kept.
		/// </summary>
		public bool AddPoint(Point p)
		{
			float now = Time.time;
			if (points.Count > 0)
			{
				float dist = (float)System.Math.Sqrt((p.point - lastKeptPoint).sqrMagnitude);
				if (dist < minDistBetweenPoints || now - lastKeptTime < minTimeBetweenPoints)
				{
					return false;
				}
			}
			points.Add(p);
			if (points.Count > maxPoints)
			{
				points.RemoveAt(0);
			}
			lastKeptPoint = p.point;
			lastKeptTime = now;
			return true;
		}

		/// <summary>
		/// Rebuilds the mesh from the points: two vertices across each point, two triangles between a point
		/// and the next unless the next starts a new piece.
		/// </summary>
		public void Flush()
		{
			int count = points.Count;
			Vector3[] vertices = new Vector3[count * 2];
			Vector3[] normals = new Vector3[count * 2];
			Vector2[] uv = new Vector2[count * 2];
			List<int> triangles = new List<int>();
			for (int i = 0; i < count; i++)
			{
				Point p = points[i];
				DALTETECVector3 side = DALTETECVector3.Cross(p.normal, p.tangent);
				side.Normalize();
				side = side * (p.width * 0.5f);
				vertices[i * 2] = p.point - side;
				vertices[i * 2 + 1] = p.point + side;
				normals[i * 2] = p.normal;
				normals[i * 2 + 1] = p.normal;
				uv[i * 2] = new Vector2(p.u0, p.v);
				uv[i * 2 + 1] = new Vector2(p.u1, p.v);
				if (i > 0 && !p.isFirst)
				{
					int a = (i - 1) * 2;
					triangles.Add(a);
					triangles.Add(a + 2);
					triangles.Add(a + 1);
					triangles.Add(a + 1);
					triangles.Add(a + 2);
					triangles.Add(a + 3);
				}
			}
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.normals = normals;
			mesh.uv = uv;
			mesh.triangles = triangles.ToArray();
			mesh.RecalculateBounds();
		}
	}
}
