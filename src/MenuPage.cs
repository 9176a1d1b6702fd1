/*
 * Holds per-page settings that other menu code reads. Start sets the atlas row for each
 * SmallCaption_i child from smallCaptions. Update sends the Menu and Escape keys to the pages
 * named in switchToPageMenu and switchToPageEscape by writing MenuPageSelect.menu.targetPage.
 */
using UnityEngine;

public class MenuPage : MonoBehaviour {
	public int pageNo;
	public string switchToPageMenu;
	public string switchToPageEscape;
	public int music;
	public bool menuBorder;
	public bool showLevel;
	public bool keepTimeGoing;
	public bool cameraRelated;
	public int mainCaption = -1;
	public bool keepLastMenuVisible;
	public bool defaultParticle = true;
	public bool defaultBackground = true;
	public bool defaultLight = true;
	public int[] smallCaptions;
	public Color[] colors;

	void  Start () {
		for (int i = 0; i<smallCaptions.Length; i++) {
			// A child named SmallCaption_i must exist for every entry. Value n selects the atlas
			// row -n/16.
			transform.Find( "SmallCaption_"+i ).GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0f,-smallCaptions[i]/16f));
		}
	}
	
	void  Update () {
		if(Input.GetKeyDown(KeyCode.Menu))
			MenuPageSelect.menu.targetPage = switchToPageMenu;
		if(Input.GetKeyDown(KeyCode.Escape))
			MenuPageSelect.menu.targetPage = switchToPageEscape;
	}
}
