// Stand-in for the Unity engine API (UnityEngine.Input and KeyCode). The actual engine is not on this
// machine; the host sets the input with the stand-in-only SetKey and SetMouseButton.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();

		// Stand-in: presses or releases a key between frames; GetKeyDown then answers true
		// during the next Engine.Frame() only, GetKey for as long as it is held.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down == held.Contains(key)) return;
			if (down) { held.Add(key); downFrame[key] = Time.frameCount + 1; }
			else held.Remove(key);
		}
		public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { int f; return downFrame.TryGetValue(key, out f) && f == Time.frameCount; }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

		internal static void Reset()
		{
			held.Clear(); downFrame.Clear();
		}
	}
}
