// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: parts attached to a GameObject.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>A part attached to a GameObject. Its name and tag are the object's.</summary>
	public class Component : Object
	{
		/// <summary>The object this component is attached to (set once, by the engine).</summary>
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Camera camera { get { return owner.camera; } }
		public Collider collider { get { return owner.collider; } }
		public Renderer renderer { get { return owner.renderer; } }

		public bool CompareTag(string tag) { return owner.CompareTag(tag); }
		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter) { owner.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { owner.BroadcastMessage(methodName, parameter, options); }
	}

	/// <summary>A component that can be enabled or disabled; the engine calls its Awake, Start, Update... by name.</summary>
	public class Behaviour : Component
	{
		/// <summary>Awake has been called (it is, once the object is first active in the scene).</summary>
		internal bool awoken;
		/// <summary>Start has been called.</summary>
		internal bool started;

		/// <summary>A disabled behaviour gets no Start and no updates (messages still reach it).</summary>
		public bool enabled { get; set; } = true;
	}

	/// <summary>Base of the game's scripts.</summary>
	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs routine now up to its first yield, then resumes it as the yielded value says (see EngineHost.Frame).</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine);
		}
	}
}
