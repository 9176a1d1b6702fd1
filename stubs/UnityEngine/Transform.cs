// Stand-in for the Unity engine: Transform, with the hierarchy and the composed world pose.
using System.Collections.Generic;

namespace UnityEngine {

public class Transform : Component {
	internal Transform parentT;
	internal List<Transform> children = new List<Transform>();
	Quaternion rot = Quaternion.identity;
	public Vector3 localPosition;
	public Vector3 localScale = Vector3.one;

	public Quaternion localRotation {
		get { return rot; }
		set { rot = value.Normalized(); }
	}

	// Keeps the world pose, as Unity does.
	public Transform parent {
		get { return parentT; }
		set {
			if (value == parentT) return;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			SetParentRaw(value);
			position = p;
			rotation = r;
			Vector3 ps = value == null ? Vector3.one : value.lossyScale;
			localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
		}
	}

	internal void SetParentRaw(Transform p) {
		if (parentT != null) parentT.children.Remove(this);
		parentT = p;
		if (p != null) p.children.Add(this);
	}

	public Vector3 position {
		get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
		set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
	}

	public Quaternion rotation {
		get { return parentT == null ? rot : parentT.rotation * rot; }
		set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
	}

	/// <summary>
	/// Internal in this stub, while Unity makes lossyScale public.
	/// </summary>
	internal Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }

	public Vector3 eulerAngles {
		get { return rotation.eulerAngles; }
		set { rotation = Quaternion.Euler(value); }
	}

	public Vector3 localEulerAngles {
		get { return rot.eulerAngles; }
		set { localRotation = Quaternion.Euler(value); }
	}

	public int childCount { get { return children.Count; } }

	public Transform GetChild(int index) { return children[index]; }

	// A direct child by name, or a path "a/b"; inactive children count.
	public Transform Find(string n) {
		Transform t = this;
		foreach (string part in n.Split('/')) {
			Transform next = null;
			foreach (Transform c in t.children)
				if (c.name == part) { next = c; break; }
			if (next == null) return null;
			t = next;
		}
		return t;
	}

	public void Rotate(Vector3 eulers) { localRotation = rot * Quaternion.Euler(eulers); }

	public void Translate(Vector3 translation) { position = position + rotation * translation; }

	internal Vector3 TransformPoint(Vector3 p) {
		Vector3 q = localPosition + rot * Vector3.Scale(localScale, p);
		return parentT == null ? q : parentT.TransformPoint(q);
	}

	public Vector3 InverseTransformPoint(Vector3 p) {
		if (parentT != null) p = parentT.InverseTransformPoint(p);
		Vector3 q = Quaternion.Inverse(rot) * (p - localPosition);
		return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
	}
}

}
