/*
 * Handles screen layout, menu dragging and pointer/touch input for the game's UI. OwnAwake sizes
 * the orthographic camera from the screen and derives borders, bar positions and map drag limits
 * from it. The input coroutines pick which layers a ray may hit for the current scene, look up the
 * ButtonController under the pointer in buttonList, and send it press, unpress and release calls.
 * When the press lands on a drag or scroll layer, they write a target into dragPos instead.
 * DragMap, DragS and DragA ease dragTransform toward that target each frame while the map menu is
 * active.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
public partial class GuiManager : MonoBehaviour {
	internal static GuiManager instance;
	/// <summary>
	/// The input loops build touchLayerMask from this value every frame, so changing it changes
	/// which colliders count as buttons on the next frame.
	/// </summary>
	internal int buttonLayer = (int)layerTypes.UI;
	internal int oldButtonLayer = (int)layerTypes.UI;
	/// <summary>
	/// Layers 27 and 28 are only raycast in the map menu: dragLayer when no s or a window is open,
	/// sLayer when one is.
	/// </summary>
	internal int dragLayer = 27;
	internal int sLayer = 28;
	private readonly float windowSpeed = 30f;
	/// <summary>
	/// Rebuilt at the start of every pass of each input coroutine except DetectTouchLevelSwipe,
	/// which passes its own button-only mask.
	/// </summary>
	internal LayerMask touchLayerMask;
	internal static readonly int[] buttonUseHighlight = new int[]{13,27,23,5,4,18,15,16,14,26,22,28,33,12,21,20,29,31,30,25,24,41,42,35,36,37,38,48,50,60,61,59,58,62,65,66,67,68,69,70,71,72,73,74,75,76,77,78,79,80,54,81,64,82,83,85,86,87,88,90,93,95,96,97,104,103,106,107,111};
	internal float sDragLimitX;
	internal float aDragLimitY;
	NpcController npcController;
	CollectController collectController;
	public float sWidth;
	float sHeight;
	float sRatio;
	float borderLeft;
	float borderRight;
	float borderTop;
	float borderBottom;
	float levelTime;
	/// <summary>
	/// dragOffset keeps the grab point, so the object does not jump its centre to the pointer. Each
	/// frame while drag is true, dragPos becomes pointer world position plus this offset. DragMap,
	/// DragS or DragA then ease dragTransform toward dragPos.
	/// </summary>
	internal Vector3 dragOffset;
	internal Transform sDragTransform;
	internal bool drag;
	internal Vector3 dragPos;
	Camera touchCamera;
	Camera oldTouchCamera;
	Vector3 touchPos;
	internal float cameraHOffset;
	internal float cameraVOffset;
	Vector2 selectBackButtonPos;
	Vector2 selectContinueButtonPos;
	Vector2 topBarPos;
	Vector3 bottomBarPos;
	Vector2 selectBarPos;
	Vector2 actionBarPos;
	Vector2 selectWindowStartPos;
	Vector2 playerHpBarPos;
	Vector2 pauseButtonPos;
	Vector2 timerPos;
	internal bool tooltipShowing;
	internal static readonly Color colorWhite = new Color(1f,1f,1f);
	internal static readonly Color colorBlack = new Color(0f,0f,0f);
	internal static readonly Color colorBrownDark = new Color(0.16f,0.06f,0f);
	internal static readonly Color colorBrown = new Color(0.24f,0.13f,0.06f);
	internal static readonly Color colorBrownLight = new Color(0.3f,0.11f,0.09f);
	internal static readonly Color colorYellow = new Color(1f,0.95f,0.6f);
	internal static readonly Color colorYellowDark = new Color(0.89f,0.75f,0.38f);
	internal static readonly Color colorMilk = new Color(0.99f,0.95f,0.85f);
	internal static readonly Color colorMilkDark = new Color(0.78f,0.73f,0.58f);
	internal static readonly Color colorRed = new Color(1f,0.25f,0.2f);
	internal static readonly Color colorRedDark = new Color(0.7f,0f,0f);
	internal static readonly Color colorGreen = new Color(0.35f,0.9f,0f);
	internal static readonly Color colorGreenDark = new Color(0f,0.2f,0f);
	internal static readonly Color colorGrey = new Color(0.8f,0.8f,0.8f);
	internal static readonly Color colorSelectButtonLock = new Color(0.11f,0.09f,0.08f);
	GameObject rewardContainer;
	float levelAllAmount;
	float level100Amount;
	float level75Amount;
	float level50Amount;
	float level25Amount;
	internal static readonly Color colorNormal = new Color(0.5f,0.5f,0.5f,1f);
	Ray mouseRayDown;
	Ray mouseRayUp;
	ButtonController touchController;
	internal Touch touch;
	Ray touchRay;
	RaycastHit touchHit;
	bool askedFacebookQuestion = false;
	bool showUnlock = false;
	Transform lockedSelect;
	Transform lockedIcon;
	bool fadeWasShowing = false;
	internal Procedure backButtonProcedure;
	float unitSlotoffset;
	bool survivalTutorial;
	Transform itemSlide;
	bool powerUpAvailable;
	Collider buttonCollider;
	internal Transform aCategory;
	bool unitSelectWindowShowing = false;
	bool actionSelectWindowShowing = false;
	bool selectTopBarShowing = false;
	internal bool upgradeWindowOpen;
	internal bool sWindowOpen;
	internal bool aWindowOpen;
	internal bool dailyWindowOpen;
	internal bool popUpShowing;
	internal bool popUpClicked;
	bool newTouch = false;
	float lastRealTime = 0f;
	Transform thisTransform;
	Transform mainMenuButton;
	private Vector2 mapDragLimit = new Vector2(5.5f,3f);
	internal Transform dragTransform;
	internal Transform settingsWindow;
	internal Transform tooltipUpgrade;
	internal Transform tooltipPath;
	internal Transform bottomBarContainer;
	internal Transform topBarContainer;
	internal Transform sCatTransform;
	Transform upgradeSelectButton;
	internal Transform tempPortrait;
	Transform tempPortrait2;
	Transform tempPortrait3;
	Transform upgradeDetailsPortrait;
	Transform selectTopBar;
	Transform selectBottomBar;
	Transform unitSelectWindow;
	Transform unitSelectBar;
	Transform unitSelectedButtons;
	Transform actionSelectWindow;
	Transform actionSelectBar;
	Transform actionSelectedButtons;
	internal Transform selectContinueButton;
	Transform unitBar;
	internal bool unitSelectInterface = true;
	Transform actionBar;
	internal bool actionSelectInterface = true;
	private int selectedUnitsMax = 4;
	private int selectedActionsMax = 2;
	/// <summary>
	/// Fixed-size arrays: eleven unit button slots and eight action button slots.
	/// </summary>
	internal Transform[] unitButtonList = new Transform[11];
	internal Transform[] actionButtonList = new Transform[8];
	List<Transform> upgradeSelectButtonList = new List<Transform>();
	Dictionary<int,Transform> activeUnitButtonTable = new Dictionary<int,Transform>();
	Dictionary<int,Transform> activeActionButtonTable = new Dictionary<int,Transform>();
	internal Dictionary<int,ButtonController> selectedUnitButtonTable = new Dictionary<int,ButtonController>();
	internal Dictionary<int,ButtonController> selectedActionButtonTable = new Dictionary<int,ButtonController>();
	/// <summary>
	/// Maps a collider's transform to its ButtonController. Each input coroutine uses it to turn a
	/// raycast hit into the controller that receives OnPress, UnPress and OnRelease.
	/// </summary>
	internal Dictionary<Transform,ButtonController> buttonList = new Dictionary<Transform,ButtonController>();
	internal List<ButtonController> sItemList = new List<ButtonController>();
	List<int> buttonLevelsAdded = new List<int>();
	private readonly float buttonMargin = 0.04f;
	private readonly float selectButtonMarginX = 1.85f;
	private readonly float selectButtonMarginY = 1.32f;
	internal List<Transform> powerUpIcons = new List<Transform>();
	List<int> inventoryToolTipShow = new List<int>();
	List<Transform> timerEventIcons = new List<Transform>();
	ArrayList animationStates = new ArrayList();
	internal Vector3 playerWorldPos = new Vector3(0,0,0);
	Transform[,] foodNumber = new Transform[3,10];
	int[] foodAmountArray = new int[3];
	int[] oldFoodAmountArray = new int[3];
	Transform[,] endlessNumber = new Transform[6,10];
	int[] endlessTimeArray = new int[6];
	int[] oldEndlessTimeArray = new int[6];
	Transform[,] jackNumber = new Transform[4,10];
	int[] jackArray = new int[4];
	int[] oldJackArray = new int[4];
	System.TimeSpan endlessTimeSpan = new TimeSpan(0,0,0);
	float oldTimeScale = 1f;
	float quitOldTimeScale = 1f;
	List<ButtonController> consumeButtons = new List<ButtonController>();
	internal Transform foodFieldEffect;
	TextMesh endlessTimerText;
	internal Transform playerHpBar;
	Transform timer;
	Transform pauseWindow;
	Transform levelTopBar;
	Transform levelBottomBar;
	internal Transform unlockWindow;
	internal Transform levelContinueBar;
	internal bool skipAwardDisplay;
	GameObject unlockArrow;
	/// <summary>
	/// Swipe thresholds for DetectTouchLevelSwipe: distances are in screen pixels, as
	/// Touch.position is, and times are in seconds of Time.time.
	/// </summary>
	float comfortZoneHorizontalSwipe = 150f;
	float minSwipeDistance = 10f;
	float maxTapTime = 1f;
	float maxSwipeTime = 1.5f;
	float touchDownTime;
	float touchUpTime;
	Vector2 touchDownPos;
	Vector2 touchUpPos;
	bool couldBeSwipe;
	bool gotSwipe;
	float swipeDist;
	internal bool playerRightAllowed = true;
	internal bool playerLeftAllowed = true;
	internal bool playerStopAllowed = true;
	internal bool playerDirectionAllowed = true;
	/// <summary>
	/// Runs over the selected unit buttons and keeps their state in step with food. For example,
	/// with foodAmount 50 a button with unitCost 40 is activated; if food drops to 30 it is
	/// deactivated. Buttons already in the right state are left alone.
	/// </summary>
	internal void UnitButtonCheck() {
		foreach(KeyValuePair<int,ButtonController> b in selectedUnitButtonTable) {
			if(b.Value.buttonActive == false && GameManager.instance.foodAmount >= b.Value.unitCost) {
				b.Value.ActivateButton();
			}
			else if(b.Value.buttonActive == true && GameManager.instance.foodAmount < b.Value.unitCost) {
				b.Value.DeActivateButton();
			}
		}
	}
	public void Awake() {
		OwnAwake();
	}
	/// <summary>
	/// Screen.height/64 is integer division before the clamp. A 720-pixel screen gives 11, halved
	/// to 5.5. A 768-pixel screen gives 12, halved to 6 and clamped to 5.8. A 640-pixel screen
	/// gives 5. All later positions depend on this size, so it must be set before them.
	/// </summary>
	private void OwnAwake() {
		instance = this;
		thisTransform = this.transform;
		sRatio = (float)Screen.width / (float)Screen.height;
		camera.orthographicSize = Mathf.Clamp((Screen.height/64)*0.5f,5f,5.8f);
		// The offsets measure how far the view extends beyond a 5-high, 7.5-wide half-view. At
		// 1280x720 (size 5.5, ratio 1.78), vertical is 0.5 and horizontal is about 2.28.
		cameraVOffset = camera.orthographicSize - 5f;
		cameraHOffset = camera.orthographicSize * sRatio - 7.5f;
		// Full view height and width in world units, e.g. 11 by about 19.6 at 1280x720. The four
		// borders are half of these around the camera centre.
		sHeight = camera.orthographicSize*2f;
		sWidth = sHeight*sRatio;
		borderLeft = -(sWidth/2);
		borderRight = sWidth/2;
		borderBottom = -(sHeight/2);
		borderTop = (sHeight/2);
		touchCamera = camera;
		topBarPos = new Vector2(0f,borderTop-5f);
		bottomBarPos = new Vector2(0f,borderBottom+5f);
		selectBackButtonPos = new Vector2(borderLeft+7.05f,0);
		selectContinueButtonPos = new Vector2(borderRight,0);
		selectWindowStartPos = new Vector3(borderLeft+3.56f,10,0);
		selectBarPos = new Vector2(borderLeft+buttonMargin*2,0);
		playerHpBarPos = new Vector2(borderLeft+1.7f,0.04f);
		pauseButtonPos = new Vector2(borderLeft+0.39f,-0.77f);
		timerPos = new Vector2(0f,0.34f);
		actionBarPos = new Vector2(borderRight-buttonMargin*2,-0.03f);
		// The map may scroll less on screens that already show more of it. At 1280x720 the limit
		// becomes about (3.22, 2.5) instead of (5.5, 3).
		mapDragLimit = new Vector2(mapDragLimit.x-cameraHOffset,mapDragLimit.y-cameraVOffset);
	}
	public void Start() {
		OwnStart();
	}
	private void OwnStart() {
		// Only the three menu scenes build UI here; any other scene, such as a level, builds none
		// in this method.
		switch(GameManager.instance.gameScene) {
			case gameScenes.mainMenu:
				MainMenuUI();
				break;
			case gameScenes.mapMenu:
				MapMenuUI();
				break;
			case gameScenes.selectMenu:
				SelectUI();
				break;
		}
		// Started by name, so it can later be stopped with StopCoroutine using the same string.
		StartCoroutine("DetectTouch");
	}
	/// <summary>
	/// Loops only while the scene is the map menu and ends once the scene changes. Each frame it
	/// moves a fraction of about 5 times deltaTime of the remaining distance, roughly 8 percent at
	/// 60 fps. Each axis of the target is clamped to plus or minus mapDragLimit.
	/// </summary>
	public IEnumerator DragMap() {
		while(GameManager.instance.gameScene == gameScenes.mapMenu) {
			if(dragTransform != null && dragTransform.position != dragPos) {
				dragTransform.position = Vector3.Lerp(dragTransform.position,new Vector3(Mathf.Clamp(dragPos.x,-mapDragLimit.x,mapDragLimit.x),Mathf.Clamp(dragPos.y,-mapDragLimit.y,mapDragLimit.y),dragTransform.position.z),Time.deltaTime*5f);
			}
			yield return 0;
		}
	}
	/// <summary>
	/// Horizontal scroll for the s window. The shown position may overshoot dragPos's range by 0.6
	/// on either side, clamped to [-(sDragLimitX+0.6), 0.6]. dragPos itself is pulled back toward
	/// the range [-sDragLimitX, 0] at the faster rate of 16, giving a spring-back after release.
	/// </summary>
	public IEnumerator DragS() {
		while(GameManager.instance.gameScene == gameScenes.mapMenu) {
			if(dragTransform != null) {
				// The 0.001 tolerance stops the position from being rewritten every frame once it
				// is effectively at the target.
				if(dragTransform.position.x > dragPos.x + 0.001f || dragTransform.position.x < dragPos.x - 0.001f) {
					dragTransform.position = Vector3.Lerp(dragTransform.position,new Vector3(Mathf.Clamp(dragPos.x,-(sDragLimitX+0.6f),0.6f),dragTransform.position.y,dragTransform.position.z),Time.deltaTime*7f);
				}
				if(dragPos.x < -(sDragLimitX + 0.001f)) {
					dragPos = Vector3.Lerp(dragPos,new Vector3(-sDragLimitX,dragPos.y,dragPos.z),Time.deltaTime*16f);
				}
				else if(dragPos.x > 0.001f) {
					dragPos = Vector3.Lerp(dragPos,new Vector3(0f,dragPos.y,dragPos.z),Time.deltaTime*16f);
				}
			}
			yield return 0;
		}
	}
	/// <summary>
	/// Vertical counterpart of DragS for the a window, driven by aDragLimitY with the same 0.6
	/// margin and the same 7 and 16 easing rates.
	/// </summary>
	public IEnumerator DragA() {
		while(GameManager.instance.gameScene == gameScenes.mapMenu) {
			if(dragTransform != null) {
				if(dragTransform.position.y > dragPos.y + 0.001f || dragTransform.position.y < dragPos.y - 0.001f) {
					dragTransform.position = Vector3.Lerp(dragTransform.position,new Vector3(dragTransform.position.x,Mathf.Clamp(dragPos.y,-0.6f,-(aDragLimitY-0.6f)),dragTransform.position.z),Time.deltaTime*7f);
				}
				// When dragPos.y is above -(aDragLimitY - 0.001) it is pulled toward -aDragLimitY.
				// Otherwise, when below 0.001, it is pulled toward 0.
				if(dragPos.y > -(aDragLimitY - 0.001f)) {
					dragPos = Vector3.Lerp(dragPos,new Vector3(dragPos.x,-aDragLimitY,dragPos.z),Time.deltaTime*16f);
				}
				else if(dragPos.y < 0.001f) {
					dragPos = Vector3.Lerp(dragPos,new Vector3(dragPos.x,0f,dragPos.z),Time.deltaTime*16f);
				}
			}
			yield return 0;
		}
	}
	/// <summary>
	/// Mouse and keyboard counterpart of DetectTouch, with the same layer selection. It also adds
	/// arrow and space controls for the player in levels and debug keys. The short wait before the
	/// loop lets the scene finish setting up.
	/// </summary>
	public IEnumerator DetectInput() {
		touchController = null;
		buttonCollider = null;
		yield return new WaitForSeconds(0.1f);
		while(true) {
			if(GameManager.instance.gameScene == gameScenes.mapMenu) {
				if(sWindowOpen || aWindowOpen) {
					touchLayerMask = (1 << sLayer) | (1 << buttonLayer);
				}
				else {
					touchLayerMask = (1 << dragLayer) | (1 << buttonLayer);
				}
			}
			else {
				touchLayerMask = (1 << buttonLayer);
			}
			if(Input.GetMouseButtonDown(0)) {
				mouseRayDown = touchCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				// A button-layer hit records the collider and controller so the release can be
				// matched against it. Only active buttons with highlighting get the pressed look.
				if(Physics.Raycast(mouseRayDown,out hit,Mathf.Infinity,touchLayerMask) && hit.collider) {
					if(hit.collider.gameObject.layer == buttonLayer) {
						buttonCollider = hit.collider;
						if(buttonList.ContainsKey(buttonCollider.transform)) {
							touchController = buttonList[buttonCollider.transform];
						}
						if(touchController != null) {
							if(touchController.buttonActive == true && touchController.useHighlight == true) {
								touchController.OnPress();
							}
						}
					}
					else if(hit.collider.gameObject.layer == dragLayer) {
						dragTransform = hit.collider.transform;
						dragOffset = dragTransform.position - mouseRayDown.origin;
						drag = true;
					}
					else if(hit.collider.gameObject.layer == sLayer) {
						buttonCollider = hit.collider;
						if(buttonList.ContainsKey(buttonCollider.transform)) {
							touchController = buttonList[buttonCollider.transform];
						}
						dragTransform = sDragTransform;
						dragOffset = dragTransform.position - mouseRayDown.origin;
						drag = true;
					}
				}
			}
			if(Input.GetMouseButtonUp(0)) {
				newTouch = true;
				if(buttonCollider != null && touchController != null) {
					if(touchController.buttonActive == true && touchController.useHighlight == true) {
						touchController.UnPress();
					}
				}
				drag = false;
				mouseRayUp = touchCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				// A click fires only if the release ray hits the same collider that was pressed
				// and that button is still active.
				if(Physics.Raycast(mouseRayUp,out hit,Mathf.Infinity,touchLayerMask) && hit.collider && hit.collider == buttonCollider && touchController.buttonActive == true) {
					if(hit.collider.gameObject.layer == buttonLayer) {
						touchController.OnRelease(true);
					}
					else if(hit.collider.gameObject.layer == sLayer) {
						// On the scroll layer the release counts as a click only if the pointer
						// moved less than 0.1 world units on each axis since the press. A longer
						// move is treated as a drag.
						if(mouseRayUp.origin.x > mouseRayDown.origin.x-0.1f && mouseRayUp.origin.x < mouseRayDown.origin.x+0.1f && mouseRayUp.origin.y > mouseRayDown.origin.y-0.1f && mouseRayUp.origin.y < mouseRayDown.origin.y+0.1f) {
							touchController.OnRelease(true);
						}
					}
				}
				buttonCollider = null;
			}
			// Keyboard movement is accepted only while a level is running and the player is alive,
			// movable and not in the air. Each move is further gated by its player*Allowed flag.
			if(GameManager.instance.gameState == gameStates.running && GameManager.instance.gameScene == gameScenes.level && PlayerController.instance.actionState != NpcController.actionStates.dead && PlayerController.instance.movable == true && PlayerController.instance.groundContact != PlayerController.groundContacts.air) {
				// Right is ignored when xSpeed is already 1, and left when it is already -1, so
				// repeating a key does not restart the move.
				if(Input.GetKeyUp("right") && playerRightAllowed == true && PlayerController.instance.xSpeed != 1) {
					PlayerController.instance.moveRightProcedure();
				}
				else if(Input.GetKeyUp("left") && playerLeftAllowed == true && PlayerController.instance.xSpeed != -1) {
					PlayerController.instance.moveLeftProcedure();
				}
				else if(Input.GetKeyUp("space")) {
					if(PlayerController.instance.xSpeed != 0) {
						if(playerStopAllowed == true) {
							PlayerController.instance.moveStopProcedure();
						}
					}
					else {
						if(playerDirectionAllowed == true){
							PlayerController.instance.moveTurnProcedure();
						}
					}
				}
			}
			if(drag == true) {
				dragPos = touchCamera.ScreenToWorldPoint(Input.mousePosition) + dragOffset;
			}
			// Debug-only shortcuts that end a running level at once: d forces defeat and v forces
			// victory.
			if (Loader.debugMode == true && GameManager.instance.gameScene == gameScenes.level && GameManager.instance.gameState == gameStates.running) {
				if (Input.GetKeyUp ("d")) {
					ForceDefeat ();
				}
				if (Input.GetKeyUp ("v")) {
					ForceVictory ();
				}
			}
			CatchQuit();
			yield return 0;
		}
	}
	/// <summary>
	/// Touch input for menus, started by OwnStart. It uses the same layer choice as DetectInput.
	/// Began works like a mouse press, with a miss clearing buttonCollider and drag. Ended works
	/// like a mouse release.
	/// </summary>
	public IEnumerator DetectTouch() {
		touchController = null;
		buttonCollider = null;
		yield return new WaitForSeconds(0.1f);
		while(true) {
			if(GameManager.instance.gameScene == gameScenes.mapMenu) {
				if(sWindowOpen || aWindowOpen) {
					touchLayerMask = (1 << sLayer) | (1 << buttonLayer);
				}
				else {
					touchLayerMask = (1 << dragLayer) | (1 << buttonLayer);
				}
			}
			else {
				touchLayerMask = (1 << buttonLayer);
			}
			for(int i=0;i<Input.touchCount;i++) {
				newTouch = true;
				touch = Input.GetTouch(i);
				touchRay = touchCamera.ScreenPointToRay(touch.position);
				switch(touch.phase) {
					case TouchPhase.Began:
						touchDownPos = touch.position;
						// The raycast result is stored in the touchHit field, which the Ended
						// branch reuses for its own collider test.
						if(Physics.Raycast(touchRay,out touchHit,Mathf.Infinity,touchLayerMask)) {
							if(touchHit.collider != null) {
								if(touchHit.collider.gameObject.layer == buttonLayer) {
									buttonCollider = touchHit.collider;
									if(buttonList.ContainsKey(buttonCollider.transform)) {
										touchController = buttonList[buttonCollider.transform];
									}
									if(touchController != null) {
										if(touchController.buttonActive == true && touchController.useHighlight == true) {
											touchController.OnPress();
										}
									}
								}
								else if(touchHit.collider.gameObject.layer == dragLayer) {
									dragTransform = touchHit.collider.transform;
									dragOffset = dragTransform.position - touchRay.origin;
									drag = true;
								}
								else if(touchHit.collider.gameObject.layer == sLayer) {
									buttonCollider = touchHit.collider;
									if(buttonList.ContainsKey(buttonCollider.transform)) {
										touchController = buttonList[buttonCollider.transform];
									}
									dragTransform = sDragTransform;
									dragOffset = dragTransform.position - touchRay.origin;
									drag = true;
								}
							}
						}
						else {
							buttonCollider = null;
							drag = false;
						}
						break;
					case TouchPhase.Ended:
						touchUpPos = touch.position;
						// A drag whose horizontal travel exceeds 6 pixels forgets the pressed
						// button, so scrolling a list does not also click the item it started on.
						if(drag == true) {
							if(Mathf.Abs(touchUpPos.x - touchDownPos.x) > 6f) {
								buttonCollider = null;
							}
						}
						drag = false;
						if(buttonCollider != null && touchController != null) {
							if(touchController.buttonActive == true && touchController.useHighlight == true) {
								touchController.UnPress();
							}
							// Raycasting against the pressed collider alone means the finger must
							// lift over the same button for OnRelease to fire.
							if(buttonCollider.Raycast(touchRay,out touchHit,Mathf.Infinity) && touchController.buttonActive == true) {
								touchController.OnRelease(true);
							}
							buttonCollider = null;
						}
						break;
				}
			// Runs for each touch inside the loop, so with several touches the last one processed
			// sets dragPos.
			if(drag == true) {
				dragPos = touchCamera.ScreenToWorldPoint(touch.position) + dragOffset;
			}
			}
			CatchQuit();
			yield return 0;
		}
	}
	/// <summary>
	/// Touch input inside levels. A touch that starts on a button only fires that button on
	/// release. Any other touch is read as a swipe to change direction, or as a tap to stop or turn
	/// the player. Only the button layer is raycast, so drag layers are ignored here.
	/// </summary>
	public IEnumerator DetectTouchLevelSwipe() {
		touchController = null;
		buttonCollider = null;
		gotSwipe = false;
		couldBeSwipe = false;
		yield return new WaitForSeconds(0.1f);
		while (true) {
			for(int i=0;i<Input.touchCount;i++) {
				touch = Input.GetTouch(i);
				touchRay = touchCamera.ScreenPointToRay(touch.position);
				switch (touch.phase) {
					case TouchPhase.Began:
						newTouch = true;
						gotSwipe = false;
						touchDownPos = touch.position;
						touchDownTime = Time.time;
						couldBeSwipe = true;
						if(Physics.Raycast(touchRay,out touchHit,Mathf.Infinity,1 << buttonLayer)) {
							if(touchHit.collider != null) {
								buttonCollider = touchHit.collider;
								if(buttonList.ContainsKey(buttonCollider.transform)) {
									touchController = buttonList[buttonCollider.transform];
								}
							}
						}
						break;
					case TouchPhase.Ended:
						// The button branch takes priority. When a button was pressed, the release
						// never also moves the player, even if the finger slid off the button.
						if(buttonCollider != null && touchController != null) {
							if(buttonCollider.Raycast(touchRay,out touchHit,Mathf.Infinity) && touchController.buttonActive == true) {
								touchController.OnRelease(true);
							}
							buttonCollider = null;
						}
						else {
							if(PlayerController.instance != null) {
								if(PlayerController.instance.movable == true) {
									touchUpTime = Time.time - touchDownTime;
									touchUpPos = touch.position;
									swipeDist = (touchUpPos - touchDownPos).magnitude;
									// A swipe needs under 1.5 s, more than 10 pixels of travel and
									// under 150 pixels of vertical drift. For example, down at
									// (100,200) and up at (40,230) after 0.4 s travels about 67
									// pixels with 30 vertical, so it is a left swipe.
									if(couldBeSwipe == true && touchUpTime < maxSwipeTime && swipeDist > minSwipeDistance && Mathf.Abs(touchUpPos.y - touchDownPos.y) < comfortZoneHorizontalSwipe) {
										if(Mathf.Sign(touchUpPos.x - touchDownPos.x) < 0f) {
											// A left swipe acts only if the player is not already
											// moving left (xSpeed >= 0); a right swipe uses the
											// mirror test.
											if(PlayerController.instance.xSpeed >= 0  && playerLeftAllowed) {
												PlayerController.instance.moveLeftProcedure();
											}
										}
										if(Mathf.Sign(touchUpPos.x - touchDownPos.x) > 0f) {
											if(PlayerController.instance.xSpeed <= 0  && playerRightAllowed) {
												PlayerController.instance.moveRightProcedure();
											}
										}
										gotSwipe = true;
									}
									// A tap is at most 10 pixels of travel in under 1 s and only
									// counts when no swipe was taken. A moving player is stopped;
									// a standing one may turn.
									if(gotSwipe == false && swipeDist <= minSwipeDistance && touchUpTime < maxTapTime) {
										if(PlayerController.instance.xSpeed != 0) {
											if(playerStopAllowed) {
												PlayerController.instance.moveStopProcedure();
											}
										}
										else {
											if(playerDirectionAllowed) {
												// The player's position is converted to screen
												// pixels so it can be compared with the touch
												// position. A tap turns the player only when it
												// lands on the side opposite the current
												// moveDirection.
												playerWorldPos = CameraController.instance.camera.WorldToScreenPoint(PlayerController.instance.thisTransform.position);
												if((touch.position.x > playerWorldPos.x && PlayerController.instance.moveDirection != Vector2.right) || (touch.position.x < playerWorldPos.x && PlayerController.instance.moveDirection != -Vector2.right)) {
													PlayerController.instance.moveTurnProcedure();
												}
											}
										}
									}
								}
							}
						}
						break;
					}
				}
			CatchQuit();
			yield return 0;
		}
	}
}
