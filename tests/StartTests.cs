/*
 * Checks start-up: the first Loader stays as the single instance, survives the scene load it asks
 * for and requests only the main menu, and the main menu then shows its play button and a button
 * for save slot 3.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void LoaderKeepsTheFirstLoaderAndAsksForTheMainMenu() => Fresh.Run(() => {
		EnginePlayer.Reset(Play.NewDataPath());
		List<string> loads = new List<string>();
		EnginePlayer.sceneBuilder = loads.Add;
		Loader first = new GameObject("Loader").AddComponent<Loader>();
		Loader second = new GameObject("Loader").AddComponent<Loader>();
		EnginePlayer.Step(Game.frameTime);
		Assert.Same(first, Loader.instance);
		// The second Loader was destroyed during the step, and Unity objects convert to false once
		// destroyed.
		Assert.False(second);
		first.LoadNextScene();
		EnginePlayer.Step(Game.frameTime);
		Assert.Equal(new[] { "MainMenu" }, loads);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(first);
	});

	[Fact]
	public void TheGameStartsAtTheMainMenuWithItsButtons() => Fresh.Run(() => {
		Play.ToMainMenu();
		Assert.Equal(gameScenes.mainMenu, GameManager.instance.gameScene);
		ButtonController play = GuiManager.instance.buttonList[PrefabManager.instance.mainMenuPlayButton];
		Assert.Equal(buttonTypes.play, play.buttonType);
		Assert.Contains(GuiManager.instance.buttonList.Values, b => b.buttonType == buttonTypes.saveSlot && b.thisSaveSlot == 3);
	});
}
