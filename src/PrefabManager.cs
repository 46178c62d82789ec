using UnityEngine;
using System.Collections.Generic;

public class PrefabManager : MonoBehaviour {
	
	internal static PrefabManager instance;
	
	public string title1 = "GLOBAL";
	public string title2 = "MAIN MENU";
	public string title3 = "MAP MENU";
	public string title4 = "MAP MENU & LEVEL";
	public string title5 = "LEVEL";
	
	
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
	
	internal Dictionary<int, Transform> prefabTable = new Dictionary<int, Transform>();
	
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
		
		instance = this;		
		prefabTable.Clear();		
		
	}
	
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
		
		if (GameManager.instance.gameScene == gameScenes.mapMenu || GameManager.instance.gameScene == gameScenes.selectMenu) {		
			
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
			
			prefabTable.Add(33, player);
			prefabTable.Add(14, ape);
			prefabTable.Add(18, apeCoconut);
			prefabTable.Add(15, apeStick);	
			prefabTable.Add(1, gorilla);
			prefabTable.Add(2, tiger);	
			prefabTable.Add(3, cobra);
			prefabTable.Add(5, crocodile);
			prefabTable.Add(21, panda);
			prefabTable.Add(23, kangaroo);
			prefabTable.Add(25, lion);
			prefabTable.Add(26, deer);
			prefabTable.Add(24, rhino);
			prefabTable.Add(31, coconut);
			prefabTable.Add(17, coconuts);
			prefabTable.Add(40, instantBanana);
			prefabTable.Add(39, playerBig);
			prefabTable.Add(16, bambooSticks);
			prefabTable.Add(20, beeHive);
			prefabTable.Add(36, beaver);
			prefabTable.Add(22, fish);			
			
			iconTable.Add(68, iconLeaf);
			iconTable.Add(29, iconAcorn);
			iconTable.Add(50, iconMelon);
			iconTable.Add(54, iconPepper);
			iconTable.Add(67, iconMagnet);
			iconTable.Add(53, iconTimeTrick);
			iconTable.Add(52, iconBurger);
			iconTable.Add(51, iconMushroom);			
			
			if (GameManager.instance.gameScene == gameScenes.mapMenu) {
				
				if (aIcons.Length > 12) {
					
					iconTable.Add(0, aIcons[12]);
					iconTable.Add(8, aIcons[0]);
					iconTable.Add(1, aIcons[1]);
					iconTable.Add(2, aIcons[2]);
					iconTable.Add(3, aIcons[3]);
					iconTable.Add(4, aIcons[4]);
					iconTable.Add(5, aIcons[5]);
					iconTable.Add(6, aIcons[6]);
					iconTable.Add(7, aIcons[6]);
					iconTable.Add(9, aIcons[7]);
					iconTable.Add(10, aIcons[7]);
					iconTable.Add(11, aIcons[7]);
					iconTable.Add(12, aIcons[8]);
					iconTable.Add(13, aIcons[9]);
					iconTable.Add(14, aIcons[10]);
					iconTable.Add(15, aIcons[11]);
					
				}
				
			} else if (GameManager.instance.gameScene == gameScenes.selectMenu) {
				
				prefabTable.Add(29, acorn);
				prefabTable.Add(6, banana);
				prefabTable.Add(28, meat);
				prefabTable.Add(30, meatBig);
				prefabTable.Add(50, dropMelon);
				prefabTable.Add(54, dropPepper);
				prefabTable.Add(67, dropMagnet);
				prefabTable.Add(53, dropTimeTrick);
				prefabTable.Add(52, dropBigBurger);
				prefabTable.Add(66, dropSmallBurger);
				prefabTable.Add(51, dropMushroom);
				prefabTable.Add(68, dropLeaf);
				prefabTable.Add(0, jackAxe);
				prefabTable.Add(7, jackSaw);
				prefabTable.Add(34, jackAxeHelmet);
				prefabTable.Add(35, jackSawHelmet);
				prefabTable.Add(8, jackChainsaw);
				prefabTable.Add(9, jackMedic);
				prefabTable.Add(10, jackRifle);
				prefabTable.Add(12, jackBoss);
				prefabTable.Add(13, jackBigAxe);
				prefabTable.Add(27, jackTruck);
				prefabTable.Add(37, jackRunner);
				prefabTable.Add(38, jackParachute);				
				prefabTable.Add(42, jackDynamite);
				prefabTable.Add(43, jackGun);
				prefabTable.Add(45, jackNinja);
				prefabTable.Add(49, jackBigTruck);
				prefabTable.Add(11, bullet);
				prefabTable.Add(44, bulletGun);
				prefabTable.Add(19, coconut);
				prefabTable.Add(4, cobraSpit);
				prefabTable.Add(41, dynamite);
				
			}
		}
		
	}	
	
}
