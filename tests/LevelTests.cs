/*
 * Checks the level editor and the level files in two ways: by driving the example through TestGame
 * commands, and by calling Level and LevelManager directly. The helpers find controls in what the
 * last GUI frame drew (GUI.LastFrame) and click them at screen points. They also read back the
 * level texts, index.txt and the published LevelResourceLevels.cs from disk. Each test begins with
 * TestGame.Restart and then covers one feature: the File page, undo and redo, transmission groups,
 * resource loading, publishing, or the preview fit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LevelTests {
	/// <summary>
	/// Invariant culture keeps the decimal point a dot in command text, so 1.5 is never written
	/// "1,5" under a culture such as de-DE.
	/// </summary>
	static string F(float value) {
		return value.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Clicks the first control of that kind and text in the last GUI frame, for texts that more
	/// than one control shows (the Add page tab and the File page's Add button).
	/// </summary>
	static void Click(string kind, string text) {
		// Find returns the first match in draw order, so with two "Add" buttons the earlier-drawn
		// one is clicked. If nothing matches, the next line throws on the null control.
		GUI.Control control = GUI.LastFrame.Find(c => c.kind == kind && c.text == text);
		// GUI rects count y down from the top, while the pointer commands count up from the
		// bottom, hence Screen.height minus the centre. On a 600-high screen, a centre at y 200 is
		// clicked at 400.
		TestGame.Run("click " + F(control.rect.center.x) + " " + F(Screen.height - control.rect.center.y));
	}

	static void Type(string kind, string text, string typed) {
		Click(kind, text);
		TestGame.Run("type " + typed);
	}

	static void ClickAt(Vector3 world) {
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		TestGame.Run("click " + F(p.x) + " " + F(p.y));
	}

	static string FileName() {
		// The File page's name field is the text field whose top edge is at 190. Its current text
		// is then passed to Type, which finds that same field by it.
		return GUI.LastFrame.Find(c => c.kind == "TextField" && c.rect.y == 190f).text;
	}

	static string LevelFile(string name) {
		return File.ReadAllText(Path.Combine(TestGame.LevelsPath, name + ".txt"));
	}

	static int ItemLines(string name) {
		// Splits on '\n' only and counts the lines starting "item|", one per part of the level.
		return Array.FindAll(LevelFile(name).Split('\n'), line => line.StartsWith("item|")).Length;
	}

	static string Index() {
		// Newlines become spaces, so the index order reads as one line, e.g. "level1.txt
		// level2.txt alpha.txt".
		return File.ReadAllText(Path.Combine(TestGame.LevelsPath, "index.txt")).Replace("\n", " ").Trim();
	}

	static bool Enabled(string text) {
		return TestGame.Control(text).enabled;
	}

	static WheelItemBehaviour Item(string itemType) {
		return Level.level.items.Find(item => item.itemType == itemType);
	}

	/// <summary>
	/// The entries of the published part as the compiler would read them: the level text, or null.
	/// </summary>
	static List<string> Published() {
		// Each comment line naming a .txt file opens a new empty entry; every later literal or
		// null line belongs to the last opened entry.
		List<string> entries = new List<string>();
		foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, "LevelResourceLevels.cs"))) {
			string code = line.Trim();
			if (code.StartsWith("// ") && code.Contains(".txt")) {
				entries.Add(string.Empty);
			} else if (code == "null,") {
				// A "null," line marks the level as left out of this build, so its entry becomes
				// null.
				entries[entries.Count - 1] = null;
			} else if (code.StartsWith("\"")) {
				// Group 1 is the text between the quotes, escaped characters included. The literal
				// ends with " +" when the next line continues it, or with "," when it is the last
				// piece.
				Match literal = Regex.Match(code, @"^""((?:[^""\\]|\\.)*)""(?: \+|,)$");
				Assert.True(literal.Success, code);
				// Regex.Unescape turns \" and \\ back into " and \, so a literal "Say \"hi\""
				// appends Say "hi".
				entries[entries.Count - 1] += Regex.Unescape(literal.Groups[1].Value);
			}
		}
		return entries;
	}

	[Fact]
	public void FilePageAddsRenamesMovesSelectsSavesPublishesAndRemovesLevels() {
		// The editor on the selected level, whose items are Engine1 and Jack1.
		TestGame.Restart(true, true);
		TestGame.PlaySelected();
		TestGame.Run("gui File");
		// The four list buttons start disabled, and the same check at the end shows they are
		// disabled again after a removal.
		foreach (string text in new string[] { "Remove", "Rename", "<<<", ">>>" })
			Assert.False(Enabled(text), text);

		// Add writes the current level under the typed name and appends it to the end of
		// index.txt; both items are saved.
		Type("TextField", FileName(), "alpha");
		Click("Button", "Add");
		Assert.Equal("level1.txt level2.txt alpha.txt", Index());
		Assert.Equal(2, ItemLines("alpha"));

		TestGame.Run("gui Add", "gui Wheel1", "gui File");
		// The quotes and backslash in the comment check escaping through saving, loading and
		// publishing.
		Type("TextArea", Level.level.comment, "Say \"hi\" \\o/");
		Type("TextField", FileName(), "beta");
		Click("Button", "Add");
		// Rename replaces beta.txt with gamma.txt in beta's index place, keeping the three items
		// (engine, jack and the added Wheel1).
		Type("TextField", FileName(), "gamma");
		TestGame.Run("gui Rename");
		Assert.Equal("level1.txt level2.txt alpha.txt gamma.txt", Index());
		Assert.False(File.Exists(Path.Combine(TestGame.LevelsPath, "beta.txt")));
		Assert.Equal(3, ItemLines("gamma"));
		// <<< moves the selected level one place earlier in the index.
		TestGame.Run("gui <<<");
		Assert.Equal("level1.txt level2.txt gamma.txt alpha.txt", Index());

		// Choosing a name in the list loads that file: alpha's two items, then gamma's three items
		// and its comment unchanged.
		TestGame.Run("gui alpha");
		Assert.Equal(2, Level.level.items.Count);
		TestGame.Run("gui gamma");
		Assert.Equal(3, Level.level.items.Count);
		Assert.Equal("Say \"hi\" \\o/", Level.level.comment);

		// Save writes gamma with its Wheel2 (four items). The Wheel1 added afterwards is unsaved,
		// so Reload drops it, leaving four items both in the file and in the scene.
		TestGame.Run("gui Add", "gui Wheel2", "gui File", "gui Save", "gui Add", "gui Wheel1", "gui File", "gui Reload");
		Assert.Equal(4, ItemLines("gamma"));
		Assert.Equal(4, Level.level.items.Count);

		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		// Stats prints to the console, so Console.Out is swapped for a StringWriter and restored
		// in finally even if a command throws.
		Console.SetOut(output);
		try {
			TestGame.Run("gui Stats");
		} finally {
			Console.SetOut(console);
		}
		// Removing \r lets the lines split the same whichever line ending was written.
		string[] lines = output.ToString().Replace("\r", string.Empty).Split('\n');
		foreach (string line in new string[] { "1 level1: 2 items", "2 level2: 6 items", "3 gamma: 4 items", "4 alpha: 2 items", "Engine1: 3", "Wheel2: 2", "IceBar5: 1" })
			Assert.Contains(line, lines);

		// The texts are read before publishing: Publish must embed each level's file unchanged, in
		// index order.
		string[] files = { LevelFile("level1"), LevelFile("level2"), LevelFile("gamma"), LevelFile("alpha") };
		TestGame.Run("gui Publish");
		Assert.Equal(files, Published());
		// Demo turns gamma's entry into null and keeps the other three; Preview gives the same
		// pattern here.
		TestGame.Run("gui Demo");
		Assert.Equal(new string[] { files[0], files[1], null, files[3] }, Published());
		TestGame.Run("gui Preview");
		Assert.Equal(new string[] { files[0], files[1], null, files[3] }, Published());

		// Remove deletes both alpha's file and its index line.
		TestGame.Run("gui alpha", "gui Remove");
		Assert.Equal("level1.txt level2.txt gamma.txt", Index());
		Assert.False(File.Exists(Path.Combine(TestGame.LevelsPath, "alpha.txt")));
		foreach (string text in new string[] { "Remove", "Rename", "<<<", ">>>" })
			Assert.False(Enabled(text), text);
	}

	[Fact]
	public void UndoAndRedoStepOverAddedMovedAndDeletedItems() {
		TestGame.Restart(true, true);
		TestGame.PlaySelected();
		Vector3 start = Item("Jack1").transform.position;
		// Adding Wheel1 is the first undo step.
		TestGame.Run("gui Add", "gui Wheel1");
		// Selecting the jack changes nothing, so it is no step of its own.
		TestGame.Run("gui Sel");
		ClickAt(start);
		Assert.Equal(Item("Jack1"), Level.level.selectedItem);
		Vector3 p = Camera.main.WorldToScreenPoint(start);
		// In Mov mode a drag of 80 px to the right moves the jack by more than one unit; this is
		// the second step.
		TestGame.Run("gui Mov", "down " + F(p.x) + " " + F(p.y), "drag " + F(p.x + 80f) + " " + F(p.y), "up");
		Vector3 moved = Item("Jack1").transform.position;
		Assert.True(moved.x > start.x + 1f);
		TestGame.Run("gui Del");
		// In Del mode a click on the wheel removes it, the third step.
		ClickAt(Item("Wheel1").transform.position);
		TestGame.Run("gui Sel");
		Assert.Null(Item("Wheel1"));

		// Each Undo restores the state before one step. First the wheel comes back with the jack
		// still moved, then the jack returns to its start, then the wheel goes. Undo is then
		// disabled at the start of the history.
		TestGame.Run("gui Undo");
		Assert.NotNull(Item("Wheel1"));
		Assert.True(moved == Item("Jack1").transform.position);
		TestGame.Run("gui Undo");
		Assert.True(start == Item("Jack1").transform.position);
		TestGame.Run("gui Undo");
		Assert.Null(Item("Wheel1"));
		Assert.False(Enabled("Undo"));

		// Redo replays the three steps in the same order and ends with Redo disabled.
		TestGame.Run("gui Redo");
		Assert.NotNull(Item("Wheel1"));
		Assert.True(start == Item("Jack1").transform.position);
		TestGame.Run("gui Redo");
		Assert.True(moved == Item("Jack1").transform.position);
		TestGame.Run("gui Redo");
		Assert.Null(Item("Wheel1"));
		Assert.False(Enabled("Redo"));
		// The items of the earlier steps went back to the pool: the scene shows only the level's.
		int shown = 0;
		// Counts the active children of the level that carry a WheelItemBehaviour. Only the
		// current items may be active, so objects of restored states must have been deactivated.
		for (int i = 0; i < Level.level.transform.childCount; i++)
			if (Level.level.transform.GetChild(i).gameObject.activeSelf && Level.level.transform.GetChild(i).GetComponent<WheelItemBehaviour>())
				shown++;
		Assert.Equal(Level.level.items.Count, shown);
	}

	[Fact]
	public void JackCrankTurnsWithTheEngineRotorOfItsGroup() {
		TestGame.Restart(true, true);
		TestGame.PlaySelected();
		Transform engine = Item("Engine1").rotor;
		Transform crank = Item("Jack1").rotor;
		// Each of ten frames must turn the engine by more than a degree, and the crank by the same
		// angle to two places.
		for (int frame = 0; frame < 10; frame++) {
			float engineAngle = engine.eulerAngles.z;
			float crankAngle = crank.eulerAngles.z;
			EngineLoop.Frame();
			// Adding 360 before the modulo handles the wrap: from 359 to 3 gives (3 - 359 + 360) %
			// 360 = 4.
			float engineTurn = (engine.eulerAngles.z - engineAngle + 360f) % 360f;
			Assert.True(engineTurn > 1f);
			Assert.Equal(engineTurn, (crank.eulerAngles.z - crankAngle + 360f) % 360f, 2);
		}

		// A reused engine takes the defaults that a level text leaves out.
		WheelItemBehaviour reused = Item("Engine1");
		reused.transmissionDirection = 3f;
		// The same Engine1 object is reused for this text. Its transmissionDirection of 3 must go
		// back to a value that Serialize does not write.
		Level.level.Unserialize("comment|\nitem|Engine1|set|transform.position|-3:0:0");
		Assert.Same(reused, Item("Engine1"));
		Assert.DoesNotContain("transmissionDirection", Level.level.Serialize());
	}

	/// <summary>
	/// Each member takes the move, in the group's shared units (a turn times the transmission
	/// direction, the radius here), and the speed of the member that moved most, whatever its place
	/// in the group.
	/// </summary>
	[Fact]
	public void GroupMembersTakeTheMoveAndTheSpeedOfTheOneThatMovedMost() {
		TestGame.Restart(true);
		TestGame.PlaySelected();
		// An empty text clears the level, so only the two wheels are in play.
		Level.level.Unserialize(string.Empty);
		WheelItemBehaviour big = Level.level.AddItem("FixedWheel2");
		WheelItemBehaviour small = Level.level.AddItem("FixedWheel1");
		big.TransmissionGroup = "g";
		small.TransmissionGroup = "g";
		big.RotationZ = 355f;
		small.RotationZ = 30f;
		// The small wheel spins ten times faster. Its speed is still 60 afterwards, and the big
		// one's becomes 30, half of it at twice the radius.
		big.rotor.GetComponent<Rigidbody2D>().angularVelocity = 6f;
		small.rotor.GetComponent<Rigidbody2D>().angularVelocity = 60f;
		EngineLoop.Frame();
		// The small wheel's 30 degrees of radius 1 are 15 of radius 2; then each turns a frame at
		// the speed of the small wheel.
		Assert.Equal(31f, small.RotationZ, 2);
		// 15 plus half a degree: the small wheel's 1 degree in the frame (60 deg/s over a 1/60 s
		// frame) is 0.5 at radius 2.
		Assert.Equal(15.5f, big.RotationZ, 2);
		Assert.Equal(60f, small.rotor.GetComponent<Rigidbody2D>().angularVelocity, 2);
		Assert.Equal(30f, big.rotor.GetComponent<Rigidbody2D>().angularVelocity, 2);
	}

	[Fact]
	public void UndoHistoryStopsAtItsStartAndAnEditDropsTheRedoSteps() {
		TestGame.Restart(true);
		TestGame.PlaySelected();
		// The text right after the level starts is the bottom of the undo history.
		string start = Level.level.Serialize();
		Assert.False(Level.level.CanUndoLevel());
		Level.level.AddItem("Wheel1");
		Level.level.UndoLevel();
		// The second Undo finds nothing left and changes nothing.
		Level.level.UndoLevel();
		Assert.Equal(start, Level.level.Serialize());
		Assert.False(Level.level.CanUndoLevel());
		Level.level.RedoLevel();
		// Redo brings back the wheel: the level's two items plus it.
		Assert.Equal(3, Level.level.items.Count);

		// An edit after an undo drops the step that could have been redone.
		Level.level.UndoLevel();
		Level.level.AddItem("Wheel2");
		Assert.False(Level.level.CanRedoLevel());
		Level.level.UndoLevel();
		Assert.Equal(start, Level.level.Serialize());
	}

	[Fact]
	public void MissingResourceLevelLoadsEmptyAndIsRecorded() {
		TestGame.Restart(true);
		TestGame.PlaySelected();
		// The decoration level (loaded here as number 90) has no text in this setup. It still
		// loads as an empty level, and its number is recorded.
		LevelManager.LoadResourceLevel(MenuEpisodeSelect.decorationLevelNo);
		Assert.Empty(Level.level.items);
		Assert.Equal(string.Empty, Level.level.comment);
		Assert.Equal(90, LevelManager.loadedLevelResourceNo);

		string[] levels = LevelResource.levels;
		// Level numbers are 1-based into this array: 1 reads levels[0] and 2 reads the null entry.
		// The static array is put back in finally for the other tests.
		LevelResource.levels = new string[] { levels[0], null };
		try {
			LevelManager.LoadResourceLevel(1);
			LevelManager.LoadResourceLevel(2);
		} finally {
			LevelResource.levels = levels;
		}
		Assert.Empty(Level.level.items);
		Assert.Equal(2, LevelManager.loadedLevelResourceNo);
	}

	[Fact]
	public void ATypeThatNoPartIsMadeOfIsLeftOut() {
		TestGame.Restart(true);
		// AddItem gives null for a type no part is made of, and Unserialize skips its line while
		// keeping the rest.
		Assert.Null(Level.level.AddItem("Lamp1"));
		Level.level.Unserialize("comment|\nitem|Lamp1|set|transform.position|0:0:0\nitem|Wheel1|set|transform.position|2:4:0");
		Assert.Equal("Wheel1", Assert.Single(Level.level.items).itemType);
	}

	[Fact]
	public void DemoPublishesTheLevelsOfItsSlotsAndTheDecorationLevel() {
		TestGame.Restart();
		string index = string.Empty;
		for (int no = 1; no <= 95; no++) {
			// Each of the 95 levels holds only "comment|" and its own number, so an entry shows
			// which file it came from.
			File.WriteAllText(Path.Combine(TestGame.LevelsPath, "l" + no + ".txt"), "comment|" + no);
			index += "l" + no + ".txt\n";
		}
		File.WriteAllText(Path.Combine(TestGame.LevelsPath, "index.txt"), index);
		// A LevelManager over the test folder publishes a Demo build of the index just written.
		new LevelManager(TestGame.LevelsPath).Publish(GameManager.BuildType.Demo);
		List<string> published = Published();
		Assert.Equal(95, published.Count);
		List<int> kept = new List<int>();
		for (int no = 1; no <= 95; no++)
			if (published[no - 1] != null)
				kept.Add(no);
		// Menu slots 1 to 14 of the level sequence, then level 90.
		Assert.Equal(new int[] { 1, 2, 4, 5, 7, 8, 10, 11, 12, 20, 21, 34, 38, 49, 90 }, kept);
		// Entry 33 is level 34's file text, unchanged.
		Assert.Equal("comment|34", published[33]);
		// Publishing a Demo build leaves the running LevelResource.buildType at Full.
		Assert.Equal(GameManager.BuildType.Full, LevelResource.buildType);
	}

	[Fact]
	public void PreviewPositionShowsTheWholeLevelInsideTheRectangle() {
		TestGame.Restart(true);
		// The level select page shows a level in the menu.
		TestGame.Run("button Play", "button Select Level");
		LevelManager.LoadResourceLevel(2);
		Vector2 corner1 = new Vector2(-.8f, -.2f), corner2 = new Vector2(-.1f, .3f);
		// The level itself is moved, not the camera, so that the whole level falls inside the two
		// corners in pointer units.
		Level.level.transform.localPosition = Level.level.CamPos4WholeLevelPip(corner1, corner2);
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (WheelItemBehaviour item in Level.level.items) {
			foreach (Vector3 offset in new Vector3[] { new Vector3(1f, 0f, 0f), new Vector3(-1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0f, -1f, 0f) }) {
				// The four points lie one radius from each item's centre along the camera's right
				// and up, so the box covers each part's round outline.
				Vector3 p = Camera.main.WorldToScreenPoint(item.transform.position + Camera.main.transform.rotation * offset * item.radius);
				// Converts pixels to pointer units: x runs -1 to 1 across the width, and y uses
				// the same scale from the middle. On a 1280-wide screen, x 320 px gives -0.5.
				float x = p.x * 2f / Screen.width - 1f, y = (p.y - Screen.height / 2f) * 2f / Screen.width;
				minX = Mathf.Min(minX, x);
				maxX = Mathf.Max(maxX, x);
				minY = Mathf.Min(minY, y);
				maxY = Mathf.Max(maxY, y);
			}
		}
		string box = minX + " " + maxX + " " + minY + " " + maxY;
		Assert.True(minX >= -.801f && maxX <= -.099f && minY >= -.201f && maxY <= .301f, box);
		// Fitted on the limiting axis and centred on both.
		Assert.True(maxX - minX > .699f || maxY - minY > .499f, box);
		// The centre of the rectangle: (-0.8 + -0.1) / 2 = -0.45, and (-0.2 + 0.3) / 2 = 0.05.
		Assert.Equal(-.45f, (minX + maxX) / 2f, 2);
		Assert.Equal(.05f, (minY + maxY) / 2f, 2);
	}
}
