using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelPlayTests {
	/// <summary>
	/// From the main menu through the intro into the tutorial, then the slot as wins of the levels
	/// before `level` leave it (with the action at `action` of DataManager.actionList learnt and the
	/// survival mode's hint seen), and the map.
	/// </summary>
	static void ToMap(int level, int action = 0) {
		Play.ToLevelOne();
		Play.WinsBefore(level);
		DataManager.instance.variablesforSaving.saveSlot1["actionLevels"][action] = 1;
		DataManager.instance.variablesforSaving.saveSlot1["tooltipStatus"][24] = 1;
		Play.ToMap();
	}

	/// <summary>
	/// The level's spot on the map; with only the ape and the boost in the slot the select menu
	/// passes by itself, and the level runs once its bars have come in and touches are read.
	/// </summary>
	static void ToLevel(int level) {
		Game.Press(Game.Button(buttonTypes.levelSelect, b => b.buttonLevel == level));
		Play.To("Level");
		Assert.True(Game.RunUntil(() => GameManager.instance.levelStart > 0, 30));
		Game.Run(0.2f);
	}

	/// <summary>
	/// The level's spot on the map, and in its select menu the action beside the boost; the level
	/// runs once touches are read.
	/// </summary>
	static void ToLevel(int level, objectTypes action) {
		Game.Press(Game.Button(buttonTypes.levelSelect, b => b.buttonLevel == level));
		Play.To("Level");
		Assert.True(Game.RunUntil(() => CameraController.instance.moveFinished, 60));
		Game.Run(2);
		Game.Press(Game.Button(buttonTypes.actionSelect, b => b.objectType == action));
		Game.Press(buttonTypes.selectContinue);
		Assert.True(Game.RunUntil(() => GameManager.instance.levelStart > 0, 30));
		Game.Run(0.2f);
	}

	/// <summary>A touch that begins at one screen point and ends at another a moment later.</summary>
	static void Swipe(float fromX, float toX, float y = 550) {
		EnginePlayer.Touch(new Vector2(fromX, y), TouchPhase.Began);
		Game.Run(0.1f);
		EnginePlayer.Touch(new Vector2(toX, y), TouchPhase.Ended);
		Game.Run(Game.frameTime);
	}

	static Vector2 OnScreen(Vector3 world) {
		Vector3 screen = CameraController.instance.camera.WorldToScreenPoint(world);
		return new Vector2(screen.x, screen.y);
	}

	[Fact]
	public void SwipesMoveThePlayerRightAndLeftAndATapStopsOrTurnsIt() => Fresh.Run(() => {
		ToMap(9);
		ToLevel(9);
		PlayerController player = PlayerController.instance;
		float x = player.thisTransform.position.x;
		Swipe(500, 700);
		Assert.Equal(1, player.xSpeed);
		Assert.Equal(Vector2.right, player.moveDirection);
		Game.Run(1);
		Assert.True(player.thisTransform.position.x > x);
		// A tap (no travel) stops a walking player.
		Swipe(640, 640);
		Assert.Equal(0, player.xSpeed);
		x = player.thisTransform.position.x;
		Swipe(700, 500);
		Assert.Equal(-1, player.xSpeed);
		Assert.Equal(-Vector2.right, player.moveDirection);
		Game.Run(0.5f);
		Assert.True(player.thisTransform.position.x < x);
		Swipe(640, 640);
		Assert.Equal(0, player.xSpeed);
		// Standing, a tap on the side the player is not facing turns it.
		Vector2 at = OnScreen(player.thisTransform.position) + new Vector2(200, 0);
		Swipe(at.x, at.x, at.y);
		Assert.Equal(Vector2.right, player.moveDirection);
		Assert.Equal(0, player.xSpeed);
		// A touch that begins and ends on a button is the button's, not a move.
		Transform pause = Game.Button(buttonTypes.pause).transform;
		Vector3 onPause = GuiManager.instance.camera.WorldToScreenPoint(pause.position);
		Swipe(onPause.x, onPause.x, onPause.y);
		Assert.True(PrefabManager.instance.pauseWindow.gameObject.activeSelf);
		Assert.Equal(0, player.xSpeed);
		Play.NoErrors();
	});

	[Fact]
	public void TheBoostSpeedsThePlayersThrowsAndBigEndsItWithMoreHealth() => Fresh.Run(() => {
		ToMap(9, 3);
		// The big monkey beside the boost.
		ToLevel(9, objectTypes.playerBig);
		PlayerController player = PlayerController.instance;
		// Right along the ground until it stops, where the jacks come into range.
		Swipe(500, 700);
		Assert.True(Game.RunUntil(() => player.xSpeed == 0, 40));
		ButtonController boost = Game.Button(buttonTypes.action, b => b.objectType == objectTypes.coconutBoost);
		ButtonController big = Game.Button(buttonTypes.action, b => b.objectType == objectTypes.playerBig);
		Assert.True(Game.RunUntil(() => boost.buttonActive, 40));
		Game.Press(boost);
		Assert.True(player.boost);
		Assert.Equal(0.05f, player.currentAttackSpeed);
		Assert.False(boost.buttonActive);
		Assert.True(Game.RunUntil(() => big.buttonActive, 30));
		float health = player.maxHealth;
		Game.Press(big);
		Assert.True(player.big);
		Assert.False(player.boost);
		Assert.True(player.maxHealth > health);
		Assert.False(big.buttonActive);
		// Some seconds later the monkey is small again, with its health as before.
		Assert.True(Game.RunUntil(() => !player.big, 20));
		Assert.Equal(health, player.maxHealth);
		Play.NoErrors();
	});

	[Fact]
	public void PowerUpsChosenBeforeTheLevelComeFromTheSlotAndWork() => Fresh.Run(() => {
		ToMap(9);
		// Two time tricks and a magnet in the slot's inventory.
		DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryTime)]["amount"] = 2;
		DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryMagnet)]["amount"] = 1;
		Game.Press(Game.Button(buttonTypes.levelSelect, b => b.buttonLevel == 9));
		Play.To("Level");
		Assert.True(Game.RunUntil(() => GuiManager.instance.tooltipShowing, 30));
		// The first time, a tip; a touch anywhere starts the countdown.
		EnginePlayer.Touch(new Vector2(640, 550), TouchPhase.Began);
		Game.Run(0.2f);
		Assert.False(GuiManager.instance.tooltipShowing);
		Game.Press(Game.Button(buttonTypes.powerUpSelect, b => b.objectType == objectTypes.inventoryTime));
		Game.Press(Game.Button(buttonTypes.powerUpSelect, b => b.objectType == objectTypes.inventoryMagnet));
		Assert.Equal(1, DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryTime)]["amount"]);
		Assert.Equal(0, DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryMagnet)]["amount"]);
		Assert.True(GameManager.instance.powerTime && GameManager.instance.powerMagnet);
		Assert.False(GameManager.instance.powerBurger || GameManager.instance.powerPepper);
		Assert.Equal(2, GuiManager.instance.powerUpIcons.Count);
		// After the countdown the time trick halves the buttons' refresh (the boost's 6 to 3).
		ButtonController boost = Game.Button(buttonTypes.action, b => b.objectType == objectTypes.coconutBoost);
		Assert.True(Game.RunUntil(() => GameManager.instance.levelStart > 0, 30));
		Assert.Equal(3, boost.currentRefreshTime);
		// With the magnet, an acorn and a leaf that fall as a whacked jack's loot are collected.
		foreach (objectTypes loot in new[] { objectTypes.acorn, objectTypes.leaf }) {
			Transform drop = GameManager.instance.AddObject(2, (int)loot, new Vector3(12, 1, 0));
			GameManager.instance.collectControllerTable[drop].GroundSpawn();
		}
		Assert.True(Game.RunUntil(() => GameManager.instance.acornLevelCollected == 1 && GameManager.instance.leafLevelCollected == 1, 5));
		Play.NoErrors();
	});

	[Fact]
	public void ConsumedMelonAndMushroomComeOffTheSlotAndTakeEffect() => Fresh.Run(() => {
		ToMap(9);
		DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryMelon)]["amount"] = 2;
		DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryMushroom)]["amount"] = 1;
		ToLevel(9);
		ButtonController melon = Game.Button(buttonTypes.consumeItem, b => b.objectType == objectTypes.inventoryMelon);
		ButtonController mushroom = Game.Button(buttonTypes.consumeItem, b => b.objectType == objectTypes.inventoryMushroom);
		// The items' hint holds the level still for its five seconds.
		Assert.True(Game.RunUntil(() => !GuiManager.instance.tooltipShowing, 10));
		Game.Press(melon);
		Assert.Equal(1, DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryMelon)]["amount"]);
		Assert.Equal("1", melon.textMesh.text);
		Assert.Equal(1, GameManager.instance.melonConsumed);
		Game.Press(mushroom);
		Assert.Equal(0, DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryMushroom)]["amount"]);
		Assert.True(GameManager.instance.mushroomEffect);
		// An empty item does nothing more.
		Game.Press(mushroom);
		Assert.Equal(1, GameManager.instance.mushroomConsumed);
		Play.NoErrors();
	});

	[Fact]
	public void QuitFromThePauseWindowAsksAndGoesBackToTheMap() => Fresh.Run(() => {
		ToMap(9);
		ToLevel(9);
		Game.Press(buttonTypes.pause);
		Game.Press(buttonTypes.pauseMapMenu);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(30, PrefabManager.instance.quitWindow.gameObject.layer);
		Game.Press(buttonTypes.quit);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(gameStates.finished, GameManager.instance.gameState);
		Play.To("MapMenu");
	});

	[Fact]
	public void SkipShowsTheResultsAtOnceAndTheirQuitGoesToTheMap() => Fresh.Run(() => {
		ToMap(22);
		ToLevel(22);
		Assert.True(Game.RunUntil(() => PrefabManager.instance.defeatWindow.gameObject.layer == 25, 300));
		Game.Press(buttonTypes.gameOverSkip);
		Assert.True(GuiManager.instance.skipAwardDisplay);
		// The rows and the award come up in the same moment the skip is seen.
		Game.Run(0.6f);
		Assert.Equal(25, PrefabManager.instance.acornAwardText.gameObject.layer);
		Game.Run(1);
		Game.Press(Game.Button(buttonTypes.pauseMapMenu, b => b.transform.parent != PrefabManager.instance.pauseWindow));
		Play.To("MapMenu");
	});

	[Fact]
	public void BananasPickedUpByTouchFeedAUnitAndThePlayersThrowsKillJacks() => Fresh.Run(() => {
		ToMap(3);
		ToLevel(3);
		PlayerController player = PlayerController.instance;
		ButtonController ape = Game.Button(buttonTypes.unit, b => b.objectType == objectTypes.ape);
		Assert.Equal(0, GameManager.instance.foodAmount);
		// Along the trees the player picks their bananas, 5 food each, enough for the ape (20).
		Swipe(500, 700);
		Assert.True(Game.RunUntil(() => ape.buttonActive, 10));
		Assert.Equal(0, GameManager.instance.foodAmount % 5);
		Game.Press(ape);
		Assert.Contains(GameManager.instance.activeNpcController, n => n.objectType == objectTypes.ape);
		// On the last tree the player throws at the jacks that come to chop it, from 5 and more away,
		// where the ape is not yet: the throws hit, and whack jacks.
		Assert.True(Game.RunUntil(() => player.attacking && player.target.position.x > player.thisTransform.position.x + 5, 60));
		NpcController jack = GameManager.instance.npcControllerTable[player.target];
		float health = jack.health;
		Assert.True(Game.RunUntil(() => jack.health < health, 5));
		Assert.True(Game.RunUntil(() => GameManager.instance.enemiesKilled > 0, 60));
		Play.NoErrors();
	});

	[Fact]
	public void AJackNextToThePlayerOnTheGroundHitsIt() => Fresh.Run(() => {
		PlayerController player = OnTheGround();
		Assert.True(Game.RunUntil(() => player.health < player.maxHealth, 30));
		Assert.Contains(GameManager.instance.activeNpcController, n => n.objectKind == objectKinds.enemy && n.target == player.thisTransform);
		Play.NoErrors();
	});

	[Fact]
	public void MeatDroppedInThePlayersPathOnTheGroundIsFood() => Fresh.Run(() => {
		PlayerController player = OnTheGround();
		int food = GameManager.instance.foodAmount;
		// Dropped as a jack drops its loot: it lands 0.7 to 1.2 on, where the player stands.
		Transform meat = GameManager.instance.AddObject(2, (int)objectTypes.meat, player.thisTransform.position + new Vector3(-0.95f, 1, 0));
		GameManager.instance.collectControllerTable[meat].GroundSpawn();
		Assert.True(Game.RunUntil(() => !GameManager.instance.objectListTable[2][(int)objectTypes.meat].Contains(meat), 5));
		Assert.Equal(food + 5, GameManager.instance.foodAmount);
		Play.NoErrors();
	});

	[Fact]
	public void InLevelSixteenParachutersComeDownBesideATreeButNotTheHomeTree() => Fresh.Run(() => {
		ToMap(16);
		ToLevel(16);
		// Level 16 has the home tree at 0 and trees at 10 and 18; a parachuter lands 3.5 to 5 past
		// the tree it picks.
		for (int i = 0; i < 4; i++) {
			Transform jack = GameManager.instance.AddObject(1, (int)objectTypes.jackParachute, Vector3.zero);
			Assert.True(jack.position.x > 10, "landed at " + jack.position.x);
		}
		Play.NoErrors();
	});

	[Fact]
	public void TheApeCalledWithSticksHitsWithTheApesOwnStrengthAndTheSticks() => Fresh.Run(() => {
		ToMap(9, 4);
		ToLevel(9, objectTypes.bambooSticks);
		var ape = DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)objectTypes.ape)];
		var sticks = DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectTypes.bambooSticks)];
		NpcController stickApe = GameManager.instance.npcControllerTable[GameManager.instance.objectPoolTable[0][(int)objectTypes.apeStick][0]];
		// With the day's bonus of 10% damage, which the slot holds from its start.
		Assert.Equal(0, DataManager.dbFUnlock);
		Assert.Equal((GameManager.CalculateUnitDamage(ape["lv"], ape["dmg"]) + GameManager.CalculateUnitDamage(sticks["lv"], sticks["dmg"] - 2)) * 0.35f * 1.1f, stickApe.damage, 4);
		Play.NoErrors();
	});

	/// <summary>
	/// Level 9 with a jack just come in at the right edge, far from the player.
	/// </summary>
	static NpcController AJack() {
		ToMap(9);
		ToLevel(9);
		NpcController jack = GameManager.instance.npcControllerTable[GameManager.instance.AddObject(1, (int)objectTypes.jackAxe, Vector3.zero)];
		Game.Run(0.5f);
		return jack;
	}

	[Fact]
	public void ASecondMushroomDotOnAJackStillSickGoesOnWithTheMushroomsDamage() => Fresh.Run(() => {
		NpcController jack = AJack();
		// The mushroom's dot: 20 damage at once, then a tick of 6 every 2 s for 10 s; a second one
		// comes while the first runs, and its ticks follow the first's.
		jack.MushroomDotDamage();
		Game.Run(5);
		jack.MushroomDotDamage();
		Game.Run(6);
		float health = jack.health;
		Game.Run(2);
		Assert.Equal(damageStates.dot, jack.damageState);
		Assert.Equal(health - 6, jack.health);
		Play.NoErrors();
	});

	[Fact]
	public void AJackKilledWhileSickComesBackFromThePoolAbleToFallSickAgain() => Fresh.Run(() => {
		NpcController jack = AJack();
		jack.MushroomDotDamage();
		Game.Run(0.1f);
		Assert.Equal(damageStates.dot, jack.damageState);
		jack.TakeDamage(attackColors.red, damageTypes.dd, 1, jack.health, Vector2.right);
		Assert.True(Game.RunUntil(() => GameManager.instance.objectPoolTable[1][(int)objectTypes.jackAxe].Contains(jack.thisTransform), 10));
		Assert.Same(jack.thisTransform, GameManager.instance.AddObject(1, (int)objectTypes.jackAxe, Vector3.zero));
		Game.Run(0.5f);
		jack.MushroomDotDamage();
		float health = jack.health;
		Game.Run(2.5f);
		Assert.Equal(health - 6, jack.health);
		Play.NoErrors();
	});

	/// <summary>
	/// Level 3, along the trees to the last one, where the player stops; a swipe on walks off it,
	/// down to the ground, where a tap stops it short of the level's edge and its damage over time.
	/// </summary>
	static PlayerController OnTheGround() {
		ToMap(3);
		ToLevel(3);
		PlayerController player = PlayerController.instance;
		Swipe(500, 700);
		Assert.True(Game.RunUntil(() => player.xSpeed == 0, 20));
		Swipe(500, 700);
		Assert.True(Game.RunUntil(() => player.groundContact == PlayerController.groundContacts.ground, 5));
		Swipe(640, 640);
		Assert.True(player.thisTransform.position.y < 0.5f);
		Assert.True(player.thisTransform.position.x + 1.2f < GameManager.instance.levelWidth);
		return player;
	}
}
