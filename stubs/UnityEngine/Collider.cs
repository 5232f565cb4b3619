// Stand-in for the Unity engine's Collider: a shape's state (enabled, trigger, material); the host reports contacts.
namespace UnityEngine
{
	/// <summary>Base of the collider shapes. Holds state only: the host delivers contacts and triggers.</summary>
	public class Collider : Component
	{
		PhysicMaterial m_Material;
		bool m_Enabled = true;

		public bool isTrigger;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		/// <summary>The Rigidbody on this object or the nearest ancestor, or null.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		/// <summary>The material as assigned, shared with other colliders.</summary>
		public PhysicMaterial sharedMaterial
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		/// <summary>This collider's own material: the shared one is copied on first read (a default one made if none).</summary>
		public PhysicMaterial material
		{
			get
			{
				if (m_Material == null)
					m_Material = new PhysicMaterial("Default (Instance)") { owner = this };
				else if (!ReferenceEquals(m_Material.owner, this))
					m_Material = new PhysicMaterial(m_Material) { owner = this };
				return m_Material;
			}
			set { m_Material = value; }
		}
	}
}
