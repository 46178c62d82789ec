using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scenes that the game loads, built as the engine's player would load them: each holds the
/// project components whose singletons that scene's code reaches, and the objects and buttons
/// that its code looks up. Art is not here: what nothing assigns is a blank placeholder.
/// </summary>
static partial class Scenes {
	/// <summary>
	/// The Unity project's script execution order: DataManager loads the saved settings before
	/// GameManager's first event, and GuiManager starts after the scene's buttons, which register
	/// with it when they wake.
	/// </summary>
	static readonly Dictionary<Type, int> startOrder = new Dictionary<Type, int>() {
		{ typeof(DataManager), -30 }, { typeof(GameManager), -20 }, { typeof(PrefabManager), -10 }, { typeof(GuiManager), 100 }
	};

	static PrefabManager prefabs;
	static int rootButtons;

	internal static void Build(string scene) {
		Debug.Log("Scene " + scene);
		EnginePlayer.startOrder = startOrder;
		switch (scene) {
			case "Loader":
				BuildLoader();
				break;
			case "MainMenu":
			case "MapMenu":
			case "Level":
			case "MovieIntro":
				BuildGameScene(scene);
				break;
			default:
				throw new ArgumentException("No scene " + scene);
		}
	}

	static void BuildLoader() {
		GameObject loader = Obj("Loader");
		loader.AddComponent<Loader>();
		loader.AddComponent<Intro>();
		Obj("LoadingScreen").AddComponent<MeshRenderer>();
		Obj("GA_SystemTracker").AddComponent<GA_SystemTracker>();
		MainCamera();
	}

	static void MainCamera() {
		GameObject camera = Obj("Main Camera");
		// It looks at the level (z 0) from before it: the unlock screen's touches are cast from it.
		camera.transform.position = new Vector3(0, 0, -10);
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraController>();
	}

	static void BuildGameScene(string scene) {
		rootButtons = 0;
		Obj("GameManager").AddComponent<GameManager>();
		GameObject gui = Obj("GuiManager");
		// The UI camera sees the UI on both sides of it, as touches are cast from it: the code puts
		// the bar after a level and its buttons in front of it (z -5.5 from it).
		gui.AddComponent<Camera>().nearClipPlane = -20;
		gui.AddComponent<GuiManager>();
		MainCamera();
		Obj("DataManager").AddComponent<DataManager>();
		AudioManager audio = Obj("AudioManager").AddComponent<AudioManager>();
		audio.thisMusic = Child<AudioSource>(audio.transform, "Music");
		audio.thisAudioSources = new AudioSource[] { Child<AudioSource>(audio.transform, "Sfx1"), Child<AudioSource>(audio.transform, "Sfx2") };
		audio.audioCollections = new AudioCollection[0];
		Obj("ScoreManager").AddComponent<ScoreManager>();
		Obj("SManager").AddComponent<SManager>();
		Obj("PurchaseManager").AddComponent<PurchaseManager>();
		prefabs = Obj("PrefabManager").AddComponent<PrefabManager>();
		CommonUI();
		switch (scene) {
			case "MainMenu":
				MainMenuUI();
				break;
			case "MapMenu":
				MapMenuUI();
				break;
			case "Level":
				LevelUI();
				break;
			case "MovieIntro":
				MovieIntro();
				break;
		}
		FillPrefabManager();
		// The scene holds its fixed texts in English: GameManager.OwnStart sets them only in another
		// language. (PrefabManager wakes, and takes the same instance, once the scene is built.)
		PrefabManager.instance = prefabs;
		TextManager.TranslateStaticText(languages.en);
	}

	/// <summary>
	/// Windows and dialogs that every game scene's code may open.
	/// </summary>
	static void CommonUI() {
		prefabs.loadingScreen = Obj("LoadingScreen", null, 23).transform;
		prefabs.fadeScreen = Obj("FadeScreen", null, 1).transform;
		prefabs.systemTracker = EnginePlayer.Asset("GA_SystemTracker").AddComponent<GA_SystemTracker>().transform;
		Transform quit = Obj("QuitWindow", null, 1).transform;
		prefabs.quitWindow = quit;
		prefabs.quitWindowText = Child<TextMesh>(quit, "QuitWindowText");
		Button(buttonTypes.quit, quit);
		Button(buttonTypes.cancelQuit, quit);
		// Settings, with the credits they open.
		Transform settings = Obj("SettingsWindow", null, 26, 10).transform;
		SmallWindow(settings);
		prefabs.settingsWindow = settings;
		Button(buttonTypes.settings, settings, "Done");
		Toggle(buttonTypes.musicToggle, settings);
		Toggle(buttonTypes.sfxToggle, settings);
		Toggle(buttonTypes.tooltipToggle, settings);
		Toggle(buttonTypes.analyticsToggle, settings);
		Button(buttonTypes.creditsToggle, settings, "CreditsLegal");
		prefabs.facebookSettingsButton = Toggle(buttonTypes.facebookToggle, settings).transform;
		prefabs.leaderboardSettingsButton = Toggle(buttonTypes.leaderboardToggle, settings).transform;
		prefabs.googlePlayConnectButton = Button(buttonTypes.googlePlayConnect, settings).transform;
		prefabs.amazonConnectButton = Button(buttonTypes.amazonConnect, settings).transform;
		prefabs.googlePlayButton = Button(buttonTypes.score, settings, "GooglePlay").transform;
		prefabs.amazonButton = Button(buttonTypes.score, settings, "Amazon").transform;
		prefabs.settingsTitle = Child<TextMesh>(settings, "SettingsTitle");
		prefabs.settingsText = Child<TextMesh>(settings, "SettingsText");
		Transform credits = Obj("Credits", null, 25).transform;
		prefabs.credits = credits;
		Button(buttonTypes.creditsToggle, credits, "Close");
		Button(buttonTypes.zalneliaWebsite, credits);
		Button(buttonTypes.eulaWebsite, credits);
		Button(buttonTypes.privacyWebsite, credits);
		credits.gameObject.SetActive(false);
		// The rate window and the pop-up.
		Transform rate = Obj("RateWindow", null, 1).transform;
		prefabs.rateText = Child<TextMesh>(rate, "RateText");
		Transform stars = Obj("Stars", rate).transform;
		prefabs.rateStars = new ButtonController[5];
		for (int i = 0; i < 5; i++) {
			prefabs.rateStars[i] = Button(buttonTypes.rateStar, stars, "Star" + (i + 1));
			prefabs.rateStars[i].rateValue = i + 1;
		}
		prefabs.rateSubmitYes = Button(buttonTypes.rateYes, rate);
		prefabs.rateSubmitNo = Button(buttonTypes.rateNo, rate);
		prefabs.rateSubmitYes.gameObject.SetActive(false);
		prefabs.rateSubmitNo.gameObject.SetActive(false);
		// The pop-up shows at y 0 on the layer the loading screen leaves for it (26).
		Transform popUp = Obj("PopUp", null, 26, 22).transform;
		prefabs.popUpButton = Button(buttonTypes.PopUpAction, popUp);
		prefabs.popUpCloseButton = Button(buttonTypes.PopUpClose, popUp);
		prefabs.popUpFeedback = Button(buttonTypes.mailFeedback, popUp, "Feedback");
		// The update bubble, which ShowMessageBubble shows on layer 25.
		prefabs.newVersion = Button(buttonTypes.newVersion, null, "NewVersion").transform;
		GameManager.SetLayer(prefabs.newVersion, 1);
	}

	/// <summary>
	/// The shop's buy confirmation, which the map and a level open.
	/// </summary>
	static void ShopConfirm() {
		Transform confirm = Obj("SConfirm", null, 1).transform;
		prefabs.sConfirmText = Child<TextMesh>(confirm, "SConfirmText");
		prefabs.sConfirmBuy = Button(buttonTypes.sConfirmBuy, confirm);
		prefabs.sConfirmCancel = Button(buttonTypes.sConfirmCancel, confirm);
		prefabs.sConfirmBuyAcorn = Button(buttonTypes.sConfirmBuyAcorn, confirm);
	}

	/// <summary>
	/// The hint of the map and the level: its bubble and its text, which move together, with the
	/// button that goes on beside the text, as the code shows and awaits it (layer 26).
	/// </summary>
	static void Tooltip() {
		Transform tooltip = Obj("Tooltip", null, 1).transform;
		prefabs.tooltipBG = Obj("TooltipBG", tooltip, 1).transform;
		prefabs.tooltipText = Child<TextMesh>(tooltip, "TooltipText");
		prefabs.tooltipButtonController = Button(buttonTypes.toolTipNext, prefabs.tooltipText.transform);
		prefabs.tooltipButtonController.transform.localPosition = new Vector3(11f, -0.3f, 0);
	}

	static void MainMenuUI() {
		prefabs.mainMenuPlayButton = Button(buttonTypes.play, null, "PlayButton").transform;
		Transform slots = Obj("SaveSlotWindow", null, 26, 10).transform;
		SmallWindow(slots);
		prefabs.saveSlotWindow = slots;
		prefabs.saveSlotTitle = Child<TextMesh>(slots, "SaveSlotTitle");
		for (int slot = 1; slot <= 3; slot++) {
			Button(buttonTypes.saveSlot, slots, "SaveSlot" + slot).thisSaveSlot = slot;
		}
		Button(buttonTypes.saveWindowClose, slots);
		prefabs.deleteSaveSlot = AssetButton(buttonTypes.deleteSaveSlot, null, 26).transform;
		prefabs.deleteSaveSlotYes = AssetButton(buttonTypes.deleteSaveSlotYes, null, 26).transform;
		prefabs.deleteSaveSlotNo = AssetButton(buttonTypes.deleteSaveSlotNo, null, 26).transform;
		Transform confirm = Obj("SaveSlotConfirm", null, 1).transform;
		prefabs.saveSlotConfirmText = Child<TextMesh>(confirm, "SaveSlotConfirmText");
		prefabs.saveSlotConfirmDelete = Button(buttonTypes.saveSlotConfirmDelete, confirm);
		prefabs.saveSlotConfirmCancel = Button(buttonTypes.saveSlotConfirmCancel, confirm);
		prefabs.settingsButton = Button(buttonTypes.settings, null, "SettingsButton").transform;
		prefabs.facebookButton = Button(buttonTypes.facebook, null).transform;
		prefabs.twitterButton = Button(buttonTypes.twitter, null).transform;
		prefabs.mailFeedbackButton = Button(buttonTypes.mailFeedback, null).transform;
		prefabs.gamecenterButton = Button(buttonTypes.gamecenterToggle, null).transform;
		Transform question = Obj("FacebookQuestion", null, 1).transform;
		prefabs.facebookQuestion = question;
		prefabs.facebookQuestionYes = Button(buttonTypes.facebookQuesionYes, question).transform;
		prefabs.facebookQuestionNo = Button(buttonTypes.facebookQuestionNo, question).transform;
		prefabs.facebookShare = Button(buttonTypes.facebookShare, null).transform;
		Button(buttonTypes.twitterShare, prefabs.facebookShare.parent);
	}

	static void MovieIntro() {
		MovieController movie = Obj("Movie", null, 25).AddComponent<MovieController>();
		movie.skipButton = Button(buttonTypes.movieSkip, movie.transform, "SkipButton").transform;
		Children(movie);
	}

	// ----- building blocks -----

	/// <summary>
	/// A blank scene object; its missing children and engine components are made when asked.
	/// </summary>
	internal static GameObject Obj(string name, Transform parent = null, int layer = 0, float y = 0) {
		GameObject obj = EnginePlayer.Placeholder(name);
		obj.layer = layer;
		if (parent != null) {
			obj.transform.parent = parent;
		}
		obj.transform.localPosition = new Vector3(0, y, 0);
		return obj;
	}

	/// <summary>
	/// Gives a component's unassigned Transform fields its own transform (thisTransform) or a
	/// blank child named after the field, so that copies of it keep their parts.
	/// </summary>
	internal static void Children(Component component) {
		foreach (FieldInfo field in component.GetType().GetFields()) {
			if (field.FieldType == typeof(Transform) && field.GetValue(component) == null) {
				field.SetValue(component, field.Name == "thisTransform" ? component.transform : Obj(field.Name, component.transform).transform);
			}
		}
	}

	/// <summary>
	/// A window that GuiManager.ToggleSmallWindow opens and closes: closed at y 10, its show clip
	/// brings it down to 0 and its hide clip back up.
	/// </summary>
	static void SmallWindow(Transform window) {
		Slide(window, "SmallWindow", 10, 0);
	}

	/// <summary>
	/// Gives what the code shows and hides by the clips name + "Show" and name + "Hide" those
	/// clips: half a second between its hidden and its shown local y.
	/// </summary>
	internal static void Slide(Transform t, string name, float hidden, float shown) {
		AnimationClip show = new AnimationClip();
		show.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0, hidden, 0.5f, shown));
		t.animation.AddClip(show, name + "Show");
		AnimationClip hide = new AnimationClip();
		hide.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0, shown, 0.5f, hidden));
		t.animation.AddClip(hide, name + "Hide");
	}

	internal static T Child<T>(Transform parent, string name) where T : Component {
		return Obj(name, parent, parent == null ? 0 : parent.gameObject.layer).AddComponent<T>();
	}

	/// <summary>
	/// A button as the inspector sets one up: its type, a mesh and a text as children.
	/// </summary>
	internal static ButtonController Button(buttonTypes type, Transform parent, string name = null) {
		GameObject obj = Obj(name ?? type.ToString(), parent, parent == null ? 25 : parent.gameObject.layer);
		// Each button has its own place on screen, in a grid whose columns stay apart when the code
		// moves side buttons out by the extra width (GuiManager.cameraHOffset): a window's or bar's
		// from its top, the scene's own from the bottom, below the dialogs that open over them.
		int n = parent == null ? rootButtons++ : parent.childCount - 1;
		obj.transform.localPosition = new Vector3(n % 5 * 3f - 6f, parent == null ? n / 5 * 1.5f - 4.5f : 4f - n / 5 * 1.5f, 0);
		return Dress(obj.AddComponent<ButtonController>(), type);
	}

	static ButtonController Dress(ButtonController button, buttonTypes type) {
		button.buttonType = type;
		button.gameObject.AddComponent<BoxCollider>();
		button.thisMesh = Child<MeshFilter>(button.transform, "Mesh");
		button.thisMesh2 = Child<MeshFilter>(button.transform, "Mesh2");
		button.textMesh = Child<TextMesh>(button.transform, "Text");
		if (labels.TryGetValue(button.name, out string label)) {
			button.textMesh.text = english[label];
		}
		button.textMesh2 = Child<TextMesh>(button.transform, "Text2");
		return button;
	}

	/// <summary>
	/// A settings toggle: its first mesh shows the setting on, its second, hidden, off
	/// (ButtonController.SettingsButtonsToggle flips them).
	/// </summary>
	static ButtonController Toggle(buttonTypes type, Transform parent) {
		ButtonController toggle = Button(type, parent);
		toggle.thisMesh2.gameObject.layer = 1;
		return toggle;
	}

	/// <summary>
	/// The labels that the scene's buttons hold, by the button's name: the keys of the texts that
	/// ButtonController sets only in another language (the scene holds them in English, from
	/// TextManager's English table).
	/// </summary>
	static readonly Dictionary<string, string> labels = new Dictionary<string, string>() {
		{ "quit", "quit" }, { "cancelQuit", "cancel" }, { "Done", "done" }, { "analyticsToggle", "share data" },
		{ "CreditsLegal", "credits and legal" }, { "Close", "close" }, { "zalneliaWebsite", "visit webpage" },
		{ "eulaWebsite", "visit webpage" }, { "privacyWebsite", "visit webpage" }, { "rateYes", "yea" }, { "rateNo", "no" },
		{ "sConfirmBuy", "buy" }, { "sConfirmCancel", "cancel" }, { "sConfirmBuyAcorn", "buy acorn" },
		{ "saveWindowClose", "close" }, { "saveSlotConfirmDelete", "delete" }, { "saveSlotConfirmCancel", "cancel" },
		{ "unPause", "unpause" }, { "pauseMapMenu", "quit" }, { "pauseRestart", "restart" }, { "levelContinue", "continue" },
		{ "DoneButton", "done" }, { "TooltipStartHere", "start here" }, { "TooltipContinueHere", "continue here" },
		{ "TooltipUpgrade", "upgrade available" }, { "comingSoonClose", "okay" }, { "tutorialRestart", "restart" },
		{ "endlessWindowClose", "close" }, { "UpgradeTabUnits", "animals" }, { "UpgradeTabActions", "skills" },
		{ "UpgradeResetButton", "reset upgrades" }, { "upgradeResetConfirm", "reset" }, { "upgradeResetCancel", "cancel" },
		{ "upgradeResetBuy", "buy reset" }, { "dailyAccept", "accept" }, { "aAccept", "accept" }, { "sFailedRetry", "retry" },
		{ "sFailedCancel", "cancel" }, { "sWaitCancel", "cancel" }, { "ATabclaimed", "claimed" }, { "ATabunClaimed", "unclaimed" },
		{ "STabi", "items" }, { "STabu", "unlock" }, { "STaba", "acorn" }
	};

	static readonly Dictionary<string, string> english = (Dictionary<string, string>)typeof(TextManager).GetField("en", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

	/// <summary>
	/// A prefab (an asset, not in the scene) that is a button of the given type.
	/// </summary>
	internal static ButtonController AssetButton(buttonTypes type, string name = null, int layer = 25) {
		GameObject obj = EnginePlayer.Asset(name ?? type.ToString());
		obj.layer = layer;
		return Dress(obj.AddComponent<ButtonController>(), type);
	}

	/// <summary>
	/// What the scene leaves unassigned in PrefabManager gets a blank placeholder named after the
	/// field: a prefab for what the code instantiates, else a scene object. Arrays get the length
	/// the code reads.
	/// </summary>
	static void FillPrefabManager() {
		foreach (FieldInfo field in typeof(PrefabManager).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			Type type = field.FieldType;
			if (type.IsArray) {
				if (field.GetValue(prefabs) == null) {
					Type element = type.GetElementType();
					int length = arrayLengths.TryGetValue(field.Name, out int n) ? n : 0;
					Array array = Array.CreateInstance(element, length);
					for (int i = 0; i < length; i++) {
						array.SetValue(Blank(element, field.Name + i, assets.Contains(field.Name)), i);
					}
					field.SetValue(prefabs, array);
				}
			} else if (typeof(UnityEngine.Object).IsAssignableFrom(type) && field.GetValue(prefabs) == null) {
				field.SetValue(prefabs, Blank(type, field.Name, assets.Contains(field.Name)));
			}
		}
	}

	internal static object Blank(Type type, string name, bool asset) {
		if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) {
			GameObject obj = asset ? EnginePlayer.Asset(name) : Obj(name, prefabs.transform);
			if (type == typeof(GameObject)) {
				return obj;
			}
			if (type == typeof(Transform)) {
				return obj.transform;
			}
			Component component = obj.AddComponent(type);
			if (component is ButtonController button) {
				Dress(button, buttonTypes.unitSelect);
			}
			return component;
		}
		UnityEngine.Object blank = (UnityEngine.Object)Activator.CreateInstance(type, true);
		blank.name = name;
		return blank;
	}

	static readonly Dictionary<string, int> arrayLengths = new Dictionary<string, int>() {
		{ "aIcons", 13 }, { "sInventoryIcons", 6 }, { "sInventoryAmounts", 6 }, { "powerUpTimer", 4 }, { "unitMaterialFade", 7 }
	};

	/// <summary>
	/// PrefabManager's prefabs: the fields that the code instantiates.
	/// </summary>
	static readonly HashSet<string> assets = new HashSet<string>() {
		"lockedIcon", "bottomBar", "tooltipStartHere", "hpBar", "unitButtonEmpty", "topBar", "tooltipUpgrade", "selectWindow",
		"mapButtonItem", "mapButtonAnimal", "mapButton", "levelContinueBar", "grassLine", "buySlotButton", "background", "x3",
		"upgradeArrow", "unlockWindow", "unitSlotMesh", "truckSmoke", "tree", "tooltipPath", "tooltipContinueHere", "timerIcon",
		"stunEffect", "stopSign", "smallShadow", "rope", "playerHpBar", "playerGround", "pauseButton",
		"mapButtonTutorialDone", "mapButtonTutorial", "mapButtonItemGrey", "mapButtonGrey", "mapButtonDone75", "mapButtonDone50",
		"mapButtonDone25", "mapButtonAnimalGrey", "lumberTruck", "levelTimer", "iconLeaf", "homeTree", "fontTitle", "fontNumber",
		"fontNormal", "fontBold", "fontArial", "fadeTimer", "factoryBigMesh", "endlessTimer", "endlessButtonMesh", "deleteSaveSlotYes",
		"deleteSaveSlotNo", "deleteSaveSlot", "dailyItem", "consumeMushroomButton", "consumeMelonButton", "checkButton", "ItemSlide",
		"defaultButton", "defaultButtonLarge", "iconAcorn", "iconAcornMedium", "iconMelon", "iconPepper", "iconMagnet", "iconTimeTrick",
		"iconBurger", "iconMushroom", "aIcons", "aItem", "ropeGround",
		"unitButtonPlayer", "unitButtonApe", "unitButtonGorilla", "unitButtonTiger", "unitButtonCobra", "unitButtonCrocodile",
		"unitButtonPanda", "unitButtonKangaroo", "unitButtonLion", "unitButtonDeer", "unitButtonRhino",
		"actionButtonCoconutBoost", "actionButtonCoconuts", "actionButtonInstantBanana", "actionButtonPlayerBig",
		"actionButtonBambooSticks", "actionButtonBeeHive", "actionButtonBeaver", "actionButtonFish",
		"player", "ape", "apeCoconut", "apeStick", "gorilla", "tiger", "cobra", "crocodile", "panda", "kangaroo", "lion", "deer", "rhino",
		"bambooSticks", "coconuts", "instantBanana", "playerBig", "beeHive", "beaver", "fish", "coconut",
		"banana", "meat", "meatBig", "acorn", "dropMelon", "dropPepper", "dropMagnet", "dropTimeTrick", "dropBigBurger", "dropSmallBurger",
		"dropMushroom", "dropLeaf", "jackAxe", "jackSaw", "jackAxeHelmet", "jackSawHelmet", "jackChainsaw", "jackMedic", "jackRifle",
		"jackBoss", "jackBigAxe", "jackTruck", "jackRunner", "jackParachute", "jackDynamite", "jackGun", "jackNinja", "jackBigTruck",
		"bullet", "bulletGun", "cobraSpit", "dynamite", "acornLarge", "cage", "bag"
	};
}
