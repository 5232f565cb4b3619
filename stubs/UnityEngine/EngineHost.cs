// Host-facing control of the engine stand-in (not Unity API): scenes, the player loop, coroutines, messages,
// Destroy and Instantiate, and what the game prints.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Kind of a logged message.</summary>
	public enum LogType { Log, Warning, Error, Exception }

	/// <summary>Host-facing control of the engine stand-in: scenes, the player loop, and what the game prints.</summary>
	public static class EngineHost
	{
		/// <summary>The length of a frame: 1/60 s.</summary>
		const double FrameTime = 1.0 / 60.0;
		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>Every scene object (not prefab, not destroyed), in creation order.</summary>
		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		/// <summary>Objects taken out of the scene by MakePrefab.</summary>
		static readonly List<GameObject> prefabs = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		/// <summary>Behaviours whose Start has not run yet.</summary>
		static readonly List<Behaviour> pendingStart = new List<Behaviour>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
		static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		/// <summary>Components added while a scene builder runs (they are awoken after it); null outside a build.</summary>
		static List<Component> building;
		static double fixedTimeOwed;

		/// <summary>Debug.Log/LogWarning/LogError and every exception thrown in a script call (LogType.Exception, message + stack).</summary>
		public static event Action<LogType, string> Logged;
		/// <summary>Each AudioSource.Play that starts a clip.</summary>
		public static event Action<AudioSource> SoundStarted;
		/// <summary>What would leave the machine: Application.ExternalEval scripts, WWW urls.</summary>
		public static event Action<string> External;

		internal static void RaiseSoundStarted(AudioSource s)
		{
			if (SoundStarted != null)
				SoundStarted(s);
		}

		internal static void RaiseExternal(string text)
		{
			if (External != null)
				External(text);
		}

		internal static void Log(LogType type, object message)
		{
			if (Logged != null)
				Logged(type, message == null ? "Null" : message.ToString());
		}

		/// <summary>Scene root objects (not prefabs), active or not.</summary>
		public static IEnumerable<GameObject> Roots
		{
			get
			{
				foreach (GameObject go in sceneObjects.ToArray())
				{
					if (!go.destroyed && ReferenceEquals(go.transform.parent, null))
						yield return go;
				}
			}
		}

		/// <summary>Scene objects (and pieces attached under prefabs), not destroyed, in creation order.</summary>
		internal static GameObject[] SceneObjects()
		{
			return sceneObjects.ToArray();
		}

		/// <summary>A fresh engine: all objects dropped (no callbacks), scenes forgotten, Time back to 0, Input cleared.</summary>
		public static void Reset()
		{
			foreach (GameObject go in sceneObjects)
				MarkDestroyed(go);
			foreach (GameObject go in prefabs)
				MarkDestroyed(go);
			sceneObjects.Clear();
			prefabs.Clear();
			scenes.Clear();
			coroutines.Clear();
			pendingStart.Clear();
			pendingDestroys.Clear();
			pendingLoads.Clear();
			building = null;
			fixedTimeOwed = 0;
			Application.loadedLevelName = null;
			Time.Reset();
			Input.Clear();
			Logged = null;
			SoundStarted = null;
			External = null;
		}

		/// <summary>Names a scene; build creates its objects with new GameObject / AddComponent and sets their fields.</summary>
		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		/// <summary>
		/// At once: destroys (OnDestroy) every root not marked DontDestroyOnLoad, runs the scene's builder, then
		/// awakes every new component.
		/// </summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
				throw new ArgumentException("No scene named " + name);
			foreach (GameObject root in new List<GameObject>(Roots))
			{
				if (!root.dontDestroyOnLoad)
					DestroyNow(root);
			}
			sceneObjects.RemoveAll(go => go.destroyed);
			Application.loadedLevelName = name;
			List<Component> added = new List<Component>();
			building = added;
			try
			{
				build();
			}
			finally
			{
				building = null;
			}
			foreach (Component c in added)
				Awake(c);
		}

		/// <summary>Application.LoadLevelAsync: the scene loads at the start of the next frame.</summary>
		internal static AsyncOperation LoadSceneAsync(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded: no such scene");
				return null;
			}
			AsyncOperation operation = new AsyncOperation();
			pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
			return operation;
		}

		/// <summary>Takes go (and its children) out of the scene: not ticked, no messages, not found by searches. Returns go.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			go.transform.SetParentKeepLocal(null);
			MarkPrefab(go);
			return go;
		}

		static void MarkPrefab(GameObject go)
		{
			go.isPrefab = true;
			sceneObjects.Remove(go);
			prefabs.Add(go);
			foreach (Transform child in go.transform.children)
				MarkPrefab(child.gameObject);
		}

		/// <summary>
		/// One frame of 1/60 s: scene loads asked for last frame; Start for new enabled behaviours; FixedUpdate for each
		/// fixedDeltaTime the elapsed time holds, each followed by the coroutines waiting on WaitForFixedUpdate; Update;
		/// the coroutines waiting on null (or on a done WWW / AsyncOperation); LateUpdate; the coroutines waiting on
		/// WaitForEndOfFrame; then the Destroys that are due.
		/// </summary>
		public static void Frame()
		{
			Time.elapsed += FrameTime;
			Time.frameCount++;
			Time.deltaTime = (float)FrameTime;
			Input.NextFrame();
			LoadPendingScenes();
			StartNew();
			fixedTimeOwed += FrameTime;
			while (Time.fixedDeltaTime > 0f && fixedTimeOwed >= Time.fixedDeltaTime - 1e-7)
			{
				fixedTimeOwed -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				ResumeCoroutines(typeof(WaitForFixedUpdate));
			}
			Time.deltaTime = (float)FrameTime;
			CallAll("Update");
			ResumeCoroutines(null);
			CallAll("LateUpdate");
			ResumeCoroutines(typeof(WaitForEndOfFrame));
			DestroyDue();
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		/// <summary>The frames covering s seconds.</summary>
		public static void Seconds(float s)
		{
			Frames((int)Math.Ceiling(s / FrameTime - 1e-4));
		}

		static void LoadPendingScenes()
		{
			while (pendingLoads.Count > 0)
			{
				KeyValuePair<string, AsyncOperation> load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				LoadScene(load.Key);
				load.Value.isDone = true;
			}
		}

		// ---- Objects and components ----

		internal static void ObjectCreated(GameObject go)
		{
			sceneObjects.Add(go);
		}

		/// <summary>A component added by AddComponent: awoken now, or after the scene builder during a build.</summary>
		internal static void ComponentAdded(Component c)
		{
			Behaviour b = c as Behaviour;
			if (!ReferenceEquals(b, null))
				pendingStart.Add(b);
			if (building != null)
				building.Add(c);
			else
				Awake(c);
		}

		/// <summary>Calls Awake once on a behaviour of a live object (a later activation awakes the others).</summary>
		static void Awake(Component c)
		{
			Behaviour b = c as Behaviour;
			if (ReferenceEquals(b, null) || b.awoken || b.destroyed || !b.gameObject.IsLive)
				return;
			b.awoken = true;
			Call(b, "Awake");
		}

		/// <summary>After an activation: Awake for the behaviours of go and its descendants that now are live.</summary>
		internal static void AwakeTree(GameObject go)
		{
			if (building != null || !go.IsLive)
				return;
			foreach (Component c in go.components.ToArray())
				Awake(c);
			foreach (Transform child in go.transform.children.ToArray())
				AwakeTree(child.gameObject);
		}

		/// <summary>Start for behaviours that are now enabled on live objects (a Start returning IEnumerator runs as a coroutine).</summary>
		static void StartNew()
		{
			foreach (Behaviour b in pendingStart.ToArray())
			{
				if (b.destroyed || b.gameObject.isPrefab)
				{
					pendingStart.Remove(b);
					continue;
				}
				if (!b.enabled || !b.gameObject.IsLive)
					continue;
				pendingStart.Remove(b);
				Awake(b);
				b.started = true;
				IEnumerator routine = Call(b, "Start") as IEnumerator;
				if (routine != null)
					StartCoroutine(b, routine);
			}
		}

		/// <summary>Calls the named parameterless method on every started, enabled behaviour of the live scene objects.</summary>
		static void CallAll(string methodName)
		{
			List<Behaviour> targets = new List<Behaviour>();
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (!go.IsLive)
					continue;
				foreach (Component c in go.components)
				{
					Behaviour b = c as Behaviour;
					if (!ReferenceEquals(b, null) && b.started && b.enabled && FindMethod(b.GetType(), methodName) != null)
						targets.Add(b);
				}
			}
			foreach (Behaviour b in targets)
			{
				if (!b.destroyed && b.enabled && b.gameObject.IsLive)
					Call(b, methodName);
			}
		}

		/// <summary>Calls a parameterless method by name if the component has one; an exception is logged. Returns its result.</summary>
		static object Call(Component target, string methodName)
		{
			MethodInfo method = FindMethod(target.GetType(), methodName);
			if (method == null || method.GetParameters().Length != 0)
				return null;
			return Invoke(target, method, null);
		}

		static object Invoke(Component target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Log(LogType.Exception, e.InnerException.ToString());
				return null;
			}
		}

		/// <summary>
		/// The instance method of that name with at most one parameter, of any visibility, looked up from the type
		/// towards its bases (cached per type and name); null if none.
		/// </summary>
		static MethodInfo FindMethod(Type type, string methodName)
		{
			(Type, string) key = (type, methodName);
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name == methodName && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					{
						found = m;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}

		// ---- Messages ----

		/// <summary>Calls methodName on every MonoBehaviour of go (disabled ones too) if go is active in the scene.</summary>
		internal static void SendMessage(GameObject go, string methodName, object value, SendMessageOptions options)
		{
			List<GameObject> targets = new List<GameObject>();
			if (go.IsLive)
				targets.Add(go);
			Deliver(targets, methodName, value, options);
		}

		/// <summary>Calls methodName on every MonoBehaviour of go and of its active descendants.</summary>
		internal static void BroadcastMessage(GameObject go, string methodName, object value, SendMessageOptions options)
		{
			List<GameObject> targets = new List<GameObject>();
			if (go.IsLive)
				CollectActive(go, targets);
			Deliver(targets, methodName, value, options);
		}

		static void CollectActive(GameObject go, List<GameObject> targets)
		{
			targets.Add(go);
			foreach (Transform child in go.transform.children)
			{
				if (child.gameObject.activeSelf)
					CollectActive(child.gameObject, targets);
			}
		}

		/// <summary>Calls methodName on every MonoBehaviour of go and of its ancestors.</summary>
		internal static void SendMessageUpwards(GameObject go, string methodName, object value, SendMessageOptions options)
		{
			List<GameObject> targets = new List<GameObject>();
			if (go.IsLive)
			{
				for (Transform t = go.transform; !ReferenceEquals(t, null); t = t.parent)
					targets.Add(t.gameObject);
			}
			Deliver(targets, methodName, value, options);
		}

		/// <summary>
		/// Calls the method on the MonoBehaviours of the targets: a parameterless method is called even when a value is
		/// passed; a one-parameter method gets the value. No receiver with RequireReceiver logs an error.
		/// </summary>
		static void Deliver(List<GameObject> targets, string methodName, object value, SendMessageOptions options)
		{
			List<KeyValuePair<MonoBehaviour, MethodInfo>> receivers = new List<KeyValuePair<MonoBehaviour, MethodInfo>>();
			foreach (GameObject go in targets)
			{
				foreach (Component c in go.components)
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (ReferenceEquals(b, null))
						continue;
					MethodInfo method = FindMethod(b.GetType(), methodName);
					if (method != null)
						receivers.Add(new KeyValuePair<MonoBehaviour, MethodInfo>(b, method));
				}
			}
			if (receivers.Count == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			foreach (KeyValuePair<MonoBehaviour, MethodInfo> receiver in receivers)
			{
				if (receiver.Key.destroyed)
					continue;
				ParameterInfo[] parameters = receiver.Value.GetParameters();
				if (parameters.Length == 0)
				{
					Invoke(receiver.Key, receiver.Value, null);
					continue;
				}
				Type type = parameters[0].ParameterType;
				if (value == null ? type.IsValueType : !type.IsInstanceOfType(value))
				{
					Debug.LogError("Failed to call function " + methodName + " of class " + receiver.Key.GetType().Name
						+ ": it takes a " + type.Name + ", not " + (value == null ? "nothing" : "a " + value.GetType().Name));
					continue;
				}
				Invoke(receiver.Key, receiver.Value, new object[] { value });
			}
		}

		// ---- Coroutines ----

		/// <summary>Runs routine up to its first yield; it is then resumed as the yielded value says.</summary>
		internal static Coroutine StartCoroutine(Behaviour owner, IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(owner, routine);
			Step(coroutine);
			if (!coroutine.finished)
				coroutines.Add(coroutine);
			return coroutine;
		}

		/// <summary>
		/// Resumes the coroutines waiting on that kind of YieldInstruction; with null, those waiting for the next frame
		/// (null or any other value) that yielded in an earlier frame, and those whose WWW / AsyncOperation is done.
		/// Coroutines of destroyed or inactive objects are dropped.
		/// </summary>
		static void ResumeCoroutines(Type waitType)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.finished)
					continue;
				if (c.owner.destroyed || !c.owner.gameObject.IsLive)
				{
					c.finished = true;
					coroutines.Remove(c);
					continue;
				}
				object wait = c.waitFor;
				bool ready;
				if (wait is WaitForFixedUpdate || wait is WaitForEndOfFrame)
					ready = wait.GetType() == waitType;
				else if (waitType != null)
					ready = false;
				else if (wait is AsyncOperation)
					ready = ((AsyncOperation)wait).isDone;
				else if (wait is WWW)
					ready = ((WWW)wait).isDone;
				else
					ready = c.yieldFrame < Time.frameCount;
				if (ready)
				{
					Step(c);
					if (c.finished)
						coroutines.Remove(c);
				}
			}
		}

		static void Step(Coroutine c)
		{
			try
			{
				c.yieldFrame = Time.frameCount;
				if (c.routine.MoveNext())
					c.waitFor = c.routine.Current;
				else
					c.finished = true;
			}
			catch (Exception e)
			{
				Log(LogType.Exception, e.ToString());
				c.finished = true;
			}
		}

		// ---- Destroy ----

		/// <summary>Object.Destroy: obj is destroyed at the end of the frame in which delay seconds have passed.</summary>
		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (!obj)
				return;
			pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.elapsed + delay));
		}

		static void DestroyDue()
		{
			List<KeyValuePair<Object, double>> due = pendingDestroys.FindAll(d => d.Value <= Time.elapsed + 1e-6);
			pendingDestroys.RemoveAll(d => d.Value <= Time.elapsed + 1e-6);
			foreach (KeyValuePair<Object, double> d in due)
				DestroyNow(d.Key);
			sceneObjects.RemoveAll(go => go.destroyed);
			pendingStart.RemoveAll(b => b.destroyed);
		}

		/// <summary>
		/// Destroys obj now: a GameObject with its children (OnDestroy on their awoken behaviours first), a component
		/// (its OnDestroy, then it leaves its object), or any other object.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			GameObject go = obj as GameObject;
			if (!ReferenceEquals(go, null))
			{
				if (go.dying)
					return;
				List<GameObject> tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (GameObject g in tree)
					g.dying = true;
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
						CallOnDestroy(c);
				}
				go.transform.SetParentKeepLocal(null);
				foreach (GameObject g in tree)
					MarkDestroyed(g);
				return;
			}
			Component component = obj as Component;
			if (!ReferenceEquals(component, null))
			{
				if (component is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
					return;
				}
				CallOnDestroy(component);
				component.gameObject.components.Remove(component);
				component.destroyed = true;
				return;
			}
			obj.destroyed = true;
		}

		static void CollectTree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.children)
				CollectTree(child.gameObject, tree);
		}

		static void CallOnDestroy(Component c)
		{
			Behaviour b = c as Behaviour;
			if (!ReferenceEquals(b, null) && b.awoken && !b.destroyed)
				Call(b, "OnDestroy");
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
				c.destroyed = true;
		}

		// ---- Searches ----

		/// <summary>Every component of that type (or every GameObject) on active scene objects, in an array of that type.</summary>
		internal static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (!go.IsLive)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				result.SetValue(found[i], i);
			return (Object[])result;
		}

		// ---- Instantiate ----

		/// <summary>
		/// A copy of original. A GameObject (or a component's object) is copied with its children and components;
		/// references to objects inside the copied hierarchy point at their copies; the copies are scene objects
		/// and are awoken. Other objects are copied shallowly.
		/// </summary>
		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (original is Component)
				source = ((Component)original).gameObject;
			if (ReferenceEquals(source, null))
			{
				Object copy = original.CloneShallow();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> added = new List<Component>();
			GameObject root = CloneTree(source, null, map, added);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component from = pair.Key as Component;
				if (!ReferenceEquals(from, null) && !(from is Transform))
					CopyComponent(from, (Component)pair.Value, map);
			}
			if (placed)
			{
				root.transform.localPosition = position;
				root.transform.localRotation = rotation;
			}
			foreach (Component c in added)
			{
				Behaviour b = c as Behaviour;
				if (!ReferenceEquals(b, null))
					pendingStart.Add(b);
				if (building != null)
					building.Add(c);
			}
			if (building == null)
			{
				foreach (Component c in added)
					Awake(c);
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<Object, Object> map, List<Component> added)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.SetActiveFlag(source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			if (!ReferenceEquals(parent, null))
				copy.transform.SetParentKeepLocal(parent.transform);
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				Component made = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(made);
				map[c] = made;
				added.Add(made);
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, copy, map, added);
			return copy;
		}

		/// <summary>
		/// Copies a component's fields into its copy: for scripts (MonoBehaviours) the fields Unity saves, deeply;
		/// for the engine's own components every field, shallowly. References into the copied hierarchy are remapped.
		/// </summary>
		static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool script = from is MonoBehaviour;
			Behaviour behaviour = from as Behaviour;
			if (!ReferenceEquals(behaviour, null))
				((Behaviour)to).enabled = behaviour.enabled;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (!script)
						f.SetValue(to, Remap(f.GetValue(from), map));
					else if (IsSaved(f))
						f.SetValue(to, CopySaved(f.GetValue(from), map));
				}
			}
		}

		/// <summary>A field Unity would save: public and not [NonSerialized], or [SerializeField]; of a type it saves.</summary>
		static bool IsSaved(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral)
				return false;
			if (!(f.IsPublic && !f.IsNotSerialized) && !f.IsDefined(typeof(SerializeField), false))
				return false;
			return IsSavedType(f.FieldType);
		}

		static bool IsSavedType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSavedType(t.GetElementType());
			if (t.IsGenericType)
				return t.GetGenericTypeDefinition() == typeof(List<>) && IsSavedType(t.GetGenericArguments()[0]);
			if (t.IsValueType && t.Namespace == "UnityEngine")
				return true;
			return t.Assembly == typeof(EngineHost).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
		}

		/// <summary>A deep copy of a saved value: arrays, lists and [Serializable] objects are copied, references remapped.</summary>
		static object CopySaved(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is Object)
				return Remap(value, map);
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || (type.IsValueType && type.Namespace == "UnityEngine"))
				return value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopySaved(array.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
					copy.Add(CopySaved(item, map));
				return copy;
			}
			object made = Activator.CreateInstance(type, true);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (IsSaved(f))
						f.SetValue(made, CopySaved(f.GetValue(value), map));
				}
			}
			return made;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			Object copy;
			if (!ReferenceEquals(obj, null) && map.TryGetValue(obj, out copy))
				return copy;
			return value;
		}
	}
}
