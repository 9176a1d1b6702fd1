// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, Debug, Random.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public class Object {
	[NonSerialized] internal bool destroyed;
	internal string objName = string.Empty;

	public string name {
		get { return NameHolder().objName; }
		set { NameHolder().objName = value; }
	}

	internal virtual Object NameHolder() { return this; }

	public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

	// As in Unity: a destroyed object equals null.
	public static bool operator ==(Object a, Object b) {
		if ((object)a == null) return (object)b == null || b.destroyed;
		if ((object)b == null) return a.destroyed;
		return (object)a == (object)b;
	}

	public static bool operator !=(Object a, Object b) { return !(a == b); }

	/// <summary>
	/// Takes effect at once here; Unity delays the destruction until after the current frame's
	/// update loop, so the object still works until then.
	/// </summary>
	public static void Destroy(Object obj) {
		if (obj is GameObject) ((GameObject)obj).DestroyTree();
		else if (obj is Component && !(obj is Transform)) ((Component)obj).Detach();
		else if ((object)obj != null && !(obj is Transform)) obj.destroyed = true;
	}

	// The clone has no parent and keeps the original's world pose.
	public static T Instantiate<T>(T original) where T : Object {
		Object clone = Clone(original);
		Transform from = TransformOf(original), to = TransformOf(clone);
		if (to != null) {
			to.position = from.position;
			to.rotation = from.rotation;
			to.localScale = from.lossyScale;
		}
		return (T)clone;
	}

	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
		Object clone = Clone(original);
		Transform to = TransformOf(clone);
		if (to != null) {
			to.position = position;
			to.rotation = rotation;
		}
		return clone;
	}

	static Transform TransformOf(Object o) {
		if (o is GameObject) return ((GameObject)o).transform;
		if (o is Component) return ((Component)o).transform;
		return null;
	}

	static Object Clone(Object original) {
		GameObject root = original is Component ? ((Component)original).gameObject : original as GameObject;
		if ((object)root == null) return (Object)original.MemberwiseClone();
		Dictionary<Object, Object> map = new Dictionary<Object, Object>();
		List<Component> pairs = new List<Component>();
		CloneTree(root, null, map, pairs).objName = root.objName + "(Clone)";
		for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], map);
		return map[original];
	}

	static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> pairs) {
		GameObject go = new GameObject(src.name);
		go.tag = src.tag;
		go.layer = src.layer;
		go.SetActive(src.activeSelf);
		Transform t = go.transform, s = src.transform;
		t.localPosition = s.localPosition;
		t.localRotation = s.localRotation;
		t.localScale = s.localScale;
		if (parent != null) t.SetParentRaw(parent);
		map[src] = go;
		map[s] = t;
		foreach (Component c in src.components.ToArray()) {
			if (c is Transform || c.destroyed) continue;
			Component n = (Component)Activator.CreateInstance(c.GetType(), true);
			go.Attach(n);
			map[c] = n;
			pairs.Add(c);
			pairs.Add(n);
		}
		foreach (Transform child in s.children.ToArray()) CloneTree(child.gameObject, t, map, pairs);
		return go;
	}

	// Copies what Unity would serialize: the engine's own fields and the scripts' public fields.
	static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
		Assembly engine = typeof(Object).Assembly;
		for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				// Private script fields marked with SerializeField are not copied here, though
				// Unity copies them.
				if (!f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || t.Assembly == engine))
					f.SetValue(to, Remap(f.GetValue(from), map));
			}
		}
		Renderer r = to as Renderer;
		if (r != null && r.mat != null) r.mat = new Material(r.mat);
	}

	static object Remap(object v, Dictionary<Object, Object> map) {
		Object o = v as Object, r;
		if ((object)o != null) return map.TryGetValue(o, out r) ? r : o;
		Array a = v as Array;
		if (a != null) {
			a = (Array)a.Clone();
			for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
			return a;
		}
		IList l = v as IList;
		if (l != null && v.GetType().IsGenericType) {
			IList n = (IList)Activator.CreateInstance(v.GetType());
			foreach (object e in l) n.Add(Remap(e, map));
			return n;
		}
		// Other references, such as objects of plain serializable classes, stay shared with the
		// original here; Unity gives the clone its own copy.
		return v;
	}
}

public sealed class GameObject : Object {
	internal List<Component> components = new List<Component>();
	bool active = true;
	Transform t;
	public int layer;
	public string tag = "Untagged";

	public GameObject(string name) {
		objName = name;
		t = new Transform();
		Attach(t);
		EngineLoop.objects.Add(this);
	}

	public Transform transform { get { return t; } }
	public bool activeSelf { get { return active; } }
	public bool activeInHierarchy { get { return active && (t.parentT == null || t.parentT.gameObject.activeInHierarchy); } }

	public void SetActive(bool value) { active = value; }

	internal void Attach(Component c) {
		c.go = this;
		components.Add(c);
		if (!(c is Transform)) EngineLoop.components.Add(c);
	}

	public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

	public Component AddComponent(Type type) {
		if (type == typeof(Transform)) return t;
		Component c = (Component)Activator.CreateInstance(type, true);
		Attach(c);
		return c;
	}

	public T GetComponent<T>() {
		foreach (Component c in components)
			if (c is T && !c.destroyed) return (T)(object)c;
		return default(T);
	}

	public Component GetComponent(Type type) {
		foreach (Component c in components)
			if (type.IsInstanceOfType(c) && !c.destroyed) return c;
		return null;
	}

	internal void DestroyTree() {
		if (destroyed) return;
		foreach (Transform child in t.children.ToArray()) child.gameObject.DestroyTree();
		t.SetParentRaw(null);
		foreach (Component c in components) c.destroyed = true;
		destroyed = true;
	}
}

public class Component : Object {
	[NonSerialized] internal GameObject go;

	public GameObject gameObject { get { return go; } }
	public Transform transform { get { return go.transform; } }

	internal override Object NameHolder() { return go; }

	// As in Unity, a destroyed component throws when asked for its object's components.
	public T GetComponent<T>() { Alive(); return go.GetComponent<T>(); }

	public Component GetComponent(Type type) { Alive(); return go.GetComponent(type); }

	void Alive() {
		if (destroyed) throw new InvalidOperationException(GetType().Name + " \"" + name + "\" is destroyed");
	}

	/// <summary>
	/// Searches inactive objects too; Unity's GetComponentInParent() skips components on inactive
	/// objects by default.
	/// </summary>
	public T GetComponentInParent<T>() {
		for (Transform p = transform; p != null; p = p.parentT) {
			T c = p.gameObject.GetComponent<T>();
			if (c != null) return c;
		}
		return default(T);
	}

	internal void Detach() {
		destroyed = true;
		go.components.Remove(this);
	}
}

public class Behaviour : Component {
	public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
	[NonSerialized] internal bool started;
}

public static class Debug {
	public static void Log(object message) { Console.WriteLine(message); }

	/// <summary>
	/// Draws nothing here; Unity shows the line in the Scene view.
	/// </summary>
	public static void DrawLine(Vector3 start, Vector3 end, Color color) {}
}

public static class Random {
	/// <summary>
	/// A fixed seed gives the same sequence on every run; Unity seeds its generator differently at
	/// each start.
	/// </summary>
	internal static System.Random rng = new System.Random(1);

	public static float value { get { return (float)rng.NextDouble(); } }
}

}
