// Stand-in for the Unity engine's GameObject: a Transform plus components, Unity 4 activation, tags, messages, searches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An object of the scene (or a prefab): a Transform and other components.</summary>
	public sealed class GameObject : Object
	{
		/// <summary>The components in the order they were added; the Transform first.</summary>
		internal readonly List<Component> components = new List<Component>();
		/// <summary>Taken out of the scene by EngineHost.MakePrefab (set on the prefab's root and its descendants).</summary>
		internal bool isPrefab;
		/// <summary>Marked by DontDestroyOnLoad: as a root it survives scene loads.</summary>
		internal bool dontDestroyOnLoad;
		/// <summary>Being destroyed (its OnDestroy calls are running).</summary>
		internal bool dying;

		Transform m_Transform;
		bool m_Active = true;
		string m_Tag = "Untagged";

		/// <summary>A new active scene object at the origin; during play it is a root of the scene.</summary>
		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.owner = this;
			components.Add(m_Transform);
			EngineHost.ObjectCreated(this);
		}

		public GameObject() : this("New Game Object")
		{
		}

		public Transform transform { get { return m_Transform; } }

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_Tag == tag;
		}

		/// <summary>This object's own active flag.</summary>
		public bool activeSelf { get { return m_Active; } }

		/// <summary>Unity 4: reads whether the object and all its parents are active; setting sets this object's own flag.</summary>
		public bool active
		{
			get { return ActiveInHierarchy; }
			set
			{
				m_Active = value;
				if (value)
					EngineHost.AwakeTree(this);
			}
		}

		/// <summary>Sets the active flag of this object and of all its descendants.</summary>
		public void SetActiveRecursively(bool state)
		{
			SetActiveFlags(this, state);
			if (state)
				EngineHost.AwakeTree(this);
		}

		static void SetActiveFlags(GameObject go, bool state)
		{
			go.m_Active = state;
			foreach (Transform child in go.m_Transform.children)
				SetActiveFlags(child.gameObject, state);
		}

		/// <summary>Set by Instantiate without side effects.</summary>
		internal void SetActiveFlag(bool state)
		{
			m_Active = state;
		}

		/// <summary>This object and all its ancestors are active.</summary>
		internal bool ActiveInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.parent)
				{
					if (!t.gameObject.m_Active)
						return false;
				}
				return true;
			}
		}

		/// <summary>Active in the hierarchy, in the scene (not a prefab) and not destroyed: ticked, messaged, found.</summary>
		internal bool IsLive
		{
			get { return !destroyed && !m_Transform.root.gameObject.isPrefab && ActiveInHierarchy; }
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		/// <summary>Adds a new T; its Awake runs at once (or after the scene builder, during a scene build).</summary>
		public T AddComponent<T>() where T : Component
		{
			T component = (T)Activator.CreateInstance(typeof(T), true);
			Attach(component);
			EngineHost.ComponentAdded(component);
			return component;
		}

		/// <summary>Attaches a new component without calling anything.</summary>
		internal void Attach(Component component)
		{
			component.owner = this;
			components.Add(component);
		}

		/// <summary>The first component of type T, or null.</summary>
		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				T found = c as T;
				if (!ReferenceEquals(found, null))
					return found;
			}
			return null;
		}

		/// <summary>Every component of type T on this object, in the order they were added.</summary>
		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				T t = c as T;
				if (!ReferenceEquals(t, null))
					found.Add(t);
			}
			return found.ToArray();
		}

		/// <summary>The first T on this object or an active descendant (depth first), looking only at active objects.</summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			if (!ActiveInHierarchy)
				return null;
			return FindInChildren<T>(this);
		}

		static T FindInChildren<T>(GameObject go) where T : Component
		{
			T found = go.GetComponent<T>();
			if (!ReferenceEquals(found, null))
				return found;
			foreach (Transform child in go.m_Transform.children)
			{
				if (!child.gameObject.m_Active)
					continue;
				found = FindInChildren<T>(child.gameObject);
				if (!ReferenceEquals(found, null))
					return found;
			}
			return null;
		}

		/// <summary>Every T on this object and its active descendants.</summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			if (ActiveInHierarchy)
				CollectInChildren(this, found);
			return found.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, List<T> found) where T : Component
		{
			foreach (Component c in go.components)
			{
				T t = c as T;
				if (!ReferenceEquals(t, null))
					found.Add(t);
			}
			foreach (Transform child in go.m_Transform.children)
			{
				if (child.gameObject.m_Active)
					CollectInChildren(child.gameObject, found);
			}
		}

		public void SendMessage(string methodName) { EngineHost.SendMessage(this, methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { EngineHost.SendMessage(this, methodName, null, options); }
		public void SendMessage(string methodName, object value) { EngineHost.SendMessage(this, methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { EngineHost.SendMessage(this, methodName, value, options); }
		public void BroadcastMessage(string methodName) { EngineHost.BroadcastMessage(this, methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { EngineHost.BroadcastMessage(this, methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter) { EngineHost.BroadcastMessage(this, methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { EngineHost.BroadcastMessage(this, methodName, parameter, options); }
		public void SendMessageUpwards(string methodName, object value) { EngineHost.SendMessageUpwards(this, methodName, value, SendMessageOptions.RequireReceiver); }

		/// <summary>
		/// The active scene object of that name; "a/b/c" finds a c whose parent is b whose parent is a
		/// ("/a/b": a is a root). Null when there is none.
		/// </summary>
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (go.IsLive && MatchesPath(go.m_Transform, parts, rooted))
					return go;
			}
			return null;
		}

		static bool MatchesPath(Transform t, string[] parts, bool rooted)
		{
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (ReferenceEquals(t, null) || t.gameObject.name != parts[i])
					return false;
				t = t.parent;
			}
			return !rooted || ReferenceEquals(t, null);
		}

		/// <summary>An active scene object with that tag, or null.</summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (go.m_Tag == tag && go.IsLive)
					return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		/// <summary>Every active scene object with that tag.</summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (go.m_Tag == tag && go.IsLive)
					found.Add(go);
			}
			return found.ToArray();
		}
	}
}
