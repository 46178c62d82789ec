/*
 * Runs a staged, one-time tutorial on the map screen, keyed by the stage number stored in
 * DataManager.mapTutorial. MapTutorialButtons greys out and disables map buttons according to the
 * stage it is given. MapTutorialTooltip shows the tooltip for a stage, or skips ahead if the
 * player has already done that step. Otherwise it chains temporary release handlers, so each press
 * moves a pulsing highlight and a white arrow to the next button. Each handler saves the button's
 * current onReleaseProcedure, adds to it or replaces it, and puts the saved delegate back when it
 * fires, so each step runs once. Finishing a stage usually stores the next number and calls
 * MapTutorialTooltip again; stage 4's last step, or any stage number outside 1 to 4, stores 0 and
 * calls MapTutorialButtonsReset.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class GuiManager : MonoBehaviour {

    /// <summary>
    /// Locks down the map for a tutorial stage, and only ever disables things. Of the six
    /// stage-specific controls, each stage keeps at least one, chosen by the progress lists below:
    /// stage 1 keeps the upgrade button, 2 the shop, 3 the unlock-map button, 4 the achievement
    /// button and level select, and 5 the endless button. Values such as 0 or 6 match no list, so
    /// they only affect the daily window and acorn buttons.
    /// </summary>
    private void MapTutorialButtons(int progress) {
        // The daily window and acorn amount buttons are turned off for every progress value, with
        // no condition.
        PrefabManager.instance.dailyWindowButton.buttonActive = false;
        PrefabManager.instance.dailyWindowButton.notif.gameObject.SetActive(false);
        PrefabManager.instance.dailyWindowButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;

        PrefabManager.instance.mapAcornAmountButton.buttonActive = false;

        if (progress == 1 || progress == 2 || progress == 3 || progress == 4) {
            PrefabManager.instance.mapEndlessButton.buttonActive = false;
        }

        // Level-select buttons are moved to layer 30 rather than flagged inactive. In stage 1
        // below, layer 30 goes with the "Disable buttons" steps and layer 26 with "Make ape button
        // active".
        if (progress == 1 || progress == 2 || progress == 3 || progress == 5) {
            foreach (KeyValuePair<Transform, ButtonController> b in buttonList) {
                if (b.Value.buttonType == buttonTypes.levelSelect) {
                    GameManager.SetLayer(b.Key, 30);
                }
            }
        }

        // Progress 2 is the only stage value in this range that leaves the shop button alone,
        // because stage 2 guides the player into the shop.
        if (progress == 1 || progress == 3 || progress == 4 || progress == 5) {
            PrefabManager.instance.mapShopButton.buttonActive = false;
            PrefabManager.instance.mapShopButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
        }

        if (progress == 2 || progress == 3 || progress == 4 || progress == 5) {
            PrefabManager.instance.mapUpgradeButton.buttonActive = false;
            // Besides being flagged inactive and greyed, the upgrade button's notif is hidden
            // through its layer. Stage 1 and its re-enable code move it back to the UI layer.
            GameManager.SetLayer(PrefabManager.instance.mapUpgradeButton.notif, (int)layerTypes.hidden);
            PrefabManager.instance.mapUpgradeButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
        }

        if (progress == 1 || progress == 2 || progress == 4 || progress == 5) {
            PrefabManager.instance.buyUnlockMapButton.buttonActive = false;
            PrefabManager.instance.buyUnlockMapButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
        }

        if (progress == 1 || progress == 2 || progress == 3 || progress == 5) {
            PrefabManager.instance.mapAchievementButton.buttonActive = false;
            GameManager.SetLayer(PrefabManager.instance.mapAchievementButton.notif, (int)layerTypes.hidden);
            PrefabManager.instance.mapAchievementButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
        }
    }

    /// <summary>
    /// Runs one tutorial stage. Each branch first tests saved progress and, if the step is already
    /// done, stores the next stage and recurses. So one call can pass through several stages: for
    /// example, progress 1 with leaves spent and acornAB nonzero goes through stage 2 into stage 3.
    /// Otherwise the branch shows that stage's tooltip and wires only the first step's handlers.
    /// Later steps are wired from inside earlier handlers, so they exist only once the previous
    /// press has happened.
    /// </summary>
    private void MapTutorialTooltip(int progress) {
        if (progress == 1) {
            // Stage 1 counts as done when any leaves were spent, or either of the first two units
            // or the first action is above level 1.
            if (DataManager.leafAmountSpent != 0 || DataManager.unitDataList [0] ["lv"] > 1 || DataManager.unitDataList [1] ["lv"] > 1 || DataManager.actionDataList [0] ["lv"] > 1) {
                DataManager.mapTutorial = 2;
                MapTutorialTooltip(2);
            } else {
                NewTooltip(20, true);

                //  Test if button hasn't been activated
                if (!PrefabManager.instance.mapUpgradeButton.buttonActive) {
                    //  Enable button
                    PrefabManager.instance.mapUpgradeButton.buttonActive = true;
                    GameManager.SetLayer(PrefabManager.instance.mapUpgradeButton.notif, (int)layerTypes.UI);
                    PrefabManager.instance.mapUpgradeButton.UpgradeNotification();
                    PrefabManager.instance.mapUpgradeButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
                }

                // Finds the ape and player buttons among the upgradeSelect buttons; if several
                // match, the last one met in buttonList wins. Both must be found, because the
                // lines below and the handlers dereference them.
                ButtonController kokoButtonController = null, apeButtonController = null;
                foreach (KeyValuePair<Transform, ButtonController> buttonSet in buttonList) {
                    if (buttonSet.Value.buttonType == buttonTypes.upgradeSelect) {
                        if (buttonSet.Value.objectType == objectTypes.ape) {
                            apeButtonController = buttonSet.Value;
                        } else if (buttonSet.Value.objectType == objectTypes.player) {
                            kokoButtonController = buttonSet.Value;
                        }
                    }
                }

                //  Disable buttons
                apeButtonController.gameObject.layer = 30;
                kokoButtonController.gameObject.layer = 30;
                // buttonList is keyed by transform, so the tab ButtonControllers are looked up
                // through the parent of upgradeTabActions and upgradeTabUnits.
                buttonList [PrefabManager.instance.upgradeTabActions.parent].gameObject.layer = 30;
                buttonList [PrefabManager.instance.upgradeTabUnits.parent].gameObject.layer = 30;
                PrefabManager.instance.sUnitBuyButton.gameObject.layer = 30;
                // Reset and done are switched off with DeActivateButton. Done is switched back on
                // by the last upgrade handler, and reset by UpgradeTutorialButtons after the done
                // press.
                PrefabManager.instance.upgradeResetButton.DeActivateButton();
                PrefabManager.instance.upgradeDone.DeActivateButton();

                //  Pulsate Upgrade Button
                PulsateButton(PrefabManager.instance.upgradeButtonController.thisMesh.renderer, true);
                
                // On the next release, the saved delegate runs first and this added handler then
                // puts that same saved delegate back. The net effect is one extra call that
                // changes nothing else.
                Procedure mapUpgradeButtonProcedure = PrefabManager.instance.mapUpgradeButton.onReleaseProcedure;
                PrefabManager.instance.mapUpgradeButton.onReleaseProcedure += () => {
                    PrefabManager.instance.mapUpgradeButton.onReleaseProcedure = mapUpgradeButtonProcedure;
                };

                // The arrow's parent transform is moved, not the mesh. Rotation 180 with an x
                // offset of -1.9 places it to the left of the upgrade button: a button at (4, 1)
                // puts the pivot at (2.1, 1, -2).
                PrefabManager.instance.tooltipArrowWhiteMesh.parent.parent = PrefabManager.instance.upgradeWindow;
                PrefabManager.instance.tooltipArrowWhiteMesh.parent.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
                PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(PrefabManager.instance.upgradeButtonController.transform.position.x - 1.9f, PrefabManager.instance.upgradeButtonController.transform.position.y, -2);
                // Showing the arrow mesh on the UI layer is undone by the stage 1 done handler,
                // which moves it to the hidden layer.
                PrefabManager.instance.tooltipArrowWhiteMesh.gameObject.layer = (int)layerTypes.UI;

                PrefabManager.instance.upgradeButtonController.thisMesh.renderer.material.color = colorWhite;

                // Procedure is combined with +=, so a press runs the saved handlers first and this
                // one after. Restoring upgradeProcedure inside the handler only affects the next
                // press, because a delegate's invocation list is fixed when the call begins.
                Procedure upgradeProcedure = PrefabManager.instance.upgradeButtonController.onReleaseProcedure;
                // First of the five upgrade-window steps. Pressing upgrade stops its pulse,
                // restores its colour, and hands the highlight and the arrow (rotation 0, 1.45 to
                // the right) to the ape button.
                PrefabManager.instance.upgradeButtonController.onReleaseProcedure += new Procedure(() => {
                    //  Upgrade Procedure
                    PulsateButton(PrefabManager.instance.upgradeButtonController.thisMesh.renderer, false);
                    PrefabManager.instance.upgradeButtonController.thisMesh.renderer.material.color = colorNormal;

                    //  Pulsate Ape Button
                    PulsateButton(apeButtonController.thisMesh.renderer, true);

                    PrefabManager.instance.tooltipArrowWhiteMesh.parent.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
                    PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(apeButtonController.transform.position.x + 1.45f, apeButtonController.transform.position.y, -2);

                    //  Make ape button active
                    apeButtonController.gameObject.layer = 26;
                    //  Make upgrade buttons inactive
                    PrefabManager.instance.upgradeButtonController.gameObject.layer = 30;

                    PrefabManager.instance.upgradeButtonController.onReleaseProcedure = upgradeProcedure;
                });

                // Ape press: the ape button goes back to layer 30, and the upgrade button pulses
                // again on layer 26. upgradeProcedure is the same captured variable the first
                // upgrade handler used. It is reloaded here because that handler has already
                // restored the button, so this saves the restored delegate before a second
                // one-time handler is added.
                Procedure selectApeProcedure = apeButtonController.onReleaseProcedure;
                apeButtonController.onReleaseProcedure += new Procedure(() => {
                    //  Ape
                    PulsateButton(apeButtonController.thisMesh.renderer, false);
                    apeButtonController.gameObject.layer = 30;

                    //  Upgrade
                    PulsateButton(PrefabManager.instance.upgradeButtonController.thisMesh.renderer, true);
                    PrefabManager.instance.upgradeButtonController.gameObject.layer = 26;

                    PrefabManager.instance.tooltipArrowWhiteMesh.parent.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
                    PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(PrefabManager.instance.upgradeButtonController.transform.position.x - 1.9f, PrefabManager.instance.upgradeButtonController.transform.position.y, -2);

                    //  Upgrade
                    upgradeProcedure = PrefabManager.instance.upgradeButtonController.onReleaseProcedure;
                    // Second upgrade press: the highlight moves to the actions tab, which pulses
                    // through thisMesh2. The arrow sits 2.1 right of the tab and 0.05 lower; a tab
                    // at (-3, 2) gives (-0.9, 1.95, -2).
                    PrefabManager.instance.upgradeButtonController.onReleaseProcedure += new Procedure(() => {
                        PulsateButton(PrefabManager.instance.upgradeButtonController.thisMesh.renderer, false);
                        PrefabManager.instance.upgradeButtonController.gameObject.layer = 30;

                        PulsateButton(buttonList[PrefabManager.instance.upgradeTabActions.parent].thisMesh2.renderer, true);
                        buttonList[PrefabManager.instance.upgradeTabActions.parent].gameObject.layer = 26;

                        PrefabManager.instance.tooltipArrowWhiteMesh.parent.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
                        PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(PrefabManager.instance.upgradeTabActions.transform.position.x + 2.1f, PrefabManager.instance.upgradeTabActions.transform.position.y - 0.05f, -2);

                        PrefabManager.instance.upgradeButtonController.onReleaseProcedure = upgradeProcedure;
                    });
                    apeButtonController.onReleaseProcedure = selectApeProcedure;
                });

                // Attached right away, but the tab stays on layer 30 until the second upgrade
                // handler moves it to 26, so in the intended order it fires after that step.
                Procedure upgradeTabProcedure = buttonList[PrefabManager.instance.upgradeTabActions.parent].onReleaseProcedure;
                buttonList[PrefabManager.instance.upgradeTabActions.parent].onReleaseProcedure += new Procedure(() => {
                    //  Upgrade Tap
                    PulsateButton(buttonList[PrefabManager.instance.upgradeTabActions.parent].thisMesh2.renderer, false);
                    buttonList[PrefabManager.instance.upgradeTabActions.parent].gameObject.layer = 30;

                    PulsateButton(PrefabManager.instance.upgradeButtonController.thisMesh.renderer, true);
                    PrefabManager.instance.upgradeButtonController.gameObject.layer = 26;

                    PrefabManager.instance.tooltipArrowWhiteMesh.parent.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
                    PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(PrefabManager.instance.upgradeButtonController.transform.position.x - 1.9f, PrefabManager.instance.upgradeButtonController.transform.position.y, -2);
                    //  Upgrade
                    upgradeProcedure = PrefabManager.instance.upgradeButtonController.onReleaseProcedure;
                    // Third and last upgrade press: hides the tooltip, deactivates upgrade and
                    // puts it on layer 30, then activates done. The arrow keeps its 180 rotation
                    // and only moves, to 1.9 left of done.
                    PrefabManager.instance.upgradeButtonController.onReleaseProcedure += new Procedure(() => {
                        HideTooltip();
                        PulsateButton(PrefabManager.instance.upgradeButtonController.thisMesh.renderer, false);
                        PrefabManager.instance.upgradeButtonController.DeActivateButton();
                        PrefabManager.instance.upgradeButtonController.gameObject.layer = 30;
                        PrefabManager.instance.upgradeDone.ActivateButton();

                        PulsateButton(PrefabManager.instance.upgradeDone.thisMesh.renderer, true);

                        PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(PrefabManager.instance.upgradeDone.transform.position.x - 1.9f, PrefabManager.instance.upgradeDone.transform.position.y, -2);

                        PrefabManager.instance.upgradeButtonController.onReleaseProcedure = upgradeProcedure;
                    });
                    // Restores the tab's own delegate, so later tab presses run only its normal
                    // behaviour.
                    buttonList[PrefabManager.instance.upgradeTabActions.parent].onReleaseProcedure = upgradeTabProcedure;
                });

                //  Done
                Procedure upgradeDoneProcedure = PrefabManager.instance.upgradeDone.onReleaseProcedure;
                // Done ends stage 1. Stage 2 is stored and started before the upgrade-window
                // buttons return to layer 26, so stage 2's setup (shop enabled, upgrade disabled)
                // has already run by the time they come back.
                PrefabManager.instance.upgradeDone.onReleaseProcedure += new Procedure(() => {
                    PulsateButton(PrefabManager.instance.upgradeDone.thisMesh.renderer, false);
                    PrefabManager.instance.tooltipArrowWhiteMesh.gameObject.layer = (int)layerTypes.hidden;

                    //  Go to next tutorial stage
                    DataManager.mapTutorial = 2;
                    MapTutorialTooltip(2);

                    apeButtonController.gameObject.layer = 26;
                    kokoButtonController.gameObject.layer = 26;
                    buttonList[PrefabManager.instance.upgradeTabActions.parent].gameObject.layer = 26;
                    buttonList[PrefabManager.instance.upgradeTabUnits.parent].gameObject.layer = 26;

                    // Invoke finds UpgradeTutorialButtons by its name string, so renaming that
                    // method breaks this call silently. The 0.5 second delay runs it later, not in
                    // this press.
                    Invoke("UpgradeTutorialButtons", 0.5f);

                    PrefabManager.instance.upgradeDone.onReleaseProcedure = upgradeDoneProcedure;
                });
            }
        } else if (progress == 2) {
            // Stage 2 counts as done when acornAB or acornAS is nonzero, or the playerCap unlock
            // already has an amount. The unlock row is found at the index where IndexOfInt locates
            // objectTypes.playerCap in DataManager.unlockList.
            if (DataManager.acornAB != 0 || DataManager.acornAS != 0 || DataManager.unlockDataList [GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.playerCap)] ["amount"] != 0) {
                DataManager.mapTutorial = 3;
                MapTutorialTooltip(3);
            } else {
                NewTooltip(26, true);

                //  Disable upgrade button
                if (PrefabManager.instance.mapUpgradeButton.buttonActive) {
                    PrefabManager.instance.mapUpgradeButton.buttonActive = false;
                    GameManager.SetLayer(PrefabManager.instance.mapUpgradeButton.notif, (int)layerTypes.hidden);
                    PrefabManager.instance.mapUpgradeButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
                }

                //  Enable shop button
                if (!PrefabManager.instance.mapShopButton.buttonActive) {
                    PrefabManager.instance.mapShopButton.buttonActive = true;
                    PrefabManager.instance.mapShopButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
                }

                // Locks the shop window. Done is off, every tab is put on the UI layer and flagged
                // inactive, and every item except playerCap and gorilla is flagged inactive. The
                // sDone handler below reverses this, setting tabs to layer 26 and every item
                // active.
                PrefabManager.instance.sDoneButton.DeActivateButton();
                foreach (ButtonController sTabButtonController in PrefabManager.instance.sTabsControllers) {
                    sTabButtonController.gameObject.layer = (int)layerTypes.UI;
                    sTabButtonController.buttonActive = false;
                }

                foreach (ButtonController buttonController in sItemList) {
                    if (buttonController.objectType != objectTypes.playerCap && buttonController.objectType != objectTypes.gorilla) {
                        buttonController.buttonActive = false;
                    }
                }

                Procedure mapShopButtonProcedure = PrefabManager.instance.mapShopButton.onReleaseProcedure;
                // Uses = rather than +=, so this press runs only the lambda: it opens the shop
                // window through ToggleSWindow with Scat.u and the playerCap type instead of the
                // saved handler. The saved handler is then restored.
                PrefabManager.instance.mapShopButton.onReleaseProcedure = () => {
                    instance.ToggleSWindow(Scat.u, (int)objectTypes.playerCap, true, true);
                    PrefabManager.instance.mapShopButton.onReleaseProcedure = mapShopButtonProcedure;
                };

                // If several items are playerCap, the last one in sItemList wins. One must exist,
                // since the pulse and text lines dereference it.
                ButtonController playerCapButton = null;
                foreach (ButtonController buttonController in sItemList) {
                    if (buttonController.objectType == objectTypes.playerCap) {
                        playerCapButton = buttonController;
                    }
                }

                PulsateButton(playerCapButton.thisMesh.renderer, true);
                playerCapButton.sp.text = "0";

                PrefabManager.instance.tooltipArrowWhiteMesh.parent.parent = PrefabManager.instance.sWindow;
                PrefabManager.instance.tooltipArrowWhiteMesh.parent.localRotation = Quaternion.AngleAxis(90, Vector3.forward);
                // The arrow is reparented to sWindow, turned 90 degrees, and lifted 3.65 units
                // scaled by the window's y scale. An item at (1, 0) with scale.y 0.5 gives (1,
                // 1.825, -2).
                PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(playerCapButton.thisMesh.transform.position.x, playerCapButton.thisMesh.transform.position.y + 3.65f * PrefabManager.instance.sWindow.localScale.y, -2);
                PrefabManager.instance.tooltipArrowWhiteMesh.gameObject.layer = (int)layerTypes.UI;

                Procedure sItemProcedure = playerCapButton.onReleaseProcedure;
                // Also a replacement, so the item's saved handler does not run on this press.
                // Instead SManager.Ba is called directly with false, the item is flagged inactive,
                // and done becomes the pulsing target with the arrow 2 units to its left.
                playerCapButton.onReleaseProcedure = new Procedure(() => {
                    PulsateButton(playerCapButton.thisMesh.renderer, false);
                    // Resets the colour on every material of the item's renderer, not only the
                    // first.
                    foreach (Material m in playerCapButton.thisMesh.renderer.materials) {
                        m.color = colorNormal;
                    }

                    SManager.Ba((int)objectKinds.sUnlock, (int)objectTypes.playerCap, playerCapButton, false);
                    playerCapButton.buttonActive = false;

                    PrefabManager.instance.sDoneButton.ActivateButton();
                    PulsateButton(PrefabManager.instance.sDoneButton.thisMesh.renderer, true);

                    PrefabManager.instance.tooltipArrowWhiteMesh.parent.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
                    PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(PrefabManager.instance.sDoneButton.transform.position.x - 2, PrefabManager.instance.sDoneButton.transform.position.y, -2);

                    playerCapButton.onReleaseProcedure = sItemProcedure;
                });

                Procedure sDoneProcedure = PrefabManager.instance.sDoneButton.onReleaseProcedure;
                // Done press: the saved handler runs first, then this one hides the tooltip,
                // reopens tabs and every item, and starts stage 3 before restoring done's own
                // delegate.
                PrefabManager.instance.sDoneButton.onReleaseProcedure += new Procedure(() => {
                    HideTooltip();
                    PulsateButton(PrefabManager.instance.sDoneButton.thisMesh.renderer, false);

                    foreach (ButtonController sTabButtonController in PrefabManager.instance.sTabsControllers) {
                        sTabButtonController.gameObject.layer = 26;
                        sTabButtonController.buttonActive = true;
                    }

                    foreach (ButtonController buttonController in sItemList) {
                        buttonController.buttonActive = true;
                    }

                    DataManager.mapTutorial = 3;
                    MapTutorialTooltip(3);
                    PrefabManager.instance.sDoneButton.onReleaseProcedure = sDoneProcedure;
                });
            }
        } else if (progress == 3) {
            // Stage 3 is skipped if the map unlock was already bought.
            if (DataManager.unlockDataList [GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.mapUnlock)] ["amount"] != 0) {
                DataManager.mapTutorial = 4;
                MapTutorialTooltip(4);
            } else {
                // Stage 3 greys shop and upgrade and enables only the unlock-map button. Each
                // change is guarded the same way as in stage 2.
                NewTooltip(28, true);

                //  Disable shop and upgrade buttons
                if (PrefabManager.instance.mapShopButton.buttonActive) {
                    PrefabManager.instance.mapShopButton.buttonActive = false;
                    PrefabManager.instance.mapShopButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
                }

                if (PrefabManager.instance.mapUpgradeButton.buttonActive) {
                    PrefabManager.instance.mapUpgradeButton.buttonActive = false;
                    GameManager.SetLayer(PrefabManager.instance.mapUpgradeButton.notif, (int)layerTypes.hidden);
                    PrefabManager.instance.mapUpgradeButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
                }

                //  Enable Buy Unlock button
                if (!PrefabManager.instance.buyUnlockMapButton.buttonActive) {
                    PrefabManager.instance.buyUnlockMapButton.buttonActive = true;
                    PrefabManager.instance.buyUnlockMapButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
                }

                // Hides the unlock item's child named CloseButton for this stage; the item's
                // tutorial handler shows it again. That child must exist, because Find's result is
                // used without a check.
                Transform closeButton = PrefabManager.instance.buyUnlockMapItem.transform.Find("CloseButton");
                closeButton.gameObject.SetActive(false);

                Procedure unlockMapProcedure = PrefabManager.instance.buyUnlockMapButton.onReleaseProcedure;
                // Added after the saved delegate, so the unlock button's normal press runs first.
                // Then this handler turns the button inactive and grey, hides the tooltip, and
                // restores the saved delegate.
                PrefabManager.instance.buyUnlockMapButton.onReleaseProcedure += new Procedure(() => {
                    PrefabManager.instance.buyUnlockMapButton.buttonActive = false;
                    PrefabManager.instance.buyUnlockMapButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
                    HideTooltip();
                    PrefabManager.instance.buyUnlockMapButton.onReleaseProcedure = unlockMapProcedure;
                });

                PrefabManager.instance.buyUnlockMapItem.sp.text = "0";
                Procedure unlockItemProcedure = PrefabManager.instance.buyUnlockMapItem.onReleaseProcedure;
                // Replacement handler. It calls SManager.Ba with the item's own kind and type and
                // false, closes the confirm window, shows the CloseButton again and shows tooltip
                // 34. It stores stage 4 but does not call MapTutorialTooltip(4), so stage 4's
                // handlers are not wired by this press.
                PrefabManager.instance.buyUnlockMapItem.onReleaseProcedure = new Procedure(() => {
                    SManager.Ba((int)PrefabManager.instance.buyUnlockMapItem.objectKind, (int)PrefabManager.instance.buyUnlockMapItem.objectType, PrefabManager.instance.buyUnlockMapItem, false);
                    ToggleSConfirmWindow(false, PrefabManager.instance.buyUnlockMapItem, -1, -1);
                    closeButton.gameObject.SetActive(true);
                    NewTooltip(34, true);

                    DataManager.mapTutorial = 4;
                    PrefabManager.instance.buyUnlockMapItem.onReleaseProcedure = unlockItemProcedure;
                });
            }
        } else if (progress == 4) {
            // Called before achievementStatus is read below, so the readiness check comes after
            // it.
            AchievementManager.CheckAStatus((int)achievementCat.tutorial);

            // Both indices are positions in achievementList and are used directly into
            // achievementStatus. If tutorialComplete sits at position 2, achievementStatus[2] is
            // the value tested.
            int aTutorialIndex = GameManager.IndexOfInt(AchievementManager.achievementList, (int)achievement.tutorialComplete);
            int aApeIndex = GameManager.IndexOfInt(AchievementManager.achievementList, (int)achievement.ape);
            // The readiness test runs only when both indices are below the status array's length;
            // otherwise stage 4 goes ahead without it.
            if (AchievementManager.achievementStatus.Length > aTutorialIndex && AchievementManager.achievementStatus.Length > aApeIndex) {
                // Stage 4 needs both achievements ready to claim and all four done and accept
                // objects present. Without them the tutorial ends instead of guiding.
                if (AchievementManager.achievementStatus [aTutorialIndex] != AchievementManager.aSTATUS_READY || AchievementManager.achievementStatus [aApeIndex] != AchievementManager.aSTATUS_READY || PrefabManager.instance.aDoneButton == null || PrefabManager.instance.aDoneButton.thisMesh == null || PrefabManager.instance.aAcceptButton == null || PrefabManager.instance.aAcceptButton.thisMesh == null) {
                    DataManager.mapTutorial = 0;
                    MapTutorialButtonsReset();
                    return;
                }
            }

            NewTooltip(35, true);

            //  Disable shop, upgrade and unlock buttons
            if (PrefabManager.instance.mapShopButton.buttonActive) {
                PrefabManager.instance.mapShopButton.buttonActive = false;
                PrefabManager.instance.mapShopButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
            }

            if (PrefabManager.instance.mapUpgradeButton.buttonActive) {
                PrefabManager.instance.mapUpgradeButton.buttonActive = false;
                GameManager.SetLayer(PrefabManager.instance.mapUpgradeButton.notif, (int)layerTypes.hidden);
                PrefabManager.instance.mapUpgradeButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
            }

            if (PrefabManager.instance.buyUnlockMapButton.buttonActive) {
                PrefabManager.instance.buyUnlockMapButton.buttonActive = false;
                PrefabManager.instance.buyUnlockMapButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
            }

            //  Enable Achievement button
            if (!PrefabManager.instance.mapAchievementButton.buttonActive) {
                PrefabManager.instance.mapAchievementButton.buttonActive = true;
                GameManager.SetLayer(PrefabManager.instance.mapAchievementButton.notif, (int)layerTypes.UI);
                PrefabManager.instance.mapAchievementButton.AchievementNotification();
                PrefabManager.instance.mapAchievementButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
            }

            // Done is switched off and the achievement tabs are put on the UI layer. The aDone
            // handler later puts the tabs on layer 26.
            PrefabManager.instance.aDoneButton.DeActivateButton();
            foreach (ButtonController aTabButtonController in PrefabManager.instance.aTabsControllers) {
                aTabButtonController.gameObject.layer = (int)layerTypes.UI;
            }

            // These locals are filled only when the map achievement button is next released. The
            // handlers below capture the variables themselves, so they see the buttons found at
            // that point, not the nulls here.
            ButtonController aTutorialButton = null;
            ButtonController aApeButton = null;
            Procedure aToggleProcedure = PrefabManager.instance.mapAchievementButton.onReleaseProcedure;
            // The saved handler runs first; this one then scans buttonList for aItem buttons.
            // aType 0 is the tutorial item, aType 1 the ape item (flagged inactive until the first
            // accept), and every other aItem is flagged inactive. Both the 0 and 1 items must
            // exist at that moment.
            PrefabManager.instance.mapAchievementButton.onReleaseProcedure += new Procedure(() => {
                foreach (KeyValuePair<Transform, ButtonController> buttonSet in buttonList) {
                    if (buttonSet.Value.buttonType == buttonTypes.aItem) {
                        if (buttonSet.Value.aType == 0) {
                            aTutorialButton = buttonSet.Value;
                        } else if (buttonSet.Value.aType == 1) {
                            aApeButton = buttonSet.Value;
                            aApeButton.buttonActive = false;
                        } else {
                            buttonSet.Value.buttonActive = false;
                        }
                    }
                }

                PulsateButton(aTutorialButton.aClaimButton.renderer, true);

                PrefabManager.instance.tooltipArrowWhiteMesh.parent.parent = PrefabManager.instance.aWindow;
                PrefabManager.instance.tooltipArrowWhiteMesh.parent.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
                // The arrow goes right of the tutorial item by 6 units scaled by aWindow's x
                // scale, at z -4 and layer 28, where other stages use -2 and the UI layer. With
                // scale 0.5 and the item at x 1, the arrow is at x 4.
                PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(aTutorialButton.transform.position.x + 6 * PrefabManager.instance.aWindow.localScale.x, aTutorialButton.transform.position.y, -4);
                PrefabManager.instance.tooltipArrowWhiteMesh.gameObject.layer = 28;

                Procedure aButtonProcedure = aTutorialButton.onReleaseProcedure;
                // Claiming the tutorial item moves the pulse and the arrow (1.8 right) to the
                // accept button, whose first handler is wired below.
                aTutorialButton.onReleaseProcedure += new Procedure(() => {
                    PulsateButton(aTutorialButton.aClaimButton.renderer, false);
                    PulsateButton(PrefabManager.instance.aAcceptButton.thisMesh.renderer, true);

                    PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(PrefabManager.instance.aAcceptButton.transform.position.x + 1.8f, PrefabManager.instance.aAcceptButton.transform.position.y, -4);

                    aTutorialButton.onReleaseProcedure = aButtonProcedure;
                });
                Procedure aApeProcedure = aApeButton.onReleaseProcedure;
                // Claiming the ape item does the same with a 1.9 offset. It also adds a second
                // one-time accept handler, which is why accept's saved delegate is reloaded here.
                aApeButton.onReleaseProcedure += new Procedure(() => {
                    PulsateButton(aApeButton.aClaimButton.renderer, false);
                    PulsateButton(PrefabManager.instance.aAcceptButton.thisMesh.renderer, true);

                    PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(PrefabManager.instance.aAcceptButton.transform.position.x + 1.9f, PrefabManager.instance.aAcceptButton.transform.position.y, -4);

                    Procedure aAcceptProcedure2 = PrefabManager.instance.aAcceptButton.onReleaseProcedure;
                    // Second accept press: activates done, points the arrow 2 units to its left,
                    // and hides the tooltip.
                    PrefabManager.instance.aAcceptButton.onReleaseProcedure += new Procedure(() => {
                        PulsateButton(PrefabManager.instance.aAcceptButton.thisMesh.renderer, false);
                        PrefabManager.instance.aDoneButton.ActivateButton();

                        PulsateButton(PrefabManager.instance.aDoneButton.thisMesh.renderer, true);

                        PrefabManager.instance.tooltipArrowWhiteMesh.parent.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
                        PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(PrefabManager.instance.aDoneButton.transform.position.x - 2, PrefabManager.instance.aDoneButton.transform.position.y, -4);

                        HideTooltip();

                        PrefabManager.instance.aAcceptButton.onReleaseProcedure = aAcceptProcedure2;
                    });

                    aApeButton.onReleaseProcedure = aApeProcedure;
                });

                PrefabManager.instance.mapAchievementButton.onReleaseProcedure = aToggleProcedure;
            });
            Procedure aAcceptProcedure = PrefabManager.instance.aAcceptButton.onReleaseProcedure;
            // First accept press, after the tutorial claim: flags the ape item active, pulses its
            // claim button, and moves the arrow 6 window-scaled units right of it. It is wired
            // now, so aApeButton must have been found by a map achievement press before accept is
            // released.
            PrefabManager.instance.aAcceptButton.onReleaseProcedure += new Procedure(() => {
                PulsateButton(PrefabManager.instance.aAcceptButton.thisMesh.renderer, false);

                aApeButton.buttonActive = true;
                PulsateButton(aApeButton.aClaimButton.renderer, true);

                PrefabManager.instance.tooltipArrowWhiteMesh.parent.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
                PrefabManager.instance.tooltipArrowWhiteMesh.parent.position = new Vector3(aApeButton.transform.position.x + 6 * PrefabManager.instance.aWindow.localScale.x, aApeButton.transform.position.y, -4);

                PrefabManager.instance.aAcceptButton.onReleaseProcedure = aAcceptProcedure;
            });
            
            Procedure aDoneProcedure = PrefabManager.instance.aDoneButton.onReleaseProcedure;
            // Done ends the tutorial. Tabs return to layer 26, every aItem reruns aStatusCheck,
            // the pulse and arrow are cleared, and the stage is set to 0 before the map buttons
            // are reset and ShowContinueHere runs.
            PrefabManager.instance.aDoneButton.onReleaseProcedure += new Procedure(() => {
                foreach (ButtonController aTabButtonController in PrefabManager.instance.aTabsControllers) {
                    aTabButtonController.gameObject.layer = 26;
                }

                foreach (KeyValuePair<Transform, ButtonController> buttonSet in buttonList) {
                    if (buttonSet.Value.buttonType == buttonTypes.aItem) {
                        //  Refresh The AClaim Button Visibility
                        buttonSet.Value.aStatusCheck();
                    }
                }

                PulsateButton(PrefabManager.instance.aDoneButton.thisMesh.renderer, false);
                PrefabManager.instance.tooltipArrowWhiteMesh.gameObject.layer = (int)layerTypes.hidden;

                DataManager.mapTutorial = 0;
                MapTutorialButtonsReset();
                ShowContinueHere();

                PrefabManager.instance.aDoneButton.onReleaseProcedure = aDoneProcedure;
            });
        } else {
            // Any stage number other than 1 to 4 ends the tutorial at once.
            DataManager.mapTutorial = 0;
            MapTutorialButtonsReset();
        }
    }

    /// <summary>
    /// Re-enables the upgrade-window controls that stage 1 switched off: the reset button, the buy
    /// button's layer, and the upgrade button that the last upgrade handler deactivated and moved
    /// to layer 30. It is public and called by name through Invoke from the stage 1 done handler.
    /// </summary>
    public void UpgradeTutorialButtons() {
        PrefabManager.instance.upgradeResetButton.ActivateButton();
        PrefabManager.instance.sUnitBuyButton.gameObject.layer = 26;
        PrefabManager.instance.upgradeButtonController.gameObject.layer = 26;
        PrefabManager.instance.upgradeButtonController.ActivateButton();
    }
}
