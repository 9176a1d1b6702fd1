// Stand-in for the Unity engine: Input (fed by the host through SetMouse, PressKey, SetKey, SetTouches),
// Time (60 frames a second) and Screen.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public enum KeyCode {
	Escape = 27, Space = 32, M = 109, Q = 113, Z = 122,
	UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304, LeftControl = 306, Menu = 319
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

public struct Touch {
	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;
	public TouchPhase phase;
}

public static class Input {
	static Vector3 mouse;
	static bool button, down, up;
	static HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
	static Touch[] touchList = new Touch[0];

	// Pixels, origin bottom left.
	public static Vector3 mousePosition { get { return mouse; } }

	/// <summary>
	/// Only button 0 is tracked, and any other button reads false here, while Unity also reports
	/// buttons 1 and 2.
	/// </summary>
	public static bool GetMouseButton(int button) { return button == 0 && Input.button; }
	public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
	public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

	public static bool GetKey(KeyCode key) { return held.Contains(key) || pressed.Contains(key); }
	public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
	public static bool GetKeyDown(string name) { return GetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), name, true)); }

	public static float GetAxis(string axisName) {
		// Raw -1, 0 or 1 from the arrow keys only; Unity smooths the axis and maps it through the
		// project's input settings.
		if (axisName == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
		if (axisName == "Vertical") return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
		return 0f;
	}

	public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
	public static int touchCount { get { return touchList.Length; } }

	// A change of the button makes GetMouseButtonDown/Up true for the next frame.
	public static void SetMouse(Vector3 position, bool pressedNow) {
		mouse = position;
		if (pressedNow != button) {
			if (pressedNow) down = true;
			else up = true;
			button = pressedNow;
		}
	}

	public static void PressKey(KeyCode key) { pressed.Add(key); }

	public static void SetKey(KeyCode key, bool isHeld) {
		if (isHeld && held.Add(key)) pressed.Add(key);
		if (!isHeld) held.Remove(key);
	}

	public static void SetTouches(Touch[] list) { touchList = list ?? new Touch[0]; }

	internal static void EndFrame() {
		down = up = false;
		pressed.Clear();
	}

	internal static void Reset() {
		EndFrame();
		mouse = Vector3.zero;
		button = false;
		held.Clear();
		touchList = new Touch[0];
	}
}

public static class Time {
	public static float timeScale = 1f;
	public static float fixedDeltaTime = 1f / 60f;
	static double scaled, unscaled;

	/// <summary>
	/// A fixed 1/60 s per frame here; Unity measures the real frame time.
	/// </summary>
	public static float deltaTime { get { return timeScale / 60f; } }
	public static float unscaledDeltaTime { get { return 1f / 60f; } }
	public static float time { get { return (float)scaled; } }
	public static float unscaledTime { get { return (float)unscaled; } }
	public static float realtimeSinceStartup { get { return (float)unscaled; } }

	internal static void Advance() {
		scaled += deltaTime;
		unscaled += 1.0 / 60;
	}

	internal static void Reset() {
		timeScale = 1f;
		fixedDeltaTime = 1f / 60f;
		scaled = unscaled = 0;
	}
}

public static class Screen {
	static int w = 1280, h = 720;

	public static int width { get { return w; } }
	public static int height { get { return h; } }

	public static void SetResolution(int width, int height, bool fullscreen) {
		w = width;
		h = height;
	}
}

}
