// Stand-in for the Unity engine's PhysicMaterial: a collider's friction and bounce values (nothing simulates them).
namespace UnityEngine
{
	/// <summary>Friction and bounciness of a collider's surface.</summary>
	public sealed class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
		public float staticFriction = 0.6f;
		public float bounciness;

		public PhysicMaterial() : this("")
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}

		/// <summary>A copy of source, named as Unity names instances.</summary>
		internal PhysicMaterial(PhysicMaterial source) : this(source.name + " (Instance)")
		{
			dynamicFriction = source.dynamicFriction;
			staticFriction = source.staticFriction;
			bounciness = source.bounciness;
		}

		/// <summary>The collider this copy was made for (null for a shared material).</summary>
		internal Collider owner;
	}
}
