using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>
/// The pointer reaching the parts (MyInput and the parts' input handlers), in the editor and in
/// play, driven through the example's commands.
/// </summary>
public class InputTests {
	static string S(float value) {
		return value.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The screen point of a world point, as the example's commands take it.
	/// </summary>
	static string At(Vector3 world) {
		Vector3 point = Camera.main.WorldToScreenPoint(world);
		return S(point.x) + " " + S(point.y);
	}

	static string At(float x, float y) {
		return At(new Vector3(x, y, 0f));
	}

	static WheelItemBehaviour Place(string itemType, float x, float y) {
		WheelItemBehaviour item = Level.level.AddItem(itemType);
		item.transform.position = new Vector3(x, y, 0f);
		return item;
	}

	/// <summary>
	/// The editor on, playing the selected level, in Sel mode; its items are Engine1 at (-3, 0)
	/// and Jack1 at (3, 0).
	/// </summary>
	static void StartEditor() {
		TestGame.Restart(true, true);
		TestGame.PlaySelected();
		TestGame.Run("gui Sel");
	}

	/// <summary>
	/// The part that a click at the world point selects in the editor, null for none.
	/// </summary>
	static WheelItemBehaviour Pick(float x, float y) {
		Level.level.selectedItem = null;
		TestGame.Run("click " + At(x, y));
		return Level.level.selectedItem;
	}

	/// <summary>
	/// Clicks the Edit page's text field at that GUI corner and types the text into it.
	/// </summary>
	static void Type(float x, float y, string text) {
		GUI.Control field = GUI.LastFrame.Find(c => c.kind == "TextField" && c.rect.x == x && c.rect.y == y);
		TestGame.Run("click " + S(field.rect.center.x) + " " + S(Screen.height - field.rect.center.y), "type " + text);
	}

	static void Pull(Vector3 from, Vector3 to) {
		TestGame.Run("down " + At(from), "drag " + At(to), "up");
	}

	[Fact]
	public void AddPageButtonsAddTheirPartsAndReuseRemovedOnes() {
		StartEditor();
		TestGame.Run("gui Add");
		List<GUI.Control> buttons = GUI.LastFrame.FindAll(c => c.kind == "Button" && c.rect.y >= 70f);
		Assert.Equal(46, buttons.Count);
		List<float> platformLengths = new List<float>();
		foreach (GUI.Control button in buttons) {
			TestGame.Run("gui " + button.text);
			WheelItemBehaviour item = Level.level.items[Level.level.items.Count - 1];
			Assert.Equal(button.text.Replace(" ", string.Empty), item.itemType);
			Assert.True(item.gameObject.activeInHierarchy, item.itemType);
			if (item is PlatformBehaviour)
				platformLengths.Add(item.transform.localScale.x);
		}
		Assert.Equal(2 + 46, Level.level.items.Count);
		Assert.Equal(new float[] { .5f, 1f, 1.5f, 2f, 3f, 4f, 5f, 6f }, platformLengths);

		WheelItemBehaviour wheel = Level.level.items.Find(i => i.itemType == "Wheel3");
		wheel.RemoveItem();
		Assert.False(wheel.gameObject.activeSelf);
		TestGame.Run("gui Wheel3");
		Assert.Same(wheel, Level.level.items[Level.level.items.Count - 1]);
		Assert.True(wheel.gameObject.activeInHierarchy);

		// A new scene does not reuse the parts of the one before.
		wheel.RemoveItem();
		TestGame.Reload(true, true);
		WheelItemBehaviour fresh = Level.level.AddItem("Wheel3");
		Assert.NotSame(wheel, fresh);
		Assert.Same(Level.level.transform, fresh.transform.parent);
	}

	[Fact]
	public void EditorModesAndEditPageChangeTheSelectedPart() {
		StartEditor();
		WheelItemBehaviour engine = Level.level.items[0];
		WheelItemBehaviour bar = Place("Bar4", 0f, 2f);
		WheelItemBehaviour pane = Place("GlassPane", 3f, 3f);
		TestGame.Run("gui Edit", "click " + At(bar.transform.position));
		Assert.Same(bar, Level.level.selectedItem);
		Assert.NotNull(TestGame.Control("Rotation 0"));

		// Rotation steps, and the limits taken from the rotation.
		TestGame.Run("gui 1/4", "gui Min: 0", "gui Reset", "gui -1/32", "gui Max: 0", "gui <->", "gui Rotation limit");
		Assert.Equal(11.25f, bar.RotationZ, 3);
		Assert.Equal(11.25f, bar.minRotatitonLimit, 3);
		Assert.Equal(270f, bar.maxRotatitonLimit, 3);
		Assert.True(bar.isLimitedRotation);
		// Turned back past the minimum, across 0, it stops at the minimum.
		bar.RotationZ = 350f;
		EngineLoop.Frame();
		Assert.Equal(11.25f, bar.RotationZ, 3);

		// A field being typed ("-" of "-1") keeps its value and the rest of the page is drawn.
		Type(280f, 130f, "1");
		Assert.Equal(1f, bar.minX);
		GUI.Type("-");
		EngineLoop.Frame();
		Assert.Equal(1f, bar.minX);
		Assert.NotNull(GUI.LastFrame.Find(c => c.kind == "TextField" && c.rect.x == 390f && c.rect.y == 170f));

		Type(170f, 130f, "g");
		Assert.Equal("g", bar.TransmissionGroup);
		Type(290f, 80f, "2.5");
		Type(400f, 60f, "1.5");
		Assert.Equal(new Vector3(2.5f, 1.5f, 0f), bar.transform.position);

		TestGame.Run("click " + At(pane.transform.position));
		Type(510f, 80f, "2");
		Assert.Equal(2f, pane.transform.localScale.x);
		TestGame.Run("click " + At(engine.transform.position));
		Type(510f, 80f, "-1");
		Assert.Equal(-1f, engine.direction);

		TestGame.Run("gui Rot");
		Vector3 point = Camera.main.WorldToScreenPoint(bar.transform.position);
		TestGame.Run("down " + S(point.x) + " " + S(point.y), "drag " + S(point.x - 30f) + " " + S(point.y), "up");
		Assert.Equal(41.25f, bar.transform.eulerAngles.z, 2);

		TestGame.Run("gui Mov");
		Pull(engine.transform.position, new Vector3(-2.04f, -.47f, 0f));
		Assert.True((engine.transform.position - new Vector3(-2.04f, -.47f, 0f)).magnitude < .001f);
		TestGame.Run("key z");
		Assert.True((engine.transform.position - new Vector3(-2f, -.5f, 0f)).magnitude < .0001f);

		TestGame.Run("key q");
		Assert.True(Level.level.freezePosition && Level.level.freezeRotation);

		TestGame.Run("gui Del", "click " + At(bar.transform.position));
		Assert.DoesNotContain(bar, Level.level.items);
		Assert.False(bar.gameObject.activeSelf);

		// A drag on empty space moves the rig so that the point stays under the pointer.
		Transform rig = Camera.main.transform.parent;
		Pull(new Vector3(0f, 4f, 0f), new Vector3(1f, 4f, 0f));
		Assert.True((rig.position - new Vector3(-1f, 5f, -12f)).magnitude < .001f);
		Assert.Equal(new Vector3(3f, 3f, 0f), pane.transform.position);
	}

	[Fact]
	public void DebugPageShowsAHeldPointerAsATouch() {
		StartEditor();
		TestGame.Run("gui Debug", "down 100 300");
		Assert.StartsWith("Count: 1 ", GUI.LastFrame.Find(c => c.text.StartsWith("Count: ")).text);
		Assert.NotNull(TestGame.Control("x: 100  y: 300  -1"));
		TestGame.Run("up");
		Assert.StartsWith("Count: 0 ", GUI.LastFrame.Find(c => c.text.StartsWith("Count: ")).text);
	}

	[Fact]
	public void PlayPullsAMovableWheelOnlyAndCountsOneMove() {
		TestGame.Restart(true);
		TestGame.PlaySelected();
		WheelItemBehaviour wheel = Place("Wheel1", 0f, 3f);
		WheelItemBehaviour iceBar = Place("IceBar4", -6f, 3f);
		WheelItemBehaviour holder = Place("Holder12", 6f, 3f);
		WheelItemBehaviour covered = Place("Wheel1", -6f, 6f);
		Place("GlassPane", -6f, 6f).transform.localScale = new Vector3(3f, 3f, 1f);

		TestGame.Run("down " + At(0f, 3f), "drag " + At(2f, 3f));
		Assert.True(MyInput.AnyObjectHolded());
		TestGame.Run("drag " + At(2f, 3.1f), "up");
		Assert.True(wheel.transform.position.x > .1f);
		Assert.Equal(1, MenuPageSelect.playMovesCount);
		Assert.False(MyInput.AnyObjectHolded());

		Pull(iceBar.transform.position, new Vector3(-4f, 3f, 0f));
		Pull(holder.transform.position, new Vector3(8f, 3f, 0f));
		Pull(covered.transform.position, new Vector3(-4f, 6f, 0f));
		Assert.Equal(new Vector3(-6f, 3f, 0f), iceBar.transform.position);
		Assert.Equal(new Vector3(6f, 3f, 0f), holder.transform.position);
		Assert.Equal(new Vector3(-6f, 6f, 0f), covered.transform.position);
		Assert.Equal(1, MenuPageSelect.playMovesCount);
	}

	[Fact]
	public void GlassPaneCoversOnlyItsScaledSquareAndStaysPickable() {
		StartEditor();
		WheelItemBehaviour wheel = Place("Wheel1", 0f, 3f);
		WheelItemBehaviour pane = Place("GlassPane", 2f, 3f);
		// From x 0.8 to 3.2 and y 2.75 to 3.25; the wheel reaches x 1.
		pane.transform.localScale = new Vector3(2.4f, .5f, 1f);
		Assert.Same(pane, Pick(.9f, 3f));
		Assert.Same(wheel, Pick(.7f, 3f));
		Assert.Same(wheel, Pick(.9f, 3.35f));
	}

	[Fact]
	public void PressGoesToTheFirstListedPartUnderThePoint() {
		StartEditor();
		WheelItemBehaviour first = Place("Wheel1", 0f, 3f);
		WheelItemBehaviour second = Place("Wheel1", .6f, 3f);
		// Nearer the second's centre.
		Assert.Same(first, Pick(.5f, 3f));
		Level.level.items.Remove(first);
		Level.level.items.Add(first);
		Assert.Same(second, Pick(.5f, 3f));
	}

	[Fact]
	public void RecycledPlatformTakesTheLengthOfItsNewName() {
		TestGame.Restart(true);
		WheelItemBehaviour platform = Level.level.AddItem("Platform6");
		platform.RemoveItem();
		CultureInfo culture = CultureInfo.CurrentCulture;
		try {
			// A culture that writes 1,5 must not change how the name reads.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Assert.Same(platform, Level.level.AddItem("Platform1.5"));
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Equal(1.5f, platform.transform.localScale.x);
	}
}
