/*
 * Runs an in-game level editor drawn with Unity's immediate-mode GUI. Start creates a LevelManager
 * rooted at a platform-dependent folder and stores this instance in the static menu field. Update
 * handles keyboard shortcuts and camera panning, and OnGUI draws either a small toggle or the full
 * panel, which hands off to a File, Edit, Add or Debug page chosen by menuPage. Almost every edit
 * writes straight into the shared static Level.level and its selectedItem, so each page checks
 * them for null first. The mouse mode picked in the toolbar is pushed to Level.level on every GUI
 * pass.
 */
using UnityEngine;
using System;

public class EditMenu : MonoBehaviour {
	/// <summary>
	/// Index into menuPageStrings: 0 File, 1 Edit, 2 Add, 3 Debug; FullEditGui picks the page to
	/// draw from it.
	/// </summary>
	private int menuPage;

	private bool showFullMenu = true;
	/// <summary>
	/// Index into both mouseModeStrings and mouseModes, so those two arrays must keep the same
	/// length and order; the default 1 selects Move.
	/// </summary>
	private int mouseMode = 1;
	private string[] menuPageStrings = {"File", "Edit", "Add", "Debug"};
	private string[] mouseModeStrings = {"Sel", "Mov", "Rot", "Del"};
	/// <summary>
	/// Parallel to mouseModeStrings; FullEditGui maps the toolbar index through this array into
	/// Level.level.mouseMode.
	/// </summary>
	private Level.MouseModes[] mouseModes = {Level.MouseModes.Select, Level.MouseModes.Move, Level.MouseModes.Rotate, Level.MouseModes.Delete};
	private string fileName = "test";

	public bool editMode = true;
	public bool testMode;
	
	private Vector2 levelsScrollViewVector = Vector2.zero;
	
	private LevelManager levelManager;
	
	/// <summary>
	/// Set in Start, so it stays null until the first EditMenu has started; EditMode reads it.
	/// </summary>
	public static EditMenu menu;

	/// <summary>
	/// Last text shown in each position field of the Edit page; EditingMenu compares it with the
	/// live coordinate to decide whether the field is editable, and the same value is restored when
	/// nothing is selected.
	/// </summary>
	private string oldX = "123456";
	private string oldY = "123456";
	private string oldZ = "123456";

	void Start () {
		// The level folder comes from GetLevelPath, so on Android it lives in persistent storage
		// rather than beside the game data.
		levelManager = new LevelManager(GetLevelPath());
		
		menu = this;
		// Copies this component's inspector flag into the global GameManager setting once, at
		// start-up only.
		GameManager.testMode = testMode;
	}
	
	void Update () {
		// Moves the camera's parent, so Camera.main must have one. Horizontal and Vertical pan at
		// 3 units per second with inverted sign, and the scroll wheel moves 10 units per wheel
		// step along local z without deltaTime scaling.
		Camera.main.transform.parent.Translate(new Vector3(-3f * Time.deltaTime * Input.GetAxis("Horizontal"), -3f * Time.deltaTime * Input.GetAxis("Vertical"),10f * Input.GetAxis("Mouse ScrollWheel")));
		
		if(Input.GetKeyDown("m") || Input.GetKeyDown(KeyCode.Menu)) {
			showFullMenu = !showFullMenu;
		}
		
		// Space flips between Edit (1) and Add (2); from File or Debug it always jumps to Edit.
		if(Input.GetKeyDown("space")) {
			if(menuPage == 1) {
				menuPage = 2;
			} else {
				menuPage = 1;
			}
		}
		
		// Z snaps the selected item's x and y to a 0.1 grid and keeps z, e.g. x 1.234 gives
		// Round(12.34) = 12, then 1.2.
		if(Input.GetKeyDown("z")) {
			if(Level.level != null && Level.level.selectedItem != null) {
				Level.level.selectedItem.transform.position = new Vector3(Mathf.Round(10f * Level.level.selectedItem.transform.position.x) / 10f,
					Mathf.Round(10f * Level.level.selectedItem.transform.position.y) / 10f,
					Level.level.selectedItem.transform.position.z);
			}
		}

		if (Input.GetKeyDown("q"))
		{
			if (Level.level != null)
			{
				// Q freezes both position and rotation unless both are already frozen, in which
				// case it clears both. Trace: (true, false) gives !(false) = true, so both become
				// true; (true, true) gives false for both.
				Level.level.freezePosition = !(Level.level.freezePosition && Level.level.freezeRotation);
				Level.level.freezeRotation = Level.level.freezePosition;
			}
		}
	}
	
	void FixedUpdate() {
		// Touch input and camera control refresh only while editing, or while the play page is
		// shown with a positive playTime.
		if((MenuPageSelect.CurrentPage == "#Play" && MenuPageSelect.playTime > 0f) || editMode) {
			MyInput.Refresh();
			MyInput.UpdateCamera();
		}
	}
	
	/// <summary>
	/// Returns false before any EditMenu has run Start, otherwise that instance's editMode flag.
	/// </summary>
	public static bool EditMode()
	{
		if (menu == null)
			return false;

		return menu.editMode;
	}

	void MinimizedEditGui() {
		// The empty box sits under the toggle's rectangle to give it a background.
		GUI.Box(new Rect(10, 10, 60, 20), string.Empty);
		showFullMenu = GUI.Toggle (new Rect (10, 10, 60, 20), showFullMenu, "Menu");
	}
	
	/// <summary>
	/// Elsewhere the folder is a "Levels" sibling of dataPath: the last path segment is cut at
	/// whichever separator comes last, e.g. "C:/Game/Assets" becomes "C:/Game/Levels".
	/// </summary>
	private String GetLevelPath() {
		string path = Application.dataPath;
		if(Application.platform == RuntimePlatform.Android) {
			path = Application.persistentDataPath;
		} else {
			int lastIndex = Mathf.Max(path.LastIndexOf("\\"), path.LastIndexOf("/"));
			path = path.Substring(0, lastIndex);
			path += "/Levels";
		}
		return path;
	}
	
	private void ResetCameraPosition() {
		Camera.main.transform.parent.localPosition = new Vector3(0f, 5f, -12f);
	}
	
	private void FileMenu() {
		if(levelManager != null) {
			// Level buttons per grid row; the content height rounds the row count up, e.g. 11
			// levels gives (11 + 4) / 5 = 3 rows, 75 pixels, and the 110-pixel view scrolls once
			// there are more than four rows.
			int width = 5;
			levelsScrollViewVector = GUI.BeginScrollView(new Rect(20, 70, 620f, 110f), levelsScrollViewVector, new Rect(20, 70, 600f, 25 * ((levelManager.Count + width - 1) / width)));
			levelManager.CurrentLevel = GUI.SelectionGrid(new Rect(20, 70, 600f, 25 * ((levelManager.Count + width - 1) / width)), levelManager.CurrentLevel, levelManager.GetGuiStrings(), width);
			GUI.EndScrollView();
			
			// The same file name text feeds both the Add and the Rename buttons.
			fileName = GUI.TextField(new Rect(20, 190f, 150f, 20f), fileName);
			if(GUI.Button(new Rect(180f, 190f, 80f, 20f), "Add")) {
				levelManager.AddFileName(fileName);
			}
			
			// GUI.enabled carries over to every later control until reset, so each button's
			// enabled state is set just before it is drawn.
			GUI.enabled = levelManager.CanMoveToPrev();
			if(GUI.Button(new Rect(370f, 190f, 40f, 20f), "<<<")) {
				levelManager.MoveToPrev();
			}
			
			GUI.enabled = levelManager.CanMoveToNext();
			if(GUI.Button(new Rect(420f, 190f, 40f, 20f), ">>>")) {
				levelManager.MoveToNext();
			}
			
			GUI.enabled = levelManager.GetCurrentLevelInfo() != null;
			if(GUI.Button(new Rect(470f, 190f, 80f, 20f), "Remove")) {
				levelManager.RemoveLevel();
			}
			
			// Drawn while the Remove button's enabled state still holds, so Rename is clickable
			// only when a current level info exists.
			if(GUI.Button(new Rect(270f,190f,80f,20f), "Rename")) {
				levelManager.RenameLevel(fileName);
			}
			
			// Re-enabled so the publish and stats buttons never depend on the level selection.
			GUI.enabled = true;
			if(GUI.Button(new Rect(570,190f,60f,20f), "Publish")) {
				levelManager.Publish(GameManager.BuildType.Full);
			}
			
		if(GUI.Button(new Rect(630,190f,40f,20f), "Demo")) {
				levelManager.Publish(GameManager.BuildType.Demo);
			}
			
			if(GUI.Button(new Rect(670,190f,60f,20f), "Preview")) {
				levelManager.Publish(GameManager.BuildType.Preview);
			}
			
			if(GUI.Button(new Rect(780,190f,80f,20f), "Stats")) {
				levelManager.Stats();
			}
		}

		// The level comment is editable whenever a level exists, even without a LevelManager.
		if(Level.level != null) {
			Level.level.comment = GUI.TextArea(new Rect(650, 70, 250, 100), Level.level.comment);
		}
	}
	
	/// <summary>
	/// Shows only the controls that the selected item's capability flags turn on, writing each
	/// field straight back into the item every GUI pass.
	/// </summary>
	void EditingMenu() {
		if(Level.level != null) {
			if(Level.level.selectedItem != null) {
				GUI.Label(new Rect(20f, 60f, 130f, 20f), "Rotation " + Serializer.SerializeFloat(Level.level.selectedItem.RotationZ));
			}
			
			if(Level.level.selectedItem != null && Level.level.selectedItem.withRotableOption) {
				Level.level.selectedItem.isRotatable = GUI.Toggle(new Rect(150f, 60f, 80f, 20f), Level.level.selectedItem.isRotatable, "Rotable");
			}

			if (Level.level.selectedItem != null && Level.level.selectedItem.withRotationLimit)
			{
				Level.level.selectedItem.isLimitedRotation = GUI.Toggle(new Rect(20f, 110f, 100f, 20f), Level.level.selectedItem.isLimitedRotation, "Rotation limit");
				// Swaps the two rotation limits in place.
				if (GUI.Button(new Rect(120f, 110f, 40f, 20f), "<->"))
				{
					float temp = Level.level.selectedItem.minRotatitonLimit;
					Level.level.selectedItem.minRotatitonLimit = Level.level.selectedItem.maxRotatitonLimit;
					Level.level.selectedItem.maxRotatitonLimit = temp;
				}

				// The label shows the stored limit; clicking captures the item's current RotationZ
				// as the new limit.
				if (GUI.Button(new Rect(20f, 130f, 140f, 20f), "Min: " + Level.level.selectedItem.minRotatitonLimit))
				{
					Level.level.selectedItem.minRotatitonLimit = Level.level.selectedItem.RotationZ;
				}
				if (GUI.Button(new Rect(20f, 150f, 140f, 20f), "Max: " + Level.level.selectedItem.maxRotatitonLimit))
				{
					Level.level.selectedItem.maxRotatitonLimit = Level.level.selectedItem.RotationZ;
				}
			}

			if(Level.level.selectedItem != null && Level.level.selectedItem.withTransmissionGroups) {
				GUI.Label(new Rect(170f, 110f, 90f, 20f), "Transmission group");
				Level.level.selectedItem.TransmissionGroup = GUI.TextField(new Rect(170f, 130f, 50f, 20f), Level.level.selectedItem.TransmissionGroup);

				if(Level.level.selectedItem.transmissionType == WheelItemBehaviour.TransmissionType.Rotation) {
					GUI.Label(new Rect(170f, 150f, 90f, 20f), "Tr. direction");
					// The text is parsed with the two-argument overload and the current value,
					// unlike the position fields, which rely on try/catch.
					Level.level.selectedItem.transmissionDirection = Serializer.UnserializeFloat(GUI.TextField(new Rect(170f, 170f, 90f, 20f), Serializer.SerializeFloat(Level.level.selectedItem.transmissionDirection)), Level.level.selectedItem.transmissionDirection);
				}

				if(Level.level.selectedItem.transmissionType == WheelItemBehaviour.TransmissionType.Movement) {
					GUI.Label(new Rect(170f, 150f, 20f, 20f), "x");
					GUI.Label(new Rect(170f, 170f, 20f, 20f), "y");
					float x = Serializer.UnserializeFloat(GUI.TextField(new Rect(190f, 150f, 70f, 20f), Serializer.SerializeFloat(Level.level.selectedItem.transmissionMoveDirection.x)), Level.level.selectedItem.transmissionMoveDirection.x);
					float y = Serializer.UnserializeFloat(GUI.TextField(new Rect(190f, 170f, 70f, 20f), Serializer.SerializeFloat(Level.level.selectedItem.transmissionMoveDirection.y)), Level.level.selectedItem.transmissionMoveDirection.y);

					// Sets the move direction to the unit vector along the item's rotation,
					// degrees turned into radians, e.g. RotationZ 90 gives (0, 1); the "->" button
					// gives the opposite, (0, -1). The z component is always kept.
					if(GUI.Button(new Rect(220f, 130f, 20f, 20f), "<-")) {
						x = Mathf.Cos(Level.level.selectedItem.RotationZ / 180f * Mathf.PI);
						y = Mathf.Sin(Level.level.selectedItem.RotationZ / 180f * Mathf.PI);
					}

					if(GUI.Button(new Rect(240f, 130f, 20f, 20f), "->")) {
						x = -Mathf.Cos(Level.level.selectedItem.RotationZ / 180f * Mathf.PI);
						y = -Mathf.Sin(Level.level.selectedItem.RotationZ / 180f * Mathf.PI);
					}
					Level.level.selectedItem.transmissionMoveDirection = new Vector3(x, y, Level.level.selectedItem.transmissionMoveDirection.z);
				}
			}

			if(Level.level.selectedItem != null && Level.level.selectedItem.isSelfMagnetic) {
				GUI.Label(new Rect(280f, 110f, 90f, 20f), "Mag. strength");
				Level.level.selectedItem.MagneticStrength =
					Serializer.UnserializeFloat(GUI.TextField(new Rect(280f, 130f, 90f, 20f), Serializer.SerializeFloat(Level.level.selectedItem.MagneticStrength)), Level.level.selectedItem.MagneticStrength);
			}
			
			// The rotation buttons are disabled with no selection, so their handlers never meet a
			// null item. Each step of 11.25 degrees is 360/32 and 90 is 360/4, and every change
			// records an undo state.
			GUI.enabled = (Level.level.selectedItem != null);
			if(GUI.Button(new Rect(20f, 80f, 45f, 20f), "-1/32")) {
				Level.level.selectedItem.transform.Rotate(new Vector3(0f,0f,11.25f));
				Level.level.SaveUndoState();
			}
			if(GUI.Button(new Rect(70f, 80f, 45f, 20f), "-1/4")) {
				Level.level.selectedItem.transform.Rotate(new Vector3(0f,0f,90f));
				Level.level.SaveUndoState();
			}
			if(GUI.Button(new Rect(120f, 80f, 45f, 20f), "Reset")) {
				Level.level.selectedItem.transform.rotation = Quaternion.identity;
				Level.level.SaveUndoState();
			}
			if(GUI.Button(new Rect(170f, 80f, 45f, 20f), "1/4")) {
				Level.level.selectedItem.transform.Rotate(new Vector3(0f,0f,-90f));
				Level.level.SaveUndoState();
			}
			if(GUI.Button(new Rect(220f, 80f, 45f, 20f), "1/32")) {
				Level.level.selectedItem.transform.Rotate(new Vector3(0f,0f,-11.25f));
				Level.level.SaveUndoState();
			}
			GUI.enabled = true;
			
			if(Level.level.selectedItem != null) {
				GUI.Label(new Rect(280f, 60f, 80f, 20f), "Position");
				GUI.Label(new Rect(390f, 60f, 80f, 20f), "Y");
				
				GUI.Label(new Rect(280f, 80f, 80f, 20f), "X");
				GUI.Label(new Rect(390f, 80f, 80f, 20f), "Z");
				string x, y, z;
				try {
					// Both sides go through serialize and parse, so a coordinate that only differs
					// in formatting from the remembered text still counts as unchanged and the
					// field stays editable.
					if(Serializer.UnserializeFloat(Serializer.SerializeFloat(Level.level.selectedItem.transform.position.x)) == Serializer.UnserializeFloat(oldX)) {
						x = GUI.TextField(new Rect(290f, 80f, 90f, 20f), oldX);
						Level.level.selectedItem.transform.position = new Vector3(Serializer.UnserializeFloat(x), Level.level.selectedItem.transform.position.y, Level.level.selectedItem.transform.position.z);
					} else {
						// When the item moved by other means, its live x is shown read-only and
						// stored in oldX, so the next pass matches and the field becomes editable
						// again.
						GUI.enabled = false;
						x = GUI.TextField(new Rect(290f, 80f, 90f, 20f), Serializer.SerializeFloat(Level.level.selectedItem.transform.position.x));
						// Parsed only to throw on unreadable text, which sends control to the
						// catch and leaves oldX unchanged.
						Serializer.UnserializeFloat(x);
						GUI.enabled = true;
					}
					oldX = x;
				} catch {
					x = oldX;
				}
				try {
					if(Serializer.UnserializeFloat(Serializer.SerializeFloat(Level.level.selectedItem.transform.position.y)) == Serializer.UnserializeFloat(oldY)) {
						y = GUI.TextField(new Rect(400f, 60f, 90f, 20f), oldY);
						Level.level.selectedItem.transform.position = new Vector3(Level.level.selectedItem.transform.position.x, Serializer.UnserializeFloat(y), Level.level.selectedItem.transform.position.z);
					} else {
						GUI.enabled = false;
						y = GUI.TextField(new Rect(400f, 60f, 90f, 20f), Serializer.SerializeFloat(Level.level.selectedItem.transform.position.y));
						Serializer.UnserializeFloat(y);
						GUI.enabled = true;
					}
					oldY = y;
				} catch {
					y = oldY;
				}
				try {
					if(Serializer.UnserializeFloat(Serializer.SerializeFloat(Level.level.selectedItem.transform.position.z)) == Serializer.UnserializeFloat(oldZ)) {
						z = GUI.TextField(new Rect(400f, 80f, 90f, 20f), oldZ);
						Level.level.selectedItem.transform.position = new Vector3(Level.level.selectedItem.transform.position.x, Level.level.selectedItem.transform.position.y, Serializer.UnserializeFloat(z));
					} else {
						GUI.enabled = false;
						z = GUI.TextField(new Rect(400f, 80f, 90f, 20f), Serializer.SerializeFloat(Level.level.selectedItem.transform.position.z));
						Serializer.UnserializeFloat(z);
						GUI.enabled = true;
					}
					oldZ = z;
				} catch {
					z = oldZ;
				}
			} else {
				// Resetting the remembered texts makes a newly selected item first show its live
				// coordinates read-only, then editable from the following pass.
				oldX = oldY = oldZ = "123456";
			}

			if (Level.level.selectedItem != null && Level.level.selectedItem.withConstraints)
			{
				// Each axis limit has an on/off toggle; the Set buttons below copy the item's
				// current position into the matching limit.
				Level.level.selectedItem.useMinX = GUI.Toggle(new Rect(280f, 110f, 60f, 20f), Level.level.selectedItem.useMinX, "Min X");
				Level.level.selectedItem.useMaxX = GUI.Toggle(new Rect(280f, 150f, 60f, 20f), Level.level.selectedItem.useMaxX, "Max X");
				Level.level.selectedItem.useMinY = GUI.Toggle(new Rect(390f, 110f, 60f, 20f), Level.level.selectedItem.useMinY, "Min Y");
				Level.level.selectedItem.useMaxY = GUI.Toggle(new Rect(390f, 150f, 60f, 20f), Level.level.selectedItem.useMaxY, "Max Y");
				
				if(GUI.Button(new Rect(340, 110f, 40f, 20f),"Set")) {
					Level.level.selectedItem.minX = Level.level.selectedItem.transform.position.x;
				}
				if(GUI.Button(new Rect(340, 150f, 40f, 20f),"Set")) {
					Level.level.selectedItem.maxX = Level.level.selectedItem.transform.position.x;
				}
				if(GUI.Button(new Rect(450, 110f, 40f, 20f),"Set")) {
					Level.level.selectedItem.minY = Level.level.selectedItem.transform.position.y;
				}
				if(GUI.Button(new Rect(450, 150f, 40f, 20f),"Set")) {
					Level.level.selectedItem.maxY = Level.level.selectedItem.transform.position.y;
				}
				
				// The limit values can also be typed, using the current value as the second
				// argument when parsing.
				Level.level.selectedItem.minX = Serializer.UnserializeFloat(GUI.TextField(new Rect(280f, 130f, 100f, 20f),
					Serializer.SerializeFloat(Level.level.selectedItem.minX)), Level.level.selectedItem.minX);
				Level.level.selectedItem.maxX = Serializer.UnserializeFloat(GUI.TextField(new Rect(280f, 170f, 100f, 20f),
					Serializer.SerializeFloat(Level.level.selectedItem.maxX)), Level.level.selectedItem.maxX);
				Level.level.selectedItem.minY = Serializer.UnserializeFloat(GUI.TextField(new Rect(390f, 130f, 100f, 20f),
					Serializer.SerializeFloat(Level.level.selectedItem.minY)), Level.level.selectedItem.minY);
				Level.level.selectedItem.maxY = Serializer.UnserializeFloat(GUI.TextField(new Rect(390f, 170f, 100f, 20f),
					Serializer.SerializeFloat(Level.level.selectedItem.maxY)), Level.level.selectedItem.maxY);
			}
			
			if(Level.level.selectedItem != null && Level.level.selectedItem.scaleType == ScaleType.ScaleXY) {
				GUI.Label(new Rect(510f, 60f, 80f, 20f), "Scale X");
				GUI.Label(new Rect(620f, 60f, 80f, 20f), "Scale Y");
				// Scale z is never edited here and is carried over unchanged.
				string x = GUI.TextField(new Rect(510f, 80f, 100f, 20f), Serializer.SerializeFloat(Level.level.selectedItem.transform.localScale.x));
				string y = GUI.TextField(new Rect(620f, 80f, 100f, 20f), Serializer.SerializeFloat(Level.level.selectedItem.transform.localScale.y));
				Level.level.selectedItem.transform.localScale = new Vector3(Serializer.UnserializeFloat(x, Level.level.selectedItem.transform.localScale.x),
					Serializer.UnserializeFloat(y, Level.level.selectedItem.transform.localScale.y), Level.level.selectedItem.transform.localScale.z);
			}
			
			if(Level.level.selectedItem != null && Level.level.selectedItem.scaleType == ScaleType.ScaleBindXYZ) {
				GUI.Label(new Rect(510f, 60f, 80f, 20f), "Scale XYZ");
				// One field drives all three axes, e.g. typing 2 gives (2, 2, 2) and discards any
				// earlier y and z scale.
				string x = GUI.TextField(new Rect(510f, 80f, 100f, 20f), Serializer.SerializeFloat(Level.level.selectedItem.transform.localScale.x));
				float xf = Serializer.UnserializeFloat(x, Level.level.selectedItem.transform.localScale.x);
				Level.level.selectedItem.transform.localScale = new Vector3(xf, xf, xf);
			}

			if(Level.level.selectedItem != null && Level.level.selectedItem.withDirection) {
				GUI.Label(new Rect(510f, 60f, 80f, 20f), "Direction");
				Level.level.selectedItem.direction = Serializer.UnserializeFloat(GUI.TextField(new Rect(510f, 80f, 100f, 20f),
					Serializer.SerializeFloat(Level.level.selectedItem.direction)), Level.level.selectedItem.direction);
			}

			if(Level.level.selectedItem != null && Level.level.selectedItem.withColliderEnableOption) {
				// Toggles the item's Collider component directly, so the item must carry one.
				Level.level.selectedItem.GetComponent<Collider>().enabled = GUI.Toggle(new Rect(730f, 60f, 100f, 20f),
					Level.level.selectedItem.GetComponent<Collider>().enabled, "Collider enabled");
			}

			if (Level.level.selectedItem != null && Level.level.selectedItem.subtypes.Length > 0)
			{
				// SubtypeInt is an index into displaySubtypes as chosen on the toolbar.
				Level.level.selectedItem.SubtypeInt = GUI.Toolbar(new Rect(20f, 110f, 500f, 20f), Level.level.selectedItem.SubtypeInt, Level.level.selectedItem.displaySubtypes);
			}

			if (Level.level.selectedItem != null && Level.level.selectedItem.ztypes.Length > 0)
			{
				Level.level.selectedItem.ZtypeInt = GUI.Toolbar(new Rect(20f, 150f, 500f, 20f), Level.level.selectedItem.ZtypeInt, Level.level.selectedItem.displayZtypes);
			}
		}
	}
	
	/// <summary>
	/// Drawing cursor for the Add page; AddButton advances it and NextRow wraps it.
	/// </summary>
	int aditonButtonX;
	int aditonButtonY;
	int startAditonButtonX = 20;
	int startAditonButtonY = 70;

	void StartAditionButtons() {
		aditonButtonX = startAditonButtonX;

		aditonButtonY = startAditonButtonY;
	}
	
	void AddButton(string displayName, string constructName) {
		// Clicks are ignored while GUI.enabled is false, so AddItem is reached only when
		// AdditonMenu found a level.
		if(GUI.Button(new Rect(aditonButtonX, aditonButtonY, 90, 20), displayName)) {
			Level.level.AddItem(constructName);
		}
		// Buttons are 90 pixels wide and spaced 100 apart.
		aditonButtonX += 100;
	}
	
	void NextRow() {
		// Rows are 25 pixels apart and restart at the left edge.
		aditonButtonX = startAditonButtonX;
		aditonButtonY += 25;
	}
	
	void AdditonMenu() {
		// Disables every add button when no level is loaded; the flag is restored at the end.
		GUI.enabled = Level.level != null;
		// Must run first so the rows start at (20, 70); six rows end with the last at y 195.
		StartAditionButtons();
		
		AddButton("Wheel1", "Wheel1");
		AddButton("Wheel2", "Wheel2");
		AddButton("Wheel3", "Wheel3");
		AddButton("Ice Wheel1", "IceWheel1");
		AddButton("Ice Wheel2", "IceWheel2");
		AddButton("Ice Wheel3", "IceWheel3");
		AddButton("Mag Wheel1", "MagWheel1");
		
		NextRow();
		AddButton("Fixed Wheel1", "FixedWheel1");
		AddButton("Fixed Wheel2", "FixedWheel2");
		AddButton("Fixed Wheel3", "FixedWheel3");
		AddButton("Fly Wheel4", "FlyWheel4");
		NextRow();
		AddButton("Bar4", "Bar4");
		AddButton("Bar5", "Bar5");
		AddButton("Bar6", "Bar6");
		AddButton("Ice Bar4", "IceBar4");
		AddButton("Ice Bar5", "IceBar5");
		AddButton("Ice Bar6", "IceBar6");
		AddButton("Seesaw4", "Seesaw4");
		AddButton("Seesaw5", "Seesaw5");
		AddButton("Seesaw6", "Seesaw6");
		NextRow();
		AddButton("Platform0.5", "Platform0.5");
		AddButton("Platform1", "Platform1");
		AddButton("Platform1.5", "Platform1.5");
		AddButton("Platform2", "Platform2");
		AddButton("Platform3", "Platform3");
		AddButton("Platform4", "Platform4");
		AddButton("Platform5", "Platform5");
		AddButton("Platform6", "Platform6");
		NextRow();
		AddButton("Glass Pane", "GlassPane");
		AddButton("Door1", "Door1");
		AddButton("Door2", "Door2");
		AddButton("Jack1", "Jack1");
		AddButton("Engine1", "Engine1");
		AddButton("Column1", "Column1");
		AddButton("Arrow", "Arrow");
		AddButton("Arrow45r", "Arrow45r");
		NextRow();
		AddButton("Holder 11", "Holder11");
		AddButton("Holder 12", "Holder12");
		AddButton("Holder 13", "Holder13");
		AddButton("Holder 15", "Holder15");
		AddButton("Holder 18", "Holder18");
		AddButton("Holder 21", "Holder21");
		AddButton("Holder 23", "Holder23");
		AddButton("Holder 24", "Holder24");

		AddButton("Flywheel Holder", "FlywheelHolder");
		AddButton("Flywheel Holder Narrow", "FlywheelHolderNarrow");

		GUI.enabled = true;
	}

	/// <summary>
	/// Sum of all touch deltas seen on the Debug page; it is never reset here, so it grows over the
	/// session.
	/// </summary>
	Vector2 debugPos = new Vector2(0f, 0f);
	private void DebugMenu()
	{
		// Shows the touch count and the running sum of touch deltas.
		GUI.Label(new Rect(20f, 60f, 280f, 20f), "Count: " + MyInput.touches.Count + "  debug x: " + debugPos.x.ToString() + "  y: " + debugPos.y.ToString());

		int count = 0;
		Vector2 pos = new Vector2(0f, 0f);
		Vector2 oldPos = new Vector2(0f, 0f);

		float dist = 0;
		float oldDist = 0;

		foreach (MyInput.MyTouch touch in MyInput.touches)
		{
			count++;
			pos += touch.position;
			oldPos += touch.position - touch.deltaPosition;
			debugPos += touch.deltaPosition;

			GUI.Label(new Rect(20f, 60f + 20 * count, 180f, 20f), "x: " + touch.position.x.ToString() + "  y: " + touch.position.y.ToString() + "  " + touch.id);
			// Second column shows each touch position minus the accumulated delta sum.
			GUI.Label(new Rect(420f, 60f + 20 * count, 180f, 20f), "x: " + (touch.position.x - debugPos.x).ToString() + "  y: " + (touch.position.y - debugPos.y).ToString());
		}
		
		// Raw Unity touches that are moving or stationary add to the same count and sums as the
		// wrapped touches.
		foreach (Touch touch in Input.touches) {
			if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
				count++;
				pos += touch.position;
				oldPos += touch.position - touch.deltaPosition;
			}
		}

		if (count > 1)
		{
			// Centroid of the counted touches this pass and last pass, e.g. touches at (0, 0) and
			// (10, 20) give pos (5, 10); this runs only with more than one touch.
			pos /= count;
			oldPos /= count;

			GUI.Label(new Rect(220f, 60f, 180f, 20f), "x: " + pos.x.ToString() + "  y: " + pos.y.ToString());
			
			foreach (Touch touch in Input.touches) {
				if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
					dist += (touch.position - pos).magnitude;
					oldDist += (touch.position - touch.deltaPosition - oldPos).magnitude;
				}
			}
		}
	}
	
	private void FullEditGui() {
		// Frame of the full panel; the menu toggle sits at the same place as in the minimized
		// view, so it never moves.
		GUI.Box(new Rect(10, 10, 900, 210), string.Empty);
		showFullMenu = GUI.Toggle (new Rect (10, 10, 60, 20), showFullMenu, "Menu");
		menuPage = GUI.Toolbar(new Rect(70f, 10f, 140f, 20f), menuPage, menuPageStrings);
		
		// Repeat buttons fire every pass while held, moving the camera rig 10 units per second
		// along local z.
		if(GUI.RepeatButton(new Rect(20f, 35f, 65f, 20f), "ZoomIn")) {
			Camera.main.transform.parent.Translate(new Vector3(0f, 0f, 10f * Time.deltaTime));
		}
		if(GUI.RepeatButton(new Rect(90f, 35f, 65f, 20f), "ZoomOut")) {
			Camera.main.transform.parent.Translate(new Vector3(0f, 0f, -10f * Time.deltaTime));
		}

		if(levelManager != null) {
			// Reload and Save act on the level LevelManager has selected, whose name is shown
			// here.
			GUI.Label(new Rect(670f,10f,140f,25f), levelManager.CurrentFileName);
			
			if(GUI.Button(new Rect(670, 35f, 65f, 20f), "Reload")) {
				levelManager.LoadLevel();
			}
			
			if(GUI.Button(new Rect(740, 35f, 65f, 20f), "Save")) {
				levelManager.SaveLevel();
			}
		}
		
		mouseMode = GUI.Toolbar(new Rect(230f, 10f, 150f, 20f), mouseMode, mouseModeStrings);
		if(Level.level != null) {
			Level.level.freezePosition = GUI.Toggle(new Rect(230, 35, 120, 20), Level.level.freezePosition, "Freeze Position");
			Level.level.freezeRotation = GUI.Toggle(new Rect(360, 35, 120, 20), Level.level.freezeRotation, "Freeze Rotation");
		}
		// Pages are drawn after the shared toolbar controls, so their GUI.enabled changes cannot
		// affect those controls.
		if(menuPage == 0) {	
			FileMenu();
		} else if(menuPage == 1) {
			EditingMenu();
		} else if(menuPage == 2) {
			AdditonMenu();
		} else if(menuPage == 3) {
			DebugMenu();
		}

		if(Level.level != null) {
			// The chosen mouse mode is applied on every pass, after the page has been drawn.
			Level.level.mouseMode = mouseModes[mouseMode];
			GUI.enabled = Level.level.CanUndoLevel();
			if(GUI.Button(new Rect(400f, 10f, 45f, 20f), "Undo")) {
				Level.level.UndoLevel();
			}
			GUI.enabled = Level.level.CanRedoLevel();
			if(GUI.Button(new Rect(450f, 10f, 45f, 20f), "Redo")) {
				Level.level.RedoLevel();
			}
			GUI.enabled = true;
			// Records an undo state on demand, for changes that did not record one themselves.
			if(GUI.Button(new Rect(500f, 10f, 30f, 20f), "au")) {
				Level.level.SaveUndoState();
			}
		}
	}

	void OnGUI() {
		// Nothing is drawn while editMode is off.
		if(editMode) {
			if(showFullMenu) {
				FullEditGui();
			} else {
				MinimizedEditGui();
			}
		}
	}
	
	/// <summary>
	/// None (0) shows no scale controls; ScaleXY edits x and y separately; ScaleBindXYZ drives all
	/// three axes from one field.
	/// </summary>
	public enum ScaleType {None=0, ScaleXY, ScaleBindXYZ};
}
