using System;
using System.Collections.Generic;

/// <summary>
/// A list of strings that is read from and written to one text, its items joined by a delimiter.
/// </summary>
public class StringList : List<string> {
	public StringList() {
	}

	/// <summary>
	/// An empty text gives no items; otherwise every piece between delimiters is an item, empty
	/// pieces included, so Serialize gives the text back.
	/// </summary>
	public StringList(string text, string delimiter) {
		if (!string.IsNullOrEmpty(text)) {
			AddRange(text.Split(new string[] {delimiter}, StringSplitOptions.None));
		}
	}

	public string Serialize(string delimiter) {
		return string.Join(delimiter, this);
	}
}
