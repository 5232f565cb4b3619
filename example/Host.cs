using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

namespace DerbyHost
{
	/// <summary>
	/// Does the engine's part for the game: builds the scenes, runs frames, takes the typed commands and prints what the
	/// game logs, the sounds that start and what would leave the machine.
	/// </summary>
	public class Host
	{
		/// <summary>Frames run by `key` between the key going down and up.</summary>
		protected const float FrameTime = 1f / 60f;

		/// <summary>Every line the host printed, for the tests.</summary>
		public readonly List<string> Output = new List<string>();
		/// <summary>Errors and exceptions the game logged.</summary>
		public readonly List<string> Errors = new List<string>();
		protected Action<string> print;

		/// <summary>
		/// A fresh engine with the host's scenes, progress kept in prefsFile, and the startup scene loaded.
		/// </summary>
		public Host(string prefsFile, Action<string> print = null)
		{
			this.print = print;
			EngineHost.Reset();
			PlayerPrefs.FilePath = prefsFile;
			EngineHost.Logged += (type, text) =>
			{
				if (type == LogType.Error || type == LogType.Exception)
					Errors.Add(text);
				Print((type == LogType.Log ? "" : type.ToString().ToLower() + ": ") + text);
			};
			EngineHost.SoundStarted += source => Print("sound: " + (source.clip != null ? source.clip.name : "(none)"));
			EngineHost.External += text => Print("external: " + text);
			Scenes.RegisterAll();
			EngineHost.LoadScene("startup");
		}

		protected void Print(string line)
		{
			Output.Add(line);
			if (print != null)
				print(line);
		}

		/// <summary>The player quits (the input ended): Unity writes the saved settings then.</summary>
		public void Quit()
		{
			PlayerPrefs.Save();
		}

		/// <summary>Runs one command line; returns false for an unknown command.</summary>
		public bool Run(string line)
		{
			string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0 || a[0].StartsWith("#"))
				return true;
			switch (a[0])
			{
				case "wait":
					EngineHost.Seconds(F(a[1]));
					return true;
				case "frames":
					EngineHost.Frames(int.Parse(a[1]));
					return true;
				case "key":
					Input.SetKey(Key(a[1]), true);
					EngineHost.Frame();
					Input.SetKey(Key(a[1]), false);
					EngineHost.Frame();
					return true;
				case "hold":
					Input.SetKey(Key(a[1]), true);
					EngineHost.Frame();
					return true;
				case "release":
					Input.SetKey(Key(a[1]), false);
					EngineHost.Frame();
					return true;
				case "axis":
					Input.SetAxis(a[1], F(a[2]));
					EngineHost.Frame();
					return true;
				case "click":
				case "over":
				case "out":
					return Mouse(a[0], a[1]);
				case "mouse":
					Input.SetMousePosition(new Vector3(F(a[2]), F(a[3]), 0f));
					if (a[1] != "move")
						Input.SetMouseButton(0, a[1] == "down");
					EngineHost.Frame();
					return true;
				case "screen":
					Screen();
					return true;
				case "place":
					Body(a[1], go => { go.transform.position = V(a, 2); });
					return true;
				case "velocity":
					Body(a[1], go => { go.rigidbody.velocity = V(a, 2); });
					return true;
				case "collide":
					Collide(a);
					return true;
				case "trigger":
					Trigger(a[1], a[2], a[3]);
					return true;
				case "inspect":
					Inspect(string.Join(" ", a, 1, a.Length - 1));
					return true;
			}
			Print("unknown command: " + line);
			return false;
		}

		protected static float F(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		protected static Vector3 V(string[] a, int i)
		{
			return new Vector3(F(a[i]), F(a[i + 1]), F(a[i + 2]));
		}

		/// <summary>A KeyCode name, or a key name such as 1.</summary>
		protected static KeyCode Key(string name)
		{
			if (name.Length == 1 && char.IsDigit(name[0]))
				return (KeyCode)Enum.Parse(typeof(KeyCode), "Alpha" + name);
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}

		/// <summary>A scene object by name (at any depth) or by a path from such an object, e.g. Player/veh_chassis_rb.</summary>
		public static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			foreach (GameObject root in EngineHost.Roots)
			{
				Transform first = FindByName(root.transform, parts[0]);
				if (first == null)
					continue;
				Transform t = parts.Length > 1 ? first.Find(string.Join("/", parts, 1, parts.Length - 1)) : first;
				if (t != null)
					return t.gameObject;
			}
			return null;
		}

		protected static Transform FindByName(Transform t, string name)
		{
			if (t.name == name)
				return t;
			for (int i = 0; i < t.childCount; i++)
			{
				Transform found = FindByName(t.GetChild(i), name);
				if (found != null)
					return found;
			}
			return null;
		}

		protected GameObject Need(string path)
		{
			GameObject go = Find(path);
			if (go == null)
				Print("no object " + path);
			return go;
		}

		protected void Body(string path, Action<GameObject> change)
		{
			GameObject go = Need(path);
			if (go == null)
				return;
			change(go);
			EngineHost.Frame();
		}

		/// <summary>
		/// Contacts between pairs of bodies (`collide A B SPEED`, more pairs after it), each side told of the other, A
		/// driving into B at the given speed: A's body moves towards B at that speed for a frame before the contacts (B
		/// keeps its own velocity), then every pair's contact comes in the same physics step; each side's relative
		/// velocity is its own minus the other's.
		/// </summary>
		protected void Collide(string[] args)
		{
			List<(GameObject a, GameObject b, Vector3 dir)> contacts = new List<(GameObject, GameObject, Vector3)>();
			bool moved = false;
			for (int i = 1; i + 2 < args.Length; i += 3)
			{
				GameObject a = Need(args[i]), b = Need(args[i + 1]);
				if (a == null || b == null)
					continue;
				if (a.collider != null && b.collider != null && Physics.GetIgnoreCollision(a.collider, b.collider))
				{
					Print("no contact: " + args[i] + " passes through " + args[i + 1]);
					continue;
				}
				Vector3 dir = b.transform.position - a.transform.position;
				dir = dir.sqrMagnitude > 0f ? dir.normalized : a.transform.forward;
				if (a.rigidbody != null)
				{
					a.rigidbody.velocity = dir * F(args[i + 2]);
					moved = true;
				}
				contacts.Add((a, b, dir));
			}
			if (moved)
				EngineHost.Frame();
			foreach ((GameObject a, GameObject b, Vector3 dir) in contacts)
			{
				Vector3 relative = (a.rigidbody != null ? a.rigidbody.velocity : Vector3.zero) - (b.rigidbody != null ? b.rigidbody.velocity : Vector3.zero);
				Vector3 point = (a.transform.position + b.transform.position) * 0.5f;
				a.SendMessage("OnCollisionEnter", Contact(a, b, relative, point, -dir), SendMessageOptions.DontRequireReceiver);
				b.SendMessage("OnCollisionEnter", Contact(b, a, -relative, point, dir), SendMessageOptions.DontRequireReceiver);
			}
			if (contacts.Count > 0)
				EngineHost.Frame();
		}

		protected static Collision Contact(GameObject self, GameObject other, Vector3 relativeVelocity, Vector3 point, Vector3 normal)
		{
			Collision c = new Collision();
			c.gameObject = other;
			c.transform = other.transform;
			c.rigidbody = other.rigidbody;
			c.collider = other.collider;
			c.relativeVelocity = relativeVelocity;
			ContactPoint p = new ContactPoint();
			p.point = point;
			p.normal = normal;
			p.thisCollider = self.collider;
			p.otherCollider = other.collider;
			c.contacts = new ContactPoint[] { p };
			return c;
		}

		/// <summary>A body entering, staying in or leaving a trigger: the trigger's scripts and the body's are told.</summary>
		protected void Trigger(string kind, string triggerPath, string bodyPath)
		{
			GameObject trigger = Need(triggerPath), body = Need(bodyPath);
			if (trigger == null || body == null)
				return;
			string message = "OnTrigger" + char.ToUpper(kind[0]) + kind.Substring(1);
			trigger.SendMessage(message, body.collider, SendMessageOptions.DontRequireReceiver);
			body.SendMessage(message, trigger.collider, SendMessageOptions.DontRequireReceiver);
			EngineHost.Frame();
		}

		/// <summary>The mouse on the visible stage clip of that name.</summary>
		protected bool Mouse(string kind, string name)
		{
			DisplayObject target = FindClip(MovieClipOverlayCameraBehaviour.instance.stage, name);
			if (target == null)
			{
				Print("no visible clip " + name);
				return false;
			}
			if (!target.mouseEnabled)
			{
				// A ghosted or disabled button takes no mouse events.
				Print("clip " + name + " takes no mouse");
				EngineHost.Frame();
				return true;
			}
			try
			{
				if (kind == "click" || kind == "over")
					target.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_ENTER));
				if (kind == "click")
				{
					target.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_DOWN));
					target.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_UP));
					target.dispatchEvent(new MouseEvent(MouseEvent.CLICK));
				}
				if (kind == "out")
					target.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_LEAVE));
			}
			catch (Exception e)
			{
				// As the engine does with an exception in a script: logged, and the game goes on.
				Debug.LogError(e.ToString());
			}
			EngineHost.Frame();
			return true;
		}

		/// <summary>The first visible display object of that name, the top of the stage first.</summary>
		public static DisplayObject FindClip(DisplayObject d, string name)
		{
			if (d == null || !d.visible)
				return null;
			if (d.name == name && !(d is Stage))
				return d;
			DisplayObjectContainer c = d as DisplayObjectContainer;
			if (c != null)
			{
				for (int i = c.numChildren - 1; i >= 0; i--)
				{
					DisplayObject found = FindClip(c.getChildAt(i), name);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		/// <summary>Prints the visible stage: clips with their label or frame, text fields with their text.</summary>
		protected void Screen()
		{
			StringBuilder sb = new StringBuilder();
			Describe(MovieClipOverlayCameraBehaviour.instance.stage, 0, sb);
			foreach (string l in sb.ToString().TrimEnd().Split('\n'))
				Print(l);
		}

		protected static void Describe(DisplayObject d, int depth, StringBuilder sb)
		{
			if (d == null || !d.visible)
				return;
			sb.Append(new string(' ', depth * 2)).Append(string.IsNullOrEmpty(d.name) ? "(" + d.GetType().Name + ")" : d.name);
			TextField tf = d as TextField;
			MovieClip mc = d as MovieClip;
			if (tf != null)
				sb.Append(" \"").Append(tf.text).Append('"');
			else if (mc != null)
				sb.Append(" [").Append((mc.currentLabel.Length > 0 ? mc.currentLabel : mc.currentFrame.ToString())).Append(']');
			sb.Append('\n');
			DisplayObjectContainer c = d as DisplayObjectContainer;
			if (c != null && tf == null)
				for (int i = 0; i < c.numChildren; i++)
					Describe(c.getChildAt(i), depth + 1, sb);
		}

		/// <summary>Prints the object's components with their public fields and properties.</summary>
		protected void Inspect(string path)
		{
			GameObject go = Need(path);
			if (go == null)
				return;
			Print(go.name + " (tag " + go.tag + ", " + (go.active ? "active" : "inactive") + ")");
			foreach (Component c in go.GetComponents<Component>())
			{
				Print("  " + c.GetType().Name);
				foreach (MemberInfo m in c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
				{
					// Reading these would give the object its own copies, as in Unity: the shared ones are shown.
					if (m.Name == "material" || m.Name == "materials" || m.Name == "mesh")
						continue;
					object value;
					try
					{
						if (m is FieldInfo)
							value = ((FieldInfo)m).GetValue(c);
						else if (m is PropertyInfo && ((PropertyInfo)m).CanRead && ((PropertyInfo)m).GetIndexParameters().Length == 0
							&& m.DeclaringType != typeof(Component) && m.DeclaringType != typeof(UnityEngine.Object))
							value = ((PropertyInfo)m).GetValue(c, null);
						else
							continue;
					}
					catch (Exception)
					{
						continue;
					}
					Print("    " + m.Name + " = " + Show(value));
				}
				Animation animation = c as Animation;
				if (animation != null && animation.clip != null)
				{
					AnimationState state = animation[animation.clip.name];
					Print("    " + state.name + ": time " + Show(state.time) + ", speed " + Show(state.speed) + (state.enabled ? ", playing" : ""));
				}
			}
		}

		protected static string Show(object value)
		{
			if (value == null)
				return "null";
			UnityEngine.Object o = value as UnityEngine.Object;
			if (o is object && o == null)
				return "null (destroyed)";
			Material mat = o as Material;
			if (mat != null)
				return ShowMaterial(mat);
			Mesh mesh = o as Mesh;
			if (mesh != null)
				return mesh.name + " (" + mesh.vertexCount + " vertices)";
			if (o != null)
				return o.name;
			if (value is Array)
			{
				List<string> items = new List<string>();
				foreach (object item in (Array)value)
					items.Add(Show(item));
				return "[" + string.Join(", ", items) + "]";
			}
			if (value is string)
				return "\"" + value + "\"";
			if (value is float)
				return ((float)value).ToString(CultureInfo.InvariantCulture);
			return value.ToString();
		}

		/// <summary>A material: its name, texture, texture offset and, once set, where its cube map's forward turns.</summary>
		protected static string ShowMaterial(Material mat)
		{
			string s = mat.name + " (texture " + (mat.mainTexture != null ? mat.mainTexture.name : "none") + ", offset " + mat.mainTextureOffset;
			Vector3 cube = mat.GetMatrix("_CubeMatrix").MultiplyVector(Vector3.forward);
			if ((cube - Vector3.forward).sqrMagnitude > 1e-8f)
				s += ", cube forward " + cube;
			return s + ")";
		}
	}
}
