/*
 * Builds, in code, the objects the scripts expect: a camera on a rig, the level, ItemTypes with an
 * inactive prefab for each item type, the edit menu, and the menu with its pages, buttons and
 * sliders. Build fills the static camera, menu and editMenu fields that Program reads, so it must
 * run before any frame. The helpers build on each other: Child makes a positioned child, Part adds
 * a MeshRenderer, Box adds a BoxCollider, and Body, Wheel, Axled and Door add 2D bodies and joints
 * on top. The menu hangs under a camera child placed at the depth where the view spans
 * menuHalfWidth on each side, so it moves with the camera.
 */
using UnityEngine;

/// <summary>
/// Builds the game's scene as the engine would load it, with blank placeholders for the art: the
/// camera on its rig, the level, ItemTypes with a prefab for each part, the editor and the menu
/// with its pages. Only the names and components that the scripts look up are there.
/// </summary>
public static class Scene {
	/// <summary>
	/// These three stay null until Build runs.
	/// </summary>
	public static Camera camera;
	public static MenuPageSelect menu;
	public static EditMenu editMenu;

	// Menu layout: the pages lie in the plane where the screen is 10 units wide, so a menu x of 5
	// is the right edge and HandleBehaviour's pointer units are menu units / 5.
	const float menuHalfWidth = 5f;

	public static void Build(bool editMode) {
		GameObject rig = new GameObject("CameraRig");
		rig.transform.localPosition = new Vector3(0f, 5f, -12f);
		GameObject cameraObject = Child(rig.transform, "Main Camera", Vector3.zero);
		cameraObject.tag = "MainCamera";
		camera = cameraObject.AddComponent<Camera>();
		// Half the view width at depth d is d * tan(fov/2) * aspect; setting it to 5 gives d = 5 /
		// (tan(fov/2) * aspect). With a 60 degree fov on 800 by 600, tan 30° ≈ 0.577 times 1.333 ≈
		// 0.770, so d ≈ 6.5.
		float distance = menuHalfWidth / (Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2f) * Screen.width / Screen.height);
		// Being a child of the camera, the menu stays at that depth in front of it whatever the
		// rig does.
		Transform cameraRelated = Child(cameraObject.transform, "CameraRelated", new Vector3(0f, 0f, distance)).transform;

		GameObject level = new GameObject("Level");
		// Level.Start sets the static Level.level and records the first undo state.
		level.AddComponent<Level>();

		ItemTypes itemTypes = new GameObject("ItemTypes").AddComponent<ItemTypes>();
		itemTypes.level = level.transform;
		itemTypes.use2d = true;
		Transform prefabs = new GameObject("Prefabs").transform;
		// With the parent inactive, every prefab built under it is inactive in the hierarchy.
		prefabs.gameObject.SetActive(false);
		itemTypes.wheel1_2d = Wheel(prefabs, "Wheel1", 1f);
		itemTypes.wheel2_2d = Wheel(prefabs, "Wheel2", 2f);
		itemTypes.wheel3_2d = Wheel(prefabs, "Wheel3", 3f);
		itemTypes.iceWheel1_2d = Wheel(prefabs, "IceWheel1", 1f);
		itemTypes.iceWheel2_2d = Wheel(prefabs, "IceWheel2", 2f);
		itemTypes.iceWheel3_2d = Wheel(prefabs, "IceWheel3", 3f);
		itemTypes.magWheel1_2d = Wheel(prefabs, "MagWheel1", 1f);
		// The magnetic wheel gets its named parts, with LetterS starting hidden while LetterN
		// shows.
		Part(itemTypes.magWheel1_2d, "WheelFront", Vector3.zero);
		Part(itemTypes.magWheel1_2d, "WheelBack", Vector3.zero);
		Part(itemTypes.magWheel1_2d, "LetterN", Vector3.zero);
		Part(itemTypes.magWheel1_2d, "LetterS", Vector3.zero).SetActive(false);
		// A rotor at the origin turns the whole part, so these fixed wheels turn as one piece.
		itemTypes.fixedWheel1_2d = Axled(prefabs, "FixedWheel1", 1f, Vector3.zero);
		itemTypes.fixedWheel2_2d = Axled(prefabs, "FixedWheel2", 2f, Vector3.zero);
		itemTypes.fixedWheel3_2d = Axled(prefabs, "FixedWheel3", 3f, Vector3.zero);
		itemTypes.flyWheel4_2d = Axled(prefabs, "FlyWheel4", 4f, Vector3.zero);
		itemTypes.bar4_2d = Body(prefabs, "Bar4", new Vector3(4f, .3f, .3f));
		itemTypes.bar5_2d = Body(prefabs, "Bar5", new Vector3(5f, .3f, .3f));
		itemTypes.bar6_2d = Body(prefabs, "Bar6", new Vector3(6f, .3f, .3f));
		itemTypes.iceBar4_2d = Body(prefabs, "IceBar4", new Vector3(4f, .3f, .3f));
		itemTypes.iceBar5_2d = Body(prefabs, "IceBar5", new Vector3(5f, .3f, .3f));
		itemTypes.iceBar6_2d = Body(prefabs, "IceBar6", new Vector3(6f, .3f, .3f));
		itemTypes.seesaw4_2d = Body(prefabs, "Seesaw4", new Vector3(4f, .3f, .3f));
		itemTypes.seesaw5_2d = Body(prefabs, "Seesaw5", new Vector3(5f, .3f, .3f));
		itemTypes.seesaw6_2d = Body(prefabs, "Seesaw6", new Vector3(6f, .3f, .3f));
		// The seesaws get a hinge on the body itself, unlike the bars.
		itemTypes.seesaw4_2d.gameObject.AddComponent<HingeJoint2D>();
		itemTypes.seesaw5_2d.gameObject.AddComponent<HingeJoint2D>();
		itemTypes.seesaw6_2d.gameObject.AddComponent<HingeJoint2D>();
		itemTypes.door1_2d = Door(prefabs, "Door1", 1f);
		itemTypes.door2_2d = Door(prefabs, "Door2", 2f);
		// A plain box with no body, so it does not move.
		itemTypes.platformUni_2d = Box(prefabs, "PlatformUni", Vector3.zero, new Vector3(1f, .3f, .3f)).transform;

		// The jack's rotor sits 1 unit to the right, off the origin, so it turns alone.
		itemTypes.jack1_2d = Axled(prefabs, "Jack1", 1f, new Vector3(1f, 0f, 0f));
		Transform jack = Part(itemTypes.jack1_2d, "Jack", Vector3.zero).transform;
		Part(jack, "Confetti", Vector3.zero);
		Part(jack, "Head", Vector3.zero);
		// Adds Neck1 through Neck6 under the jack.
		for (int i = 1; i <= 6; i++)
			Part(jack, "Neck" + i, Vector3.zero);
		foreach (string name in new string[] { "Lid", "ArrowLeft", "ArrowRight", "ProgressSlide" })
			Part(itemTypes.jack1_2d, name, Vector3.zero);

		// The engine's rotor sits 1.8 units up and turns alone.
		itemTypes.engine1_2d = Axled(prefabs, "Engine1", 1f, new Vector3(0f, 1.8f, 0f));
		foreach (string name in new string[] { "Crankshaft", "Rod", "ControlRod", "Piston" })
			Part(itemTypes.engine1_2d, name, Vector3.zero);
		// Nests Governor at y 2, then GovernorCog, then GovernorAxle, which takes the balls, rods
		// and bar.
		Transform axle = Part(Part(Part(itemTypes.engine1_2d, "Governor", new Vector3(0f, 2f, 0f)).transform, "GovernorCog", Vector3.zero).transform, "GovernorAxle", Vector3.zero).transform;
		foreach (string name in new string[] { "Ball1", "Ball2", "Rod1", "Rod2", "HBar" })
			Part(axle, name, Vector3.zero);

		// The remaining prefabs are plain boxes with no body, sized in the units of the level.
		itemTypes.glassPane = Box(prefabs, "GlassPane", Vector3.zero, new Vector3(1f, 1f, .1f)).transform;
		Part(itemTypes.glassPane, "Frame", Vector3.zero);
		Part(itemTypes.glassPane, "Flower", Vector3.zero);
		itemTypes.column1 = Box(prefabs, "Column1", Vector3.zero, new Vector3(1f, 1f, 1f)).transform;
		itemTypes.holder11 = Box(prefabs, "Holder11", Vector3.zero, new Vector3(1f, 1f, .3f)).transform;
		itemTypes.holder12 = Box(prefabs, "Holder12", Vector3.zero, new Vector3(1f, 2f, .3f)).transform;
		itemTypes.holder13 = Box(prefabs, "Holder13", Vector3.zero, new Vector3(1f, 3f, .3f)).transform;
		itemTypes.holder15 = Box(prefabs, "Holder15", Vector3.zero, new Vector3(1f, 5f, .3f)).transform;
		itemTypes.holder18 = Box(prefabs, "Holder18", Vector3.zero, new Vector3(1f, 8f, .3f)).transform;
		itemTypes.holder21 = Box(prefabs, "Holder21", Vector3.zero, new Vector3(2f, 1f, .3f)).transform;
		itemTypes.holder23 = Box(prefabs, "Holder23", Vector3.zero, new Vector3(2f, 3f, .3f)).transform;
		itemTypes.holder24 = Box(prefabs, "Holder24", Vector3.zero, new Vector3(2f, 4f, .3f)).transform;
		itemTypes.flywheelHolder = Box(prefabs, "FlywheelHolder", Vector3.zero, new Vector3(2f, 4f, .3f)).transform;
		itemTypes.flywheelHolderNarrow = Box(prefabs, "FlywheelHolderNarrow", Vector3.zero, new Vector3(1f, 4f, .3f)).transform;
		itemTypes.arrow = Box(prefabs, "Arrow", Vector3.zero, new Vector3(1f, .5f, .1f)).transform;
		itemTypes.arrow45r = Box(prefabs, "Arrow45r", Vector3.zero, new Vector3(1f, .5f, .1f)).transform;

		editMenu = new GameObject("EditMenu").AddComponent<EditMenu>();
		// Set from the "edit" argument passed through from Main.
		editMenu.editMode = editMode;

		// The menu comes last, under the camera child at the computed depth.
		BuildMenu(cameraRelated);
	}

	static void BuildMenu(Transform cameraRelated) {
		GameObject menuObject = Child(cameraRelated, "Menu", Vector3.zero);
		menu = menuObject.AddComponent<MenuPageSelect>();
		menu.cameraRelatedTransform = cameraRelated;
		menu.musicSource = Child(menuObject.transform, "Music", Vector3.zero).AddComponent<AudioSource>();
		menu.fxSource = Child(menuObject.transform, "Fx", Vector3.zero).AddComponent<AudioSource>();
		menu.jackSpinSource = Child(menuObject.transform, "JackSpin", Vector3.zero).AddComponent<AudioSource>();
		// playMusic 1 is the index of the second clip, PlayMusic.
		menu.musicClips = new AudioClip[] { Clip("MenuMusic"), Clip("PlayMusic") };
		menu.playMusic = 1;
		menu.jackPopClip = Clip("JackPop");
		menu.jackSpinClip = Clip("JackSpin");

		// The main page takes no escape target.
		Transform page = Page(menuObject.transform, "MenuMain", null, false, false, 0);
		// Six buttons at x 0: top = 0.4 * (6 - 1) = 2, so they sit at y 2, 1.2, 0.4, -0.4, -1.2
		// and -2.
		Buttons(page, 0f, "Play", "MenuEpisodeSelect", "Options", "MenuOptions", "About", "MenuAbout",
			"Rate", "#Rate", "Get the Full Version", "#FullVersion", "Exit", "#Exit");

		// The select pages keep time going, so their level previews move.
		page = Page(menuObject.transform, "MenuEpisodeSelect", "MenuMain", true, true, 0);
		Part(page, "Selector", Vector3.zero);
		Part(page, "BackgroundPaper", Vector3.zero);
		Transform line = Part(page, "StatusLine", new Vector3(0f, 2.2f, 0f)).transform;
		foreach (string name in new string[] { "OkNumber", "OkSymbol", "OkTotalNumber", "OkSlash" })
			Part(line, name, Vector3.zero);
		line = Part(page, "EpisodeLine", Vector3.zero).transform;
		foreach (string name in new string[] { "Number", "Name", "OkSymbol", "LockSymbol", "LockNumber" })
			Part(line, name, Vector3.zero);
		// Both buttons sit at y -2.1, one to each side of the centre.
		Button(page, "Select Level", "MenuLevelSelect", new Vector3(-2f, -2.1f, 0f));
		Button(page, "Back", "MenuMain", new Vector3(2f, -2.1f, 0f));
		page.gameObject.AddComponent<MenuEpisodeSelect>();

		page = Page(menuObject.transform, "MenuLevelSelect", "MenuEpisodeSelect", true, true, 0);
		Part(page, "Selector", Vector3.zero);
		Part(page, "BackgroundPaper", Vector3.zero);
		line = Part(page, "LevelLine", Vector3.zero).transform;
		foreach (string name in new string[] { "Name", "Number", "NumberOrig" })
			Part(line, name, Vector3.zero);
		// Right of the level lines (pointer x above -0.09) and below the preview.
		Button(page, "Play", "#Play", new Vector3(1.3f, -2.1f, 0f));
		// In pointer units x 3.5 is 0.7, and Play's 1.3 is 0.26, both right of the -0.09 limit.
		Button(page, "Select Episode", "MenuEpisodeSelect", new Vector3(3.5f, -2.1f, 0f));
		page.gameObject.AddComponent<MenuLevelSelect>();

		// Handles grab between pointer y -0.45 and 0.2 near their slider's x, so the buttons
		// sit above them.
		page = Page(menuObject.transform, "MenuOptions", "MenuMain", false, false, 0);
		// Slider x -2 is pointer x -0.4, and 2 is 0.4; the buttons at y 2 are pointer y 0.4, above
		// the 0.2 where grabbing stops.
		Handle(page, "MusicSlider", -2f, 0);
		Handle(page, "FxSlider", 2f, 1);
		Button(page, "Reset Game", "MenuReset", new Vector3(-2f, 2f, 0f));
		Button(page, "Back", "MenuMain", new Vector3(2f, 2f, 0f));

		page = Page(menuObject.transform, "MenuReset", "MenuOptions", false, false, 0);
		// Two buttons: top = 0.4, so Yes sits at y 0.4 and No at -0.4.
		Buttons(page, 0f, "Yes", "#ResetGame", "No", "MenuOptions");

		page = Page(menuObject.transform, "MenuAbout", "MenuMain", false, false, 0);
		// A single pair gives top 0, so the button sits at y 0 and x -1.5.
		Buttons(page, -1.5f, "Back", "MenuMain");

		// The pause page escapes to "#Play", shows the level and uses music 1.
		page = Page(menuObject.transform, "MenuPause", "#Play", false, true, 1);
		// Page has already added the MenuPage, so it is found here.
		page.GetComponent<MenuPage>().switchToPageMenu = "#Play";
		Buttons(page, 0f, "Continue", "#Play", "Restart Level", "#Restart", "Select Level", "MenuLevelSelect",
			"Main Menu", "MenuMain");

		page = Page(menuObject.transform, "MenuLevelCompleted", "MenuLevelSelect", true, true, 1);
		// Three buttons at x -1 and y 0.8, 0 and -0.8.
		Buttons(page, -1f, "Continue", "#NextLevel", "Replay", "#Restart", "Select Level", "MenuLevelSelect");

		page = Page(menuObject.transform, "MenuEpisodeUnlocked", "MenuEpisodeSelect", true, true, 1);
		Buttons(page, -1f, "Continue", "MenuEpisodeSelect");
	}

	static Transform Page(Transform menuTransform, string name, string escape, bool keepTimeGoing, bool showLevel, int music) {
		// The "_h" suffix is what Program.PageButtons looks for.
		GameObject page = Child(menuTransform, name + "_h", Vector3.zero);
		MenuPage menuPage = page.AddComponent<MenuPage>();
		menuPage.switchToPageEscape = escape;
		menuPage.keepTimeGoing = keepTimeGoing;
		menuPage.showLevel = showLevel;
		menuPage.music = music;
		// Empty arrays rather than null, so loops over them run zero times.
		menuPage.smallCaptions = new int[0];
		menuPage.colors = new Color[0];
		// Every page starts hidden.
		page.SetActive(false);
		return page.transform;
	}

	/// <summary>
	/// A column of buttons from caption and target pairs, the first one at the top.
	/// </summary>
	static void Buttons(Transform page, float x, params string[] captionsAndTargets) {
		// The list must hold caption and target pairs; integer division counts them, and with a
		// spacing of 0.8 the column is centred on y 0, so 2 pairs give top 0.4.
		float top = .4f * (captionsAndTargets.Length / 2 - 1);
		for (int i = 0; i < captionsAndTargets.Length; i += 2)
			Button(page, captionsAndTargets[i], captionsAndTargets[i + 1], new Vector3(x, top - .8f * (i / 2), 0f));
	}

	static void Button(Transform page, string caption, string target, Vector3 position) {
		// Each button is a 2.6 by 0.6 box, 0.1 deep.
		GameObject button = Box(page, caption, position, new Vector3(2.6f, .6f, .1f));
		// InnerButton sits 0.05 in front, half the box's depth, toward the camera.
		Part(button.transform, "InnerButton", new Vector3(0f, 0f, -.05f));
		MenuButton menuButton = button.AddComponent<MenuButton>();
		menuButton.caption = caption;
		menuButton.switchToPage = target;
		// Only buttons captioned "Play" or "Continue" are marked preferred.
		menuButton.preferred = caption == "Play" || caption == "Continue";
	}

	static void Handle(Transform page, string name, float x, int no) {
		GameObject slider = Part(page, name, new Vector3(x, 0f, 0f));
		// The handle, not the slider, carries the HandleBehaviour, numbered by the caller.
		Part(slider.transform, "Handle", Vector3.zero).AddComponent<HandleBehaviour>().no = no;
	}

	static AudioClip Clip(string name) {
		// A clip of one sample on one channel at 44100 Hz, enough to give the sources a named
		// clip.
		return AudioClip.Create(name, 1, 1, 44100, false);
	}

	static GameObject Child(Transform parent, string name, Vector3 localPosition) {
		GameObject child = new GameObject(name);
		// The parent is set before the local position, so the position counts from the parent; set
		// the other way round, the world position would be kept instead.
		child.transform.parent = parent;
		child.transform.localPosition = localPosition;
		return child;
	}

	static GameObject Part(Transform parent, string name, Vector3 localPosition) {
		GameObject part = Child(parent, name, localPosition);
		// Every part gets a MeshRenderer, with no mesh or material assigned here.
		part.AddComponent<MeshRenderer>();
		return part;
	}

	static GameObject Box(Transform parent, string name, Vector3 localPosition, Vector3 size) {
		GameObject part = Part(parent, name, localPosition);
		part.AddComponent<BoxCollider>().size = size;
		return part;
	}

	/// <summary>
	/// A part that moves as a whole: a 2D body with a box to pick it by.
	/// </summary>
	static Transform Body(Transform prefabs, string name, Vector3 size) {
		GameObject part = Box(prefabs, name, Vector3.zero, size);
		part.AddComponent<Rigidbody2D>();
		return part.transform;
	}

	/// <summary>
	/// A free wheel: a 2D body whose sphere gives the transmission radius.
	/// </summary>
	static Transform Wheel(Transform prefabs, string name, float radius) {
		GameObject part = Part(prefabs, name, Vector3.zero);
		// The sphere's radius is the wheel's size; no box is added.
		part.AddComponent<SphereCollider>().radius = radius;
		part.AddComponent<Rigidbody2D>();
		return part.transform;
	}

	/// <summary>
	/// A part fixed in place whose Rotor turns on a hinge (fixed wheels, engine, jack); a rotor off
	/// the origin turns alone, one on it turns the whole part.
	/// </summary>
	static Transform Axled(Transform prefabs, string name, float radius, Vector3 rotorPosition) {
		GameObject part = Part(prefabs, name, Vector3.zero);
		part.AddComponent<SphereCollider>().radius = radius;
		GameObject rotor = Part(part.transform, "Rotor", rotorPosition);
		rotor.AddComponent<Rigidbody2D>();
		// The part itself has no body; only its Rotor child moves, turning on its hinge.
		rotor.AddComponent<HingeJoint2D>();
		return part.transform;
	}

	static Transform Door(Transform prefabs, string name, float radius) {
		Transform door = Axled(prefabs, name, radius, Vector3.zero);
		// The 3-long bar is centred 1.5 + radius out on the rotor so it starts at the wheel's
		// edge: with radius 1 its centre is at x 2.5 and it spans 1 to 4.
		GameObject bar = Box(door.Find("Rotor"), "Bar1_5", new Vector3(1.5f + radius, 0f, 0f), new Vector3(3f, .3f, .3f));
		bar.AddComponent<Rigidbody2D>();
		bar.AddComponent<HingeJoint2D>();
		// The bar carries both a hinge and a slider joint.
		bar.AddComponent<SliderJoint2D>();
		return door;
	}
}
