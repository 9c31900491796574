// Stand-in for Unity's input as a device gives it: touches with their phases, the mouse that
// touches drive (as Unity simulates it on phones), keys by KeyCode and by name, and the
// on-screen keyboard. StandIn.Device is not Unity's: it is what the player and tests press.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static readonly List<Touch> touches = new List<Touch>();
		static readonly HashSet<string> keysDown = new HashSet<string>();
		static bool mouseDown, mouseHeld;
		static Vector3 mouse;

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key.ToString().ToLowerInvariant()); }
		public static bool GetKeyDown(string name) { return keysDown.Contains(name.ToLowerInvariant()); }

		internal static void Press(Vector2 position)
		{
			touches.Clear();
			touches.Add(new Touch { fingerId = 0, position = position, phase = TouchPhase.Began });
			mouse = position;
			mouseDown = mouseHeld = true;
		}
		internal static void Move(Vector2 position)
		{
			if (touches.Count == 0) return;
			Touch t = touches[0];
			t.position = position;
			t.phase = t.phase == TouchPhase.Began ? TouchPhase.Began : TouchPhase.Moved;
			touches[0] = t;
			mouse = position;
		}
		internal static void Release()
		{
			if (touches.Count == 0) return;
			Touch t = touches[0];
			t.phase = TouchPhase.Ended;
			touches[0] = t;
			mouseHeld = false;
		}
		internal static void Key(string name) { keysDown.Add(name.ToLowerInvariant()); }

		internal static void EndFrame()
		{
			keysDown.Clear();
			mouseDown = false;
			for (int i = touches.Count - 1; i >= 0; i--)
			{
				Touch t = touches[i];
				if (t.phase == TouchPhase.Ended) { touches.RemoveAt(i); continue; }
				t.phase = TouchPhase.Stationary;
				touches[i] = t;
			}
		}

		internal static void Reset()
		{
			touches.Clear();
			keysDown.Clear();
			mouseDown = mouseHeld = false;
			TouchScreenKeyboard.current = null;
		}
	}

	public enum TouchScreenKeyboardType { Default = 0 }

	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard current;
		public string text { get; set; } = string.Empty;
		public bool done { get; internal set; }
		public bool wasCanceled { get; internal set; }
		public bool active { get; set; } = true;
		internal string placeholder;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			current = new TouchScreenKeyboard { text = text ?? string.Empty, placeholder = textPlaceholder };
			return current;
		}
	}
}

namespace StandIn
{
	using UnityEngine;

	/// <summary>The touch screen, keys and on-screen keyboard, as the player's commands press them.</summary>
	public static class Device
	{
		public static void TouchDown(Vector2 screenPosition) { Input.Press(screenPosition); }
		public static void TouchMove(Vector2 screenPosition) { Input.Move(screenPosition); }
		public static void TouchUp() { Input.Release(); }
		public static void Key(string name) { Input.Key(name); }

		/// <summary>The placeholder of the open on-screen keyboard, or null when none is open.</summary>
		public static string KeyboardPrompt { get { TouchScreenKeyboard k = TouchScreenKeyboard.current; return k != null && !k.done ? k.placeholder : null; } }

		/// <summary>Answers the open on-screen keyboard; false when none is open.</summary>
		public static bool Type(string text, bool cancel = false)
		{
			TouchScreenKeyboard k = TouchScreenKeyboard.current;
			if (k == null || k.done) return false;
			k.text = cancel ? string.Empty : text;
			k.wasCanceled = cancel;
			k.done = true;
			k.active = false;
			return true;
		}
	}
}
