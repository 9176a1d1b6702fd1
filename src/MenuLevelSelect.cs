/*
 * Runs the level list for the current episode. episodeNo and episodeLevelNo are static, so other
 * pages and NextLevel share them. LevelNo combines them as (episode-1)*10+index. Start registers
 * the single instance and builds ten rows. Update picks an unlocked row under the pointer.
 * RefreshGraphics moves the selector and publishes selectedLevel to the parent MenuPageSelect. It
 * also reloads the preview level when the selection changes and updates each row's cells and
 * colours. MapLevel turns menu numbers into resource level numbers.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuLevelSelect : MonoBehaviour {
	private static MenuLevelSelect levelSelect;
	
	public static Color activeText = new Color(1f,1f,1f,1f);
	public static Color disabledText = new Color(1f,1f,1f,.6f);
	public static Color disabledTrialText = new Color(1f,1f,1f,.3f);
	
	const int maxLevelNo = 10;
	
	public static int episodeNo = 1;
	public static int episodeLevelNo = 1;
	/// <summary>
	/// For example, setting 23 gives episodeNo (22/10)+1 = 3 and episodeLevelNo 23-20 = 3, and
	/// reading then returns 23.
	/// </summary>
	public static int LevelNo {
		get {
			return (episodeNo-1)*maxLevelNo+episodeLevelNo;
		}
		set {
			episodeNo = (value-1)/maxLevelNo+1;
			episodeLevelNo = value-maxLevelNo*(episodeNo-1);
		}
	}
	
	static float minMouseX = -0.95f;
	static float maxMouseX = -0.09f;
	static float minMouseY = .30f;
	static float maxMouseY = -0.46f;
	static float selectorMinY = 1.37f;
	static float selectorMaxY = -2.1f;
	static float detailX = .67f;
	static float detailMinY = .727f;
	static float detailMaxY = .032f;

	/// <summary>
	/// Moving past level 10 wraps to the next episode, and past the last episode back to episode 1.
	/// Only at that wrap, after a new completion, does it jump ahead to the next uncompleted level.
	/// That search wraps past MaxLevelNo and stops if it returns to the start. levelSelect must
	/// already be set by Start.
	/// </summary>
	public static void NextLevel() {
		episodeLevelNo++;
		if (episodeLevelNo>maxLevelNo) {
			episodeLevelNo = 1;
			episodeNo++;
			if (episodeNo>MenuEpisodeSelect.maxEpisode) {
				episodeNo = 1;
			}
			if (GameManager.newlyCompleted==true && GameManager.IsLevelCompleted(LevelNo)) {
				// find next level that is not completed
				int newLevelNo = LevelNo+1;
				while(newLevelNo!=LevelNo && GameManager.IsLevelCompleted(newLevelNo)) {
					newLevelNo++;
					if (newLevelNo>GameManager.MaxLevelNo() && newLevelNo>LevelNo) {
						newLevelNo = 1;
					}
				}
				LevelNo = newLevelNo;
			}
		}
		levelSelect.RefreshGraphics();
	}

	/// <summary>
	/// Skips the refresh when the level page does not exist or is hidden.
	/// </summary>
	public static void RefreshGraphicsStatic() {
		if (levelSelect && levelSelect.gameObject.activeSelf)
			levelSelect.RefreshGraphics();
	}
	
	void RefreshGraphics() {
		Transform selector = transform.Find( "Selector" ).transform;
		selector.localPosition = new Vector3(
			selector.localPosition.x,
			selectorMinY+(selectorMaxY-selectorMinY)*(episodeLevelNo-1)/9f,
			selector.localPosition.z);
		transform.Find( "BackgroundPaper" ).GetComponent<Renderer>().material.SetTextureOffset("_Detail",new Vector2(selector.localPosition.x-.258f,selector.localPosition.y/10f));

		int oldLevelNo = GetComponentInParent<MenuPageSelect>().selectedLevel;
		int newLevelNo = (episodeNo-1)*maxLevelNo+episodeLevelNo;
		GetComponentInParent<MenuPageSelect>().selectedLevel = newLevelNo;

		// A z mismatch also forces a reload. Since levelPosition starts with z 20, the first
		// refresh reloads unless the transform is already at that depth.
		if ( oldLevelNo!=newLevelNo || levelPosition.z!=ItemTypes.LevelTransform.localPosition.z) {
			if (GameManager.IsLevelLocked(newLevelNo)) {
				ItemTypes.LevelTransform.gameObject.SetActive(false);
			} else {
				ItemTypes.LevelTransform.gameObject.SetActive(false);
				LevelManager.LoadResourceLevel(MapLevel(newLevelNo));
				MenuPageSelect.SetCameraForMenu();
				float margin = .05f;
				// Fits the whole level into the preview rectangle, shrunk by the margin on every
				// side. The result is cached, so the line below reapplies it every frame.
				levelPosition = Level.level.CamPos4WholeLevelPip(new Vector2(-.009592304f+margin,.322542f-margin), new Vector2(.9376499f-margin,-.2721823f+margin));
				MenuPageSelect.SetCameraForMenu();
				ItemTypes.LevelTransform.gameObject.SetActive(true);
			}
		}
		ItemTypes.LevelTransform.localPosition = levelPosition;
		
		for (int i = 0; i<maxLevelNo; i++) {
			int curLevelNo = (episodeNo-1)*maxLevelNo+i+1;
			int realLevelNo = MapLevel(curLevelNo);
			Color curColor = activeText;
			// Names are looked up by resource level, while numbers use the menu position.
			Lines[i].Find("Name").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(1f/4f+(realLevelNo-1)/32*1f/4f,-(realLevelNo-1f)/32f));
			Lines[i].Find("Number").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(1f/16f+(curLevelNo-1)/32*1f/16f,-(curLevelNo-1f)/32f));
			if (GameManager.testMode) {
				Lines[i].Find("NumberOrig").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(1f/16f+(realLevelNo-1)/32*1f/16f,-(realLevelNo-1f)/32f));
			} else {
				// Default cell 129; cell 130 means completed and cell 131 means locked. For
				// example, cell 130 gives x = 1/16+4/16 = 5/16 and y = -129/32.
				int symbolCell = 129;
				if ( GameManager.IsLevelCompleted(curLevelNo) ) {
					symbolCell = 130;
				} else if (GameManager.IsLevelLocked(curLevelNo)) {
					symbolCell = 131;
					if (GameManager.IsLevelLockedTrial(curLevelNo)) {
						curColor = disabledTrialText;
					} else {
						curColor = disabledText;
					}
				}
				// Trial locking forces the lock symbol even on a completed level.
				if (GameManager.IsLevelLockedTrial(curLevelNo)) {
					symbolCell = 131;
				}						
				Lines[i].Find("NumberOrig").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(1f/16f+(symbolCell-1)/32*1f/16f,-(symbolCell-1f)/32f));
			}
			Lines[i].Find("Name").GetComponent<Renderer>().material.color = curColor;
			Lines[i].Find("Number").GetComponent<Renderer>().material.color = curColor;
			Lines[i].Find("NumberOrig").GetComponent<Renderer>().material.color = curColor;
		}
	}
	
	List<Transform> Lines = new List<Transform>();
	Vector3 levelPosition = new Vector3(0f,0f,20f);
	void Start () {
		levelSelect = this;
		
		Transform origLine = transform.Find( "LevelLine" );
		Lines.Add(origLine);
		for (int i = 0; i<9; i++) {		
			Transform newLine = Instantiate(origLine);
			newLine.parent = transform;
			Lines.Add(newLine);
		}
		
		for (int i = 0; i<maxLevelNo; i++) {
			// Uses the same formula as the selector, so the selector lines up with each row.
			Lines[i].localPosition = new Vector3(0f,selectorMinY+(selectorMaxY-selectorMinY)*i/9f,0f);
		}
		RefreshGraphics();
	}
	
	void Update () {
		if (Input.GetMouseButton(0)) {
			float k = 2f/Screen.width;
			float x = Input.mousePosition.x*k-1f;
			float y = (Input.mousePosition.y-Screen.height/2f)*k;
			
			if (x>minMouseX && x<maxMouseX) {
				int levelNo = Mathf.FloorToInt( (y-minMouseY)/(maxMouseY-minMouseY)*maxLevelNo )+1;
				// Locked levels cannot be picked. Achievements are saved on every frame that the
				// pointer is held over a valid row.
				if (levelNo>=1 && levelNo<=maxLevelNo && !GameManager.IsLevelLocked((episodeNo-1)*maxLevelNo+levelNo)) {
					episodeLevelNo = levelNo;
					GameManager.SaveAchievements();
				}
			}
		}
		RefreshGraphics();
	}
	
	static int[] levelSequence = new int[] { 
1,
2,
4,
7,
10,
12,
5,
20,
11,
34,
49,
38,
8,
21,
37,
27,
50,
53,
31,
24,
25,
26,
29,
30,
32,
63,
43,
45,
46,
59,
17,
33,
9,
22,
23,
16,
39,
14,
47,
15,
40,
13,
55,
61,
18,
35,
52,
60,
44,
54,
51,
41,
42,
57,
58,
19,
62,
28,
48,
36,
66,
77,
89,
87,
86,
67,
85,
79,
80,
70,
69,
75,
68,
84,
83,
88,
71,
72,
78,
76
	};
	
	/// <summary>
	/// levelSequence has 80 entries, for menu levels 1 to 80. Numbers above 80 pass through
	/// unchanged, so 81 maps to 81.
	/// </summary>
	public static int MapLevel(int level) {
		if (level>80)
			return level;
		return levelSequence[level-1];
	}
}
