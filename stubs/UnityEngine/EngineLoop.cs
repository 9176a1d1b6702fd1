// Stand-in for the Unity engine: the frame loop (not a Unity API). Each frame: Start for new
// active behaviours, FixedUpdate and the physics step (unless time is stopped), the mouse messages,
// Update, OnGUI; then the input edges are cleared.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public static class EngineLoop {
	internal static List<GameObject> objects = new List<GameObject>();
	internal static List<Component> components = new List<Component>();
	static Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
	static GameObject hovered, pressed;

	public static void Frames(int n) {
		for (int i = 0; i < n; i++) Frame();
	}

	public static void Frame() {
		Time.Advance();
		// Components added during the frame wait for the next one.
		Component[] snap = components.ToArray();
		foreach (Component c in snap) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !b.started && Active(b)) {
				b.started = true;
				Send(b, "Start");
			}
		}
		if (Time.timeScale > 0f) {
			Pass(snap, "FixedUpdate");
			Physics.Step(snap, Time.deltaTime);
		}
		MouseMessages();
		Pass(snap, "Update");
		GUI.BeginFrame();
		foreach (Component c in snap) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.started && Active(b) && Find(b.GetType(), "OnGUI") != null) {
				GUI.BeginCall();
				Send(b, "OnGUI");
			}
		}
		GUI.EndFrame();
		Input.EndFrame();
		components.RemoveAll(c => c.destroyed);
		objects.RemoveAll(o => o.destroyed);
	}

	// A program restart for tests.
	public static void Reset() {
		foreach (GameObject o in objects.ToArray()) o.DestroyTree();
		objects.Clear();
		components.Clear();
		Camera.all.Clear();
		hovered = pressed = null;
		Time.Reset();
		Input.Reset();
		GUI.Reset();
		PlayerPrefs.Drop();
		Application.quitRequested = false;
	}

	static bool Active(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

	static void Pass(Component[] snap, string message) {
		foreach (Component c in snap) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.started && Active(b)) Send(b, message);
		}
	}

	// The most derived declaration wins, public or not; only methods without parameters.
	static MethodInfo Find(Type type, string message) {
		KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, message);
		MethodInfo m;
		if (methods.TryGetValue(key, out m)) return m;
		for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
			m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
		methods[key] = m;
		return m;
	}

	// An exception is printed and the loop goes on, as Unity logs it.
	static void Send(MonoBehaviour b, string message) {
		MethodInfo m = Find(b.GetType(), message);
		if (m == null) return;
		try {
			m.Invoke(b, null);
		} catch (TargetInvocationException e) {
			Console.Error.WriteLine("Exception in " + b.GetType().Name + "." + message + " on \"" + b.name + "\": " + e.InnerException);
		}
	}

	static void SendAll(GameObject o, string message) {
		foreach (Component c in o.components.ToArray()) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !b.destroyed && b.enabled) Send(b, message);
		}
	}

	// OnMouseDown/OnMouseUp/OnMouseExit through the main camera's ray to the nearest collider.
	static void MouseMessages() {
		GameObject over = null;
		Camera cam = Camera.main;
		if (cam != null) {
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			float best = float.MaxValue;
			RaycastHit hit;
			foreach (Component c in components.ToArray()) {
				Collider col = c as Collider;
				if (col != null && !col.destroyed && col.Raycast(ray, out hit, best) && hit.distance < best) {
					best = hit.distance;
					over = col.gameObject;
				}
			}
		}
		if (Input.GetMouseButtonDown(0) && over != null) {
			pressed = over;
			SendAll(over, "OnMouseDown");
		}
		if (Input.GetMouseButtonUp(0) && pressed != null) {
			GameObject p = pressed;
			pressed = null;
			SendAll(p, "OnMouseUp");
		}
		if (hovered != null && hovered != over) SendAll(hovered, "OnMouseExit");
		hovered = over;
	}
}

}
