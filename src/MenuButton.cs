/*
 * Animates and handles one menu button. Init runs once, from Start or the first Update, and finds
 * the MenuPage above the button. It also sets the inner button's caption cell and colours and
 * registers the button with MenuPageSelect. Update eases the inner button down or up each frame.
 * The mouse handlers set the state it eases toward and, on release, ask MenuPageSelect to change
 * page.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {
	public string switchToPage;
	public string caption;
	public bool preferred;
	private MenuPage page;
	
	Vector3 oldPos;

	Vector3 upPos;
	Vector3 downPos;
	bool initialized;
	Transform innerButton;
	
	/// <summary>
	/// Captions sit in a two-column atlas of eight rows each. For example, "Yes" gives (.5, .125),
	/// so Init sets offset (.9,.88)-(.5,.125) = (.4,.755). Any caption not listed falls back to the
	/// "Play" cell.
	/// </summary>
	static Vector2 GetTextOffset(string str) {
		if (str=="Play")
			return new Vector2(0f,0f);
		if (str=="Options")
			return new Vector2(0f,1f/8f);
		if (str=="Main Menu")
			return new Vector2(0f,2f/8f);
		if (str=="Exit")
			return new Vector2(0f,3f/8f);
		if (str=="Continue")
			return new Vector2(0f,4f/8f);
		if (str=="Restart Level")
			return new Vector2(0f,5f/8f);
		if (str=="Select Level")
			return new Vector2(0f,6f/8f);
		if (str=="Replay")
			return new Vector2(0f,7f/8f);
		if (str=="Reset Game")
			return new Vector2(.5f,0f/8f);
		if (str=="Yes")
			return new Vector2(.5f,1f/8f);
		if (str=="No")
			return new Vector2(.5f,2f/8f);
		if (str=="Select Episode")
			return new Vector2(.5f,3f/8f);
		if (str=="About")
			return new Vector2(.5f,4f/8f);
		if (str=="Rate")
			return new Vector2(.5f,5f/8f);
		if (str=="Back")
			return new Vector2(.5f,6f/8f);
		if (str=="Get the Full Version")
			return new Vector2(.5f,7f/8f);
		return new Vector2(0f,0f);
	}
	
	void Init() {
		// Both Start and Update call Init, so this guard makes the setup and the AddButton
		// registration happen only once.
		if (initialized)
			return;

		int protection = 0;
		Transform curTrans = transform;
		// Climbs at most five parents looking for a MenuPage, because OnMouseDown and OnMouseUp
		// compare against that page's name.
		while (curTrans && !curTrans.gameObject.GetComponent(typeof(MenuPage)) && curTrans!=curTrans.parent && protection++<5) {
			curTrans = curTrans.parent;
		}
		page = (MenuPage)curTrans.gameObject.GetComponent(typeof(MenuPage));
		
		innerButton = transform.Find( "InnerButton" );
		if (innerButton != null) {
			upPos = innerButton.localPosition;
			// The pressed position is 0.14 below the rest position in local space.
			downPos = new Vector3(upPos.x,upPos.y-.14f,upPos.z);
			innerButton.GetComponent<Renderer>().material.SetTextureOffset("_Detail",new Vector2(.9f,.88f)-GetTextOffset(caption));
			innerButton.GetComponent<Renderer>().material.SetTextureScale("_Detail",new Vector2(.7f,.14f));
		}
		// Clears any press state before the button is first shown.
		Reset();

		if (!preferred) {
			GetComponent<Renderer>().material.color = new Color(1f,.4f,0f);
			innerButton.GetComponent<Renderer>().material.color = new Color(.5f,.38f,.3f);
		} else {
			GetComponent<Renderer>().material.color = new Color(1f,.6f,0f);
		}

		initialized = true;

		MenuPageSelect.AddButton(this);
	}
	
	public void Reset() {
		if (innerButton != null) {
			animPos = 0f;
			state = 0;
		}
	}

	void Start() {
		Init();
	}
	
	/// <summary>
	/// Press and release durations, in the same units as MenuPageSelect.DeltaTime.
	/// </summary>
	float pressTime = .07f;
	float unpressTime = .07f;
	float animPos;
	int state;
	
	public int episodeNo = -1;

	void Update () {
		Init();

		if (innerButton != null) {
			if (state==0) {
				animPos -= MenuPageSelect.DeltaTime()/unpressTime;
				if (animPos<0f)
					animPos = 0f;
			} else if (state==1) {
				animPos += MenuPageSelect.DeltaTime()/pressTime;
				if (animPos>1f)
					animPos = 1f;
			}
			// Uses ease-out 1-(1-a)². For example, animPos .5 already covers .75 of the travel.
			innerButton.localPosition = upPos+(downPos-upPos)*(1f-(1f-animPos)*(1f-animPos));
		}
	}
	
	void  OnMouseDown () {
		// Reacts only when the owning page is named after the current page with "_h" appended. For
		// example, currentPage "Main" matches a page named "Main_h".
		if (MenuPageSelect.menu.currentPage+"_h" == page.name) {
			state = 1;
		}
	}
	
	void  OnMouseUp () {
		// state is still 1 only if the press began on this button and the pointer never left it.
		if (state==1 && MenuPageSelect.menu.currentPage+"_h" == page.name) {
			if (switchToPage=="#Rate") {
				Application.OpenURL("http://play.google.com/store/apps/details?id="+Application.bundleIdentifier);
			} else {
				MenuPageSelect.menu.targetPage = switchToPage;
			}
			// -1 means the button selects no episode.
			if (episodeNo != -1) {
				MenuLevelSelect.episodeNo = episodeNo;
			}
		}
	}

	void  OnMouseExit () {
		// Dropping to state 0 cancels the press, so the following OnMouseUp does nothing.
		state = 0;
	}
}
