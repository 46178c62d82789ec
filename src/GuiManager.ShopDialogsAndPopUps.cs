/*
 * Runs the shop's purchase dialogs and the menu pop-ups by moving their parent objects between
 * layers and changing the shared fields sLayer, buttonLayer and dragLayer. ToggleSConfirmWindow
 * does one of three things: it asks for confirmation, buys at once through SManager.Ba, or shows a
 * not-enough-acorns message. The wait and failed dialogs and SpCWait cover a store purchase, and
 * SpCWaitRoutine polls SManager.gotSver before calling SManager.PC or SManager.PFailed. CheckPopUp
 * offers at most one of the rate, facebook or unit-unlock pop-ups per call, gated by PlayerPrefs
 * keys and DataManager.popUpDate, while PopUpShow, PopUpHide and ToggleRateWindow set and clear
 * popUpShowing. Text-wrapping helpers and a coroutine that moves animations on while
 * Time.timeScale is 0 complete the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class GuiManager : MonoBehaviour {

    #region Own Methods
    /// <summary>
    /// Opening needs both objectKind and objectType to be 0 or more, so show true with either below
    /// 0 does nothing at all. Closing ignores both values. When the shop window is open, a question
    /// is asked before buying; when it is closed, the item is bought at once.
    /// </summary>
    internal void ToggleSConfirmWindow(bool show, ButtonController sItem = null, int objectKind = -1, int objectType = -1) {
        //Buy Window
        if (show && (objectKind >= 0) && (objectType >= 0)) {

            // The fade coroutine is started only while the fade screen sits on the hidden layer.
            if (PrefabManager.instance.fadeScreen.gameObject.layer == (int)layerTypes.hidden) {
                StartCoroutine(ToggleFadeScreen(true));
            }

            // buttonLayer is read again below as the layer the dialog's parent is moved to: 29
            // over the shop window, which also moves sLayer to noButtons, and 27 without it.
            if (sWindowOpen) {
                buttonLayer = 29;
                sLayer = (int)layerTypes.noButtons;
            }
            else buttonLayer = 27;

            // The comparison below uses >=, so a price equal to the balance still buys; for
            // example, a price of 50 with 50 acorns takes the buy path.
            float price = SManager.GetP(objectType);

            //Purchase for acorns
            if (DataManager.acornAmount >= price) {

                // On the confirmation path nothing is bought here; the item's type, kind and
                // button are handed to the buy button instead.
                if (sWindowOpen) {

                    PrefabManager.instance.sConfirmBuy.objectType = (objectTypes)objectType;
                    PrefabManager.instance.sConfirmBuy.objectKind = (objectKinds)objectKind;
                    PrefabManager.instance.sConfirmBuy.sItemButton = sItem;

                    string sBConfirmText = TextManager.GetText("buy item question");

                    // The item's row is found by looking objectType up in SManager.sList and using
                    // that index into SManager.sData; #title#, #price# and #amount# in the
                    // question text are then replaced.
                    sBConfirmText = sBConfirmText.Replace("#title#", (string)SManager.sData[GameManager.IndexOfInt(SManager.sList, objectType)]["title"]);
                    sBConfirmText = sBConfirmText.Replace("#price#", price.ToString());
                    // #amount# becomes the amount followed by the "pieces of" text only when the
                    // row's amount is above 0; for example, 3 gives "3" plus that text, while 0 or
                    // less removes the placeholder.
                    if ((int)SManager.sData[GameManager.IndexOfInt(SManager.sList, objectType)]["amount"] > 0)
                        sBConfirmText = sBConfirmText.Replace("#amount#", SManager.sData[GameManager.IndexOfInt(SManager.sList, objectType)]["amount"].ToString() + TextManager.GetText("pieces of"));
                    else sBConfirmText = sBConfirmText.Replace("#amount#", string.Empty);

                    PrefabManager.instance.sConfirmText.text = sBConfirmText;
                    GameManager.SetLayer(PrefabManager.instance.sConfirmText.transform.parent, buttonLayer);
                }
                else {
                    // Without the shop window no question is asked. The closing branch runs first,
                    // hiding sItem and putting buttonLayer back to UI, and then SManager.Ba buys
                    // the item.
                    ToggleSConfirmWindow(false, sItem);
                    SManager.Ba(objectKind, objectType, sItem, true);
                }
            }
            //not enough acorns
            else {
                // Without enough acorns, the same dialog shows a message instead; the buy button
                // is hidden and the cancel button is given sItem.
                PrefabManager.instance.sConfirmText.text = TextManager.GetText("not enough acorns");
                GameManager.SetLayer(PrefabManager.instance.sConfirmText.transform.parent, buttonLayer);
                GameManager.SetLayer(PrefabManager.instance.sConfirmBuy.transform, (int)layerTypes.hidden);
                PrefabManager.instance.sConfirmCancel.sItemButton = sItem;

                // With DataManager.billing set, the buy-acorns button is shown and the cancel
                // button moves 0.34 to the left; without it, cancel moves to x 0. Closing puts
                // cancel back at x -1.52.
                if (DataManager.billing) {
                    PrefabManager.instance.sConfirmBuyAcorn.gameObject.SetActive(true);
                    PrefabManager.instance.sConfirmBuyAcorn.sItemButton = sItem;
                    PrefabManager.instance.sConfirmCancel.transform.localPosition = new Vector3(PrefabManager.instance.sConfirmCancel.transform.localPosition.x - 0.34f, PrefabManager.instance.sConfirmCancel.transform.localPosition.y, PrefabManager.instance.sConfirmCancel.transform.localPosition.z);
                }
                else {
                    PrefabManager.instance.sConfirmCancel.transform.localPosition = new Vector3(0f, PrefabManager.instance.sConfirmCancel.transform.localPosition.y, PrefabManager.instance.sConfirmCancel.transform.localPosition.z);
                }

                // The tracked value is the price rounded to an int, so 49.6 becomes 50.
                TrackManager.Track(trackEventNames.notEnoughAcorn, Mathf.RoundToInt(price), objectType);
            }

            // Every opening path ends by pointing the back button at closing this dialog for the
            // same sItem.
            backButtonProcedure = delegate() { ToggleSConfirmWindow(false, sItem); };
        }
        //Close Window
        else if (!show) {

            // Closing hides the dialog, turns off the buy-acorns button and returns the cancel
            // button to x -1.52, undoing the not-enough-acorns layout.
            GameManager.SetLayer(PrefabManager.instance.sConfirmText.transform.parent, (int)layerTypes.hidden);

            if (PrefabManager.instance.sConfirmBuyAcorn.gameObject.activeSelf)
                PrefabManager.instance.sConfirmBuyAcorn.gameObject.SetActive(false);

            if (PrefabManager.instance.sConfirmCancel.transform.localPosition.x != -1.52f)
                PrefabManager.instance.sConfirmCancel.transform.localPosition = new Vector3(-1.52f, PrefabManager.instance.sConfirmCancel.transform.localPosition.y, PrefabManager.instance.sConfirmCancel.transform.localPosition.z); ;

            // While the shop window is still open, its layers come back (buttons 26, shop 28) and
            // the back button calls ToggleSWindow for category Scat.i.
            if (sWindowOpen) {
                buttonLayer = 26;
                sLayer = 28;
                backButtonProcedure = delegate() { ToggleSWindow(Scat.i, -1, true, true); };
            }
            else {
                // Without the shop window, sItem goes to the hidden layer, and in the map menu
                // dragLayer goes back to 27.
                if (sItem != null)
                    GameManager.SetLayer(sItem.transform, (int)layerTypes.hidden);

                buttonLayer = (int)layerTypes.UI;
                if (GameManager.instance.gameScene == gameScenes.mapMenu)
                    dragLayer = 27;
            }

            // On closing, the fade coroutine runs only while the fade screen is off the hidden
            // layer.
            if (PrefabManager.instance.fadeScreen.gameObject.layer != (int)layerTypes.hidden) {
                StartCoroutine(ToggleFadeScreen(true));
            }
        }
    }



    /// <summary>
    /// Does nothing when the wait text has no parent. Showing the dialog puts it on layer 29, and
    /// SWaitWindowTimer checks for that layer on every pass, so moving the dialog to the hidden
    /// layer here is what ends that coroutine.
    /// </summary>
    internal void ToggleSWaitWindow(bool show) {
        if (PrefabManager.instance.sWaitText.transform.parent != null) {
            if (show) {

                StartCoroutine(ToggleFadeScreen(true));
                sLayer = 29;
                buttonLayer = 50;
                GameManager.SetLayer(PrefabManager.instance.sWaitText.transform.parent, 29);
                // Starting the coroutine by its string name means
                // StopCoroutine("SWaitWindowTimer") can stop it.
                StartCoroutine("SWaitWindowTimer");
                backButtonProcedure = delegate() { ToggleSWaitWindow(false); };

            }
            else {

                // Hiding points the back button at ToggleSWindow, turns off the cancel button the
                // timer may have shown, and restores the shop's layers (buttons 26, shop 28).
                backButtonProcedure = delegate() { ToggleSWindow(Scat.i, -1, true, true); };

                StartCoroutine(ToggleFadeScreen(false));
                GameManager.SetLayer(PrefabManager.instance.sWaitText.transform.parent, (int)layerTypes.hidden);
                if (PrefabManager.instance.sWaitCancel.gameObject != null)
                    PrefabManager.instance.sWaitCancel.gameObject.SetActive(false);
                sLayer = 28;
                buttonLayer = 26;
            }
        }
    }

    /// <summary>
    /// Adds trailing dots to the wait text every 0.5 s. The dot count runs 0, 1, 2, 3, 4 and then
    /// resets, so the text cycles through five steps. The counter i reaches 90 after 90 ticks, so
    /// on the 91st tick (about 45.5 s) the cancel button is activated, and it is set active again
    /// on every tick after that.
    /// </summary>
    public IEnumerator SWaitWindowTimer() {
        string sWaitText = TextManager.GetText("contacting store");
        string loadText = string.Empty;

        if (PrefabManager.instance.sWaitText != null) {
            PrefabManager.instance.sWaitText.text = sWaitText;
        }
        if (PrefabManager.instance.sWaitCancel.gameObject != null) {
            PrefabManager.instance.sWaitCancel.gameObject.SetActive(false);
        }

        int i = 0;

        // Reading the layer on each pass means the loop also ends when the text leaves layer 29 or
        // is destroyed, not only when the shop closes.
        while (sWindowOpen && PrefabManager.instance.sWaitText != null && PrefabManager.instance.sWaitText.gameObject.layer == 29) {
            PrefabManager.instance.sWaitText.text = sWaitText + loadText;

            yield return new WaitForSeconds(0.5f);

            if (loadText.Length < 4) {
                loadText += ".";
            } else {
                loadText = string.Empty;
            }

            if (i < 90) {
                i++;
            } else {
                if (PrefabManager.instance.sWaitCancel != null)
                    PrefabManager.instance.sWaitCancel.gameObject.SetActive(true);
            }
        }
        yield break;
    }

    /// <summary>
    /// Starts a coroutine that waits for SManager.gotSver before passing sku and devP to
    /// SManager.PC.
    /// </summary>
    internal void SpCWait(string sku, string devP) {
        this.StartCoroutine(this.SpCWaitRoutine(sku, devP));
    }

    /// <summary>
    /// Polls SManager.gotSver every 0.5 s. After 200 counted polls, on the 201st (about 100.5 s),
    /// SManager.PFailed is called with gotVer as its flag and PC is never reached. If gotSver is
    /// already true, PC runs at once without waiting.
    /// </summary>
    private IEnumerator SpCWaitRoutine(string sku, string devP) {

        int i = 0;
        while (!SManager.gotSver) {
            yield return new WaitForSeconds(0.5f);
            if (i < 200) {
                i++;
            } else {
                if (SManager.gotVer)
                    SManager.PFailed(sku, true);
                else
                    SManager.PFailed(sku, false);

                yield break;
            }
        }
        if (SManager.gotSver) SManager.PC(sku, devP);
        yield break;
    }

    /// <summary>
    /// Only changes the text while the wait dialog is on layer 29. While the timer loop runs, it
    /// rewrites the text from its own saved string on each tick, so this text lasts until the next
    /// 0.5 s tick.
    /// </summary>
    internal void sUpdateWaitText() {
        if (PrefabManager.instance.sWaitText != null && PrefabManager.instance.sWaitText.gameObject.layer == 29) {
            PrefabManager.instance.sWaitText.text = TextManager.GetText("verifying purchase");
        }
    }

    /// <summary>
    /// Does nothing when the retry button has no parent. Showing puts the dialog on layer 29 and
    /// sets sLayer to noButtons; sVer picks the verify-failed text over the connect-failed text,
    /// and item is stored on the retry button. Hiding restores buttons 26 and shop 28.
    /// </summary>
    internal void ToggleSFailedWindow(bool show, string item = "", bool sVer = false) {
        if (PrefabManager.instance.sFailedRetry.transform.parent != null) {

            if (show) {
                StartCoroutine(ToggleFadeScreen(true));
                sLayer = (int)layerTypes.noButtons;
                buttonLayer = 29;

                PrefabManager.instance.sFailedRetry.sItem = item;

                if (PrefabManager.instance.sFailedText != null) {
                    if (sVer) {
                        PrefabManager.instance.sFailedText.text = TextManager.GetText("verify purchase failed");
                    } else {
                        PrefabManager.instance.sFailedText.text = TextManager.GetText("connect to store failed");
                    }
                }
                GameManager.SetLayer(PrefabManager.instance.sFailedRetry.transform.parent, 29);
            } else {
                StartCoroutine(ToggleFadeScreen(false));
                GameManager.SetLayer(PrefabManager.instance.sFailedRetry.transform.parent, (int)layerTypes.hidden);
                sLayer = 28;
                buttonLayer = 26;
            }
        }
    }

    /// <summary>
    /// Always refreshes the amounts. Only in the map menu with the upgrade window open does it tint
    /// that window's acorn text in color, which ResetTextColor turns back to colorYellow after 0.8
    /// s.
    /// </summary>
    internal void UpdateLeafFields(Color color) {
        UpdateLeafFieldsAmount();

        if (GameManager.instance.gameScene == gameScenes.mapMenu && upgradeWindowOpen) {
            PrefabManager.instance.upgradeAcornAmount.renderer.material.color = color;
            StartCoroutine(ResetTextColor(PrefabManager.instance.upgradeAcornAmount));
        }

    }

    /// <summary>
    /// Does the same for the shop window's acorn text sAAmount, gated on sWindowOpen.
    /// </summary>
    internal void UpdateAcornFields(Color color) {
        UpdateAcornFieldsAmount();

        if (GameManager.instance.gameScene == gameScenes.mapMenu && sWindowOpen) {
            PrefabManager.instance.sAAmount.renderer.material.color = color;
            StartCoroutine(ResetTextColor(PrefabManager.instance.sAAmount));
        }
    }



    /// <summary>
    /// sInventoryAmounts and inventoryData must each have at least inventoryList.Length entries, or
    /// the indexing throws.
    /// </summary>
    internal void SInventoryAmounts() {
        for (int i = 0; i < DataManager.inventoryList.Length; i++) {
            PrefabManager.instance.sInventoryAmounts[i].text = string.Empty + DataManager.inventoryData[i]["amount"];
        }
    }

    /// <summary>
    /// Five frames at x1.05 followed by five frames at /1.05 bring the scale back to the start.
    /// </summary>
    internal IEnumerator sInventoryHighlight(int i) {

        //Scale up
        for (int n = 0; n < 5; n++) {
            // Only x and y are scaled, and z is kept. After five steps the scale is 1.05^5, about
            // 1.276 times the start.
            PrefabManager.instance.sInventoryIcons[i].transform.localScale = new Vector3(PrefabManager.instance.sInventoryIcons[i].transform.localScale.x * 1.05f,
                                                                                          PrefabManager.instance.sInventoryIcons[i].transform.localScale.y * 1.05f,
                                                                                          PrefabManager.instance.sInventoryIcons[i].transform.localScale.z);
            // Yielding 0 waits one frame, so each scale step takes one frame.
            yield return 0;
        }
        // Holds the icon at full size for 0.3 s before shrinking it.
        yield return new WaitForSeconds(.3f);
        //Scale down
        for (int n = 0; n < 5; n++) {
            PrefabManager.instance.sInventoryIcons[i].transform.localScale = new Vector3(PrefabManager.instance.sInventoryIcons[i].transform.localScale.x / 1.05f,
                                                                                         PrefabManager.instance.sInventoryIcons[i].transform.localScale.y / 1.05f,
                                                                                         PrefabManager.instance.sInventoryIcons[i].transform.localScale.z);
            yield return 0;
        }

        yield break;

    }

    /// <summary>
    /// Nothing happens while a pop-up or tooltip shows, or before any level has been played. The
    /// rate window is tested first and ignores popUpDate; the facebook and unit pop-ups also need
    /// the current time to be at or past DataManager.popUpDate, which each shown pop-up pushes 30
    /// minutes ahead.
    /// </summary>
    void CheckPopUp() {

        if (popUpShowing || tooltipShowing)
            return;

        if (DataManager.playedALevel) {

            // The rate and facebook pop-ups need a won last level, more than one level played, and
            // a language other than cn.
            if (DataManager.lastLevelVictory && DataManager.playedALevelNum > 1 && DataManager.language != languages.cn) {

                // The PlayerPrefs key "PopUpDate" plus the type name reads 0 until SavePopUpDate
                // writes -1 or a time, so any other value keeps the pop-up from coming back. The
                // rate window also needs the level entry at index 16 to have status 1.
                int rate = PlayerPrefs.GetInt("PopUpDate" + popUpTypes.rate, 0);
                if (rate == 0 && DataManager.levelDataList[16]["status"] == 1) {
                    ToggleRateWindow();
                    return;
                }

                if (DateTime.Now.CompareTo(DataManager.popUpDate) >= 0) {

                    //facebook popup
                    int facebook = PlayerPrefs.GetInt("PopUpDate" + popUpTypes.facebook, 0);
                    // The facebook pop-up needs a stored 0, the facebook setting at 0, and the
                    // level entry at index 9 with status 1.
                    if (facebook == 0 && DataManager.settings["facebook"] == 0 && DataManager.levelDataList[9]["status"] == 1) {
                        PopUpShow((int)popUpTypes.facebook);
                        return;
                    }
                }
            }

            //play same unit popup
            if (DateTime.Now.CompareTo(DataManager.popUpDate) >= 0) {
                // Collects every qualifying unit and shows one of them at random.
                List<int> unitsPlayed = new List<int>();
                for (int i = 0; i < DataManager.unitList.Length; i++) {
                    // A unit qualifies when it is not the player, has not had a pop-up yet, is
                    // above level 3, and its unlock entry has an amount below 1.
                    if (DataManager.unitList[i] != (int)objectTypes.player
                        && DataManager.unitPopup[i] != 1
                        && DataManager.unitDataList[i]["lv"] > 3
                        && GameManager.IntArrayContains(DataManager.unlockList, DataManager.unitList[i])
                        && DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, DataManager.unitList[i])]["amount"] < 1) {
                        unitsPlayed.Add(DataManager.unitList[i]);
                    }
                }
                if (unitsPlayed.Count > 0) {
                    // Random.Range with ints excludes the upper bound, so any index from 0 to
                    // Count-1 can be picked.
                    int commonUnit = unitsPlayed[UnityEngine.Random.Range(0, unitsPlayed.Count)];
                    PopUpShow((int)popUpTypes.unitUnlock, commonUnit);
                    // unitPopup is indexed like unitList, and setting it to 1 removes this unit
                    // from later candidate lists.
                    DataManager.unitPopup[GameManager.IndexOfInt(DataManager.unitList, commonUnit)] = 1;
                }
            }
        }
    }

    /// <summary>
    /// Does not open while another pop-up shows or when the texture fails to load. Otherwise it
    /// sets the pop-up button's release handler, dims the fade screen to 0.8 on the UI layer, and
    /// moves the pop-up to y 0, the position PopUpHide checks for.
    /// </summary>
    private void PopUpShow(int popUpType, int objectType = -1) {
        if (PrefabManager.instance.popUpButton != null && !popUpShowing) {
            // popUpClicked is cleared here and set to true by either release handler.
            popUpClicked = false;

            switch (popUpType) {
                case (int)popUpTypes.facebook:
                    // The texture goes onto sharedMaterial, so every renderer using that material
                    // shows it; PopUpHide sets it back to null.
                    PrefabManager.instance.popUpButton.thisMesh.renderer.sharedMaterial.mainTexture = (Texture)Resources.Load("PopUp/PopUp_Facebook", typeof(Texture));
                    // A missing texture returns before popUpShowing, popUpDate and the close
                    // handler are set.
                    if (PrefabManager.instance.popUpButton.thisMesh.renderer.sharedMaterial.mainTexture == null)
                        return;

                    // Each show sets the pop-up's one handler, in place of an earlier one.
                    PrefabManager.instance.popUpButton.onReleaseProcedure = delegate {
                        instance.popUpClicked = true;
                        // The settings button's toggle runs only when the facebook setting was not
                        // already 1, before the setting is forced to 1.
                        if (DataManager.settings["facebook"] != 1) {
                            if (PrefabManager.instance.facebookSettingsButton != null) {
                                if (instance.buttonList.ContainsKey(PrefabManager.instance.facebookSettingsButton)) {
                                    instance.buttonList[PrefabManager.instance.facebookSettingsButton].SettingsButtonsToggle();
                                }
                            }
                        }
                        DataManager.settings["facebook"] = 1;
                        DataManager.settings["facebookQuestion"] = 1;
                        // Saving -1 under the facebook key makes CheckPopUp's == 0 test fail from
                        // then on.
                        instance.SavePopUpDate(popUpType, -1);
                        DataManager.instance.SaveSettings();

                        ScoreManager.instance.LoginFacebook();
                        instance.PopUpHide();
                    };
                    break;
                case (int)popUpTypes.unitUnlock:
                    // The path is built from the objectTypes name of objectType, so each unit
                    // needs its own PopUp_ texture under Resources.
                    PrefabManager.instance.popUpButton.thisMesh.renderer.sharedMaterial.mainTexture = (Texture)Resources.Load("PopUp/PopUp_" + (objectTypes)objectType, typeof(Texture));
                    if (PrefabManager.instance.popUpButton.thisMesh.renderer.sharedMaterial.mainTexture == null)
                        return;

                    PrefabManager.instance.popUpButton.onReleaseProcedure = delegate {
                        instance.popUpClicked = true;
                        // Calls ToggleSWindow with Scat.u and this unit's type; this handler does
                        // not call PopUpHide.
                        instance.ToggleSWindow(Scat.u, objectType, true, true);
                    };
                    break;
            }


            PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", .8f);
            PrefabManager.instance.fadeScreen.gameObject.layer = (int)layerTypes.UI;

            // y 0 is the shown position PopUpHide tests for, and y 22 is where it parks the
            // pop-up.
            PrefabManager.instance.popUpButton.transform.parent.position = new Vector3(0f, 0f, -2f);
            popUpShowing = true;
            // Sets the earliest time for the next timed pop-up 30 minutes from now.
            DataManager.popUpDate = DateTime.Now.AddMinutes(30);
        }

        if (PrefabManager.instance.popUpCloseButton != null) {
            // The close handler is set even when the pop-up did not open, in place of an earlier one.
            PrefabManager.instance.popUpCloseButton.onReleaseProcedure = delegate { instance.PopUpHide(popUpType); };
        }


    }

    /// <summary>
    /// Uses the same key CheckPopUp reads. -1 marks the pop-up as answered, and a time from
    /// GameManager.getTime marks it as closed; both are non-zero, so either blocks the rate and
    /// facebook pop-ups.
    /// </summary>
    private void SavePopUpDate(int popUpType, int sec) {
        PlayerPrefs.SetInt("PopUpDate" + (popUpTypes)popUpType, sec);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Only a pop-up at y 0 is moved back to y 22, has its texture cleared, and hides the fade
    /// screen and feedback object; the rest of the method runs either way. A popUpType other than
    /// -1 stores the close time under that type's key.
    /// </summary>
    internal void PopUpHide(int popUpType = -1) {
        if (PrefabManager.instance.popUpButton != null)
            if (PrefabManager.instance.popUpButton.transform.parent != null) {
                if (PrefabManager.instance.popUpButton.transform.parent.position.y == 0f) {
                    PrefabManager.instance.popUpButton.transform.parent.position = new Vector3(0f, 22f, -2f);
                    PrefabManager.instance.popUpButton.thisMesh.renderer.sharedMaterial.mainTexture = null;
                    PrefabManager.instance.fadeScreen.gameObject.layer = (int)layerTypes.hidden;
                    PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", 0f);
                    if (PrefabManager.instance.popUpFeedback != null) {
                        PrefabManager.instance.popUpFeedback.gameObject.SetActive(false);
                    }
                }
            }
        if (popUpType != -1) {
            SavePopUpDate(popUpType, GameManager.getTime());
        }

        popUpShowing = false;
        // buttonLayer goes back to UI only when it is not 30 and none of the shop, upgrade or
        // daily windows is open.
        if (buttonLayer != 30 && !sWindowOpen && !upgradeWindowOpen && !dailyWindowOpen) {
            buttonLayer = (int)layerTypes.UI;
        }
    }

    /// <summary>
    /// renderer.material gives this renderer its own material instance, so only this text's colour
    /// changes.
    /// </summary>
    internal IEnumerator ResetTextColor(TextMesh textMesh) {
        yield return new WaitForSeconds(.8f);
        textMesh.renderer.material.color = colorYellow;
    }

    /// <summary>
    /// Fills the array from the right with the last length digits of n, padding with leading zeros:
    /// n 42 with length 4 gives [0,0,4,2], and n 1234 with length 2 gives [3,4]. A negative n gives
    /// negative digits, since % keeps the sign.
    /// </summary>
    internal static int[] ToDigitArray(int n, int length) {
        int[] result = new int[length];
        for (int i = 0; i < result.Length; i++) {
            result[result.Length - i - 1] = n % 10;
            n /= 10;
        }
        return result;
    }

    /// <summary>
    /// Counts the digits of n: 0 gives 1, 999 gives 1 + 2 = 3, and 1000 gives 4. Math.Log10 of a
    /// negative n is NaN, so the count has meaning only for n of 0 or more.
    /// </summary>
    private static int GetDigitArrayLength(int n) {
        if (n == 0)
            return 1;
        else
            return 1 + (int)Math.Log10(n);
    }

    public void HideFoodEffect() {
        foodFieldEffect.gameObject.layer = (int)layerTypes.hidden;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the children still exist until then.
    /// </summary>
    void ClearGui() {
        foreach (Transform t in transform) {
            Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// Builds the text one word at a time and measures the rendered width after each addition,
    /// moving a word to a new line when the width passes lineLength. For cn each character counts
    /// as a word and no spaces are added; otherwise the text is split on single spaces.
    /// renderer.bounds is a world-space size, so lineLength is in world units.
    /// </summary>
    internal static void WrapText(TextMesh textMesh, string text, float lineLength) {

        if (string.IsNullOrEmpty(text)) {
            textMesh.text = "";
            return;
        }

        string[] words = null;

        if (DataManager.language == languages.cn) {
            words = new string[text.Length];
            for (int i = 0; i < text.Length; i++) {
                words[i] = text[i].ToString();
            }
        } else {
            words = text.Split(' ');
        }

        string str = "";
        string prev_w = "";
        for (int i = 0; i < words.Length; i++) {
            if (i == 0) {
                str = words[0];
                textMesh.text = str;
            } else if (i > 0) {
                if (DataManager.language == languages.cn) {
                    str += words[i];
                } else {
                    str = str + " " + words[i];
                }
                textMesh.text = "" + str;
            }

            // The bounds cover the whole text so far, so the widest line, including lines already
            // broken, sets the width.
            if (textMesh.renderer.bounds.size.x > lineLength) {
                // Punctuation may not begin a line, so the word before it moves down with it.
                if (words[i] != "." && words[i] != "," && words[i] != "!" &&
                    words[i] != "?" && words[i] != ")" && words[i] != "-" &&
                    words[i] != ":" && words[i] != "、") {

                    // Cuts the just-added word off the end and re-adds it after a newline; the
                    // joining space stays at the end of the line above.
                    str = str.Substring(0, str.Length - words[i].Length);
                    str = str + "\n" + words[i];

                } else {
                    // Outside Chinese the space that joined the two words goes too.
                    str = str.Substring(0, str.Length - (words[i].Length + prev_w.Length + (DataManager.language == languages.cn || i == 0 ? 0 : 1)));
                    // For example, with "hello world !" too wide at "!", 5 + 1 + 1 characters are
                    // removed, leaving "hello " plus a newline plus "world!".
                    str = str + "\n" + prev_w + words[i];
                }
                textMesh.text = str;
            }
            prev_w = words[i];
        }
    }

    /// <summary>
    /// Splits text at Environment.NewLine, then cuts each line into pieces of at most width
    /// characters, each followed by a newline. Widths below 1 return text unchanged, and empty text
    /// gives an empty result. For example, "ab cd" with width 3 gives "ab", a newline, "cd", a
    /// newline.
    /// </summary>
    public static string WordWrap(string text, int width) {
        int pos, next;
        StringBuilder sb = new StringBuilder();

        // Lucidity check
        if (width < 1)
            return text;

        // Parse each line of text
        for (pos = 0; pos < text.Length; pos = next) {
            // Find end of line
            int eol = text.IndexOf(Environment.NewLine, pos);

            // When no newline follows, the rest of the text is treated as the last line.
            if (eol == -1)
                next = eol = text.Length;
            else
                next = eol + Environment.NewLine.Length;

            // Copy this line of text, breaking into smaller lines as needed
            if (eol > pos) {
                do {
                    int len = eol - pos;

                    if (len > width)
                        len = BreakLine(text, pos, width);

                    sb.Append(text, pos, len);
                    sb.Append(Environment.NewLine);

                    // Trim whitespace following break
                    pos += len;

                    // Whitespace after a break is skipped so the next piece starts on a non-space
                    // character.
                    while (pos < eol && Char.IsWhiteSpace(text[pos]))
                        pos++;
                } while (eol > pos);
            } else sb.Append(Environment.NewLine); // Empty line
        }
        return sb.ToString();
    }

    /// <summary>
    /// Starts at text[pos + max], the character just past the limit, so a space right after max
    /// characters lets the full width be used. With no whitespace found it returns max, cutting
    /// inside a word. WordWrap calls this only when the line is longer than max, so pos + max stays
    /// inside text.
    /// </summary>
    static int BreakLine(string text, int pos, int max) {
        // Find last whitespace in line
        int i = max;
        while (i >= 0 && !Char.IsWhiteSpace(text[pos + i]))
            i--;

        // If no whitespace found, break at maximum length
        if (i < 0)
            return max;

        // Find start of whitespace
        while (i >= 0 && Char.IsWhiteSpace(text[pos + i]))
            i--;

        // Return length of text before whitespace
        return i + 1;
    }

    /// <summary>
    /// Opens only when the window's parent is on the hidden layer; otherwise any call, even with
    /// show true, runs the hide branch. Opening writes -1 to the rate key at once, so CheckPopUp
    /// never offers the window again, and pushes popUpDate 30 minutes ahead.
    /// </summary>
    internal void ToggleRateWindow(bool show = true) {
        if (PrefabManager.instance.rateSubmitYes.transform.parent != null) {
            if (show && PrefabManager.instance.rateSubmitYes.transform.parent.gameObject.layer == (int)layerTypes.hidden) {
                PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", .8f);
                PrefabManager.instance.fadeScreen.gameObject.layer = (int)layerTypes.UI;

                GameManager.SetLayer(PrefabManager.instance.rateSubmitYes.transform.parent, 26);
                SavePopUpDate((int)popUpTypes.rate, -1);

                popUpShowing = true;
                DataManager.popUpDate = DateTime.Now.AddMinutes(30);
            } else {
                PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", 0f);
                PrefabManager.instance.fadeScreen.gameObject.layer = (int)layerTypes.hidden;

                GameManager.SetLayer(PrefabManager.instance.rateSubmitYes.transform.parent, (int)layerTypes.hidden);

                popUpShowing = false;
                // Uses the same rule as PopUpHide for handing buttons back to the UI layer.
                if (buttonLayer != 30 && !sWindowOpen && !upgradeWindowOpen && !dailyWindowOpen) {
                    buttonLayer = (int)layerTypes.UI;
                }
            }
        }
    }

    /// <summary>
    /// Hides the rating stars and shows the yes/no feedback question on the rate window.
    /// </summary>
    public void RateWindowSubmit() {
        // Does nothing unless rateText, the stars' parent and both submit buttons are present.
        if (PrefabManager.instance.rateText != null && PrefabManager.instance.rateStars[0].transform.parent != null) {
            if (PrefabManager.instance.rateSubmitNo != null && PrefabManager.instance.rateSubmitYes != null) {
                GameManager.SetLayer(PrefabManager.instance.rateStars[0].transform.parent, (int)layerTypes.hidden);
                PrefabManager.instance.rateSubmitNo.gameObject.SetActive(true);
                PrefabManager.instance.rateSubmitYes.gameObject.SetActive(true);

                PrefabManager.instance.rateText.text = TextManager.GetText("share feedback");
            }
        }
    }

    public void HideRateWindow() {
        ToggleRateWindow(false);
    }

    /// <summary>
    /// Ignores duplicates, so each state is advanced at most once per frame by Animate.
    /// </summary>
    void PlayAnimation(AnimationState state) {
        if (!animationStates.Contains(state))
            animationStates.Add(state);
    }

    void StopAnimation(AnimationState state) {
        if (animationStates.Contains(state))
            animationStates.Remove(state);
    }

    /// <summary>
    /// Loops while animationStates is non-empty and exits once it empties, so it has to be started
    /// again for states added later. While Time.timeScale is 0, each state is forced to full
    /// weight, enabled, and moved on by the real time since the last frame.
    /// </summary>
    public IEnumerator Animate() {
        while (animationStates.Count > 0) {
            if (Time.timeScale == 0) {
                for (int i = 0; i < animationStates.Count; i++) {
                    AnimationState state = (AnimationState)animationStates[i];
                    state.weight = 1;
                    state.enabled = true;
                    state.time += Time.realtimeSinceStartup - lastRealTime;
                }
            }
            // Updated on every frame, paused or not, so the first paused frame adds only one
            // frame's real time.
            lastRealTime = Time.realtimeSinceStartup;
            yield return new WaitForEndOfFrame();
        }
        yield break;
    }

    /// <summary>
    /// Wait for sec seconds or for user input, then set Time.timeScale to 1.
    /// </summary>
    /// <param name="sec">Seconds to wait</param>
    IEnumerator CustomUnpause(float sec) {
        // newTouch is cleared first, so only a later setting of it ends the wait early;
        // realtimeSinceStartup keeps counting while timeScale is 0.
        newTouch = false;
        float stopTime = Time.realtimeSinceStartup + sec;
        while (!newTouch) {
            if (Time.realtimeSinceStartup > stopTime)
                break;
            yield return new WaitForEndOfFrame();
        }
        Time.timeScale = 1f;
    }

    #endregion

}
