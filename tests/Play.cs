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

	internal static void NoErrors() {
		Assert.True(EnginePlayer.errors.Count == 0, string.Join("\n", EnginePlayer.errors));
	}
}
