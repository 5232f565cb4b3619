// Stand-in for the Unity engine's Transform: local position, rotation and scale in a real parent/child hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Position, rotation and scale of an object relative to its parent, and its place in the hierarchy.
	/// The world pose is the parents' poses applied in turn: world = parent (local position + local rotation * (local scale * p)).
	/// Enumerating a Transform gives its children.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;
		Transform m_Parent;
		/// <summary>The children in the order they were attached.</summary>
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		/// <summary>Setting it keeps the world position, rotation and (as far as it can) scale.</summary>
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (ReferenceEquals(value, m_Parent))
					return;
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				SetParentKeepLocal(value);
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = ReferenceEquals(value, null) ? Vector3.one : value.lossyScale;
				m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
		}

		/// <summary>Moves this transform under newParent without changing its local pose.</summary>
		internal void SetParentKeepLocal(Transform newParent)
		{
			if (!ReferenceEquals(m_Parent, null))
				m_Parent.children.Remove(this);
			m_Parent = newParent;
			if (!ReferenceEquals(newParent, null))
				newParent.children.Add(this);
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		/// <summary>The topmost ancestor (this when it has no parent).</summary>
		public Transform root
		{
			get
			{
				Transform t = this;
				while (!ReferenceEquals(t.m_Parent, null))
					t = t.m_Parent;
				return t;
			}
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		/// <summary>Kept normalised (a zero quaternion counts as no rotation).</summary>
		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = Normalized(value); }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = ReferenceEquals(m_Parent, null) ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set
			{
				Quaternion q = Normalized(value);
				m_LocalRotation = ReferenceEquals(m_Parent, null) ? q : Normalized(Quaternion.Inverse(m_Parent.rotation) * q);
			}
		}

		/// <summary>The product of the scales down the hierarchy (exact without rotated non-uniform scales).</summary>
		internal Vector3 lossyScale
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		/// <summary>World rotation as Euler angles in degrees.</summary>
		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		/// <summary>The local z axis in world space.</summary>
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		/// <summary>The local x axis in world space.</summary>
		public Vector3 right { get { return rotation * Vector3.right; } }
		/// <summary>The local y axis in world space.</summary>
		public Vector3 up { get { return rotation * Vector3.up; } }

		public int childCount { get { return children.Count; } }

		/// <summary>Unity 4's childCount.</summary>
		public int GetChildCount()
		{
			return children.Count;
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>The child of that name, or with "a/b" the child b of the child a; null when there is none.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
				{
					if (child.gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if (ReferenceEquals(next, null))
					return null;
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		/// <summary>A point from local space to world space.</summary>
		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
			return ReferenceEquals(m_Parent, null) ? p : m_Parent.TransformPoint(p);
		}

		/// <summary>A point from world space to local space.</summary>
		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = ReferenceEquals(m_Parent, null) ? position : m_Parent.InverseTransformPoint(position);
			Vector3 q = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Divide(q.x, m_LocalScale.x), Divide(q.y, m_LocalScale.y), Divide(q.z, m_LocalScale.z));
		}

		/// <summary>A direction from local space to world space (rotation only).</summary>
		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		/// <summary>A direction from world space to local space (rotation only).</summary>
		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		/// <summary>Moves by translation along the local axes.</summary>
		public void Translate(Vector3 translation)
		{
			position = position + TransformDirection(translation);
		}

		/// <summary>Turns by Euler angles (degrees) about the local axes.</summary>
		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);
		}

		/// <summary>Turns angle degrees about a local axis.</summary>
		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
		}

		/// <summary>Turns angle degrees about a world axis through a world point, moving and turning this transform.</summary>
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		/// <summary>Unity 4: turns angle degrees (as the caller counts them) about a local axis.</summary>
		public void RotateAroundLocal(Vector3 axis, float angle)
		{
			Rotate(axis, angle);
		}

		/// <summary>Turns so that forward points at worldPosition, with up as near worldUp as it allows.</summary>
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude < 1e-12f)
				return;
			rotation = Quaternion.LookRotation(direction, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		static Quaternion Normalized(Quaternion q)
		{
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (n < 1e-6f)
				return Quaternion.identity;
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}
	}
}
