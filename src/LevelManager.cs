using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// The editor's levels: the files of one folder, in the order of its index file (index.txt, one
/// file name a line), each holding one Level.Serialize() text. Publish writes them, in that
/// order, as the published levels of LevelResource, which LoadResourceLevel reads for the menus.
/// </summary>
public class LevelManager {
	public static int loadedLevelResourceNo = 0;

	private const string indexFileName = "index.txt";
	private const string levelFileExtension = ".txt";

	private string path;
	private StringList fileNames;
	private int currentLevel = -1;

	/// <summary>
	/// A missing folder or index gives an empty list. No level is selected.
	/// </summary>
	public LevelManager(string path) {
		this.path = path;
		string indexPath = path + "/" + indexFileName;
		fileNames = new StringList(File.Exists(indexPath) ? File.ReadAllText(indexPath).Replace("\r", string.Empty).TrimEnd('\n') : string.Empty, "\n");
	}

	public int Count {
		get {
			return fileNames.Count;
		}
	}

	/// <summary>
	/// Index of the selected level, -1 for none. Selecting another level loads it into the scene.
	/// </summary>
	public int CurrentLevel {
		get {
			return currentLevel;
		}
		set {
			if (value != currentLevel && value >= 0 && value < fileNames.Count) {
				currentLevel = value;
				LoadLevel();
			}
		}
	}

	public string CurrentFileName {
		get {
			return currentLevel >= 0 ? fileNames[currentLevel] : string.Empty;
		}
	}

	public FileInfo GetCurrentLevelInfo() {
		return currentLevel >= 0 ? new FileInfo(LevelPath(currentLevel)) : null;
	}

	public string[] GetGuiStrings() {
		string[] names = new string[fileNames.Count];
		for (int i = 0; i < names.Length; i++) {
			names[i] = Path.GetFileNameWithoutExtension(fileNames[i]);
		}
		return names;
	}

	string LevelPath(int index) {
		return path + "/" + fileNames[index];
	}

	string ReadLevel(int index) {
		return File.ReadAllText(LevelPath(index)).Replace("\r", string.Empty);
	}

	void SaveIndex() {
		File.WriteAllText(path + "/" + indexFileName, fileNames.Count > 0 ? fileNames.Serialize("\n") + "\n" : string.Empty);
	}

	/// <summary>
	/// Adds the scene's level as a new file right after the selected one (at the end when none is
	/// selected) and selects it. A name already in the list is left alone.
	/// </summary>
	public void AddFileName(string name) {
		string fileName = name + levelFileExtension;
		if (fileNames.Contains(fileName)) {
			return;
		}
		currentLevel = currentLevel >= 0 ? currentLevel + 1 : fileNames.Count;
		fileNames.Insert(currentLevel, fileName);
		Directory.CreateDirectory(path);
		SaveLevel();
		SaveIndex();
	}

	public void RenameLevel(string name) {
		string fileName = name + levelFileExtension;
		if (currentLevel < 0 || fileNames.Contains(fileName)) {
			return;
		}
		File.Move(LevelPath(currentLevel), path + "/" + fileName);
		fileNames[currentLevel] = fileName;
		SaveIndex();
	}

	public void RemoveLevel() {
		if (currentLevel < 0) {
			return;
		}
		File.Delete(LevelPath(currentLevel));
		fileNames.RemoveAt(currentLevel);
		currentLevel = -1;
		SaveIndex();
	}

	public bool CanMoveToPrev() {
		return currentLevel > 0;
	}

	public void MoveToPrev() {
		if (CanMoveToPrev()) {
			SwapWith(currentLevel - 1);
		}
	}

	public bool CanMoveToNext() {
		return currentLevel >= 0 && currentLevel < fileNames.Count - 1;
	}

	public void MoveToNext() {
		if (CanMoveToNext()) {
			SwapWith(currentLevel + 1);
		}
	}

	void SwapWith(int index) {
		string fileName = fileNames[index];
		fileNames[index] = fileNames[currentLevel];
		fileNames[currentLevel] = fileName;
		currentLevel = index;
		SaveIndex();
	}

	public void SaveLevel() {
		if (currentLevel >= 0) {
			File.WriteAllText(LevelPath(currentLevel), Level.level.Serialize());
		}
	}

	public void LoadLevel() {
		if (currentLevel >= 0) {
			Level.level.Unserialize(ReadLevel(currentLevel));
		}
	}

	/// <summary>
	/// Prints each level's number, name and item count, then how many items of each type all
	/// levels hold together.
	/// </summary>
	public void Stats() {
		SortedDictionary<string, int> typeCounts = new SortedDictionary<string, int>(StringComparer.Ordinal);
		for (int i = 0; i < fileNames.Count; i++) {
			List<string> itemTypes = Level.level.ItemTypesIn(ReadLevel(i));
			Debug.Log((i + 1) + " " + Path.GetFileNameWithoutExtension(fileNames[i]) + ": " + itemTypes.Count + " items");
			foreach (string itemType in itemTypes) {
				int count;
				typeCounts.TryGetValue(itemType, out count);
				typeCounts[itemType] = count + 1;
			}
		}
		foreach (KeyValuePair<string, int> typeCount in typeCounts) {
			Debug.Log(typeCount.Key + ": " + typeCount.Value);
		}
	}

	/// <summary>
	/// Writes Application.dataPath/LevelResourceLevels.cs, where entry N of the list is resource
	/// level N. Full publishes every level; Demo and Preview only those their menu slots reach
	/// through MenuLevelSelect.MapLevel, and the decoration level, leaving the others null.
	/// </summary>
	public void Publish(GameManager.BuildType buildType) {
		GameManager.BuildType oldBuildType = LevelResource.buildType;
		LevelResource.buildType = buildType;
		int slotCount = GameManager.MaxLevelNo();
		LevelResource.buildType = oldBuildType;

		List<int> published = new List<int>();
		for (int slot = 1; slot <= slotCount; slot++) {
			published.Add(MenuLevelSelect.MapLevel(slot));
		}
		published.Add(MenuEpisodeSelect.decorationLevelNo);

		StringBuilder code = new StringBuilder();
		code.Append("// Written by LevelManager.Publish(" + buildType + "), do not edit: the published levels, entry N is\n");
		code.Append("// resource level N; null where the build holds no level.\n");
		code.Append("public partial class LevelResource\n{\n\tpublic static string[] levels = {\n");
		for (int i = 0; i < fileNames.Count; i++) {
			code.Append("\t\t// " + (i + 1) + ": " + fileNames[i] + "\n");
			if (buildType == GameManager.BuildType.Full || published.Contains(i + 1)) {
				code.Append("\t\t" + Literal(ReadLevel(i)) + ",\n");
			} else {
				code.Append("\t\tnull,\n");
			}
		}
		code.Append("\t};\n}\n");
		File.WriteAllText(Application.dataPath + "/LevelResourceLevels.cs", code.ToString());
		Debug.Log("Published " + buildType + ": " + fileNames.Count + " levels");
	}

	/// <summary>
	/// A C# string literal of the text, one source line for each line of the text.
	/// </summary>
	static string Literal(string text) {
		StringBuilder literal = new StringBuilder("\"");
		foreach (char c in text) {
			if (c == '\\' || c == '"') {
				literal.Append('\\').Append(c);
			} else if (c == '\n') {
				literal.Append("\\n\" +\n\t\t\"");
			} else if (c < ' ' || c == '\u0085' || c == '\u2028' || c == '\u2029') {
				literal.Append("\\u").Append(((int)c).ToString("x4"));
			} else {
				literal.Append(c);
			}
		}
		return literal.Append('"').ToString();
	}

	/// <summary>
	/// Loads published level no into the scene (an empty level where none is published) and
	/// records its number.
	/// </summary>
	public static void LoadResourceLevel(int no) {
		string serialized = null;
		if (no >= 1 && no <= LevelResource.levels.Length) {
			serialized = LevelResource.levels[no - 1];
		}
		Level.level.Unserialize(serialized ?? string.Empty);
		loadedLevelResourceNo = no;
	}
}
