/*
 * Builds the map menu's scene objects in code and keeps the ones other code needs in prefabs
 * fields. MapMenuUI makes the draggable map with its 66 level spots, the top and bottom bars with
 * their buttons, badges and tooltips, and the small dialogs, then calls the four window builders
 * in turn. Each window gets a root on layer 26, its buttons and, where it lists entries, a sample
 * item kept in prefabs. The shop and achievement windows share Tabs and Slider, so each category
 * becomes a tab button, a catalogue and a draggable container. ShopItem makes one priced entry,
 * both for the shop catalogues and for the map unlock offer. Shop entries are built from
 * SManager.sList and SManager.sData, so those must be filled before this runs.
 */
using UnityEngine;

/// <summary>
/// The map menu's scene objects: the map with its level spots, the windows that the map opens
/// (upgrades, daily reward, shop, achievements, endless) and their buttons.
/// </summary>
static partial class Scenes {
	static void MapMenuUI() {
		// The map is what a touch on the drag layer (27) takes hold of (GuiManager.DetectTouch); it
		// lies behind the windows and bars, and its board behind the level buttons on it.
		Transform map = Obj("Map", null, 27).transform;
		map.position = new Vector3(0, 0, 1);
		// The board collider spans 40 by 24 units, far wider than the spot grid (x from -8.8 to
		// 8.8, y from -1.5 to -4.5). A touch anywhere on the board that misses a level button
		// therefore still lands on the map.
		BoxCollider board = map.gameObject.AddComponent<BoxCollider>();
		board.center = new Vector3(0, 0, 1);
		board.size = new Vector3(40, 24, 1);
		prefabs.map = map;
		// Both fields hold the same transform, so code that reads either one gets the map.
		prefabs.mapMenu = map;
		Transform spots = Obj("MapButtons", map).transform;
		prefabs.mapButtons = spots;
		// Runs for levels 1 to 66, with 17 spots per row 1.1 apart. (level - 1) / 17 is integer
		// division and picks the row. Level 1 sits at (-8.8, -1.5), level 17 at (8.8, -1.5), and
		// level 18 starts the next row at (-8.8, -2.5). The fourth row holds levels 52 to 66.
		for (int level = 1; level < 67; level++) {
			Obj("Level" + level, spots, 1).transform.localPosition = new Vector3((level - 1) % 17 * 1.1f - 8.8f, -1.5f - (level - 1) / 17, 0);
		}
		prefabs.mapButton = EnginePlayer.Asset("UIMapButton").transform;
		prefabs.mapButtonTutorial = EnginePlayer.Asset("UIMapAnimalButton").transform;
		prefabs.mapAxe = Obj("MapAxe", Obj("MapAxeParent", map).transform).transform;
		Transform top = Obj("TopBar", null, 25).transform;
		Transform bottom = Obj("BottomBar", null, 25).transform;
		prefabs.mapMenuTopBar = Obj("MapMenuTopBar", top).transform;
		prefabs.mapMenuBottomBar = Obj("MapMenuBottomBar", bottom).transform;
		// The amount texts are found by child name under their holders in the top bar, so the
		// holder objects must carry children with those names.
		prefabs.mapLeafAmount = Child<TextMesh>(Obj("LeafAmount", top).transform, "MapLeafAmount");
		prefabs.mapAcornAmount = Child<TextMesh>(Obj("AcornAmount", top).transform, "MapAcornAmount");
		prefabs.mapBackButton = Button(buttonTypes.mainMenu, bottom, "MapBackButton");
		prefabs.mapSettingsButton = Button(buttonTypes.settings, bottom, "MapSettingsButton");
		prefabs.mapScoreButton = Button(buttonTypes.score, bottom, "MapScoreButton");
		prefabs.mapAchievementButton = Notif(Button(buttonTypes.aToggle, bottom, "MapAchievementButton"));
		prefabs.mapUpgradeButton = Notif(Button(buttonTypes.upgradeWindow, bottom, "MapUpgradeButton"));
		prefabs.mapEndlessButton = Button(buttonTypes.endless, bottom, "MapEndlessButton");
		prefabs.mapShopButton = Button(buttonTypes.sToggle, bottom, "MapShopButton");
		prefabs.mapShopButton.sCat = Scat.i;
		prefabs.mapAcornAmountButton = Button(buttonTypes.sToggle, top, "MapAcornAmountButton");
		prefabs.mapAcornAmountButton.sCat = Scat.a;
		prefabs.dailyWindowButton = Button(buttonTypes.dailyWindowToggle, bottom, "DailyWindowButton");
		prefabs.buyUnlockMapButton = Button(buttonTypes.unlockMap, bottom, "BuyUnlockMapButton");
		Notif(prefabs.dailyWindowButton);
		// The debug and numbers buttons are made on the bottom bar but kept in no prefabs field.
		Button(buttonTypes.mapDebug, bottom);
		Button(buttonTypes.mapNumbers, bottom);
		// The tooltips come from AssetButton without a parent, so they start outside both bars.
		prefabs.tooltipUpgrade = AssetButton(buttonTypes.upgradeWindow, "TooltipUpgrade").transform;
		prefabs.tooltipStartHere = AssetButton(buttonTypes.toolTipStart, "TooltipStartHere").transform;
		prefabs.tooltipContinueHere = AssetButton(buttonTypes.toolTipContinue, "TooltipContinueHere").transform;
		Tooltip();
		Transform tutorial = Obj("TutorialDialog", null, 1).transform;
		prefabs.tutorialText = Child<TextMesh>(tutorial, "TutorialText");
		prefabs.tutorialContinue = Button(buttonTypes.tutorialContinue, tutorial);
		prefabs.tutorialRestart = Button(buttonTypes.tutorialRestart, tutorial);
		Transform comingSoon = Obj("ComingSoon", null, 1).transform;
		prefabs.comingSoonText = Child<TextMesh>(comingSoon, "ComingSoonText");
		Button(buttonTypes.comingSoonClose, comingSoon);
		Transform endless = Obj("EndlessWindow", null, 1).transform;
		prefabs.endlessWindow = endless;
		prefabs.endlessNotifText = Child<TextMesh>(endless, "EndlessNotifText");
		Button(buttonTypes.endlessWindowClose, endless);
		Transform buyMap = Obj("BuyUnlockMapWindow", null, 1).transform;
		// The offer is a Scat.u shop item, so ShopItem gives it objectKind sUnlock when mapUnlock
		// is listed in DataManager.unlockList.
		prefabs.buyUnlockMapItem = ShopItem(buyMap, objectTypes.mapUnlock, Scat.u);
		// The close button is the offer's own: showing the offer shows it, and it hides its parent.
		prefabs.buyUnlockMapItemClose = Button(buttonTypes.closeBuyItem, prefabs.buyUnlockMapItem.transform);
		UpgradeWindow();
		DailyWindow();
		ShopWindow();
		AchievementWindow();
	}

	/// <summary>
	/// A map button's badge: the bubble and the count in it.
	/// </summary>
	static ButtonController Notif(ButtonController button) {
		// The badge takes the button's own layer rather than a fixed one.
		button.notif = Obj("Notif", button.transform, button.gameObject.layer).transform;
		button.notifText = Child<TextMesh>(button.notif, "NotifText");
		return button;
	}

	static void UpgradeWindow() {
		// All four windows use layer 26 and the same trailing 500 argument.
		Transform window = Obj("UpgradeWindow", null, 26, 500).transform;
		prefabs.upgradeWindow = window;
		prefabs.upgradeWindowTitle = Child<TextMesh>(window, "UpgradeWindowTitle");
		// Both tabs are upgradeTab buttons, told apart only by objectKind (unit or action). Each
		// one keeps its own "Tab" child in prefabs.
		ButtonController units = Button(buttonTypes.upgradeTab, window, "UpgradeTabUnits");
		units.objectKind = objectKinds.unit;
		prefabs.upgradeTabUnits = Obj("Tab", units.transform).transform;
		ButtonController actions = Button(buttonTypes.upgradeTab, window, "UpgradeTabActions");
		actions.objectKind = objectKinds.action;
		prefabs.upgradeTabActions = Obj("Tab", actions.transform).transform;
		prefabs.upgradeButtonController = Button(buttonTypes.upgrade, window, "UpgradeButton");
		prefabs.upgradeResetButton = Button(buttonTypes.upgradeReset, window, "UpgradeResetButton");
		prefabs.upgradeDone = Button(buttonTypes.upgradeDone, window, "UpgradeDone");
		prefabs.sUnitBuyButton = Button(buttonTypes.upgradeUnitBuy, window, "UnitBuyButton");
		Button(buttonTypes.upgradeLevelInfo, window);
		Transform reset = Obj("UpgradeResetDialog", null, 1).transform;
		prefabs.upgradeResetText = Child<TextMesh>(reset, "UpgradeResetText");
		prefabs.upgradeResetConfirm = Button(buttonTypes.upgradeResetConfirm, reset);
		prefabs.upgradeResetCancel = Button(buttonTypes.upgradeResetCancel, reset);
		prefabs.upgradeResetBuy = Button(buttonTypes.upgradeResetBuy, reset);
		// The buy button of the reset dialog starts hidden; nothing in this builder shows it.
		prefabs.upgradeResetBuy.gameObject.SetActive(false);
	}

	static void DailyWindow() {
		Transform window = Obj("DailyWindow", null, 26, 500).transform;
		prefabs.dailyWindow = window;
		prefabs.dailyTitle = Child<TextMesh>(window, "DailyTitle");
		// The days' rows (seven 1.87 apart, PrepareDailyWindow) stand centred below the title.
		prefabs.dailyItemContainer = Obj("DailyItemContainer", window, 26).transform;
		// The offset is 3 × 1.87 = 5.61, so the middle of the seven rows falls on x 0.
		prefabs.dailyItemContainer.localPosition = new Vector3(-5.61f, 2f, 0);
		Button(buttonTypes.dailyWindowToggle, window, "DoneButton");
		// The daily item is a single sample on layer 26, made from an asset and stored in prefabs
		// rather than placed in the container.
		ButtonController item = AssetButton(buttonTypes.dailyItem, "DailyItem", 26);
		prefabs.dailyItem = item;
		Transform claim = Obj("DailyClaimWindow", null, 1).transform;
		prefabs.dailyClaimWindow = claim;
		prefabs.dailyClaimTitle = Child<TextMesh>(claim, "DailyClaimTitle");
		prefabs.dailyAcceptButton = Button(buttonTypes.dailyAccept, claim);
	}

	static void ShopWindow() {
		Transform window = Obj("SWindow", null, 26, 500).transform;
		prefabs.sWindow = window;
		// The shop has its own camera object, made here alongside the window.
		prefabs.sCamera = Obj("SCamera").AddComponent<Camera>();
		prefabs.sAAmount = Child<TextMesh>(window, "SAAmount");
		prefabs.sCategory = Obj("SCategory", window).transform;
		prefabs.sDoneButton = Button(buttonTypes.sToggle, window, "DoneButton");
		// This order sets each tab's index in sTabsControllers: 0 for i, 1 for u, 2 for a.
		Scat[] cats = { Scat.i, Scat.u, Scat.a };
		prefabs.sTabsControllers = new ButtonController[cats.Length];
		Transform tabs = Tabs(window);
		for (int i = 0; i < cats.Length; i++) {
			ButtonController tab = Button(buttonTypes.sTab, tabs, "STab" + cats[i]);
			tab.sCat = cats[i];
			// Each tab owns a chain: a catalogue under the window, then a slider in it, then a
			// container on the slider that holds the items. Dragging the slider moves them all
			// together.
			tab.scTransform = Obj("Catalogue" + cats[i], window).transform;
			tab.scSliderTransform = Slider(tab.scTransform, buttonTypes.sSlider);
			tab.scContainerTransform = Obj("Container", tab.scSliderTransform).transform;
			tab.sCatTopText = Child<TextMesh>(tab.scTransform, "TopText");
			tab.sCatBottomText = Child<TextMesh>(tab.scTransform, "BottomText");
			prefabs.sTabsControllers[i] = tab;
			// sData[j] describes sList[j], so the two arrays must stay parallel. Items keep sList
			// order within their tab. An entry whose "cat" matches none of i, u or a gets no item.
			for (int j = 0; j < SManager.sList.Length; j++) {
				if ((int)SManager.sData[j]["cat"] == (int)cats[i]) {
					ShopItem(tab.scContainerTransform, (objectTypes)SManager.sList[j], cats[i]);
				}
			}
		}
		ShopConfirm();
		Transform failed = Obj("SFailed", null, 1).transform;
		prefabs.sFailedText = Child<TextMesh>(failed, "SFailedText");
		prefabs.sFailedRetry = Button(buttonTypes.sFailedRetry, failed);
		Button(buttonTypes.sFailedCancel, failed);
		Transform wait = Obj("SWait", null, 1).transform;
		prefabs.sWaitText = Child<TextMesh>(wait, "SWaitText");
		prefabs.sWaitCancel = Button(buttonTypes.sWaitCancel, wait);
		Transform inventory = Obj("SInventory", window).transform;
		prefabs.sInventory = inventory;
	}

	/// <summary>
	/// A shop item button for one SManager.sList entry, with the texts that SetSItemText fills.
	/// </summary>
	static ButtonController ShopItem(Transform parent, objectTypes type, Scat cat) {
		ButtonController item = Button(buttonTypes.sItem, parent, "SItem" + type);
		// childCount is read after Button has placed the item under parent, so it counts the item
		// itself. In a fresh container the first item sits at x 0, the second at 2.6 and the third
		// at 5.2.
		item.transform.localPosition = new Vector3((parent.childCount - 1) * 2.6f, 0, 0);
		item.objectType = type;
		// Only a Scat.u item whose type appears in DataManager.unlockList becomes sUnlock; every
		// other item is special.
		item.objectKind = cat == Scat.u && System.Array.IndexOf(DataManager.unlockList, (int)type) >= 0 ? objectKinds.sUnlock : objectKinds.special;
		item.sCat = cat;
		item.sd = Child<TextMesh>(item.transform, "Description");
		item.sp = Child<TextMesh>(item.transform, "Price");
		item.sAmount = Child<TextMesh>(item.transform, "Amount");
		item.saleIcon = Obj("SaleIcon", item.transform, item.gameObject.layer).transform;
		// The sale icon starts hidden and takes the item's layer, like the stars.
		item.saleIcon.gameObject.SetActive(false);
		// The number of stars is set by the length of the item's stars array, which is not set
		// here.
		for (int i = 0; i < item.stars.Length; i++) {
			item.stars[i] = Obj("Star" + i, item.transform, item.gameObject.layer).transform;
		}
		return item;
	}

	/// <summary>
	/// The row of a list window's tabs at its top: the tab switch puts each tab at y 0 in it.
	/// </summary>
	static Transform Tabs(Transform window) {
		Transform tabs = Obj("Tabs", window, 26).transform;
		// The tab row sits 3 right and 2.5 up from the window's centre.
		tabs.localPosition = new Vector3(3f, 2.5f, 0);
		return tabs;
	}

	/// <summary>
	/// A list's slider: what a drag moves (GuiManager.sDragTransform), carrying the list's items;
	/// a touch between the items takes hold of it, behind them.
	/// </summary>
	static Transform Slider(Transform catalogue, buttonTypes type) {
		ButtonController slider = Button(type, catalogue, "Slider");
		slider.transform.localPosition = Vector3.zero;
		// This relies on the Button call having given the slider a BoxCollider. Its size is
		// widened to 40 by 40, and its centre is set one unit back.
		BoxCollider box = slider.GetComponent<BoxCollider>();
		box.center = new Vector3(0, 0, 1);
		box.size = new Vector3(40, 40, 1);
		return slider.transform;
	}

	static void AchievementWindow() {
		Transform window = Obj("AWindow", null, 26, 500).transform;
		prefabs.aWindow = window;
		prefabs.aCamera = Obj("ACamera").AddComponent<Camera>();
		prefabs.aDoneButton = Button(buttonTypes.aToggle, window, "DoneButton");
		// The two categories give two tabs, unClaimed at index 0 and claimed at index 1, each with
		// its own catalogue, slider and container.
		aCategories[] cats = { aCategories.unClaimed, aCategories.claimed };
		prefabs.aTabsControllers = new ButtonController[cats.Length];
		Transform tabs = Tabs(window);
		for (int i = 0; i < cats.Length; i++) {
			ButtonController tab = Button(buttonTypes.aTab, tabs, "ATab" + cats[i]);
			tab.aCategory = cats[i];
			tab.acTransform = Obj("Catalogue" + cats[i], window).transform;
			tab.acSliderTransform = Slider(tab.acTransform, buttonTypes.aSlider);
			tab.acContainerTransform = Obj("Container", tab.acSliderTransform).transform;
			prefabs.aTabsControllers[i] = tab;
		}
		// Like the daily item, the achievement item is one sample from an asset with no parent,
		// stored in prefabs.aItem.
		ButtonController item = AssetButton(buttonTypes.aItem, "AItem");
		// aStatusCheck shows and hides the claim button's holder, not the item.
		item.aClaimButton = Obj("AClaimButton", Obj("AClaim", item.transform, 25).transform, 25).transform;
		item.aClaimButtonText = Child<TextMesh>(item.aClaimButton, "AClaimButtonText");
		prefabs.aItem = item;
		Transform claim = Obj("AClaimWindow", null, 1).transform;
		prefabs.aClaimWindow = claim;
		prefabs.aRewardText = Child<TextMesh>(claim, "ARewardText");
		prefabs.aAcceptButton = Button(buttonTypes.aAccept, claim);
	}
}
