using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The menu's controller, on the menu object whose children are the pages (named NAME_h). A page
/// is chosen by setting targetPage, and the next Update shows it. Targets starting with # are
/// actions; "#Play" is the state of playing a level, with no page shown.
/// </summary>
public class MenuPageSelect : MonoBehaviour {
	public enum SoundFxType { JackPop }

	public static MenuPageSelect menu;
	public static float volumeMusic = 1f;
	public static float volumeFx = 1f;
	public static float playTime;
	public static int playMovesCount;
	public static float playFinishTime;
	public static Vector3 playFinalPosition;

	public string currentPage = string.Empty;
	public string targetPage = "MenuMain";
	/// <summary>
	/// True while the level in the scene is one that the menus loaded (previews, decoration);
	/// a play action's load clears it.
	/// </summary>
	public bool loading = true;
	public Transform cameraRelatedTransform;
	public int selectedLevel;

	public AudioSource musicSource;
	public AudioSource fxSource;
	public AudioSource jackSpinSource;
	// Index is a page's music field; playMusic is the one used while playing.
	public AudioClip[] musicClips;
	public int playMusic;
	public AudioClip jackPopClip;
	public AudioClip jackSpinClip;
	// Local positions of the camera rig (the main camera's parent).
	public Vector3 menuCameraPosition = new Vector3(0f, 5f, -12f);
	public Vector3 playCameraPosition = new Vector3(0f, 5f, -12f);

	List<MenuButton> buttons = new List<MenuButton>();
	bool jackSpinAsked;

	public static string CurrentPage {
		get {
			return menu.currentPage;
		}
	}

	public static void AddButton(MenuButton button) {
		menu.buttons.Add(button);
	}

	/// <summary>
	/// Frame time that ignores the time scale, so the menus animate while the game is paused.
	/// </summary>
	public static float DeltaTime() {
		return Time.unscaledDeltaTime;
	}

	/// <summary>
	/// Page switch asked by the level while playing; it is ignored elsewhere, so a jack popping in
	/// a menu preview does not leave the menu.
	/// </summary>
	public static void SetTargetPage(string page) {
		if (menu.currentPage != "#Play")
			return;
		if (page == "MenuLevelCompleted" && GameManager.EpisodeUnlocked())
			page = "MenuEpisodeUnlocked";
		menu.targetPage = page;
	}

	/// <summary>
	/// Called after each load the menus make: marks the level as the menus' and puts the camera
	/// where the menus expect it.
	/// </summary>
	public static void SetCameraForMenu() {
		menu.loading = true;
		Camera.main.transform.parent.localPosition = menu.menuCameraPosition;
	}

	public static void PlaySoundFx(SoundFxType type) {
		// The menus' own loads pop their jacks at once; only a played pop is heard.
		if (menu.loading)
			return;
		if (type == SoundFxType.JackPop) {
			menu.fxSource.volume = volumeFx;
			menu.fxSource.PlayOneShot(menu.jackPopClip);
		}
	}

	public static void SetJackSpinSound(bool on) {
		AudioSource source = menu.jackSpinSource;
		on = on && menu.currentPage == "#Play";
		menu.jackSpinAsked = on;
		if (on && !source.isPlaying) {
			source.clip = menu.jackSpinClip;
			source.loop = true;
			source.volume = volumeFx;
			source.Play();
		} else if (!on && source.isPlaying) {
			source.Stop();
		}
	}

	void Start () {
		menu = this;
	}

	void Update () {
		if (string.IsNullOrEmpty(targetPage))
			targetPage = currentPage;
		if (targetPage != currentPage) {
			SwitchTo(targetPage);
		} else if (currentPage == "#Play") {
			if (!Level.level.finished)
				playTime += Time.deltaTime;
			if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
				targetPage = "MenuPause";
		}
		musicSource.volume = volumeMusic;
		fxSource.volume = volumeFx;
		jackSpinSource.volume = volumeFx;
		// The spin loop stops when no jack asked for it since the last frame, as after its level
		// was unloaded.
		if (!jackSpinAsked)
			SetJackSpinSound(false);
		jackSpinAsked = false;
	}

	void SwitchTo(string page) {
		if (page == "#Play") {
			int levelNo = MenuLevelSelect.MapLevel(MenuLevelSelect.LevelNo);
			PlayLevel(loading || LevelManager.loadedLevelResourceNo != levelNo || Level.level.finished);
		} else if (page == "#Restart") {
			PlayLevel(true);
		} else if (page == "#NextLevel") {
			MenuLevelSelect.NextLevel();
			PlayLevel(true);
		} else if (page == "#ResetGame") {
			GameManager.ResetGame();
			ShowPage("MenuMain");
		} else if (page == "#FullVersion") {
			GameManager.GetFullVersion();
			targetPage = currentPage;
		} else if (page == "#Exit") {
			Application.Quit();
			targetPage = currentPage;
		} else if (page.StartsWith("#")) {
			targetPage = currentPage;
		} else {
			ShowPage(page);
		}
	}

	/// <summary>
	/// Plays the selected level; reload false resumes the level in the scene as it is.
	/// </summary>
	void PlayLevel(bool reload) {
		if (reload) {
			loading = false;
			LevelManager.LoadResourceLevel(MenuLevelSelect.MapLevel(MenuLevelSelect.LevelNo));
			playTime = 0f;
			playMovesCount = 0;
			Camera.main.transform.parent.localPosition = playCameraPosition;
		}
		ItemTypes.ResetPosition();
		ShowPage("#Play");
	}

	void ShowPage(string page) {
		currentPage = page;
		targetPage = page;
		MenuPage shown = null;
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			MenuPage menuPage = child.GetComponent<MenuPage>();
			if (menuPage == null)
				continue;
			child.gameObject.SetActive(child.name == page + "_h");
			if (child.name == page + "_h")
				shown = menuPage;
		}
		for (int i = 0; i < buttons.Count; i++)
			buttons[i].Reset();

		bool keepTimeGoing = true;
		bool showLevel = true;
		int music = playMusic;
		if (shown != null) {
			keepTimeGoing = shown.keepTimeGoing;
			showLevel = shown.showLevel;
			music = shown.music;
		}
		Time.timeScale = keepTimeGoing ? 1f : 0f;
		ItemTypes.SetActivePlayTime(showLevel);
		if (page != "#Play")
			SetJackSpinSound(false);
		if (music >= 0 && music < musicClips.Length && (musicSource.clip != musicClips[music] || !musicSource.isPlaying)) {
			musicSource.clip = musicClips[music];
			musicSource.loop = true;
			musicSource.volume = volumeMusic;
			musicSource.Play();
		}
		if (page == "MenuLevelSelect")
			MenuLevelSelect.RefreshGraphicsStatic();
	}
}
