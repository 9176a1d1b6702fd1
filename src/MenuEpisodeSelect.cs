/*
 * Runs the episode selection page. Start widens the selector's row range and clones EpisodeLine
 * into one line per episode. It then places those lines in two columns of rowCount rows and sets
 * their fixed atlas cells. Each frame, Update maps a held pointer to an episode. RefreshGraphics
 * then moves the selector, reloads the decoration level if needed and recolours lines by lock
 * state. It also eases the decoration level toward a position chosen per episode. The chosen
 * episode and level live in MenuLevelSelect's static fields, which the level page reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuEpisodeSelect : MonoBehaviour {
	public const int maxEpisode = 7;
	public const int decorationLevelNo = 90;
	private int loadCnt;
	
	private int rowCount = 4;
	static float selectorMinX = -2.45f;
	static float selectorMaxX = 2.45f;
	float selectorMinY = 1.0400001f;
	float selectorMaxY = 0.20000005f;

	static float minMouseX = -0.95f;
	static float maxMouseX = 0.95f;
	static float minMouseY = 0.27199998f;
	static float maxMouseY = -0.028000012f;

	/// <summary>
	/// The setter ignores locked episodes. It then sets a starting level: 1 if level 10 is
	/// unlocked. Otherwise it picks the first uncompleted level from 1 to 10, or stays at 10 if all
	/// are completed. For example, with level 10 locked and levels 1–4 done, the result is level 5.
	/// </summary>
	int EpisodeNo {
		get {
			return MenuLevelSelect.episodeNo;
		}
		set {
			if (!GameManager.IsEpisodeLocked(value)) {
				MenuLevelSelect.episodeNo = value;
				MenuLevelSelect.episodeLevelNo = 10;
				if (GameManager.IsLevelLocked(MenuLevelSelect.LevelNo)) {
					for (int i = 1; i<=10; i++) {
						MenuLevelSelect.episodeLevelNo = i;
						if (!GameManager.IsLevelCompleted(MenuLevelSelect.LevelNo))
							break;
					}
				} else {
					MenuLevelSelect.episodeLevelNo = 1;
				}
			}
		}
	}
	
	void RefreshGraphics() {
		Transform selector = transform.Find( "Selector" ).transform;
		// Episodes fill columns of rowCount: episode 6 gives column 2, row 2.
		int episodeColumn = (EpisodeNo-1) / rowCount+1;
		int episodeRow = (EpisodeNo-1) % rowCount+1;
		// Dividing by 1f spreads two columns over the full width, so column 1 sits at selectorMinX
		// and column 2 at selectorMaxX.
		selector.localPosition = new Vector3(
			selectorMinX+(selectorMaxX-selectorMinX)*(episodeColumn-1)/1f,
			selectorMinY+(selectorMaxY-selectorMinY)*(episodeRow-1)/(rowCount-1f),
			selector.localPosition.z);
		// Scrolls the background detail texture with the selector position, scaled down by ten.
		transform.Find( "BackgroundPaper" ).GetComponent<Renderer>().material.SetTextureOffset("_Detail",new Vector2(selector.localPosition.x/10f,selector.localPosition.y/10f+.002f));

		// loadCnt counts loads. If the decoration level was not already loaded, the first refresh
		// loads it (loadCnt 1). The next refresh loads it once more (loadCnt 2), and after that it
		// stays.
		if (LevelManager.loadedLevelResourceNo!=decorationLevelNo || loadCnt==1) {
			if (ItemTypes.LevelTransform) {
				loadCnt++;
				ItemTypes.LevelTransform.gameObject.SetActive(false);
				LevelManager.LoadResourceLevel(decorationLevelNo);
				MenuPageSelect.SetCameraForMenu();
			}
		}

		int completedLevels = GameManager.CompletedLevels();
		Transform statusLine = transform.Find( "StatusLine" );
		// Digit atlas cell for a number n: the column steps .0625 every 32 values and the row is
		// -n/32. For example, 40 gives (.625, -1.25).
		statusLine.Find("OkNumber").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(.5625f+(completedLevels/32)*.0625f,-completedLevels/32f));
		for (int i = 0; i<maxEpisode; i++) {
			// The tick shows only when all ten levels of that episode are completed.
			Lines[i].Find("OkSymbol").gameObject.SetActive( GameManager.CompletedLevelsInEpisode(i+1)==10 );
			// Index i holds episode i+1. An episode is locked while the total completed count is
			// below its unlock limit.
			bool locked = (completedLevels < GameManager.episodeUnlockLimit[i]);
			Lines[i].Find("LockSymbol").gameObject.SetActive( locked );
			Lines[i].Find("LockNumber").gameObject.SetActive( locked );
			Color textColor = MenuLevelSelect.activeText;
			if (locked)
				textColor = MenuLevelSelect.disabledText;
			// Trial locking overrides the other colours with the faintest one.
			if (GameManager.IsEpisodeLockedTrial(i+1))
				textColor = MenuLevelSelect.disabledTrialText;
			Lines[i].Find("Name").GetComponent<Renderer>().material.color = textColor;
			Lines[i].Find("Number").GetComponent<Renderer>().material.color = textColor;
			Lines[i].Find("OkSymbol").GetComponent<Renderer>().material.color = textColor;
			Lines[i].Find("LockSymbol").GetComponent<Renderer>().material.color = textColor;
			Lines[i].Find("LockNumber").GetComponent<Renderer>().material.color = textColor;
		}

		if (ItemTypes.LevelTransform) {
			// Defaults to episode 1's framing. Each depth scales with the camera's current z.
			Vector3 decorationLevelPosition = new Vector3(.3f,5.8f,-1.2765957f*Camera.main.transform.position.z);
			if (EpisodeNo==1) {
				decorationLevelPosition = new Vector3(.3f,5.8f,-1.2765957f*Camera.main.transform.position.z);
			}
			if (EpisodeNo==2) {
				decorationLevelPosition = new Vector3(17f,7f,-1.4184396f*Camera.main.transform.position.z);
			}
			if (EpisodeNo==3) {
				decorationLevelPosition = new Vector3(-12f,14f,-2.1985815f*Camera.main.transform.position.z);
			}
			if (EpisodeNo==4) {
				decorationLevelPosition = new Vector3(-33f,1f,-2.5531914f*Camera.main.transform.position.z);
			}
			if (EpisodeNo==5) {
				decorationLevelPosition = new Vector3(-11f,2f,-2.4822695f*Camera.main.transform.position.z);
			}
			if (EpisodeNo==6) {
				decorationLevelPosition = new Vector3(-11f,-6f,-3.617021f*Camera.main.transform.position.z);
			}
			if (EpisodeNo==7) {
				decorationLevelPosition = new Vector3(18f,13f,-1.5602837f*Camera.main.transform.position.z);
			}
			
			// A zero vector marks "never placed", so the first frame snaps to the target instead
			// of sliding from the origin.
			if (this.decorationLevelPosition==Vector3.zero) {
				this.decorationLevelPosition = decorationLevelPosition;
			}
			// Closes 5% of the remaining gap each frame. After about 14 frames, roughly half the
			// gap remains (0.95^14 ≈ 0.49).
			this.decorationLevelPosition = this.decorationLevelPosition*.95f+decorationLevelPosition*.05f;
			ItemTypes.LevelTransform.localPosition = this.decorationLevelPosition;
			ItemTypes.LevelTransform.gameObject.SetActive(true);
		}
	}
	
	List<Transform> Lines = new List<Transform>();
	Vector3 decorationLevelPosition = Vector3.zero;
	void Start () {
		GameManager.JustLoadAndDoNothing();
		
		// Widens the row range by 18% at each end, and RefreshGraphics uses the widened range.
		// Here maxY-minY is -0.84, so minY becomes 1.1912 and maxY 0.0488.
		float gap = .18f;
		float minDistY = (selectorMaxY-selectorMinY);
		selectorMinY -= minDistY*gap;
		selectorMaxY += minDistY*gap;

		Transform statusLine = transform.Find( "StatusLine" );
		int completedLevels = GameManager.CompletedLevels();
		statusLine.Find("OkSymbol").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(5f/16f,31f/32f));
		int maxLevelNo = GameManager.MaxLevelNo();
		statusLine.Find("OkNumber").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(.5625f+(completedLevels/32)*.0625f,-completedLevels/32f));
		statusLine.Find("OkTotalNumber").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(.5625f+(maxLevelNo/32)*.0625f,-maxLevelNo/32f));
		statusLine.Find("OkSlash").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(5f/16f,14f/16f));

		// The scene line becomes episode 1, followed by maxEpisode-1 clones.
		Transform origLine = transform.Find( "EpisodeLine" );
		Lines.Add(origLine);
		for (int i = 0; i<maxEpisode-1; i++) {		
			Transform newLine = Instantiate(origLine);
			newLine.parent = transform;
			Lines.Add(newLine);
		}
		for (int j = 0; j<rowCount; j++) {
			for (int o = 0; o<2; o++) {
				// Fills columns first: o picks column 0 or 1 and j picks the row. Slot 7 (column
				// 1, row 3) is skipped because only seven episodes exist.
				int i = j+o*rowCount;
				if (i<maxEpisode) {
					Lines[i].localPosition = new Vector3(selectorMinX+(selectorMaxX-selectorMinX)*o,selectorMinY+(selectorMaxY-selectorMinY)*j/(rowCount-1f),0f);
					Lines[i].Find("Number").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(6f/16f+(i/32)*.0625f,-i/32f));
					Lines[i].Find("Name").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0f+(i/32)*.25f,-i/32f));
					Lines[i].Find("LockSymbol").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(5f/16f,15f/16f));
					Lines[i].Find("OkSymbol").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(5f/16f,31f/32f));
					int limit = GameManager.episodeUnlockLimit[i];
					// The lock number shows how many completed levels unlock this episode.
					Lines[i].Find("LockNumber").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(.5625f+(limit/32)*.0625f,-limit/32f));
				}
			}
		}
		RefreshGraphics();
		// These Physics2D settings are global, so they apply to every scene simulated afterwards.
		Physics2D.baumgarteScale = .2f;
		Physics2D.baumgarteTOIScale = .75f;
		Physics2D.positionIterations = 20;
		Physics2D.velocityIterations = 20;
	}

	void Update () {
		if (Input.GetMouseButton(0)) {
			// Both axes are scaled by 2/width, so x runs from -1 to 1 and y uses the same units,
			// centred on the screen's middle.
			float k = 2f/Screen.width;
			float x = Input.mousePosition.x*k-1f;
			float y = (Input.mousePosition.y-Screen.height/2f)*k;
			
			int episodeColumn = Mathf.FloorToInt( (x-minMouseX)/(maxMouseX-minMouseX)*2f )+1;
			// maxMouseY is below minMouseY, so the row number grows as the pointer moves down.
			int episodeRow = Mathf.FloorToInt( (y-minMouseY)/(maxMouseY-minMouseY)*rowCount )+1;
			// Same column-major layout as the drawing: column 2, row 3 gives episode 7.
			int episodeNo = episodeRow+(episodeColumn-1)*rowCount;

			// Rejects taps outside the 2×rowCount grid and the empty eighth slot.
			if (episodeColumn>=1 && episodeColumn<=2 && episodeRow>=1 && episodeRow<=rowCount && episodeNo<=maxEpisode) {
				// Compared before assigning, because the setter may refuse a locked episode.
				bool epiChanged = (EpisodeNo!=episodeNo);
				EpisodeNo = episodeNo;
				if (epiChanged) {
					GameManager.SaveAchievements();
				}
			}
		}
		// Runs every frame, even without input, so the easing of the decoration level keeps
		// advancing.
		RefreshGraphics();
	}
}
