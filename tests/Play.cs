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
	/// Starts the game and runs it until the main menu takes input.
	/// </summary>
	internal static void ToMainMenu(string dataPath = null) {
		Game.Start(dataPath ?? NewDataPath());
		Assert.True(Game.RunUntil(() => Application.loadedLevelName == "MainMenu" && GuiManager.instance != null && GuiManager.instance.buttonLayer == 25, 20));
		NoErrors();
	}

	internal static void NoErrors() {
		Assert.True(EnginePlayer.errors.Count == 0, string.Join("\n", EnginePlayer.errors));
	}
}
