/*
 * Checks that a built scene opens on the main menu with its panel active and nothing drawn, and
 * that edit mode shows editor controls such as Undo.
 */
using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void SceneStartsOnTheMainMenuAndWithTheEditor() {
		TestGame.Restart(true);
		Assert.Equal("MenuMain", MenuPageSelect.CurrentPage);
		Assert.True(Scene.menu.transform.Find("MenuMain_h").gameObject.activeSelf);
		Assert.Empty(GUI.LastFrame);

		TestGame.Restart(true, true);
		Assert.Equal("MenuMain", MenuPageSelect.CurrentPage);
		Assert.True(EditMenu.EditMode());
		Assert.NotNull(TestGame.Control("Undo"));
	}
}
