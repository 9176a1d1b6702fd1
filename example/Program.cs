/*
 * Turns commands read from standard input, one a line, into simulated mouse, key and GUI input,
 * and runs a few engine frames after each so its effect lands. Main sets the platform from the
 * arguments, builds the scene and then loops until a quit is requested or input ends. The static
 * mouse field keeps the last pointer position, so "down", "drag" and "up" carry on from where the
 * previous command left the pointer. "show" prints menu, level, sound and GUI state, listing the
 * same page buttons that "button" searches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays the engine's part: builds the scene, runs frames and turns the commands read from
/// standard input, one a line, into mouse, key and GUI input. Arguments: "edit" turns the editor
/// on, "android" runs as on Android. Screen points are pixels with the origin bottom left.
/// </summary>
public static class Program {
	// Frames each command runs after its input, so that its effect lands.
	const int settleFrames = 3;

	/// <summary>
	/// Last position given to Input.SetMouse; it starts at the zero vector and is reused by "click"
	/// and "up".
	/// </summary>
	static Vector3 mouse;

	public static void Main(string[] args) {
		bool edit = Array.IndexOf(args, "edit") >= 0;
		if (Array.IndexOf(args, "android") >= 0)
			Application.platform = RuntimePlatform.Android;
		Application.bundleIdentifier = "org.example.game";
		Scene.Build(edit);
		// Settles the freshly built scene before the first page is reported.
		EngineLoop.Frames(settleFrames);
		Console.WriteLine("Ready: page " + MenuPageSelect.CurrentPage + (edit ? ", editor on" : string.Empty));
		string line;
		// ReadLine returns null at the end of input, which ends the loop just as a quit request
		// does.
		while (!Application.quitRequested && (line = Console.ReadLine()) != null) {
			try {
				Run(line);
			} catch (Exception e) {
				// Parse failures, missing coordinates and unknown keys surface here, so one bad
				// line is reported and the next is still read.
				Console.WriteLine("Error: " + e.Message);
			}
		}
	}

	/// <summary>
	/// Runs one command; returns false when it is not known.
	/// </summary>
	public static bool Run(string line) {
		line = line.Trim();
		// Blank lines and lines starting with "#" count as known commands and run nothing.
		if (line == string.Empty || line.StartsWith("#"))
			return true;
		int space = line.IndexOf(' ');
		string name = space < 0 ? line : line.Substring(0, space);
		// rest keeps inner spaces so captions such as "Select Level" match whole; for example
		// "click  120 40" gives name "click", rest "120 40" and words ["120", "40"].
		string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
		string[] words = rest.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (name) {
		case "click":
			// Moves there unpressed for a frame, presses for a frame, then releases; Point's
			// result is stored in mouse, so the next two calls reuse it.
			Mouse(Point(words), false, 1);
			Mouse(mouse, true, 1);
			Mouse(mouse, false, settleFrames);
			return true;
		case "down":
			Mouse(Point(words), false, 1);
			Mouse(mouse, true, settleFrames);
			return true;
		case "drag":
			Mouse(Point(words), true, settleFrames);
			return true;
		case "up":
			Mouse(mouse, false, settleFrames);
			return true;
		case "button":
			MenuButton button = FindButton(rest);
			if (button == null) {
				Console.WriteLine("No button \"" + rest + "\" on this page");
				return true;
			}
			// The button's world position becomes a pixel point with the origin bottom left, the
			// same space as the click coordinates.
			Vector3 point = Camera.main.WorldToScreenPoint(button.transform.position);
			Mouse(point, false, 1);
			Mouse(point, true, 1);
			Mouse(point, false, settleFrames);
			return true;
		case "gui":
			GUI.Control control = FindControl(rest);
			if (control == null) {
				Console.WriteLine("No GUI control \"" + rest + "\"");
				return true;
			}
			// GUI rects measure y from the top, so it is flipped: with a screen 480 high, a centre
			// y of 100 becomes 380.
			Vector3 center = new Vector3(control.rect.center.x, Screen.height - control.rect.center.y, 0f);
			Mouse(center, false, 1);
			Mouse(center, true, 1);
			Mouse(center, false, settleFrames);
			return true;
		case "type":
			GUI.Type(rest);
			EngineLoop.Frames(settleFrames);
			return true;
		case "key":
			Input.PressKey(Key(rest));
			EngineLoop.Frames(settleFrames);
			return true;
		case "wait":
			// The frame count must be a plain integer; anything else throws and Main reports it.
			EngineLoop.Frames(int.Parse(rest, CultureInfo.InvariantCulture));
			return true;
		case "show":
			Show();
			return true;
		}
		Console.WriteLine("Unknown command: " + line);
		return false;
	}

	/// <summary>
	/// Needs at least two words; extra words are ignored and z is always 0.
	/// </summary>
	static Vector3 Point(string[] words) {
		return new Vector3(float.Parse(words[0], CultureInfo.InvariantCulture), float.Parse(words[1], CultureInfo.InvariantCulture), 0f);
	}

	static void Mouse(Vector3 position, bool held, int frames) {
		// Stored before the input is set, so following commands start from this point.
		mouse = position;
		Input.SetMouse(position, held);
		EngineLoop.Frames(frames);
	}

	static KeyCode Key(string name) {
		// Matching ignores case, and only these six names are mapped; any other name throws.
		switch (name.ToLowerInvariant()) {
		case "escape": return KeyCode.Escape;
		case "menu": return KeyCode.Menu;
		case "space": return KeyCode.Space;
		case "z": return KeyCode.Z;
		case "q": return KeyCode.Q;
		case "m": return KeyCode.M;
		}
		throw new ArgumentException("unknown key " + name);
	}

	/// <summary>
	/// The buttons of the page on show, that is those whose object is active.
	/// </summary>
	static List<MenuButton> PageButtons() {
		List<MenuButton> buttons = new List<MenuButton>();
		// A page object's name is the page name plus "_h", as Scene.Page creates it; a missing or
		// inactive page yields an empty list.
		Transform page = Scene.menu.transform.Find(MenuPageSelect.CurrentPage + "_h");
		if (page == null || !page.gameObject.activeInHierarchy)
			return buttons;
		// Only direct children of the page are searched, in child order.
		for (int i = 0; i < page.childCount; i++) {
			MenuButton button = page.GetChild(i).GetComponent<MenuButton>();
			if (button != null && button.gameObject.activeInHierarchy)
				buttons.Add(button);
		}
		return buttons;
	}

	static MenuButton FindButton(string caption) {
		// The caption must match exactly, case included; the first match in child order wins.
		foreach (MenuButton button in PageButtons())
			if (button.caption == caption)
				return button;
		return null;
	}

	static GUI.Control FindControl(string text) {
		// An enabled control with the text wins; a disabled one is used only when no enabled one
		// matches, so the click still lands.
		foreach (GUI.Control control in GUI.LastFrame)
			if (control.text == text && control.enabled)
				return control;
		foreach (GUI.Control control in GUI.LastFrame)
			if (control.text == text)
				return control;
		return null;
	}

	static string F(float value) {
		// Up to two decimals with a dot: 3.14159 prints as "3.14", and 2 prints as "2".
		return value.ToString("0.##", CultureInfo.InvariantCulture);
	}

	static string F(Vector3 value) {
		return "(" + F(value.x) + ", " + F(value.y) + ", " + F(value.z) + ")";
	}

	static void Show() {
		MenuPageSelect menu = Scene.menu;
		Console.WriteLine("Page: " + menu.currentPage + " (target " + menu.targetPage + ")");
		Console.WriteLine("Level: episode " + MenuLevelSelect.episodeNo + ", level " + MenuLevelSelect.episodeLevelNo
			+ " (no " + MenuLevelSelect.LevelNo + ", selected " + menu.selectedLevel + ", resource " + LevelManager.loadedLevelResourceNo
			+ (menu.loading ? ", loaded by the menus" : string.Empty) + ")");
		Console.WriteLine("Play: time " + F(MenuPageSelect.playTime) + " s, moves " + MenuPageSelect.playMovesCount
			+ ", time scale " + F(Time.timeScale) + "; volume music " + F(MenuPageSelect.volumeMusic) + ", fx " + F(MenuPageSelect.volumeFx));
		Console.WriteLine("Buttons:");
		foreach (MenuButton button in PageButtons()) {
			Vector3 point = Camera.main.WorldToScreenPoint(button.transform.position);
			// The printed point is in the same pixels as "click", so it can be pasted back as a
			// command.
			Console.WriteLine("  \"" + button.caption + "\" -> " + button.switchToPage + " at " + F(point.x) + " " + F(point.y));
		}
		if (Level.level != null) {
			Console.WriteLine("Items (level " + (Level.level.gameObject.activeInHierarchy ? "shown" : "hidden")
				+ (Level.level.finished ? ", finished" : string.Empty) + "):");
			foreach (WheelItemBehaviour item in Level.level.items)
				Console.WriteLine("  " + item.itemType + " at " + F(item.transform.position) + " (screen " + F(Camera.main.WorldToScreenPoint(item.transform.position)) + ") rotation " + F(item.RotationZ)
					+ (item.TransmissionGroup != string.Empty ? " group " + item.TransmissionGroup : string.Empty)
					+ (item == Level.level.selectedItem ? " (selected)" : string.Empty));
		}
		Console.WriteLine("Sounds:");
		// Only sources that are playing are listed.
		foreach (AudioSource source in new AudioSource[] { menu.musicSource, menu.fxSource, menu.jackSpinSource })
			if (source.isPlaying)
				Console.WriteLine("  " + source.gameObject.name + ": " + source.clip.name + " at volume " + F(source.volume));
		if (GUI.LastFrame.Count > 0) {
			Console.WriteLine("GUI:");
			foreach (GUI.Control control in GUI.LastFrame) {
				Console.WriteLine("  " + control.kind + " \"" + control.text + "\"" + (control.value != null ? " = " + control.value : string.Empty)
					+ (control.enabled ? string.Empty : " (disabled)")
					+ " at " + F(control.rect.center.x) + " " + F(Screen.height - control.rect.center.y));
			}
		}
	}
}
