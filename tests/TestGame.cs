using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game afresh for a test, as a program restart would: the stand-in's state, the
/// game's statics, and data folders of the test's own (a copy of Levels/ and an empty src/ for
/// Publish, and an empty folder for PlayerPrefs). The scene is the example's.
/// </summary>
public static class TestGame {
	static string checkout;
	public static string folder;

	public static string LevelsPath {
		get { return Path.Combine(folder, "Levels"); }
	}

	/// <summary>
	/// A restart with fresh folders; the scene is built only when scene is true.
	/// </summary>
	public static void Restart(bool scene = false, bool editMode = false) {
		if (checkout == null)
			checkout = Path.GetDirectoryName(Application.dataPath);
		if (folder != null && Directory.Exists(folder))
			Directory.Delete(folder, true);
		folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "src"));
		Directory.CreateDirectory(LevelsPath);
		foreach (string file in Directory.GetFiles(Path.Combine(checkout, "Levels")))
			File.Copy(file, Path.Combine(LevelsPath, Path.GetFileName(file)));
		Application.dataPath = Path.Combine(folder, "src");
		Application.persistentDataPath = Path.Combine(folder, "data");
		Application.platform = RuntimePlatform.LinuxPlayer;
		Reload(scene, editMode);
	}

	/// <summary>
	/// A restart that keeps the folders, so PlayerPrefs are read again from their file.
	/// </summary>
	public static void Reload(bool scene = false, bool editMode = false) {
		EngineLoop.Reset();
		MyInput.touches.Clear();
		LevelManager.loadedLevelResourceNo = 0;
		MenuLevelSelect.episodeNo = 1;
		MenuLevelSelect.episodeLevelNo = 1;
		MenuPageSelect.volumeMusic = 1f;
		MenuPageSelect.volumeFx = 1f;
		MenuPageSelect.playTime = 0f;
		MenuPageSelect.playMovesCount = 0;
		GameManager.testMode = false;
		GameManager.newlyCompleted = false;
		Time.timeScale = 1f;
		new GameManager();
		if (scene) {
			Scene.Build(editMode);
			EngineLoop.Frames(3);
		}
	}

	/// <summary>
	/// Runs example commands, one a line, as typed on its standard input.
	/// </summary>
	public static void Run(params string[] lines) {
		foreach (string line in lines)
			Program.Run(line);
	}

	/// <summary>
	/// From the main menu to playing the selected level, through the menus' buttons.
	/// </summary>
	public static void PlaySelected() {
		Run("button Play", "button Select Level", "button Play");
	}

	public static GUI.Control Control(string text) {
		foreach (GUI.Control control in GUI.LastFrame)
			if (control.text == text)
				return control;
		return null;
	}
}
