/*
 * Runs one scene of the game as a singleton MonoBehaviour: Awake works out which scene is loaded,
 * Start does the per-scene setup, and the remaining methods are called by other managers. For a
 * level, PrepareLevel fills object pools and builds the trees, ropes and scenery, then RunLevel
 * starts the spawn coroutines while the CustomUpdate coroutine moves flying pickups, walking NPCs
 * and bullets every frame. Every spawnable object is created once by PrepareObject, handed out
 * from objectPoolTable into objectListTable by AddObject, and returned by RemoveObject, so the
 * per-transform controller tables stay valid for the whole scene. Lane and depth counters are
 * shared by AddObject and RemoveObject so that new NPCs take the least crowded lane. The static
 * level and endless fields keep their values across scene loads, which always go through the
 * Loader scene started by LoadScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GameManager : MonoBehaviour {
	
	/// <summary>
	/// Static, so it survives scene loads. 0 selects endless mode throughout this class, and 1
	/// selects the tutorial setup in OwnStart and the tutorial pre-show in PrepareScene.
	/// </summary>
	internal static int level = 1;
	
	/// <summary>
	/// Scratch reference set by AddObject and read again later in the same call; it is only
	/// meaningful during that call.
	/// </summary>
	private NpcController addNpcController;
	
	/// <summary>
	/// Scratch reference used only inside RemoveObject.
	/// </summary>
	private NpcController removeNpcController;
	
	/// <summary>
	/// Scratch reference reused by BalanceSpawnCheck for every NPC it sums.
	/// </summary>
	private NpcController balanceNpcController;
	
	private BulletController addBulletController;
	
	private TreeController treeController;
	
	private Transform prepareTransform;
	
	/// <summary>
	/// True only while PrepareObject handles the first instance of a type, so animations are
	/// pre-sampled once per type rather than once per instance.
	/// </summary>
	private bool preSampleAnim;
	
	/// <summary>
	/// Set in OwnAwake, so the most recently awakened GameManager is the one other code reaches.
	/// </summary>
	internal static GameManager instance;
	
	internal Transform player;
	
	internal gameStates gameState;
	
	internal Transform levelTransform;
	
	internal float levelTotalTime;
	
	internal Transform homeTree;
	
	/// <summary>
	/// Read by StartBananaSpawn: each lost tree shortens the respawn interval of the remaining
	/// trees.
	/// </summary>
	internal int treeLostAmount;
	
	/// <summary>
	/// Expected number of enemies for the level. It grows by one per enemy row of the spawn list
	/// and by one per balance spawn, and RemoveObject compares the kill count against it to start
	/// the victory screen.
	/// </summary>
	internal int enemiesAmount;
	
	internal int enemiesKilled;
	
	internal int endlessTimer;
	
	/// <summary>
	/// Right edge of the playfield: last tree position plus 7.5, set in PrepareScene. Enemies enter
	/// beyond it and BalanceSpawnCheck measures distances back from it.
	/// </summary>
	internal float levelWidth;
	
	internal int leafLevelAward=0;
	
	internal int acornLevelDrop=0;
	
	internal int acornLevelCollected;
	
	internal int leafLevelCollected;
	
	internal int foodAmount;
	
	internal bool victory;
	
	/// <summary>
	/// Per-lane occupancy counters for units entering from the left; NewOffset increments one and
	/// RemoveObject decrements it. Eight lanes, each 0.1 lower than the one before.
	/// </summary>
	private int[] rightPosOffsets = new int[8];
	
	/// <summary>
	/// Per-lane occupancy counters for enemies and the crocodile, which enter from the right. Same
	/// eight lanes as the unit counters.
	/// </summary>
	private int[] leftPosOffsets = new int[8];
	
	/// <summary>
	/// For each of the eight lanes, six depth-slot counters. NewZOffset picks the least used slot
	/// in a lane and RemoveObject releases it via the NPC's thisZOffset.
	/// </summary>
	private List<int[]> zPosOffsets = new List<int[]>()
	{
		new int[6],
		new int[6],
		new int[6],
		new int[6],
		new int[6],
		new int[6],
		new int[6],
		new int[6],
	};
	
	public Transform mainCamera;
	
	public Transform guiCamera;
	
	internal Transform preShow;
	
	internal bool unitCheckCollect;
	
	internal int tooltipFightRightTimer;
	
	internal int tooltipFightLeftTimer;
	
	internal int tooltipTrunkRightTimer;
	
	internal int tooltipTrunkLeftTimer;
	
	/// <summary>
	/// Index in levelTreeList of the tree used for the last parachute or ninja spawn; static, so it
	/// is not reset with the scene.
	/// </summary>
	private static int oldTreePosSpawn;
	
	internal int balanceSpawnAmount;
	
	internal Transform factoryBig;
	
	internal Transform tooltipTrunkLeftTransform;
	
	internal Transform tooltipTrunkRightTransform;
	
	internal Transform tooltipFightLeftTransform;
	
	internal Transform tooltipFightRightTransform;

	/// <summary>
	/// Endless stage state kept across scenes: the chosen stage, the previous one (so the same
	/// stage is not repeated twice running) and how many stages have run.
	/// </summary>
	private static int endlessRandomLevel;
	
	private static int endlessOldLevel;
	
	private static int endlessLevelCount;
	
	internal float levelTime;
	
	internal Transform lumberTruckMesh;
	
	internal gameScenes gameScene;
	
	/// <summary>
	/// Starts true. FightCheck sets it back to true, and FightCheckRoutine clears it after about
	/// eleven seconds with no FightCheck call; LevelCompleteCheck treats false as a win.
	/// </summary>
	internal bool fightGoingOn = true;

	internal int fightGoingOnTimer;
	
	internal bool timeEffect;
	
	internal bool mushroomEffect;
	
	internal int npcFadeMaterial;
	
	/// <summary>
	/// Buffer for enemies found out of bounds by LevelCompleteCheck; they are removed after the
	/// scan over objectListTable ends rather than during it.
	/// </summary>
	private List<Transform> enemyTransformsRemove = new List<Transform>();
	
	private bool mapNumbersShowing;
	
	private bool mapDebugShowing;
	
	private float audioCollectTime;
	
	/// <summary>
	/// Base value that SetCarDotDmg scales in place, so each call builds on the previous result.
	/// </summary>
	internal float carDotDmg = 0.1f;
	
	/// <summary>
	/// Rounded mean of the "lv" values of the selected unit and action buttons; SpawnEnemies uses
	/// it to pick when endless spawn gaps start to shrink.
	/// </summary>
	internal int avarageUpgradeLevel;
	
	/// <summary>
	/// Stays true until level 57 has status 1; while true, EndlessContinue only picks from the
	/// start stages unless enough time has passed.
	/// </summary>
	private bool easyEndless = true;
	
	/// <summary>
	/// Seconds of levelTime after which endless spawn delays start shrinking, and seven times this
	/// is when the harder endless stages open.
	/// </summary>
	private int endlessStartDescreaseTime;
	
	internal float levelStart;
	
	internal bool powerBurger;
	
	internal bool powerMagnet;
	
	internal bool powerPepper;
	
	internal bool powerTime;
	
	internal int melonConsumed;
	
	internal int mushroomConsumed;
	
	/// <summary>
	/// One counter per entry of DataManager.inventoryList, sized when the component is created.
	/// </summary>
	internal int[] survivalItemCollect = new int[DataManager.inventoryList.Length];
	
	/// <summary>
	/// kind -&gt; type -&gt; objects currently in play. PrepareObject always creates a type entry
	/// here together with its pool entry, so the two tables have the same keys.
	/// </summary>
	internal Dictionary<int, Dictionary<int, List<Transform>>> objectListTable = new Dictionary<int, Dictionary<int, List<Transform>>>();
	
	/// <summary>
	/// kind -&gt; type -&gt; idle objects parked at (0, -50). AddObject always takes index 0 of a
	/// type's list.
	/// </summary>
	internal Dictionary<int, Dictionary<int, List<Transform>>> objectPoolTable = new Dictionary<int, Dictionary<int, List<Transform>>>();
	
	/// <summary>
	/// Filled once per instance by PrepareObject for units and enemies; pooled objects keep their
	/// entry when they are returned, so lookups work for both active and idle NPCs.
	/// </summary>
	internal Dictionary<Transform, NpcController> npcControllerTable = new Dictionary<Transform, NpcController>();
	
	internal List<Transform> levelRopeList = new List<Transform>();
	
	internal Dictionary<Transform, RopeController> ropeControllerTable = new Dictionary<Transform, RopeController>();
	
	internal Dictionary<Transform, CollectController> collectControllerTable = new Dictionary<Transform, CollectController>();
	
	internal Dictionary<Transform, ActionController> actionControllerTable = new Dictionary<Transform, ActionController>();
	
	internal Dictionary<Transform, BulletController> bulletControllerTable = new Dictionary<Transform, BulletController>();
	
	internal List<Transform> levelTreeList = new List<Transform>();
	
	internal Dictionary<Transform, TreeController> treeControllerTable = new Dictionary<Transform, TreeController>();
	
	/// <summary>
	/// NPCs moved by CustomUpdate; AddObject adds to it and RemoveObject removes from it.
	/// </summary>
	internal List<NpcController> activeNpcController = new List<NpcController>();
	
	/// <summary>
	/// Bullets stepped along their curve by CustomUpdate; kept in step with the bullet pool by
	/// AddObject and RemoveObject.
	/// </summary>
	internal List<BulletController> activeBulletController = new List<BulletController>();
	
	/// <summary>
	/// Pickups flying to the player. CustomUpdate only processes entries on layer 2 and moves each
	/// one off that layer once it is collected.
	/// </summary>
	internal List<CollectController> bananaCollect = new List<CollectController>();
	
	/// <summary>
	/// Rows of {delay in seconds, entry}. An entry of -1 shows the wave message, -2 the final wave
	/// message, any other value is an enemy type. Length / 2 is the row count because every row has
	/// two columns.
	/// </summary>
	internal int[,] currentSpawnList = new int[,]{{0, 0}};
	
	internal Transform units;
	
	
	/// <summary>
	/// Unity entry point; the body is in OwnAwake.
	/// </summary>
	public void Awake (){
		OwnAwake ();
	}

	/// <summary>
	/// Maps the loaded scene name to gameScene. The "Level" scene starts as selectMenu; a name not
	/// listed leaves gameScene at its previous value.
	/// </summary>
	void OwnAwake ()
	{
		instance = this;
		switch (Application.loadedLevelName) {
			case "MainMenu":
				gameScene = gameScenes.mainMenu;
				break;
			case "MapMenu":
				gameScene = gameScenes.mapMenu;
				break;
			case "Level":
				gameScene = gameScenes.selectMenu;
				break;
			case "MovieIntro":
				gameScene = gameScenes.movieIntro;
				break;
		}
	}

	/// <summary>
	/// Unity entry point; the body is in OwnStart.
	/// </summary>
	public void Start (){
		OwnStart ();
	}

	void OwnStart ()
	{
		// Static texts are translated only for languages other than English.
		if (DataManager.language != languages.en) {
			TextManager.TranslateStaticText (DataManager.language);
		}
		switch (gameScene) {
			case gameScenes.mainMenu:
				// Clearing the save slot here means LoadScene's first-time check only runs after a
				// slot is picked again.
				DataManager.saveSlot = 0;
				if (GA.SettingsGA != null) {
					GA.SettingsGA.SetCustomArea ("MainMenu");
				}
				TrackManager.Track (trackEventNames.pageEnter, (int)pageTypes.mainMenu);
				break;
			case gameScenes.mapMenu:
				if (GA.SettingsGA != null) {
					GA.SettingsGA.SetCustomArea ("MapMenu");
				}
				DataManager.instance.GetLoadedData ();
				TrackManager.Track (trackEventNames.pageEnter, (int)pageTypes.mapMenu);
				break;
			case gameScenes.selectMenu:
				
				// Level 1 uses the fixed tutorial drop table; any other level resets drop chances
				// through DataManager.
				switch (level){
					case 1:
						ATutorial();
						break;
					default:
						DataManager.ResetDropChance();
						break;
				}
				
				if (GA.SettingsGA != null) {
					GA.SettingsGA.SetCustomArea ("SelectMenu");
				}
				TrackManager.Track (trackEventNames.pageEnter, (int)pageTypes.selectMenu);
				break;
		}
	}
	
	/// <summary>
	/// Zeroes the base and current chance of every drop, so nothing drops in the tutorial except as
	/// set below.
	/// </summary>
	void ATutorial ()
	{
		for (int i = 0; i<DataManager.dropDataList.Length; i++){
			DataManager.dropDataList[i][0] = 0;
			DataManager.dropDataList[i][1] = 0;
		}
		
		// In tutorial stage 1, while level 1 has status 0, drop index 2 gets base and current 100.
		// DropChance succeeds when a roll of 1 to 100 is below 100, so it drops on 99 of 100
		// rolls.
		if (DataManager.tutorialLevel == 1){
			if (DataManager.levelDataList[1]["status"] == 0){
				DataManager.dropDataList[2][0] = 100;
				DataManager.dropDataList[2][1] = 100;
			}
		}
	}

	public void OnApplicationPause (bool state)
	{
		OwnOnApplicationPause (state);
	}

	/// <summary>
	/// Unity passes true when the app goes to the background and false when it comes back.
	/// </summary>
	void OwnOnApplicationPause (bool state)
	{
		if (!state) {
			// On resume, a pop-up on the map that was already clicked is hidden.
			if (gameScene == gameScenes.mapMenu && GuiManager.instance != null && GuiManager.instance.popUpShowing && GuiManager.instance.popUpClicked) {
				GuiManager.instance.PopUpHide (-1);
			}
			// An open quit window is closed on resume.
			if (PrefabManager.instance.quitWindow != null && PrefabManager.instance.quitWindow.gameObject.layer != (int)layerTypes.hidden) {
				GuiManager.instance.ToggleQuitWindow (false, true);
			}
			ClearLocalNotification ();
			TrackManager.Track (trackEventNames.sessionStart);
		} else {
			// On pause, sound is muted and the pause window opened only while a level is actually
			// running.
			if (gameScene == gameScenes.level && gameState == gameStates.running) {
				AudioManager.instance.MuteMusic (true);
				AudioManager.instance.MuteLoopingSound (true);
				AudioManager.instance.MuteSfx(true);
				
				GuiManager.instance.TogglePauseWindow (true);
			}
			SetLocalNotification ();
			TrackManager.Track (trackEventNames.sessionEnd);
			// The extra pause call is made only when the language is Chinese.
			if (DataManager.language == languages.cn) {
				MobclickAgent.onPause ();
			}
		}
	}

	void SetLocalNotification ()
	{
	}

	void ClearLocalNotification ()
	{
	}

	/// <summary>
	/// Sums "lv" from the unit data and action data of each selected button and divides by the
	/// number of buttons. Example: units at lv 2 and 3 plus one action at lv 4 give 9 / 3 = 3. With
	/// no buttons selected the previous average is kept. The local level shadows the static field.
	/// </summary>
	internal void SetAvarageUpgradeLevel ()
	{
		float level = 0;
		if (GuiManager.instance.selectedUnitButtonTable.Count + GuiManager.instance.selectedActionButtonTable.Count > 0) {
			int index;
			
			foreach (KeyValuePair<int, ButtonController> tuple in GuiManager.instance.selectedUnitButtonTable) {
				index = IndexOfInt (DataManager.unitList, (int)tuple.Value.objectType);
				if (DataManager.unitDataList.Length > index && DataManager.unitDataList [index] != null) {
					level += DataManager.unitDataList [index] ["lv"];
				}
			}
			foreach (KeyValuePair<int, ButtonController> tuple in GuiManager.instance.selectedActionButtonTable) {
				index = IndexOfInt (DataManager.actionList, (int)tuple.Value.objectType);
				if (DataManager.actionDataList.Length > index && DataManager.actionDataList [index] != null) {
					level += DataManager.actionDataList [index] ["lv"];
				}
			}
			level /= GuiManager.instance.selectedUnitButtonTable.Count + GuiManager.instance.selectedActionButtonTable.Count;
			avarageUpgradeLevel = Mathf.RoundToInt (level);
		}
	}
	
	/// <summary>
	/// Scales the current carDotDmg. Levels 1 to 6 halve it (0.1 -&gt; 0.05), 7 to 13 multiply it
	/// by 1.5 (0.1 -&gt; 0.15). Endless and levels from 14 multiply it by 0.6 times the average
	/// upgrade level, clamped to 0.25..0.5: average 3 gives 0.1 * 1.8 = 0.18, raised to 0.25.
	/// </summary>
	internal void SetCarDotDmg ()
	{
		if (level > 0 && level < 7) {
			
			carDotDmg = carDotDmg * 0.5f;
		} else if (level >= 7 && level < 14) {
			carDotDmg = carDotDmg * 1.5f;
		} else {
			carDotDmg = Mathf.Clamp (carDotDmg * (avarageUpgradeLevel * 0.6f), 0.25f, 0.5f);
		}
	}

	/// <summary>
	/// Runs once per scene. Level-select buttons already listed are collected first, so only map
	/// spots without a button get one.
	/// </summary>
	internal void MapDebug ()
	{
		if (!mapDebugShowing) {
			int num;
			Transform trans;
			List<int> levelList = new List<int>();
			foreach (KeyValuePair<Transform, ButtonController> tuple in GuiManager.instance.buttonList){
				if (tuple.Value.buttonType == buttonTypes.levelSelect){
					if (!levelList.Contains(tuple.Value.buttonLevel)){
						levelList.Add(tuple.Value.buttonLevel);
					}
				}
			}
			foreach (Transform buttons in PrefabManager.instance.mapButtons) {
				// Everything after the first five characters of the map button's name is parsed as
				// the level number.
				num = int.Parse (buttons.name.Remove (0, 5));
				if (!levelList.Contains(num)){
					// unlockKind picks the prefab: 0 uses the animal button; 8, 11 and 12 use the
					// item button; any other value uses the plain button.
					if (DataManager.levelDataList [num] ["unlockKind"] == 0) {
						trans = (Transform)Instantiate (PrefabManager.instance.mapButtonAnimal, buttons.position, Quaternion.identity);
					} else if (DataManager.levelDataList [num] ["unlockKind"] == 12 || DataManager.levelDataList [num] ["unlockKind"] == 8 || DataManager.levelDataList [num] ["unlockKind"] == 11) {
						trans = (Transform)Instantiate (PrefabManager.instance.mapButtonItem, buttons.position, Quaternion.identity);
					} else {
						trans = (Transform)Instantiate (PrefabManager.instance.mapButton, buttons.position, Quaternion.identity);
					}
					if (trans != null) {
						GuiManager.instance.CreateLevelSelectButton (num, trans);
						trans.parent = PrefabManager.instance.map;
						// Moved 0.05 further back in z than the map spot.
						trans.localPosition = new Vector3 (trans.localPosition.x, trans.localPosition.y, trans.localPosition.z + 0.05f);
					}
				}
			}
			mapDebugShowing = true;
		}
	}

	/// <summary>
	/// Runs once per scene and places each level number 0.8 to the right of its map button, on the
	/// UI layer.
	/// </summary>
	internal void MapNumbers ()
	{
		if (!mapNumbersShowing) {
			int num;
			Transform trans;
			TextMesh txtMesh;
			foreach (Transform buttons in PrefabManager.instance.mapButtons) {
				num = int.Parse (buttons.name.Remove (0, 5));
				trans = (Transform)Instantiate (PrefabManager.instance.fontNormal.transform, new Vector3 (buttons.position.x + 0.8f, buttons.position.y, buttons.position.z), Quaternion.identity);
				trans.parent = PrefabManager.instance.map;
				trans.gameObject.layer = (int)layerTypes.UI;
				txtMesh = trans.GetComponent<TextMesh> ();
				txtMesh.characterSize = 0.1f;
				txtMesh.text = string.Empty + num;
			}
			mapNumbersShowing = true;
		}
	}

	internal void LevelDebug ()
	{
		
	}

	/// <summary>
	/// Never ends and yields once per frame, so it must be started once per level. speedRatio is
	/// read only at start, so setting the magnet afterwards does not change the pull rate.
	/// </summary>
	internal IEnumerator CustomUpdate ()
	{
		float speedRatio = 0.016f;
		if (powerMagnet) {
			speedRatio = 0.014f;
		}
		while (true) {
			for (int i = 0; i < bananaCollect.Count; i++) {
				if (bananaCollect[i].gameObject.layer == 2) {
					// A pickup more than 0.6 to either side of the player first turns toward
					// collectRot. It only starts to move once the z component of its rotation is
					// within 0.12 of the target.
					if (bananaCollect[i].thisTransform.position.x < PlayerController.instance.thisTransform.position.x - 0.6f || bananaCollect[i].thisTransform.position.x > PlayerController.instance.thisTransform.position.x + 0.6f) {
						bananaCollect[i].thisMesh.rotation = Quaternion.RotateTowards (bananaCollect[i].thisMesh.rotation, bananaCollect[i].collectRot, bananaCollect[i].rotateSpeed * Time.deltaTime);
						if (bananaCollect[i].thisMesh.rotation.z > bananaCollect[i].collectRot.z - 0.12f && bananaCollect[i].thisMesh.rotation.z < bananaCollect[i].collectRot.z + 0.12f) {
							// Flies toward a point 0.4 above the player at its own depth. Its
							// speed grows by 1.6% of itself per frame (1.4% with the magnet), so
							// 10 units/s becomes about 11.7 after ten frames.
							bananaCollect[i].thisTransform.position = Vector3.MoveTowards (bananaCollect[i].thisTransform.position, new Vector3 (PlayerController.instance.thisTransform.position.x, PlayerController.instance.thisTransform.position.y + 0.4f, bananaCollect[i].thisTransform.position.z), bananaCollect[i].collectSpeed * Time.deltaTime);
							bananaCollect[i].collectSpeed += bananaCollect[i].collectSpeed * speedRatio;
						} else {
							// While the pickup is still turning, its turn speed grows by 2% per
							// frame, so the turn always finishes eventually.
							bananaCollect[i].rotateSpeed += bananaCollect[i].rotateSpeed * 0.02f;
						}
					} else {
						// The collect sound plays at most once per 0.05 s, so many pickups landing
						// together do not stack the sound.
						if (Time.time > audioCollectTime + 0.05f) {
							AudioManager.instance.PlayCollection (audioTypes.playerCollect);
							audioCollectTime = Time.time;
						}
						SetLayer (bananaCollect[i].thisTransform, (int)layerTypes.hidden);

						// Bananas add their food value, acorns raise acornLevelCollected; both are
						// then removed. Every other pickup runs its own Collect.
						if (bananaCollect[i].objectType == objectTypes.banana) {
							GuiManager.instance.UpdateFoodAmount (bananaCollect[i].foodAmount);
							bananaCollect[i].Remove ();
						} else if (bananaCollect[i].objectType == objectTypes.acorn) {
							bananaCollect[i].Remove ();
							acornLevelCollected++;
						} else {
							bananaCollect[i].Collect ();
						}
					}
				}
			}
			
			// Only walking or fleeing NPCs move, along moveDirection at currentSpeed in local
			// space.
			for (int i = 0; i < activeNpcController.Count; i++) {
				if (activeNpcController[i].actionState == NpcController.actionStates.walk || activeNpcController[i].actionState == NpcController.actionStates.runAway) {
					activeNpcController[i].thisTransform.Translate (activeNpcController[i].moveDirection * (activeNpcController[i].currentSpeed * Time.deltaTime));
				}
			}
			
			for (int i = 0; i < activeBulletController.Count; i++) {
				if (activeBulletController[i].fly) {
					// shootTime runs from 0 to 1 along a quadratic Bezier from startPos through
					// controlPos to targetPos.
					if (activeBulletController[i].shootTime < 1) {
						// The aim point follows the target every frame unless the target is on
						// layer 18 or the bullet is dynamite, which keep their first target point.
						if (activeBulletController[i].target.gameObject.layer != 18 && activeBulletController[i].objectType != objectTypes.dynamite) {
							// A living target is hit 0.2 below the top of its collider; a dead or
							// zero-health target at the bottom.
							if (activeBulletController[i].targetController.actionState != NpcController.actionStates.dead && activeBulletController[i].targetController.health > 0) {
								activeBulletController[i].targetPos = new Vector3 (activeBulletController[i].target.collider.bounds.center.x, activeBulletController[i].target.collider.bounds.max.y - 0.2f, activeBulletController[i].targetPos.z);
							} else {
								activeBulletController[i].targetPos = new Vector3 (activeBulletController[i].target.collider.bounds.center.x, activeBulletController[i].target.collider.bounds.min.y, activeBulletController[i].targetPos.z);
							}
						}
						activeBulletController[i].thisTransform.position = BezierCurve (ref activeBulletController[i].startPos, ref activeBulletController[i].controlPos, ref activeBulletController[i].targetPos, ref activeBulletController[i].shootTime);
						if (activeBulletController[i].objectType != objectTypes.dynamite) {	
							activeBulletController[i].thisMesh.localRotation = Quaternion.Slerp (activeBulletController[i].startRotation, activeBulletController[i].endRotation, activeBulletController[i].shootTime);
						} 
						// With moveSpeed 2 the flight takes about half a second.
						activeBulletController[i].shootTime += activeBulletController[i].moveSpeed * Time.deltaTime;
					} else {
						// Once shootTime reaches 1 the bullet is snapped onto the target point and
						// its hit starts.
						activeBulletController[i].fly = false;
						activeBulletController[i].thisTransform.position = activeBulletController[i].targetPos;
						activeBulletController[i].HitStart();
					}
				}
			}		
			yield return 0;
		}
	}


	/// <summary>
	/// Hands out the first pooled object of a type, positions and starts it, and moves it into the
	/// active list. The returned transform is the last entry of that list, which is the object just
	/// moved.
	/// </summary>
	internal Transform AddObject (int objectKind, int objectType, Vector3 newPos)
	{
		// An empty or missing pool gets one new instance, so the call still succeeds for types not
		// prepared in advance, provided the prefab exists.
		if (!objectPoolTable.ContainsKey (objectKind) || !objectPoolTable [objectKind].ContainsKey (objectType) || objectPoolTable [objectKind] [objectType].Count < 1) {
			PrepareObject (objectKind, objectType, 1);
		}
		if (objectKind == (int)objectKinds.enemy || objectKind == (int)objectKinds.unit) {
			// The controller is fetched before the position is worked out because the lane is
			// written into it with SetMeshOffset.
			addNpcController = npcControllerTable [objectPoolTable [objectKind] [objectType] [0]];
			// A y of 0 in newPos means "place automatically". Any other y keeps the caller's
			// position. Enemies and the crocodile unit enter from the right edge; parachuters and
			// ninjas are placed near a tree instead.
			if ((objectKind == (int)objectKinds.enemy || objectType == (int)objectTypes.crocodile) && objectType != (int)objectTypes.jackParachute && objectType != (int)objectTypes.jackNinja && newPos.y == 0) {
				if (objectType == (int)objectTypes.jackBigTruck) {
					// NewZOffset(0) still reserves a depth slot in lane 0 for the big truck,
					// though no lane counter is taken.
					addNpcController.SetMeshOffset (0, NewZOffset (0));
					// The big truck always uses lane 0 and sits 9.5 past levelWidth. Its height is half
					// the collider height minus 0.3, so a collider 2 high gives y = 0.7.
					newPos = new Vector3 (levelWidth + 9.5f, objectPoolTable [objectKind] [objectType] [0].collider.bounds.size.y  * 0.5f - 0.3f, 0);
				} else if (objectType == (int)objectTypes.jackTruck) {
					// The truck uses lane 1 on level 66 and lane 0 otherwise. Each lane lowers the
					// spawn by 0.1.
					var posOffset = 0;
					if (level == 66) {
						posOffset = 1;
					}
					// Example: collider 2 wide and 1.6 high with levelWidth 40 on level 66 gives x
					// = 40 + 4 + 2 = 46 and y = 0.8 - 0.3 - 0.1 = 0.4.
					addNpcController.SetMeshOffset (posOffset, NewZOffset (posOffset));
					newPos = new Vector3 (levelWidth + 4f + objectPoolTable [objectKind] [objectType] [0].collider.bounds.size.x, objectPoolTable [objectKind] [objectType] [0].collider.bounds.size.y * 0.5f - 0.3f - posOffset * 0.1f, 0);
				} else {
					// NewOffset takes the least used lane from the enemy counters; lane 2 with a
					// 1.6 high collider gives y = 0.8 - 0.3 - 0.2 = 0.3.
					var posOffset = NewOffset (leftPosOffsets);
					addNpcController.SetMeshOffset (posOffset, NewZOffset (posOffset));
					newPos = new Vector3 (levelWidth + 4f + objectPoolTable [objectKind] [objectType] [0].collider.bounds.size.x, objectPoolTable [objectKind] [objectType] [0].collider.bounds.size.y * 0.5f - 0.3f - posOffset * 0.1f, 0);
				}
			} else if (objectKind == (int)objectKinds.unit && newPos.y == 0 && objectType != (int)objectTypes.apeCoconut && objectType != (int)objectTypes.apeStick) {
				// Units enter from the left at 0.2 minus their own width, so they start just off
				// screen. The armed apes (apeCoconut, apeStick) keep the caller's position.
				var posOffset = NewOffset (rightPosOffsets);
				// Units take a lane from the left-side counters. Example: collider 1.2 wide gives
				// x = 0.2 - 1.2 = -1.
				addNpcController.SetMeshOffset (posOffset, NewZOffset (posOffset));
				newPos = new Vector3 (0.2f - objectPoolTable [objectKind] [objectType] [0].collider.bounds.size.x, objectPoolTable [objectKind] [objectType] [0].collider.bounds.size.y * 0.5f - 0.3f - posOffset * 0.1f, 0);
			} else if (objectType == (int)objectTypes.jackParachute || objectType == (int)objectTypes.jackNinja) {
				// Parachuters and ninjas still reserve a lane and depth slot, so RemoveObject can
				// release them like other enemies.
				var posOffset = NewOffset (leftPosOffsets);
				addNpcController.SetMeshOffset (posOffset, NewZOffset (posOffset));
				var height = objectPoolTable [objectKind] [objectType] [0].collider.bounds.size.y * 0.5f - 0.3f - posOffset * 0.1f;
				if (objectType == (int)objectTypes.jackParachute) {
					// A parachuter always spawns at height 9, whatever lane it took.
					height = 9;
				}
				// Level 15 always drops at the first tree after the home tree (or at the home tree
				// when it is the only one), 3.5 to 5 units to its right.
				if (level == 15) {
					newPos = new Vector3 (levelTreeList [Mathf.Clamp (levelTreeList.Count - 1, 0, 1)].position.x + UnityEngine.Random.Range (3.5f, 5), height, 0);
				} else {
					int random;
					int first = 0;
					if (level == 16) {
						// Level 16 never picks the home tree when more than one tree exists: the
						// range then starts at index 1.
						first = Mathf.Clamp (levelTreeList.Count - 1, 0, 1);
						// Random.Range with ints excludes the upper bound. With 4 entries in
						// levelTreeList, level 16 picks index 1 or 2 and other levels pick 0 to 2.
						// With a single entry the range collapses to 0.
						random = UnityEngine.Random.Range (first, Mathf.Clamp (levelTreeList.Count - 1, 1, 20));
					} else {
						random = UnityEngine.Random.Range (0, Mathf.Clamp (levelTreeList.Count - 1, 0, 20));
					}
					// The same tree is never chosen twice in a row. The pick steps one tree left,
					// or one right at the first index, and stays inside the list. oldTreePosSpawn
					// is static, so the last pick carries over between scenes.
					if (random == oldTreePosSpawn) {
						if (random > first) {
							random--;
						} else {
							random = Mathf.Clamp (random + 1, 0, levelTreeList.Count - 1);
						}
					}
					oldTreePosSpawn = random;
					newPos = new Vector3 (levelTreeList [random].position.x + UnityEngine.Random.Range (3.5f, 5), height, 0);
				}
			}
		}
		// From here on, newPos has its final value. Only units, enemies, bullets and actions get a
		// controller start; other kinds are just positioned and listed.
		objectPoolTable [objectKind] [objectType] [0].position = newPos;
		// Only units and enemies join activeNpcController, so only they are moved by CustomUpdate.
		if (objectKind == (int)objectKinds.unit || objectKind == (int)objectKinds.enemy) {
			if (objectKind == (int)objectKinds.enemy) {
				// Reused enemies are turned back to no rotation and given the base unit material,
				// in case a previous life changed them.
				objectPoolTable [objectKind] [objectType] [0].rotation = Quaternion.AngleAxis (0, Vector3.forward);
				if (addNpcController.thisMeshRenderer.renderer.sharedMaterial != PrefabManager.instance.unitMaterial) {
					addNpcController.thisMeshRenderer.renderer.sharedMaterial = PrefabManager.instance.unitMaterial;
				}
			}
			addNpcController.DefaultStart ();
			activeNpcController.Add (addNpcController);
		} else if (objectKind == (int)objectKinds.bullet) {
			addBulletController = bulletControllerTable [objectPoolTable [objectKind] [objectType] [0]];
			addBulletController.DefaultStart ();
			activeBulletController.Add (addBulletController);
		} else if (objectKind == (int)objectKinds.action) {
			// Actions are started but not tracked in any active list.
			actionControllerTable [objectPoolTable [objectKind] [objectType] [0]].DefaultStart ();
		}
		objectListTable [objectKind] [objectType].Add (objectPoolTable [objectKind] [objectType] [0]);
		objectPoolTable [objectKind] [objectType].RemoveAt (0);
		return objectListTable [objectKind] [objectType] [objectListTable [objectKind] [objectType].Count - 1];
	}
	
	/// <summary>
	/// Instantiates amount copies at (0, -50), out of view, and pools them. A missing prefab ends
	/// the whole call at once, so none of the remaining copies are made.
	/// </summary>
	public void PrepareObject (int objectKind, int objectType, int amount)
	{
		for (int number = 0; number < amount; number++) {
			preSampleAnim = false;
			if (!PrefabManager.instance.prefabTable.ContainsKey (objectType) || PrefabManager.instance.prefabTable [objectType] == null) {
				return;
			}
			prepareTransform = (Transform)Instantiate (PrefabManager.instance.prefabTable [objectType], new Vector2 (0, -50), Quaternion.identity);
			// The pool table and the list table get their kind and type entries together, which is
			// what lets AddObject and RemoveObject index objectListTable without checking.
			if (!objectPoolTable.ContainsKey (objectKind)) {
				objectPoolTable.Add (objectKind, new Dictionary<int, List<Transform>> ());
				objectListTable.Add (objectKind, new Dictionary<int, List<Transform>> ());
			}
			if (!objectPoolTable [objectKind].ContainsKey (objectType)) {
				
				objectPoolTable [objectKind].Add (objectType, new List<Transform> ());
				objectListTable [objectKind].Add (objectType, new List<Transform> ());
				preSampleAnim = true;
			}

			objectPoolTable [objectKind] [objectType].Add (prepareTransform);

			// Each instance is registered with the controller table of its kind; other kinds are
			// pooled without a controller entry.
			switch (objectKind) {
			case (int)objectKinds.unit:
				npcControllerTable.Add (prepareTransform, prepareTransform.GetComponent<NpcController> ());
				if (preSampleAnim) {
					PreSampleAnimation (npcControllerTable [prepareTransform].thisMesh.animation);
				}
				break;
			case (int)objectKinds.enemy:
				npcControllerTable.Add (prepareTransform, prepareTransform.GetComponent<NpcController> ());
				if (preSampleAnim) {
					PreSampleAnimation (npcControllerTable [prepareTransform].thisMesh.animation);
				}
				break;
			case (int)objectKinds.collect:
				collectControllerTable.Add (prepareTransform, prepareTransform.GetComponent<CollectController> ());
				if (preSampleAnim) {
					PreSampleAnimation (collectControllerTable [prepareTransform].thisMesh.animation);
				}
				break;
			case (int)objectKinds.action:
				actionControllerTable.Add (prepareTransform, prepareTransform.GetComponent<ActionController> ());
				if (preSampleAnim) {
					PreSampleAnimation (actionControllerTable [prepareTransform].thisMesh.animation);
				}
				break;
			case (int)objectKinds.bullet:
				bulletControllerTable.Add (prepareTransform, prepareTransform.GetComponent<BulletController> ());
				if (preSampleAnim) {
					PreSampleAnimation (bulletControllerTable [prepareTransform].thisMesh.animation);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Picks the lane with the smallest counter, the lowest index winning ties, and increments it.
	/// Example: counters [1, 0, 0, 2, ...] give lane 1, which then becomes 1.
	/// </summary>
	internal int NewOffset (int[] posOffsets)
	{
		int current = 100;
		int num = 0;
		int startIndex = 0;
		// Only the enemy counters have a starting lane: level 66 skips lanes 0 and 1, endless and
		// levels above 56 skip lane 0.
		if (posOffsets == leftPosOffsets) {
			if (level == 66) {
				startIndex = 2;
			} else if (level == 0 || level > 56) {
				startIndex = 1;
			}
		}
		// The scan only replaces the choice when a counter is below the current best, starting
		// from 100. If every counter from startIndex on is 100 or more, lane 0 is returned
		// whatever startIndex is.
		for (int i = startIndex; i < posOffsets.Length; i++) {
			if (posOffsets [i] < current) {
				num = i;
				current = posOffsets [i];
			}
		}
		posOffsets [num]++;
		return num;
	}

	/// <summary>
	/// Same least-used choice over the six depth slots of one lane; offset must be 0 to 7.
	/// </summary>
	internal int NewZOffset (int offset)
	{
		int current = 100;
		int num = 0;
		for (int i = 0; i < zPosOffsets[offset].Length; i++) {
			if (zPosOffsets[offset] [i] < current) {
				num = i;
				current = zPosOffsets[offset] [i];
			}
		}
		zPosOffsets[offset] [num]++;
		return num;
	}

	/// <summary>
	/// Returns an object to its pool: it is parked at (0, -50) and moved from the active list to
	/// the pool. A negative objectOffset means the object never took a lane, and its counters are
	/// left alone.
	/// </summary>
	internal void RemoveObject (int objectKind, int objectType, Transform objectTransform, int objectOffset)
	{
		objectTransform.position = new Vector2 (0, -50);
		objectListTable [objectKind] [objectType].Remove (objectTransform);
		objectPoolTable [objectKind] [objectType].Add (objectTransform);

		if (objectKind == (int)objectKinds.enemy || objectKind == (int)objectKinds.unit) {
			removeNpcController = npcControllerTable [objectTransform];
			activeNpcController.Remove (removeNpcController);
			
			removeNpcController.thisMeshRenderer.renderer.sharedMaterial = PrefabManager.instance.unitMaterial;

			if (objectOffset >= 0) {
				// The depth slot is released with a floor of 0, so a double release cannot push a
				// counter negative.
				zPosOffsets[objectOffset][removeNpcController.thisZOffset] = Mathf.Clamp (zPosOffsets[objectOffset][removeNpcController.thisZOffset] - 1, 0, 100);
			}
			
			// The crocodile is a unit but took a lane from the enemy counters in AddObject, so it
			// gives the lane back there too.
			if (objectKind == (int)objectKinds.enemy || objectType == (int)objectTypes.crocodile) {
				if (objectOffset >= 0) {
					leftPosOffsets [objectOffset] = Mathf.Clamp (leftPosOffsets [objectOffset] - 1, 0, 100);
				}
				if (objectKind == (int)objectKinds.enemy) {

					objectTransform.gameObject.layer = 13;
					// In story levels, removing an enemy once the kill count has reached
					// enemiesAmount starts the victory screen; endless never ends this way.
					if (level != 0 && enemiesKilled >= enemiesAmount) {
						GuiManager.instance.StartCoroutine (GuiManager.instance.VictoryUI ());
					}
				} else {
					objectTransform.gameObject.layer = 16;
				}
			} else if (objectKind == (int)objectKinds.unit) {
				objectTransform.gameObject.layer = 16;
				if (objectOffset >= 0) {
					rightPosOffsets [objectOffset] = Mathf.Clamp (rightPosOffsets [objectOffset] - 1, 0, 100);
				}
			}
		} else if (objectKind == (int)objectKinds.collect) {
			// A collected pickup left on another layer is put back on layer 0 with its children
			// before it waits in the pool.
			if (objectTransform.gameObject.layer != 0) {
				SetLayer (objectTransform, 0);
			}
		} else if (objectKind == (int)objectKinds.bullet) {
			activeBulletController.Remove (bulletControllerTable [objectTransform]);
		}
	}

	/// <summary>
	/// Endless drop roll for one enemy type and one inventory item, on float chances. Unknown
	/// indices or short tables give false with no change. A roll of 1 to 100 below the current
	/// chance is a hit.
	/// </summary>
	internal bool DropChanceItem(int enemyType, int objectType) {
		int enemyIndex = IndexOfInt (DataManager.enemyList, enemyType);
		int objectIndex = IndexOfInt (DataManager.inventoryList, objectType);
		if(enemyIndex >= 0 && objectIndex >= 0 && DataManager.endlessDropDataListBase.Length > enemyIndex && DataManager.endlessDropDataListBase[enemyIndex].Length > objectIndex && DataManager.endlessDropDataListCurrent.Length > enemyIndex && DataManager.endlessDropDataListCurrent[enemyIndex].Length > objectIndex) {
			var chanceBase = DataManager.endlessDropDataListBase[enemyIndex][objectIndex];
			var chanceCurrent = DataManager.endlessDropDataListCurrent[enemyIndex][objectIndex];
			int realChance = UnityEngine.Random.Range (0, 100) + 1;
			if (realChance < chanceCurrent) {
				// After a hit the chance drops: back to base if it had grown, otherwise to 80% of
				// base. Base 20: a hit at 24.2 gives 20, a hit at 20 gives 16.
				if (chanceCurrent > chanceBase) {
					DataManager.endlessDropDataListCurrent[enemyIndex][objectIndex] = chanceBase;
				} else {
					DataManager.endlessDropDataListCurrent[enemyIndex][objectIndex] = chanceBase * 0.8f;
				}
				return true;
			} else {
				// After a miss the chance rises: back to base if it was below, otherwise by 10%.
				// Base 20: 16 -> 20 -> 22 -> 24.2.
				if (chanceCurrent < chanceBase) {
					DataManager.endlessDropDataListCurrent[enemyIndex][objectIndex] = chanceBase;
				} else {
					DataManager.endlessDropDataListCurrent[enemyIndex][objectIndex] = chanceCurrent * 1.1f;
				}
				return false;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Story-level version of the same rule on the integer dropDataList, rounding each new chance.
	/// Base 10: misses give 10 -&gt; 11 -&gt; 12 -&gt; 13, and a hit at 10 gives 8.
	/// </summary>
	internal bool DropChance(int objectType)
	{
		int index = IndexOfInt (DataManager.dropList, objectType);
		var chanceBase = DataManager.dropDataList [index][0];
		var chanceCurrent = DataManager.dropDataList [index][1];
		int realChance = UnityEngine.Random.Range (0, 100) + 1;
		if (realChance < chanceCurrent) {
			if (chanceCurrent > chanceBase) {
				DataManager.dropDataList [index][1] = chanceBase;
			} else {
				DataManager.dropDataList [index][1] = Mathf.RoundToInt(chanceBase * 0.8f);
			}
			return true;
		} else {
			if (chanceCurrent < chanceBase) {
				DataManager.dropDataList [index][1] = chanceBase;
			} else {
				DataManager.dropDataList [index][1] = Mathf.RoundToInt (chanceCurrent * 1.1f);
			}
			return false;
		}
	}
	
	/// <summary>
	/// Restarts banana spawning on every standing tree. levelTreeList counts the home tree too.
	/// </summary>
	internal void StartBananaSpawn ()
	{
		for (int i = 0; i < levelTreeList.Count; i++) {
			treeController = treeControllerTable [levelTreeList [i]];
			if (treeController.actionState != TreeController.actionStates.fall && treeController.actionState != TreeController.actionStates.dead) {
				// A tree already spawning restarts after 1 to 2 s, and every lost tree shortens
				// its interval: 5 trees and 1 lost give clamp(3, 2, 6) = 3 s.
				if (treeControllerTable [levelTreeList [i]].IsInvoking ("SpawnFood")) {
					treeController.CancelInvoke ("SpawnFood");
					treeController.InvokeRepeating ("SpawnFood", 1 + UnityEngine.Random.value, Mathf.Clamp (levelTreeList.Count - 1 - treeLostAmount, 2, 6));
				} else {
					// A tree not yet spawning waits longer at first: 5 trees give a first delay of
					// 12 to 13 s and an interval of 4 s.
					treeController.InvokeRepeating ("SpawnFood", levelTreeList.Count * 2 + (2 + UnityEngine.Random.value), Mathf.Clamp (levelTreeList.Count - 1, 2, 6));
				}
			}
		}
	}

	/// <summary>
	/// Builds a level in a fixed order: pools first, then the scene, then the basic pickups.
	/// PrepareBasic sizes the banana pool from the trees that PrepareScene creates, so that order
	/// must stay.
	/// </summary>
	internal void PrepareLevel ()
	{
		leafLevelAward = 0;
		acornLevelCollected = 0;
		objectPoolTable.Clear ();
		
		if (level != 0) {
			currentSpawnList = SpawnList.GetSpawnList (level);
			// One enemy is pooled per spawn row, and levelTotalTime sums every row's delay,
			// message rows included. Both values add to what is already there.
			for (int i = 0; i < currentSpawnList.Length/2; i++) {
				levelTotalTime += currentSpawnList[i, 0];
				if (currentSpawnList[i, 1] >= 0) {
					PrepareObject ((int)objectKinds.enemy, currentSpawnList[i, 1], 1);
					enemiesAmount++;
				}
			}
		} else {
			// Endless pools a fixed stock of each enemy type up front and starts from endless
			// stage 0.
			currentSpawnList = SpawnList.GetEndlessSpawnList (0);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackAxe, 14);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackSaw, 14);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackAxeHelmet, 14);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackSawHelmet, 14);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackChainsaw, 14);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackMedic, 14);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackRifle, 14);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackBoss, 14);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackBigAxe, 14);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackTruck, 8);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackRunner, 18);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackParachute, 14);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackDynamite, 14);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackGun, 14);
			PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackNinja, 14);
		}
		// Extra helmet jacks for BalanceSpawnCheck, on top of whatever the spawn list needs.
		PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackAxeHelmet, 24);
		// PrepareScene needs DataManager.levelTreePos to have an entry for the current level.
		PrepareObject ((int)objectKinds.enemy, (int)objectTypes.jackSawHelmet, 24);
		PrepareScene ();
		PrepareBasic ();
	}

	/// <summary>
	/// Lays out the level along x from the positions in DataManager.levelTreePos: background and
	/// grass tiles, the vehicle at the far end, the home tree at x 0, one tree per position, and a
	/// rope between each neighbouring pair.
	/// </summary>
	internal void PrepareScene ()
	{
		levelTransform = new GameObject ("Level").transform;
		float backgroundPosX = -10;
		Transform trans = (Transform)Instantiate (PrefabManager.instance.background, new Vector3 (backgroundPosX, 2.7f, 30), Quaternion.identity);
		trans.parent = levelTransform;
		// Backgrounds start at x = -10 and step by the prefab's x scale, one tile per tree plus
		// three.
		for (int i = 0; i < DataManager.levelTreePos[level].Length + 2; i++) {
			backgroundPosX += PrefabManager.instance.background.localScale.x;
			trans = (Transform)Instantiate (PrefabManager.instance.background, new Vector3 (backgroundPosX, 2.7f, 30), Quaternion.identity);
			trans.parent = levelTransform;
		}
		// The texture is set on the shared material of the last tile, so it changes every tile
		// using that material.
		if (level == 0) {
			// Endless picks Background_01 to _04 at random (the upper bound 5 is excluded) and
			// spaces its trees 7 to 10 apart.
			trans.renderer.sharedMaterial.mainTexture = (Texture)Resources.Load ("Background_0" + UnityEngine.Random.Range(1, 5), typeof(Texture));
			int treePos = 0;
			for (int i = 0; i < DataManager.levelTreePos[0].Length; i++) {
				treePos += UnityEngine.Random.Range (7, 11);
				DataManager.levelTreePos[0][i] = treePos;
			}
		} else if (level > 0 && level < 7 || level > 7 && level < 10 || level == 30 || level == 31 || level > 39 && level < 42 || level == 44 || level > 50 && level < 57) {
			trans.renderer.sharedMaterial.mainTexture = (Texture)Resources.Load ("Background_01", typeof(Texture));
		} else if (level == 7 || level > 9 && level < 17 || level > 44 && level < 51 || level == 54) {
			trans.renderer.sharedMaterial.mainTexture = (Texture)Resources.Load ("Background_02", typeof(Texture));
		} else if (level > 16 && level < 29) {
			trans.renderer.sharedMaterial.mainTexture = (Texture)Resources.Load ("Background_03", typeof(Texture));
		} else if (level > 28 && level < 57) {
			trans.renderer.sharedMaterial.mainTexture = (Texture)Resources.Load ("Background_04", typeof(Texture));
		} else if (level > 56) {
			trans.renderer.sharedMaterial.mainTexture = (Texture)Resources.Load ("Background_05", typeof(Texture));
		}

		float posX = -10;
		Transform strTrans = (Transform)Instantiate (PrefabManager.instance.grassLine, new Vector3 (posX, -1.85f, -60), Quaternion.identity);
		strTrans.parent = levelTransform;
		// Grass strips also start at -10, one per tree plus four.
		for (int i = 0; i < DataManager.levelTreePos[level].Length + 3; i++) {
			posX += PrefabManager.instance.grassLine.localScale.x;
			trans = (Transform)Instantiate (PrefabManager.instance.grassLine, new Vector3 (posX, -1.85f, -60), Quaternion.identity);
			trans.parent = levelTransform;
		}
		
		// Level 66 ends in a factory, every other level in a lumber truck, 13 past the last tree;
		// the stop sign sits 9.15 past it.
		if (level == 66) {
			factoryBig = (Transform)Instantiate (PrefabManager.instance.factoryBigMesh, new Vector3 (DataManager.levelTreePos [level][DataManager.levelTreePos [level].Length - 1] + 13, 4.3f, 1), Quaternion.identity);
			factoryBig.parent = levelTransform;
		} else {
			Transform truck = (Transform)Instantiate (PrefabManager.instance.lumberTruck, new Vector3 (DataManager.levelTreePos [level][DataManager.levelTreePos [level].Length - 1] + 13, 1.85f, 1), Quaternion.identity);
			lumberTruckMesh = truck.Find ("LumberTruck");
			truck.parent = levelTransform;
		}
		
		Transform stopSign = (Transform)Instantiate (PrefabManager.instance.stopSign, new Vector3 (DataManager.levelTreePos [level][DataManager.levelTreePos [level].Length - 1] + 9.15f, -0.6f, -5.5f), Quaternion.identity);
		stopSign.parent = levelTransform;

		Transform ground = (Transform)Instantiate (PrefabManager.instance.playerGround, new Vector3 (0, -0.68f, 0), Quaternion.identity);
		ground.parent = levelTransform;


		// Example: last tree at 40 gives levelWidth 47.5, the vehicle at 53 and the pre-show at
		// 62.5.
		levelWidth = DataManager.levelTreePos [level][DataManager.levelTreePos [level].Length - 1] + 7.5f;
		if (level != 1) {
			preShow = (Transform)Instantiate (Resources.Load ("PreShow" + level, typeof(Transform)), new Vector3 (levelWidth + 15, 0, 0), Quaternion.identity);
		} else {
			// Level 1 loads one of the tutorial pre-shows, numbered 0 to 3 by tutorial stage.
			preShow = (Transform)Instantiate (Resources.Load ("PreShowTutorial" + Mathf.Clamp(DataManager.tutorialLevel, 0, 3), typeof(Transform)), new Vector3 (levelWidth + 15, 0, 0), Quaternion.identity);
		}
		preShow.parent = levelTransform;

		// The home tree is added first, so it is always index 0 of levelTreeList and ahead of
		// every level tree.
		homeTree = (Transform)Instantiate (PrefabManager.instance.homeTree, new Vector3 (0, 3.1f, 0), Quaternion.identity);
		levelTreeList.Add (homeTree);
		treeControllerTable.Add (homeTree, homeTree.GetComponent<TreeController> ());
		homeTree.parent = levelTransform;

		float posOffset = 0;
		float treeHealthScale = Mathf.Clamp(DataManager.levelTreePos[level].Length * 0.1f + 1, 1, 1.6f);
		
		for (int i = 0; i < DataManager.levelTreePos[level].Length; i++) {
			Transform newTree = (Transform)Instantiate (PrefabManager.instance.tree, new Vector3 (DataManager.levelTreePos [level] [i], 4.1f, posOffset), Quaternion.identity);
			levelTreeList.Add (newTree);
			TreeController newTrunkController = newTree.GetComponent<TreeController> ();
			treeControllerTable.Add (newTree, newTrunkController);
			newTree.parent = levelTransform;
			// Tree depths cycle 0, 0.01, 0.02 so neighbouring trees do not fight over draw order.
			if (posOffset == 0) {
				posOffset = 0.01f;
			} else if (posOffset == 0.01f) {
				posOffset = 0.02f;
			} else {
				posOffset = 0;
			}
			// Health scale is 1 + 0.1 per tree, capped at 1.6, less 0.1 per index. With 4 trees
			// and base 300: 420, 390, 360, 330. The clamp never goes below the base or above 900.
			newTrunkController.health = Mathf.Clamp (Mathf.FloorToInt (newTrunkController.health * (treeHealthScale - i * 0.1f)), newTrunkController.health, 900);
			newTrunkController.maxHealth = newTrunkController.health;
			
			// The last tree has no rope to its right.
			if (i == DataManager.levelTreePos[level].Length - 1) {
				newTrunkController.haveRightRope = false;
			}
		}
		// Index 1 is the first level tree, so this needs at least one tree position.
		PreSampleAnimation (treeControllerTable [levelTreeList [0]].thisMesh.animation);
		PreSampleAnimation (treeControllerTable [levelTreeList [1]].thisMesh.animation);
		
		// Rope i runs from just right of the previous tree (or the home tree at 1.3) to 1.15 left
		// of tree i. Because the home tree shifts levelTreeList by one, the rope links entries i
		// and i + 1.
		for (int i = 0; i < DataManager.levelTreePos[level].Length; i++) {
			Vector3 tempVector;
			if (i == 0) {
				tempVector = new Vector3 (1.3f, 6.41f, 0);
			} else {
				tempVector = new Vector3 (DataManager.levelTreePos [level] [i - 1] + 1.25f, 6.45f, 0);
			}
			
			Transform newRope = (Transform)Instantiate (PrefabManager.instance.rope, tempVector, Quaternion.identity);
			levelRopeList.Add (newRope);
			
			RopeController ropeController = newRope.GetComponent<RopeController> ();
			
			ropeController.pointB.transform.position = new Vector2 (DataManager.levelTreePos [level] [i] - 1.15f, 6.45f);
			ropeController.BuildRope ();
			
			treeControllerTable[levelTreeList[i]].rightJoint.connectedBody = ropeController.pointA.rigidbody;
			
			if (i < levelTreeList.Count - 1) {
				treeControllerTable[levelTreeList[i+1]].leftJoint.connectedBody = ropeController.pointB.rigidbody;
			}
			
			
			ropeControllerTable.Add (newRope, ropeController);
			
			
			newRope.parent = levelTransform;
		}
	}

	private void PrepareBasic ()
	{

		// The banana pool holds 5 per tree plus 5.
		PrepareObject ((int)objectKinds.collect, (int)objectTypes.banana, 5 * (treeControllerTable.Count + 1));
		// Example: 4 trees plus the home tree give 5 * 6 = 30 bananas.
		PrepareObject ((int)objectKinds.collect, (int)objectTypes.meat, 15);
		PrepareObject ((int)objectKinds.collect, (int)objectTypes.meatBig, 15);
		PrepareObject ((int)objectKinds.collect, (int)objectTypes.acorn, 15);
		PrepareObject ((int)objectKinds.collect, (int)objectTypes.burger, 30);
		
		// Endless also pools leaves and one set of each inventory power-up pickup.
		if(level == 0) {
			PrepareObject ((int)objectKinds.collect, (int)objectTypes.leaf, 10);
			PrepareObject ((int)objectKinds.collect, (int)objectTypes.inventoryBurger, 6);
			PrepareObject ((int)objectKinds.collect, (int)objectTypes.inventoryMagnet, 6);
			PrepareObject ((int)objectKinds.collect, (int)objectTypes.inventoryMelon, 6);
			PrepareObject ((int)objectKinds.collect, (int)objectTypes.inventoryMushroom, 6);
			PrepareObject ((int)objectKinds.collect, (int)objectTypes.inventoryPepper, 6);
			PrepareObject ((int)objectKinds.collect, (int)objectTypes.inventoryTime, 6);
		}
	}

	/// <summary>
	/// Shows the wave banner for the length of its show clip; a final wave adds the final-wave
	/// banner one second after that.
	/// </summary>
	public void WaveMessage (bool final)
	{
		AudioManager.instance.PlayCollection (audioTypes.waveMessage);
		PrefabManager.instance.manyApproaching.gameObject.layer = (int)layerTypes.UI;
		PrefabManager.instance.manyApproaching.animation.Play ("show");
		Invoke ("WaveMessageHide", PrefabManager.instance.manyApproaching.animation ["show"].length);
		if (final) {
			Invoke ("FinalMessage", 1 + PrefabManager.instance.manyApproaching.animation ["show"].length);
		}
	}

	public void WaveMessageHide ()
	{
		PrefabManager.instance.manyApproaching.gameObject.layer = (int)layerTypes.hidden;
	}
	
	public void FinalMessage ()
	{
		AudioManager.instance.PlayCollection (audioTypes.waveFinal);
		PrefabManager.instance.finalWave.gameObject.layer = (int)layerTypes.UI;
		PrefabManager.instance.finalWave.animation.Play ("show");
		Invoke ("FinalMessageHide", PrefabManager.instance.finalWave.animation ["show"].length);
	}
	
	public void FinalMessageHide ()
	{
		PrefabManager.instance.finalWave.gameObject.layer = (int)layerTypes.hidden;
	}

	/// <summary>
	/// Every repeat interval, the coroutine sums unit health within 11 of the right edge
	/// (crocodiles excluded) and enemy health within 12 of it (the big truck excluded). If units
	/// are stronger, it adds a helmet jack (axe or saw) with boosted damage.
	/// </summary>
	public IEnumerator BalanceSpawnCheck ()
	{
		// Starts checking every second with enemy damage x1.4. Each balance spawn adds one second
		// to the wait, up to 3, and 0.1 to the damage, up to 1.8. Any round without a unit
		// advantage resets both.
		int balanceRepeatRate = 1;
		float dmgRatio = 1.4f;
		Transform enemy = null;
		while (gameState != gameStates.finished) {
			// The loop condition is checked only after each wait, so setting the game to finished
			// ends the coroutine at the next wake-up.
			yield return new WaitForSeconds (balanceRepeatRate);
			float unitHP = 0;
			float enemyHP = 0;
			
			//first unit than enemy
			if (objectListTable.ContainsKey ((int)objectKinds.unit)) {
				foreach (KeyValuePair<int, List<Transform>> tuple in objectListTable[(int)objectKinds.unit]) {
					for (int j = 0; j < tuple.Value.Count; j++) {
						if (npcControllerTable.ContainsKey (tuple.Value [j])) {
							balanceNpcController = npcControllerTable [tuple.Value [j]];
							// Units count only past levelWidth - 11, near where enemies arrive.
							if (balanceNpcController.thisTransform.position.x > levelWidth - 11 && balanceNpcController.objectType != objectTypes.crocodile) {
								unitHP += balanceNpcController.health;
							}
						}
					}
				}
				if (unitHP > 0) {
					if (objectListTable.ContainsKey ((int)objectKinds.enemy)) {
						foreach (KeyValuePair<int, List<Transform>> tuple in objectListTable[(int)objectKinds.enemy]) {
							for (int j = 0; j < tuple.Value.Count; j++) {
								if (npcControllerTable.ContainsKey (tuple.Value [j])) {
									balanceNpcController = npcControllerTable [tuple.Value [j]];
									if (balanceNpcController.objectType != objectTypes.jackBigTruck) {
										if (balanceNpcController.thisTransform.position.x > levelWidth - 12) {
											enemyHP += balanceNpcController.health;
										}
									}
								}
							}
						}
					}
					if (unitHP > enemyHP) {
						// Range(0, 100) above 50 is 49 values out of 100, so the saw jack is
						// picked slightly more often.
						if (UnityEngine.Random.Range (0, 100) > 50) {
							// A y of 0 lets AddObject place the enemy in a lane itself, so the
							// given x is replaced.
							enemy = AddObject ((int)objectKinds.enemy, (int)objectTypes.jackAxeHelmet, new Vector3 (levelWidth + 10f, 0f, 0f));
							if (enemy != null && npcControllerTable.ContainsKey(enemy)) {						
								// Example: three spawns in a row get damage x1.4, x1.5 and x1.6,
								// after waits of 1, 2 and 3 s.
								npcControllerTable [enemy].damage *= dmgRatio;
							}
						} else {
							enemy = AddObject ((int)objectKinds.enemy, (int)objectTypes.jackSawHelmet, new Vector3 (levelWidth + 10f, 0f, 0f));
							if (enemy != null && npcControllerTable.ContainsKey(enemy)) {
								npcControllerTable [enemy].damage *= dmgRatio;
							}
						}
						// The extra enemy raises the level's expected count, so the victory check
						// still waits for it.
						enemiesAmount++;
						balanceSpawnAmount++;
						if (balanceRepeatRate < 3) {
							balanceRepeatRate++;
						}
						if (dmgRatio < 1.8f) {
							dmgRatio += 0.1f;
						}
					} else {
						balanceRepeatRate = 1;
						dmgRatio = 1.4f;
					}
				} else {
					balanceRepeatRate = 1;
					dmgRatio = 1.4f;
				}
			} else {
				balanceRepeatRate = 1;
				dmgRatio = 1.4f;
			}
		}
		yield break;
	}

	internal IEnumerator RunLevel ()
	{
		// Guards against a second start while the level is already running.
		if (gameState != gameStates.running) {
			gameState = gameStates.running;
			// The balance check runs only in endless and from level 9 on.
			if (level == 0 || level > 8) {
				StartCoroutine ("BalanceSpawnCheck");
			}
			if (level != 0) {
				// Story levels wait 3 s before the first spawn; endless starts at once.
				yield return new WaitForSeconds (3f);
			}
			StartCoroutine(SpawnEnemies ());
		}
		yield break;
	}

	internal IEnumerator SpawnEnemies ()
	{
		
		// Higher upgrade levels start the endless speed-up sooner: average 2 waits 60 s, average 7
		// waits 10 s. From 8 up the previous value is kept.
		if (avarageUpgradeLevel < 3) {
			endlessStartDescreaseTime = 60;
		} else if (avarageUpgradeLevel < 4) {
			endlessStartDescreaseTime = 50;
		} else if (avarageUpgradeLevel < 5) {
			endlessStartDescreaseTime = 40;
		} else if (avarageUpgradeLevel < 6) {
			endlessStartDescreaseTime = 30;
		} else if (avarageUpgradeLevel < 7) {
			endlessStartDescreaseTime = 20;
		} else if (avarageUpgradeLevel < 8) {
			endlessStartDescreaseTime = 10;
		}
		if (DataManager.levelDataList[57]["status"] == 1) {
			easyEndless = false;
		}
		
		for (int i = 0; i < currentSpawnList.Length/2; i++) {
			// After that point in endless, each delay shrinks by 0.002 per second of levelTime
			// within 2..20: a 5 s delay at levelTime 500 becomes 4 s.
			if (level == 0 && levelTime > endlessStartDescreaseTime) {
				yield return new WaitForSeconds (Mathf.Clamp(currentSpawnList [i, 0] - levelTime * 0.002f, 2, 20));
			} else {
				yield return new WaitForSeconds (currentSpawnList [i, 0]);
			}
			// Once the game is no longer running, the rest of the list is skipped.
			if (gameState == gameStates.running) {
				if (currentSpawnList [i, 1] == -1) {
					// Levels 2 to 9 show tooltip 39 before the first wave message, only if it was
					// never seen and no tooltip is open, then wait a second.
					if (level > 1 && level < 10 && !GuiManager.instance.tooltipShowing && DataManager.tooltipStatus[39] == 0) {
						GuiManager.instance.NewTooltip(39, false);
						yield return new WaitForSeconds(1f);
					}
					WaveMessage (false);    
				} else if (currentSpawnList [i, 1] == -2) {
					WaveMessage (true);
				} else {
					AddObject ((int)objectKinds.enemy, currentSpawnList [i, 1], new Vector3 (levelWidth + 10, 0, 0));
				}
			} else {
				yield break;
			}
		}

		// Endless chains into the next stage; story levels stop the balance check and, except the
		// tutorial level, start watching for the end of the level.
		if (level == 0) {
			EndlessContinue ();
		} else {
			StopCoroutine ("BalanceSpawnCheck");
			if (level > 1) {
				StartCoroutine (LevelCompleteCheck ());
			}
		}
		yield break;

	}

	/// <summary>
	/// Called when fighting happens; restarts the idle count.
	/// </summary>
	internal void FightCheck ()
	{
		fightGoingOnTimer = 0;
		fightGoingOn = true;
	}

	/// <summary>
	/// Counts seconds while the level is on. After FightCheck sets the count to 0, it reaches 11
	/// after eleven idle seconds, and fightGoingOn is then cleared.
	/// </summary>
	private IEnumerator FightCheckRoutine ()
	{
		while (gameState != gameStates.finished && !victory) {
			if (fightGoingOn && fightGoingOnTimer > 10) {
				fightGoingOn = false;
				fightGoingOnTimer = 0;
			} else {
				fightGoingOnTimer++;
			}
			yield return new WaitForSeconds (1);
		}
	}

	/// <summary>
	/// Once a second until the game finishes or is won: a quiet battlefield is a win, and so is an
	/// enemy list with no enemies left. Enemies that left the area are removed along the way.
	/// </summary>
	private IEnumerator LevelCompleteCheck ()
	{
		int timeCount = 0;
		StartCoroutine (FightCheckRoutine ());
		while (gameState != gameStates.finished && !victory) {
			if (fightGoingOn == false) {
				GuiManager.instance.StartCoroutine (GuiManager.instance.VictoryUI ());
				yield break;
			}
			bool complete = true;
			
			// The enemy kind of objectListTable has to exist here. It is created when PrepareObject
			// adds the first enemy type. Scanning stops at the first enemy type that still has
			// active enemies.
			foreach (KeyValuePair<int, List<Transform>> tuple in objectListTable[(int)objectKinds.enemy]) {
				foreach (Transform enemy in tuple.Value) {
					if (npcControllerTable.ContainsKey (enemy)) {
						// An enemy counts as gone when its collider is wholly past levelWidth + 5
						// or left of 0, above 10 or below -2.
						if (npcControllerTable[enemy].thisCollider.bounds.min.x > levelWidth + 5 || npcControllerTable[enemy].thisCollider.bounds.max.x < 0 || npcControllerTable[enemy].thisCollider.bounds.min.y > 10 || npcControllerTable[enemy].thisCollider.bounds.max.y < -2) {
							if (!enemyTransformsRemove.Contains(enemy)) {
								enemyTransformsRemove.Add (enemy);
							}
						}
					}
				}
				
				if (tuple.Value.Count > 0) {
					complete = false;
					break;
				}
			}
			
			if (enemyTransformsRemove != null && enemyTransformsRemove.Count > 0) {
				foreach (Transform enemy in enemyTransformsRemove) {
					if (npcControllerTable.ContainsKey (enemy)) {
						npcControllerTable [enemy].Remove ();
					}
				}
				enemyTransformsRemove.Clear ();
			}
			
			// complete stays true only if every enemy type list was empty.
			if (complete && gameState != gameStates.finished) {
				GuiManager.instance.StartCoroutine (GuiManager.instance.VictoryUI ());
				yield break;
			}
			
			yield return new WaitForSeconds (1);
			timeCount++;
			
		}
		yield break;
	}

	/// <summary>
	/// Picks the next endless stage. It uses the six start lists until levelTime reaches seven
	/// times endlessStartDescreaseTime (420 s when it is 60) or the harder mode is open, then the
	/// twelve full lists.
	/// </summary>
	private void EndlessContinue ()
	{
		var maxEndless = 6;
		if (!easyEndless || (levelTime >= endlessStartDescreaseTime * 7)) {
			maxEndless = 12;
		}
		// The upper bound is excluded, so the stage is 1 to 5 or 1 to 11. A repeat of the previous
		// stage moves up by one.
		endlessRandomLevel = UnityEngine.Random.Range (1, maxEndless);
		if (endlessRandomLevel == endlessOldLevel) {
			if (endlessRandomLevel < maxEndless) {
			endlessRandomLevel = Mathf.Clamp (endlessRandomLevel + 1, 1, maxEndless);
			} else {
			endlessRandomLevel = Mathf.Clamp (endlessRandomLevel - 1, 1, maxEndless);
			}
		}
		if (maxEndless == 12) {
			currentSpawnList = SpawnList.GetEndlessSpawnList (endlessRandomLevel);
		} else {
			currentSpawnList = SpawnList.GetEndlessSpawnListStart (endlessRandomLevel);
		}
		endlessOldLevel = endlessRandomLevel;
		endlessLevelCount++;
		StartCoroutine (SpawnEnemies ());
	}

	/// <summary>
	/// Waits for the loading screen, marks the game finished so the level coroutines stop, saves
	/// what the current scene needs, then loads the Loader scene after 0.1 s with the target scene
	/// stored in Loader.nextScene.
	/// </summary>
	internal IEnumerator LoadScene (string scene)
	{
		yield return GuiManager.instance.StartCoroutine (GuiManager.instance.ToggleLoadingScreen ());
		gameState = gameStates.finished;
		DataManager.fromMainMenu = false;
		if (gameScene == gameScenes.mainMenu) {
			DataManager.fromMainMenu = true;
			
			bool firstTime = false;
			// A slot is checked only for slots 1 to 3. A new slot (active is 0) sends the player
			// to the intro movie at level 1 instead of the requested scene.
			if (DataManager.saveSlot > 0) {
				Dictionary<string, List<int>> thisSaveSlot = null;
				switch (DataManager.saveSlot) {
					case 1:
						thisSaveSlot = DataManager.instance.variablesforSaving.saveSlot1;
						break;
					case 2:
						thisSaveSlot = DataManager.instance.variablesforSaving.saveSlot2;
						break;
					case 3:
						thisSaveSlot = DataManager.instance.variablesforSaving.saveSlot3;
						break;
				}
				if (thisSaveSlot["active"][0] == 0) {
					firstTime = true;
				}
			}
			
			DataManager.instance.SaveData ();
			
			if (firstTime) {
				DataManager.instance.GetLoadedData ();
				level = 1;
				scene = "MovieIntro";
				TrackManager.Track(trackEventNames.newUser);
			}
			TrackManager.Track (trackEventNames.pageExit, (int)pageTypes.mainMenu);
			yield return new WaitForSeconds (0.1f);
		} else if (gameScene == gameScenes.selectMenu || gameScene == gameScenes.level) {
			// The texture PrepareScene set on the shared background material is cleared before
			// leaving.
			if (PrefabManager.instance.background != null) {
				PrefabManager.instance.background.renderer.sharedMaterial.mainTexture = null;
			}
			DataManager.instance.SaveSettings ();
			if (gameScene == gameScenes.level) {
				DataManager.instance.SPP ();
				TrackManager.Track (trackEventNames.levelExit);
				TrackManager.Track (trackEventNames.pageExit, (int)pageTypes.level);
			} else {
				TrackManager.Track (trackEventNames.pageExit, (int)pageTypes.selectMenu);
			}
		} else if (gameScene == gameScenes.mapMenu) {
			// The map position is kept so the map can reopen where it was.
			DataManager.oldMapPos = PrefabManager.instance.map.position;
			TrackManager.Track (trackEventNames.pageExit, (int)pageTypes.mapMenu);
		}
		Loader.nextScene = scene;
		Invoke ("LoadLevel", 0.1f);
		yield break;
	}

	public void LoadLevel ()
	{
		Application.LoadLevel ("Loader");
	}

	/// <summary>
	/// Sets the layer on a transform and its children. A child already on that layer is not
	/// entered, so its own children keep their layers.
	/// </summary>
	internal static void SetLayer(Transform trans, int layer){
		if(trans.gameObject.layer != layer){
			trans.gameObject.layer = layer;
		} 
		foreach (Transform child in trans) {
			if(child.gameObject.layer != layer){
		    	SetLayer (child, layer);
			}
		}
	}
	
	/// <summary>
	/// Applies each power-up chosen for the level once; each call below changes the scene's state
	/// directly.
	/// </summary>
	internal void PowerUpsActivate() {
		if(powerTime) {
			PowerTime ();
		}
		if(powerMagnet){
			PowerMagnet ();
		}
		if(powerPepper) {
			PowerPepper ();
		}
		if(powerBurger) {
			BurgerEffect ();
		}
	}
	
	/// <summary>
	/// Every selected unit and action button gets half its refresh time, rounded up: 7 s becomes 4.
	/// </summary>
	internal void PowerTime ()
	{
		foreach (KeyValuePair<int, ButtonController> button in GuiManager.instance.selectedUnitButtonTable){
			button.Value.ChangeTimer(Mathf.CeilToInt(button.Value.refreshTime * 0.5f));
		}
		foreach (KeyValuePair<int, ButtonController> button in GuiManager.instance.selectedActionButtonTable){
			button.Value.ChangeTimer(Mathf.CeilToInt(button.Value.refreshTime * 0.5f));
		}
	}

	/// <summary>
	/// Calls Collect on every banana controller, pooled ones included.
	/// </summary>
	private void PowerMagnet ()
	{
		foreach (KeyValuePair<Transform, CollectController> tuple in collectControllerTable) {
			if (tuple.Value.objectType == objectTypes.banana) {
				tuple.Value.Collect ();
			}
		}
	}

	/// <summary>
	/// Sets both the base and current chance of drop index 4 to 40.
	/// </summary>
	internal void BurgerEffect ()
	{
		DataManager.dropDataList[4] = new int[]{40, 40};
	}

	/// <summary>
	/// Speeds up the units waiting in the pool, so units added to the field afterwards carry the
	/// boost. Calling it again stacks the boost.
	/// </summary>
	internal void PowerPepper ()
	{
		NpcController unit = null;
		var defaultAmount = 0.3f;
		// The unit list table is checked, but the pool table is read; PrepareObject always creates
		// both entries together.
		if (objectListTable.ContainsKey ((int)objectKinds.unit)) {
			foreach (KeyValuePair<int, List<Transform>> tuple in objectPoolTable[(int)objectKinds.unit]) {
				for (int j = 0; j < tuple.Value.Count; j++) {
					if (npcControllerTable.ContainsKey (tuple.Value [j])) {
						unit = npcControllerTable [tuple.Value [j]];
						if (unit != null) {
							unit.speed += defaultAmount;
							// Attack and heal delays drop by 0.3 but never below 0.1: an attack
							// speed of 1 becomes 0.7.
							unit.attackSpeed = Mathf.Clamp(unit.attackSpeed - defaultAmount, 0.1f, 100);
							unit.healSpeed = Mathf.Clamp(unit.healSpeed - defaultAmount, 0.1f, 100);
							unit.animationWalkSpeed += defaultAmount * 0.5f;
							unit.thisMesh.animation ["walk"].speed = unit.animationWalkSpeed;
	
							if (unit.thisMesh.animation ["attack1"] != null) {
								unit.thisMesh.animation ["attack1"].speed += defaultAmount * 0.5f;
							}
							if (unit.thisMesh.animation ["attack2"] != null) {
								unit.thisMesh.animation ["attack2"].speed += defaultAmount * 0.5f;
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The sound plays 6 to the right of the player on every call.
	/// </summary>
	internal void MushroomEffect ()
	{
		AudioManager.instance.PlayCollection (audioTypes.mushroomSick, new Vector3(PlayerController.instance.thisTransform.position.x + 6, 1, 0));
		// The first call gives each active enemy damage over time, starting within a random
		// second. A call while the effect is still on only moves its end to 10 s from now.
		if (!mushroomEffect) {
			mushroomEffect = true;
			if (objectListTable.ContainsKey ((int)objectKinds.enemy)) {
				foreach (KeyValuePair<int, List<Transform>> tuple in objectListTable[(int)objectKinds.enemy]) {
					for (int j = 0; j < tuple.Value.Count; j++) {
						if (npcControllerTable.ContainsKey (tuple.Value [j])) {
							npcControllerTable [tuple.Value [j]].Invoke ("MushroomDotDamage", UnityEngine.Random.value);
						}
					}
				}
			}
		} else {
			CancelInvoke ("MushroomEffectEnd");
		}
		Invoke ("MushroomEffectEnd", 10f);
	}

	public void MushroomEffectEnd ()
	{
		mushroomEffect = false;
	}

	/// <summary>
	/// Heals every active unit by 5000.
	/// </summary>
	internal void MelonEffect ()
	{
		AudioManager.instance.PlayCollection (audioTypes.melonMend);
		if (objectListTable.ContainsKey ((int)objectKinds.unit)) {
			foreach (KeyValuePair<int, List<Transform>> tuple in objectListTable[(int)objectKinds.unit]) {
				for (int j = 0; j < tuple.Value.Count; j++) {
					if (npcControllerTable.ContainsKey (tuple.Value [j])) {
						npcControllerTable [tuple.Value [j]].HealDamage (5000);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Linear search returning the first matching index, or -1 if there is none.
	/// </summary>
	internal static int IndexOfInt(int[] arr, int value) {
		for (int i = 0; i < arr.Length; i++) {
			if (arr[i] == value) {
				return i;
			}
		}
		
		return -1;
	}
	
	
	/// <summary>
	/// Adds 25% per level above 1, rounded up: level 4 with amount 7 gives 7 + 5.25 = 12.25, so 13.
	/// Level 1 or below returns amount unchanged.
	/// </summary>
	internal static int CalculateUnitDamage (int level, int amount)
	{
		if (level > 1) {
			return Mathf.CeilToInt (amount + amount * ((level - 1) * 0.25f));
		} else {
			return amount;
		}
	}

	/// <summary>
	/// Adds 10% per level above 1, rounded up: level 3 with amount 15 gives 18.
	/// </summary>
	internal static int CalculateUnitHp (int level, int amount)
	{
		if (level > 1) {
			return Mathf.CeilToInt (amount + amount * ((level - 1) * 0.1f));
		} else {
			return amount;
		}
	}
	internal void LoadAll() {
		doLoad ();
		
	}

	/// <summary>
	/// Returns an empty string for null or empty input and changes only the first character.
	/// </summary>
	internal static string UppercaseFirst (string s)
	{
		if (string.IsNullOrEmpty (s)) {
			return string.Empty;
		}
		char[] a = s.ToCharArray ();
		a [0] = char.ToUpper (a [0]);
		return new string (a);
	}

	/// <summary>
	/// Quadratic Bezier: time 0 gives start, 1 gives end, 0.5 gives 0.25 start + 0.5 control + 0.25
	/// end. The arguments are passed by ref and are not written.
	/// </summary>
	internal static Vector2 BezierCurve (ref Vector2 start, ref Vector2 control, ref Vector2 end, ref float time)
	{
		return (1.0f - time) * (1.0f - time) * start + 2.0f * time * (1.0f - time) * control + time * time * end;
	}

	/// <summary>
	/// Vector3 form of the same curve, used by CustomUpdate for bullets.
	/// </summary>
	internal static Vector3 BezierCurve (ref Vector3 start, ref Vector3 control, ref Vector3 end, ref float time)
	{
		return (1.0f - time) * (1.0f - time) * start + 2.0f * time * (1.0f - time) * control + time * time * end;
	}

	internal int doLoad ()
	{
				return 87492;
	}

	/// <summary>
	/// Any colour not listed falls back to the red material.
	/// </summary>
	internal static Material GetAttackColors (attackColors attackColor)
	{
		switch (attackColor) {
			case attackColors.red:
				return PrefabManager.instance.unitMaterialRed;
			case attackColors.blue:
				return PrefabManager.instance.unitMaterialBlue;
			case attackColors.green:
				return PrefabManager.instance.unitMaterialGreen;
			case attackColors.orange:
				return PrefabManager.instance.unitMaterialOrange;
			default:
				return PrefabManager.instance.unitMaterialRed;
		}
	}

	/// <summary>
	/// Shows the left trunk tooltip while its timer is positive and its target is off screen,
	/// hiding the left fight tooltip first. Each call lowers the timer by one; otherwise the timer
	/// is zeroed and the tooltip hidden.
	/// </summary>
	public void TooltipTrunkLeft(){
		if (gameState == gameStates.running) {
			if (tooltipTrunkLeftTimer > 0 && tooltipTrunkLeftTransform != null && !tooltipTrunkLeftTransform.renderer.isVisible) {
				if (PrefabManager.instance.tooltipTrunkLeft.gameObject.layer != (int)layerTypes.UI) {
					if (PrefabManager.instance.tooltipFightLeft.gameObject.layer == (int)layerTypes.UI) {
						SetLayer (PrefabManager.instance.tooltipFightLeft, (int)layerTypes.hidden);
					}
					SetLayer (PrefabManager.instance.tooltipTrunkLeft, (int)layerTypes.UI);
				}
				if (tooltipTrunkLeftTimer > 0) {
					tooltipTrunkLeftTimer--;
				}
			} else {
				tooltipTrunkLeftTimer = 0;
				if (PrefabManager.instance.tooltipTrunkLeft.gameObject.layer != (int)layerTypes.hidden) {
					SetLayer (PrefabManager.instance.tooltipTrunkLeft, (int)layerTypes.hidden);
				}
			}
		}
	}

	/// <summary>
	/// Right-hand version of the trunk tooltip, with the same rules.
	/// </summary>
	public void TooltipTrunkRight(){
		if (gameState == gameStates.running) {
			if (tooltipTrunkRightTimer > 0 && tooltipTrunkRightTransform != null && !tooltipTrunkRightTransform.renderer.isVisible) {
				if (PrefabManager.instance.tooltipTrunkRight.gameObject.layer != (int)layerTypes.UI) {
					if (PrefabManager.instance.tooltipFightRight.gameObject.layer == (int)layerTypes.UI) {
						SetLayer (PrefabManager.instance.tooltipFightRight, (int)layerTypes.hidden);
					}
					SetLayer (PrefabManager.instance.tooltipTrunkRight, (int)layerTypes.UI);
				}
				if (tooltipTrunkRightTimer > 0) {
					tooltipTrunkRightTimer--;
				}
			} else {
				tooltipTrunkRightTimer = 0;
				if (PrefabManager.instance.tooltipTrunkRight.gameObject.layer != (int)layerTypes.hidden) {
					SetLayer (PrefabManager.instance.tooltipTrunkRight, (int)layerTypes.hidden);
				}
			}
		}
	}

	/// <summary>
	/// The fight tooltip is shown only when neither tooltip on that side is already shown, so a
	/// trunk tooltip always has priority.
	/// </summary>
	public void TooltipFightLeft(){
		if (gameState == gameStates.running) {
			if (tooltipFightLeftTimer > 0 && tooltipFightLeftTransform != null && !tooltipFightLeftTransform.renderer.isVisible) {
				if (PrefabManager.instance.tooltipTrunkLeft.gameObject.layer != (int)layerTypes.UI && PrefabManager.instance.tooltipFightLeft.gameObject.layer != (int)layerTypes.UI) {
					SetLayer (PrefabManager.instance.tooltipFightLeft, (int)layerTypes.UI);
				}
				if (tooltipFightLeftTimer > 0) {
					tooltipFightLeftTimer--;
				}
			} else {
				tooltipFightLeftTimer = 0;
				if (PrefabManager.instance.tooltipFightLeft.gameObject.layer != (int)layerTypes.hidden) {
					SetLayer (PrefabManager.instance.tooltipFightLeft, (int)layerTypes.hidden);
				}
			}
		}
	}

	/// <summary>
	/// Right-hand version of the fight tooltip, with the same rules.
	/// </summary>
	public void TooltipFightRight(){
		if (gameState == gameStates.running) {
			if (tooltipFightRightTimer > 0 && tooltipFightRightTransform != null && !tooltipFightRightTransform.renderer.isVisible) {
				if (PrefabManager.instance.tooltipTrunkRight.gameObject.layer != (int)layerTypes.UI && PrefabManager.instance.tooltipFightRight.gameObject.layer != (int)layerTypes.UI) {
					SetLayer (PrefabManager.instance.tooltipFightRight, (int)layerTypes.UI);
				}
				if (tooltipFightRightTimer > 0) {
					tooltipFightRightTimer--;
				}
			} else {
				tooltipFightRightTimer = 0;
				if (PrefabManager.instance.tooltipFightRight.gameObject.layer != (int)layerTypes.hidden) {
					SetLayer (PrefabManager.instance.tooltipFightRight, (int)layerTypes.hidden);
				}
			}
		}
	}
	/// <summary>
	/// Any exception from opening the page is swallowed, and the game carries on without feedback.
	/// </summary>
	internal void Facebook ()
	{
		try {
			Application.OpenURL (string.Empty + DataManager.facebookUrl);
		} catch (System.Exception) {
			
		}
	}
	
	internal void Twitter ()
	{
		try {
			Application.OpenURL (string.Empty + DataManager.twitterUrl);
		} catch (System.Exception) {
			
		}
	}
	
	internal static void GoToWebPage(string url){
	Application.OpenURL (string.Empty + url);
	}

	/// <summary>
	/// Forces the animation to play even off screen, plays each of its states once and stops it,
	/// then restores the original culling type.
	/// </summary>
	internal static void PreSampleAnimation (Animation anim)
	{
		AnimationCullingType temp = anim.cullingType;
		anim.cullingType = AnimationCullingType.AlwaysAnimate;
		foreach (AnimationState state in anim) {
			anim.Play (state.name);
		}
		anim.Stop ();
		anim.cullingType = temp;
	}
	/// <summary>
	/// Whole seconds since 1970-01-01 in UTC, truncated to int.
	/// </summary>
	internal static int getTime () {
		return (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
		
	}
	/// <summary>
	/// Linear search; true on the first match, false for an empty array.
	/// </summary>
	internal static bool IntArrayContains(int[] arrayStack, int intNeedle){
		for (int j = 0; j < arrayStack.Length; j++) {
			if (arrayStack[j] == intNeedle) {
				return true;
			}		
		}
		return false;
	}
	/// <summary>
	/// Returns the name of the method behind the delegate, for example the name of a public method
	/// on this class.
	/// </summary>
	internal static string GetMethodName (System.Action method) {
        return method.Method.Name;
    }
}
