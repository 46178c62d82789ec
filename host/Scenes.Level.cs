using UnityEngine;

/// <summary>
/// The "Level" scene (the select menu, then the level itself): its windows and buttons, and the
/// prefabs of what a level spawns, each carrying the controller that its object kind implies.
/// </summary>
static partial class Scenes {
	static void LevelUI() {
		Transform pause = Obj("PauseWindow", null, 26).transform;
		prefabs.pauseWindow = pause;
		prefabs.pauseWindowTitle = Child<TextMesh>(pause, "PauseWindowTitle");
		Button(buttonTypes.unPause, pause);
		Button(buttonTypes.pauseMapMenu, pause);
		Button(buttonTypes.pauseRestart, pause);
		pause.gameObject.SetActive(false);
		// The results: both windows in one frame, with the rows of the amounts they share. The frame
		// is what a tap skips the count-up on: it alone takes the buttons' layer 26 while its
		// contents show on 25.
		Transform gameOver = Obj("GameOverWindow", null, 1).transform;
		Dress(gameOver.gameObject.AddComponent<ButtonController>(), buttonTypes.gameOverSkip).GetComponent<BoxCollider>().size = new Vector3(12, 8, 1);
		prefabs.victoryWindow = Obj("VictoryWindow", gameOver, 1).transform;
		prefabs.defeatWindow = Obj("DefeatWindow", gameOver, 1).transform;
		prefabs.collectedAmountText = Child<TextMesh>(Obj("Collected", gameOver, 1).transform, "CollectedAmountText");
		prefabs.jacksWhackedAmountText = Child<TextMesh>(Obj("JacksWhacked", gameOver, 1).transform, "JacksWhackedAmountText");
		prefabs.treesSavedAmountText = Child<TextMesh>(Obj("TreesSaved", gameOver, 1).transform, "TreesSavedAmountText");
		prefabs.timeAmountText = Child<TextMesh>(Obj("Time", gameOver, 1).transform, "TimeAmountText");
		prefabs.acornAwardText = Child<TextMesh>(gameOver, "AcornAwardText");
		prefabs.victoryButton = Button(buttonTypes.victoryButton, null, "VictoryButton");
		prefabs.inventoryButton = Button(buttonTypes.inventoryToggle, null, "InventoryButton");
		prefabs.inventoryMelonButton = Button(buttonTypes.inventoryItem, null, "InventoryMelonButton");
		prefabs.inventoryMushroomButton = Button(buttonTypes.inventoryItem, null, "InventoryMushroomButton");
		prefabs.consumeMelonButton = AssetButton(buttonTypes.consumeItem, "ConsumeMelonButton");
		prefabs.consumeMelonButton.objectType = objectTypes.inventoryMelon;
		prefabs.consumeMushroomButton = AssetButton(buttonTypes.consumeItem, "ConsumeMushroomButton");
		prefabs.consumeMushroomButton.objectType = objectTypes.inventoryMushroom;
		prefabs.buySlotButton = AssetButton(buttonTypes.buySlot, "BuySlotButton");
		Transform buyUnit = Obj("BuyUnitSlotWindow", null, 1).transform;
		prefabs.buyUnitSlotItem = ShopItem(buyUnit, objectTypes.unitSlotAdd, Scat.u);
		Button(buttonTypes.closeBuyItem, prefabs.buyUnitSlotItem.transform);
		Transform buyAction = Obj("BuyActionSlotWindow", null, 1).transform;
		prefabs.buyActionSlotItem = ShopItem(buyAction, objectTypes.actionSlotAdd, Scat.u);
		Button(buttonTypes.closeBuyItem, prefabs.buyActionSlotItem.transform);
		ShopConfirm();
		Tooltip();
		// The power-up choice before a level: a panel, its group, the countdown and four items.
		Transform panel = Obj("PowerUpPanel", null, 1).transform;
		Transform group = Obj("PowerUpGroup", panel).transform;
		Transform countdown = Obj("PowerUpCountdown", group).transform;
		prefabs.powerUpTimer = new Transform[4];
		for (int i = 0; i < 4; i++) {
			prefabs.powerUpTimer[i] = Obj("PowerUpTimer" + i, countdown, 1).transform;
		}
		prefabs.powerUpText1 = Child<TextMesh>(panel, "PowerUpText1");
		prefabs.powerUpText2 = Child<TextMesh>(panel, "PowerUpText2");
		foreach (objectTypes type in new[] { objectTypes.inventoryMagnet, objectTypes.inventoryBurger, objectTypes.inventoryTime, objectTypes.inventoryPepper }) {
			Button(buttonTypes.powerUpSelect, panel, "PowerUp" + type).objectType = type;
		}
		// The select menu's and the level's bars: made hidden beyond the screen's edge, and shown at it
		// in their containers (GuiManager.topBarPos, bottomBarPos), whose contents stand by their
		// origins. The select windows slide as the small windows do; the bar after a level rises
		// from below the screen (y -7) to its bottom.
		prefabs.topBar = Prefab("TopBar", 7.5f);
		Slide(prefabs.topBar, "TopBar", 7f, 4.5f);
		prefabs.bottomBar = Prefab("BottomBar", -7.5f);
		Slide(prefabs.bottomBar, "BottomBar", -7f, -4.5f);
		prefabs.selectWindow = Prefab("SelectWindow", 10f);
		SmallWindow(prefabs.selectWindow);
		prefabs.levelContinueBar = Prefab("LevelContinueBar", -7f);
		Slide(prefabs.levelContinueBar, "LevelContinueBar", -7f, -4.5f);
		// The unlock window after a first win, which ToggleWindow brings down from y 500 when the
		// cage is tapped, with the way back to the map.
		Transform unlock = Prefab("UnlockWindow", 500f);
		unlock.gameObject.layer = 26;
		prefabs.unlockWindow = unlock;
		Button(buttonTypes.levelContinue, unlock);
		LevelPrefabs();
	}

	/// <summary>
	/// What PrefabManager.prefabTable holds, as GameManager.PrepareObject reads it by object kind.
	/// </summary>
	static void LevelPrefabs() {
		PlayerController player = Npc<PlayerController>("Player", objectTypes.player, objectKinds.player);
		player.bulletType = objectTypes.coconut;
		// The normal form throws within 8, as MonkeyBigEnd sets it back.
		player.attackRange = 8;
		player.gameObject.AddComponent<CapsuleCollider>();
		// Drag holds the walk (force 30 + 0.6 a level) to some 3 units a second.
		player.gameObject.AddComponent<Rigidbody>().drag = 10;
		// The hands the player hangs by on a rope (layer 9): they catch it only as layer 11, which
		// the player takes on a rope, and pass through everything as layer 1.
		GameObject hands = Obj("ClimbObject", player.transform, 1, 1.22f);
		hands.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 1);
		// The body (layer 10) rests on the ground (8) and tree tops (14) alone, what it casts down for.
		for (int layer = 0; layer < 32; layer++) {
			Physics.IgnoreLayerCollision(1, layer);
			Physics.IgnoreLayerCollision(11, layer, layer != 9);
			Physics.IgnoreLayerCollision(10, layer, layer != 8 && layer != 14);
		}
		// The normal and the big monkey's meshes, plain and with the cap, that MonkeyBig swaps.
		player.playerNormal = player.playerNormalMesh = Obj("PlayerNormalMesh", player.transform).transform;
		player.playerBig = player.playerBigMesh = Obj("PlayerBigMesh", player.transform).transform;
		player.playerNormalCapMesh = Obj("PlayerNormalCapMesh", player.transform).transform;
		player.playerBigCapMesh = Obj("PlayerBigCapMesh", player.transform).transform;
		prefabs.player = player.transform;
		prefabs.ape = Npc<UnitController>("Ape", objectTypes.ape, objectKinds.unit).transform;
		prefabs.apeCoconut = Npc<UnitController>("ApeCoconut", objectTypes.apeCoconut, objectKinds.unit).transform;
		prefabs.apeStick = Npc<UnitController>("ApeStick", objectTypes.apeStick, objectKinds.unit).transform;
		prefabs.gorilla = Npc<UnitController>("Gorilla", objectTypes.gorilla, objectKinds.unit).transform;
		prefabs.tiger = Npc<UnitController>("Tiger", objectTypes.tiger, objectKinds.unit).transform;
		UnitController cobra = Npc<UnitController>("Cobra", objectTypes.cobra, objectKinds.unit);
		cobra.attackType = attackTypes.ranged;
		cobra.bulletType = objectTypes.cobraSpit;
		prefabs.cobra = cobra.transform;
		prefabs.crocodile = Npc<UnitController>("Crocodile", objectTypes.crocodile, objectKinds.unit).transform;
		prefabs.panda = Npc<UnitController>("Panda", objectTypes.panda, objectKinds.unit).transform;
		prefabs.kangaroo = Npc<UnitController>("Kangaroo", objectTypes.kangaroo, objectKinds.unit).transform;
		prefabs.lion = Npc<UnitController>("Lion", objectTypes.lion, objectKinds.unit).transform;
		prefabs.deer = Npc<UnitController>("Deer", objectTypes.deer, objectKinds.unit).transform;
		prefabs.rhino = Npc<UnitController>("Rhino", objectTypes.rhino, objectKinds.unit).transform;
		prefabs.jackAxe = Npc<EnemyController>("JackAxe", objectTypes.jackAxe, objectKinds.enemy).transform;
		prefabs.jackSaw = Npc<EnemyController>("JackSaw", objectTypes.jackSaw, objectKinds.enemy).transform;
		prefabs.jackAxeHelmet = Npc<EnemyController>("JackAxeHelmet", objectTypes.jackAxeHelmet, objectKinds.enemy).transform;
		prefabs.jackSawHelmet = Npc<EnemyController>("JackSawHelmet", objectTypes.jackSawHelmet, objectKinds.enemy).transform;
		prefabs.jackChainsaw = Npc<EnemyController>("JackChainsaw", objectTypes.jackChainsaw, objectKinds.enemy).transform;
		prefabs.jackMedic = Npc<EnemyController>("JackMedic", objectTypes.jackMedic, objectKinds.enemy).transform;
		prefabs.jackRifle = Ranged("JackRifle", objectTypes.jackRifle, objectTypes.bullet);
		prefabs.jackBoss = Npc<EnemyController>("JackBoss", objectTypes.jackBoss, objectKinds.enemy).transform;
		prefabs.jackBigAxe = Npc<EnemyController>("JackBigAxe", objectTypes.jackBigAxe, objectKinds.enemy).transform;
		prefabs.jackTruck = Npc<EnemyController>("JackTruck", objectTypes.jackTruck, objectKinds.enemy).transform;
		prefabs.jackRunner = Npc<EnemyController>("JackRunner", objectTypes.jackRunner, objectKinds.enemy).transform;
		prefabs.jackParachute = Npc<EnemyController>("JackParachute", objectTypes.jackParachute, objectKinds.enemy).transform;
		prefabs.jackDynamite = Ranged("JackDynamite", objectTypes.jackDynamite, objectTypes.dynamite);
		prefabs.jackGun = Ranged("JackGun", objectTypes.jackGun, objectTypes.bulletGun);
		prefabs.jackNinja = Npc<EnemyController>("JackNinja", objectTypes.jackNinja, objectKinds.enemy).transform;
		prefabs.jackBigTruck = Npc<EnemyController>("JackBigTruck", objectTypes.jackBigTruck, objectKinds.enemy).transform;
		prefabs.acorn = Collect("Acorn", objectTypes.acorn);
		// A banana is 5 food: the magnet's 70% of it gives 4, the instant banana counts 5 a banana.
		prefabs.banana = Collect("Banana", objectTypes.banana);
		prefabs.banana.GetComponent<CollectController>().foodAmount = 5;
		// The jacks' meat, big meat and small burger are 5 food too: the code holds no other figure.
		prefabs.meat = Collect("Meat", objectTypes.meat);
		prefabs.meat.GetComponent<CollectController>().foodAmount = 5;
		prefabs.meatBig = Collect("MeatBig", objectTypes.meatBig);
		prefabs.meatBig.GetComponent<CollectController>().foodAmount = 5;
		prefabs.dropMelon = Collect("DropMelon", objectTypes.inventoryMelon);
		prefabs.dropPepper = Collect("DropPepper", objectTypes.inventoryPepper);
		prefabs.dropMagnet = Collect("DropMagnet", objectTypes.inventoryMagnet);
		prefabs.dropTimeTrick = Collect("DropTimeTrick", objectTypes.inventoryTime);
		prefabs.dropBigBurger = Collect("DropBigBurger", objectTypes.inventoryBurger);
		prefabs.dropSmallBurger = Collect("DropSmallBurger", objectTypes.burger);
		prefabs.dropSmallBurger.GetComponent<CollectController>().foodAmount = 5;
		prefabs.dropMushroom = Collect("DropMushroom", objectTypes.inventoryMushroom);
		prefabs.dropLeaf = Collect("DropLeaf", objectTypes.leaf);
		prefabs.bambooSticks = Action("BambooSticks", objectTypes.bambooSticks);
		prefabs.coconuts = Action("Coconuts", objectTypes.coconuts);
		prefabs.instantBanana = Action("InstantBanana", objectTypes.instantBanana);
		prefabs.beeHive = Action("BeeHive", objectTypes.beeHive);
		prefabs.beaver = Action("Beaver", objectTypes.beaver);
		prefabs.fish = Action("Fish", objectTypes.fish);
		prefabs.coconut = Bullet("Coconut", objectTypes.coconut);
		prefabs.bullet = Bullet("Bullet", objectTypes.bullet);
		prefabs.bulletGun = Bullet("BulletGun", objectTypes.bulletGun);
		prefabs.cobraSpit = Bullet("CobraSpit", objectTypes.cobraSpit);
		prefabs.dynamite = Bullet("Dynamite", objectTypes.dynamite);
		// Placed at y 3.1 and 4.1: both tops stand at 4.38, where the player stands after a climb
		// (5.38) and hangs by the hands from the ropes (6.45).
		prefabs.homeTree = Tree("HomeTree", "homeTree", 1.28f);
		prefabs.tree = Tree("Tree", "Untagged", 0.28f);
		// The ground the player walks on, layer 8, which PlayerController casts down for. Its top is
		// at its origin, so the player stands at about 0.32, below the 0.5 a jack hits it under.
		GameObject ground = EnginePlayer.Asset("PlayerGround");
		ground.layer = 8;
		BoxCollider groundBox = ground.AddComponent<BoxCollider>();
		groundBox.size = new Vector3(200, 1, 10);
		groundBox.center = new Vector3(0, -0.5f, 0);
		prefabs.playerGround = ground.transform;
		GameObject rope = EnginePlayer.Asset("Rope");
		// Layer 9, which the player casts down for from the hands; the segments take it.
		rope.layer = 9;
		RopeController ropeController = rope.AddComponent<RopeController>();
		ropeController.pointA = Obj("PointA", rope.transform);
		ropeController.pointA.AddComponent<Rigidbody>();
		ropeController.pointB = Obj("PointB", rope.transform);
		ropeController.pointB.AddComponent<Rigidbody>();
		ropeController.line = rope.AddComponent<LineRenderer>();
		prefabs.rope = rope.transform;
	}

	/// <summary>
	/// The resources that the code loads by name: a level's end scene ("PreShow" + level, placed 15
	/// past its width) holds the cage that a first win's unlock screen shows, with the world camera
	/// 4.1 to its left, to tap (layer 0, buttonLayer 0 there).
	/// </summary>
	internal static GameObject Resource(string path) {
		if (!path.StartsWith("PreShow")) {
			return null;
		}
		GameObject preShow = EnginePlayer.Asset(path);
		Button(buttonTypes.unlockObject, preShow.transform).transform.localPosition = new Vector3(-4.1f, 0, 0);
		GameManager.SetLayer(preShow.transform, 0);
		return preShow;
	}

	static Transform Prefab(string name, float y) {
		Transform prefab = EnginePlayer.Asset(name).transform;
		prefab.position = new Vector3(0, y, 0);
		return prefab;
	}

	static T Npc<T>(string name, objectTypes type, objectKinds kind) where T : NpcController {
		T npc = EnginePlayer.Asset(name).AddComponent<T>();
		// The layers the code casts for: 10 the player, 13 enemies, 16 units (RemoveObject resets to these).
		npc.gameObject.layer = kind == objectKinds.enemy ? 13 : kind == objectKinds.unit ? 16 : 10;
		npc.objectType = type;
		npc.objectKind = kind;
		npc.thisActive = true;
		return npc;
	}

	static Transform Ranged(string name, objectTypes type, objectTypes bullet) {
		EnemyController enemy = Npc<EnemyController>(name, type, objectKinds.enemy);
		enemy.attackType = attackTypes.ranged;
		enemy.bulletType = bullet;
		return enemy.transform;
	}

	static Transform Collect(string name, objectTypes type) {
		CollectController collect = EnginePlayer.Asset(name).AddComponent<CollectController>();
		collect.objectType = type;
		return collect.transform;
	}

	static Transform Action(string name, objectTypes type) {
		ActionController action = EnginePlayer.Asset(name).AddComponent<ActionController>();
		action.objectType = type;
		action.objectKind = objectKinds.action;
		return action.transform;
	}

	static Transform Bullet(string name, objectTypes type) {
		BulletController bullet = EnginePlayer.Asset(name).AddComponent<BulletController>();
		bullet.objectType = type;
		return bullet.transform;
	}

	static Transform Tree(string name, string tag, float top) {
		GameObject tree = EnginePlayer.Asset(name);
		tree.tag = tag;
		// Layer 18, which the jacks cast for at y 0.5: the trunk's box stands on the ground.
		tree.layer = 18;
		BoxCollider box = tree.AddComponent<BoxCollider>();
		box.center = new Vector3(0, -1, 0);
		box.size = new Vector3(1, 8, 1);
		// The tree is one body, so a cast that hits any of its colliders answers the tree.
		tree.AddComponent<Rigidbody>().isKinematic = true;
		// Layer 14, which the player casts for: ahead on the ground to climb, down to stand on the top.
		BoxCollider stand = Obj("TreeTop", tree.transform, 14).AddComponent<BoxCollider>();
		stand.center = new Vector3(0, top - 2.25f, 0);
		stand.size = new Vector3(2.6f, 4.5f, 1);
		TreeController controller = tree.AddComponent<TreeController>();
		controller.leftJoint = Obj("LeftJoint", tree.transform).AddComponent<FixedJoint>();
		controller.rightJoint = Obj("RightJoint", tree.transform).AddComponent<FixedJoint>();
		controller.trunk = Obj("Trunk", tree.transform).transform;
		controller.trunk.gameObject.AddComponent<BoxCollider>();
		// Shots at a tree aim at its trunk, which GameManager.CustomUpdate tells by layer 18.
		controller.trunk.gameObject.layer = 18;
		controller.treeTrunk = new Transform[7];
		for (int i = 0; i < 7; i++) {
			controller.treeTrunk[i] = Obj("TreeTrunk" + i, controller.trunk).transform;
		}
		Children(controller);
		return tree.transform;
	}
}
