/*
 * Checks the menu pages, the play state and the saved progress by driving the example's scene
 * through TestGame commands (button, key, click, down/drag/up, wait). It asserts on
 * MenuPageSelect's statics, Scene.menu and GameManager. Printed lines such as sounds and opened
 * links are captured from the console by Output. Pointer positions come either from the menus'
 * pointer units via Point or from a world object's screen point via At. Progress is seeded with
 * GameManager.WriteLevelCompleted before the pages are visited.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The menus and the play state, tried from the example's scene through its commands.
/// </summary>
public class MenuTests {
	/// <summary>
	/// Runs example commands and returns what they printed.
	/// </summary>
	static string Output(params string[] lines) {
		// Console.Out is put back in finally, so a failing command does not leave later output
		// captured.
		StringWriter output = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(output);
		try {
			TestGame.Run(lines);
		} finally {
			Console.SetOut(old);
		}
		return output.ToString();
	}

	/// <summary>
	/// A screen point in pixels from the menus' pointer units (x -1..1 across the width, y on the
	/// same scale from the middle).
	/// </summary>
	static string Point(float x, float y) {
		// Both axes scale by half the width. On a 1280-wide screen, x -0.5 gives 320 px, and y
		// 0.16 lies 102.4 px above the middle.
		return F((x + 1f) * Screen.width / 2f) + " " + F(y * Screen.width / 2f + Screen.height / 2f);
	}

	static string At(Transform transform, float dx) {
		Vector3 point = Camera.main.WorldToScreenPoint(transform.position);
		// dx shifts the point in x only, for horizontal drags of handles and wheels.
		return F(point.x + dx) + " " + F(point.y);
	}

	static string F(float value) {
		return value.ToString(CultureInfo.InvariantCulture);
	}

	// Pointer points of the select pages' bands (MenuEpisodeSelect.Update, MenuLevelSelect.Update).
	static readonly string episode2 = Point(-.5f, .16f);
	static readonly string episode3 = Point(-.5f, .085f);
	static readonly string level2 = Point(-.5f, .186f);
	static readonly string level3 = Point(-.5f, .11f);

	static void AssertPage(string page) {
		Assert.Equal(page, MenuPageSelect.CurrentPage);
	}

	[Fact]
	public void MainMenuButtonsGoToTheirPagesEscapeGoesBackAndTheActionsAct() {
		TestGame.Restart(true);
		string[] steps = {
			"button Play", "MenuEpisodeSelect", "button Select Level", "MenuLevelSelect",
			"button Select Episode", "MenuEpisodeSelect", "button Select Level", "MenuLevelSelect",
			"key escape", "MenuEpisodeSelect", "button Back", "MenuMain",
			"button Options", "MenuOptions", "button Reset Game", "MenuReset", "key escape", "MenuOptions",
			"button Back", "MenuMain", "button Options", "MenuOptions", "key escape", "MenuMain",
			"button About", "MenuAbout", "button Back", "MenuMain", "button About", "MenuAbout",
			"key escape", "MenuMain", "button Play", "MenuEpisodeSelect", "key escape", "MenuMain",
			"key escape", "MenuMain" };
		// Steps come in pairs: a command, then the page expected after it. The message gives the
		// step's number (i / 2 + 1).
		for (int i = 0; i < steps.Length; i += 2) {
			TestGame.Run(steps[i]);
			Assert.True(steps[i + 1] == MenuPageSelect.CurrentPage, "after step " + (i / 2 + 1) + ": " + MenuPageSelect.CurrentPage);
		}

		// The Rate link is built from the bundle identifier.
		Application.bundleIdentifier = "org.example.game";
		Assert.Contains("OpenURL: http://play.google.com/store/apps/details?id=org.example.game", Output("button Rate"));
		// Get the Full Version opens nothing on this desktop platform but a market link on
		// Android. The platform is set back so the rest runs as LinuxPlayer.
		Assert.DoesNotContain("OpenURL", Output("button Get the Full Version"));
		Application.platform = RuntimePlatform.Android;
		Assert.Contains("OpenURL: market://details?id=", Output("button Get the Full Version"));
		Application.platform = RuntimePlatform.LinuxPlayer;
		// The actions leave the page as it was, and act once.
		AssertPage("MenuMain");
		// targetPage still MenuMain shows that the action buttons start no page change.
		Assert.Equal("MenuMain", Scene.menu.targetPage);
		Assert.False(Application.quitRequested);
		Output("button Exit");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void OptionsHandlesSetTheVolumesAndResetGameClearsOnlyOnYes() {
		TestGame.Restart(true);
		GameManager.WriteLevelCompleted(1, 3, 5f);
		// No leaves Reset Game without clearing level 1's completion.
		TestGame.Run("button Options", "button Reset Game", "button No");
		AssertPage("MenuOptions");
		Assert.True(GameManager.IsLevelCompleted(1));

		// A drag of .1 in pointer units (64 px) moves a handle by .3 of its range.
		Transform page = Scene.menu.transform.Find("MenuOptions_h");
		Transform music = page.Find("MusicSlider").Find("Handle");
		Transform fx = page.Find("FxSlider").Find("Handle");
		// Music is dragged 64 px left (0.1 units, 0.3 of the range) and effects 128 px (0.6 of
		// it). From a full volume of 1, these give 0.7 and 0.4.
		TestGame.Run("down " + At(music, 0f), "drag " + At(music, -64f), "up");
		TestGame.Run("down " + At(fx, 0f), "drag " + At(fx, -128f), "up");
		Assert.Equal(.7, MenuPageSelect.volumeMusic, 3);
		Assert.Equal(.4, MenuPageSelect.volumeFx, 3);
		Assert.Equal(.7, Scene.menu.musicSource.volume, 3);

		// Yes clears the progress and returns to the main menu. The sounds of a played level then
		// carry the saved volumes.
		TestGame.Run("button Reset Game", "button Yes");
		AssertPage("MenuMain");
		Assert.False(GameManager.IsLevelCompleted(1));
		TestGame.Run("button Play", "button Select Level");
		string sounds = Output("button Play", "wait 30");
		Assert.Contains("Sound: PlayMusic (volume 0.7)", sounds);
		Assert.Contains("Sound: JackSpin (volume 0.4)", sounds);
		// After a new scene the cleared progress stays cleared.
		TestGame.Reload();
		Assert.False(GameManager.IsLevelCompleted(1));
	}

	[Fact]
	public void SelectPagesTakeOpenEpisodesAndLevelsOnly() {
		TestGame.Restart(true);
		GameManager.WriteLevelCompleted(1, 3, 5f);
		// With only level 1 completed, episode 2 is still locked, so the click leaves episode 1
		// selected.
		TestGame.Run("button Play", "click " + episode2);
		Assert.Equal(1, MenuLevelSelect.episodeNo);

		// Level 3 is locked, so the selection stays at level 1 with its level loaded. Level 2,
		// opened by level 1's completion, then loads its six items.
		TestGame.Run("button Select Level", "click " + level3);
		Assert.Equal(1, MenuLevelSelect.episodeLevelNo);
		Assert.Equal(1, LevelManager.loadedLevelResourceNo);
		TestGame.Run("click " + level2);
		Assert.Equal(2, MenuLevelSelect.episodeLevelNo);
		Assert.Equal(2, Scene.menu.selectedLevel);
		Assert.Equal(2, LevelManager.loadedLevelResourceNo);
		Assert.Equal(6, Level.level.items.Count);

		for (int no = 2; no <= 7; no++)
			GameManager.WriteLevelCompleted(no, 3, 5f);
		// Seven completions unlock episode 2 but not episode 3.
		TestGame.Run("button Select Episode", "click " + episode3);
		Assert.Equal(1, MenuLevelSelect.episodeNo);
		TestGame.Run("click " + episode2);
		Assert.Equal(2, MenuLevelSelect.episodeNo);
		Assert.Equal(1, MenuLevelSelect.episodeLevelNo);

		// The page of a new scene lays its lines out as the first one did.
		float lineY = EpisodeLineY();
		// A new scene must lay out the episode lines again at the same height.
		TestGame.Reload(true);
		TestGame.Run("button Play");
		Assert.Equal(lineY, EpisodeLineY());
	}

	static float EpisodeLineY() {
		return Scene.menu.transform.Find("MenuEpisodeSelect_h").Find("EpisodeLine").localPosition.y;
	}

	[Fact]
	public void LevelOnePlaysToItsPopIsSavedAndContinuePlaysTheNext() {
		TestGame.Restart(true);
		TestGame.PlaySelected();
		AssertPage("#Play");
		Assert.Equal(1, LevelManager.loadedLevelResourceNo);
		Assert.False(Scene.menu.loading);

		// The jack pops within 400 frames and the completed page follows.
		Assert.Contains("Sound: JackPop", Output("wait 400"));
		AssertPage("MenuLevelCompleted");
		// Play time stopped at the pop, 3 s of spinning, and that time was saved.
		Assert.InRange(MenuPageSelect.playTime, 2.9f, 4f);
		Assert.Equal(MenuPageSelect.playFinishTime, MenuPageSelect.playTime);
		// The saved record holds the same time as Serializer.SerializeFloat writes it, so it
		// matches exactly.
		Assert.Contains("no,1,mo,0,ti," + Serializer.SerializeFloat(MenuPageSelect.playTime), PlayerPrefs.GetString("gamestatus2"));

		// Continue plays the next level from a fresh time.
		TestGame.Run("button Continue");
		AssertPage("#Play");
		Assert.Equal(2, MenuLevelSelect.LevelNo);
		Assert.Equal(2, LevelManager.loadedLevelResourceNo);
		Assert.Equal(6, Level.level.items.Count);
		Assert.InRange(MenuPageSelect.playTime, 0f, .1f);
	}

	/// <summary>
	/// Plays level 2 and drags its Wheel1 right (one move); returns the wheel.
	/// </summary>
	static WheelItemBehaviour PlayLevelTwoWithAMove() {
		TestGame.Restart(true);
		GameManager.WriteLevelCompleted(1, 3, 5f);
		// Completing level 1 opens level 2. Its third item is the Wheel1, dragged 60 px right from
		// near (2, 4).
		TestGame.Run("button Play", "button Select Level", "click " + level2, "button Play");
		WheelItemBehaviour wheel = Level.level.items[2];
		Assert.Equal("Wheel1", wheel.itemType);
		TestGame.Run("down " + At(wheel.transform, 0f), "drag " + At(wheel.transform, 60f), "up");
		Assert.Equal(1, MenuPageSelect.playMovesCount);
		Assert.True(wheel.transform.position.x > 2.5f);
		return wheel;
	}

	[Fact]
	public void PauseResumesTheSameLevelAndRestartLevelReloadsIt() {
		WheelItemBehaviour wheel = PlayLevelTwoWithAMove();
		TestGame.Run("key escape");
		AssertPage("MenuPause");
		float time = MenuPageSelect.playTime;
		List<WheelItemBehaviour> items = new List<WheelItemBehaviour>(Level.level.items);
		// With the pause page open the play time must not advance over 60 frames.
		TestGame.Run("wait 60");
		Assert.Equal(time, MenuPageSelect.playTime);

		TestGame.Run("button Continue");
		AssertPage("#Play");
		Assert.InRange(MenuPageSelect.playTime, time, time + .1f);
		Assert.Equal(1, MenuPageSelect.playMovesCount);
		// Continue resumes the same item objects in the same order.
		Assert.Equal(items, Level.level.items);
		Assert.True(wheel.transform.position.x > 2.5f);

		// Restart Level reloads level 2, with time and moves back at zero.
		TestGame.Run("key escape", "button Restart Level");
		AssertPage("#Play");
		Assert.InRange(MenuPageSelect.playTime, 0f, .1f);
		Assert.Equal(0, MenuPageSelect.playMovesCount);
		// Back near its place in the level (2, 4); a recycled 2D wheel keeps its old velocity.
		Assert.True(Level.level.items[2].transform.position.x < 2.5f);
	}

	[Fact]
	public void TheSeventhCompletionShowsEpisodeUnlockedOnceOnly() {
		TestGame.Restart(true);
		// Levels 2 to 7 are marked done first, so finishing level 1 makes the seventh completion.
		for (int no = 2; no <= 7; no++)
			GameManager.WriteLevelCompleted(no, 3, 5f);
		TestGame.PlaySelected();
		TestGame.Run("wait 400");
		AssertPage("MenuEpisodeUnlocked");
		TestGame.Run("button Continue");
		AssertPage("MenuEpisodeSelect");

		// Completing level 1 again unlocks nothing new.
		TestGame.Run("button Select Level", "button Play", "wait 400");
		AssertPage("MenuLevelCompleted");
	}

	[Fact]
	public void APreviewsJackPopsSilentlyAndStaysInTheMenu() {
		TestGame.Restart(true);
		// On the select page the level runs as a preview. It finishes within 240 frames but pops
		// silently, stays on the page and saves no completion.
		string output = Output("button Play", "button Select Level", "wait 240");
		Assert.True(Level.level.finished);
		AssertPage("MenuLevelSelect");
		Assert.DoesNotContain("JackPop", output);
		Assert.False(GameManager.IsLevelCompleted(1));
	}

	[Fact]
	public void EachPageSetsTheTimeScaleTheLevelAndTheSounds() {
		TestGame.Restart(true);
		// Command, page, time scale, level shown, music, jack spin loop.
		object[] steps = {
			"wait 0", "MenuMain", 0f, false, "MenuMusic", false,
			"button Play", "MenuEpisodeSelect", 1f, true, "MenuMusic", false,
			"button Select Level", "MenuLevelSelect", 1f, true, "MenuMusic", false,
			"button Play", "#Play", 1f, true, "PlayMusic", true,
			"key escape", "MenuPause", 0f, true, "PlayMusic", false,
			"button Continue", "#Play", 1f, true, "PlayMusic", true,
			"key escape", "MenuPause", 0f, true, "PlayMusic", false,
			"button Main Menu", "MenuMain", 0f, false, "MenuMusic", false };
		string output = string.Empty;
		// Rows have six columns; each command is followed by 30 frames so the page has settled
		// before the checks.
		for (int i = 0; i < steps.Length; i += 6) {
			output += Output((string)steps[i], "wait 30");
			string at = "at " + steps[i + 1];
			Assert.True((string)steps[i + 1] == MenuPageSelect.CurrentPage, at + ": " + MenuPageSelect.CurrentPage);
			Assert.True((float)steps[i + 2] == Time.timeScale, at + ": time scale " + Time.timeScale);
			Assert.True((bool)steps[i + 3] == Level.level.gameObject.activeSelf, at + ": level shown");
			Assert.True(Scene.menu.musicSource.isPlaying, at + ": music");
			Assert.True((string)steps[i + 4] == Scene.menu.musicSource.clip.name, at + ": " + Scene.menu.musicSource.clip.name);
			Assert.True((bool)steps[i + 5] == Scene.menu.jackSpinSource.isPlaying, at + ": spin loop");
		}
		// The play music was started once, not again on each return from the pause.
		Assert.Equal(output.IndexOf("Sound: PlayMusic"), output.LastIndexOf("Sound: PlayMusic"));
	}

	[Fact]
	public void PlayAfterSelectLevelStartsTheLevelAfresh() {
		PlayLevelTwoWithAMove();
		// Leaving play through Select Level sets Scene.menu.loading.
		TestGame.Run("key escape", "button Select Level");
		Assert.True(Scene.menu.loading);
		// Play from there starts the level fresh: loading is cleared, and moves and time are back
		// at zero.
		TestGame.Run("button Play");
		AssertPage("#Play");
		Assert.False(Scene.menu.loading);
		Assert.Equal(0, MenuPageSelect.playMovesCount);
		Assert.InRange(MenuPageSelect.playTime, 0f, .1f);
	}
}
