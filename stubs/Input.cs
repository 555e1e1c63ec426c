// Stand-in for Unity's Input and KeyCode. The host and tests set the state (SetMousePosition, SetMouseButton, SetKey);
// Down/Up edges show at the next Engine.Step (a press and release between two steps: down in one frame, up in the next).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Input
	{
		static Vector3 mouse;
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static HashSet<KeyCode> nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>(), laterUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static void SetMousePosition(Vector3 screenPoint) { mouse = screenPoint; }
		public static void SetMouseButton(int button, bool held) { SetKey(KeyCode.Mouse0 + button, held); }

		public static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld) {
				if (held.Add(key)) nextDown.Add(key);
			} else if (held.Remove(key)) {
				if (nextDown.Contains(key)) laterUp.Add(key);
				else nextUp.Add(key);
			}
		}

		internal static void NextFrame()
		{
			(down, nextDown) = (nextDown, down);
			(up, nextUp) = (nextUp, up);
			nextDown.Clear();
			nextUp.Clear();
			(nextUp, laterUp) = (laterUp, nextUp);
		}

		internal static void Reset()
		{
			mouse = Vector3.zero;
			foreach (HashSet<KeyCode> s in new[] { held, down, up, nextDown, nextUp, laterUp }) s.Clear();
		}
	}

	/// <summary>
	/// Only some of Unity's keys, at Unity's values. Mouse button n maps to Mouse0 + n, so a button
	/// above 2 has no name here.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}
}
