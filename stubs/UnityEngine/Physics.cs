// Stand-in for the Unity engine: plain bodies, forces, joint motors and ray tests against colliders.
// No gravity and no collisions.
using System;

namespace UnityEngine {

[Flags]
public enum RigidbodyConstraints {
	None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationZ = 64, FreezeRotation = 112
}

public class Rigidbody2D : Component {
	public Vector2 velocity;
	public float angularVelocity; // degrees per second
	public float mass = 1f;
	public bool isKinematic;
	public bool fixedAngle;

	public void AddForce(Vector2 force) {
		// Velocity changes at once here, scaled by Time.deltaTime; Unity's default force mode
		// accumulates the force and applies it during the next physics step over the fixed time
		// step.
		if (!isKinematic) velocity += force / mass * Time.deltaTime;
	}

	internal void Step(float dt) {
		if (fixedAngle) angularVelocity = 0f;
		transform.position += (Vector3)(velocity * dt);
		Physics.Turn(transform, angularVelocity * dt);
	}
}

public class Rigidbody : Component {
	public Vector3 velocity;
	public Vector3 angularVelocity; // radians per second
	public float mass = 1f;
	public RigidbodyConstraints constraints;
	public bool isKinematic;
	public bool detectCollisions = true;

	public void AddForce(Vector3 force) {
		if (!isKinematic) velocity += force / mass * Time.deltaTime;
	}

	internal void Step(float dt) {
		if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0f;
		if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0f;
		if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0f;
		if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0f;
		transform.position += velocity * dt;
		// Only the z part of angularVelocity turns the body here; Unity rotates it about all three
		// axes.
		Physics.Turn(transform, angularVelocity.z * Mathf.Rad2Deg * dt);
	}
}

public class ConstantForce : Behaviour {
	public Vector3 force;
}

public struct JointMotor2D {
	public float motorSpeed;
	public float maxMotorTorque;
}

public struct JointMotor {
	public float targetVelocity;
	public float force;
	public bool freeSpin;
}

public class HingeJoint2D : Behaviour {
	public JointMotor2D motor;
	public bool useMotor;
}

public class SliderJoint2D : Behaviour {
}

public class HingeJoint : Component {
	public JointMotor motor;
}

public static class Physics2D {
	public static float baumgarteScale = .2f;
	public static float baumgarteTOIScale = .75f;
	public static int positionIterations = 3;
	public static int velocityIterations = 8;
}

static class Physics {
	internal static void Turn(Transform t, float degrees) {
		if (degrees != 0f) t.rotation = Quaternion.AngleAxis(degrees, new Vector3(0f, 0f, 1f)) * t.rotation;
	}

	static bool Live(Component c) { return !c.destroyed && c.gameObject.activeInHierarchy; }

	// One fixed step: constant forces, hinge motors, then the bodies move.
	internal static void Step(Component[] all, float dt) {
		foreach (Component c in all) {
			if (!Live(c)) continue;
			ConstantForce cf = c as ConstantForce;
			HingeJoint2D h2 = c as HingeJoint2D;
			HingeJoint h = c as HingeJoint;
			if (cf != null && cf.enabled) {
				Rigidbody rb = c.GetComponent<Rigidbody>();
				if (rb != null && !rb.isKinematic) rb.velocity += cf.force / rb.mass * dt;
			} else if (h2 != null && h2.enabled && h2.motor.maxMotorTorque > 0f) {
				Rigidbody2D rb2 = c.GetComponent<Rigidbody2D>();
				// The body takes the motor speed outright here; Unity drives it toward that speed
				// with torque capped by maxMotorTorque.
				if (rb2 != null) rb2.angularVelocity = h2.motor.motorSpeed;
			} else if (h != null && h.motor.force > 0f) {
				Rigidbody rb = c.GetComponent<Rigidbody>();
				if (rb != null) rb.angularVelocity = new Vector3(rb.angularVelocity.x, rb.angularVelocity.y, h.motor.targetVelocity * Mathf.Deg2Rad);
			}
		}
		foreach (Component c in all) {
			if (!Live(c)) continue;
			Rigidbody2D rb2 = c as Rigidbody2D;
			if (rb2 != null && !rb2.isKinematic) rb2.Step(dt);
			Rigidbody rb = c as Rigidbody;
			if (rb != null && !rb.isKinematic) rb.Step(dt);
		}
	}
}

public class Collider : Component {
	public bool enabled = true;

	public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
		hitInfo = new RaycastHit();
		float d;
		if (!enabled || !gameObject.activeInHierarchy || !Hit(ray, out d) || d > maxDistance) return false;
		hitInfo.point = ray.GetPoint(d);
		hitInfo.distance = d;
		hitInfo.collider = this;
		return true;
	}

	// Distance along the ray to the first surface; a ray starting inside misses, as in Unity.
	internal virtual bool Hit(Ray ray, out float distance) { distance = 0f; return false; }
}

public class BoxCollider : Collider {
	public Vector3 center;
	public Vector3 size = Vector3.one;

	internal override bool Hit(Ray ray, out float distance) {
		Vector3 o = transform.InverseTransformPoint(ray.origin);
		Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
		o = o - center;
		float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { Math.Abs(size.x / 2), Math.Abs(size.y / 2), Math.Abs(size.z / 2) };
		double near = double.NegativeInfinity, far = double.PositiveInfinity;
		distance = 0f;
		for (int i = 0; i < 3; i++) {
			if (Math.Abs(ds[i]) < 1e-12) {
				if (Math.Abs(os[i]) > hs[i]) return false;
				continue;
			}
			double t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
		}
		if (near > far || near < 0) return false;
		distance = (float)near;
		return true;
	}
}

public class SphereCollider : Collider {
	public Vector3 center;
	public float radius = .5f;

	internal override bool Hit(Ray ray, out float distance) {
		Vector3 s = transform.lossyScale;
		float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		Vector3 oc = ray.origin - transform.TransformPoint(center);
		float b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - r * r, disc = b * b - c;
		distance = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
		return disc >= 0f && distance >= 0f;
	}
}

}
