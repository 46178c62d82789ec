using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests {
	/// <summary>
	/// From the main menu through the intro into the tutorial, then the slot as wins of the levels
	/// before `level` leave it (the ape from level 1, the gorilla from 3, the instant banana from
	/// 6) at the given upgrade level, the map, and the level's spot on it: the select menu.
	/// </summary>
	internal static void ToLevel(int level, int unitLevel = 1) {
		ToMap(level, unitLevel);
		Game.Press(Game.Button(buttonTypes.levelSelect, b => b.buttonLevel == level));
		Play.To("Level");
	}

	internal static void ToMap(int level, int unitLevel = 1) {
		Play.ToLevelOne();
		Play.WinsBefore(level);
		var slot = DataManager.instance.variablesforSaving.saveSlot1;
		slot["unitLevels"][1] = unitLevel;
		slot["unitLevels"][2] = unitLevel;
		slot["actionLevels"][2] = 1;
		Play.ToMap();
	}

	/// <summary>
	/// In the select menu, once the camera has come to it: the gorilla beside the ape, the instant
	/// banana beside the boost, on to the level.
	/// </summary>
	internal static void Select() {
		Assert.True(Game.RunUntil(() => CameraController.instance.moveFinished, 60));
		Game.Run(2);
		Game.Press(Game.Button(buttonTypes.unitSelect, b => b.objectType == objectTypes.gorilla));
		Game.Press(buttonTypes.selectContinue);
		Game.Run(2);
		Game.Press(Game.Button(buttonTypes.actionSelect, b => b.objectType == objectTypes.instantBanana));
		Game.Press(buttonTypes.selectContinue);
		Game.Run(8);
	}

	/// <summary>
	/// Plays as a player who presses every unit and action button that is ready, until the level
	/// ends or the seconds run out.
	/// </summary>
	internal static void Fight(float seconds) {
		for (float t = 0; t < seconds && GameManager.instance.gameState != gameStates.finished; t++) {
			foreach (ButtonController b in GuiManager.instance.buttonList.Values.Where(b => b && (b.buttonType == buttonTypes.unit || b.buttonType == buttonTypes.action) && b.buttonActive).ToList()) {
				Game.Press(b);
			}
			Game.Run(1);
		}
	}

	[Fact]
	public void TheSelectMenuFillsTheSlotsAndContinueStartsTheLevel() => Fresh.Run(() => {
		ToLevel(9);
		Assert.Equal(gameScenes.selectMenu, GameManager.instance.gameScene);
		Assert.Equal(new[] { 14, 0 }, DataManager.selectedUnits.Take(2));
		Game.Press(Game.Button(buttonTypes.unitSelect, b => b.objectType == objectTypes.gorilla));
		Assert.Equal(new[] { 14, 1, 0 }, DataManager.selectedUnits.Take(3));
		Game.Press(Game.Button(buttonTypes.unitDeSelect, b => b.objectType == objectTypes.ape));
		Assert.Equal(new[] { 0, 1, 0 }, DataManager.selectedUnits.Take(3));
		Game.Press(buttonTypes.selectContinue);
		Game.Run(2);
		// Two action slots: the boost is in the first, the banana takes the second.
		Game.Press(Game.Button(buttonTypes.actionSelect, b => b.objectType == objectTypes.instantBanana));
		Assert.Equal(new[] { 31, 40 }, DataManager.selectedActions.Take(2));
		Game.Press(Game.Button(buttonTypes.actionDeSelect, b => b.objectType == objectTypes.coconutBoost));
		Assert.Equal(new[] { 0, 40 }, DataManager.selectedActions.Take(2));
		// Back from the actions slides the units in again; continue twice starts the level.
		Game.Press(buttonTypes.selectBack);
		Game.Run(2);
		Assert.Equal(gameScenes.selectMenu, GameManager.instance.gameScene);
		Game.Press(buttonTypes.selectContinue);
		Game.Run(2);
		Game.Press(buttonTypes.selectContinue);
		Game.Run(8);
		Assert.Equal(gameScenes.level, GameManager.instance.gameScene);
		Assert.Equal(gameStates.running, GameManager.instance.gameState);
		Assert.NotNull(Game.Button(buttonTypes.unit, b => b.objectType == objectTypes.gorilla));
		Assert.Null(Game.Button(buttonTypes.unit, b => b.objectType == objectTypes.ape));
		Assert.NotNull(Game.Button(buttonTypes.action, b => b.objectType == objectTypes.instantBanana));
		Play.NoErrors();
	});

	[Fact]
	public void AUnitSlotBoughtInTheSelectMenuKeepsTheChosenUnitsWhichStillComeOff() => Fresh.Run(() => {
		ToLevel(9);
		DataManager.acornAC = 2000;
		DataManager.instance.UpdateAcornAmount();
		Assert.True(Game.RunUntil(() => CameraController.instance.moveFinished, 60));
		Game.Run(2);
		Game.Press(Game.Button(buttonTypes.unitSelect, b => b.objectType == objectTypes.gorilla));
		Game.Press(Game.Button(buttonTypes.buySlot, b => b.objectKind == objectKinds.unit));
		Game.Press(PrefabManager.instance.buyUnitSlotItem);
		Game.Press(PrefabManager.instance.sConfirmBuy);
		Game.Run(1);
		Assert.Equal(new[] { 14, (int)objectTypes.gorilla }, DataManager.selectedUnits.Take(2));
		// The new bar's buttons are the ones the menu keeps, not the old bar's.
		ButtonController deselect = Game.Button(buttonTypes.unitDeSelect, b => b.objectType == objectTypes.gorilla);
		Assert.Same(deselect, GuiManager.instance.selectedUnitButtonTable[(int)objectTypes.gorilla]);
		Game.Press(deselect);
		Assert.Equal(new[] { 14, 0 }, DataManager.selectedUnits.Take(2));
		Assert.Equal(new[] { 14 }, GuiManager.instance.selectedUnitButtonTable.Keys);
		Play.NoErrors();
	});

	[Fact]
	public void AUnitSentCostsItsFoodAndRecharges() => Fresh.Run(() => {
		ToLevel(9);
		Select();
		ButtonController ape = Game.Button(buttonTypes.unit, b => b.objectType == objectTypes.ape);
		ButtonController banana = Game.Button(buttonTypes.action, b => b.objectType == objectTypes.instantBanana);
		Assert.True(Game.RunUntil(() => banana.buttonActive, 30));
		// The banana action pulls the trees' bananas in: food for the ape (20).
		Game.Press(banana);
		Assert.True(Game.RunUntil(() => ape.buttonActive, 30));
		int food = GameManager.instance.foodAmount;
		Game.Press(ape);
		Assert.Equal(food - 20, GameManager.instance.foodAmount);
		Assert.False(ape.buttonActive);
		NpcController sent = GameManager.instance.activeNpcController.Single(n => n.objectType == objectTypes.ape);
		Assert.Equal(80, sent.health);
		Game.Run(2);
		Assert.True(sent.thisTransform.position.x > 0);
		Assert.True(Game.RunUntil(() => ape.buttonActive || GameManager.instance.foodAmount < 20, 30));
		Play.NoErrors();
	});

	[Fact]
	public void APausedLevelStandsStillAndRestarts() => Fresh.Run(() => {
		ToLevel(9);
		Select();
		Game.Press(buttonTypes.pause);
		Assert.Equal(0, Time.timeScale);
		Assert.True(PrefabManager.instance.pauseWindow.gameObject.activeSelf);
		float time = GameManager.instance.levelTime;
		Game.Run(2);
		Assert.Equal(time, GameManager.instance.levelTime);
		Game.Press(buttonTypes.unPause);
		Assert.Equal(1, Time.timeScale);
		Assert.False(PrefabManager.instance.pauseWindow.gameObject.activeSelf);
		// The back key pauses a running level, as GuiManager.CatchQuit says.
		EnginePlayer.KeyUp(KeyCode.Escape);
		Game.Run(0.1f);
		Assert.True(PrefabManager.instance.pauseWindow.gameObject.activeSelf);
		Game.Press(buttonTypes.pauseRestart);
		Assert.True(Game.RunUntil(() => Application.loadedLevelName == "Loader", 5));
		Play.To("Level");
		Assert.Equal(gameScenes.selectMenu, GameManager.instance.gameScene);
		Assert.Equal(9, GameManager.level);
	});

	[Fact]
	public void AWonLevelPaysSetsItsStatusShowsTheUnlockAndSaves() => Fresh.Run(() => {
		// Upgraded units, so that they kill every jack before the jacks stop fighting.
		ToLevel(9, 8);
		Select();
		Fight(600);
		Assert.True(GameManager.instance.victory);
		Assert.Equal(GameManager.instance.enemiesAmount, GameManager.instance.enemiesKilled);
		Game.Run(10);
		Play.NoErrors();
		Assert.Equal(1, DataManager.levelDataList[9]["status"]);
		Assert.InRange(DataManager.levelDataList[9]["percent"], 1, 100);
		Assert.True(DataManager.levelDataList[9]["leaf"] > 0);
		var slot = DataManager.instance.variablesforSaving.saveSlot1;
		Assert.Equal(1, slot["levelStatus"][9]);
		Assert.Equal(DataManager.levelDataList[9]["percent"], slot["levelPercent"][9]);
		// Level 9 unlocks the tiger.
		Assert.Equal(1, slot["unitLevels"][3]);
		Game.Press(buttonTypes.victoryShowUnlock);
		Game.Run(3);
		Assert.Equal(gameScenes.unlockMenu, GameManager.instance.gameScene);
		Game.Press(buttonTypes.unlockObject);
		Game.Run(8);
		// The window grows with the wider of the camera's offsets, here the horizontal one.
		Assert.Equal(1f + (0.98f - 5f / (5f + GuiManager.instance.cameraHOffset)), GuiManager.instance.unlockWindow.localScale.x, 4);
		Game.Press(buttonTypes.levelContinue);
		Play.To("MapMenu");
	});

	[Fact]
	public void ALostHomeTreeIsADefeatAndRetryPlaysTheLevelAgain() => Fresh.Run(() => {
		ToLevel(15);
		Assert.True(Game.RunUntil(() => CameraController.instance.moveFinished, 60));
		Game.Run(2);
		Game.Press(buttonTypes.selectContinue);
		Game.Run(2);
		Game.Press(buttonTypes.selectContinue);
		Assert.True(Game.RunUntil(() => GameManager.instance.gameState == gameStates.finished, 600));
		Game.Run(10);
		Play.NoErrors();
		Assert.False(GameManager.instance.victory);
		Assert.Equal(TreeController.actionStates.dead, GameManager.instance.treeControllerTable[GameManager.instance.homeTree].actionState);
		Assert.Equal(1, DataManager.levelDataList[15]["defeat"]);
		Assert.Equal(0, DataManager.levelDataList[15]["status"]);
		Game.Press(buttonTypes.levelRetry);
		Assert.True(Game.RunUntil(() => Application.loadedLevelName == "Loader", 5));
		Play.To("Level");
		Assert.Equal(15, GameManager.level);
	});
}
