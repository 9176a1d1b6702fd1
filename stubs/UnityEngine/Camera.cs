// Stand-in for the Unity engine: Camera (perspective rays and screen points), Renderer, Material, Light.
// Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Camera : Behaviour {
	internal static List<Camera> all = new List<Camera>();
	public float fieldOfView = 60f;
	public float nearClipPlane = .3f;

	public Camera() { all.Add(this); }

	// The first active camera tagged "MainCamera", else the first active camera.
	public static Camera main {
		get {
			all.RemoveAll(c => c.destroyed);
			Camera first = null;
			foreach (Camera c in all) {
				if (!c.enabled || c.go == null || !c.go.activeInHierarchy) continue;
				if (c.go.tag == "MainCamera") return c;
				if (first == null) first = c;
			}
			return first;
		}
	}

	public float aspect { get { return (float)Screen.width / Screen.height; } }

	float TanHalf { get { return (float)Math.Tan(fieldOfView * Math.PI / 360); } }

	// The camera looks along its +z; the ray starts on the near plane.
	public Ray ScreenPointToRay(Vector3 position) {
		float t = TanHalf;
		Vector3 d = transform.rotation * new Vector3((position.x / Screen.width * 2f - 1f) * t * aspect, (position.y / Screen.height * 2f - 1f) * t, 1f);
		return new Ray(transform.position + d * nearClipPlane, d);
	}

	public Vector3 WorldToScreenPoint(Vector3 position) {
		Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
		float t = TanHalf;
		return new Vector3((p.x / (p.z * t * aspect) + 1f) / 2f * Screen.width, (p.y / (p.z * t) + 1f) / 2f * Screen.height, p.z);
	}
}

public class Renderer : Component {
	internal Material mat;

	// Each renderer has its own material.
	public Material material {
		get { if (mat == null) mat = new Material(); return mat; }
		set { mat = value; }
	}
}

public class MeshRenderer : Renderer {
}

public class Material : Object {
	public Color color = new Color(1f, 1f, 1f);
	Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();

	internal Material() {}

	public Material(Material source) {
		objName = source.objName;
		color = source.color;
		offsets = new Dictionary<string, Vector2>(source.offsets);
		scales = new Dictionary<string, Vector2>(source.scales);
	}

	public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }

	public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
}

public class Light : Behaviour {
}

}
