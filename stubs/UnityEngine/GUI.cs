// Stand-in for the Unity engine: immediate-mode GUI over the same mouse. Rects have their origin
// top left. A control acts when the button went down inside it this frame; the controls drawn in
// the last OnGUI pass are kept in LastFrame.
using System.Collections.Generic;

namespace UnityEngine {

public static class GUI {
	public class Control {
		public string kind;
		public Rect rect;
		public string text;
		public bool enabled;
		public string value;
	}

	public static List<Control> LastFrame = new List<Control>();
	public static bool enabled = true;
	static List<Control> drawn = new List<Control>();
	static Stack<Vector2> offsets = new Stack<Vector2>();
	static Stack<Rect> clips = new Stack<Rect>();
	static Vector2 offset, point;
	static Rect clip;
	static bool click;
	static string focus, typed;

	// The focused field returns this text the next time it is drawn.
	public static void Type(string text) { typed = text; }

	internal static void BeginFrame() {
		drawn = new List<Control>();
		click = Input.GetMouseButtonDown(0);
		point = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
	}

	internal static void BeginCall() {
		enabled = true;
		offsets.Clear();
		clips.Clear();
		offset = Vector2.zero;
		clip = new Rect(0f, 0f, Screen.width, Screen.height);
	}

	internal static void EndFrame() { LastFrame = drawn; }

	internal static void Reset() {
		LastFrame = new List<Control>();
		drawn = new List<Control>();
		enabled = true;
		focus = typed = null;
	}

	// Moved by the scroll views and clipped to them.
	static Rect Place(Rect r) {
		float x = r.x + offset.x, y = r.y + offset.y;
		float x0 = Mathf.Max(x, clip.x), y0 = Mathf.Max(y, clip.y);
		float x1 = Mathf.Min(x + r.width, clip.x + clip.width), y1 = Mathf.Min(y + r.height, clip.y + clip.height);
		return new Rect(x0, y0, Mathf.Max(0f, x1 - x0), Mathf.Max(0f, y1 - y0));
	}

	static Control Add(string kind, Rect r, string text) {
		Control c = new Control();
		c.kind = kind;
		c.rect = Place(r);
		c.text = text;
		c.enabled = enabled;
		drawn.Add(c);
		return c;
	}

	// A click is used by the first control it lands on.
	static bool Hit(Control c) {
		if (!click || !c.enabled || !c.rect.Contains(point)) return false;
		click = false;
		return true;
	}

	public static bool Button(Rect position, string text) { return Hit(Add("Button", position, text)); }

	public static bool RepeatButton(Rect position, string text) {
		Control c = Add("RepeatButton", position, text);
		return c.enabled && Input.GetMouseButton(0) && c.rect.Contains(point);
	}

	public static bool Toggle(Rect position, bool value, string text) {
		Control c = Add("Toggle", position, text);
		if (Hit(c)) value = !value;
		c.value = value.ToString();
		return value;
	}

	public static int Toolbar(Rect position, int selected, string[] texts) { return Grid("Toolbar", position, selected, texts, texts.Length); }

	public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return Grid("SelectionGrid", position, selected, texts, xCount); }

	// Each cell is its own control; its value tells whether it is the selected one.
	static int Grid(string kind, Rect r, int selected, string[] texts, int xCount) {
		if (texts.Length == 0 || xCount < 1) return selected;
		int rows = (texts.Length + xCount - 1) / xCount;
		float w = r.width / xCount, h = r.height / rows;
		Control[] cells = new Control[texts.Length];
		for (int i = 0; i < texts.Length; i++) {
			cells[i] = Add(kind, new Rect(r.x + w * (i % xCount), r.y + h * (i / xCount), w, h), texts[i]);
			if (Hit(cells[i])) selected = i;
		}
		for (int i = 0; i < texts.Length; i++) cells[i].value = (i == selected).ToString();
		return selected;
	}

	public static string TextField(Rect position, string text) { return Field("TextField", position, text); }

	public static string TextArea(Rect position, string text) { return Field("TextArea", position, text); }

	static string Field(string kind, Rect r, string text) {
		Control c = Add(kind, r, text);
		string id = kind + (r.x + offset.x) + "," + (r.y + offset.y) + "," + r.width + "," + r.height;
		if (Hit(c)) focus = id;
		if (focus == id && typed != null && c.enabled) {
			text = typed;
			typed = null;
		}
		c.value = text;
		return text;
	}

	public static void Label(Rect position, string text) { Add("Label", position, text); }

	public static void Box(Rect position, string text) { Add("Box", position, text); }

	// Inside, viewRect's corner shows at position's corner, moved by scrollPosition; controls are clipped to position.
	public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
		offsets.Push(offset);
		clips.Push(clip);
		Rect area = Place(position);
		offset = new Vector2(position.x + offset.x - viewRect.x - scrollPosition.x, position.y + offset.y - viewRect.y - scrollPosition.y);
		clip = area;
		return scrollPosition;
	}

	public static void EndScrollView() {
		offset = offsets.Pop();
		clip = clips.Pop();
	}
}

}
