// Stand-in for the Unity engine's Collision: what OnCollision* receives, made and filled in by the host.
namespace UnityEngine
{
	/// <summary>A contact with another body, as the receiver sees it.</summary>
	public class Collision
	{
		GameObject m_GameObject;
		Transform m_Transform;

		/// <summary>Velocity of the other body relative to the receiver.</summary>
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; }
		/// <summary>The collider that was hit.</summary>
		public Collider collider { get; set; }
		/// <summary>The other body's Rigidbody (null if it has none).</summary>
		public Rigidbody rigidbody { get; set; }

		public Collision()
		{
			contacts = new ContactPoint[0];
		}

		/// <summary>The object hit: as set, else the collider's (or the body's) object.</summary>
		public GameObject gameObject
		{
			get
			{
				if (m_GameObject != null)
					return m_GameObject;
				if (collider != null)
					return collider.gameObject;
				return rigidbody != null ? rigidbody.gameObject : null;
			}
			set { m_GameObject = value; }
		}

		/// <summary>The Transform hit: as set, else that of gameObject.</summary>
		public Transform transform
		{
			get
			{
				if (m_Transform != null)
					return m_Transform;
				GameObject go = gameObject;
				return go != null ? go.transform : null;
			}
			set { m_Transform = value; }
		}
	}
}
