// Stand-in for the Unity engine: Vector2, Vector3, Quaternion, Color, Rect, Mathf, Ray, RaycastHit.
using System;
using System.Globalization;

namespace UnityEngine {

public struct Vector2 {
	public float x, y;

	public Vector2(float x, float y) { this.x = x; this.y = y; }

	public static Vector2 zero { get { return new Vector2(0f, 0f); } }
	public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

	public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
	public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
	public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
	public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
	public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

	public override string ToString() { return "(" + Mathf.F(x) + ", " + Mathf.F(y) + ")"; }
}

public struct Vector3 {
	public float x, y, z;

	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

	public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
	/// <summary>
	/// Internal here, so code outside this assembly cannot reach it; Unity's Vector3.one is public.
	/// </summary>
	internal static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
	public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

	public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
	/// <summary>
	/// Internal here, unlike Unity's public Vector3.Scale.
	/// </summary>
	internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

	public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
	// Approximate, as in Unity.
	public static bool operator ==(Vector3 a, Vector3 b) { Vector3 d = a - b; return Dot(d, d) < 9.99999944E-11f; }
	public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

	public override string ToString() { return "(" + Mathf.F(x) + ", " + Mathf.F(y) + ", " + Mathf.F(z) + ")"; }
}

public struct Quaternion {
	public float x, y, z, w;

	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

	public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

	// Unity's order: z first, then x, then y (q = qy * qx * qz).
	public static Quaternion Euler(float x, float y, float z) {
		double hx = x * Math.PI / 360, hy = y * Math.PI / 360, hz = z * Math.PI / 360;
		double sx = Math.Sin(hx), cx = Math.Cos(hx), sy = Math.Sin(hy), cy = Math.Cos(hy), sz = Math.Sin(hz), cz = Math.Cos(hz);
		return new Quaternion((float)(cy * sx * cz + sy * cx * sz), (float)(sy * cx * cz - cy * sx * sz),
			(float)(cy * cx * sz - sy * sx * cz), (float)(cy * cx * cz + sy * sx * sz));
	}

	public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		float m = axis.magnitude;
		if (m == 0f) return identity;
		double h = angle * Math.PI / 360, s = Math.Sin(h) / m;
		return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(h));
	}

	public static Quaternion Inverse(Quaternion q) {
		float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
		return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
	}

	internal Quaternion Normalized() {
		double n = Math.Sqrt(x * x + y * y + z * z + w * w);
		return n == 0 ? identity : new Quaternion((float)(x / n), (float)(y / n), (float)(z / n), (float)(w / n));
	}

	// Degrees, each in 0..360, the inverse of Euler.
	public Vector3 eulerAngles {
		get {
			double n = Math.Sqrt(x * x + y * y + z * z + w * w);
			double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
			double sx = Math.Max(-1, Math.Min(1, -2 * (qy * qz - qw * qx)));
			double ex = Math.Asin(sx), ey, ez;
			if (Math.Abs(sx) < 0.99999) {
				ey = Math.Atan2(2 * (qx * qz + qw * qy), 1 - 2 * (qx * qx + qy * qy));
				ez = Math.Atan2(2 * (qx * qy + qw * qz), 1 - 2 * (qx * qx + qz * qz));
			} else {
				ey = Math.Atan2(-2 * (qx * qz - qw * qy), 1 - 2 * (qy * qy + qz * qz));
				ez = 0;
			}
			return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
		}
	}

	static float Wrap(double radians) {
		double d = radians * 180 / Math.PI % 360;
		float f = (float)(d < 0 ? d + 360 : d);
		return f >= 360f || f == 0f ? 0f : f;
	}

	public static Quaternion operator *(Quaternion a, Quaternion b) {
		return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	}

	public static Vector3 operator *(Quaternion q, Vector3 v) {
		// v + w t + u x t, with t = 2 u x v
		float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
		return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
	}
}

public struct Color {
	public float r, g, b, a;

	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public Color(float r, float g, float b) : this(r, g, b, 1f) {}

	public static Color green { get { return new Color(0f, 1f, 0f); } }
}

public struct Rect {
	public float x, y, width, height;

	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

	public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }

	public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }

	public override string ToString() { return "(x:" + Mathf.F(x) + ", y:" + Mathf.F(y) + ", width:" + Mathf.F(width) + ", height:" + Mathf.F(height) + ")"; }
}

public struct Ray {
	public Vector3 origin, direction;

	/// <summary>
	/// A zero direction gives NaN components here; Unity's normalization turns a near-zero vector
	/// into zero instead.
	/// </summary>
	public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction / direction.magnitude; }

	public Vector3 GetPoint(float distance) { return origin + direction * distance; }
}

public struct RaycastHit {
	public Vector3 point;
	public float distance;
	public Collider collider;
}

public static class Mathf {
	public const float PI = (float)Math.PI;
	public const float Deg2Rad = PI / 180f;
	public const float Rad2Deg = 180f / PI;

	public static float Abs(float f) { return Math.Abs(f); }
	public static float Min(float a, float b) { return a < b ? a : b; }
	public static int Min(int a, int b) { return a < b ? a : b; }
	public static float Max(float a, float b) { return a > b ? a : b; }
	public static int Max(int a, int b) { return a > b ? a : b; }
	public static float Sin(float f) { return (float)Math.Sin(f); }
	public static float Cos(float f) { return (float)Math.Cos(f); }
	public static float Tan(float f) { return (float)Math.Tan(f); }
	public static float Asin(float f) { return (float)Math.Asin(f); }
	public static float Acos(float f) { return (float)Math.Acos(f); }
	public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
	public static float Exp(float f) { return (float)Math.Exp(f); }
	public static float Round(float f) { return (float)Math.Round(f); }
	public static int FloorToInt(float f) { return (int)Math.Floor(f); }

	internal static string F(float f) { return f.ToString("0.00", CultureInfo.InvariantCulture); }
}

}
