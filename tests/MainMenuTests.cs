/*
 * Drives the main menu with simulated presses from a fresh start: Play into a new game or the
 * save-slot window, slot deletion with its two-step confirm, settings toggles kept across a
 * restart, credits, outside links, the update bubble and the back-key quit window. A window's
 * state is read from its y position (0 open, 10 closed) and from GuiManager's buttonLayer: 25 on
 * the bare menu, 26 with a window open, 27 with a confirm over it and 30 with the quit window. The
 * helpers at the end build a used slot 2 and open each window, waiting while it slides.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu's jobs, pressed as a touch presses them, from the start.
/// </summary>
public class MainMenuTests {
	[Fact]
	public void PlayInChineseStartsSlotOneAsANewGameWithTheIntroMovie() => Fresh.Run(() => {
		// Without the English that UsedSecondSlot sets, Play skips the save-slot window and starts
		// slot 1 as a new game. That means level 1, no tutorial progress, no leaves and the first
		// unit at level 1.
		Play.ToMainMenu();
		Game.Press(buttonTypes.play);
		Play.To("MovieIntro");
		Assert.Equal(1, DataManager.saveSlot);
		Assert.Equal(1, GameManager.level);
		Assert.Equal(1, DataManager.instance.variablesforSaving.saveSlot1["active"][0]);
		Assert.Equal(0, DataManager.tutorialLevel);
		Assert.Equal(0, DataManager.leafAmount);
		Assert.Equal(1, DataManager.unitDataList[0]["lv"]);
		Assert.Equal(new[] { 14, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, DataManager.selectedUnits);
	});

	[Fact]
	public void PlayWithAUsedSecondSlotOpensTheSaveSlotWindowAndItsCloseShutsIt() => Fresh.Run(() => {
		UsedSecondSlot();
		Game.Press(buttonTypes.play);
		OpenSlotWindow();
		Assert.Equal("New Game", Slot(1).textMesh.text);
		Assert.Equal("Slot 2", Slot(2).textMesh.text);
		Assert.NotNull(GuiManager.instance.backButtonProcedure);
		Game.Press(buttonTypes.saveWindowClose);
		// Closing waits for the window to slide back to y 10 and the layer to drop to 25. The
		// back-button handler set while the window was open is cleared, and no slot is chosen, so
		// saveSlot stays 0.
		Assert.True(Game.RunUntil(() => PrefabManager.instance.saveSlotWindow.position.y == 10 && GuiManager.instance.buttonLayer == 25, 5));
		Assert.Null(GuiManager.instance.backButtonProcedure);
		Assert.Equal(0, DataManager.saveSlot);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Play.NoErrors();
	});

	[Fact]
	public void SaveSlotOfAUsedSlotClosesTheWindowAndLoadsItsMap() => Fresh.Run(() => {
		UsedSecondSlot();
		Game.Press(buttonTypes.play);
		OpenSlotWindow();
		// Pressing slot 2 chooses it and loads its map, while slot 1, never marked active, stays
		// inactive.
		Game.Press(Slot(2));
		Assert.True(Game.RunUntil(() => PrefabManager.instance.saveSlotWindow.position.y == 10, 5));
		Play.To("MapMenu");
		Assert.Equal(2, DataManager.saveSlot);
		Assert.Equal(0, DataManager.instance.variablesforSaving.saveSlot1["active"][0]);
	});

	[Fact]
	public void DeletingASlotAfterTheConfirmClearsItsDataAndPrefs() => Fresh.Run(() => {
		string path = UsedSecondSlot();
		Game.Press(buttonTypes.play);
		OpenSlotWindow();
		Game.Press(buttonTypes.deleteSaveSlot);
		// The first press only disables slot 2's button and asks. Yes raises the layer to 27 for
		// the final confirm, and that confirm drops it back to 26 while the slot window stays open
		// with the slot relabelled.
		Assert.False(Slot(2).buttonActive);
		Game.Press(buttonTypes.deleteSaveSlotYes);
		Assert.Equal(27, GuiManager.instance.buttonLayer);
		Game.Press(buttonTypes.saveSlotConfirmDelete);
		Assert.Equal(26, GuiManager.instance.buttonLayer);
		Assert.Equal("New Game", Slot(2).textMesh.text);
		// Deleting also removes the two prefs that UsedSecondSlot wrote, and the cleared active
		// flag is still cleared after a restart on the same path.
		Assert.False(PlayerPrefs.HasKey("ape") || PlayerPrefs.HasKey("panda"));
		Play.ToMainMenu(path);
		Assert.Equal(0, DataManager.instance.variablesforSaving.saveSlot2["active"][0]);
		Assert.False(PlayerPrefs.HasKey("ape") || PlayerPrefs.HasKey("panda"));
	});

	[Fact]
	public void DeletingASlotAnsweredNoOrCancelledKeepsIt() => Fresh.Run(() => {
		UsedSecondSlot();
		Game.Press(buttonTypes.play);
		OpenSlotWindow();
		Game.Press(buttonTypes.deleteSaveSlot);
		// No restores the slot's button. Cancel on the final confirm returns to layer 26 with the
		// slot's data and both prefs untouched.
		Game.Press(buttonTypes.deleteSaveSlotNo);
		Assert.Equal("Slot 2", Slot(2).textMesh.text);
		Assert.True(Slot(2).buttonActive);
		Game.Press(buttonTypes.deleteSaveSlot);
		Game.Press(buttonTypes.deleteSaveSlotYes);
		Game.Press(buttonTypes.saveSlotConfirmCancel);
		Assert.Equal(26, GuiManager.instance.buttonLayer);
		Assert.Equal("Slot 2", Slot(2).textMesh.text);
		Assert.Equal(1, DataManager.instance.variablesforSaving.saveSlot2["active"][0]);
		Assert.True(PlayerPrefs.HasKey("ape") && PlayerPrefs.HasKey("panda"));
		Play.NoErrors();
	});

	[Fact]
	public void SettingsTogglesAreSavedByDoneAndReadBackAfterARestart() => Fresh.Run(() => {
		string path = Play.NewDataPath();
		Play.ToMainMenu(path);
		OpenSettings();
		Game.Press(buttonTypes.musicToggle);
		Game.Press(buttonTypes.sfxToggle);
		Game.Press(buttonTypes.tooltipToggle);
		Game.Press(buttonTypes.analyticsToggle);
		Game.Press(buttonTypes.leaderboardToggle);
		// Two buttons share the settings type, and the one whose parent is the settings window
		// saves and closes it. Its close is then awaited like any other window's.
		Game.Press(Game.Button(buttonTypes.settings, b => b.transform.parent == PrefabManager.instance.settingsWindow));
		Assert.True(Game.RunUntil(() => PrefabManager.instance.settingsWindow.position.y == 10 && GuiManager.instance.buttonLayer == 25, 5));
		Play.ToMainMenu(path);
		// Reading the values back after a restart shows they were written to the data path and not
		// just held in memory. The silent music shows the stored 0 is applied when the game loads.
		Assert.Equal(new[] { 0, 0, 0, 0, 1 }, new[] { "music", "sfx", "tooltip", "analytics", "googlePlay" }.Select(k => DataManager.settings[k]));
		Assert.False(AudioManager.instance.thisMusic.isPlaying);
		// A toggle shows its off mesh (the first one hidden) for a setting read back as 0.
		Assert.All(new[] { buttonTypes.musicToggle, buttonTypes.sfxToggle, buttonTypes.tooltipToggle, buttonTypes.analyticsToggle }, t => Assert.Equal(1, Game.Button(t).thisMesh.gameObject.layer));
		Assert.NotEqual(1, Game.Button(buttonTypes.leaderboardToggle).thisMesh.gameObject.layer);
	});

	[Fact]
	public void GooglePlayConnectShowsTheLeaderboardOnButNeverSignsInAndAmazonConnectIsHidden() => Fresh.Run(() => {
		Play.ToMainMenu();
		OpenSettings();
		ButtonController leaderboard = Game.Button(buttonTypes.leaderboardToggle);
		// The leaderboard toggle starts hidden on layer 1. After the connect press it shows on
		// layer 26, yet googlePlay stays 0 and the social user is never authenticated.
		Assert.Equal(1, leaderboard.thisMesh.gameObject.layer);
		Game.Press(buttonTypes.googlePlayConnect);
		Game.Run(2);
		Assert.Equal(26, leaderboard.thisMesh.gameObject.layer);
		Assert.Equal(0, DataManager.settings["googlePlay"]);
		Assert.False(Social.localUser.authenticated);
		ButtonController amazon = Game.Button(buttonTypes.amazonConnect);
		// The amazonConnect button sits on layer 1, and pressing it leaves its setting at 0.
		Assert.Equal(1, amazon.gameObject.layer);
		Game.Press(amazon);
		Assert.Equal(0, DataManager.settings["amazon"]);
		Play.NoErrors();
	});

	[Fact]
	public void CreditsOpenFromSettingsAndTheirCloseSavesTheSettings() => Fresh.Run(() => {
		string path = Play.NewDataPath();
		Play.ToMainMenu(path);
		OpenSettings();
		Game.Press(buttonTypes.analyticsToggle);
		OpenCredits();
		// Opening the credits slides the settings window away to y 10. The credits' Close button
		// is told apart from the opener by name, and closing brings the top bar back and saves the
		// analytics change.
		Assert.Equal(10, PrefabManager.instance.settingsWindow.position.y);
		Game.Press(Game.Button(buttonTypes.creditsToggle, b => b.name == "Close"));
		Assert.True(Game.RunUntil(() => !PrefabManager.instance.credits.gameObject.activeSelf, 5));
		Assert.True(PrefabManager.instance.mainMenuTopBar.gameObject.activeSelf);
		Play.ToMainMenu(path);
		Assert.Equal(0, DataManager.settings["analytics"]);
	});

	[Fact]
	public void TheCreditsWebLinksOpenTheirPages() => Fresh.Run(() => {
		Play.ToMainMenu();
		OpenSettings();
		OpenCredits();
		Game.Press(buttonTypes.zalneliaWebsite);
		Game.Press(buttonTypes.eulaWebsite);
		Game.Press(buttonTypes.privacyWebsite);
		// URLs are compared in press order; the last two buttons open the same page.
		Assert.Equal(new[] { "http://www.studio.example", "http://www.studio.example/privacy-policy.html", "http://www.studio.example/privacy-policy.html" }, EnginePlayer.openedUrls);
	});

	[Fact]
	public void TheMenuLinksOpenFacebookTwitterAndTheFeedbackPage() => Fresh.Run(() => {
		Play.ToMainMenu();
		Game.Press(buttonTypes.facebook);
		Game.Press(buttonTypes.twitter);
		Game.Press(PrefabManager.instance.mailFeedbackButton.GetComponent<ButtonController>());
		Assert.Equal(new[] { DataManager.facebookUrl, DataManager.twitterUrl, DataManager.feedbackUrl }, EnginePlayer.openedUrls);
	});

	[Fact]
	public void TheUpdateBubbleOpensTheDownloadPage() => Fresh.Run(() => {
		// The game's server answered that an update is out (it can't be reached here).
		DataManager.update = true;
		// Both values are set before ToMainMenu so the menu is built with them.
		DataManager.language = languages.en;
		Play.ToMainMenu();
		Game.Press(PrefabManager.instance.newVersion.GetComponent<ButtonController>());
		Assert.Equal(new[] { DataManager.downloadURL }, EnginePlayer.openedUrls);
	});

	[Fact]
	public void TheBackKeyOpensTheQuitWindowAndCancelQuitClosesIt() => Fresh.Run(() => {
		Play.ToMainMenu();
		// Escape acts as the back key, and the short run lets the key-up be handled.
		EnginePlayer.KeyUp(KeyCode.Escape);
		Game.Run(0.1f);
		Assert.Equal(30, PrefabManager.instance.quitWindow.gameObject.layer);
		Assert.Equal(30, GuiManager.instance.buttonLayer);
		// While the quit window is up, the game is paused with timeScale 0. Cancel restores 1, and
		// a further second of running shows that no quit was requested.
		Assert.Equal(0, Time.timeScale);
		Game.Press(buttonTypes.cancelQuit);
		Assert.Equal(1, PrefabManager.instance.quitWindow.gameObject.layer);
		Assert.Equal(25, GuiManager.instance.buttonLayer);
		Assert.Equal(1, Time.timeScale);
		Game.Run(1);
		Assert.False(EnginePlayer.quit);
	});

	[Fact]
	public void QuitInTheQuitWindowEndsTheGame() => Fresh.Run(() => {
		Play.ToMainMenu();
		EnginePlayer.KeyUp(KeyCode.Escape);
		Game.Run(0.1f);
		Game.Press(buttonTypes.quit);
		// Quitting is polled for rather than asserted at once, as it may land a frame or more
		// after the press.
		Assert.True(Game.RunUntil(() => EnginePlayer.quit, 2));
		Play.NoErrors();
	});

	/// <summary>
	/// English (the save-slot window shows only there), with slot 2 saved as played and its store
	/// prefs present; the game restarted on those files to the main menu.
	/// </summary>
	static string UsedSecondSlot() {
		DataManager.language = languages.en;
		string path = Play.NewDataPath();
		Play.ToMainMenu(path);
		// Slot 2 is marked active and saved, and the game is restarted on the same path, so the
		// menu reads that slot as used. The two prefs are written so the delete test can check
		// they are removed.
		DataManager.instance.variablesforSaving.saveSlot2["active"][0] = 1;
		DataManager.instance.SaveSettings();
		PlayerPrefs.SetString("ape", "data");
		PlayerPrefs.SetString("panda", "key");
		PlayerPrefs.Save();
		Play.ToMainMenu(path);
		return path;
	}

	static ButtonController Slot(int slot) {
		// All slot buttons share one button type, so the slot number picks one of them.
		return Game.Button(buttonTypes.saveSlot, b => b.thisSaveSlot == slot);
	}

	static void OpenSlotWindow() {
		// Open means the window at y 0 and the layer at 26, and RunUntil gives it up to 5 to slide
		// in.
		Assert.True(Game.RunUntil(() => PrefabManager.instance.saveSlotWindow.position.y == 0 && GuiManager.instance.buttonLayer == 26, 5), "no save slot window");
	}

	static void OpenCredits() {
		// Two creditsToggle buttons exist, told apart by name: this one opens the credits and
		// "Close" shuts them.
		Game.Press(Game.Button(buttonTypes.creditsToggle, b => b.name == "CreditsLegal"));
		Assert.True(Game.RunUntil(() => PrefabManager.instance.credits.gameObject.activeSelf, 5), "no credits");
		Game.Run(1);
	}

	static void OpenSettings() {
		// The settings window counts as open under the same rule as the slot window: y 0 and layer
		// 26.
		Game.Press(PrefabManager.instance.settingsButton.GetComponent<ButtonController>());
		Assert.True(Game.RunUntil(() => PrefabManager.instance.settingsWindow.position.y == 0 && GuiManager.instance.buttonLayer == 26, 5), "no settings window");
	}
}
