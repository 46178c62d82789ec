/*
 * Sets up and runs the upgrade window within the partial GuiManager. A one-time setup styles and
 * localizes the window's text meshes, creates the unit and action selector buttons, scales the
 * window to the camera offsets and opens the unit tab. Tab switches call ToggleUpgradeDetails with
 * a forced full update. It fills stats, next-level previews, cost, the reset counter and button
 * states from DataManager rows found by object type, and it rebuilds the portrait, description and
 * buy button only when the selection changes. UpgradeResetConfirm shows the confirm dialog.
 * UpgradeReset then sets the level back to 1, refunds the leaves spent on lower levels, uses up
 * one reset and redraws the details.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GuiManager : MonoBehaviour {
    // upgrade window
    private void CreateUpgradeWindow() {
        // Colors are set through renderer.material, which in Unity gives each renderer its own
        // material copy, so tinting these labels leaves other meshes that share the material
        // untouched.
        PrefabManager.instance.upgradeWindowTitle.renderer.material.color = colorBrown;
        PrefabManager.instance.upgradeAcornAmount.renderer.material.color = colorYellow;
        PrefabManager.instance.upgradeDetailsUpgradeCost.renderer.material.color = colorYellow;
        PrefabManager.instance.upgradeDetailsTitle.renderer.material.color = colorYellow;
        PrefabManager.instance.upgradeDetailsSpecialTitle.renderer.material.color = colorYellow;
        PrefabManager.instance.upgradeLevelText.renderer.material.color = colorMilk;
        PrefabManager.instance.upgradeNextHp.renderer.material.color = colorGreen;
        PrefabManager.instance.upgradeNextDmg.renderer.material.color = colorGreen;

        // cn adjustments
        if(DataManager.language != languages.en) {
            PrefabManager.instance.upgradeWindowTitle.text = TextManager.GetText("upgrades");
            PrefabManager.instance.upgradeDetailsSpecialTitle.text = TextManager.GetText("special");
            PrefabManager.instance.upgradeLevelText.text = TextManager.GetText("level"); 

            if(DataManager.language == languages.cn) {
                PrefabManager.instance.upgradeWindowTitle.characterSize = .18f;

                PrefabManager.instance.upgradeDetailsTitle.characterSize = .13f;

                PrefabManager.instance.upgradeDetailsText.characterSize = .13f;
                PrefabManager.instance.upgradeDetailsText.lineSpacing = .8f;
                // The description text moves up .04 and the special title down .37 in world space.
                // This makes room for the smaller Chinese characters and tighter line spacing set
                // just above.
                PrefabManager.instance.upgradeDetailsText.transform.position = new Vector3(PrefabManager.instance.upgradeDetailsText.transform.position.x, PrefabManager.instance.upgradeDetailsText.transform.position.y + .04f, PrefabManager.instance.upgradeDetailsText.transform.position.z);

                PrefabManager.instance.upgradeDetailsSpecialTitle.characterSize = .13f;
                PrefabManager.instance.upgradeDetailsSpecialTitle.transform.position = new Vector3(PrefabManager.instance.upgradeDetailsSpecialTitle.transform.position.x, PrefabManager.instance.upgradeDetailsSpecialTitle.transform.position.y - .37f, PrefabManager.instance.upgradeDetailsSpecialTitle.transform.position.z);
                
                PrefabManager.instance.upgradeDetailsSpecialText.characterSize = .13f;
                PrefabManager.instance.upgradeDetailsSpecialText.lineSpacing = .8f;
                PrefabManager.instance.upgradeDetailsSpecialText.transform.position = new Vector3(PrefabManager.instance.upgradeDetailsSpecialText.transform.position.x, PrefabManager.instance.upgradeDetailsSpecialText.transform.position.y + .09f, PrefabManager.instance.upgradeDetailsSpecialText.transform.position.z);

                PrefabManager.instance.upgradeLevelText.characterSize = .135f;

                // The level, cost and reset count switch to the number font. Level takes the
                // helsinkiWhite material, while cost and reset count copy the number font's shared
                // material, so their digits render in that font and not the localized text font.
                PrefabManager.instance.upgradeDetailsLevel.font = PrefabManager.instance.fontNumber.font;
                PrefabManager.instance.upgradeDetailsLevel.renderer.sharedMaterial = PrefabManager.instance.helsinkiWhite;
                PrefabManager.instance.upgradeDetailsLevel.transform.position = new Vector3(PrefabManager.instance.upgradeDetailsLevel.transform.position.x - .3f, PrefabManager.instance.upgradeDetailsLevel.transform.position.y, PrefabManager.instance.upgradeDetailsLevel.transform.position.z);
                PrefabManager.instance.upgradeDetailsLevel.characterSize = .1f;

                PrefabManager.instance.upgradeDetailsHp.characterSize = .12f;
                PrefabManager.instance.upgradeDetailsDmg.characterSize = .12f;
                PrefabManager.instance.upgradeNextHp.characterSize = .12f;
                PrefabManager.instance.upgradeNextDmg.characterSize = .12f;

                PrefabManager.instance.upgradeDetailsUpgradeCost.font = PrefabManager.instance.fontNumber.font;
                PrefabManager.instance.upgradeDetailsUpgradeCost.renderer.sharedMaterial = PrefabManager.instance.fontNumber.renderer.sharedMaterial;
                PrefabManager.instance.upgradeDetailsUpgradeCost.characterSize = .105f;
                // An x scale of .85 squeezes the cost digits horizontally only. The small left
                // shift that follows keeps the narrower number in place next to its icon area.
                PrefabManager.instance.upgradeDetailsUpgradeCost.transform.localScale = new Vector3(.85f, 1, 1);
                PrefabManager.instance.upgradeDetailsUpgradeCost.transform.position = new Vector3(PrefabManager.instance.upgradeDetailsUpgradeCost.transform.position.x - .05f, PrefabManager.instance.upgradeDetailsUpgradeCost.transform.position.y, PrefabManager.instance.upgradeDetailsUpgradeCost.transform.position.z);

                PrefabManager.instance.upgradeResetAmount.font = PrefabManager.instance.fontNumber.font;
                PrefabManager.instance.upgradeResetAmount.renderer.sharedMaterial = PrefabManager.instance.fontNumber.renderer.sharedMaterial;
                PrefabManager.instance.upgradeResetAmount.characterSize = .1f;
                PrefabManager.instance.upgradeResetAmount.transform.localScale = new Vector3(.85f, 1, 1);
                // Unlike the other moves, this one uses localPosition, so the +.08 is relative to
                // the reset amount's parent and not to world space.
                PrefabManager.instance.upgradeResetAmount.transform.localPosition = new Vector3(PrefabManager.instance.upgradeResetAmount.transform.localPosition.x + .08f, PrefabManager.instance.upgradeResetAmount.transform.localPosition.y, PrefabManager.instance.upgradeResetAmount.transform.localPosition.z);
            }
        }
        
        // create unit icons
        Transform unitSelectButtons = CreateUpgradeSelectButtons(objectKinds.unit);
        unitSelectButtons.parent = PrefabManager.instance.upgradeTabUnits.parent;
        
        // create action icons
        Transform actionSelectButtons = CreateUpgradeSelectButtons(objectKinds.action);
        actionSelectButtons.parent = PrefabManager.instance.upgradeTabActions.parent;
        
        // The window scale grows only when a camera offset is nonzero. When the horizontal offset
        // is larger, the vertical offset is used with base 7.5; otherwise the horizontal offset is
        // used with base 5. For example, V = 2.5 gives 1 + (1 - 7.5/10) = 1.25, and H = 1.25 gives
        // 1 + (1 - 5/6.25) = 1.2.
        if(cameraHOffset != 0 || cameraVOffset != 0) {
            if(cameraHOffset > cameraVOffset) {
                PrefabManager.instance.upgradeWindow.localScale = new Vector3(1 + (1 - 7.5f / (7.5f + cameraVOffset)), 1 + (1 - 7.5f / (7.5f + cameraVOffset)), 1);
            }
            else {
                PrefabManager.instance.upgradeWindow.localScale = new Vector3(1 + (1 - 5f / (5f + cameraHOffset)), 1 + (1 - 5f / (5f + cameraHOffset)), 1);
            }
        }

        // Opening on the unit tab also runs the first full fill of the details panel, so the
        // window is never shown with empty fields.
        ToggleUpgradeTabs((int)objectKinds.unit);
    }

    /// <summary>
    /// Fills the details panel for one object. Stats, previews, cost, reset state and selector
    /// states refresh on every call. Portrait, title, description and buy button rebuild only when
    /// changeAll is true or objectType differs from the type stored on the upgrade button. Data
    /// rows must have "lv", "hp" and "dmg", and text rows must have "title", "text" and "special".
    /// </summary>
    internal void ToggleUpgradeDetails(int objectKind, int objectType, bool changeAll = false) {
        int objectIndex;
        // Both dictionaries are replaced inside the switch below. objectKind must be unit or
        // action for the later "lv", "hp" and "dmg" lookups to find data.
        Dictionary<string, int> dataRow = new Dictionary<string, int>();     // contains all upgrade data
        Dictionary<string, string> upgradeTextData = new Dictionary<string, string>();
        
        // Wrap width grows with the window's x scale, so text wraps to the same visual width after
        // scaling. At scale 1.25 the width passed to WrapText is 7.1 × 1.25 = 8.875.
        float characterSizeToWidth = 7.1f * PrefabManager.instance.upgradeWindow.localScale.x;
        
        // activate/deactivate buttons that aren't SelectedObjectType
        foreach(Transform selector in upgradeSelectButtonList) {
            // Buttons are matched by objectType alone. The shown type's button is deactivated to
            // mark it as current, and every other selector is activated.
            if((int)buttonList[selector].objectType == objectType) {
                buttonList[selector].DeActivateButton();
            }
            else {
                buttonList[selector].ActivateButton();
            }
        }
        
        // get data
        // get index of act/unt from objectType
        switch(objectKind) {
            case (int)objectKinds.unit:
                // One index serves unitDataList and unitUpgradeDataList, so those lists must stay
                // in the same order as unitList.
                objectIndex = GameManager.IndexOfInt(DataManager.unitList, objectType);
                dataRow = DataManager.unitDataList[objectIndex];
                upgradeTextData = DataManager.unitUpgradeDataList[objectIndex];

                PrefabManager.instance.upgradeDetailsHp.text = string.Empty + GameManager.CalculateUnitHp(dataRow["lv"], dataRow["hp"]);
                PrefabManager.instance.upgradeDetailsDmg.text = string.Empty + GameManager.CalculateUnitDamage(dataRow["lv"], dataRow["dmg"]);

                // The special section is shown only for units whose "special" text is non-empty.
                if(upgradeTextData["special"].Length > 0) {
                    PrefabManager.instance.upgradeDetailsSpecialTitle.gameObject.SetActive(true);
                    PrefabManager.instance.upgradeDetailsSpecialText.gameObject.SetActive(true);
                }
                else {
                    PrefabManager.instance.upgradeDetailsSpecialTitle.gameObject.SetActive(false);
                    PrefabManager.instance.upgradeDetailsSpecialText.gameObject.SetActive(false);
                }
                break;
            case (int)objectKinds.action:
                // get action data
                objectIndex = GameManager.IndexOfInt(DataManager.actionList, objectType);
                // The action lists are indexed the same way as the unit lists. A zero base hp or
                // dmg shows "-" rather than a computed value; for example, a damage-only action
                // shows "-" in the hp field.
                dataRow = DataManager.actionDataList[objectIndex];
                upgradeTextData = DataManager.actionUpgradeDataList[objectIndex];

                // check if action has value "hp" or "dmg", then display those or - if it is none
                if(dataRow["hp"] == 0)
                    PrefabManager.instance.upgradeDetailsHp.text = "-";
                else
                    PrefabManager.instance.upgradeDetailsHp.text = string.Empty + GameManager.CalculateUnitHp(dataRow["lv"], dataRow["hp"]);
                if(dataRow["dmg"] == 0)
                    PrefabManager.instance.upgradeDetailsDmg.text = "-";
                else
                    PrefabManager.instance.upgradeDetailsDmg.text = string.Empty + GameManager.CalculateUnitDamage(dataRow["lv"], dataRow["dmg"]);

                // Actions never show the special section, even when their text row has a "special"
                // entry.
                PrefabManager.instance.upgradeDetailsSpecialTitle.gameObject.SetActive(false);
                PrefabManager.instance.upgradeDetailsSpecialText.gameObject.SetActive(false);
                break;
        }
        
        // Preview of next-level stats, only while a higher level exists. Layer 1 hides a label.
        if(dataRow["lv"] + 1 <= DataManager.maxUpgradeLevel) {
            // Both preview labels first go to layer 26. Any label whose base stat is zero then
            // goes back to the hidden layer, so a value left over from the previous selection is
            // never displayed. At level 4 with a max of 5, the preview shows level-5 values.
            GameManager.SetLayer(PrefabManager.instance.upgradeNextHp.transform, 26);
            GameManager.SetLayer(PrefabManager.instance.upgradeNextDmg.transform, 26);
            // Next hp and damage are previewed only when they are nonzero.
            if(dataRow["hp"] != 0)
                PrefabManager.instance.upgradeNextHp.text = string.Empty + GameManager.CalculateUnitHp(dataRow["lv"] + 1, dataRow["hp"]);
            else
                GameManager.SetLayer(PrefabManager.instance.upgradeNextHp.transform, (int)layerTypes.hidden);
            if(dataRow["dmg"] != 0)
                PrefabManager.instance.upgradeNextDmg.text = string.Empty + GameManager.CalculateUnitDamage(dataRow["lv"] + 1, dataRow["dmg"]);
            else
                GameManager.SetLayer(PrefabManager.instance.upgradeNextDmg.transform, (int)layerTypes.hidden);
        }
        else {
            // At the max level there is nothing to preview, so both labels are hidden regardless
            // of their stats.
            GameManager.SetLayer(PrefabManager.instance.upgradeNextHp.transform, (int)layerTypes.hidden);
            GameManager.SetLayer(PrefabManager.instance.upgradeNextDmg.transform, (int)layerTypes.hidden);
        }
        
        // The cost for the current level is stored on the upgrade button controller, which keeps
        // it for its own use and for the cost label below. It is computed even at the max level,
        // where the button is disabled anyway.
        PrefabManager.instance.upgradeButtonController.upgradeCost = DataManager.GetUpgradeCost(objectKind, objectType, dataRow["lv"]);
        
        // check that there are more levels that can be bought
        if(dataRow["lv"] < DataManager.maxUpgradeLevel) {
            // While levels remain, the max badge is hidden and the upgrade button is enabled only
            // when the cost is at most leafAmount. For example, a cost of 300 against 250 leaves
            // disables it. At the max level, the button is disabled and the badge goes to layer
            // 26.
            PrefabManager.instance.upgradeButtonMax.gameObject.layer = (int)layerTypes.hidden;
            
            // check if player has enough currency to buy upgrade, if not, deactivate button
            if(PrefabManager.instance.upgradeButtonController.upgradeCost > DataManager.leafAmount)
                PrefabManager.instance.upgradeButtonController.DeActivateButton();
            else
                PrefabManager.instance.upgradeButtonController.ActivateButton();
        }
        else {
            PrefabManager.instance.upgradeButtonController.DeActivateButton();
            PrefabManager.instance.upgradeButtonMax.gameObject.layer = 26;
        }
        
        // Level and cost are written on every call, including calls that skip the full rebuild, so
        // they follow purchases and resets.
        PrefabManager.instance.upgradeDetailsLevel.text = string.Empty + dataRow["lv"];
        PrefabManager.instance.upgradeDetailsUpgradeCost.text = string.Empty + PrefabManager.instance.upgradeButtonController.upgradeCost;
        
        // The confirm button keeps the shown object so that confirming a reset applies to it.
        PrefabManager.instance.upgradeResetConfirm.objectKind = (objectKinds)objectKind;
        PrefabManager.instance.upgradeResetConfirm.objectType = (objectTypes)objectType;
        // The reset count is clamped to 0..99 for display; 120 resets show as "x99". The unlock
        // row is found by the upgradeReset type.
        PrefabManager.instance.upgradeResetAmount.text = "x" + Mathf.Clamp(DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.upgradeReset)]["amount"], 0, 99);
        // The reset button is toggled only if it exists and is registered in buttonList. It is
        // enabled above level 1 outside mapTutorial 1. When dimmed, the yellow is multiplied by
        // 0.5, which in Unity halves all four channels, alpha included.
        if(PrefabManager.instance.upgradeResetButton != null && buttonList.ContainsKey(PrefabManager.instance.upgradeResetButton.transform)) {
            if(dataRow["lv"] > 1 && DataManager.mapTutorial != 1) {
                buttonList[PrefabManager.instance.upgradeResetButton.transform].ActivateButton();
                PrefabManager.instance.upgradeResetAmount.renderer.material.color = GuiManager.colorYellow;
            }
            else {
                buttonList[PrefabManager.instance.upgradeResetButton.transform].DeActivateButton();
                PrefabManager.instance.upgradeResetAmount.renderer.material.color = GuiManager.colorYellow * 0.5f;
            }
        }

        // update leaf/acorn fields
        UpdateLeafFieldsAmount();
        
        // check if window needs to update
        if(changeAll || (int)PrefabManager.instance.upgradeButtonController.objectType != objectType) {  // window needs to completely update
            // The previous portrait is destroyed before the new one is made, so the container
            // holds only the current one.
            if(upgradeDetailsPortrait != null) {
                Destroy(upgradeDetailsPortrait.gameObject);
            }
            upgradeDetailsPortrait = CreateUpgradePortrait(objectKind, objectType, PrefabManager.instance.upgradeDetailsPortraitContainer);
            
            PrefabManager.instance.upgradeDetailsTitle.text = string.Empty + upgradeTextData["title"];
            // Title and description change only in the full-update branch, which is why
            // same-object refreshes after a purchase keep the existing wrapped text.
            WrapText(PrefabManager.instance.upgradeDetailsText, string.Empty + upgradeTextData["text"], characterSizeToWidth);
            
            // Special text is wrapped only for units that have it. For actions the section was
            // already hidden above, so its old text can remain unseen.
            if(objectKind == (int)objectKinds.unit && upgradeTextData["special"].Length > 0)
                WrapText(PrefabManager.instance.upgradeDetailsSpecialText, string.Empty + upgradeTextData["special"], characterSizeToWidth);
             
            // Storing kind and type here is what later calls compare against to skip this branch
            // for the same selection.
            PrefabManager.instance.upgradeButtonController.objectKind = (objectKinds)objectKind;
            PrefabManager.instance.upgradeButtonController.objectType = (objectTypes)objectType;
        
            // handle sbuy
            if(objectKind == (int)objectKinds.unit
            && objectType != (int)objectTypes.player
            && PrefabManager.instance.mapShopButton.buttonActive) {
                // The buy button appears only for non-player units while the map shop button is
                // active, and only if the type is in both SManager.sList and unlockList; otherwise
                // it is deactivated.
                if(GameManager.IntArrayContains(SManager.sList, objectType) && GameManager.IntArrayContains(DataManager.unlockList, objectType)) {
                    var buyButton = PrefabManager.instance.sUnitBuyButton;
                    // If the button, its mesh or any of its first three stars is missing, nothing
                    // is changed, and the button keeps whatever state it had before.
                    if(buyButton != null && buyButton.thisMesh != null && buyButton.stars.Length >= 3 && buyButton.stars[0] != null && buyButton.stars[1] != null && buyButton.stars[2] != null) {
                        buyButton.objectType = (objectTypes)objectType;
                        buyButton.buttonActive = true;
                        buyButton.gameObject.SetActive(true);
                        GameManager.SetLayer(buyButton.transform, 26);

                        // The unlock row's "amount" is read as the number of stars already bought
                        // for this unit.
                        int unlockIndex = GameManager.IndexOfInt(DataManager.unlockList, objectType);
                        if(DataManager.unlockDataList.Length > unlockIndex && DataManager.unlockDataList[unlockIndex] != null) {
                            int starAmount = DataManager.unlockDataList[unlockIndex]["amount"];
                            if(starAmount > 0) {
                                // hide bought stars and move buy mesh to the next free one
                                if(starAmount == 1) {
                                    // With one star bought, stars 1 and 2 are hidden and the buy
                                    // mesh sits on star 1; with two, star 2 is hidden and the mesh
                                    // sits on star 2. Three stars hide the mesh and disable the
                                    // button. An amount above 3 matches no branch and leaves the
                                    // stars and mesh unchanged.
                                    buyButton.stars[1].gameObject.layer = (int)layerTypes.hidden;
                                    buyButton.stars[2].gameObject.layer = (int)layerTypes.hidden;
                                    buyButton.thisMesh.transform.position = buyButton.stars[1].position;
                                }
                                else if(starAmount == 2) {
                                    buyButton.stars[2].gameObject.layer = (int)layerTypes.hidden;
                                    buyButton.thisMesh.transform.position = buyButton.stars[2].position;
                                }
                                else if(starAmount == 3) {
                                    buyButton.thisMesh.gameObject.layer = (int)layerTypes.hidden;
                                    buyButton.buttonActive = false;
                                }

                                // each star adds 20% hp
                                if(objectType == (int)objectTypes.panda) {
                                    // Shown hp adds 20% per star for panda only. For example, 2
                                    // stars on 100 base hp gives RoundToInt(100 × 1.4) = 140. This
                                    // overwrites the hp text set earlier.
                                    PrefabManager.instance.upgradeDetailsHp.text = string.Empty + Mathf.RoundToInt(GameManager.CalculateUnitHp(dataRow["lv"], dataRow["hp"]) * (1f + starAmount * 0.2f));
                                }
                            }
                            else {
                                // With no stars bought, all three stars are hidden and the buy
                                // mesh is placed on star 0 on layer 26.
                                buyButton.stars[0].gameObject.layer = (int)layerTypes.hidden;
                                buyButton.stars[1].gameObject.layer = (int)layerTypes.hidden;
                                buyButton.stars[2].gameObject.layer = (int)layerTypes.hidden;
                                buyButton.thisMesh.gameObject.layer = 26;
                                buyButton.thisMesh.transform.position = buyButton.stars[0].position;
                            }
                        }
                    }
                }
                else {
                    PrefabManager.instance.sUnitBuyButton.gameObject.SetActive(false);
                }
            }
            else {
                PrefabManager.instance.sUnitBuyButton.gameObject.SetActive(false);
            }

            // Preview sounds play only when the window's world y position is exactly 0. A full
            // update while the window sits elsewhere updates the panel silently.
            if(PrefabManager.instance.upgradeWindow.position.y == 0)
                PlayUnitActionSounds(objectType);
        }
    }

    /// <summary>
    /// Spawns the arrow at (-.5, -.25, -.01) from the button, with a small negative z so it does
    /// not share the button's depth. It is parented to the button so it follows it, and it is
    /// stored on the controller so that ToggleUpgradeArrow decides whether it shows.
    /// </summary>
    private void CreateUpgradeArrow(ButtonController controller) {
        Transform arrow = (Transform)Instantiate(PrefabManager.instance.upgradeArrow, new Vector3(controller.thisTransform.position.x - .5f, controller.thisTransform.position.y - .25f, controller.thisTransform.position.z - .01f), Quaternion.identity);
        arrow.gameObject.layer = 26;
        arrow.parent = controller.thisTransform;
        
        controller.upgradeArrow = arrow;
        controller.ToggleUpgradeArrow();
    }

    /// <summary>
    /// For the chosen tab, the front mesh goes on the UI layer and its "Behind" mesh is hidden; the
    /// other tab gets the reverse. Tab controllers are told only if registered in buttonList. A
    /// kind that is neither unit nor action changes nothing.
    /// </summary>
    internal void ToggleUpgradeTabs(int kind) {
        switch(kind) {
            case (int)objectKinds.unit:
                PrefabManager.instance.upgradeTabUnitsBehind.gameObject.layer = (int)layerTypes.hidden;
                PrefabManager.instance.upgradeTabUnits.gameObject.layer = (int)layerTypes.UI;

                PrefabManager.instance.upgradeTabActions.gameObject.layer = (int)layerTypes.hidden;
                PrefabManager.instance.upgradeTabActionsBehind.gameObject.layer = (int)layerTypes.UI;

                if(buttonList.ContainsKey(PrefabManager.instance.upgradeTabActions.parent)) {
                    buttonList[PrefabManager.instance.upgradeTabActions.parent].upgradeTabDeActive();
                }
                if(buttonList.ContainsKey(PrefabManager.instance.upgradeTabUnits.parent)) {
                    buttonList[PrefabManager.instance.upgradeTabUnits.parent].upgradeTabActive();
                }
                // Switching tabs always forces a full update and selects the first object of the
                // kind: player for units, coconutBoost for actions.
                ToggleUpgradeDetails(kind, (int)objectTypes.player, true);
                break;
            case (int)objectKinds.action:
                PrefabManager.instance.upgradeTabUnitsBehind.gameObject.layer = (int)layerTypes.UI;
                PrefabManager.instance.upgradeTabUnits.gameObject.layer = (int)layerTypes.hidden;
                
                PrefabManager.instance.upgradeTabActions.gameObject.layer = (int)layerTypes.UI;
                PrefabManager.instance.upgradeTabActionsBehind.gameObject.layer = (int)layerTypes.hidden;

                if(buttonList.ContainsKey(PrefabManager.instance.upgradeTabUnits.parent)) {
                    buttonList[PrefabManager.instance.upgradeTabUnits.parent].upgradeTabDeActive();
                }
                if(buttonList.ContainsKey(PrefabManager.instance.upgradeTabActions.parent)) {
                    buttonList[PrefabManager.instance.upgradeTabActions.parent].upgradeTabActive();
                }
                ToggleUpgradeDetails(kind, (int)objectTypes.coconutBoost, true);
                break;
        }
    }
    
    /// <summary>
    /// Starts the fade coroutine with true both when opening and when closing the dialog.
    /// buttonLayer is 27 while the dialog is up and 26 after it closes. The back button closes the
    /// dialog while it is open, and afterwards runs ToggleWindow on the upgrade window.
    /// </summary>
    internal void UpgradeResetConfirm(bool show) {
        // fade screen if hasn't been done yet
        StartCoroutine(ToggleFadeScreen(true));
        if(show) {
            buttonLayer = 27;
            // With no resets left, the question becomes "not enough resets", Cancel moves .34 left
            // and Buy replaces Confirm. The close branch undoes the move only while Buy is active,
            // so show and hide must alternate or Cancel drifts by .34 each time.
            if(DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.upgradeReset)]["amount"] > 0) {
                PrefabManager.instance.upgradeResetText.text = TextManager.GetText("reset upgrades question");
            }
            else {
                PrefabManager.instance.upgradeResetText.text = TextManager.GetText("not enough resets");
                PrefabManager.instance.upgradeResetCancel.transform.localPosition = new Vector3(PrefabManager.instance.upgradeResetCancel.transform.localPosition.x - .34f, PrefabManager.instance.upgradeResetCancel.transform.localPosition.y, PrefabManager.instance.upgradeResetCancel.transform.localPosition.z);
                PrefabManager.instance.upgradeResetBuy.gameObject.SetActive(true);
                PrefabManager.instance.upgradeResetConfirm.gameObject.SetActive(false);
            }
            GameManager.SetLayer(PrefabManager.instance.upgradeResetText.transform.parent, 27);
            
            backButtonProcedure = new Procedure(() => UpgradeResetConfirm(false));
        } 
        else {
            backButtonProcedure = new Procedure(() => StartCoroutine(ToggleWindow(PrefabManager.instance.upgradeWindow, true, true)));
            
            // re-hide confirm/cancel buttons
            GameManager.SetLayer(PrefabManager.instance.upgradeResetText.transform.parent, (int)layerTypes.hidden);
            if(PrefabManager.instance.upgradeResetBuy.gameObject.activeSelf) {
                PrefabManager.instance.upgradeResetCancel.transform.localPosition = new Vector3(PrefabManager.instance.upgradeResetCancel.transform.localPosition.x + .34f, PrefabManager.instance.upgradeResetCancel.transform.localPosition.y, PrefabManager.instance.upgradeResetCancel.transform.localPosition.z);
                PrefabManager.instance.upgradeResetBuy.gameObject.SetActive(false);
                PrefabManager.instance.upgradeResetConfirm.gameObject.SetActive(true);
            }
            buttonLayer = 26;
        }
    }
    
    /// <summary>
    /// Does nothing when no resets are left. Otherwise it sets the object back to level 1 and
    /// refunds what it cost to reach its old level. For example, level 4 with costs 100, 200 and
    /// 300 refunds 600, and spent leaves of 500 clamp to 0. It then uses up one reset.
    /// </summary>
    internal void UpgradeReset(int objectKind, int objectType) {
        if(DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.upgradeReset)]["amount"] > 0) {
            // The old level is captured before it is overwritten, because both the tracking event
            // and the refund loop need it.
            int level = 0;
            int leafRestoreAmount = 0;

            // reset upgrade level
            if(objectKind == (int)objectKinds.unit) {
                level = DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, objectType)]["lv"];
                DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, objectType)]["lv"] = 1;

                TrackManager.Track(trackEventNames.upgradeResetUnit, level, objectType);
            }
            else {
                level = DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, objectType)]["lv"];
                DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, objectType)]["lv"] = 1;

                TrackManager.Track(trackEventNames.upgradeResetAction, level, objectType);
            }

            // add upgrade amounts to leaf amount
            for(int i=1; i<level; i++) {
                leafRestoreAmount += DataManager.GetUpgradeCost(objectKind, objectType, i);
            }
            // The refund lowers leafAmountSpent, clamped so it never goes below 0, and then
            // UpdateLeafAmount is called so the leaf total reflects the change.
            DataManager.leafAmountSpent = Mathf.Clamp(DataManager.leafAmountSpent - leafRestoreAmount, 0, DataManager.leafAmountSpent);
            DataManager.instance.UpdateLeafAmount();

            // The reset count drops by one and is clamped at 0; the upper bound is the old amount
            // itself.
            DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.upgradeReset)]["amount"] = Mathf.Clamp(DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.upgradeReset)]["amount"] - 1, 0, DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.upgradeReset)]["amount"]);

            // The redraw uses the selection stored on the upgrade button, not this method's
            // arguments, and passes no changeAll, so the portrait and text stay while the level,
            // cost and buttons refresh.
            ToggleUpgradeDetails((int)PrefabManager.instance.upgradeButtonController.objectKind, (int)PrefabManager.instance.upgradeButtonController.objectType);

            // Arrows are refreshed because refunded leaves can make other upgrades affordable.
            ToggleUpgradeArrows();
            AudioManager.instance.PlayCollection(audioTypes.confirmDing);

            // get 'Resetter' achievement status
            AchievementManager.CheckAStatus((int)achievementCat.upgradeReset);
        }
    }

    /// <summary>
    /// Hides the upgrade tooltip when it is visible. In that case, it creates the path tooltip once
    /// if vine and pier have status 0 while city and nest do not. The tooltipPath null check stops
    /// a second copy.
    /// </summary>
    internal void UpgradeTooltip() {
        if(tooltipUpgrade != null && tooltipUpgrade.gameObject.layer != (int)layerTypes.hidden) {
            GameManager.SetLayer(tooltipUpgrade, (int)layerTypes.hidden);
            
            // only create if path buttons haven't been pressed
            if(tooltipPath == null && DataManager.levelDataList[(int)levelTypes.vine]["status"] == 0 && DataManager.levelDataList[(int)levelTypes.pier]["status"] == 0 && DataManager.levelDataList[(int)levelTypes.city]["status"] != 0 && DataManager.levelDataList[(int)levelTypes.nest]["status"] != 0) {
                // The path tooltip is placed at an offset from the map and parented to it, so it
                // moves with the map.
                tooltipPath = (Transform)Instantiate(PrefabManager.instance.tooltipPath, new Vector3(PrefabManager.instance.map.position.x - 4.65f, PrefabManager.instance.map.position.y - 2.25f, PrefabManager.instance.map.position.z - .2f), Quaternion.identity);
                tooltipPath.parent = PrefabManager.instance.map;

                if(DataManager.language != languages.en) {
                    // The title is found by child path. Every step is null-checked, so a tooltip
                    // without that child simply keeps its own text.
                    Transform theTitle = tooltipPath.Find("UIToolTipBubble2Mesh/fontTitle");
                    if(theTitle != null) {
                        TextMesh theTitleMesh = theTitle.GetComponent<TextMesh>();
                        if(theTitleMesh != null) {
                            theTitleMesh.text = TextManager.GetText("choose path");

                            if(DataManager.language == languages.cn) {
                                theTitleMesh.characterSize = .15f;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits for ToggleWindow on the upgrade window to finish before clearing upgradeWindowOpen and
    /// opening the S window, so the two windows are never switched at once. cat and type are passed
    /// through unchanged, defaults included.
    /// </summary>
    internal IEnumerator UpgradeToSWindow(Scat cat = Scat.i, int type = -1) {
        UpgradeTooltip();

        yield return StartCoroutine(ToggleWindow(PrefabManager.instance.upgradeWindow, true));
        upgradeWindowOpen = false;
        ToggleSWindow(cat, type);
    }
    
    /// <summary>
    /// A few types get hand-timed sequences; coconutBoost, for example, plays at 0, .30, .55 and
    /// .85 seconds. All other types play the clip named after the type plus "Start", so a type
    /// named panda plays "pandaStart".
    /// </summary>
    private void PlayUnitActionSounds(int objectType) {
        if(objectType == (int)objectTypes.coconuts || objectType == (int)objectTypes.bambooSticks) {
            AudioManager.instance.PlayCollection(audioTypes.unitPickup, CameraController.instance.audioListener.transform.position);
            AudioManager.instance.PlayCollectionDelayed(audioTypes.apeGrunt, CameraController.instance.audioListener.transform.position, 0.15f);
        }
        else if(objectType == (int)objectTypes.instantBanana) {
            AudioManager.instance.PlayCollection(audioTypes.instantBanana, CameraController.instance.audioListener.transform.position);
        }
        else if(objectType == (int)objectTypes.coconutBoost) {
            AudioManager.instance.PlayCollection(audioTypes.throwCoconut, CameraController.instance.audioListener.transform.position);
            AudioManager.instance.PlayCollectionDelayed(audioTypes.punchLight, CameraController.instance.audioListener.transform.position, 0.30f);
            AudioManager.instance.PlayCollectionDelayed(audioTypes.throwCoconut, CameraController.instance.audioListener.transform.position, 0.55f);
            AudioManager.instance.PlayCollectionDelayed(audioTypes.punchLight, CameraController.instance.audioListener.transform.position, 0.85f);
        }
        else if(objectType == (int)objectTypes.fish) {
            AudioManager.instance.PlayCollectionDelayed(audioTypes.throwCoconut, CameraController.instance.audioListener.transform.position, 0.40f);
            AudioManager.instance.PlayCollectionDelayed(audioTypes.punchLight, CameraController.instance.audioListener.transform.position, 0.70f);
            AudioManager.instance.PlayCollectionDelayed(audioTypes.pelican, CameraController.instance.audioListener.transform.position, 1.50f);
        }
        else {
            AudioManager.instance.PlayfromString(((objectTypes)objectType).ToString() + "Start", CameraController.instance.audioListener.transform.position);
        }
    }

    /// <summary>
    /// Both leaf counters show leafAmount clamped to 0..999999; for example, 1,250,000 displays as
    /// 999999 and negative values as 0. Each field is skipped when its mesh is null.
    /// </summary>
    private void UpdateLeafFieldsAmount() {
        if(PrefabManager.instance.upgradeAcornAmount != null)
            PrefabManager.instance.upgradeAcornAmount.text = string.Empty + Mathf.Clamp(DataManager.leafAmount, 0, 999999);
        if(PrefabManager.instance.mapLeafAmount != null)
            PrefabManager.instance.mapLeafAmount.text = string.Empty + Mathf.Clamp(DataManager.leafAmount, 0, 999999);
    }

    /// <summary>
    /// The acorn counters shrink their font for numbers longer than four digits: five digits give
    /// 0.11 - 0.018 = 0.092, and six give 0.074, raised to the 0.077 floor. The 999999 clamp keeps
    /// the text at six characters at most.
    /// </summary>
    private void UpdateAcornFieldsAmount() {
        if(PrefabManager.instance.sAAmount != null) {
            PrefabManager.instance.sAAmount.text = string.Empty + Mathf.Clamp(DataManager.acornAmount, 0, 999999);
            if(PrefabManager.instance.sAAmount.text.Length > 4 ) {
                PrefabManager.instance.sAAmount.characterSize = Mathf.Clamp(0.11f - (PrefabManager.instance.sAAmount.text.Length - 4) * 0.018f, 0.077f, 0.11f);
            }
        }
        if(PrefabManager.instance.mapAcornAmount != null) {
            PrefabManager.instance.mapAcornAmount.text = string.Empty + Mathf.Clamp(DataManager.acornAmount, 0, 999999);
            if(PrefabManager.instance.mapAcornAmount.text.Length > 4 ) {
                PrefabManager.instance.mapAcornAmount.characterSize = Mathf.Clamp(0.11f - (PrefabManager.instance.mapAcornAmount.text.Length - 4) * 0.018f, 0.077f, 0.11f);
            }
        }
    }
}
