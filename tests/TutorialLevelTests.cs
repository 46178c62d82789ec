using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Level 1's tutorial stages played as a touch plays them, and the hint buttons in a level.
/// </summary>
public class TutorialLevelTests {
	/// <summary>
	/// A screen point left of the middle, where the GUI camera shows no button.
	/// </summary>
	static Vector2 Free() {
		return GuiManager.instance.camera.WorldToScreenPoint(new Vector3(-4, -2, 0));
	}

	static void Touch(Vector2 from, Vector2 to) {
		EnginePlayer.Touch(from, TouchPhase.Began);
		Game.Run(0.2f);
		EnginePlayer.Touch(to, TouchPhase.Ended);
		Game.Run(0.1f);
	}

	static bool Hint(int n) {
		return PrefabManager.instance.tooltipText.text == DataManager.tooltipText[n];
	}

	/// <summary>
	/// In the select menu once the camera has come to it: continue past the units and the actions
	/// into the level.
	/// </summary>
	static void Select() {
		Assert.True(Game.RunUntil(() => CameraController.instance.moveFinished, 60));
		Game.Run(2);
		Game.Press(buttonTypes.selectContinue);
		Game.Run(2);
		Game.Press(buttonTypes.selectContinue);
		Game.Run(8);
	}

	[Fact]
	public void StageZeroLeadsThroughItsHintsToAWinAndSavesTheNextStage() {
		string dataPath = Play.NewDataPath();
		Fresh.Run(() => {
			Play.ToLevelOne();
			PlayerController player = PlayerController.instance;
			GameManager game = GameManager.instance;
			Assert.True(Hint(0));
			// Swipe right: the player walks over the trees and ropes and stops by the last tree.
			Touch(Free(), Free() + new Vector2(200, 0));
			Assert.True(Game.RunUntil(() => Hint(1), 20));
			Assert.Equal(0, player.xSpeed);
			Assert.Equal(game.levelTreeList[2], player.treeGround);
			// Swipe left: back to the first tree, where the game stops for the stop hint.
			Game.Run(1);
			Touch(Free(), Free() - new Vector2(200, 0));
			Assert.False(GuiManager.instance.tooltipShowing);
			Assert.True(Game.RunUntil(() => Hint(30), 20));
			Assert.Equal(0, Time.timeScale);
			Assert.Equal(game.levelTreeList[1], player.treeGround);
			// A tap stops the player, a tap behind the player turns it, and the stage is won.
			Touch(Free(), Free());
			Assert.Equal(1, Time.timeScale);
			Assert.Equal(0, player.xSpeed);
			Assert.True(Game.RunUntil(() => Hint(31), 5));
			// This stop does not bring back the first stop's hint, which stays done.
			Assert.Equal(2, DataManager.tooltipStatus[1]);
			Game.Run(1);
			Vector2 behind = (Vector2)CameraController.instance.camera.WorldToScreenPoint(player.thisTransform.position) + new Vector2(100, 0);
			Touch(behind, behind);
			Assert.Equal(Vector2.right, player.moveDirection);
			Assert.True(Game.RunUntil(() => game.gameState == gameStates.finished, 10));
			Game.Run(5);
			Play.NoErrors();
			Assert.True(game.victory);
			Assert.Equal(1, DataManager.tutorialLevel);
			Assert.Equal(1, DataManager.instance.variablesforSaving.saveSlot1["tutorial"][0]);
			Assert.Equal(0, DataManager.levelDataList[1]["status"]);
		}, dataPath);
		Fresh.Run(() => {
			Play.ToMainMenu();
			Game.Press(buttonTypes.play);
			Play.To("MapMenu");
			Assert.Equal(1, DataManager.tutorialLevel);
		}, dataPath);
	}

	[Fact]
	public void AnEndlessRunLostWithANewItemShowsItsSlideOnContinue() => Fresh.Run(() => {
		LevelTests.ToMap(17);
		Game.Press(Game.Button(buttonTypes.endless, b => b == PrefabManager.instance.mapEndlessButton));
		Play.To("Level");
		Select();
		// A box of gold bananas (inventory entry 1) dropped as a jack drops it, and picked up.
		Transform drop = GameManager.instance.AddObject(2, 51, PlayerController.instance.thisTransform.position);
		GameManager.instance.collectControllerTable[drop].Collect();
		// Counted for the run; paid into the slot only when the run ends.
		Assert.Equal(1, GameManager.instance.survivalItemCollect[1]);
		Assert.Equal(0, DataManager.inventoryData[1]["amount"]);
		Assert.True(Game.RunUntil(() => GameManager.instance.gameState == gameStates.finished, 900));
		Game.Run(10);
		Play.NoErrors();
		Assert.Null(Game.Button(buttonTypes.levelRetry));
		Game.Press(buttonTypes.continueInventoryTooltip);
		Game.Run(3);
		Play.NoErrors();
		Assert.Equal(1, DataManager.inventoryData[1]["amount"]);
		Assert.Equal(new[] { 0, 1, 0, 0, 0, 0 }, DataManager.inventoryTooltip);
		Assert.Equal(1, DataManager.instance.variablesforSaving.saveSlot1["inventoryTooltip"][1]);
		Assert.NotNull(Game.Button(buttonTypes.levelRetry));
		Assert.NotNull(Game.Button(buttonTypes.pauseMapMenu));
	});

	[Fact]
	public void TheHintAfterAWinWithATreeLostGoesOnToTheContinueBarWhenTapped() => Fresh.Run(() => {
		// Upgraded units, sent only once the jacks have felled a tree: a win below 100%.
		LevelTests.ToMap(9, 8);
		Game.Press(Game.Button(buttonTypes.levelSelect, b => b.buttonLevel == 9));
		Play.To("Level");
		Select();
		Assert.True(Game.RunUntil(() => GameManager.instance.treeLostAmount > 0, 300));
		for (int t = 0; t < 600 && GameManager.instance.gameState != gameStates.finished; t++) {
			foreach (ButtonController b in GuiManager.instance.buttonList.Values.Where(b => b && (b.buttonType == buttonTypes.unit || b.buttonType == buttonTypes.action) && b.buttonActive).ToList()) {
				Game.Press(b);
			}
			Game.Run(1);
		}
		Assert.True(GameManager.instance.victory);
		Assert.True(Game.RunUntil(() => Hint(12), 15));
		Game.Run(1);
		Assert.False(GuiManager.instance.levelContinueBar.animation["LevelContinueBarShow"].enabled);
		Game.Press(PrefabManager.instance.tooltipButtonController);
		Assert.False(GuiManager.instance.tooltipShowing);
		Assert.True(GuiManager.instance.levelContinueBar.animation["LevelContinueBarShow"].enabled);
		Play.NoErrors();
	});
}
