using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game through the host, as `dotnet run --project host` does, with its files in a
/// new folder.
/// </summary>
static class Play {
	internal static string NewDataPath() {
		return Directory.CreateTempSubdirectory("game-test").FullName;
	}

	/// <summary>
	/// Starts the game on the test's data folder and runs it until the main menu has shown itself.
	/// </summary>
	internal static void ToMainMenu(string dataPath = null) {
		Game.Start(dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH"));
		To("MainMenu");
	}

	/// <summary>
	/// Runs until the scene has loaded and its opening routine is over.
	/// </summary>
	internal static void To(string scene) {
		Assert.True(Game.RunUntil(() => Application.loadedLevelName == scene, 30), "no " + scene + " but " + Application.loadedLevelName);
		Game.Run(4);
		NoErrors();
	}

	/// <summary>
	/// Runs until the map has loaded; the day's reward pop-up, where it shows, is put away with the
	/// back key.
	/// </summary>
	internal static void ToMapMenu() {
		To("MapMenu");
		if (GuiManager.instance.popUpShowing) {
			EnginePlayer.KeyUp(KeyCode.Escape);
			Game.Run(1);
		}
	}

	/// <summary>
	/// Plays a new slot from the main menu, past the intro movie, into level 1 (the tutorial).
	/// </summary>
	internal static void ToLevelOne() {
		ToMainMenu();
		Game.Press(buttonTypes.play);
		To("MovieIntro");
		Game.Press(buttonTypes.movieSkip);
		To("Level");
	}

	/// <summary>
	/// Writes slot 1 as wins of the levels before level leave it, with the tutorial done.
	/// </summary>
	internal static void WinsBefore(int level) {
		var slot = DataManager.instance.variablesforSaving.saveSlot1;
		slot["tutorial"][0] = 3;
		for (int i = 1; i < level; i++) {
			slot["levelStatus"][i] = 1;
			slot["levelVictory"][i] = 1;
			slot["levelPercent"][i] = 100;
		}
	}

	/// <summary>
	/// Leaves the scene for the map the code's way.
	/// </summary>
	internal static void ToMap() {
		GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
		To("MapMenu");
	}

	internal static void NoErrors() {
		Assert.True(EnginePlayer.errors.Count == 0, string.Join("\n", EnginePlayer.errors));
	}
}
