using UnityEngine;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// The level in the scene, on the level transform: its items, their transmission groups and
/// magnets, the editor's selection and modes, and the undo history. A level text holds one entry
/// a line: first "comment|" and the comment (backslash, line breaks escaped), then for each item
/// "item|", its type, "|" and the item's own Serialize(). Item positions are saved as if the
/// level transform stood at its origin, so a level loads the same wherever the menus show it.
/// </summary>
public class Level : MonoBehaviour {
	public enum MouseModes {Select, Move, Rotate, Delete, Info};

	public class Delimiters {
		/// <summary>
		/// Between the tokens of an item and after the key of an entry; no serialized value holds
		/// it.
		/// </summary>
		public char itemMainDelimiter = '|';
		public char entryDelimiter = '\n';
	}

	public static Level level;

	public Delimiters delimiters = new Delimiters();
	public List<WheelItemBehaviour> items = new List<WheelItemBehaviour>();
	public WheelItemBehaviour selectedItem;
	public string comment = string.Empty;
	public bool finished;
	public bool freezePosition;
	public bool freezeRotation;
	public MouseModes mouseMode = MouseModes.Select;

	/// <summary>
	/// Pull of a magnet of strength 1 at distance 1; it falls with the square of the distance and
	/// ends at magnetRange.
	/// </summary>
	private const float magnetForce = 10f;
	private const float magnetRange = 5f;

	private List<WheelItemBehaviour> magneticItems = new List<WheelItemBehaviour>();
	private Dictionary<string, List<WheelItemBehaviour>> groups = new Dictionary<string, List<WheelItemBehaviour>>();
	private List<string> undoStates = new List<string>();
	private int undoIndex = -1;

	void Start () {
		level = this;
		SaveUndoState();
	}

	void Update () {
		foreach (WheelItemBehaviour item in items) {
			item.Refresh();
		}
	}

	void FixedUpdate () {
		foreach (List<WheelItemBehaviour> group in groups.Values) {
			if (group.Count >= 2) {
				MoveGroup(group);
			}
		}
		foreach (WheelItemBehaviour magnet in magneticItems) {
			if (magnet.isSelfMagnetic) {
				foreach (WheelItemBehaviour item in magneticItems) {
					if (item != magnet) {
						Attract(magnet, item);
					}
				}
			}
		}
	}

	/// <summary>
	/// Every member takes the move since the last step and the speed of the member that moved
	/// most, so a driven part drags the others along.
	/// </summary>
	void MoveGroup(List<WheelItemBehaviour> group) {
		float move = 0f;
		float maxDelta = -1f;
		float velocity = 0f;
		foreach (WheelItemBehaviour item in group) {
			float delta = item.TransmissionDelta;
			if (Mathf.Abs(delta) > maxDelta) {
				maxDelta = Mathf.Abs(delta);
				move = delta;
				velocity = item.TransmissionVelocity;
			}
		}
		foreach (WheelItemBehaviour item in group) {
			item.TransmissionDelta = move;
			item.TransmissionVelocity = velocity;
		}
	}

	/// <summary>
	/// A magnet pulls a magnetic item, with a force growing as the square of the distance
	/// shrinks; two magnets whose strengths have the same sign push each other apart instead.
	/// </summary>
	void Attract(WheelItemBehaviour magnet, WheelItemBehaviour item) {
		Vector2 d = new Vector2(magnet.transform.position.x - item.transform.position.x, magnet.transform.position.y - item.transform.position.y);
		float distance = d.magnitude;
		if (distance < 0.01f || distance > magnetRange) {
			return;
		}
		float force = magnetForce * Mathf.Abs(magnet.MagneticStrength) / (distance * distance);
		if (item.isSelfMagnetic && magnet.MagneticStrength * item.MagneticStrength > 0f) {
			force = -force;
		}
		d = d / distance * force;
		if (item.GetComponent<Rigidbody>()) {
			item.GetComponent<Rigidbody>().AddForce(new Vector3(d.x, d.y, 0f));
		} else if (item.GetComponent<Rigidbody2D>()) {
			item.GetComponent<Rigidbody2D>().AddForce(d);
		}
	}

	WheelItemBehaviour CreateItem(string itemType) {
		WheelItemBehaviour item = ItemTypes.CreteItem(itemType);
		if (item == null) {
			return null;
		}
		item.level = this;
		items.Add(item);
		if (item.isMagnetic || item.isSelfMagnetic) {
			magneticItems.Add(item);
		}
		return item;
	}

	public WheelItemBehaviour AddItem(string itemType) {
		WheelItemBehaviour item = CreateItem(itemType);
		SaveUndoState();
		return item;
	}

	public void RemoveMagneticItem(WheelItemBehaviour item) {
		magneticItems.Remove(item);
	}

	/// <summary>
	/// An item with an empty group name is in no group.
	/// </summary>
	public void AddItemToGroup(WheelItemBehaviour item) {
		if (item.TransmissionGroup == string.Empty) {
			return;
		}
		List<WheelItemBehaviour> group;
		if (!groups.TryGetValue(item.TransmissionGroup, out group)) {
			group = new List<WheelItemBehaviour>();
			groups.Add(item.TransmissionGroup, group);
		}
		if (!group.Contains(item)) {
			group.Add(item);
		}
		// A member joins from where it stands, so moves made before it joined are not passed on.
		item.ResetTransmission();
	}

	public void RemoveItemFromGroup(WheelItemBehaviour item) {
		List<WheelItemBehaviour> group;
		if (groups.TryGetValue(item.TransmissionGroup, out group)) {
			group.Remove(item);
			if (group.Count == 0) {
				groups.Remove(item.TransmissionGroup);
			}
		}
	}

	public string Serialize() {
		Vector3 position = transform.localPosition;
		transform.localPosition = Vector3.zero;
		string main = delimiters.itemMainDelimiter + string.Empty;
		StringList entries = new StringList();
		entries.Add("comment" + main + comment.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r"));
		foreach (WheelItemBehaviour item in items) {
			entries.Add("item" + main + item.itemType + main + item.Serialize());
		}
		transform.localPosition = position;
		return entries.Serialize(delimiters.entryDelimiter + string.Empty);
	}

	/// <summary>
	/// Loads a level text and starts the undo history with it.
	/// </summary>
	public void Unserialize(string serialized) {
		Load(serialized);
		undoStates.Clear();
		undoIndex = -1;
		SaveUndoState();
	}

	/// <summary>
	/// The old items go back to ItemTypes' pools and the new ones are built (from the pools
	/// first), each with its level set before it reads its entry.
	/// </summary>
	void Load(string serialized) {
		while (items.Count > 0) {
			items[items.Count - 1].RemoveItem();
		}
		selectedItem = null;
		comment = string.Empty;
		finished = false;
		Vector3 position = transform.localPosition;
		transform.localPosition = Vector3.zero;
		foreach (string entry in Entries(serialized)) {
			string rest;
			string key = Head(entry, out rest);
			if (key == "comment") {
				comment = Unescape(rest);
			} else if (key == "item") {
				string itemType = Head(rest, out rest);
				WheelItemBehaviour item = CreateItem(itemType);
				if (item != null) {
					item.Unserialize(rest);
				}
			}
		}
		foreach (WheelItemBehaviour item in items) {
			item.ResetTransmission();
		}
		transform.localPosition = position;
	}

	/// <summary>
	/// The type of each item in a level text, in order.
	/// </summary>
	public List<string> ItemTypesIn(string serialized) {
		List<string> itemTypes = new List<string>();
		foreach (string entry in Entries(serialized)) {
			string rest;
			if (Head(entry, out rest) == "item") {
				itemTypes.Add(Head(rest, out rest));
			}
		}
		return itemTypes;
	}

	StringList Entries(string serialized) {
		return new StringList(serialized.Replace("\r", string.Empty), delimiters.entryDelimiter + string.Empty);
	}

	/// <summary>
	/// Splits a text at its first main delimiter: "item|Wheel1|set" gives "item" and rest
	/// "Wheel1|set"; without a delimiter the rest is empty.
	/// </summary>
	string Head(string text, out string rest) {
		int i = text.IndexOf(delimiters.itemMainDelimiter);
		rest = i < 0 ? string.Empty : text.Substring(i + 1);
		return i < 0 ? text : text.Substring(0, i);
	}

	static string Unescape(string text) {
		StringBuilder result = new StringBuilder();
		for (int i = 0; i < text.Length; i++) {
			char c = text[i];
			if (c == '\\' && i + 1 < text.Length) {
				i++;
				c = text[i] == 'n' ? '\n' : (text[i] == 'r' ? '\r' : text[i]);
			}
			result.Append(c);
		}
		return result.ToString();
	}

	/// <summary>
	/// Records the level as an undo step, unless it equals the current step; the steps that
	/// could be redone are dropped.
	/// </summary>
	public void SaveUndoState() {
		string state = Serialize();
		if (undoIndex >= 0 && undoStates[undoIndex] == state) {
			return;
		}
		undoStates.RemoveRange(undoIndex + 1, undoStates.Count - undoIndex - 1);
		undoStates.Add(state);
		undoIndex = undoStates.Count - 1;
	}

	public bool CanUndoLevel() {
		return undoIndex > 0;
	}

	public void UndoLevel() {
		if (CanUndoLevel()) {
			undoIndex--;
			Load(undoStates[undoIndex]);
		}
	}

	public bool CanRedoLevel() {
		return undoIndex < undoStates.Count - 1;
	}

	public void RedoLevel() {
		if (CanRedoLevel()) {
			undoIndex++;
			Load(undoStates[undoIndex]);
		}
	}

	/// <summary>
	/// The local position for the level transform at which the items (centres and radii) fill
	/// the screen rectangle between the corners, centred and fitted on the limiting axis. Corners
	/// are in the menus' pointer units: x = px*2/Screen.width-1, y = (py-Screen.height/2)*2/Screen.width.
	/// </summary>
	public Vector3 CamPos4WholeLevelPip(Vector2 corner1, Vector2 corner2) {
		Transform cam = Camera.main.transform;
		Quaternion toCamera = Quaternion.Inverse(cam.rotation);
		// Bounding box in the camera's axes: x right, y up, z the depth.
		Vector3 min = toCamera * (transform.position - cam.position);
		Vector3 max = min;
		for (int i = 0; i < items.Count; i++) {
			Vector3 p = toCamera * (items[i].transform.position - cam.position);
			float r = items[i].radius;
			if (i == 0) {
				min = max = p;
			}
			min = new Vector3(Mathf.Min(min.x, p.x - r), Mathf.Min(min.y, p.y - r), Mathf.Min(min.z, p.z));
			max = new Vector3(Mathf.Max(max.x, p.x + r), Mathf.Max(max.y, p.y + r), Mathf.Max(max.z, p.z));
		}
		// At depth z one pointer unit spans z*k world units, on both axes alike.
		float k = Mathf.Tan(Camera.main.fieldOfView / 2f * Mathf.Deg2Rad) * Camera.main.aspect;
		float depth = Mathf.Max(1f, Mathf.Max((max.x - min.x) / Mathf.Abs(corner2.x - corner1.x), (max.y - min.y) / Mathf.Abs(corner2.y - corner1.y))) / k;
		Vector3 target = new Vector3((corner1.x + corner2.x) / 2f * depth * k, (corner1.y + corner2.y) / 2f * depth * k, depth);
		Vector3 world = transform.position + cam.rotation * (target - (min + max) / 2f);
		if (transform.parent) {
			return transform.parent.InverseTransformPoint(world);
		}
		return world;
	}
}
