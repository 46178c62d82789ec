/*
 * Exercises the map menu with simulated touches: level buttons named from saved percents, loading
 * a level or the main menu, dragging, the upgrade window with its tabs, costs, maximum and reset,
 * the endless and map-unlock offers, the daily reward, the rating and unit pop-ups, the
 * coming-soon notice, and the debug-only buttons. Each test writes slot 1's lists in memory, then
 * enters the map through the main menu so the map reads them; later changes need ToMapAgain.
 * buttonLayer is 25 on the bare map, 26 with a window open and 27 with a confirm over it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The map menu's jobs, from a started game with a used slot 1 (written into the slot the way
/// the save code keeps it, then chosen on the main menu).
/// </summary>
public class MapMenuTests {
	static Dictionary<string, List<int>> Slot() {
		// This is slot 1's live save table, so writes here change the game's data directly and
		// show once the map is entered.
		return DataManager.instance.variablesforSaving.saveSlot1;
	}

	/// <summary>
	/// Main menu, slot 1 holding the finished tutorial and the survival mode's hint seen, the given
	/// leaves and level percents (level 1 first), then play and slot 1 into the map; the day's
	/// reward pop-up is put away with the back key.
	/// </summary>
	static void ToMap(int leaves, params int[] percents) {
		Play.ToMainMenu();
		Slot()["active"][0] = 1;
		Slot()["tutorial"][0] = 3;
		Slot()["tooltipStatus"][24] = 1;
		Slot()["unitLevels"][1] = 1;
		for (int i = 0; i < percents.Length; i++) {
			// levelStatus and levelPercent are indexed from 1, so percents[0] lands in level 1's
			// place. For instance, ToMap(0, 100, 30) marks levels 1 and 2 won, at 100 and 30.
			Slot()["levelStatus"][i + 1] = 1;
			Slot()["levelPercent"][i + 1] = percents[i];
		}
		Enter(leaves);
	}

	/// <summary>
	/// From the main menu with the given leaves in slot 1: play, slot 1 (its window shows in debug
	/// mode), and the day's reward pop-up put away with the back key.
	/// </summary>
	static void Enter(int leaves) {
		// The leaves are written into acornCollected just before entering, so each test starts the
		// map with exactly that amount.
		Slot()["acornCollected"][0] = leaves;
		Game.Press(buttonTypes.play);
		Game.Run(1);
		// Only in debug mode does the slot window appear here, so the test waits for layer 26 and
		// then picks slot 1.
		if (Loader.debugMode) {
			Assert.True(Game.RunUntil(() => GuiManager.instance.buttonLayer == 26, 5));
			Game.Press(Game.Button(buttonTypes.saveSlot, b => b.thisSaveSlot == 1));
		}
		Play.ToMapMenu();
	}

	static ButtonController Level(int level) {
		return Game.Button(buttonTypes.levelSelect, b => b.buttonLevel == level);
	}

	static void OpenUpgrades() {
		Game.Press(PrefabManager.instance.mapUpgradeButton);
		Game.Run(1);
		Assert.True(GuiManager.instance.upgradeWindowOpen);
	}

	static int Lv(objectTypes unit) {
		// unitList and unitDataList line up by index, so the type's place in one finds its data in
		// the other. Unlock below uses unlockList and unlockDataList the same way and returns the
		// live entry the tests write to.
		return DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)unit)]["lv"];
	}

	static Dictionary<string, int> Unlock(objectTypes type) {
		return DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)type)];
	}

	[Fact]
	public void TheMapShowsAButtonForEachLevelTheSaveOpensWithItsDoneState() => Fresh.Run(() => {
		// Six levels are saved as won, with percents 100, 30, 50, 70, 0 and 100.
		ToMap(0, 100, 30, 50, 70, 0, 100);
		// Buttons 1 to 8 are expected for these six saved levels. The null check in Where skips
		// entries of buttonList whose objects are destroyed.
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, GuiManager.instance.buttonList.Values.Where(b => b && b.buttonType == buttonTypes.levelSelect).Select(b => b.buttonLevel).OrderBy(l => l));
		Assert.StartsWith("mapButtonTutorialDone", Level(1).name);
		// The percents 30, 50 and 70 give the Done25, Done50 and Done75 names, and level 1 at 100
		// shows as TutorialDone.
		Assert.StartsWith("mapButtonDone25", Level(2).name);
		Assert.StartsWith("mapButtonDone50", Level(3).name);
		Assert.StartsWith("mapButtonDone75", Level(4).name);
		Assert.Equal("Level6", Level(6).name);
		Assert.All(new[] { 5, 7, 8 }, l => Assert.DoesNotContain("Level", Level(l).name));
		// Level 9 exists but stays hidden on layer 1.
		Assert.Equal(1, PrefabManager.instance.mapButtons.Find("Level9").gameObject.layer);
	});

	[Fact]
	public void LevelSelectLoadsThatLevelsSelectMenu() => Fresh.Run(() => {
		ToMap(0, 100);
		Game.Press(Level(2));
		Play.To("Level");
		Assert.Equal(2, GameManager.level);
		Assert.Equal(gameScenes.selectMenu, GameManager.instance.gameScene);
	});

	[Fact]
	public void MainMenuGoesBackToTheMainMenu() => Fresh.Run(() => {
		ToMap(0, 100);
		Game.Press(buttonTypes.mainMenu);
		Play.To("MainMenu");
		Assert.Equal(gameScenes.mainMenu, GameManager.instance.gameScene);
	});

	[Fact]
	public void DraggingMovesTheMapWithinItsLimits() => Fresh.Run(() => {
		ToMap(0, 100);
		Transform map = PrefabManager.instance.map;
		Camera camera = GuiManager.instance.camera;
		Vector3 start = map.position;
		// The touch starts on a point below the map's centre, turned to screen pixels with the GUI
		// camera.
		Vector3 from = camera.WorldToScreenPoint(new Vector3(0, -6, 0));
		EnginePlayer.Touch(from, TouchPhase.Began);
		Game.Run(0.05f);
		// A 2000-pixel pull to the left is far more than the map can move, so the move has to end
		// at the limit.
		EnginePlayer.Touch(from + new Vector3(-2000, 0, 0), TouchPhase.Moved);
		Game.Run(3);
		EnginePlayer.Touch(from + new Vector3(-2000, 0, 0), TouchPhase.Ended);
		Game.Run(0.1f);
		Assert.True(map.position.x < start.x);
		// The drag stops at the map's left limit (5.5 less the screen's extra width).
		Assert.Equal(-(5.5f - GuiManager.instance.cameraHOffset), map.position.x, 2);
		// Only x changes: the drag moves the map sideways and never vertically.
		Assert.Equal(start.y, map.position.y, 3);
	});

	[Fact]
	public void UpgradeTabSwitchesBetweenUnitsAndActions() => Fresh.Run(() => {
		ToMap(0, 100);
		OpenUpgrades();
		Game.Press(Game.Button(buttonTypes.upgradeTab, b => b.objectKind == objectKinds.action));
		// Switching tabs also changes what the shared upgrade button targets: coconutBoost under
		// actions and player under units. The active tab shows on layer 25 and the other on layer
		// 1.
		Assert.Equal(objectKinds.action, PrefabManager.instance.upgradeButtonController.objectKind);
		Assert.Equal(objectTypes.coconutBoost, PrefabManager.instance.upgradeButtonController.objectType);
		Assert.Equal(25, PrefabManager.instance.upgradeTabActions.gameObject.layer);
		Assert.Equal(1, PrefabManager.instance.upgradeTabUnits.gameObject.layer);
		Game.Press(Game.Button(buttonTypes.upgradeTab, b => b.objectKind == objectKinds.unit));
		Assert.Equal(objectTypes.player, PrefabManager.instance.upgradeButtonController.objectType);
		Assert.Equal(25, PrefabManager.instance.upgradeTabUnits.gameObject.layer);
		Play.NoErrors();
	});

	[Fact]
	public void UpgradeSelectShowsThePortraitWithLevelHpAndDamageNowAndNext() => Fresh.Run(() => {
		ToMap(0, 100);
		OpenUpgrades();
		// Choosing the ape fills the details panel from unitDataList. The now and next values come
		// from CalculateUnitHp and CalculateUnitDamage at lv and lv + 1, shown as text, with one
		// portrait placed in its container.
		Game.Press(Game.Button(buttonTypes.upgradeSelect, b => b.objectType == objectTypes.ape));
		Dictionary<string, int> ape = DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)objectTypes.ape)];
		Assert.Equal(objectTypes.ape, PrefabManager.instance.upgradeButtonController.objectType);
		Assert.Equal("" + ape["lv"], PrefabManager.instance.upgradeDetailsLevel.text);
		Assert.Equal("" + GameManager.CalculateUnitHp(ape["lv"], ape["hp"]), PrefabManager.instance.upgradeDetailsHp.text);
		Assert.Equal("" + GameManager.CalculateUnitDamage(ape["lv"], ape["dmg"]), PrefabManager.instance.upgradeDetailsDmg.text);
		Assert.Equal("" + GameManager.CalculateUnitHp(ape["lv"] + 1, ape["hp"]), PrefabManager.instance.upgradeNextHp.text);
		Assert.Equal("" + GameManager.CalculateUnitDamage(ape["lv"] + 1, ape["dmg"]), PrefabManager.instance.upgradeNextDmg.text);
		Assert.Equal(1, PrefabManager.instance.upgradeDetailsPortraitContainer.childCount);
		Play.NoErrors();
	});

	[Fact]
	public void TheNextHpShowsForAUnitAfterTheActionsTab() => Fresh.Run(() => {
		ToMap(0, 100);
		OpenUpgrades();
		Game.Press(Game.Button(buttonTypes.upgradeTab, b => b.objectKind == objectKinds.action));
		// The next-level hp is hidden under the actions tab and shows again, with next damage, on
		// layer 26 once units are chosen.
		Assert.Equal(1, PrefabManager.instance.upgradeNextHp.gameObject.layer);
		Game.Press(Game.Button(buttonTypes.upgradeTab, b => b.objectKind == objectKinds.unit));
		Assert.Equal(26, PrefabManager.instance.upgradeNextHp.gameObject.layer);
		Assert.Equal(26, PrefabManager.instance.upgradeNextDmg.gameObject.layer);
		Play.NoErrors();
	});

	[Fact]
	public void UpgradeSpendsTheLeavesItAsksAndThenRefusesWhenShort() => Fresh.Run(() => {
		ToMap(0, 100);
		Slot()["unitLevels"][0] = 2;
		int cost = DataManager.GetUpgradeCost(0, (int)objectTypes.player, 2);
		// The leaves buy exactly one step and fall one short of the next. For example, with costs
		// of 100 for level 2 and 150 for level 3, 249 leaves leave 149 after the first upgrade,
		// one less than the next costs.
		int leaves = cost + DataManager.GetUpgradeCost(0, (int)objectTypes.player, 3) - 1;
		// The level is changed after entering the map, so the game must re-enter for the new level
		// and leaf count to be read.
		ToMapAgain(leaves);
		OpenUpgrades();
		ButtonController upgrade = PrefabManager.instance.upgradeButtonController;
		Assert.Equal(cost, upgrade.upgradeCost);
		Assert.True(upgrade.buttonActive);
		Game.Press(upgrade);
		// One press takes the player from level 2 to 3, and the leaf count and the window's leaf
		// text both drop by the cost.
		Assert.Equal(3, Lv(objectTypes.player));
		Assert.Equal(leaves - cost, DataManager.leafAmount);
		Assert.Equal("" + (leaves - cost), PrefabManager.instance.upgradeAcornAmount.text);
		// Short of the next level's leaves: the code's own refusal is the greyed button that a touch
		// no longer releases.
		Assert.False(upgrade.buttonActive);
		Play.NoErrors();
	});

	/// <summary>
	/// Back to the main menu and into the map again, so that the slot's data is read anew.
	/// </summary>
	static void ToMapAgain(int leaves) {
		Game.Press(buttonTypes.mainMenu);
		Play.To("MainMenu");
		Enter(leaves);
	}

	[Fact]
	public void UpgradeStopsAtTheMaximumLevel() => Fresh.Run(() => {
		ToMap(0, 100);
		// Starting one below maxUpgradeLevel, a single press reaches the maximum, and the
		// plentiful leaves make the cost no obstacle.
		Slot()["unitLevels"][0] = DataManager.maxUpgradeLevel - 1;
		ToMapAgain(99999);
		OpenUpgrades();
		ButtonController upgrade = PrefabManager.instance.upgradeButtonController;
		Game.Press(upgrade);
		Assert.Equal(DataManager.maxUpgradeLevel, Lv(objectTypes.player));
		Assert.False(upgrade.buttonActive);
		// At the maximum, the upgrade button greys and the max marker shows on layer 26.
		Assert.Equal(26, PrefabManager.instance.upgradeButtonMax.gameObject.layer);
		Play.NoErrors();
	});

	[Fact]
	public void UpgradeResetConfirmGivesTheLeavesBackAndUsesAReset() => Fresh.Run(() => {
		ToMap(0, 100);
		Slot()["unitLevels"][0] = 4;
		ToMapAgain(500);
		// This sets the stock of resets directly in the unlock data, after entering, for the reset
		// window to check.
		Unlock(objectTypes.upgradeReset)["amount"] = 1;
		OpenUpgrades();
		int spent = DataManager.leafAmountSpent;
		// leafAmountSpent already counts what levels 2 to 4 cost, so the shown leaves are 500 less
		// that sum.
		Assert.Equal(500 - spent, DataManager.leafAmount);
		Game.Press(PrefabManager.instance.upgradeResetButton);
		// The reset button opens a confirm on layer 27. Confirming puts the player back at level
		// 1, refunds every spent leaf back to 500, uses the one reset and returns to layer 26.
		Assert.Equal(27, GuiManager.instance.buttonLayer);
		Assert.Equal(27, PrefabManager.instance.upgradeResetText.transform.parent.gameObject.layer);
		Game.Press(PrefabManager.instance.upgradeResetConfirm);
		Assert.Equal(1, Lv(objectTypes.player));
		Assert.Equal(500, DataManager.leafAmount);
		Assert.Equal(0, Unlock(objectTypes.upgradeReset)["amount"]);
		Assert.Equal(26, GuiManager.instance.buttonLayer);
		Assert.Equal(1, PrefabManager.instance.upgradeResetText.transform.parent.gameObject.layer);
		Play.NoErrors();
	});

	[Fact]
	public void UpgradeResetCancelKeepsTheLevel() => Fresh.Run(() => {
		ToMap(0, 100);
		Slot()["unitLevels"][0] = 4;
		ToMapAgain(500);
		Unlock(objectTypes.upgradeReset)["amount"] = 1;
		OpenUpgrades();
		Game.Press(PrefabManager.instance.upgradeResetButton);
		// Cancel closes the confirm without touching the level or the reset count.
		Game.Press(PrefabManager.instance.upgradeResetCancel);
		Assert.Equal(4, Lv(objectTypes.player));
		Assert.Equal(1, Unlock(objectTypes.upgradeReset)["amount"]);
		Assert.Equal(26, GuiManager.instance.buttonLayer);
		Play.NoErrors();
	});

	[Fact]
	public void UpgradeResetWithoutResetsOffersTheShop() => Fresh.Run(() => {
		ToMap(0, 100);
		Slot()["unitLevels"][0] = 4;
		ToMapAgain(500);
		OpenUpgrades();
		Game.Press(PrefabManager.instance.upgradeResetButton);
		// With no resets in stock, the window offers buying one instead of confirming. Pressing
		// buy closes the upgrade window and opens the shop with the level unchanged.
		Assert.True(PrefabManager.instance.upgradeResetBuy.gameObject.activeSelf);
		Assert.False(PrefabManager.instance.upgradeResetConfirm.gameObject.activeSelf);
		Game.Press(PrefabManager.instance.upgradeResetBuy);
		Game.Run(2);
		Assert.False(GuiManager.instance.upgradeWindowOpen);
		Assert.True(GuiManager.instance.sWindowOpen);
		Assert.Equal(4, Lv(objectTypes.player));
		Play.NoErrors();
	});

	[Fact]
	public void UpgradeDoneClosesTheWindow() => Fresh.Run(() => {
		ToMap(0, 100);
		OpenUpgrades();
		// Done closes the upgrade window and drops the layer from 26 back to 25.
		Game.Press(PrefabManager.instance.upgradeDone);
		Game.Run(1);
		Assert.False(GuiManager.instance.upgradeWindowOpen);
		Assert.Equal(25, GuiManager.instance.buttonLayer);
		Play.NoErrors();
	});

	[Fact]
	public void EndlessWhileLockedShowsItsNoticeAndCloseRestoresTheLayer() => Fresh.Run(() => {
		ToMap(0, 100);
		// Endless is still locked here, as only level 1 is won, so the press shows a notice on
		// layer 26 instead of loading. Close hides it on layer 1 and returns to 25 with the map
		// still loaded.
		Game.Press(buttonTypes.endless);
		Assert.Equal(26, PrefabManager.instance.endlessWindow.gameObject.layer);
		Assert.Equal(26, GuiManager.instance.buttonLayer);
		Game.Press(buttonTypes.endlessWindowClose);
		Assert.Equal(1, PrefabManager.instance.endlessWindow.gameObject.layer);
		Assert.Equal(25, GuiManager.instance.buttonLayer);
		Assert.Equal("MapMenu", Application.loadedLevelName);
	});

	[Fact]
	public void EndlessOnceUnlockedStartsLevelZero() => Fresh.Run(() => {
		ToMap(0, 100);
		// Setting the special-unlock entry found for 48 opens endless without winning the levels
		// before it, and the press then loads level 0.
		Slot()["specialUnlockLevels"][GameManager.IndexOfInt(DataManager.specialUnlockList, 48)] = 1;
		ToMapAgain(0);
		Game.Press(buttonTypes.endless);
		Play.To("Level");
		Assert.Equal(0, GameManager.level);
	});

	[Fact]
	public void UnlockMapOpensTheMapUnlockOfferAndItsCloseShutsIt() => Fresh.Run(() => {
		ToMap(0, 100);
		Game.Press(buttonTypes.unlockMap);
		// The map-unlock offer opens at layer 26. Its close is checked after half a second, by
		// which time the layer is back at 25 and the offer has left layer 26.
		Assert.Equal(26, PrefabManager.instance.buyUnlockMapItem.gameObject.layer);
		Assert.Equal(26, GuiManager.instance.buttonLayer);
		Game.Press(PrefabManager.instance.buyUnlockMapItemClose);
		Game.Run(0.5f);
		Assert.Equal(25, GuiManager.instance.buttonLayer);
		Assert.NotEqual(26, PrefabManager.instance.buyUnlockMapItem.gameObject.layer);
		Play.NoErrors();
	});

	[Fact]
	public void TheDaysRewardIsPaidOncePerDay() => Fresh.Run(() => {
		Play.ToMainMenu();
		// The slot is set up without ToMap, so the day's reward pop-up is still showing when the
		// map opens.
		Slot()["active"][0] = 1;
		Slot()["tutorial"][0] = 3;
		Slot()["levelStatus"][1] = 1;
		Game.Press(buttonTypes.play);
		Game.Run(1);
		Play.To("MapMenu");
		Assert.True(GuiManager.instance.popUpShowing);
		Assert.Equal(0, DataManager.dailyAwardIndex);
		int[] rewards = DataManager.dailyAwardData[0]["reward"];
		int[] amounts = DataManager.dailyAwardData[0]["amount"];
		int leaves = DataManager.leafAmount, acorns = DataManager.acornAmount;
		Game.Press(PrefabManager.instance.dailyAcceptButton);
		// Accepting moves dailyAwardIndex from 0 to 1, which is how a second claim on the same day
		// is refused.
		Assert.Equal(1, DataManager.dailyAwardIndex);
		int leafPaid = 0, acornPaid = 0;
		for (int i = 0; i < rewards.Length; i++) {
			// The expected gain sums the amounts whose reward type is leaf or acorn in day 0's
			// parallel lists. For example, rewards leaf and acorn with amounts 50 and 2 would mean
			// 50 more leaves and 2 more acorns.
			leafPaid += rewards[i] == (int)objectTypes.leaf ? amounts[i] : 0;
			acornPaid += rewards[i] == (int)objectTypes.acorn ? amounts[i] : 0;
		}
		Assert.Equal(leaves + leafPaid, DataManager.leafAmount);
		Assert.Equal(acorns + acornPaid, DataManager.acornAmount);
		Assert.False(GuiManager.instance.popUpShowing);
		// The daily window lists the 31 days; none can be claimed again today.
		Game.Press(PrefabManager.instance.dailyWindowButton);
		Game.Run(1);
		Assert.True(GuiManager.instance.dailyWindowOpen);
		List<ButtonController> days = GuiManager.instance.buttonList.Values.Where(b => b && b.buttonType == buttonTypes.dailyItem && b.gameObject.activeSelf).ToList();
		Assert.Equal(31, days.Count);
		Assert.DoesNotContain(days, d => d.buttonActive);
		// The daily window's Done button shares its type with the window's opener and is found by
		// name.
		Game.Press(Game.Button(buttonTypes.dailyWindowToggle, b => b.name == "DoneButton"));
		Game.Run(1);
		Assert.False(GuiManager.instance.dailyWindowOpen);
		Play.NoErrors();
	});

	[Fact]
	public void DailyItemOpensTheClaimOverTheDailyWindow() => Fresh.Run(() => {
		ToMap(0, 100);
		Game.Press(PrefabManager.instance.dailyWindowButton);
		Game.Run(1);
		// The daily item whose dailyIndex matches today's award index is the one that can open the
		// claim.
		ButtonController today = Game.Button(buttonTypes.dailyItem, b => b.dailyIndex == DataManager.dailyAwardIndex);
		Game.Press(today);
		// Pressing today's item opens the claim window on layer 27, above the daily window.
		Assert.Equal(27, PrefabManager.instance.dailyClaimWindow.gameObject.layer);
		Assert.Equal(27, GuiManager.instance.buttonLayer);
		Play.NoErrors();
	});

	[Fact]
	public void TheRateWindowAfterWinsSendsHighRatingsToTheStorePage() => Fresh.Run(() => {
		DataManager.language = languages.en;
		Play.ToMainMenu();
		Slot()["active"][0] = 1;
		Slot()["tutorial"][0] = 3;
		// Winning the first 16 levels and playing a level since the slot was chosen are both set
		// before the map loads. playedALevel is set only after the slot is picked, so picking it
		// does not clear it.
		for (int l = 1; l <= 16; l++) {
			Slot()["levelStatus"][l] = 1;
			Slot()["levelPercent"][l] = 100;
		}
		Slot()["tooltipStatus"][24] = 1;
		Game.Press(buttonTypes.play);
		Game.RunUntil(() => DataManager.saveSlot == 1);
		DataManager.playedALevel = true;
		DataManager.playedALevelNum = 2;
		Play.To("MapMenu");
		// The rate window shows on layer 26. Choosing the fifth star, index 4, reveals the submit
		// button, which opens the web review page once and hides the window on layer 1.
		Assert.Equal(26, PrefabManager.instance.rateSubmitYes.transform.parent.gameObject.layer);
		Game.Press(PrefabManager.instance.rateStars[4]);
		Game.Run(1);
		Assert.True(PrefabManager.instance.rateSubmitYes.gameObject.activeSelf);
		Game.Press(PrefabManager.instance.rateSubmitYes);
		Assert.Equal(new[] { DataManager.reviewURLWeb }, EnginePlayer.openedUrls);
		Assert.Equal(1, PrefabManager.instance.rateSubmitYes.transform.parent.gameObject.layer);
		Assert.False(GuiManager.instance.popUpShowing);
		Play.NoErrors();
	});

	/// <summary>
	/// English, the first levels won, a gorilla above level 3 with no stars bought, and a level
	/// played since the slot was chosen: the map offers the gorilla's pop-up.
	/// </summary>
	static void ToMapWithUnitPopUp() {
		DataManager.language = languages.en;
		Play.ToMainMenu();
		Slot()["active"][0] = 1;
		Slot()["tutorial"][0] = 3;
		for (int l = 1; l <= 3; l++) {
			Slot()["levelStatus"][l] = 1;
			Slot()["levelPercent"][l] = 100;
		}
		// The gorilla's place in unitList gives its index in unitLevels.
		Slot()["unitLevels"][GameManager.IndexOfInt(DataManager.unitList, (int)objectTypes.gorilla)] = 4;
		Game.Press(buttonTypes.play);
		Game.RunUntil(() => DataManager.saveSlot == 1);
		DataManager.playedALevel = true;
		Play.To("MapMenu");
	}

	[Fact]
	public void PopUpCloseHidesTheUnitPopUp() => Fresh.Run(() => {
		ToMapWithUnitPopUp();
		Transform popUp = PrefabManager.instance.popUpButton.transform.parent;
		// The unit pop-up sits at y 0 while shown, and its close moves it to y 22 and clears
		// popUpShowing.
		Assert.Equal(0, popUp.position.y);
		Game.Press(PrefabManager.instance.popUpCloseButton);
		Assert.Equal(22, popUp.position.y);
		Assert.False(GuiManager.instance.popUpShowing);
		Play.NoErrors();
	});

	[Fact]
	public void PopUpActionOpensTheShopAtTheUnit() => Fresh.Run(() => {
		ToMapWithUnitPopUp();
		Game.Press(PrefabManager.instance.popUpButton);
		Game.Run(1);
		// The pop-up's action is recorded as clicked and opens the shop window.
		Assert.True(GuiManager.instance.popUpClicked);
		Assert.True(GuiManager.instance.sWindowOpen);
		Play.NoErrors();
	});

	[Fact]
	public void LevelsPastTheFreePartShowComingSoonAndItsCloseReturns() => Fresh.Run(() => {
		DataManager.fullVersion = false;
		// With fullVersion false and the first 28 levels won, level 29's button exists but leads
		// to the coming-soon notice rather than a level.
		int[] all = Enumerable.Repeat(100, 28).ToArray();
		ToMap(0, all);
		ButtonController level29 = Level(29);
		Assert.NotNull(level29);
		Game.Press(level29);
		// The notice opens on layer 26 and its close hides it on layer 1, returning the map to 25.
		Assert.Equal(26, PrefabManager.instance.comingSoonText.transform.parent.gameObject.layer);
		Game.Press(buttonTypes.comingSoonClose);
		Assert.Equal(1, PrefabManager.instance.comingSoonText.transform.parent.gameObject.layer);
		Assert.Equal(25, GuiManager.instance.buttonLayer);
		Assert.Equal("MapMenu", Application.loadedLevelName);
	});

	[Fact]
	public void MapDebugAndMapNumbersStayHiddenOutsideDebugMode() => Fresh.Run(() => {
		ToMap(0, 100);
		foreach (buttonTypes type in new[] { buttonTypes.mapDebug, buttonTypes.mapNumbers }) {
			// Single also checks that each of the two debug buttons exists exactly once. Outside
			// debug mode both sit hidden on layer 1 and inactive.
			ButtonController button = GuiManager.instance.buttonList.Values.Single(b => b.buttonType == type);
			Assert.Equal(1, button.gameObject.layer);
			Assert.False(button.buttonActive);
		}
	});

	[Fact]
	public void MapNumbersInDebugModeLabelsEveryLevelSpot() => Fresh.Run(() => {
		// Debug mode is set before entering, so the map builds its debug buttons visible on layer
		// 25 and the slot window appears for Enter to handle.
		Loader.debugMode = true;
		ToMap(0, 100);
		ButtonController numbers = Game.Button(buttonTypes.mapNumbers);
		Assert.Equal(25, numbers.gameObject.layer);
		int before = PrefabManager.instance.map.childCount;
		Game.Press(numbers);
		// Pressing mapNumbers adds 66 children to the map, one label per level spot.
		Assert.Equal(before + 66, PrefabManager.instance.map.childCount);
		Play.NoErrors();
	});
}
