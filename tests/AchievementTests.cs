/*
 * xUnit tests that play the game from a fresh start to the map and check the achievement window,
 * the map badges and the score and leaderboard paths. Each test runs its body inside Fresh.Run,
 * reaches the map through ToMap, drives the game by pressing buttons with Game.Press and advancing
 * it with Game.Run, and ends with Play.NoErrors. Shared helpers buy a melon in the shop to
 * complete one achievement, find an achievement's list entry and status, and fake a finger drag
 * with EnginePlayer.Touch. Window and tab visibility are checked through GameObject layer numbers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AchievementTests {
	[Fact]
	public void ReachingAGoalMakesItsEntryClaimableAndTheMapBadgeCountsIt() => Fresh.Run(() => {
		ToMap();
		ButtonController badge = PrefabManager.instance.mapAchievementButton;
		Assert.False(badge.notif.gameObject.activeSelf);
		BuyMelon();
		// Buying one melon is what moves inventoryMelon to ready; the badge then shows and counts
		// that one ready entry.
		Assert.Equal(AchievementManager.aSTATUS_READY, Status(achievement.inventoryMelon));
		Assert.True(badge.notif.gameObject.activeSelf);
		Assert.Equal("1", badge.notifText.text);
		Game.Press(badge);
		Game.Run(1);
		Assert.True(GuiManager.instance.aWindowOpen);
		ButtonController item = AItem(achievement.inventoryMelon);
		Assert.Same(PrefabManager.instance.aTabsControllers[0].acContainerTransform, item.transform.parent);
		Assert.Equal(0f, item.transform.localPosition.y);
		Assert.True(item.buttonActive);
		Assert.False(AItem(achievement.inventoryMushroom).buttonActive);
		Play.NoErrors();
	});

	[Fact]
	public void ClaimingPaysTheRewardOnceIntoTheSlotsAcornsAndASecondClaimPaysNothing() => Fresh.Run(() => {
		ToMap();
		BuyMelon();
		Game.Press(PrefabManager.instance.mapAchievementButton);
		Game.Run(1);
		int acorns = DataManager.acornAmount;
		ButtonController item = AItem(achievement.inventoryMelon);
		Game.Press(item);
		// The claim window is shown on layer 29 and goes back to layer 1 once the reward is
		// accepted.
		Assert.Equal(29, PrefabManager.instance.aClaimWindow.gameObject.layer);
		Game.Press(PrefabManager.instance.aAcceptButton);
		Assert.Equal(1, PrefabManager.instance.aClaimWindow.gameObject.layer);
		Assert.Equal(5, DataManager.acornAchieved);
		// The melon reward is 5 acorns, counted both in acornAchieved and in the spendable
		// acornAmount.
		Assert.Equal(acorns + 5, DataManager.acornAmount);
		Assert.Equal(AchievementManager.aSTATUS_COMPLETE, Status(achievement.inventoryMelon));
		// Claiming moves the entry from the first tab's container to the second tab's, and with
		// nothing left ready the badge hides.
		Assert.Same(PrefabManager.instance.aTabsControllers[1].acContainerTransform, item.transform.parent);
		Assert.False(PrefabManager.instance.mapAchievementButton.notif.gameObject.activeSelf);
		// The claim window is gone: a second touch on its accept button pays nothing.
		Game.Press(PrefabManager.instance.aAcceptButton);
		Assert.Equal(5, DataManager.acornAchieved);
		Play.NoErrors();
	});

	[Fact]
	public void TheAchievementWindowOpensSwitchesTabsScrollsAndCloses() => Fresh.Run(() => {
		ToMap();
		ButtonController[] tabs = PrefabManager.instance.aTabsControllers;
		Game.Press(PrefabManager.instance.mapAchievementButton);
		Game.Run(1);
		Assert.True(GuiManager.instance.aWindowOpen);
		Assert.Same(tabs[0].acTransform, GuiManager.instance.aCategory);
		// On a fresh game every achievement has its entry in the first tab.
		Assert.Equal(AchievementManager.achievementList.Length, tabs[0].acContainerTransform.childCount);
		// A finger drags the list up; the slider follows.
		Drag(AItem(achievement.ape).transform, 150);
		Assert.True(tabs[0].acSliderTransform.position.y > 1f, "slider at " + tabs[0].acSliderTransform.position.y);
		Game.Press(tabs[1]);
		Assert.Same(tabs[1].acTransform, GuiManager.instance.aCategory);
		Assert.Equal(1, tabs[0].acTransform.gameObject.layer);
		// Layer 28 marks the selected tab and layer 1 the others.
		Assert.Equal(28, tabs[1].acTransform.gameObject.layer);
		Game.Press(tabs[0]);
		Assert.Same(tabs[0].acTransform, GuiManager.instance.aCategory);
		Game.Press(PrefabManager.instance.aDoneButton);
		Game.Run(1);
		Assert.False(GuiManager.instance.aWindowOpen);
		Play.NoErrors();
	});

	[Fact]
	public void TheUpgradeBadgeShowsWhileTheCheapestUpgradeIsAffordable() => Fresh.Run(() => {
		ToMap();
		ButtonController badge = PrefabManager.instance.mapUpgradeButton;
		// The first upgrades of the first two animals and the first skill are free.
		Assert.True(badge.notif.gameObject.activeSelf);
		// Raising these three entries to level 2 uses up the free first upgrades, so with no
		// leaves nothing is affordable. The test opens and closes the upgrade window before each
		// badge check.
		DataManager.unitDataList[0]["lv"] = 2;
		DataManager.unitDataList[1]["lv"] = 2;
		DataManager.actionDataList[0]["lv"] = 2;
		OpenAndCloseUpgrades();
		Assert.Equal(0, DataManager.leafAmount);
		Assert.False(badge.notif.gameObject.activeSelf);
		DataManager.leafAmountAchieved += 5000;
		DataManager.instance.UpdateLeafAmount();
		OpenAndCloseUpgrades();
		Assert.True(badge.notif.gameObject.activeSelf);
		Play.NoErrors();
	});

	static void OpenAndCloseUpgrades() {
		Game.Press(PrefabManager.instance.mapUpgradeButton);
		Game.Run(1);
		Game.Press(PrefabManager.instance.upgradeDone);
		Game.Run(1);
	}

	[Fact]
	public void NeverSignedInScoresAndTheLeaderboardTakeTheNotConnectedPath() => Fresh.Run(() => {
		ToMap();
		System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
		// Every engine call name that EnginePlayer logs goes into log, so the test can check that
		// the leaderboard UI was never requested.
		EnginePlayer.log = log.Add;
		Game.Press(PrefabManager.instance.mapScoreButton);
		ScoreManager.instance.VictoryPostScore();
		ScoreManager.instance.EndlessPostScore();
		ScoreManager.instance.UpdateScore();
		Assert.DoesNotContain("Social.ShowLeaderboardUI", log);
		// Reflection reads the private openLeaderboardUI flag, which the test expects to be left
		// set after the score button press.
		Assert.True((bool)typeof(ScoreManager).GetField("openLeaderboardUI", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ScoreManager.instance));
		Game.Press(PrefabManager.instance.mapSettingsButton);
		Assert.True(Game.RunUntil(() => GuiManager.instance.buttonLayer == 26, 5));
		ButtonController toggle = Game.Button(buttonTypes.leaderboardToggle);
		int setting = DataManager.settings["googlePlay"];
		int mesh = toggle.thisMesh.gameObject.layer;
		Game.Press(toggle);
		Assert.Equal(1 - setting, DataManager.settings["googlePlay"]);
		Assert.NotEqual(mesh, toggle.thisMesh.gameObject.layer);
		Play.NoErrors();
	});

	static void ToMap() {
		Play.ToLevelOne();
		Play.ToMap();
	}

	/// <summary>
	/// Buys one melon with acorns in the shop and closes it.
	/// </summary>
	static void BuyMelon() {
		DataManager.acornAC = 100;
		DataManager.instance.UpdateAcornAmount();
		Game.Press(PrefabManager.instance.mapShopButton);
		Game.Run(1);
		Game.Press(GuiManager.instance.sItemList.First(b => b.objectType == objectTypes.inventoryMelon && b.transform.parent.name == "Container"));
		Game.Press(PrefabManager.instance.sConfirmBuy);
		Game.Press(PrefabManager.instance.sDoneButton);
		Game.Run(1);
	}

	static ButtonController AItem(achievement a) {
		return GuiManager.instance.buttonList.Values.First(b => b && b.buttonType == buttonTypes.aItem && b.aType == (int)a);
	}

	static int Status(achievement a) {
		// achievementStatus is read at the index the achievement has in achievementList, so the
		// two arrays are parallel.
		return AchievementManager.achievementStatus[GameManager.IndexOfInt(AchievementManager.achievementList, (int)a)];
	}

	static void Drag(Transform on, float dy) {
		// The touch starts at the entry's screen position, moves dy pixels up in screen space and
		// ends there. The final Game.Run(2) advances the game before the caller reads any
		// positions.
		Vector3 start = GuiManager.instance.camera.WorldToScreenPoint(on.position);
		EnginePlayer.Touch(start, TouchPhase.Began);
		Game.Run(0.1f);
		EnginePlayer.Touch(new Vector2(start.x, start.y + dy), TouchPhase.Moved);
		Game.Run(0.1f);
		EnginePlayer.Touch(new Vector2(start.x, start.y + dy), TouchPhase.Ended);
		Game.Run(2);
	}
}
