using System.Text;

public class RemHash {
	/// <summary>
	/// 32-bit FNV-1a over the text's UTF-8 bytes, as eight lowercase hex digits; the same text
	/// gives the same hash on every run and platform.
	/// </summary>
	public static string GetHash(string text) {
		uint hash = 2166136261;
		foreach (byte b in Encoding.UTF8.GetBytes(text)) {
			hash = unchecked((hash ^ b) * 16777619);
		}
		return hash.ToString("x8");
	}
}
