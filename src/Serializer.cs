using System.Globalization;
using UnityEngine;

/// <summary>
/// Culture-invariant text for the saved values. The texts hold only digits, letters, '.', '-',
/// '+' and the vector component delimiter ':', so the delimiters of GameManager (',' and ';') and
/// of Level ('|' and the line break) never occur in them.
/// </summary>
public class Serializer {
	private const char componentDelimiter = ':';

	public static string SerializeInt(int value) {
		return value.ToString(CultureInfo.InvariantCulture);
	}

	public static int UnserializeInt(string text) {
		return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The shortest text that reads back as the same float, e.g. 0.1 gives "0.1".
	/// </summary>
	public static string SerializeFloat(float value) {
		return value.ToString("R", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Throws on text that is not a number, such as "", "-" or "1,5".
	/// </summary>
	public static float UnserializeFloat(string text) {
		return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The value of a field being typed: value itself while the text is not a number yet, such
	/// as "" or "-".
	/// </summary>
	public static float UnserializeFloat(string text, float value) {
		float result;
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : value;
	}

	public static string SerializeBool(bool value) {
		return value ? "true" : "false";
	}

	public static bool UnserializeBool(string text) {
		return bool.Parse(text);
	}

	/// <summary>
	/// Components in order, e.g. "1:2.5:0".
	/// </summary>
	public static string SerializeVector3(Vector3 value) {
		return SerializeFloat(value.x) + componentDelimiter + SerializeFloat(value.y) + componentDelimiter + SerializeFloat(value.z);
	}

	public static Vector3 UnserializeVector3(string text) {
		string[] c = text.Split(componentDelimiter);
		return new Vector3(UnserializeFloat(c[0]), UnserializeFloat(c[1]), UnserializeFloat(c[2]));
	}

	/// <summary>
	/// Components x, y, z, w, e.g. "0:0:0:1" for the identity.
	/// </summary>
	public static string SerializeQuaternion(Quaternion value) {
		return SerializeFloat(value.x) + componentDelimiter + SerializeFloat(value.y) + componentDelimiter + SerializeFloat(value.z) + componentDelimiter + SerializeFloat(value.w);
	}

	public static Quaternion UnserializeQuaternion(string text) {
		string[] c = text.Split(componentDelimiter);
		return new Quaternion(UnserializeFloat(c[0]), UnserializeFloat(c[1]), UnserializeFloat(c[2]), UnserializeFloat(c[3]));
	}
}
