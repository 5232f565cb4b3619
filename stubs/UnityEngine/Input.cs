// Stand-in for the Unity engine's Input and KeyCode: keys, axes and the mouse, all set by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Keyboard keys (those the game names, arrows, letters, digits, keypad digits, Space, Return, Escape).</summary>
	public enum KeyCode
	{
		None,
		Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		UpArrow, DownArrow, RightArrow, LeftArrow
	}

	/// <summary>
	/// The keyboard, axes and mouse as the host sets them. GetKeyDown / GetKeyUp (and the mouse's) are true during
	/// the first frame after the change.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
		static readonly bool[] buttons = new bool[3];
		static readonly bool[] buttonsLastFrame = new bool[3];
		static readonly bool[] buttonsPressed = new bool[3];
		static readonly bool[] buttonsReleased = new bool[3];
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Vector3 m_MousePosition;

		/// <summary>Key names as Unity spells them ("a", "1", "[1]", "space", "left"...).</summary>
		static readonly Dictionary<string, KeyCode> names = MakeNames();

		static Dictionary<string, KeyCode> MakeNames()
		{
			Dictionary<string, KeyCode> map = new Dictionary<string, KeyCode>();
			for (int i = 0; i < 26; i++)
				map[((char)('a' + i)).ToString()] = KeyCode.A + i;
			for (int i = 0; i < 10; i++)
			{
				map[i.ToString()] = KeyCode.Alpha0 + i;
				map["[" + i + "]"] = KeyCode.Keypad0 + i;
			}
			map["space"] = KeyCode.Space;
			map["return"] = KeyCode.Return;
			map["enter"] = KeyCode.Return;
			map["escape"] = KeyCode.Escape;
			map["up"] = KeyCode.UpArrow;
			map["down"] = KeyCode.DownArrow;
			map["left"] = KeyCode.LeftArrow;
			map["right"] = KeyCode.RightArrow;
			return map;
		}

		/// <summary>The KeyCode of a key name; an unknown name throws, as in Unity.</summary>
		static KeyCode Named(string name)
		{
			KeyCode key;
			if (!names.TryGetValue(name.ToLowerInvariant(), out key))
				throw new ArgumentException("Input Key named: " + name + " is unknown");
			return key;
		}

		/// <summary>Host: presses (down) or releases a key.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				held.Add(key);
			else
				held.Remove(key);
		}

		/// <summary>Host: sets an axis such as "Horizontal" or "Vertical" (-1 to 1).</summary>
		public static void SetAxis(string name, float v)
		{
			axes[name] = v;
		}

		/// <summary>Host: presses or releases mouse button 0 (left), 1 (right) or 2 (middle).</summary>
		public static void SetMouseButton(int button, bool down)
		{
			buttons[button] = down;
		}

		/// <summary>Host: moves the mouse (pixels from the bottom left).</summary>
		public static void SetMousePosition(Vector3 p)
		{
			m_MousePosition = p;
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKey(string name) { return held.Contains(Named(name)); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetKeyDown(string name) { return pressed.Contains(Named(name)); }
		public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }
		public static bool GetKeyUp(string name) { return released.Contains(Named(name)); }

		/// <summary>The axis value the host set; else, as Unity's default axes, the arrow keys held (-1, 0 or 1).</summary>
		public static float GetAxis(string axisName)
		{
			float v;
			if (axes.TryGetValue(axisName, out v) && v != 0f)
				return v;
			if (axisName == "Horizontal")
				return (held.Contains(KeyCode.RightArrow) ? 1f : 0f) - (held.Contains(KeyCode.LeftArrow) ? 1f : 0f);
			if (axisName == "Vertical")
				return (held.Contains(KeyCode.UpArrow) ? 1f : 0f) - (held.Contains(KeyCode.DownArrow) ? 1f : 0f);
			return 0f;
		}

		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttonsPressed[button]; }
		public static bool GetMouseButtonUp(int button) { return buttonsReleased[button]; }
		public static Vector3 mousePosition { get { return m_MousePosition; } }

		/// <summary>At the start of a frame: what went down or up since the previous frame.</summary>
		internal static void NextFrame()
		{
			pressed.Clear();
			released.Clear();
			foreach (KeyCode key in held)
			{
				if (!heldLastFrame.Contains(key))
					pressed.Add(key);
			}
			foreach (KeyCode key in heldLastFrame)
			{
				if (!held.Contains(key))
					released.Add(key);
			}
			heldLastFrame.Clear();
			heldLastFrame.UnionWith(held);
			for (int i = 0; i < buttons.Length; i++)
			{
				buttonsPressed[i] = buttons[i] && !buttonsLastFrame[i];
				buttonsReleased[i] = !buttons[i] && buttonsLastFrame[i];
				buttonsLastFrame[i] = buttons[i];
			}
		}

		/// <summary>Nothing held, no axes, the mouse at 0,0.</summary>
		internal static void Clear()
		{
			held.Clear();
			heldLastFrame.Clear();
			pressed.Clear();
			released.Clear();
			axes.Clear();
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i] = buttonsLastFrame[i] = buttonsPressed[i] = buttonsReleased[i] = false;
			}
			m_MousePosition = Vector3.zero;
		}
	}
}
