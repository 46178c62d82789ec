/*
 * Walks the intro movie, level 1's tutorial stages and the map tutorial phases by editing slot 1's
 * saved lists on the main menu and then choosing the slot. Slot() returns those lists, where index
 * 0 holds a single value such as active, tutorial or mapTutorial. ToMapInPhase builds a slot at
 * tutorial stage 3 with level 1 won and a chosen map phase, then enters the map. Locked counts a
 * button as locked when it is inactive, and the phase tests use that to see which map buttons stay
 * open.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The intro movie, level 1's tutorial stages and the map tutorial phases, from a started game.
/// </summary>
public class TutorialTests {
	static Dictionary<string, List<int>> Slot() {
		return DataManager.instance.variablesforSaving.saveSlot1;
	}

	/// <summary>
	/// Main menu, play, slot 1 (a new slot leads to the intro movie).
	/// </summary>
	static void ChooseSlot() {
		Game.Press(buttonTypes.play);
		Game.Run(1);
	}

	/// <summary>
	/// Slot 1 holding level 1 won, tutorial stage 3, the given map tutorial phase and the animals
	/// rescued up to the given count, into the map.
	/// </summary>
	static void ToMapInPhase(int phase, int animals = 2) {
		Play.ToMainMenu();
		Slot()["active"][0] = 1;
		Slot()["tutorial"][0] = 3;
		Slot()["mapTutorial"][0] = phase;
		Slot()["levelStatus"][1] = 1;
		Slot()["unitLevels"][1] = 2;
		// The loop starts at index 2, so the default of animals = 2 sets nothing more, while
		// ToMapInPhase(4, 4) sets indices 2 and 3 to 1.
		for (int i = 2; i < animals; i++) {
			Slot()["unitLevels"][i] = 1;
		}
		ChooseSlot();
		Play.ToMapMenu();
	}

	static bool Locked(ButtonController button) {
		return !button.buttonActive;
	}

	[Fact]
	public void TheIntroMoviePlaysItsFourScenesAndThenLoadsLevelOne() => Fresh.Run(() => {
		Play.ToMainMenu();
		ChooseSlot();
		Assert.True(Game.RunUntil(() => Application.loadedLevelName == "MovieIntro", 30));
		MovieController movie = GameObject.Find("Movie").GetComponent<MovieController>();
		Transform[] scenes = { movie.scene1, movie.scene2, movie.scene3, movie.scene4 };
		Animation clips = movie.GetComponent<Animation>();
		for (int i = 0; i < 4; i++) {
			// n copies i for the lambda passed to RunUntil, so each wait reads its own scene
			// number.
			int n = i;
			Assert.True(Game.RunUntil(() => clips["MovieIntro_Scene" + (n + 1)].enabled, 10), "scene " + (n + 1));
			if (n > 0) {
				// Once a scene's clip is playing, that scene is on layer 24 and the previous scene
				// has gone to layer 1.
				Assert.Equal(24, scenes[n].gameObject.layer);
				Assert.Equal(1, scenes[n - 1].gameObject.layer);
			}
		}
		Assert.Equal("MovieIntro", Application.loadedLevelName);
		Play.To("Level");
		Assert.Equal(1, GameManager.level);
		Assert.Equal(1, Slot()["active"][0]);
	});

	[Fact]
	public void MovieSkipGoesStraightToLevelOne() => Fresh.Run(() => {
		Play.ToMainMenu();
		ChooseSlot();
		Assert.True(Game.RunUntil(() => Application.loadedLevelName == "MovieIntro", 30));
		Game.Run(1);
		Game.Press(buttonTypes.movieSkip);
		// Right after the skip press, the button layer is 40, and the game then goes on to level 1
		// at tutorial stage 0.
		Assert.Equal(40, GuiManager.instance.buttonLayer);
		Play.To("Level");
		Assert.Equal(1, GameManager.level);
		Assert.Equal(0, DataManager.tutorialLevel);
	});

	[Fact]
	public void LevelOnesFirstStageShowsItsHintAndASwipeRightWalksAndPutsItAway() => Fresh.Run(() => {
		Play.ToMainMenu();
		ChooseSlot();
		Play.To("MovieIntro");
		Game.Press(buttonTypes.movieSkip);
		Play.To("Level");
		Assert.Equal(DataManager.tooltipText[0], PrefabManager.instance.tooltipText.text);
		Assert.True(GuiManager.instance.tooltipShowing);
		// A swipe right walks the player and puts the hint away.
		Vector2 from = new Vector2(100, 300);
		EnginePlayer.Touch(from, TouchPhase.Began);
		Game.Run(0.2f);
		EnginePlayer.Touch(from + new Vector2(200, 0), TouchPhase.Ended);
		Game.Run(0.1f);
		Assert.Equal(1, PlayerController.instance.xSpeed);
		Assert.False(GuiManager.instance.tooltipShowing);
		Play.NoErrors();
	});

	[Fact]
	public void ToolTipStartOpensLevelOneFromTheMap() => Fresh.Run(() => {
		Play.ToMainMenu();
		// With only active set on the slot, the map's toolTipStart button leads to level 1 and its
		// first hint.
		Slot()["active"][0] = 1;
		ChooseSlot();
		Play.ToMapMenu();
		Game.Press(buttonTypes.toolTipStart);
		Play.To("Level");
		Assert.Equal(1, GameManager.level);
		Assert.Equal(DataManager.tooltipText[0], PrefabManager.instance.tooltipText.text);
	});

	[Fact]
	public void ToolTipContinueOpensLevelTwoOnceTheTutorialIsDone() => Fresh.Run(() => {
		ToMapInPhase(0);
		Game.Press(buttonTypes.toolTipContinue);
		Play.To("Level");
		Assert.Equal(2, GameManager.level);
	});

	[Fact]
	public void TutorialContinueResumesLevelOneAtTheSavedStage() => Fresh.Run(() => {
		Play.ToMainMenu();
		Slot()["active"][0] = 1;
		Slot()["tutorial"][0] = 1;
		ChooseSlot();
		Play.ToMapMenu();
		Game.Press(Game.Button(buttonTypes.levelSelect, b => b.buttonLevel == 1));
		// Level 1's button puts the tutorial window's parent on layer 26, and its fade reaches
		// layer 23 after 0.3 seconds.
		Assert.Equal(26, PrefabManager.instance.tutorialText.transform.parent.gameObject.layer);
		Assert.Equal(TextManager.GetText("continue tutorial"), PrefabManager.instance.tutorialText.text);
		Game.Run(0.3f);
		Assert.Equal(23, PrefabManager.instance.fadeScreen.gameObject.layer);
		Game.Press(PrefabManager.instance.tutorialContinue);
		Play.To("Level");
		Assert.Equal(1, DataManager.tutorialLevel);
		// Continuing from saved stage 1 keeps tutorialLevel at 1 and, within ten seconds, shows
		// the tooltip text at index 33.
		Assert.True(Game.RunUntil(() => PrefabManager.instance.tooltipText.text == DataManager.tooltipText[33], 10));
	});

	[Fact]
	public void TutorialCancelClosesTheWindowAndItsFade() => Fresh.Run(() => {
		ToMapInPhase(0);
		Game.Press(Game.Button(buttonTypes.levelSelect, b => b.buttonLevel == 1));
		// At tutorial stage 3 the window offers a restart, and pressing tutorialContinue here
		// closes the window and its fade, leaving the map with button layer 25.
		Assert.Equal(TextManager.GetText("restart tutorial"), PrefabManager.instance.tutorialText.text);
		Game.Run(0.3f);
		Assert.Equal(23, PrefabManager.instance.fadeScreen.gameObject.layer);
		Game.Press(PrefabManager.instance.tutorialContinue);
		Game.Run(0.3f);
		Assert.Equal(1, PrefabManager.instance.tutorialText.transform.parent.gameObject.layer);
		Assert.Equal(1, PrefabManager.instance.fadeScreen.gameObject.layer);
		Assert.Equal(25, GuiManager.instance.buttonLayer);
		Assert.Equal("MapMenu", Application.loadedLevelName);
	});

	[Fact]
	public void TutorialRestartStartsLevelOneFromTheFirstStage() => Fresh.Run(() => {
		Play.ToMainMenu();
		Slot()["active"][0] = 1;
		Slot()["tutorial"][0] = 2;
		ChooseSlot();
		Play.ToMapMenu();
		Game.Press(Game.Button(buttonTypes.levelSelect, b => b.buttonLevel == 1));
		// tutorialRestart brings the saved stage 2 back to stage 0 and the first hint.
		Game.Press(PrefabManager.instance.tutorialRestart);
		Play.To("Level");
		Assert.Equal(0, DataManager.tutorialLevel);
		Assert.Equal(DataManager.tooltipText[0], PrefabManager.instance.tooltipText.text);
	});

	[Fact]
	public void TheShopPhaseLeavesOnlyTheShopAndLeadsToThePlayerCap() => Fresh.Run(() => {
		ToMapInPhase(2);
		PrefabManager pm = PrefabManager.instance;
		Assert.False(Locked(pm.mapShopButton));
		Assert.True(Locked(pm.mapUpgradeButton) && Locked(pm.buyUnlockMapButton) && Locked(pm.mapAchievementButton) && Locked(pm.dailyWindowButton) && Locked(pm.mapEndlessButton));
		// During phase 2 the level select button sits on layer 30, and sDoneButton stays inactive
		// until the cap is bought.
		Assert.Equal(30, Game.Button(buttonTypes.levelSelect).gameObject.layer);
		Game.Press(pm.mapShopButton);
		Game.Run(1);
		Assert.True(GuiManager.instance.sWindowOpen);
		Assert.False(pm.sDoneButton.buttonActive);
		ButtonController cap = Game.Button(buttonTypes.sItem, b => b.objectType == objectTypes.playerCap);
		// In this phase, pressing the cap alone grants it, without the confirm press the shop
		// tests need, and that press is what activates sDoneButton.
		Game.Press(cap);
		Assert.Equal(1, DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.playerCap)]["amount"]);
		Assert.True(pm.sDoneButton.buttonActive);
		Game.Press(pm.sDoneButton);
		Game.Run(1);
		// The next phase frees the map unlock instead.
		Assert.Equal(3, DataManager.mapTutorial);
		Assert.False(Locked(pm.buyUnlockMapButton));
		Assert.True(Locked(pm.mapShopButton));
		Play.NoErrors();
	});

	[Fact]
	public void TheAchievementPhaseLeadsThroughBothClaimsAndThenFreesTheMap() => Fresh.Run(() => {
		ToMapInPhase(4, 4);
		PrefabManager pm = PrefabManager.instance;
		Assert.Equal(4, DataManager.mapTutorial);
		Assert.False(Locked(pm.mapAchievementButton));
		Assert.True(Locked(pm.mapShopButton) && Locked(pm.mapUpgradeButton) && Locked(pm.buyUnlockMapButton));
		Game.Press(pm.mapAchievementButton);
		Game.Run(1);
		ButtonController first = Game.Button(buttonTypes.aItem, b => b.aType == 0);
		ButtonController ape = Game.Button(buttonTypes.aItem, b => b.aType == 1);
		// The item with aType 1 stays inactive until the item with aType 0 has been claimed
		// through aAcceptButton.
		Assert.False(ape.buttonActive);
		Game.Press(first);
		Game.Press(pm.aAcceptButton);
		Assert.True(ape.buttonActive);
		Game.Press(ape);
		Game.Press(pm.aAcceptButton);
		Assert.True(pm.aDoneButton.buttonActive);
		Game.Press(pm.aDoneButton);
		Game.Run(1);
		// Finishing both claims ends the map tutorial: mapTutorial drops to 0 and the other map
		// buttons are no longer locked.
		Assert.Equal(0, DataManager.mapTutorial);
		// The gorilla's and the tiger's entries are still to claim, and the badge counts them.
		Assert.Equal("2", pm.mapAchievementButton.notifText.text);
		Assert.False(Locked(pm.mapShopButton) || Locked(pm.mapUpgradeButton) || Locked(pm.buyUnlockMapButton) || Locked(pm.dailyWindowButton));
		Play.NoErrors();
	});
}
