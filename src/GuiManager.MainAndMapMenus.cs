/*
 * Drives the shared GUI behaviour for touch input, the back key and the main and map menus.
 * DetectTouchLevel runs once per frame, raycasting each touch against the layer in buttonLayer to
 * press and release button controllers, or else steering the player. Any other touch clears the
 * remembered button. After the touches it polls the back key through CatchQuit, which picks an
 * action from the current scene. MainMenuUI and MapMenuUI lay out each menu for the camera
 * offsets, then start timed intro coroutines. Those coroutines set buttonLayer back to the UI
 * layer or show the bars once loading and pop-ups are done, so input stays gated while these menus
 * animate in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GuiManager : MonoBehaviour {
    /// <summary>
    /// Endless coroutine that takes one input pass per frame. It clears the remembered button and
    /// controller first, so a press left over from an earlier run can't fire.
    /// </summary>
    public IEnumerator DetectTouchLevel() {
        touchController = null;
        buttonCollider = null;

        yield return new WaitForSeconds(0.1f);
        while (true) {
            // Speed is zeroed before the touches are read. The player therefore moves only while a
            // touch in this same frame calls MoveRight or MoveLeft, and stops as soon as the
            // finger lifts.
            if (GameManager.instance.gameState == gameStates.running && PlayerController.instance != null) {
                PlayerController.instance.xSpeed = 0;
            }

            for (int i = 0; i < Input.touchCount; i++) {
                newTouch = true;
                touch = Input.GetTouch(i);
                touchRay = touchCamera.ScreenPointToRay(touch.position);

                // Began, moved and stationary touches are hit-tested. Ended or canceled touches
                // can only complete a button press.
                if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
                    // The mask 1 << buttonLayer limits hits to that single layer. Setting
                    // buttonLayer to noButtons, as MainMenuUI and MapMenuBack do, changes which
                    // colliders can be pressed.
                    if (Physics.Raycast(touchRay, out touchHit, Mathf.Infinity, 1 << buttonLayer)) {
                        // A button is captured only in the Began phase, so sliding a finger onto a
                        // button does not press it. The collider is remembered until the touch
                        // ends.
                        if (touch.phase == TouchPhase.Began && touchHit.collider != null) {
                            buttonCollider = touchHit.collider;
                            // buttonList maps button transforms to their controllers. Only a
                            // registered transform sets touchController.
                            if (buttonList.ContainsKey(buttonCollider.transform)) {
                                touchController = buttonList[buttonCollider.transform];
                            }
                        }
                    } else if (PlayerController.instance != null && PlayerController.instance.movable) {
                        // The player's world position is converted to screen pixels and compared
                        // with the touch x, using a 10 pixel dead zone. With the player at x 300,
                        // a touch at 315 gives 305 > 300 and moves right. A touch at 305 matches
                        // neither test, so xSpeed stays 0.
                        playerWorldPos = CameraController.instance.camera.WorldToScreenPoint(PlayerController.instance.thisTransform.position);
                        if (touch.position.x - 10 > playerWorldPos.x) {
                            PlayerController.instance.MoveRight();
                        } else if (touch.position.x + 10 < playerWorldPos.x) {
                            PlayerController.instance.MoveLeft();
                        }
                    } else {
                        // Touching empty space while the player can't move drops the remembered
                        // button, so lifting that finger later fires nothing.
                        buttonCollider = null;
                    }
                } else if (buttonCollider != null && touchController != null) {
                    // The press completes only if the lifted finger is still over the same
                    // collider it began on and the controller is active. Lifting anywhere else
                    // cancels it.
                    if (buttonCollider.Raycast(touchRay, out touchHit, Mathf.Infinity) && touchController.buttonActive) {
                        touchController.OnRelease(true);
                    }
                    // Cleared whether or not the release fired, so one press gives at most one
                    // OnRelease.
                    buttonCollider = null;
                }
            }

            CatchQuit();

            // Yielding 0 resumes on the next frame.
            yield return 0;
        }
    }

    /// <summary>
    /// Routes the Escape key, which is the Android back button. A registered backButtonProcedure
    /// wins, but only while no map tutorial step is pending. Otherwise the current scene decides.
    /// </summary>
    void CatchQuit() {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            if (backButtonProcedure != null && DataManager.mapTutorial == 0) {
                backButtonProcedure();

            } else if (GameManager.instance.gameScene == gameScenes.mainMenu) {
                ToggleQuitWindow(true, true);

            } else if (GameManager.instance.gameScene == gameScenes.mapMenu) {
                StartCoroutine(MapMenuBack());

            } else if (GameManager.instance.gameScene == gameScenes.level) {
                // In a level, the first press opens the pause window. Once paused, or after the
                // level has finished, the next press opens the quit window.
                if (GameManager.instance.gameState != gameStates.finished && PrefabManager.instance.pauseWindow.gameObject.activeSelf == false) {
                    TogglePauseWindow(true);
                } else {
                    ToggleQuitWindow(true, true);
                }

            } else if (GameManager.instance.gameScene == gameScenes.selectMenu) {
                // In the select menu, an open selection window is closed first, and only a later
                // press asks to quit.
                if (actionSelectWindowShowing && unitSelectWindow != null) {
                    StartCoroutine(ToggleSelectWindow());
                } else {
                    ToggleQuitWindow(true, true);
                }
            } else if (GameManager.instance.gameScene == gameScenes.unlockMenu) {
                ToggleQuitWindow(true, true);
            }
        }
    }

    /// <summary>
    /// From the select, unlock or level scenes, quitting returns to the map. From any other scene
    /// it exits the app.
    /// </summary>
    internal void QuitButton() {
        if (GameManager.instance.gameScene == gameScenes.selectMenu || GameManager.instance.gameScene == gameScenes.unlockMenu || GameManager.instance.gameScene == gameScenes.level) {
            ToggleQuitWindow(false, true);

            // Time.timeScale persists across scene loads, so a paused or slowed scale is reset to
            // normal before leaving.
            if (Time.timeScale != 1) {
                Time.timeScale = 1;
            }

            // Marking the level finished before loading also makes CatchQuit, ForceVictory and
            // ForceDefeat treat it as over. The load runs on GameManager, so it does not depend on
            // this object.
            GameManager.instance.gameState = gameStates.finished;
            GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
        } else {
            instance.StartCoroutine(instance.QuitApp());
        }
    }

    /// <summary>
    /// Debug-only forced win, ignored once the level has finished. It records every enemy as killed
    /// and grants acorns past level 2. It then idles the living enemies, sets living units cheering
    /// and plays the end UI.
    /// </summary>
    internal void ForceVictory() {
        if (Loader.debugMode && GameManager.instance.gameState != gameStates.finished) {
            GameManager.instance.enemiesKilled = GameManager.instance.enemiesAmount;
            if (GameManager.level > 2) {
                // The drop value is scaled by 0.01, so it acts as a percentage and the result is
                // floored. For example, 40 enemies with a value of 25 give 40 × 0.25 = 10 acorns.
                GameManager.instance.acornLevelCollected = Mathf.FloorToInt(GameManager.instance.enemiesAmount * (DataManager.dropDataList[2][0] * 0.01f));
            }

            // objectListTable maps an object kind to lists of transforms grouped by type.
            // npcControllerTable maps each transform to its controller. The key check covers a
            // level with no enemies of that kind.
            if (GameManager.instance.objectListTable.ContainsKey((int)objectKinds.enemy)) {
                foreach (KeyValuePair<int, List<Transform>> enemiesOfType in GameManager.instance.objectListTable[(int)objectKinds.enemy]) {
                    for (int i = 0; i < enemiesOfType.Value.Count; i++) {
                        npcController = GameManager.instance.npcControllerTable[enemiesOfType.Value[i]];
                        if (npcController.actionState != NpcController.actionStates.dead) {
                            // Parachuting jacks still above their ground height are left in their
                            // current action.
                            if (npcController.objectType == objectTypes.jackParachute && npcController.thisTransform.position.y > npcController.enemyController.thisGroundPosY) {
                                continue;
                            }
                            // Pending invokes are stopped so that queued actions cannot pull the
                            // unit out of idle after the win. ForceDefeat leaves them running.
                            npcController.StopAllInvokes();
                            npcController.NewActionState(NpcController.actionStates.idle);
                        }
                    }
                }
            }

            if (GameManager.instance.objectListTable.ContainsKey((int)objectKinds.unit)) {
                foreach (KeyValuePair<int, List<Transform>> unitsOfType in GameManager.instance.objectListTable[(int)objectKinds.unit]) {
                    for (int i = 0; i < unitsOfType.Value.Count; i++) {
                        npcController = GameManager.instance.npcControllerTable[unitsOfType.Value[i]];
                        if (npcController.actionState != NpcController.actionStates.dead) {
                            npcController.NewActionState(NpcController.actionStates.cheer);
                        }
                    }
                }
            }

            // On level 0 a forced win still shows the defeat UI.
            if (GameManager.level == 0) {
                StartCoroutine(DefeatUI());
            } else {
                StartCoroutine(VictoryUI());
            }
        }
    }

    /// <summary>
    /// This is a debug-only forced loss. It freezes and cheers NPCs the same way ForceVictory does,
    /// but sets no kills or acorns.
    /// </summary>
    internal void ForceDefeat() {
        // Uses the same guards as ForceVictory: debug mode only, and never after the level has
        // finished.
        if (Loader.debugMode && GameManager.instance.gameState != gameStates.finished) {
            if (GameManager.instance.objectListTable.ContainsKey((int)objectKinds.enemy)) {
                foreach (KeyValuePair<int, List<Transform>> enemiesOfType in GameManager.instance.objectListTable[(int)objectKinds.enemy]) {
                    for (int i = 0; i < enemiesOfType.Value.Count; i++) {
                        npcController = GameManager.instance.npcControllerTable[enemiesOfType.Value[i]];
                        if (npcController.actionState != NpcController.actionStates.dead) {
                            if (npcController.objectType == objectTypes.jackParachute && npcController.thisTransform.position.y > npcController.enemyController.thisGroundPosY) {
                                continue;
                            }
                            npcController.NewActionState(NpcController.actionStates.idle);
                        }
                    }
                }
            }

            if (GameManager.instance.objectListTable.ContainsKey((int)objectKinds.unit)) {
                foreach (KeyValuePair<int, List<Transform>> unitsOfType in GameManager.instance.objectListTable[(int)objectKinds.unit]) {
                    for (int i = 0; i < unitsOfType.Value.Count; i++) {
                        npcController = GameManager.instance.npcControllerTable[unitsOfType.Value[i]];
                        if (npcController.actionState != NpcController.actionStates.dead) {
                            npcController.NewActionState(NpcController.actionStates.cheer);
                        }
                    }
                }
            }

            // There is no level 0 special case here, so every forced loss ends in DefeatUI.
            StartCoroutine(DefeatUI());
        }
    }

    /// <summary>
    /// Sets up the main menu with input off. It resets the loading fade, runs the date checks,
    /// scales and shifts elements for the camera offsets, and prepares settings. The intro
    /// coroutine then turns the buttons back on.
    /// </summary>
    void MainMenuUI() {
        buttonLayer = (int)layerTypes.noButtons;
        // sharedMaterial is the asset used by every renderer that shares it, so a fade value left
        // by an earlier scene carries over. It is reset to 1 before the intro calls
        // ToggleLoadingScreen.
        if (PrefabManager.instance.loadingScreen.renderer.sharedMaterial.GetFloat("_Fade") != 1) {
            PrefabManager.instance.loadingScreen.renderer.sharedMaterial.SetFloat("_Fade", 1);
        }
        DataManager.instance.CheckDate();
        DataManager.instance.dbADateCheck();

        if (cameraHOffset > cameraVOffset) {
            // The credits grow with the smaller offset. With cameraVOffset 2.5: 7.5 / 10 = 0.75,
            // so the scale is 1 + 0.25 = 1.25. A zero offset keeps the scale at 1.
            PrefabManager.instance.credits.localScale = new Vector3(1 + (1 - 7.5f / (7.5f + cameraVOffset)), 1 + (1 - 7.5f / (7.5f + cameraVOffset)), 1);
        } else {
            PrefabManager.instance.credits.localScale = new Vector3(1 + (1 - 5 / (5 + cameraHOffset)), 1 + (1 - 5 / (5 + cameraHOffset)), 1);
        }

        if (DataManager.language != languages.cn) {
            // The save slot window is moved down 10 units and its animation sampled there.
            // MainMenuUIRoutine adds the 10 units back after 0.05 s.
            PrefabManager.instance.saveSlotWindow.position = new Vector3(PrefabManager.instance.saveSlotWindow.position.x, PrefabManager.instance.saveSlotWindow.position.y - 10, PrefabManager.instance.saveSlotWindow.position.z);
            PrefabManager.instance.saveSlotWindow.animation.Sample();

            // The social prompt appears only while both settings are 0. It is shifted by
            // cameraHOffset, moved onto the UI layer so it renders and can be hit, and two of its
            // text lines are hidden.
            if (DataManager.settings["facebookQuestion"] == 0 && DataManager.settings["facebook"] == 0) {
                if (this.cameraHOffset != 0 || this.cameraVOffset != 0) {
                    PrefabManager.instance.facebookQuestion.position = new Vector2(PrefabManager.instance.facebookQuestion.position.x + this.cameraHOffset, PrefabManager.instance.facebookQuestion.position.y);
                }
                GameManager.SetLayer(PrefabManager.instance.facebookQuestion, (int)layerTypes.UI);
                PrefabManager.instance.facebookQuestionText2.gameObject.layer = (int)layerTypes.hidden;
                PrefabManager.instance.facebookQuestionText3.gameObject.layer = (int)layerTypes.hidden;
                askedFacebookQuestion = true;
            }
            ShowMessageBubble();
        }

        if (cameraHOffset != 0 || cameraVOffset != 0) {
            if (cameraHOffset > 0 || cameraVOffset > 0) {
                // The background scale is 1 + 2H / sWidth + 0.1, using only the horizontal offset.
                // For example, H = 1 and sWidth = 10 give 1.3. Its y drops by the vertical offset,
                // clamped to the range 0.5 to 2.
                PrefabManager.instance.mainMenuBG.localScale = new Vector2(1 + cameraHOffset * 2 / sWidth + 0.1f, 1 + cameraHOffset * 2 / sWidth + 0.1f);
                PrefabManager.instance.mainMenuBG.position = new Vector2(0, Mathf.Clamp(PrefabManager.instance.mainMenuBG.position.y - cameraVOffset, 0.5f, 2));
            }

            // The bars move out by the vertical offset. Edge buttons move by minus or plus the
            // horizontal offset, so each group stays at its own screen edge.
            PrefabManager.instance.mainMenuTopBar.position = new Vector2(0, cameraVOffset);
            PrefabManager.instance.mainMenuBottomBar.position = new Vector2(0, -cameraVOffset);
            PrefabManager.instance.settingsButton.localPosition = new Vector2(PrefabManager.instance.settingsButton.localPosition.x - cameraHOffset, PrefabManager.instance.settingsButton.localPosition.y);
            if (DataManager.language != languages.cn) {
                PrefabManager.instance.facebookButton.localPosition = new Vector2(PrefabManager.instance.facebookButton.localPosition.x + cameraHOffset, PrefabManager.instance.facebookButton.localPosition.y);
                PrefabManager.instance.twitterButton.localPosition = new Vector2(PrefabManager.instance.twitterButton.localPosition.x + cameraHOffset, PrefabManager.instance.twitterButton.localPosition.y);
                PrefabManager.instance.mailFeedbackButton.localPosition = new Vector2(PrefabManager.instance.mailFeedbackButton.localPosition.x - cameraHOffset, PrefabManager.instance.mailFeedbackButton.localPosition.y);

                // Store buttons may be absent, so each one is null-checked before it is moved.
                if (PrefabManager.instance.googlePlayButton != null) {
                    PrefabManager.instance.googlePlayButton.localPosition = new Vector2(PrefabManager.instance.googlePlayButton.localPosition.x - cameraHOffset, PrefabManager.instance.googlePlayButton.localPosition.y);
                }
                if (PrefabManager.instance.googlePlayConnectButton != null) {
                    PrefabManager.instance.googlePlayConnectButton.localPosition = new Vector2(PrefabManager.instance.googlePlayConnectButton.localPosition.x - cameraHOffset, PrefabManager.instance.googlePlayConnectButton.localPosition.y);
                }

                if (PrefabManager.instance.amazonButton != null) {
                    PrefabManager.instance.amazonButton.localPosition = new Vector2(PrefabManager.instance.amazonButton.localPosition.x - cameraHOffset, PrefabManager.instance.amazonButton.localPosition.y);
                }
                if (PrefabManager.instance.amazonConnectButton != null) {
                    PrefabManager.instance.amazonConnectButton.localPosition = new Vector2(PrefabManager.instance.amazonConnectButton.localPosition.x - cameraHOffset, PrefabManager.instance.amazonConnectButton.localPosition.y);
                }
            }
        }

        // material, unlike sharedMaterial, gives this renderer its own copy, so the brown tint
        // affects only the title.
        PrefabManager.instance.saveSlotTitle.renderer.material.color = colorBrown;

        PrepareSettingsWindow();

        StartCoroutine(MainMenuUIRoutine());
    }

    /// <summary>
    /// Intro timeline: wait 0.05 s, restore the save slot position, wait 0.05 s, fade the loading
    /// screen, wait 0.3 s, show the banner, wait 0.15 s, then play the play button and wait for the
    /// clip's length.
    /// </summary>
    IEnumerator MainMenuUIRoutine() {
        yield return new WaitForSeconds(0.05f);

        PrefabManager.instance.saveSlotWindow.position = new Vector3(PrefabManager.instance.saveSlotWindow.position.x, PrefabManager.instance.saveSlotWindow.position.y + 10, PrefabManager.instance.saveSlotWindow.position.z);
        yield return new WaitForSeconds(0.05f);

        yield return StartCoroutine(ToggleLoadingScreen());
        yield return new WaitForSeconds(0.3f);

        PrefabManager.instance.mainMenuBanner.animation.Play("BannerShow");
        yield return new WaitForSeconds(0.15f);

        PrefabManager.instance.mainMenuPlayButton.animation.Play("PlayButtonShow");
        yield return new WaitForSeconds(PrefabManager.instance.mainMenuPlayButton.animation["PlayButtonShow"].length);

        // If a pop-up is open, buttonLayer stays at noButtons and input remains off until other
        // code changes it.
        if (!popUpShowing) {
            buttonLayer = (int)layerTypes.UI;
        }
    }

	/// <summary>
	/// Closes settings, covers the screen, swaps the menu bars and share button for the credits,
	/// then starts the reveal without waiting for it. Each ToggleLoadingScreen call flips the
	/// cover, so the calls must stay paired.
	/// </summary>
	internal IEnumerator ShowCredits() {
		yield return StartCoroutine(ToggleSmallWindow(PrefabManager.instance.settingsWindow));
		yield return StartCoroutine(ToggleLoadingScreen());

		PrefabManager.instance.facebookShare.gameObject.SetActive(false);
		PrefabManager.instance.mainMenuTopBar.gameObject.SetActive(false);
		PrefabManager.instance.mainMenuBottomBar.gameObject.SetActive(false);

		PrefabManager.instance.credits.gameObject.SetActive(true);

		StartCoroutine(instance.ToggleLoadingScreen());
	}

	/// <summary>
	/// Reverses ShowCredits behind the loading screen, again with one cover call and one reveal
	/// call.
	/// </summary>
	internal IEnumerator HideCredits() {
		yield return StartCoroutine(ToggleLoadingScreen());
		PrefabManager.instance.credits.gameObject.SetActive(false);

		PrefabManager.instance.facebookShare.gameObject.SetActive(true);
		PrefabManager.instance.mainMenuTopBar.gameObject.SetActive(true);
		PrefabManager.instance.mainMenuBottomBar.gameObject.SetActive(true);
		StartCoroutine(ToggleLoadingScreen());
	}

    /// <summary>
    /// Sets up the map menu. It resets the fade, starts music, places the bars, shifts edge
    /// controls and rescales the windows and their cameras. It then prepares every window, chooses
    /// a tutorial step or hint, and starts MapMenuUIRoutine.
    /// </summary>
    void MapMenuUI() {
        if (PrefabManager.instance.loadingScreen.renderer.sharedMaterial.GetFloat("_Fade") != 1) {
            PrefabManager.instance.loadingScreen.renderer.sharedMaterial.SetFloat("_Fade", 1);
        }
        DataManager.instance.CheckDate();

        AudioManager.instance.StartMusic();

        // The bar parents are placed at the stored topBarPos and bottomBarPos.
        PrefabManager.instance.mapMenuTopBar.parent.position = topBarPos;
        PrefabManager.instance.mapMenuBottomBar.parent.position = bottomBarPos;

        if (cameraHOffset != 0 || cameraVOffset != 0) {
            // One group of buttons and the tooltip parts move by minus the horizontal offset. The
            // counters, upgrade, endless, daily and shop controls move by plus it, so each group
            // follows its own edge.
            PrefabManager.instance.mapBackButton.transform.position = new Vector3(PrefabManager.instance.mapBackButton.transform.position.x - cameraHOffset, PrefabManager.instance.mapBackButton.transform.position.y, PrefabManager.instance.mapBackButton.transform.position.z);
            PrefabManager.instance.mapSettingsButton.transform.position = new Vector3(PrefabManager.instance.mapSettingsButton.transform.position.x - cameraHOffset, PrefabManager.instance.mapSettingsButton.transform.position.y, PrefabManager.instance.mapSettingsButton.transform.position.z);
            PrefabManager.instance.mapScoreButton.transform.position = new Vector3(PrefabManager.instance.mapScoreButton.transform.position.x - cameraHOffset, PrefabManager.instance.mapScoreButton.transform.position.y, PrefabManager.instance.mapScoreButton.transform.position.z);
            PrefabManager.instance.mapAchievementButton.transform.position = new Vector3(PrefabManager.instance.mapAchievementButton.transform.position.x - cameraHOffset, PrefabManager.instance.mapAchievementButton.transform.position.y, PrefabManager.instance.mapAchievementButton.transform.position.z);
            PrefabManager.instance.buyUnlockMapButton.transform.position = new Vector3(PrefabManager.instance.buyUnlockMapButton.transform.position.x - cameraHOffset, PrefabManager.instance.buyUnlockMapButton.transform.position.y, PrefabManager.instance.buyUnlockMapButton.transform.position.z);

            PrefabManager.instance.mapLeafAmount.transform.parent.position = new Vector3(PrefabManager.instance.mapLeafAmount.transform.parent.position.x + cameraHOffset, PrefabManager.instance.mapLeafAmount.transform.parent.position.y, PrefabManager.instance.mapLeafAmount.transform.parent.position.z);
            PrefabManager.instance.mapAcornAmount.transform.parent.position = new Vector3(PrefabManager.instance.mapAcornAmount.transform.parent.position.x + cameraHOffset, PrefabManager.instance.mapAcornAmount.transform.parent.position.y, PrefabManager.instance.mapAcornAmount.transform.parent.position.z);
            PrefabManager.instance.mapUpgradeButton.transform.position = new Vector3(PrefabManager.instance.mapUpgradeButton.transform.position.x + cameraHOffset, PrefabManager.instance.mapUpgradeButton.transform.position.y, PrefabManager.instance.mapUpgradeButton.transform.position.z);
            PrefabManager.instance.mapEndlessButton.transform.position = new Vector3(PrefabManager.instance.mapEndlessButton.transform.position.x + cameraHOffset, PrefabManager.instance.mapEndlessButton.transform.position.y, PrefabManager.instance.mapEndlessButton.transform.position.z);
            PrefabManager.instance.dailyWindowButton.transform.position = new Vector3(PrefabManager.instance.dailyWindowButton.transform.position.x + cameraHOffset, PrefabManager.instance.dailyWindowButton.transform.position.y, PrefabManager.instance.dailyWindowButton.transform.position.z);
            PrefabManager.instance.mapShopButton.transform.position = new Vector3(PrefabManager.instance.mapShopButton.transform.position.x + cameraHOffset, PrefabManager.instance.mapShopButton.transform.position.y, PrefabManager.instance.mapShopButton.transform.position.z);

            PrefabManager.instance.tooltipHead.localPosition = new Vector3(PrefabManager.instance.tooltipHead.localPosition.x - cameraHOffset, PrefabManager.instance.tooltipHead.localPosition.y, PrefabManager.instance.tooltipHead.localPosition.z);
            PrefabManager.instance.tooltipCap.localPosition = new Vector3(PrefabManager.instance.tooltipCap.localPosition.x - cameraHOffset, PrefabManager.instance.tooltipCap.localPosition.y, PrefabManager.instance.tooltipCap.localPosition.z);
            PrefabManager.instance.tooltipText.transform.localPosition = new Vector3(PrefabManager.instance.tooltipText.transform.localPosition.x - cameraHOffset, PrefabManager.instance.tooltipText.transform.localPosition.y, PrefabManager.instance.tooltipText.transform.localPosition.z);

            // The window camera copies this camera's orthographic size before the windows are
            // scaled.
            PrefabManager.instance.sCamera.orthographicSize = thisTransform.camera.orthographicSize;
            if (cameraHOffset > cameraVOffset) {
                // Same scale formula as the credits: the vertical offset drives it when the
                // horizontal one is larger, otherwise the horizontal offset does.
                PrefabManager.instance.sWindow.localScale = new Vector3(1 + (1 - 7.5f / (7.5f + cameraVOffset)), 1 + (1 - 7.5f / (7.5f + cameraVOffset)), 1);
                PrefabManager.instance.dailyWindow.localScale = new Vector3(1 + (1 - 7.5f / (7.5f + cameraVOffset)), 1 + (1 - 7.5f / (7.5f + cameraVOffset)), 1);
                PrefabManager.instance.aWindow.localScale = new Vector3(1 + (1 - 7.5f / (7.5f + cameraVOffset)), 1 + (1 - 7.5f / (7.5f + cameraVOffset)), 1);
            } else {
                PrefabManager.instance.sWindow.localScale = new Vector3(1 + (1 - 5 / (5 + cameraHOffset)), 1 + (1 - 5 / (5 + cameraHOffset)), 1);
                PrefabManager.instance.dailyWindow.localScale = new Vector3(1 + (1 - 5 / (5 + cameraHOffset)), 1 + (1 - 5 / (5 + cameraHOffset)), 1);
                PrefabManager.instance.aWindow.localScale = new Vector3(1 + (1 - 5 / (5 + cameraHOffset)), 1 + (1 - 5 / (5 + cameraHOffset)), 1);
            }

            if (PrefabManager.instance.sCamera != null) {
                // The window camera's viewport is limited to the scaled window's inner width, x =
                // ±(7.5 × scale − 0.34). At scale 1 that runs from −7.16 to 7.16 world units,
                // converted to viewport x.
                Vector3 clampMin = thisTransform.camera.WorldToViewportPoint(new Vector3(-7.5f * PrefabManager.instance.sWindow.localScale.x + 0.34f, 0, 0));
                Vector3 clampMax = thisTransform.camera.WorldToViewportPoint(new Vector3(7.5f * PrefabManager.instance.sWindow.localScale.x - 0.34f, 0, 0));
                PrefabManager.instance.sCamera.rect = new Rect(clampMin.x, 0, clampMax.x - clampMin.x, 1);
            }
            if (PrefabManager.instance.aCamera != null) {
                // The bottom of the second camera's viewport is raised to the scaled window's
                // lower edge, y = −4.6 × scale, and its height is cut by the same amount. Its
                // orthographic size is multiplied by the scale on every run of this method.
                Vector3 clampMin = thisTransform.camera.WorldToViewportPoint(new Vector3(0, -4.6f * PrefabManager.instance.aWindow.localScale.y, 0));
                PrefabManager.instance.aCamera.rect = new Rect(0, clampMin.y, 1, PrefabManager.instance.aCamera.rect.height - clampMin.y);
                PrefabManager.instance.aCamera.orthographicSize *= PrefabManager.instance.aWindow.localScale.y;
            }
        }

        PrepareDailyWindow();
        PrepareMap();
        PrepareSettingsWindow();
        CreateUpgradeWindow();
        PrepareDBWindow();
        AchievementManager.CheckAllAStatus();
        PrepareAWindow();
        UpdateAcornFieldsAmount();

        // Sound effects are unmuted when the setting is on but the first source is still muted.
        if (DataManager.settings["sfx"] == 1 && AudioManager.instance.thisAudioSources.Length > 0 && AudioManager.instance.thisAudioSources[0].mute) {
            AudioManager.instance.MuteSfx(false);
        }

        GameManager.PreSampleAnimation(PrefabManager.instance.mapAxe.animation);

        // Started by name, so StopCoroutine("DragMap") can end it.
        StartCoroutine("DragMap");

        // A nonzero mapTutorial resumes that tutorial step. With goToMarket set, hints and pop-ups
        // are skipped because MapMenuUIRoutine opens the shop instead.
        if (DataManager.mapTutorial == 0) {
            if (!DataManager.goToMarket) {
                // The survival tutorial is shown once, only before any endless score exists, and
                // only after level 16 is cleared or the endless unlock is owned.
                if (DataManager.tooltipStatus[24] == 0 && DataManager.endlessTimeScore == 0 &&
                    (DataManager.levelDataList[16]["status"] == 1 || DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, (int)objectTypes.endlessUnlock)]["lv"] > 0)) {
                    MapTutorialButtons(5);
                    survivalTutorial = true;
                } else {
                    // popUpShowing is set under the same daily-award conditions MapMenuUIRoutine
                    // uses to open the claim window. The routine then waits for it to clear.
                    if (DataManager.fromMainMenu && DataManager.dailyAwardIndex < 31 && DataManager.instance.dbADateCheck()) {
                        popUpShowing = true;
                    }

                    if (DataManager.language != languages.cn) {
                        ShowSaleIcons();
                    }

                    if (DataManager.levelDataList[1]["status"] == 0) {
                        // The start hint is parented to the map at a fixed offset, so it scrolls
                        // along with the map.
                        Transform newTooltipHere = (Transform)Instantiate(PrefabManager.instance.tooltipStartHere, new Vector3(PrefabManager.instance.map.position.x - 9.64f, PrefabManager.instance.map.position.y - 4.1f, PrefabManager.instance.map.position.z - 0.2f), Quaternion.identity);
                        newTooltipHere.parent = PrefabManager.instance.map;
                    } else if (DataManager.levelDataList[2]["status"] == 0) {
                        ShowContinueHere();
                    } else if (DataManager.levelDataList[2]["status"] == 1 && !popUpShowing && DataManager.language == languages.en && !DataManager.goToMarket && !tooltipShowing) {
                        // The pop-up check runs only for English, with level 2 cleared, level 3 or
                        // 6 cleared, and no pop-up or tooltip already showing.
                        if (DataManager.levelDataList[3]["status"] == 1 || DataManager.levelDataList[6]["status"] == 1) {
                            CheckPopUp();
                        }
                    }
                }
            }
        } else {
            MapTutorialButtons(DataManager.mapTutorial);
        }

        StartCoroutine(MapMenuUIRoutine());
    }

    /// <summary>
    /// Waits 0.5 s, opens the shop or the daily claim window, reveals the screen, and waits for
    /// pop-ups before showing the bars.
    /// </summary>
    IEnumerator MapMenuUIRoutine() {
        yield return new WaitForSeconds(0.5f);

        if (DataManager.goToMarket) {
            // The market path ends here, so this routine never reveals the loading screen or calls
            // MapMenuShow.
            ToggleSWindow(Scat.a, -1, false, true);
            yield break;
        } else if (DataManager.fromMainMenu && DataManager.mapTutorial == 0 && !DataManager.goToMarket && DataManager.dailyAwardIndex < 31 && DataManager.instance.dbADateCheck()) {
            ToggleDailyClaimWindow(true);
        }
        yield return StartCoroutine(ToggleLoadingScreen());
        // Polls every 0.2 s, so the bars appear only after the pop-up has closed.
        while (popUpShowing) {
            yield return new WaitForSeconds(0.2f);
        }
        yield return new WaitForSeconds(0.2f);
        // The bars are skipped if any window is still open.
        if (!sWindowOpen && !upgradeWindowOpen && !dailyWindowOpen) {
            MapMenuShow();
        }
    }

    /// <summary>
    /// Plays the bar animations, then shows the survival tooltip or a hint. During an unfinished
    /// map tutorial it shows that step's tooltip instead.
    /// </summary>
    void MapMenuShow() {
        PrefabManager.instance.mapMenuTopBar.animation.Play("TopBarShow");
        PrefabManager.instance.mapMenuBottomBar.animation.Play("BottomBarShow");
        if (DataManager.mapTutorial == 0 || DataManager.levelDataList[2]["status"] == 1) {
            if (survivalTutorial) {
                NewTooltip(24, false);
            }
            if (!tooltipShowing) {
                levelAllAmount = level25Amount + level50Amount + level75Amount + level100Amount;
                // Tooltip 22 is shown when any listed group of level counts reaches its share of
                // the total and the total exceeds that group's minimum.
                if (level25Amount / levelAllAmount >= 0.30f && levelAllAmount > 6 ||
                    level50Amount / levelAllAmount >= 0.35f && levelAllAmount > 10 ||
                    level75Amount / levelAllAmount >= 0.40f && levelAllAmount > 30 ||
                    (level25Amount + level50Amount) / levelAllAmount >= 0.35 && levelAllAmount > 10 ||
                    (level25Amount + level75Amount) / levelAllAmount >= 0.35f && levelAllAmount > 15 ||
                    (level25Amount + level50Amount + level75Amount) / levelAllAmount >= 0.40f && levelAllAmount > 10 ||
                    (level50Amount + level75Amount) / levelAllAmount >= 0.40f && levelAllAmount > 20) {
                    NewTooltip(22, false);
                }
            }
        } else {
            MapTutorialTooltip(DataManager.mapTutorial);
        }
    }

    /// <summary>
    /// Turns input off, hides the tooltip and bars, waits 0.5 s for the hide animations, then loads
    /// the main menu from GameManager.
    /// </summary>
    internal IEnumerator MapMenuBack() {
        buttonLayer = (int)layerTypes.noButtons;
        HideTooltip();
        PrefabManager.instance.mapMenuTopBar.animation.Play("TopBarHide");
        PrefabManager.instance.mapMenuBottomBar.animation.Play("BottomBarHide");
        yield return new WaitForSeconds(0.5f);
        GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MainMenu"));
    }
}
