/*
 * Holds the scene's Inspector-assigned prefabs, materials, text meshes and buttons, and exposes
 * them through the static instance so other components can reach them. Awake publishes the
 * instance and empties the prefab table. Start, which Unity runs after every Awake, reads
 * GameManager's current scene. For the map or select menu it copies unit and action buttons into
 * GuiManager's arrays and fills two int-keyed lookup tables: prefabTable for objects to spawn and
 * iconTable for icons. The map menu adds achievement icons and the select menu adds pickups,
 * enemies and projectiles; any other scene leaves both tables empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabManager : MonoBehaviour {
	
	/// <summary>
	/// Assigned only in OwnAwake, so with two PrefabManagers in one scene the later one to wake
	/// replaces the earlier one.
	/// </summary>
	internal static PrefabManager instance;
	
	/// <summary>
	/// Public fields are serialized by Unity, so a value saved on the component in the scene
	/// overrides these initializers.
	/// </summary>
	public string title1 = "GLOBAL";
	public string title2 = "MAIN MENU";
	public string title3 = "MAP MENU";
	public string title4 = "MAP MENU & LEVEL";
	public string title5 = "LEVEL";
	
	
	/// <summary>
	/// This and the remaining public references are expected to be assigned in the Inspector;
	/// nothing in this class assigns them.
	/// </summary>
	public Transform loadingScreen;
	public Transform fadeScreen;
	public Transform defaultButton;
	public Transform defaultButtonLarge;
	public TextMesh fontNormal;
	public TextMesh fontBold;
	public TextMesh fontTitle;
	public TextMesh fontNumber;
	public TextMesh fontArial;
	
	public Material guiMaterial;
	public Material guiMaterialGreyscale;
	public Material guiMaterialHighlight;
	public Material guiMaterialDark;
	public Material guiMaterialDarkMedium;
	public Material guiMaterialRed;
	public Material guiMaterialOpaque;
	public Material guiMaterialOpaqueDark;
	
	public Material guiMaterialBehind;
	public Material guiMaterialOpaqueBehind;
	public Material guiMaterialHighlightBehind;
	
	public Material guiMaterial2;
	public Material guiMaterial2Dark;
	public Material guiMaterial2Opaque;
	public Material guiMaterial2OpaqueDark;
	public Material guiMaterial2Greyscale;
	public Material guiMaterial2GreyscaleDark;
	
	public Material blackFadeMaterial;
	
	public Material blackFadeOverlayMaterial;
	
	public Material grassLineMaterial;		
	
	public Material PopUpMaterial;
	
	public Material helsinkiWhite;
	public Material helsinkiGrey;		
	
	/// <summary>
	/// Maps the int value of an objectTypes member to the prefab to spawn for it; it is filled only
	/// in Start and only for the map and select menus.
	/// </summary>
	internal Dictionary<int, Transform> prefabTable = new Dictionary<int, Transform>();
	
	/// <summary>
	/// Shares one int key space between objectTypes and achievementCat values, so a category whose
	/// number equals an object type already added would make Add throw.
	/// </summary>
	internal Dictionary<int, Transform> iconTable = new Dictionary<int, Transform>();
	
	
	// main menu
	public Transform quitWindow;
	public TextMesh quitWindowText;
	public Transform mainMenuBG;
	public Transform mainMenuBanner;
	public Transform mainMenuPlayButton;
	public Transform facebookButton;
	public Transform twitterButton;
	public Transform gamecenterButton;
	public Transform mailFeedbackButton;
	public Transform settingsButton;
	public Transform mainMenuTopBar;
	public Transform mainMenuBottomBar;
	
	// save slots
	public Transform saveSlotWindow;
	public TextMesh saveSlotTitle;
	public Transform deleteSaveSlot;
	public Transform deleteSaveSlotNo;
	public Transform deleteSaveSlotYes;
	
	public TextMesh saveSlotConfirmText;
	public ButtonController saveSlotConfirmDelete;
	public ButtonController saveSlotConfirmCancel;

	public Transform iconAcornMedium;
	public Transform iconLeaf;
	
	public Transform checkButton;
	
	// settings
	public Transform settingsWindow;
	public TextMesh settingsTitle;
	public TextMesh settingsText;	
	
	public Transform systemTracker;
	public Transform facebookSettingsButton;	
	public Transform facebookQuestion;
	public Transform facebookQuestionText1;
	public Transform facebookQuestionText2;
	public Transform facebookQuestionText3;
	public Transform facebookQuestionYes;
	public Transform facebookQuestionNo;
	public Transform facebookShare;
	public Transform leaderboardSettingsButton;
	public Transform googlePlayButton;
	public Transform googlePlayConnectButton;
	
	public Transform amazonButton;
	public Transform amazonConnectButton;
	
	public Transform newVersion;
	
	// credits
	public Transform credits;
	public TextMesh creditsTitleCredits;
	public TextMesh creditsTextCredits;
	public TextMesh creditsTextBoldCredits;
	public TextMesh creditsTitleLegal;
	public TextMesh creditsTextLegal;
	public TextMesh creditsTitleAbout;
	public TextMesh creditsTextAbout;
	
	// map
	public TextMesh mapLeafAmount;	
	public TextMesh mapAcornAmount;	
	public ButtonController mapAcornAmountButton;
	public Transform mapMenu;
	public Transform mapFog;
	public Transform mapMenuTopBar;
	public Transform mapMenuBottomBar;
	public Transform mapButton;
	public Transform mapButtonAnimal;
	public Transform mapButtonItem;
	public Transform mapButtonDone25;
	public Transform mapButtonDone50;
	public Transform mapButtonDone75;
	public Transform mapButtonGrey;
	public Transform mapButtonAnimalGrey;
	public Transform mapButtonItemGrey;
	public Transform mapButtonTutorial;
	public Transform mapButtonTutorialDone;
	public Transform map;
	public Transform continent2;
	public Transform continent3;
	public Transform continent4;
	public Transform mapButtons;
	public Transform mapAxe;
	public ButtonController mapUpgradeButton;
	public Transform mapUpgradeButtonGlow;
	public ButtonController mapEndlessButton;
	public ButtonController mapBackButton;
	public ButtonController mapSettingsButton;

	public ButtonController mapAchievementButton;
	public ButtonController mapScoreButton;
	// tribe windows
	public Transform endlessWindow;
	public TextMesh endlessNotifText;
	
	public Transform upgradeWindow;
	public TextMesh upgradeWindowTitle;
	public Transform upgradeTabUnits;
	public Transform upgradeTabActions;
	public Transform upgradeTabActionsBehind;
	public Transform upgradeTabUnitsBehind;
	public Transform upgradeArrow;
	public TextMesh upgradeAcornAmount;
	public Transform upgradeDetailsPortraitContainer;
	public TextMesh upgradeDetailsUpgradeCost;
	public ButtonController upgradeButtonController;
	public TextMesh upgradeDetailsLevel;
	public TextMesh upgradeLevelText;
	public TextMesh upgradeDetailsDmg;
	public TextMesh upgradeDetailsHp;
	public TextMesh upgradeNextHp;
	public TextMesh upgradeNextDmg;	
	public TextMesh upgradeDetailsTitle;
	public TextMesh upgradeDetailsText;
	public TextMesh upgradeDetailsSpecialTitle;
	public TextMesh upgradeDetailsSpecialText;
	public ButtonController upgradeResetButton;
	public TextMesh upgradeResetAmount;
	public Transform tooltipStartHere;
	public Transform tooltipContinueHere;
	public Transform tooltipUpgrade;
	public Transform tooltipPath;
	public TextMesh toolTipAnimal;
	public TextMesh toolTipItem;
	public Transform upgradeButtonMax;

	public ButtonController upgradeDone;
	public ButtonController upgradeResetConfirm;
	public ButtonController upgradeResetBuy;
	public ButtonController upgradeResetCancel;
	public TextMesh upgradeResetText;
	public ButtonController sUnitBuyButton;
	public Transform upgradeBG;
	
	// daily reward
	public ButtonController dailyWindowButton;
	public Transform dailyWindow;
	public Transform dailyItemContainer;

	public Transform dailyClaimWindow;
	public TextMesh dailyClaimTitle;
	public ButtonController dailyAcceptButton;

	public TextMesh dailyTitle;
	public ButtonController dailyItem;
	
	// shop
	public Transform sWindow;
	public ButtonController[] sTabsControllers;
	public TextMesh sAAmount;
	public Transform sCategory;
	public Camera sCamera;
	public ButtonController mapShopButton;
	public TextMesh sConfirmText;
	
	public ButtonController sConfirmBuy;
	public ButtonController sConfirmCancel;	
	public ButtonController sConfirmBuyAcorn;
	public Transform sInventory;
	public Transform[] sInventoryIcons;
	public TextMesh[] sInventoryAmounts;
	public ButtonController sFailedRetry;
	public TextMesh sFailedText;
	public TextMesh sWaitText;
	public ButtonController sWaitCancel;
	public Transform saleButtonIcon;
	public Transform saleIcon;
	public ButtonController sDoneButton;	
	
	// Popup Window
	public ButtonController popUpButton;
	public ButtonController popUpCloseButton;
	public ButtonController popUpFeedback;
	
	public TextMesh rateText;
	public ButtonController[] rateStars;
	public ButtonController rateSubmitYes;
	public ButtonController rateSubmitNo;
	
	public ButtonController buyUnlockMapButton;
	public ButtonController buyUnlockMapItem;
	public ButtonController buyUnlockMapItemClose;
	
	// Tutorial
	public TextMesh tutorialText;
	public ButtonController tutorialContinue;
	public ButtonController tutorialRestart;
	
	// Achievement
	public Camera aCamera;
	public Transform aWindow;
	public ButtonController[] aTabsControllers;
	public ButtonController aDoneButton;
	
	public Transform aClaimWindow;
	public ButtonController aAcceptButton;
	
	public ButtonController aItem;
	public TextMesh aRewardText;
	
	/// <summary>
	/// Start reads entries 0 through 12 and only when the array holds more than 12 entries; entries
	/// 6 and 7 each serve several achievement categories.
	/// </summary>
	public Transform[] aIcons;
	
	public TextMesh comingSoonText;
	
	// world map
	public Material unitMaterial;
	public Material unitMaterialRed;
	public Material unitMaterialGreen;
	public Material unitMaterialBlue;
	public Material unitMaterialOrange;
	public Material[] unitMaterialFade;

	public Transform topBar;
	public Transform bottomBar;
	public Transform unitButtonEmpty;	
	public Transform unitButtonPlayer;
	public Transform unitButtonApe;
	public Transform unitButtonGorilla;
	public Transform unitButtonTiger;
	public Transform unitButtonCobra;
	public Transform unitButtonCrocodile;	
	public Transform unitButtonPanda;
	public Transform unitButtonKangaroo;
	public Transform unitButtonLion;
	public Transform unitButtonDeer;
	public Transform unitButtonRhino;
	public Transform actionButtonCoconutBoost;
	public Transform actionButtonCoconuts;
	public Transform actionButtonInstantBanana;
	public Transform actionButtonPlayerBig;
	public Transform actionButtonBambooSticks;
	public Transform actionButtonBeeHive;
	public Transform actionButtonBeaver;
	public Transform actionButtonFish;
	
	public Transform lockedIcon;
	
	// unit prefabs
	public Transform ape;
	public Transform apeCoconut;
	public Transform apeStick;
	public Transform gorilla;
	public Transform tiger;
	public Transform cobra;
	public Transform crocodile;
	public Transform panda;
	public Transform kangaroo;
	public Transform lion;
	public Transform deer;
	public Transform rhino;
	public Transform bambooSticks;
	public Transform coconuts;
	public Transform instantBanana;
	public Transform playerBig;
	public Transform beeHive;
	public Transform beaver;
	public Transform fish;
	public Transform coconut;
	
	public Transform smallShadow;
	
	public TextMesh tooltipText;
	public Transform tooltipBG;
	public ButtonController tooltipButtonController;
	public Transform tooltipHead;
	public Transform tooltipCap;
	public Transform tooltipArrow;
	public Transform tooltipArrowMesh;
	public Transform tooltipArrowWhiteMesh;
	public Transform tooltipHandGesture;
	public Transform tooltipRight;
	public Transform tooltipLeft;
	public Transform tooltipTrunkRight;
	public Transform tooltipTrunkLeft;
	public Transform tooltipFightRight;
	public Transform tooltipFightLeft;		
	
	public Transform iconAcorn;
	public Transform iconMelon;
	public Transform iconPepper;
	public Transform iconMagnet;
	public Transform iconTimeTrick;
	public Transform iconBurger;
	public Transform iconMushroom;
	
	public Material ropeMaterialFade;
	public Material mainSpritesMaterial;
	public Material mainSpritesOpaqueMaterial;
	
	public Transform selectWindow;
	
	public Transform acornLarge;
	public Transform fadeTimer;
	public Transform pauseButton;
	public TextMesh pauseWindowTitle;
	public Transform levelTimer;
	public Transform timerIcon;
	
	public Transform playerHpBar;
	public Transform endlessTimer;
	public Transform levelContinueBar;
	
	public Transform unlockWindow;
	public Transform pauseWindow;
	
	public Transform player;
	public ButtonController consumeMelonButton;
	public ButtonController consumeMushroomButton;
	
	public Transform banana;
	public Transform meat;
	public Transform meatBig;
	public Transform acorn;
	
	public Transform dropMelon;
	public Transform dropPepper;
	public Transform dropMagnet;
	public Transform dropTimeTrick;
	public Transform dropBigBurger;
	public Transform dropSmallBurger;
	public Transform dropMushroom;
	public Transform dropLeaf;
	
	public Transform hpBar;
	public Transform jackAxe;
	public Transform jackSaw;
	public Transform jackAxeHelmet;
	public Transform jackSawHelmet;
	public Transform jackChainsaw;
	public Transform jackMedic;
	public Transform jackRifle;
	public Transform jackBoss;
	public Transform jackBigAxe;
	public Transform jackTruck;
	public Transform jackRunner;
	public Transform jackParachute;
	public Transform jackDynamite;
	public Transform jackGun;
	public Transform jackNinja;
	public Transform jackBigTruck;
	public Transform stunEffect;
	public Transform bullet;
	public Transform bulletGun;
	public Transform cobraSpit;
	public Transform dynamite;
	public Transform finalWave;
	public Transform manyApproaching;
	public Transform tree;
	public Transform homeTree;
	public Transform cage;
	public Transform bag;
	public Transform lumberTruck;
	
	// ground
	public Transform playerGround;
	public Transform ropeGround;
	
	// rope
	public Transform rope;
	public Transform stopSign;
	public Transform grassLine;
	public Transform background;
	
	public Transform victoryWindow;
	public Transform defeatWindow;
	
	public TextMesh jacksWhackedAmountText;
	public TextMesh treesSavedAmountText;
	public TextMesh collectedAmountText;
	public TextMesh timeTitleText;
	public TextMesh timeAmountText;
	public TextMesh acornAwardText;

	public Transform unitSlotMesh;	
	public Transform endlessButtonMesh;
	
	public Transform truckSmoke;
	public Transform factoryBigMesh;
	public Transform foodField;
	
	public ButtonController victoryButton;
	public ButtonController inventoryButton;
	public Transform inventorySlider;
	public ButtonController inventoryMelonButton;
	public ButtonController inventoryMushroomButton;
	public ButtonController buySlotButton;
	public ButtonController buyUnitSlotItem;
	public ButtonController buyActionSlotItem;
	public Transform ItemSlide;
	public Transform x3;
	
	public TextMesh powerUpText1;
	public TextMesh powerUpText2;
	public Transform[] powerUpTimer;

	/// <summary>
	/// Unity calls Awake once when the component loads, before any Start in the scene, so instance
	/// is already set when other components run their Start methods.
	/// </summary>
	public void Awake() {		
		
		OwnAwake();
		
	}
	
	/// <summary>
	/// 
	/// Frame 1 - Awake
	/// 
	/// - initializes the prefab manager
	/// 
	/// </summary>
	void OwnAwake() {
		
		// Other scripts reach the tables through this static; it is set before Start fills them,
		// so a lookup made before this object's Start sees empty tables.
		instance = this;		
		// Start fills the table with Add, which throws ArgumentException on a key already present,
		// so the table must begin empty.
		prefabTable.Clear();		
		
	}
	
	/// <summary>
	/// Runs after the Awake calls of the scene's active components, so singletons they set there
	/// are available to OwnStart.
	/// </summary>
	public void Start () {
		
		OwnStart();
		
	}
	
	/// <summary>
	/// 
	/// Frame 2 - Start
	/// 
	/// - initializes the prefab lists
	/// 
	/// </summary>
	void OwnStart() {
		
		// Only the map and select menus get tables; in any other scene both dictionaries stay
		// empty and GuiManager's lists are left untouched.
		if (GameManager.instance.gameScene == gameScenes.mapMenu || GameManager.instance.gameScene == gameScenes.selectMenu) {		
			
			// Writes into GuiManager's existing arrays by index, so unitButtonList needs at least
			// 11 slots and actionButtonList at least 8. The index order is the button order:
			// crocodile sits at 4 and cobra at 5, the reverse of the field order above.
			GuiManager.instance.unitButtonList[0] = unitButtonPlayer;
			GuiManager.instance.unitButtonList[1] = unitButtonApe;
			GuiManager.instance.unitButtonList[2] = unitButtonGorilla;
			GuiManager.instance.unitButtonList[3] = unitButtonTiger;
			GuiManager.instance.unitButtonList[4] = unitButtonCrocodile;
			GuiManager.instance.unitButtonList[5] = unitButtonCobra;
			GuiManager.instance.unitButtonList[6] = unitButtonPanda;
			GuiManager.instance.unitButtonList[7] = unitButtonKangaroo;
			GuiManager.instance.unitButtonList[8] = unitButtonLion;
			GuiManager.instance.unitButtonList[9] = unitButtonDeer;
			GuiManager.instance.unitButtonList[10] = unitButtonRhino;
			
			GuiManager.instance.actionButtonList[0] = actionButtonCoconutBoost;
			GuiManager.instance.actionButtonList[1] = actionButtonCoconuts;
			GuiManager.instance.actionButtonList[2] = actionButtonInstantBanana;
			GuiManager.instance.actionButtonList[3] = actionButtonPlayerBig;
			GuiManager.instance.actionButtonList[4] = actionButtonBambooSticks;
			GuiManager.instance.actionButtonList[5] = actionButtonBeeHive;
			GuiManager.instance.actionButtonList[6] = actionButtonBeaver;
			GuiManager.instance.actionButtonList[7] = actionButtonFish;
			
			// Keys are the enum's int values; each key may be added once, but one Transform may
			// sit under several keys.
			prefabTable.Add((int)objectTypes.player, player);
			prefabTable.Add((int)objectTypes.ape, ape);
			prefabTable.Add((int)objectTypes.apeCoconut, apeCoconut);
			prefabTable.Add((int)objectTypes.apeStick, apeStick);	
			prefabTable.Add((int)objectTypes.gorilla, gorilla);
			prefabTable.Add((int)objectTypes.tiger, tiger);	
			prefabTable.Add((int)objectTypes.cobra, cobra);
			prefabTable.Add((int)objectTypes.crocodile, crocodile);
			prefabTable.Add((int)objectTypes.panda, panda);
			prefabTable.Add((int)objectTypes.kangaroo, kangaroo);
			prefabTable.Add((int)objectTypes.lion, lion);
			prefabTable.Add((int)objectTypes.deer, deer);
			prefabTable.Add((int)objectTypes.rhino, rhino);
			// coconutBoost has no prefab of its own and spawns the coconut prefab; in the select
			// menu the same prefab is added again under objectTypes.coconut.
			prefabTable.Add((int)objectTypes.coconutBoost, coconut);
			prefabTable.Add((int)objectTypes.coconuts, coconuts);
			prefabTable.Add((int)objectTypes.instantBanana, instantBanana);
			prefabTable.Add((int)objectTypes.playerBig, playerBig);
			prefabTable.Add((int)objectTypes.bambooSticks, bambooSticks);
			prefabTable.Add((int)objectTypes.beeHive, beeHive);
			prefabTable.Add((int)objectTypes.beaver, beaver);
			prefabTable.Add((int)objectTypes.fish, fish);			
			
			// Icons for currency and inventory items, used in both menus. The select menu later
			// adds pickup prefabs under the same objectTypes keys, but into prefabTable, a
			// separate dictionary, so the keys do not clash.
			iconTable.Add((int)objectTypes.leaf, iconLeaf);
			iconTable.Add((int)objectTypes.acorn, iconAcorn);
			iconTable.Add((int)objectTypes.inventoryMelon, iconMelon);
			iconTable.Add((int)objectTypes.inventoryPepper, iconPepper);
			iconTable.Add((int)objectTypes.inventoryMagnet, iconMagnet);
			iconTable.Add((int)objectTypes.inventoryTime, iconTimeTrick);
			iconTable.Add((int)objectTypes.inventoryBurger, iconBurger);
			iconTable.Add((int)objectTypes.inventoryMushroom, iconMushroom);			
			
			if (GameManager.instance.gameScene == gameScenes.mapMenu) {
				
				// Guards the aIcons[12] read below; with 12 or fewer icons the whole block is
				// skipped and no achievement category gets an icon. Example: 13 entries give all
				// 16 categories an icon, drawn from indices 0 through 12.
				if (aIcons.Length > 12) {
					
					// tutorial takes the last icon, index 12, while the other categories follow
					// indices 0 to 11 in order.
					iconTable.Add((int)achievementCat.tutorial, aIcons[12]);
					iconTable.Add((int)achievementCat.level, aIcons[0]);
					iconTable.Add((int)achievementCat.unit, aIcons[1]);
					iconTable.Add((int)achievementCat.action, aIcons[2]);
					iconTable.Add((int)achievementCat.kill, aIcons[3]);
					iconTable.Add((int)achievementCat.leaf, aIcons[4]);
					iconTable.Add((int)achievementCat.tree, aIcons[5]);
					// upgrade and upgradeReset share aIcons[6], and the three survival categories
					// share aIcons[7]; each category is its own key, so sharing a Transform is
					// allowed.
					iconTable.Add((int)achievementCat.upgrade, aIcons[6]);
					iconTable.Add((int)achievementCat.upgradeReset, aIcons[6]);
					iconTable.Add((int)achievementCat.survivalTime, aIcons[7]);
					iconTable.Add((int)achievementCat.survivalPlay, aIcons[7]);
					iconTable.Add((int)achievementCat.survivalKill, aIcons[7]);
					iconTable.Add((int)achievementCat.unlock, aIcons[8]);
					iconTable.Add((int)achievementCat.food, aIcons[9]);
					iconTable.Add((int)achievementCat.buy, aIcons[10]);
					iconTable.Add((int)achievementCat.consume, aIcons[11]);
					
				}
				
			} else if (GameManager.instance.gameScene == gameScenes.selectMenu) {
				
				// Select-menu pickups, enemies and projectiles. These keys are added after the
				// shared block, so none of them may repeat a key added there. acorn and leaf were
				// added earlier only to iconTable, so adding them to prefabTable here does not
				// clash.
				prefabTable.Add((int)objectTypes.acorn, acorn);
				prefabTable.Add((int)objectTypes.banana, banana);
				prefabTable.Add((int)objectTypes.meat, meat);
				prefabTable.Add((int)objectTypes.meatBig, meatBig);
				prefabTable.Add((int)objectTypes.inventoryMelon, dropMelon);
				prefabTable.Add((int)objectTypes.inventoryPepper, dropPepper);
				prefabTable.Add((int)objectTypes.inventoryMagnet, dropMagnet);
				prefabTable.Add((int)objectTypes.inventoryTime, dropTimeTrick);
				// inventoryBurger spawns the big burger drop and plain burger the small one, so
				// the two burger keys lead to different prefabs.
				prefabTable.Add((int)objectTypes.inventoryBurger, dropBigBurger);
				prefabTable.Add((int)objectTypes.burger, dropSmallBurger);
				prefabTable.Add((int)objectTypes.inventoryMushroom, dropMushroom);
				// leaf here is the dropped pickup, while the same key in iconTable holds iconLeaf.
				prefabTable.Add((int)objectTypes.leaf, dropLeaf);
				prefabTable.Add((int)objectTypes.jackAxe, jackAxe);
				prefabTable.Add((int)objectTypes.jackSaw, jackSaw);
				prefabTable.Add((int)objectTypes.jackAxeHelmet, jackAxeHelmet);
				prefabTable.Add((int)objectTypes.jackSawHelmet, jackSawHelmet);
				prefabTable.Add((int)objectTypes.jackChainsaw, jackChainsaw);
				prefabTable.Add((int)objectTypes.jackMedic, jackMedic);
				prefabTable.Add((int)objectTypes.jackRifle, jackRifle);
				prefabTable.Add((int)objectTypes.jackBoss, jackBoss);
				prefabTable.Add((int)objectTypes.jackBigAxe, jackBigAxe);
				prefabTable.Add((int)objectTypes.jackTruck, jackTruck);
				prefabTable.Add((int)objectTypes.jackRunner, jackRunner);
				prefabTable.Add((int)objectTypes.jackParachute, jackParachute);				
				prefabTable.Add((int)objectTypes.jackDynamite, jackDynamite);
				prefabTable.Add((int)objectTypes.jackGun, jackGun);
				prefabTable.Add((int)objectTypes.jackNinja, jackNinja);
				prefabTable.Add((int)objectTypes.jackBigTruck, jackBigTruck);
				// Projectiles are looked up in the same table as units, each under its own
				// objectTypes value.
				prefabTable.Add((int)objectTypes.bullet, bullet);
				prefabTable.Add((int)objectTypes.bulletGun, bulletGun);
				prefabTable.Add((int)objectTypes.coconut, coconut);
				prefabTable.Add((int)objectTypes.cobraSpit, cobraSpit);
				// dynamite is the last key added. Any new select-menu prefab needs its own Add
				// here and a matching Inspector reference, or lookups for it find nothing.
				prefabTable.Add((int)objectTypes.dynamite, dynamite);
				
			}
		}
		
	}	
	
}
