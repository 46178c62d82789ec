/*
 * Builds and runs the in-level interface: the top and bottom bars, health bar, pause button,
 * action and consume buttons, and the pause, quit and tooltip windows. LevelUIRoutine drives the
 * start of a level. After the loading screen it may show the power-up tooltip and a four-step
 * countdown, then starts music and the level run, plays the bars' show animations, and calls
 * LevelUIShow to reveal buttons and start input and the repeating checks. PreparePowerUpSelect
 * sets powerUpAvailable, which decides whether the countdown runs at all. The pause and quit
 * windows share Time.timeScale, buttonLayer and the fade screen, and each saves the earlier values
 * so it can restore them on close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GuiManager : MonoBehaviour
{
    /// <summary>
    /// Runs as a coroutine, so each yield hands control back to Unity and the steps run across
    /// several frames. Level 1 is never passed to RunLevel here, and tooltip 36 appears only if it
    /// is unseen and either this is level 1 or tooltips are switched on.
    /// </summary>
    IEnumerator LevelUIRoutine()
    {
        // Waits half a second before the camera begins following. The string form of
        // StartCoroutine lets FollowTarget be stopped later by name.
        yield return new WaitForSeconds(0.5f);
        CameraController.instance.StartCoroutine("FollowTarget");
        // Yielding on the nested coroutine holds everything below until the loading screen toggle
        // has fully finished.
        yield return StartCoroutine(ToggleLoadingScreen());
        if(powerUpAvailable)
        {
            if(!tooltipShowing && DataManager.tooltipStatus[36] == 0 && (GameManager.level == 1 || DataManager.settings["tooltip"] == 1))
            {
                NewTooltip(36);
                // Clears newTouch so that the loop below needs a fresh touch after the tooltip
                // appears. Without this, a touch registered earlier would close the tooltip at
                // once.
                newTouch = false;
                while(!newTouch)
                {
                    // Polls every 0.1 seconds until newTouch becomes true elsewhere, then hides
                    // the tooltip.
                    yield return new WaitForSeconds(0.1f);
                }
                HideTooltip();
            }
            // The countdown reads indices 0 to 3, so it needs at least four timer entries. Each
            // step puts one element on the UI layer, plays the sound and the shared parent
            // animation, waits 1 second and hides that element again, which takes 4 seconds in
            // total.
            if(PrefabManager.instance.powerUpTimer.Length > 3)
            {
                PrefabManager.instance.powerUpTimer[0].gameObject.layer = (int)layerTypes.UI;
                AudioManager.instance.PlayCollection(audioTypes.waveMessage);
                PrefabManager.instance.powerUpTimer[0].parent.animation.Play();
                yield return new WaitForSeconds(1f);
                PrefabManager.instance.powerUpTimer[0].gameObject.layer = (int)layerTypes.hidden;
                PrefabManager.instance.powerUpTimer[1].gameObject.layer = (int)layerTypes.UI;
                AudioManager.instance.PlayCollection(audioTypes.waveMessage);
                PrefabManager.instance.powerUpTimer[0].parent.animation.Play();
                yield return new WaitForSeconds(1f);
                PrefabManager.instance.powerUpTimer[1].gameObject.layer = (int)layerTypes.hidden;
                PrefabManager.instance.powerUpTimer[2].gameObject.layer = (int)layerTypes.UI;
                AudioManager.instance.PlayCollection(audioTypes.waveMessage);
                PrefabManager.instance.powerUpTimer[0].parent.animation.Play();
                yield return new WaitForSeconds(1f);
                PrefabManager.instance.powerUpTimer[2].gameObject.layer = (int)layerTypes.hidden;
                PrefabManager.instance.powerUpTimer[3].gameObject.layer = (int)layerTypes.UI;
                AudioManager.instance.PlayCollection(audioTypes.waveMessage);
                PrefabManager.instance.powerUpTimer[0].parent.animation.Play();
                yield return new WaitForSeconds(1f);
                PrefabManager.instance.powerUpTimer[3].gameObject.layer = (int)layerTypes.hidden;
                // Hides the whole group three parents up, the same transform that
                // PreparePowerUpSelect put on the UI layer.
                GameManager.SetLayer(PrefabManager.instance.powerUpTimer[0].parent.parent.parent, (int)layerTypes.hidden);
                if(PrefabManager.instance.fadeScreen != null)
                {
                    // Undoes the 0.2 fade that PreparePowerUpSelect set for the selection screen.
                    PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", 0f);
                    PrefabManager.instance.fadeScreen.gameObject.layer = (int)layerTypes.hidden;
                }
                SetPowerUpIcons();
                GameManager.instance.PowerUpsActivate();
            }
        }
        // StopCoroutine with a string stops only coroutines that were started with that same name.
        StopCoroutine("DetectTouch");
        if(DataManager.settings["music"] == 1)
        {
            AudioManager.instance.LevelMusic();
        }
        // True for level 0 and for every level above 1, so level 1 alone does not start RunLevel
        // from here.
        if(GameManager.level == 0 || GameManager.level > 1)
        {
            GameManager.instance.StartCoroutine(GameManager.instance.RunLevel());
        }
        if(levelBottomBar != null)
        {
            levelBottomBar.animation.Play("BottomBarShow");
        }
        levelTopBar.animation.Play("TopBarShow");
        // Waits for the full length of the show animation so that levelStart is stamped after the
        // bars have arrived.
        yield return new WaitForSeconds(levelTopBar.animation["TopBarShow"].length);
        GameManager.instance.levelStart = Time.time;
        // Track
        TrackManager.Track(trackEventNames.levelEnter);
        LevelUIShow();
    }

    /// <summary>
    /// Shows the consume buttons, freezes the bar animations, starts the level mode that fits, and
    /// begins input and the periodic checks. Level 1 gets a tutorial step chosen by tutorialLevel:
    /// 0 shows tooltip 0, 1 shows tooltip 33, and 2 starts SpawnFoodTutorial on the tree stored in
    /// levelTreeList[1]. Every other level starts banana spawning. Level 0 runs the endless timer,
    /// and any other level runs the normal timer only when one was created.
    /// </summary>
    void LevelUIShow()
    {
        foreach(ButtonController button in consumeButtons)
        {
            GameManager.SetLayer(button.transform, (int)layerTypes.UI);
        }
        if(levelBottomBar != null)
        {
            // Disabling the Animation component stops it from updating, so each bar stays where
            // its show animation left it.
            levelBottomBar.animation.enabled = false;
        }
        levelTopBar.animation.enabled = false;
        if(GameManager.level != 1)
        {
            GameManager.instance.StartBananaSpawn();
            if(GameManager.level == 0)
            {
                RunEndlessTimer();
            }
            else if(timer != null)
            {
                RunTimer();
            }
            // Tooltip 38 appears only when at least one consume button was built and the tooltip
            // is unseen and nothing else is showing.
            if(consumeButtons.Count > 0 && !tooltipShowing && DataManager.tooltipStatus[38] == 0)
            {
                NewTooltip(38);
            }
        }
        else
        {
            if(DataManager.tutorialLevel == 0)
            {
                NewTooltip(0);
            }
            else if(DataManager.tutorialLevel == 1)
            {
                NewTooltip(33);
            }
            else if(DataManager.tutorialLevel == 2 && GameManager.instance.levelTreeList[1] != null &&
            GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[1]] != null)
            {
                GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[1]].StartCoroutine(GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[1]].SpawnFoodTutorial());
            }
        }
        // The input coroutine follows the swipe setting. It is started by name so that
        // StopCoroutine("...") with the same name can end it.
        if(DataManager.swipeControl)
        {
            StartCoroutine("DetectTouchLevelSwipe");
        }
        else
        {
            StartCoroutine("DetectTouchLevel");
        }
        GameManager.instance.StartCoroutine(GameManager.instance.CustomUpdate());
        // Each of these four checks first runs after 0.01 seconds and then every 0.1 seconds on
        // GameManager, until it is cancelled there.
        GameManager.instance.InvokeRepeating("TooltipTrunkRight", 0.01f, 0.1f);
        GameManager.instance.InvokeRepeating("TooltipTrunkLeft", 0.01f, 0.1f);
        GameManager.instance.InvokeRepeating("TooltipFightRight", 0.01f, 0.1f);
        GameManager.instance.InvokeRepeating("TooltipFightLeft", 0.01f, 0.1f);
    }

    /// <summary>
    /// Turns on the power-up selection only when at least one of the magnet, burger, pepper or time
    /// items has an amount above zero. Each slot is found through IndexOfInt on inventoryList. The
    /// group three parents up is shown and the group two parents up is hidden. If tooltip 36 has
    /// already been seen, the second text turns black. If it is unseen, both texts are hidden. The
    /// fade screen is then shown at 0.2.
    /// </summary>
    void PreparePowerUpSelect()
    {
        if(PrefabManager.instance.powerUpTimer[0] != null)
        {
            if(DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryMagnet)]["amount"] > 0 || DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryBurger)]["amount"] > 0 || DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryPepper)]["amount"] > 0 || DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryTime)]["amount"] > 0)
            {
                powerUpAvailable = true;
                GameManager.SetLayer(PrefabManager.instance.powerUpTimer[0].parent.parent.parent, (int)layerTypes.UI);
                GameManager.SetLayer(PrefabManager.instance.powerUpTimer[0].parent.parent, (int)layerTypes.hidden);
                if(DataManager.tooltipStatus[36] != 0)
                {
                    if(PrefabManager.instance.powerUpText2 != null)
                    {
                        PrefabManager.instance.powerUpText2.renderer.material.color = colorBlack;
                    }
                }
                else
                {
                    if(PrefabManager.instance.powerUpText1 != null)
                    {
                        PrefabManager.instance.powerUpText1.gameObject.layer= (int)layerTypes.hidden;
                    }
                    if(PrefabManager.instance.powerUpText2 != null)
                    {
                        PrefabManager.instance.powerUpText2.gameObject.layer= (int)layerTypes.hidden;
                    }
                }
                if(PrefabManager.instance.fadeScreen != null)
                {
                    PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", 0.2f);
                    PrefabManager.instance.fadeScreen.gameObject.layer = (int)layerTypes.UI;
                }
            }
        }
    }

    /// <summary>
    /// Places one icon for each entry in powerUpIcons to the right of the health bar, 0.36 above
    /// it. Icons start 1.76 along x and step 0.48 each time, so three icons sit at +1.76, +2.24 and
    /// +2.72. Each copy is scaled to half its x and y size with z set to 1. It is then parented to
    /// the health bar, and setting the parent keeps its world position.
    /// </summary>
    void SetPowerUpIcons()
    {
        float posx = 1.76f;
        for(int i = 0; i < powerUpIcons.Count; i++)
        {
            Transform newItem = (Transform)Instantiate(powerUpIcons[i], new Vector3(playerHpBar.position.x + posx, playerHpBar.position.y + 0.36f, playerHpBar.position.z), Quaternion.identity);
            newItem.localScale = new Vector3(newItem.localScale.x * 0.5f, newItem.localScale.y * 0.5f, 1f);
            newItem.gameObject.layer = (int)layerTypes.UI;
            newItem.parent = playerHpBar;
            posx += 0.48f;
        }
    }

    /// <summary>
    /// When DataManager.update is set, newVersion is shown if it is not already on the UI layer.
    /// facebookShare is hidden first if it is visible, so the two never show together.
    /// </summary>
    internal void ShowMessageBubble()
    {
        if(DataManager.update)
        {
            if(PrefabManager.instance.newVersion != null && PrefabManager.instance.newVersion.gameObject.layer != (int)layerTypes.UI)
            {
                if(PrefabManager.instance.facebookShare != null && PrefabManager.instance.facebookShare.gameObject.layer == (int)layerTypes.UI)
                {
                    GameManager.SetLayer(PrefabManager.instance.facebookShare, (int)layerTypes.hidden);
                }
                GameManager.SetLayer(PrefabManager.instance.newVersion, (int)layerTypes.UI);
            }
        }
        else if(PrefabManager.instance.facebookShare != null && PrefabManager.instance.facebookQuestion != null && PrefabManager.instance.facebookQuestion.gameObject.layer != (int)layerTypes.UI && DataManager.settings["facebookShare"] == 0)
        {
            // Reached only without an update flag. It needs facebookQuestion not on the UI layer
            // and the facebookShare setting still at 0.
            GameManager.SetLayer(PrefabManager.instance.facebookShare, (int)layerTypes.UI);
        }
    }

    internal void ShowSaleIcons()
    {
        // Sale icons show only while the shop button is on layer 25 and a sale is active; a sale
        // value of 6 marks every item of category Scat.a, while other values mark only the item
        // whose position in SManager.sList plus one equals the sale value.
        if(PrefabManager.instance.mapShopButton.gameObject.layer == (int)layerTypes.UI && SManager.sale > 0)
        {
            if(PrefabManager.instance.saleButtonIcon != null)
            {
                PrefabManager.instance.saleButtonIcon.gameObject.SetActive(true);
            }
            if(PrefabManager.instance.saleIcon != null)
            {
                PrefabManager.instance.saleIcon.gameObject.layer = 26;
            }
            for(int i = 0; i < sItemList.Count; i++)
            {
                if(sItemList[i].sCat == Scat.a)
                {
                    if(SManager.sale == 6 || GameManager.IndexOfInt(SManager.sList, (int)sItemList[i].objectType) + 1 == SManager.sale)
                    {
                        if(sItemList[i].saleIcon != null)
                        {
                            sItemList[i].saleIcon.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cancels pending Invoke calls and coroutines on every button in both tables. This affects
    /// only behaviour running on those ButtonController components themselves.
    /// </summary>
    void StopAllButtonInvokes()
    {
        foreach(KeyValuePair<int, ButtonController> entry in selectedUnitButtonTable)
        {
            entry.Value.CancelInvoke();
            entry.Value.StopAllCoroutines();
        }
        foreach(KeyValuePair<int, ButtonController> entry in selectedActionButtonTable)
        {
            entry.Value.CancelInvoke();
            entry.Value.StopAllCoroutines();
        }
    }

    void PrepareSettingsWindow()
    {
        // Sets colours on the materials of the title and text renderers.
        PrefabManager.instance.settingsTitle.transform.renderer.material.color = colorBrown;
        PrefabManager.instance.settingsText.transform.renderer.material.color = colorMilk;
    }

    void PrepareDBWindow()
    {
        PrefabManager.instance.dailyTitle.renderer.material.color = colorBrown;
        // The title is coloured before DBCheck runs.
        DataManager.instance.DBCheck();
    }

    /// <summary>
    /// The container sits at topBarPos under this transform, and the bar clone keeps the prefab's
    /// position before it is parented. Both buttons are moved inward by half their x scale: back
    /// moves right and continue moves left. For example, a scale x of 2 moves back by +1.
    /// topBarContainer is shared with CreateLevelTopBar, so whichever runs last holds the field.
    /// </summary>
    void CreateSelectTopBar()
    {
        topBarContainer = new GameObject("TopBarContainer").transform;
        topBarContainer.position = topBarPos;
        topBarContainer.parent = thisTransform;
        selectTopBar = (Transform)Instantiate(PrefabManager.instance.topBar, PrefabManager.instance.topBar.position, Quaternion.identity);
        selectTopBar.parent = topBarContainer;
        Transform selectBackButton = CreateGuiButton(buttonTypes.selectBack, TextManager.GetText("back"), selectBackButtonPos, selectTopBar);
        selectBackButton.position = new Vector3(selectBackButton.position.x + selectBackButton.localScale.x * 0.5f, selectBackButton.position.y, selectBackButton.position.z);
        selectContinueButton = CreateGuiButton(buttonTypes.selectContinue, TextManager.GetText("continue"), selectContinueButtonPos, selectTopBar);
        selectContinueButton.position = new Vector3(selectContinueButton.position.x - selectContinueButton.localScale.x * 0.5f, selectContinueButton.position.y, selectContinueButton.position.z);
    }

    /// <summary>
    /// Same container pattern as the top bar. bottomBarContainer is also reassigned by
    /// CreateLevelBottomBar.
    /// </summary>
    void CreateSelectBottomBar()
    {
        bottomBarContainer = new GameObject("BottomBarContainer").transform;
        bottomBarContainer.position = bottomBarPos;
        bottomBarContainer.parent = thisTransform;
        selectBottomBar = (Transform)Instantiate(PrefabManager.instance.bottomBar, PrefabManager.instance.bottomBar.position, Quaternion.identity);
        selectBottomBar.parent = bottomBarContainer;
    }

    /// <summary>
    /// Builds the in-level top bar and the parts tied to it. The health bar and pause button are
    /// placed from levelTopBar's y, so the bar must exist before them. The action bar is built on
    /// every level except level 1 while tutorialLevel is 0. Consume buttons skip level 1 entirely.
    /// </summary>
    void CreateLevelTopBar()
    {
        topBarContainer = new GameObject("TopBarContainer").transform;
        topBarContainer.position = topBarPos;
        topBarContainer.parent = thisTransform;
        levelTopBar = (Transform)Instantiate(PrefabManager.instance.topBar, PrefabManager.instance.topBar.position, Quaternion.identity);
        levelTopBar.parent = topBarContainer;
        CreatePlayerHpBar();
        CreatePauseButton();
        if(GameManager.level != 1 || GameManager.level == 1 && DataManager.tutorialLevel > 0)
        {      
            CreateActionBar();
        }
        if(GameManager.level != 1)
        {
            CreateConsumeButtons();
        }
        // ******************** TIMER STUFF ********************
        if((GameManager.level > 3 && GameManager.level != 6))
        {
            CreateTimer();
        }
        if(GameManager.level == 0)
        {
            CreateEndlessTimer();
        }
        // **************** END TIMER STUFF ********************
        if(Loader.debugMode && PrefabManager.instance.victoryButton != null && GameManager.level != 1)
        {
            PrefabManager.instance.victoryButton.transform.parent = levelTopBar;
            GameManager.SetLayer(PrefabManager.instance.victoryButton.transform, (int)layerTypes.UI);
            PrefabManager.instance.victoryButton.buttonActive = true;
        }
        else if(PrefabManager.instance.victoryButton != null)
        {
            GameManager.SetLayer(PrefabManager.instance.victoryButton.transform, (int)layerTypes.hidden);
            PrefabManager.instance.victoryButton.buttonActive = false;
        }
    }

    /// <summary>
    /// Builds the level bottom bar and its unit bar. levelBottomBar is null-checked elsewhere in
    /// this class because it may not have been built.
    /// </summary>
    void CreateLevelBottomBar()
    {
        bottomBarContainer = new GameObject("BottomBarContainer").transform;
        bottomBarContainer.position = bottomBarPos;
        bottomBarContainer.parent = thisTransform;
        levelBottomBar = (Transform)Instantiate(PrefabManager.instance.bottomBar, PrefabManager.instance.bottomBar.position, Quaternion.identity);
        levelBottomBar.parent = bottomBarContainer;
        CreateUnitBar();
    }

    /// <summary>
    /// Builds consume buttons only when actionBar exists, so on level 1, or whenever the action bar
    /// was not created, none are made. The melon button goes at x - 0.65. posx then grows by 1.33,
    /// so the mushroom button lands at x - 1.98, or at x - 0.65 when there is no melon button. Both
    /// sit 1.34 below the action bar.
    /// </summary>
    void CreateConsumeButtons()
    {
        if(actionBar != null)
        {
            ButtonController newButton = null;
            int index;
            int amount;
            float posx = 0.65f;
            if(PrefabManager.instance.consumeMelonButton != null)
            {
                index = GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryMelon);
                // The Length check keeps the lookup inside the array's upper end.
                if(DataManager.inventoryData.Length > index && DataManager.inventoryData[index] != null)
                {
                    amount = DataManager.inventoryData[index]["amount"];
                    if(amount > 0)
                    {
                        if(PrefabManager.instance.consumeMelonButton.textMesh != null)
                        {
                            // The count is written into the prefab before cloning so the clone
                            // copies it. It is clamped to the range 0 to 99, so 150 displays as 99
                            // while consumeAmount still stores 150.
                            PrefabManager.instance.consumeMelonButton.textMesh.text = Mathf.Clamp(amount, 0, 99).ToString();
                        }
                        newButton = (ButtonController)Instantiate(PrefabManager.instance.consumeMelonButton, new Vector3(actionBar.position.x - posx, actionBar.position.y - 1.34f, actionBar.position.z), Quaternion.identity);
                        newButton.transform.parent = actionBar;
                        newButton.consumeAmount = amount;
                        newButton.consumeIndex = index;
                        consumeButtons.Add(newButton);
                        posx += 1.33f;
                    }
                }
            }
            if(PrefabManager.instance.consumeMushroomButton != null)
            {
                index = GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryMushroom);
                if(DataManager.inventoryData.Length > index && DataManager.inventoryData[index] != null)
                {
                    amount = DataManager.inventoryData[index]["amount"];
                    if(amount > 0)
                    {
                        if(PrefabManager.instance.consumeMushroomButton.textMesh != null)
                        {
                            PrefabManager.instance.consumeMushroomButton.textMesh.text = Mathf.Clamp(amount, 0, 99).ToString();
                        }
                        newButton = (ButtonController)Instantiate(PrefabManager.instance.consumeMushroomButton, new Vector3(actionBar.position.x - posx, actionBar.position.y - 1.34f, actionBar.position.z), Quaternion.identity);
                        newButton.transform.parent = actionBar;
                        newButton.consumeAmount = amount;
                        newButton.consumeIndex = index;
                        consumeButtons.Add(newButton);
                    }
                }
            }
        }
    }

    /// <summary>
    /// x comes straight from playerHpBarPos, while y is offset from levelTopBar. The Vector2
    /// becomes a Vector3 with z set to 0.
    /// </summary>
    void CreatePlayerHpBar()
    {
        playerHpBar = (Transform)Instantiate(PrefabManager.instance.playerHpBar, new Vector2(playerHpBarPos.x, levelTopBar.position.y + playerHpBarPos.y), Quaternion.identity);
        playerHpBar.parent = levelTopBar;
    }

    /// <summary>
    /// The button is built at runtime. It gets a 1.4 by 1.4 collider so it can receive hits, a
    /// kinematic Rigidbody so physics forces never move it, and a ButtonController of type pause.
    /// </summary>
    void CreatePauseButton()
    {
        Transform pauseButton = (Transform)Instantiate(PrefabManager.instance.pauseButton, new Vector2(pauseButtonPos.x, levelTopBar.position.y + pauseButtonPos.y), Quaternion.identity);
        pauseButton.renderer.sharedMaterial = PrefabManager.instance.guiMaterialOpaque;
        pauseButton.gameObject.layer = (int)layerTypes.UI;
        pauseButton.parent = levelTopBar;
        BoxCollider newCollider = pauseButton.gameObject.AddComponent<BoxCollider>();
        newCollider.size = new Vector3(1.4f, 1.4f, 1f);
        Rigidbody newRigid = pauseButton.gameObject.AddComponent<Rigidbody>();
        newRigid.isKinematic = true;
        ButtonController newButton = pauseButton.gameObject.AddComponent<ButtonController>();
        newButton.buttonType = buttonTypes.pause;
    }

    /// <summary>
    /// Does nothing when the window is already in the requested state. This stops a repeated open
    /// from overwriting oldTimeScale with 0.
    /// </summary>
    internal void TogglePauseWindow(bool state)
    {
        if(PrefabManager.instance.pauseWindow.gameObject.activeSelf != state)
        {
            PrefabManager.instance.pauseWindow.gameObject.SetActive(state);
            if(state)
            {
                // While paused, buttonLayer is 26 and the fade is 0.5. All audio is muted and time
                // stops.
                buttonLayer = 26;
                PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", 0.5f);
                PrefabManager.instance.fadeScreen.gameObject.layer = (int)layerTypes.UI;
                AudioManager.instance.MuteMusic(true);
                AudioManager.instance.MuteLoopingSound(true);
                AudioManager.instance.MuteSfx(true);
                oldTimeScale = Time.timeScale;
                Time.timeScale = 0f;
            }
            else
            {
                Time.timeScale = 1f;
                AudioManager.instance.MuteMusic(false);
                AudioManager.instance.MuteLoopingSound(false);
                AudioManager.instance.MuteSfx(false);
                PrefabManager.instance.fadeScreen.gameObject.layer = (int)layerTypes.hidden;
                PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", 0f);
                buttonLayer = (int)layerTypes.UI;
                // The final time scale is the one saved on opening, not 1.
                Time.timeScale = oldTimeScale;
            }
        }
    }

    /// <summary>
    /// Uses layer 30, or 31 on the map menu while sWindowOpen is set. It opens only when the window
    /// is hidden, buttons are not disabled and the loading screen is hidden. Opening saves
    /// buttonLayer, the touch camera, whether the fade was already showing, and the time scale, and
    /// closing restores them. When startSound is false, closing leaves buttonLayer and audio as
    /// they are.
    /// </summary>
    internal void ToggleQuitWindow(bool state, bool startSound = true)
    {
        int layer = 30;
        if(GameManager.instance.gameScene == gameScenes.mapMenu && sWindowOpen)
        {
            layer = 31;
        }
        if(state && PrefabManager.instance.quitWindow != null && PrefabManager.instance.quitWindow.gameObject.layer == (int)layerTypes.hidden &&
        buttonLayer != (int)layerTypes.noButtons && PrefabManager.instance.loadingScreen.gameObject.layer == (int)layerTypes.hidden)
        {
            // The earlier buttonLayer is saved here and restored on close, unless the pause window
            // keeps 26 in place.
            oldButtonLayer = buttonLayer;
            buttonLayer = layer;
            if(touchCamera != thisTransform.camera)
            {
                oldTouchCamera = touchCamera;
                touchCamera = thisTransform.camera;
            }
            if(PrefabManager.instance.fadeScreen != null)
            {
                // The fade is not raised while sWindowOpen is set. fadeWasShowing then becomes
                // true, so closing leaves the fade alone.
                if(PrefabManager.instance.fadeScreen.gameObject.layer == (int)layerTypes.hidden && !sWindowOpen)
                {
                    fadeWasShowing = false;
                    PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", 0.5f);
                    PrefabManager.instance.fadeScreen.gameObject.layer = (int)layerTypes.UI;
                }
                else
                {
                    fadeWasShowing = true;
                }
            }
            GameManager.SetLayer(PrefabManager.instance.quitWindow, layer);
            AudioManager.instance.MuteMusic(true);
            AudioManager.instance.MuteLoopingSound(true);
            AudioManager.instance.MuteSfx(true);
            // The time scale is saved so that closing gives back what was before, such as the
            // pause window's 0.
            quitOldTimeScale = Time.timeScale;
            Time.timeScale = 0f;
        }
        else if(!state && PrefabManager.instance.quitWindow != null && PrefabManager.instance.quitWindow.gameObject.layer != (int)layerTypes.hidden)
        {
            Time.timeScale = quitOldTimeScale;
            // Removes the fade only if this window raised it.
            if(!fadeWasShowing && PrefabManager.instance.fadeScreen != null)
            {
                PrefabManager.instance.fadeScreen.gameObject.layer = (int)layerTypes.hidden;
                PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", 0f);
            }
            GameManager.SetLayer(PrefabManager.instance.quitWindow, (int)layerTypes.hidden);
            if(oldTouchCamera != null)
            {
                touchCamera = oldTouchCamera;
                oldTouchCamera = null;
            }
            // When the pause window is still open in a level, the game stays paused: buttonLayer
            // returns to 26, time stays at 0 and audio stays muted.
            if(GameManager.instance.gameScene == gameScenes.level && PrefabManager.instance.pauseWindow.gameObject.activeSelf)
            {
                buttonLayer = 26;
                Time.timeScale = 0f;
            }
            else if(startSound)
            {
                buttonLayer = oldButtonLayer;
                AudioManager.instance.MuteMusic(false);
                AudioManager.instance.MuteLoopingSound(false);
                AudioManager.instance.MuteSfx(false);
            }
        }
    }

    /// <summary>
    /// Closes the quit window without unmuting, then sets noButtons to block input. It shows the
    /// loading screen fully opaque, turns off sCamera if it is active, and waits 0.5 seconds before
    /// quitting.
    /// </summary>
    internal IEnumerator QuitApp()
    {
        instance.ToggleQuitWindow(false, false);
        buttonLayer = (int)layerTypes.noButtons;
        if(PrefabManager.instance.loadingScreen != null)
        {
            PrefabManager.instance.loadingScreen.renderer.sharedMaterial.SetFloat("_Fade", 1f);
            PrefabManager.instance.loadingScreen.gameObject.layer = (int)layerTypes.UI;
        }
        if(PrefabManager.instance.sCamera != null && PrefabManager.instance.sCamera.gameObject.activeSelf)
        {
            PrefabManager.instance.sCamera.gameObject.SetActive(false);
        }
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }

    /// <summary>
    /// Only runs when this is level 1 or tooltips are switched on, and i is a valid index into
    /// tooltipStatus. Otherwise the current tooltip is hidden. Inside that, a tooltip shows when
    /// this is level 1, when it is unseen, when i is 22, or when forceShow is set. It is then
    /// marked as seen. If those checks fail, nothing changes.
    /// </summary>
    internal void NewTooltip(int i, bool forceShow = false)
    {
        if((GameManager.level == 1 || DataManager.settings["tooltip"] == 1) && DataManager.tooltipStatus.Length > i)
        {
            if(GameManager.level == 1 || DataManager.tooltipStatus[i] == 0 || i == 22 || forceShow)
            {
                // Stopping ShowTooltip by name before starting it again keeps only one tooltip
                // coroutine running.
                StopCoroutine("ShowTooltip");
                StartCoroutine("ShowTooltip", i);
                DataManager.tooltipStatus[i] = 1;
                tooltipShowing = true;
            }
        }
        else
        {
            HideTooltip();
        }
    }
}
