// Stand-in for the Unity engine's UnityEngine.Object: the root of engine objects (name, destroyed state, Destroy, Instantiate).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Root of every engine object. A destroyed object compares equal to null (==, !=, if (obj)), as in Unity.
	/// </summary>
	public class Object
	{
		static int s_LastInstanceID;
		string m_Name = "";
		int m_InstanceID = ++s_LastInstanceID;
		/// <summary>Set once the object has been destroyed; it then compares equal to null.</summary>
		internal bool destroyed;

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		/// <summary>True for a live object, false for null or a destroyed one.</summary>
		public static implicit operator bool(Object exists)
		{
			return !ReferenceEquals(exists, null) && !exists.destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = !x;
			bool yNull = !y;
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		/// <summary>A number of this object's own, which no other object has.</summary>
		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		/// <summary>Destroys obj at the end of the current frame.</summary>
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		/// <summary>Destroys obj at the end of the frame once t seconds of game time have passed.</summary>
		public static void Destroy(Object obj, float t)
		{
			EngineHost.ScheduleDestroy(obj, t);
		}

		/// <summary>Destroys obj at once (OnDestroy is called now).</summary>
		public static void DestroyImmediate(Object obj)
		{
			EngineHost.DestroyNow(obj);
		}

		/// <summary>Keeps target's root object alive when another scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null) && target is Component)
				go = ((Component)target).gameObject;
			if (!ReferenceEquals(go, null))
				go.dontDestroyOnLoad = true;
		}

		/// <summary>A copy of original: a GameObject with its children and components, or a copy of another object.</summary>
		public static Object Instantiate(Object original)
		{
			return EngineHost.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		/// <summary>A copy of original whose root is placed at position and rotation.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return EngineHost.Instantiate(original, true, position, rotation);
		}

		/// <summary>Every component (or GameObject) of that type on active scene objects, in an array of that type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineHost.FindObjectsOfType(type);
		}

		/// <summary>A shallow copy, for Instantiate of objects that are neither GameObjects nor components.</summary>
		internal Object CloneShallow()
		{
			Object copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			copy.m_InstanceID = ++s_LastInstanceID;
			return copy;
		}
	}
}
