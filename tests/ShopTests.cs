/*
 * Drives the shop window from the map with simulated presses and touches, and checks what the shop
 * shows, what buying costs and what the billing grants or refuses. Each test runs in its own
 * Fresh.Run and reaches the map through ToMap. It then opens the shop with the shop button or the
 * acorn amount button, and Game.Run(1) lets the window finish opening before items are pressed.
 * Item finds shop buttons by type, Unlock finds slot records and Status finds achievement states.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests {
	[Fact]
	public void TheShopOpensSwitchesCategoriesScrollsAndShowsItsItems() => Fresh.Run(() => {
		// This is set before the map loads; of the two packs checked below, only sacorn1 shows its
		// sale icon.
		SManager.sale = 1;
		ToMap();
		ButtonController[] tabs = PrefabManager.instance.sTabsControllers;
		Game.Press(PrefabManager.instance.mapShopButton);
		Game.Run(1);
		Assert.True(GuiManager.instance.sWindowOpen);
		// Opening always starts on the first tab: its scTransform becomes the current category and
		// sits on layer 28.
		Assert.Same(tabs[0].scTransform, GuiManager.instance.sCatTransform);
		Assert.Equal(28, tabs[0].scTransform.gameObject.layer);
		Game.Press(tabs[1]);
		Assert.Same(tabs[1].scTransform, GuiManager.instance.sCatTransform);
		// Switching tabs moves the old tab's category to layer 1 and the new one to layer 28.
		Assert.Equal(1, tabs[0].scTransform.gameObject.layer);
		Assert.Equal(28, tabs[1].scTransform.gameObject.layer);
		// A finger drags the unlocks' row to the left; the slider follows.
		Drag(Item(objectTypes.playerCap).transform, -150);
		// A 150-pixel drag to the left must carry the slider's x below -1; if it doesn't, the
		// message reports where the slider stopped.
		Assert.True(tabs[1].scSliderTransform.position.x < -1f, "slider at " + tabs[1].scSliderTransform.position.x);
		Game.Press(tabs[2]);
		Assert.Same(tabs[2].scTransform, GuiManager.instance.sCatTransform);
		// Each item shows its title, description and price; a sale on the first pack shows its icon.
		ButtonController melon = Item(objectTypes.inventoryMelon);
		Assert.Equal("Melon Mend", melon.textMesh.text);
		Assert.Contains("melon", melon.sd.text);
		Assert.Equal("10", melon.sp.text);
		Assert.Equal("2 $", Item(objectTypes.sacorn1).sp.text);
		Assert.True(Item(objectTypes.sacorn1).saleIcon.gameObject.activeSelf);
		Assert.False(Item(objectTypes.sacorn2).saleIcon.gameObject.activeSelf);
		Play.NoErrors();
	});

	[Fact]
	public void AnItemPricedInAcornsIsPaidAndGrantedWithItsAchievementsAndEvents() => Fresh.Run(() => {
		ToMap();
		DataManager.acornAC = 2000;
		DataManager.instance.UpdateAcornAmount();
		Game.Press(PrefabManager.instance.mapShopButton);
		Game.Run(1);
		Game.Press(Item(objectTypes.inventoryMelon));
		// Pressing an item puts the confirm window's parent on layer 29 with the item's name in
		// the text, and confirming returns it to layer 1.
		Assert.Equal(29, PrefabManager.instance.sConfirmText.transform.parent.gameObject.layer);
		Assert.Contains("Melon Mend", PrefabManager.instance.sConfirmText.text);
		Game.Press(PrefabManager.instance.sConfirmBuy);
		Assert.Equal(1, PrefabManager.instance.sConfirmText.transform.parent.gameObject.layer);
		int melon = GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryMelon);
		Assert.Equal(1, DataManager.inventoryData[melon]["amount"]);
		Assert.Equal(1, DataManager.inventoryData[melon]["buy"]);
		Assert.Equal("1", PrefabManager.instance.sInventoryAmounts[melon].text);
		Game.Press(PrefabManager.instance.sTabsControllers[1]);
		objectTypes[] unlocks = { objectTypes.unitSlotAdd, objectTypes.actionSlotAdd, objectTypes.mapUnlock, objectTypes.playerCap, objectTypes.upgradeReset };
		foreach (objectTypes type in unlocks) {
			// An unlock may already hold some amount, so the test reads the amount first and
			// expects one more, while the buy count is expected to be 1 either way.
			int amount = Unlock(type)["amount"];
			Game.Press(Item(type));
			Game.Press(PrefabManager.instance.sConfirmBuy);
			Assert.Equal(amount + 1, Unlock(type)["amount"]);
			Assert.Equal(1, Unlock(type)["buy"]);
		}
		Game.Run(1);
		Play.NoErrors();
		// 10 + 30 + 580 + 30 + 50 + 50 acorns spent.
		Assert.Equal(750, DataManager.acornAS);
		// With 2000 in acornAC and nothing in acornAB or acornAchieved, the total is 2000 - 750 =
		// 1250.
		Assert.Equal(1250, DataManager.acornAmount);
		Assert.Contains(GA.sent, e => e.Contains("aBuy:inventoryMelon"));
		Assert.Contains(GA.sent, e => e.Contains("aBuy:actionSlotAdd"));
		Assert.Equal(AchievementManager.aSTATUS_READY, Status(achievement.inventoryMelon));
		Assert.Equal(AchievementManager.aSTATUS_READY, Status(achievement.PlayerCap));
		Assert.Equal(AchievementManager.aSTATUS_READY, Status(achievement.unlockMap));
		Assert.Equal(AchievementManager.aSTATUS_READY, Status(achievement.consumeAcorn2));
	});

	[Fact]
	public void ShortOfAcornsTheConfirmOffersAcornsAndItsButtonOpensTheAcornTab() => Fresh.Run(() => {
		ToMap();
		Game.Press(PrefabManager.instance.mapShopButton);
		Game.Run(1);
		Game.Press(Item(objectTypes.inventoryPepper));
		// A fresh slot holds no acorns, so pressing the pepper shows the shortage text, moves the
		// buy button to layer 1, shows the buy-acorn button and logs a NotEnoughAcorn entry.
		Assert.Equal(TextManager.GetText("not enough acorns"), PrefabManager.instance.sConfirmText.text);
		Assert.Equal(1, PrefabManager.instance.sConfirmBuy.gameObject.layer);
		Assert.True(PrefabManager.instance.sConfirmBuyAcorn.gameObject.activeSelf);
		Assert.Contains(GA.sent, e => e.Contains("NotEnoughAcorn:inventoryPepper"));
		Game.Press(PrefabManager.instance.sConfirmBuyAcorn);
		Assert.Equal(1, PrefabManager.instance.sConfirmText.transform.parent.gameObject.layer);
		// The buy-acorn button closes the confirm window and switches to the third tab, the same
		// tab that mapAcornAmountButton opens; nothing is bought or spent.
		Assert.Same(PrefabManager.instance.sTabsControllers[2].scTransform, GuiManager.instance.sCatTransform);
		Assert.Equal(0, DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryPepper)]["amount"]);
		Assert.Equal(0, DataManager.acornAS);
		Play.NoErrors();
	});

	[Fact]
	public void AnAcornPackGoesToTheBillingWhichAnswersUnpaidSoTheFailedWindowFollowsAndNothingIsGranted() => Fresh.Run(() => {
		ToMap();
		Game.Press(PrefabManager.instance.mapAcornAmountButton);
		Game.Run(1);
		Assert.Same(PrefabManager.instance.sTabsControllers[2].scTransform, GuiManager.instance.sCatTransform);
		Transform wait = PrefabManager.instance.sWaitText.transform.parent;
		Transform failed = PrefabManager.instance.sFailedRetry.transform.parent;
		// The touch ends on the pack; the store answers in the next frame.
		Game.Touch(Item(objectTypes.sacorn1));
		Assert.Equal(29, wait.gameObject.layer);
		Assert.StartsWith(TextManager.GetText("contacting store"), PrefabManager.instance.sWaitText.text);
		// Half a second covers the store's answer here, which is unpaid, so the wait window goes
		// to layer 1 and the failed window comes up with its text.
		Game.Run(0.5f);
		Assert.Equal(1, wait.gameObject.layer);
		Assert.Equal(29, failed.gameObject.layer);
		Assert.Equal(TextManager.GetText("connect to store failed"), PrefabManager.instance.sFailedText.text);
		Game.Press(PrefabManager.instance.sFailedRetry);
		Game.Run(0.5f);
		Assert.Equal(29, failed.gameObject.layer);
		// The first attempt and the retry each log one sBuyFailed entry, which gives the count of
		// 2.
		Assert.Equal(2, GA.sent.Count(e => e.Contains("sBuyFailed:sacorn1")));
		Game.Press(Game.Button(buttonTypes.sFailedCancel));
		Assert.Equal(1, failed.gameObject.layer);
		// Cancelling returns the shop layer and the button layer to 28 and 26, and no acorns are
		// granted.
		Assert.Equal(28, GuiManager.instance.sLayer);
		Assert.Equal(26, GuiManager.instance.buttonLayer);
		Assert.Equal(0, DataManager.acornAB);
		Assert.Equal(0, DataManager.acornAmount);
		Play.NoErrors();
	});

	[Fact]
	public void APaidAnswerGrantsThePackOnceAndItsKeyCannotBeUsedAgain() => Fresh.Run(() => {
		ToMap();
		Game.Press(PrefabManager.instance.mapAcornAmountButton);
		Game.Run(1);
		// Set before the press, this answer makes the billing report the pack as paid, and the
		// pack then adds 225 to acornAB.
		AndroidJavaClass.answer = "0";
		Game.Press(Item(objectTypes.sacorn2));
		Game.Run(0.5f);
		Assert.Equal(225, DataManager.acornAB);
		Assert.Equal(225, DataManager.acornAmount);
		Assert.Equal(1, PrefabManager.instance.sWaitText.transform.parent.gameObject.layer);
		Assert.Contains(GA.sent, e => e.Contains("sBuy:sacorn2"));
		// The same completion again: its key was used up, so the purchase fails.
		SManager.PC("sacorn2pakk", PurchaseKey());
		Assert.Equal(225, DataManager.acornAB);
		// The replay leaves acornAB at 225 and brings up the failed window instead.
		Assert.Equal(29, PrefabManager.instance.sFailedRetry.transform.parent.gameObject.layer);
		Play.NoErrors();
	});

	[Fact]
	public void TheEncryptedPrefsCopyIsWrittenOnTheMapAndReadBackKeepingTheHigherCounter() => Fresh.Run(() => {
		ToMap();
		DataManager.acornAC = 500;
		DataManager.instance.UpdateAcornAmount();
		Game.Press(PrefabManager.instance.mapShopButton);
		Game.Run(1);
		Game.Press(PrefabManager.instance.sDoneButton);
		Game.Run(1);
		// Once the shop has closed on the map, the PlayerPrefs entry must exist and must not hold
		// the counter 500 as plain digits.
		string saved = PlayerPrefs.GetString("koko", null);
		Assert.False(string.IsNullOrEmpty(saved));
		Assert.DoesNotContain("500", saved);
		Game.Press(buttonTypes.mainMenu);
		// Going to the main menu and back reloads the slot, which must bring acornAC back as 500.
		Play.To("MainMenu");
		Game.Press(buttonTypes.play);
		Play.To("MapMenu");
		Assert.Equal(500, DataManager.acornAC);
		Assert.Equal(500, DataManager.acornAmount);
		DataManager.acornAC = 200;
		// Lowering acornAC to 200 does not survive SaveData; the higher counter of 500 is kept.
		DataManager.instance.SaveData();
		Assert.Equal(500, DataManager.acornAC);
	});

	/// <summary>
	/// Looks up an unlock type's position in unlockList and returns the record at that position,
	/// whose amount and buy keys the tests read.
	/// </summary>
	static System.Collections.Generic.Dictionary<string, int> Unlock(objectTypes type) {
		return DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)type)];
	}

	static int Status(achievement a) {
		return AchievementManager.achievementStatus[GameManager.IndexOfInt(AchievementManager.achievementList, (int)a)];
	}

	/// <summary>
	/// The key the last purchase was sent to the store with, as the billing hands it back.
	/// </summary>
	static string PurchaseKey() {
		// key is a private static field, so it is read by reflection with NonPublic | Static, and
		// GetValue takes null because there is no instance.
		return (string)typeof(PurchaseManager).GetField("key", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
	}

	/// <summary>
	/// From the main menu: play, skip the intro movie, leave level 1 for the map the code's way.
	/// </summary>
	static void ToMap() {
		Play.ToLevelOne();
		Play.ToMap();
	}

	static ButtonController Item(objectTypes type) {
		// Only buttons whose parent is named Container count, so other entries of the same type in
		// sItemList are skipped; First throws if no such item exists.
		return GuiManager.instance.sItemList.First(b => b.objectType == type && b.transform.parent.name == "Container");
	}

	/// <summary>
	/// A touch that starts on the object and moves dx screen pixels sideways before it lifts.
	/// </summary>
	static void Drag(Transform on, float dx) {
		Vector3 start = GuiManager.instance.camera.WorldToScreenPoint(on.position);
		EnginePlayer.Touch(start, TouchPhase.Began);
		Game.Run(0.1f);
		EnginePlayer.Touch(new Vector2(start.x + dx, start.y), TouchPhase.Moved);
		Game.Run(0.1f);
		EnginePlayer.Touch(new Vector2(start.x + dx, start.y), TouchPhase.Ended);
		Game.Run(2);
	}
}
