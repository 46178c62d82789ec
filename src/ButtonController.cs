/*
 * A MonoBehaviour for a 3D GUI button. Awake registers the button in GuiManager.buttonList under
 * its Transform. Start reads buttonType, and often objectType, objectKind, language, settings and
 * tutorial state, to build onReleaseProcedure, a multicast delegate of release handlers. Callers
 * use OnPress and UnPress for the highlight and OnRelease to run the handlers in subscription
 * order and play the click sound. buttonActive and timerRunning work with the Invoke-driven
 * cooldown and the cached normal and dark materials to decide whether a button looks usable and
 * counts as usable. The other methods serve the store, achievement, daily, save-slot, settings and
 * upgrade windows, and are called from these handlers or from managers.
 */
using UnityEngine;
using System.Collections;
using System;

public class ButtonController : MonoBehaviour {
  public bool buttonActive = true; //is the button currently available to be pressed by the user
  public objectKinds objectKind; //what kind of game object does the button represent
  public objectTypes objectType; //what type of game object does the button represent
  public buttonTypes buttonType; //for the GuiManager' buttonList to see always which function belongs to the button
  public Transform thisTransform; //the trasform of the button as a gameObject
  public MeshFilter thisMesh; //mesh of as gameObject attached Model, can be main mesh of button
  public MeshFilter thisMesh2; //mesh of as gameObject attached Model, can be secundary of button
  public MeshFilter thisMesh3; //mesh of as gameObject attached Model, can be secundary of button
  public TextMesh textMesh; // child object the with 3D Text that is used for the buttons text
  public TextMesh textMesh2; // another buttons text for additional text
  public Transform notif; // the notification bubble of the uiButton
  public TextMesh notifText; // the text that is displayed inside the notification bubble
  /// <summary>
  /// ButtonTimer puts this on the UI layer and plays fadeTimerAnim on it for the whole cooldown,
  /// and ButtonTimerStop hides it again, so every unit or action button needs it assigned.
  /// </summary>
  internal Transform fadeTimer; //timer fill overlay object
  /// <summary>
  /// The toolTipNext handlers read this. In the map menu the value 100 spawns the start marker and
  /// any other value goes to NewTooltip; in a level only 13 hides the tooltip and shows the
  /// continue bar.
  /// </summary>
  internal int nextTooltip = 200;
  /// <summary>
  /// This is used both as the Invoke delay in ButtonTimer and as the divisor for the fade clip
  /// speed, so the overlay and the cooldown end together. ChangeTimer raises anything below 2 to 2.
  /// </summary>
  internal int currentRefreshTime; //the actual refresh time, could be altered be certain skill upgrades or items
  internal int refreshTime; //the minimum refresh time for the button
  /// <summary>
  /// While this is true, ActivateButton and DeActivateButton change nothing, so no other code can
  /// re-enable or re-darken a button mid-cooldown. Only ButtonTimerStop clears it.
  /// </summary>
  private bool timerRunning; // is the button currently recharging or not
  public int thisSaveSlot = 0; //the id of the save slot which can be asigned to a save window button
  /// <summary>
  /// OwnStart sets this when the numeric value of buttonType appears in
  /// GuiManager.buttonUseHighlight.
  /// </summary>
  internal bool useHighlight = false;
  /// <summary>
  /// OnRelease plays the click only while this is true. OwnStart clears it for several types; for
  /// levelSelect it is cleared only on the path that starts MapLevelSelect, which plays its own
  /// select sound.
  /// </summary>
  bool playClick = true;
  /// <summary>
  /// FadeEffect stores the text colour here before halving it and writes it back when un-fading, so
  /// a fade has to come before the matching un-fade to restore the real colour.
  /// </summary>
  Color textColor; //defaut color for text (children) gameObject
  internal Procedure onReleaseProcedure; // buttone actions that are executed after the button is released on it
  /// <summary>
  /// SetMeshMaterials fills this once; null means the cache has not been built, which FadeEffect
  /// checks before it uses either array.
  /// </summary>
  Material[] thisMeshMaterials = null; // the buttons original materials
  Material[] thisMeshDarkMaterials = null; // the button faded materials
  /// <summary>
  /// This names the clip on fadeTimer's Animation. Its speed is set to length / currentRefreshTime,
  /// so a 1 s clip with a 10 s cooldown runs at speed 0.1 and lasts the full 10 s.
  /// </summary>
  internal string fadeTimerAnim = "idle";
  ButtonController saveSlotButton; //the button controller of the save slot button via the delete window
  /// <summary>
  /// Digit objects indexed as [digit slot, digit value 0 to 9]. Slot 0 is shown only for amounts of
  /// 10 or more; slot 1 is updated on every call.
  /// </summary>
  Transform[,] inventoryNumber = new Transform[2, 10];
  /// <summary>
  /// The first array holds the digits requested now and the second the digits currently shown.
  /// ChangeInventoryNumber compares them so layers are only touched when a digit changes.
  /// </summary>
  int[] inventoryAmountArray = new int[2];
  int[] oldInventoryAmountArray = new int[2];
  /// <summary>
  /// On a rateStar button this is the star's value. Release changes every star whose value is at or
  /// below it, and values above 3 lead to RateWindowSubmit instead of HideRateWindow.
  /// </summary>
  public int rateValue;
  internal int unitCost; // food cost of the unit button
  /// <summary>
  /// ToggleUpgradeArrow moves this forward or back in z, and FadeEffect swaps it between the dark
  /// and normal GUI material.
  /// </summary>
  internal Transform upgradeArrow;
  internal Transform upgradeArrowMesh;
  /// <summary>
  /// Upgrade adds this to DataManager.leafAmountSpent when it is above 0; this class only reads it.
  /// </summary>
  internal int upgradeCost;
  private Transform noTarget;
  /// <summary>
  /// OwnStart reads this once, so it must be set before Start runs. Above 28 without the full
  /// version the button opens the coming-soon window instead of a level.
  /// </summary>
  internal int buttonLevel; // the level a map level button starts
  public Transform scTransform; // store catalogue container
  public Transform scSliderTransform;
  public Transform scContainerTransform;
  public MeshFilter sItemMesh;
  public MeshFilter sItemBGMesh;
  public MeshFilter sItemPriceBGMesh;
  public Transform sSliderUnlocked;
  public Transform sSliderLocked;
  public TextMesh sd; // store item description
  public TextMesh sp; // store item price
  public TextMesh sAmount;
  /// <summary>
  /// Chooses the tab caption, the purchase path for sItem buttons and which container sCatSwitch
  /// reveals; Scat.i also shows sInventory.
  /// </summary>
  public Scat sCat;
  public TextMesh sCatTopText;
  public TextMesh sCatBottomText;
  public ButtonController sItemButton;
  /// <summary>
  /// aStatusCheck looks this up in AchievementManager.achievementList to find this item's status
  /// entry.
  /// </summary>
  internal int aType;
  public Transform aIcon;
  public Transform aClaimButton;
  public TextMesh aClaimButtonText;
  /// <summary>
  /// Picks the localized caption of an aTab button.
  /// </summary>
  public aCategories aCategory;
  public Transform acTransform; // achievement catalogue container
  public Transform acSliderTransform;
  public Transform acContainerTransform;
  /// <summary>
  /// An aAccept button passes this to GuiManager.AcceptAItem on release.
  /// </summary>
  internal ButtonController aItem;
  public Transform inventoryText;
  /// <summary>
  /// The sFailedRetry handler passes this string to SManager.B.
  /// </summary>
  internal string sItem;
  public Transform saleIcon;
  public Transform levelButton;
  /// <summary>
  /// DailyStatusCheck compares this with DataManager.dailyAwardIndex. Lower is drawn as a past
  /// entry; equal can be claimable if the date check passes.
  /// </summary>
  internal int dailyIndex;
  internal ButtonController dailyItem;
  public Transform dailyEffect;
  /// <summary>
  /// The count shown on a consumeItem button, and the inventoryData row it is written back to after
  /// each use.
  /// </summary>
  internal int consumeAmount;
  internal int consumeIndex;
  public Transform[] stars = new Transform[3];

  /// <summary>
  /// Unity runs Awake on scene objects before any Start, so registering here lets Start code and
  /// handlers find other buttons in buttonList.
  /// </summary>
  public void Awake() {
    OwnAwake();
  }

  void OwnAwake() {
    thisTransform = transform;
    // The key is the Transform, which is why handlers in this class can find a parent button's
    // controller through buttonList[thisTransform.parent].
    GuiManager.instance.buttonList.Add(thisTransform, this);
    // Only these three types are localized in Awake; other captions are set in OwnStart, and
    // English keeps the text authored on the TextMesh.
    if (textMesh != null && DataManager.language != languages.en) {
      switch (buttonType) {
        case buttonTypes.unPause:
          textMesh.text = TextManager.GetText("unpause");
          break;
        case buttonTypes.pauseMapMenu:
          textMesh.text = TextManager.GetText("quit");
          break;
        case buttonTypes.pauseRestart:
          textMesh.text = TextManager.GetText("restart");
          break;
      }
    }
  }

  public void Start() {
    OwnStart();
  }

  /// <summary>
  /// Every branch here is chosen once. Data read at this point (settings, inventory amounts,
  /// tutorial level, language, debug mode) is a snapshot from Start, and only handlers that re-read
  /// data inside their delegate see later changes.
  /// </summary>
  void OwnStart() {
    // The scan stops at the first match; an empty buttonUseHighlight leaves useHighlight false.
    for (int i = 0; i < GuiManager.buttonUseHighlight.Length; i++) {
      if (GuiManager.buttonUseHighlight[i] == (int)buttonType) {
        useHighlight = true;
        break;
      }
    }
    // Materials are cached before any case below calls DeActivateButton, so the dark set is built
    // from the button's original materials.
    SetMeshMaterials();
    switch (buttonType) {
      case buttonTypes.unit:
        playClick = false;
        // A unit button starts darkened, and GuiManager.UnitButtonCheck is called when a cooldown
        // ends.
        DeActivateButton();
        //disable the button so it can not be pressed while it is recharging
        onReleaseProcedure += delegate {
          GuiManager.instance.UpdateFoodAmount(-unitCost);
          GameManager.instance.AddObject((int)objectKind, (int)objectType, new Vector3(-1, 0, 0));
          //reset the animation speed
          fadeTimer.animation[fadeTimerAnim].speed = fadeTimer.animation[fadeTimerAnim].length / (currentRefreshTime);
          ButtonTimer();
        };
        // On level 1 at tutorialLevel 2 a second handler follows: it shows tooltip 6 while
        // playerRightAllowed is false, and otherwise hides the tooltip only when tooltipStatus[7]
        // is 1.
        if (GameManager.level == 1 && DataManager.tutorialLevel == 2) {
          onReleaseProcedure += delegate {
            if (!GuiManager.instance.playerRightAllowed) {
              GuiManager.instance.NewTooltip(6, true);
            } else {
              if (DataManager.tooltipStatus[7] == 1) {
                GuiManager.instance.HideTooltip();
              }
            }
          };
        }
        break;
      case buttonTypes.action:
        playClick = false;
        // The clip speed is also set at Start for action buttons, so fadeTimer must be assigned
        // for all of them, including types with no case below.
        fadeTimer.animation[fadeTimerAnim].speed = fadeTimer.animation[fadeTimerAnim].length / (currentRefreshTime);
        switch (objectType) {
          case objectTypes.coconutBoost:
            DeActivateButton();
            // On level 1 at tutorialLevel 0 the boost button is hidden and gets no boost handler.
            // Otherwise it registers with PlayerController and four coconut bullets are prepared.
            if (GameManager.level == 1 && DataManager.tutorialLevel == 0) {
              if (thisTransform != null) {
                GameManager.SetLayer(thisTransform, (int)layerTypes.hidden);
              }
            } else {
              PlayerController.instance.AddCoconutBoost(this);
              GameManager.instance.PrepareObject((int)objectKinds.bullet, (int)objectTypes.coconut, 4);
              onReleaseProcedure += delegate {
                // CoconutBoost is skipped while PlayerController.boost is true, but the cooldown
                // timer added after the switch still runs.
                if (!PlayerController.instance.boost) {
                  PlayerController.instance.CoconutBoost();
                }
              };
            }
            // At tutorialLevel 1 on level 1, release also hides the tooltip and sets the time
            // scale back to 1.
            if (GameManager.level == 1 && DataManager.tutorialLevel == 1) {
              onReleaseProcedure += delegate {
                // when the level is spring Onion and the tooltip for the boost button/icon should be hidden on button release
                GuiManager.instance.HideTooltip();
                Time.timeScale = 1;
              };
            }
            break;
          case objectTypes.playerBig:
            onReleaseProcedure += delegate {
              if (!PlayerController.instance.big) {
                PlayerController.instance.MonkeyBig();
              }
            };
            break;
          case objectTypes.bambooSticks:
            // unitCheckCollect is set, and both the dropped action object (count 4) and the
            // apeStick unit (count 25) are prepared before the first drop.
            GameManager.instance.unitCheckCollect = true;
            GameManager.instance.PrepareObject((int)objectKinds.action, (int)objectType, 4);
            GameManager.instance.PrepareObject((int)objectKinds.unit, (int)objectTypes.apeStick, 25);
            onReleaseProcedure += delegate {
              PlayerController.instance.ActionDrop((int)objectTypes.bambooSticks);
            };
            break;
          case objectTypes.coconuts:
            GameManager.instance.unitCheckCollect = true;
            GameManager.instance.PrepareObject((int)objectKinds.action, (int)objectType, 4);
            GameManager.instance.PrepareObject((int)objectKinds.unit, (int)objectTypes.apeCoconut, 25);
            onReleaseProcedure += delegate {
              PlayerController.instance.ActionDrop((int)objectTypes.coconuts);
            };
            break;
          case objectTypes.instantBanana:
            // Only one instant banana object is prepared, and PlayerController is told about the
            // button at Start through AddInstantBanana.
            GameManager.instance.PrepareObject((int)objectKinds.action, (int)objectType, 1);
            PlayerController.instance.AddInstantBanana();
            onReleaseProcedure += delegate {
              PlayerController.instance.InstantBanana();
            };
            break;
          case objectTypes.beeHive:
            GameManager.instance.PrepareObject((int)objectKinds.action, (int)objectType, 1);
            onReleaseProcedure += delegate {
              PlayerController.instance.ActionThrow((int)objectTypes.beeHive);
            };
            break;
          case objectTypes.beaver:
            // The beaver spawns just right of the trunk of the tree at
            // PlayerController.treeGround. For example, a trunk collider bounds max.x of 2.0 gives
            // x 2.3, with y 0.4 and z -0.8.
            PlayerController.instance.AddBeaver(this);
            GameManager.instance.PrepareObject((int)objectKinds.action, (int)objectType, 1);
            onReleaseProcedure += delegate {
              GameManager.instance.AddObject((int)objectKinds.action, (int)objectTypes.beaver,
                                             new Vector3(
                                               GameManager.instance.
                                               treeControllerTable[PlayerController.instance.treeGround].trunk.collider
                                               .bounds.max.x + 0.3f, 0.4f, -0.8f));
            };
            break;
          case objectTypes.fish:
            // The fish button starts its cooldown as soon as Start runs, so it is not usable right
            // away.
            ButtonTimer();
            GameManager.instance.PrepareObject((int)objectKinds.action, (int)objectType, 1);
            onReleaseProcedure += delegate {
              PlayerController.instance.ActionThrow((int)objectTypes.fish);
            };
            break;
        }
        onReleaseProcedure += ButtonTimer; //run the button timer after all the effects are executed
        break;
      case buttonTypes.consumeItem:
        playClick = false;
        switch (objectType) {
          case objectTypes.inventoryMelon:
            onReleaseProcedure += delegate {
              // Release does nothing at 0. From 2 it drops to 1, shows "1", writes 1 to
              // inventoryData[consumeIndex]["amount"], bounces the icon and counts one more
              // consumption in GameManager.
              if (consumeAmount > 0) {
                GameManager.instance.MelonEffect();
                consumeAmount--;
                textMesh.text = consumeAmount.ToString();
                DataManager.inventoryData[consumeIndex]["amount"] = consumeAmount;
                StartCoroutine(ConsumeButtonEffect());
                GameManager.instance.melonConsumed++;
              }
            };
            break;
          case objectTypes.inventoryMushroom:
            onReleaseProcedure += delegate {
              // Same flow as the melon, but with MushroomEffect and mushroomConsumed.
              if (consumeAmount > 0) {
                GameManager.instance.MushroomEffect();
                consumeAmount--;
                textMesh.text = consumeAmount.ToString();
                DataManager.inventoryData[consumeIndex]["amount"] = consumeAmount;
                StartCoroutine(ConsumeButtonEffect());
                GameManager.instance.mushroomConsumed++;
              }
            };
            break;
        }
        break;
      case buttonTypes.powerUpSelect:
        // power up stock amounts
        if (textMesh != null) {
          textMesh.renderer.material.color = GuiManager.colorBrown;
          // The row index comes from IndexOfInt over inventoryList for this objectType; the same
          // lookup is repeated throughout this case.
          textMesh.text = "" + DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType)]["amount"];
        }
        if (DataManager.inventoryData.Length > GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType) &&
            DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType)] != null) {
          // An empty stock disables the power-up for this screen and gets no release handlers.
          if (DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType)]["amount"] ==
              0) {
            if (thisMesh2 != null) {
              // thisMesh2 is pushed 0.4 back in local z to show that the stock is empty.
              thisMesh2.transform.localPosition = new Vector3(thisMesh2.transform.localPosition.x,
                                                              thisMesh2.transform.localPosition.y,
                                                              thisMesh2.transform.localPosition.z + 0.4f);
            }
            buttonActive = false;
          } else {
            // These release handlers are only attached when both thisMesh and the highlight
            // material exist.
            if (thisMesh != null && PrefabManager.instance.guiMaterialHighlight != null) {
              onReleaseProcedure += delegate {
                thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
                // Setting buttonActive false on release limits each power-up button to one use per
                // screen.
                buttonActive = false;
                if (DataManager.inventoryData.Length >
                    GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType) &&
                    DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType)] !=
                    null) {
                  // The amount is decremented and clamped between 0 and its old value, so 3
                  // becomes 2 and 0 stays 0.
                  DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType)][
                    "amount"] =
                    Mathf.Clamp(
                      DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType)][
                        "amount"
                      ] - 1, 0,
                      DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType)][
                        "amount"
                      ]);
                  if (textMesh != null) {
                    textMesh.text = "" +
                                    DataManager.inventoryData[
                                      GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType)]["amount"];
                  }
                }
                if (thisMesh2 != null) {
                  // Each release enlarges thisMesh2 by 10 percent.
                  thisMesh2.transform.localScale = thisMesh2.transform.localScale * 1.1f;
                }
              };
            }
            // The icon is added to GuiManager.powerUpIcons on release only when iconTable has a
            // non-null entry for this objectType.
            if (PrefabManager.instance.iconTable.ContainsKey((int)objectType) &&
                PrefabManager.instance.iconTable[(int)objectType] != null) {
              onReleaseProcedure += delegate {
                GuiManager.instance.powerUpIcons.Add(PrefabManager.instance.iconTable[(int)objectType]);
              };
            }
            // Only these four types set a GameManager power flag; other power-up types still
            // consume stock and add an icon.
            switch (objectType) {
              // which  activation (in-game effect) is to be attached to the power up button
              case objectTypes.inventoryMagnet:
                onReleaseProcedure += delegate {
                  GameManager.instance.powerMagnet = true;
                };
                break;
              case objectTypes.inventoryBurger:
                onReleaseProcedure += delegate {
                  GameManager.instance.powerBurger = true;
                };
                break;
              case objectTypes.inventoryTime:
                onReleaseProcedure += delegate {
                  GameManager.instance.powerTime = true;
                };
                break;
              case objectTypes.inventoryPepper:
                onReleaseProcedure += delegate {
                  GameManager.instance.powerPepper = true;
                };
                break;
            }
          }
        }
        break;
      case buttonTypes.quit:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("quit");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.QuitButton();
        };
        break;
      case buttonTypes.cancelQuit:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("cancel");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.ToggleQuitWindow(false, true);
        };
        break;
      case buttonTypes.pause:
        onReleaseProcedure += delegate {
          GuiManager.instance.TogglePauseWindow(true);
        };
        break;
      case buttonTypes.unPause:
        onReleaseProcedure += delegate {
          GuiManager.instance.TogglePauseWindow(false);
        };
        break;
      case buttonTypes.pauseMapMenu:
        onReleaseProcedure += delegate {
          // When the game is paused (time scale 0), the time scale is 1 only for the
          // ToggleQuitWindow call and then set back to 0. Otherwise MapMenu is loaded directly.
          if (Time.timeScale == 0) {
            Time.timeScale = 1;
            GuiManager.instance.ToggleQuitWindow(true, true);
            Time.timeScale = 0;
          } else {
            GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
          }
        };
        break;
      case buttonTypes.pauseRestart:
        onReleaseProcedure += delegate {
          // Time.timeScale is global, so it is reset to 1 before the Level scene loads.
          Time.timeScale = 1;
          GameManager.instance.gameState = gameStates.finished;
          GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("Level"));
        };
        break;
      case buttonTypes.continueInventoryTooltip:
        onReleaseProcedure += delegate {
          GuiManager.instance.StartCoroutine(GuiManager.instance.ShowInventoryTooltip());
        };
        break;
      case buttonTypes.levelRetry:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("retry");
        }
        onReleaseProcedure += delegate {
          GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("Level"));
        };
        break;
      case buttonTypes.victoryShowUnlock:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("continue");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.StartCoroutine(GuiManager.instance.ShowUnlockObject());
        };
        break;
      case buttonTypes.levelContinue:
        if (DataManager.language != languages.en && textMesh != null) {
          textMesh.text = TextManager.GetText("continue");
        }
        // The target scene is chosen at Start: level 1 with tutorialLevel below 3 reloads Level,
        // and anything else goes to MapMenu.
        if (GameManager.level == 1 && DataManager.tutorialLevel < 3) {
          onReleaseProcedure += delegate {
            // if the level is spring onion and the window is the tutorial level window for the first tutorial level, continue
            GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("Level"));
          };
        } else {
          onReleaseProcedure += delegate {
            GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
          };
        }
        break;
      case buttonTypes.musicToggle:
        // A stored 0 flips the two meshes once at Start so the visual shows the off state. Each
        // release toggles the audio and flips the meshes again.
        if (DataManager.settings["music"] == 0) {
          SettingsButtonsToggle();
        }
        onReleaseProcedure += delegate {
          AudioManager.instance.MusicToggle();
          SettingsButtonsToggle();
        };
        break;
      case buttonTypes.sfxToggle:
        if (DataManager.settings["sfx"] == 0) {
          SettingsButtonsToggle();
        }
        onReleaseProcedure += delegate {
          AudioManager.instance.SfxToggle();
          SettingsButtonsToggle();
        };
        break;
      case buttonTypes.tooltipToggle:
        if (DataManager.settings["tooltip"] == 0) {
          SettingsButtonsToggle();
        }
        onReleaseProcedure += delegate {
          // Only 1 counts as on here: 1 becomes 0, and 0 or any other value becomes 1. The other
          // settings toggles below use the same rule.
          if (DataManager.settings["tooltip"] == 1) {
            DataManager.settings["tooltip"] = 0;
          } else {
            DataManager.settings["tooltip"] = 1;
          }
          SettingsButtonsToggle();
        };
        break;
      case buttonTypes.toolTipNext:
        playClick = false;
        // Which handler is attached depends on the scene at Start: the map menu uses nextTooltip
        // as a tooltip id with 100 as a special case, and the level scene only reacts to 13.
        if (GameManager.instance.gameScene == gameScenes.mapMenu) {
          onReleaseProcedure += delegate {
            if (nextTooltip == 100) {
              // set the map menu first tutorial tap icon hide tooltip overlay to the front
              GameManager.SetLayer(PrefabManager.instance.tooltipBG, 26);
              // stop the tooltip text coroutine
              GuiManager.instance.StopCoroutine("ShowTooltip");
              // The start marker is spawned at an offset of (-9.64, -3.31, -0.2) from the map
              // position.
              Transform thisIconHere =
                (Transform)
                  Instantiate(PrefabManager.instance.tooltipStartHere,
                              new Vector3(PrefabManager.instance.map.position.x - 9.64f,
                                          PrefabManager.instance.map.position.y - 3.31f,
                                          PrefabManager.instance.map.position.z - 0.2f), Quaternion.identity);
              // Parenting to the map makes the marker move with the map.
              thisIconHere.parent = PrefabManager.instance.map;
            } else {
              GuiManager.instance.HideTooltip();
              GuiManager.instance.NewTooltip(nextTooltip, false);
            }
          };
        } else {
          // if the tooltip is showing and it is REALLY! the last one -> hide it
          onReleaseProcedure += delegate {
            // Releases with any other nextTooltip value do nothing in the level scene.
            if (nextTooltip == 13) {
              GuiManager.instance.HideTooltip();
              GuiManager.instance.levelContinueBar.animation.Play("LevelContinueBarShow");
            }
          };
        }
        break;
      case buttonTypes.victoryButton:
        onReleaseProcedure += delegate {
          // The victory button only works in debug mode and inside the level scene; the check runs
          // on every release.
          if (Loader.debugMode && GameManager.instance.gameScene == gameScenes.level) {
            GuiManager.instance.ForceVictory();
          }
        };
        break;
      case buttonTypes.mapDebug:
        // Debug mode decides once at Start whether the button is shown and active or hidden and
        // inactive.
        if (Loader.debugMode) {
          GameManager.SetLayer(thisTransform, (int)layerTypes.UI);
          buttonActive = true;
          onReleaseProcedure += delegate {
            GameManager.instance.MapDebug();
          };
        } else {
          GameManager.SetLayer(thisTransform, (int)layerTypes.hidden);
          buttonActive = false;
        }
        break;
      case buttonTypes.mapNumbers:
        if (Loader.debugMode) {
          GameManager.SetLayer(thisTransform, (int)layerTypes.UI);
          buttonActive = true;
          onReleaseProcedure += delegate {
            GameManager.instance.MapNumbers();
          };
        } else {
          GameManager.SetLayer(thisTransform, (int)layerTypes.hidden);
          buttonActive = false;
        }
        break;
      case buttonTypes.gameOverSkip:
        playClick = false;
        onReleaseProcedure += delegate {
          GuiManager.instance.skipAwardDisplay = true;
        };
        break;
      case buttonTypes.unitSelect:
        onReleaseProcedure += delegate {
          // If a tooltip is showing, adding a unit hides it and turns the tooltip arrow 180
          // degrees toward the select continue button.
          GuiManager.instance.UnitSelectBarAdd((int)objectType);
          if (GuiManager.instance.tooltipShowing) {
            GuiManager.instance.HideTooltip();
            if (GuiManager.instance.selectContinueButton != null) {
              PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
              // The arrow x is the button x minus the button's x scale plus 0.7. For example, x 5
              // and scale 2 give 3.7, at the button's y.
              PrefabManager.instance.tooltipArrow.localPosition =
                new Vector2(
                  GuiManager.instance.selectContinueButton.position.x -
                  GuiManager.instance.selectContinueButton.localScale.x + 0.7f,
                  GuiManager.instance.selectContinueButton.position.y);
              GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
            }
          }
        };
        break;
      case buttonTypes.unitDeSelect:
        onReleaseProcedure += delegate {
          GuiManager.instance.UnitSelectBarRemove((int)objectType, thisTransform);
        };
        break;
      case buttonTypes.actionSelect:
        onReleaseProcedure += delegate {
          // Same tooltip handling as unitSelect, but the action bar is updated.
          GuiManager.instance.ActionSelectBarAdd((int)objectType);
          if (GuiManager.instance.tooltipShowing) {
            GuiManager.instance.HideTooltip();
            if (GuiManager.instance.selectContinueButton != null) {
              PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
              PrefabManager.instance.tooltipArrow.localPosition =
                new Vector2(
                  GuiManager.instance.selectContinueButton.position.x -
                  GuiManager.instance.selectContinueButton.localScale.x + 0.7f,
                  GuiManager.instance.selectContinueButton.position.y);
              GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
            }
          }
        };
        break;
      case buttonTypes.actionDeSelect:
        onReleaseProcedure += delegate {
          GuiManager.instance.ActionSelectBarRemove((int)objectType, thisTransform);
        };
        break;
      case buttonTypes.selectBack:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("back");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.SelectWindowBack();
        };
        break;
      case buttonTypes.selectContinue:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("continue");
        }
        onReleaseProcedure += delegate {
          if (GuiManager.instance.tooltipShowing) {
            GuiManager.instance.HideTooltip();
          }
          // hide the tooltip arrow if it is showing
          if (PrefabManager.instance.tooltipArrow.gameObject.layer != (int)layerTypes.hidden) {
            GameManager.SetLayer(PrefabManager.instance.tooltipArrow, (int)layerTypes.hidden);
          }
          // fade the overlay scren out
          GuiManager.instance.StartCoroutine(GuiManager.instance.SelectWindowContinue());
        };
        break;
      case buttonTypes.buySlot:
        onReleaseProcedure += delegate {
          // buttonLayer and the buy window's layer both get 26.
          GuiManager.instance.buttonLayer = 26;
          GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(true));
          // objectKind picks the window: unit raises buyUnitSlotItem, and any other kind raises
          // buyActionSlotItem.
          if (objectKind == objectKinds.unit) {
            if (PrefabManager.instance.buyUnitSlotItem != null) {
              GameManager.SetLayer(PrefabManager.instance.buyUnitSlotItem.transform, 26);
            }
          } else {
            if (PrefabManager.instance.buyActionSlotItem != null) {
              GameManager.SetLayer(PrefabManager.instance.buyActionSlotItem.transform, 26);
            }
          }
        };
        break;
      case buttonTypes.closeBuyItem:
        onReleaseProcedure += delegate {
          // The closed window is this button's parent. In the map menu dragLayer goes back to 27
          // and the back button procedure is cleared.
          GameManager.SetLayer(thisTransform.parent, (int)layerTypes.hidden);
          GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(true));
          GuiManager.instance.buttonLayer = (int)layerTypes.UI;
          if (GameManager.instance.gameScene == gameScenes.mapMenu) {
            GuiManager.instance.dragLayer = 27;
            GuiManager.instance.backButtonProcedure = null;
          }
        };
        break;
      case buttonTypes.unlockObject:
        onReleaseProcedure += delegate {
          // Only this object's own layer is changed, not its children, before UnlockObject starts.
          thisTransform.gameObject.layer = (int)layerTypes.hidden;
          GuiManager.instance.StartCoroutine(GuiManager.instance.UnlockObject());
        };
        break;
      case buttonTypes.aToggle:
        // Only the map achievement button shows the notification bubble, and only while
        // mapTutorial is 0; other aToggle buttons get the localized done caption.
        if (this == PrefabManager.instance.mapAchievementButton) {
          if (DataManager.mapTutorial == 0) {
            AchievementNotification();
          }
        } else {
          if (DataManager.language != languages.en && textMesh != null) {
            textMesh.text = TextManager.GetText("done");
          }
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.ToggleAWindow(aCategories.unClaimed, true, true);
        };
        break;
      case buttonTypes.aSlider:
        playClick = false;
        // OnRelease calls onReleaseProcedure directly, so button types with no action still
        // subscribe an empty delegate.
        onReleaseProcedure += delegate {
        };
        break;
      case buttonTypes.aTab:
        if (textMesh != null) {
          if (DataManager.language != languages.en) {
            switch (aCategory) {
              case aCategories.claimed:
                textMesh.text = TextManager.GetText("claimed");
                break;
              case aCategories.unClaimed:
                textMesh.text = TextManager.GetText("unclaimed");
                break;
            }
            // For Chinese, the tab caption uses the title font and its material at character size
            // 0.14.
            if (DataManager.language == languages.cn && PrefabManager.instance.fontTitle != null) {
              textMesh.characterSize = 0.14f;
              textMesh.font = PrefabManager.instance.fontTitle.font;
              textMesh.renderer.sharedMaterial = PrefabManager.instance.fontTitle.renderer.sharedMaterial;
            }
          }
          // The brown colour is applied in every language, after any font swap, because a font
          // swap replaces the material.
          textMesh.renderer.material.color = GuiManager.colorBrown;
        }
        onReleaseProcedure += delegate {
          aCatSwitch();
        };
        break;
      case buttonTypes.aItem:
        playClick = false;
        if (textMesh != null) {
          // The larger Chinese font is squeezed to character size 0.11 so long names fit.
          if (DataManager.language == languages.cn) {
            // in china the 4 line achievement names are a problem, thats why the char size is set off default here
            textMesh.characterSize = 0.11f;
          }
          textMesh.renderer.material.color = GuiManager.colorGreenDark;
        }
        if (textMesh2 != null) {
          if (DataManager.language == languages.cn) {
            textMesh2.font = PrefabManager.instance.fontBold.font;
            textMesh2.renderer.sharedMaterial = PrefabManager.instance.fontBold.renderer.sharedMaterial;
            textMesh2.lineSpacing = 1.05f;
          }
          textMesh2.renderer.material.color = GuiManager.colorBrownDark;
        }
        if (aClaimButtonText != null && DataManager.language == languages.cn) {
          aClaimButtonText.text = TextManager.GetText("claim");
        }
        // The handler passes this button to ToggleAClaimWindow.
        onReleaseProcedure += delegate {
          GuiManager.instance.ToggleAClaimWindow(true, this);
        };
        break;
      case buttonTypes.aAccept:
        playClick = false;
        if (DataManager.language != languages.en && textMesh != null) {
          textMesh.text = TextManager.GetText("accept");
        }
        onReleaseProcedure += delegate {
          // aItem has to be set on this accept button before release; this class does not assign
          // it.
          GuiManager.instance.AcceptAItem(aItem);
        };
        break;
      case buttonTypes.unlockMap:
        // Map unlocks are counted through the mapUnlock entry. Four or more means all are bought and
        // the button is moved to layer 1.
        int levelUnlocks = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.mapUnlock)]["amount"];
        // Below 4 map unlocks the button stays usable. For example, with 2 bought the caption
        // shows 2, and with 0 the authored text is kept.
        if (levelUnlocks < 4) {
          if (textMesh != null) {
            // show the amount of map unlocks bought so far
            if (levelUnlocks > 0) {
              textMesh.text = levelUnlocks.ToString();
            }
            textMesh.renderer.material.color = GuiManager.colorBrown;
          }
          onReleaseProcedure += delegate {
            if (PrefabManager.instance.buyUnlockMapItem != null) {
              GuiManager.instance.buttonLayer = 26;
              GuiManager.instance.dragLayer = 30;
              GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(true));
              GameManager.SetLayer(PrefabManager.instance.buyUnlockMapItem.transform, 26);
              // While the buy window is open, the back button releases the window's close button
              // with the click sound.
              GuiManager.instance.backButtonProcedure = delegate {
                PrefabManager.instance.buyUnlockMapItemClose.OnRelease(true);
              };
            }
          };
        } else {
          // all map unlocks are bought, hide it
          GameManager.SetLayer(thisTransform, (int)layerTypes.hidden);
        }
        break;
      case buttonTypes.rateStar:
        onReleaseProcedure += delegate {
          // Every star whose rateValue is at or below the pressed one has its thisMesh hidden.
          // Pressing 3 affects stars valued 1 to 3.
          foreach (ButtonController item in PrefabManager.instance.rateStars) {
            if (item.rateValue <= rateValue) {
              item.thisMesh.gameObject.layer = (int)layerTypes.hidden;
            }
          }
          // 4 or more leads to RateWindowSubmit after 0.8 s, and 3 or less to HideRateWindow after
          // the same delay. Both calls go by name to GuiManager.
          if (rateValue > 3) {
            GuiManager.instance.Invoke("RateWindowSubmit", 0.8f);
          } else {
            GuiManager.instance.Invoke("HideRateWindow", 0.8f);
          }
          TrackManager.Track(trackEventNames.rate, rateValue);
        };
        break;
      case buttonTypes.rateYes:
        if (DataManager.language != languages.en && textMesh != null) {
          textMesh.text = TextManager.GetText("yea");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.ToggleRateWindow(false);
          // The first platform flag that is true picks the review address, and the last branch is
          // the default. Any exception from OpenURL is swallowed, so the window closes either way.
          if (DataManager.kindle) {
            try {
              Application.OpenURL("" + DataManager.amazonReviewURLWeb);
            } catch (Exception) {
              // website could not be opened
            }
          } else {
            if (DataManager.samsung) {
              try {
                Application.OpenURL("" + DataManager.samsungReviewURLWeb);
              } catch (Exception) {
                // website could not be opened
              }
            } else {
              try {
                Application.OpenURL("" + DataManager.reviewURLWeb);
              } catch (Exception) {
                // website could not be opened
              }
            }
          }
        };
        break;
      case buttonTypes.rateNo:
        if (DataManager.language != languages.en && textMesh != null) {
          textMesh.text = TextManager.GetText("no");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.ToggleRateWindow(false);
        };
        break;
      case buttonTypes.sToggle:
        // setting the text of the done button
        if (thisTransform.name == "DoneButton" && textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("done");
        }
        // Without billing, the map's acorn amount button loses its mesh and stays inactive.
        if (this == PrefabManager.instance.mapAcornAmountButton) {
          if (!DataManager.billing && thisMesh != null) {
            thisMesh.gameObject.layer = (int)layerTypes.hidden;
            buttonActive = false;
          }
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.ToggleSWindow(sCat, -1, true, true);
        };
        break;
      case buttonTypes.sTab:
        if (textMesh != null) {
          if (DataManager.language != languages.en) {
            switch (sCat) {
              case Scat.i:
                textMesh.text = TextManager.GetText("items");
                break;
              case Scat.u:
                textMesh.text = TextManager.GetText("unlock");
                if (sCatBottomText != null) {
                  sCatBottomText.text = TextManager.GetText("store bottom unlock");
                }
                break;
              case Scat.a:
                // With billing off, this tab's GameObject is deactivated. The check sits inside
                // the non-English branch.
                if (DataManager.billing) {
                  textMesh.text = TextManager.GetText("acorn");
                } else {
                  thisTransform.gameObject.SetActive(false);
                }
                break;
            }
            if (sCatTopText != null) {
              if (DataManager.language == languages.cn) {
                // For Chinese the top text is left empty whatever the save state is.
                sCatTopText.text = "";
              } else {
                // show the text in the summary window back button, that tells the player not to lose his progress
                if (DataManager.instance.variablesforSaving.saveSlot2["active"][0] == 0 &&
                    DataManager.instance.variablesforSaving.saveSlot3["active"][0] == 0) {
                  sCatTopText.text = "";
                } else {
                  sCatTopText.text = TextManager.GetText("store top text");
                }
              }
            }
            if (DataManager.language == languages.cn && PrefabManager.instance.fontTitle != null) {
              textMesh.characterSize = 0.14f;
              textMesh.font = PrefabManager.instance.fontTitle.font;
              textMesh.renderer.sharedMaterial = PrefabManager.instance.fontTitle.renderer.sharedMaterial;
            }
          }
          textMesh.renderer.material.color = GuiManager.colorBrown;
        }
        // These colours are applied in every language, after the font changes above.
        if (sCatTopText != null) {
          sCatTopText.renderer.material.color = GuiManager.colorMilkDark;
        }
        if (sCatBottomText != null) {
          sCatBottomText.renderer.material.color = GuiManager.colorMilkDark;
        }
        onReleaseProcedure += delegate {
          sCatSwitch();
        };
        break;
      case buttonTypes.sSlider:
        playClick = false;
        onReleaseProcedure += delegate {
        };
        break;
      case buttonTypes.sItem:
        if (DataManager.language != languages.en) {
          // StyleSitemText only acts for Chinese.
          StyleSitemText();
        }
        if (sAmount != null) {
          sAmount.renderer.material.color = GuiManager.colorWhite;
        }
        if (textMesh != null) {
          textMesh.renderer.material.color = GuiManager.colorWhite;
        }
        if (sd != null) {
          sd.renderer.material.color = GuiManager.colorBrownDark;
        }
        // store this item itzuem button in the sItemList in the GuiManager
        GuiManager.instance.sItemList.Add(this);
        // sets the text for this sb windowItemButton and parents it the slider
        GuiManager.instance.SetSItemText(this);
        // sets the descripton for certain items
        if (sd != null && GameManager.IntArrayContains(SManager.sList, (int)objectType)) {
          // sets the description for all common items
          if (GuiManager.instance.sWindowOpen && PrefabManager.instance.sWindow != null) {
            // the store window is open, so set the descriptions to other fitting scales
            GuiManager.WrapText(sd,
                                (string)SManager.sData[GameManager.IndexOfInt(SManager.sList, (int)objectType)]["desc"],
                                2.9f * PrefabManager.instance.sWindow.localScale.x);
          } else {
            // this sitem is a map unlock, check if it is active alread and change the text, if yes
            // status the is gotten in GuiManager.SetSitemText()
            if (objectType == objectTypes.mapUnlock) {
              // Map unlock items leave the description to sItemActiveCheck.
              GuiManager.instance.sItemActiveCheck(this);
            } else {
              GuiManager.WrapText(sd,
                                  (string)SManager.sData[GameManager.IndexOfInt(SManager.sList, (int)objectType)]["desc"], 2.9f);
            }
          }
        }
        // Only acorn packs (category a) are bought directly from the store. Items and unlocks go
        // through a confirmation window first.
        if (sCat == Scat.a) {
          // check if there is any sale on
          if (SManager.sale > 0) {
            // CheckSale is only reached when SManager.sale is above 0 and only on Scat.a items.
            CheckSale();
          }
          onReleaseProcedure += delegate {
            // if this is normal Sitem action it to buy the Sitem via SManager
            SManager.B((int)objectType);
          };
        } else {
          // if this is an item or unlock Sitem action it to buy opan open the confirm window
          onReleaseProcedure += delegate {
            // Other items open the confirm window with this button, its kind and its type.
            GuiManager.instance.ToggleSConfirmWindow(true, this, (int)objectKind, (int)objectType);
          };
        }
        break;
      case buttonTypes.sConfirmBuy:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("buy");
        }
        onReleaseProcedure += delegate {
          // sItemButton is passed both to close the confirm window and to SManager.Ba, so it must
          // be set before release.
          GuiManager.instance.ToggleSConfirmWindow(false, sItemButton, -1, -1);
          SManager.Ba((int)objectKind, (int)objectType, sItemButton, true);
        };
        break;
      case buttonTypes.sConfirmCancel:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("cancel");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.ToggleSConfirmWindow(false, sItemButton, -1, -1);
        };
        break;
      case buttonTypes.sConfirmBuyAcorn:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("buy acorn");
        }
        onReleaseProcedure += delegate {
          // After the window closes there are three paths: with the store open it switches to tab
          // index 2; outside the map menu it sets goToMarket and loads MapMenu; in the map menu it
          // opens the store.
          GuiManager.instance.ToggleSConfirmWindow(false, sItemButton, -1, -1);
          // either refresh the store window with the acorn info or go to the store window
          if (GuiManager.instance.sWindowOpen) {
            // the store window is open, so switch to the acorn tab
            PrefabManager.instance.sTabsControllers[2].sCatSwitch();
          }
          else if (GameManager.instance.gameScene != gameScenes.mapMenu){
            // since the player already has the sWindow closed and wants to bu a special offer that uses acorns as currency
            // go the store window and buy the acorns
            DataManager.goToMarket = true;
            GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
          }else{
            // window is closed, so open it (same as when the store is clicked on the ticket)
            GuiManager.instance.ToggleSWindow(sCat, -1, true, true);
          }
        };
        break;
      case buttonTypes.sFailedRetry:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("retry");
        }
        onReleaseProcedure += delegate {
          // The retry window is the parent of PrefabManager.sFailedRetry; it is hidden before the
          // retry call.
          GameManager.SetLayer(PrefabManager.instance.sFailedRetry.transform.parent, (int)layerTypes.hidden);
          SManager.B(sItem);
        };
        break;
      case buttonTypes.sFailedCancel:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("cancel");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.ToggleSFailedWindow(false, "", false);
        };
        break;
      case buttonTypes.sWaitCancel:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("cancel");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.ToggleSWaitWindow(false);
        };
        break;
      case buttonTypes.dailyWindowToggle:
        if (textMesh != null && DataManager.language != languages.en && thisTransform.name == "DoneButton") {
          textMesh.text = TextManager.GetText("done");
        }
        if (DataManager.mapTutorial == 0) {
          // The notification is only refreshed at Start and only while mapTutorial is 0.
          DailyNotification();
        }
        onReleaseProcedure += delegate {
          // doesnt hide the back button, because it is the only window that has no back button
          GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(PrefabManager.instance.dailyWindow, true, true));
        };
        break;
      case buttonTypes.dailyItem:
        playClick = false;
        onReleaseProcedure += delegate {
          GuiManager.instance.ToggleDailyClaimWindow(true);
        };
        break;
      case buttonTypes.dailyAccept:
        playClick = false;
        if (DataManager.language != languages.en && textMesh != null) {
          textMesh.text = TextManager.GetText("accept");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.AcceptDailyItem();
        };
        break;
      case buttonTypes.toolTipStart:
        if (DataManager.language != languages.en && textMesh != null) {
          textMesh.text = TextManager.GetText("start here");
        }
        onReleaseProcedure += delegate {
          // The map child named "UIMapAnimalButton(Clone)" is found through buttonList and
          // released with the click sound, so this caption triggers that map button.
          GuiManager.instance.buttonList[PrefabManager.instance.map.Find("UIMapAnimalButton(Clone)")].OnRelease(true);
        };
        break;
      case buttonTypes.toolTipContinue:
        if (DataManager.language != languages.en && textMesh != null) {
          textMesh.text = TextManager.GetText("continue here");
        }
        onReleaseProcedure += delegate {
          // Same as toolTipStart, but for the child named "UIMapButton(Clone)".
          GuiManager.instance.buttonList[PrefabManager.instance.map.Find("UIMapButton(Clone)")].OnRelease(true);
        };
        break;
      case buttonTypes.levelSelect:
        // Level buttons take their mesh from their own MeshFilter, replacing any assigned one.
        thisMesh = thisTransform.GetComponent<MeshFilter>();
        // Level 1 with tutorialLevel above 0 opens the tutorial panel instead of starting the
        // level; level 1 at tutorialLevel 0 takes the normal path below.
        if (buttonLevel == 1 && DataManager.tutorialLevel > 0) {
          // if it is the spring onion and the tutorial is in progress, do not test for the locked and medal status
          if (PrefabManager.instance.tutorialContinue != null) {
            // Storing this button on the tutorial continue and restart buttons lets MapLevelSelect
            // drop the axe on this level button when they start the level.
            PrefabManager.instance.tutorialContinue.levelButton = thisTransform;
          }
          if (PrefabManager.instance.tutorialRestart != null) {
            PrefabManager.instance.tutorialRestart.levelButton = thisTransform;
          }
          onReleaseProcedure += delegate {
            if (PrefabManager.instance.tutorialText != null) {
              GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(true));
              GameManager.SetLayer(PrefabManager.instance.tutorialText.transform.parent, 26);
              GuiManager.instance.buttonLayer = 26;
              // The back button undoes the panel: it fades back, hides the panel, restores the UI
              // button layer and clears itself.
              GuiManager.instance.backButtonProcedure = delegate {
                GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(false));
                if (PrefabManager.instance.tutorialText != null) {
                  GameManager.SetLayer(PrefabManager.instance.tutorialText.transform.parent, (int)layerTypes.hidden);
                }
                GuiManager.instance.buttonLayer = (int)layerTypes.UI;
                GuiManager.instance.backButtonProcedure = null;
              };
            }
          };
        } else {
          // Without the full version, levels above 28 only get a handler when the coming-soon
          // window exists; otherwise release does nothing.
          if (buttonLevel > 28 && !DataManager.fullVersion) {
            if (PrefabManager.instance.comingSoonText != null) {
              onReleaseProcedure += delegate {
                // show the coming soon window
                GuiManager.instance.buttonLayer = 26;
                GuiManager.instance.dragLayer = 30;
                GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(true));
                GameManager.SetLayer(PrefabManager.instance.comingSoonText.transform.parent, 26);
              };
            }
          } else {
            playClick = false;
            onReleaseProcedure += delegate {
              // if regular mission is clicked on
              GameManager.level = buttonLevel;
              StartCoroutine(MapLevelSelect());
            };
          }
        }
        break;
      case buttonTypes.comingSoonClose:
        if (DataManager.language != languages.en && textMesh != null) {
          textMesh.text = TextManager.GetText("okay");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.buttonLayer = (int)layerTypes.UI;
          GuiManager.instance.dragLayer = 27;
          GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(true));
          GameManager.SetLayer(thisTransform.parent, (int)layerTypes.hidden);
        };
        break;
      case buttonTypes.tutorialContinue:
        // The role is fixed at Start: above tutorialLevel 2 the button closes the panel as a
        // cancel, and otherwise it continues the tutorial on level 1.
        if (DataManager.tutorialLevel > 2) {
          // in this case this button is used a s a cancel button to go back to the map menu
          if (textMesh != null) {
            textMesh.text = TextManager.GetText("cancel");
          }
          if (PrefabManager.instance.tutorialText != null) {
            PrefabManager.instance.tutorialText.text = TextManager.GetText("restart tutorial");
          }
          onReleaseProcedure += delegate {
            GuiManager.instance.backButtonProcedure = null;
            GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(false));
            GameManager.SetLayer(thisTransform.parent, (int)layerTypes.hidden);
            // set the button layer back 
            GuiManager.instance.buttonLayer = (int)layerTypes.UI;
          };
        } else {
          // this is the continue button since he has not completed the level (this button is used to go to the map menu)
          if (textMesh != null) {
            textMesh.text = TextManager.GetText("continue");
          }
          if (PrefabManager.instance.tutorialText != null) {
            PrefabManager.instance.tutorialText.text = TextManager.GetText("continue tutorial");
          }
          onReleaseProcedure += delegate {
            GuiManager.instance.backButtonProcedure = null;
            GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(false));
            GameManager.SetLayer(thisTransform.parent, (int)layerTypes.hidden);
            GameManager.level = 1;
            StartCoroutine(MapLevelSelect());
          };
        }
        break;
      case buttonTypes.tutorialRestart:
        if (DataManager.language != languages.en && textMesh != null) {
          textMesh.text = TextManager.GetText("restart");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.backButtonProcedure = null;
          GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(false));
          GameManager.SetLayer(thisTransform.parent, (int)layerTypes.hidden);
          // Restart resets tutorialLevel to 0 before level 1 is loaded.
          DataManager.tutorialLevel = 0;
          GameManager.level = 1;
          StartCoroutine(MapLevelSelect());
        };
        break;
      case buttonTypes.endless:
        // Endless mode opens when level entry 16 has status 1 or the endlessUnlock special unlock has
        // a level above 0. Level 0 is used for it.
        if (DataManager.levelDataList[16]["status"] == 1 ||
            DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, (int)objectTypes.endlessUnlock)]["lv"] > 0) {
          // Level 0 also makes MapLevelSelect skip the axe animation.
          onReleaseProcedure += delegate {
            GameManager.level = 0;
            StartCoroutine(MapLevelSelect());
          };
        } else {
          if (thisMesh != null && PrefabManager.instance.guiMaterialGreyscale != null) {
            // A locked endless button is drawn with the greyscale material and opens an info
            // window instead.
            thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
          }
          if (PrefabManager.instance.endlessWindow != null) {
            if (PrefabManager.instance.endlessNotifText != null && DataManager.language != languages.en) {
              PrefabManager.instance.endlessNotifText.text = TextManager.GetText("survival mode notif");
            }
            onReleaseProcedure += delegate {
              GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(true));
              GameManager.SetLayer(PrefabManager.instance.endlessWindow, 26);
              // The current buttonLayer is saved in oldButtonLayer, and endlessWindowClose
              // restores it, so the two handlers have to be used as a pair.
              GuiManager.instance.oldButtonLayer = GuiManager.instance.buttonLayer;
              GuiManager.instance.buttonLayer = 26;
            };
          }
        }
        break;
      case buttonTypes.endlessWindowClose:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("close");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(false));
          if (PrefabManager.instance.endlessWindow != null) {
            GameManager.SetLayer(PrefabManager.instance.endlessWindow, (int)layerTypes.hidden);
          }
          // This restores the layer saved by the endless button, not a fixed value.
          GuiManager.instance.buttonLayer = GuiManager.instance.oldButtonLayer;
        };
        break;

      case buttonTypes.upgradeWindow:
        // Only the object named "TooltipUpgrade(Clone)" gets the upgrade caption.
        if (DataManager.language != languages.en && textMesh != null && thisTransform.name == "TooltipUpgrade(Clone)") {
          textMesh.text = TextManager.GetText("upgrade available");
        }
        // The notification bubble is refreshed once at Start; UpgradeNotification does nothing
        // when notif is null.
        UpgradeNotification();
        onReleaseProcedure += delegate {
          // doesnt hide the back button, because it is the only window that has no back button
          GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(PrefabManager.instance.upgradeWindow, true, true));
        };
        break;
      case buttonTypes.upgradeTab:
        if (textMesh != null && DataManager.language != languages.en) {
          // A unit tab gets the animals caption, and any other kind gets the skills caption.
          if (objectKind == objectKinds.unit) {
            textMesh.text = TextManager.GetText("animals");
          } else {
            textMesh.text = TextManager.GetText("skills");
          }
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.ToggleUpgradeTabs((int)objectKind);
        };
        break;
      case buttonTypes.upgradeSelect:
        playClick = false;
        onReleaseProcedure += delegate {
          GuiManager.instance.ToggleUpgradeDetails((int)objectKind, (int)objectType, false);
        };
        break;
      case buttonTypes.upgrade:
        playClick = false;
        // Upgrade is subscribed as a method group.
        onReleaseProcedure += Upgrade;
        break;
      case buttonTypes.upgradeReset:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("reset upgrades");
          // in china the button is too large, therefore its scale is resized to fit the button
          if (DataManager.language == languages.cn) {
            textMesh.characterSize = 0.12f;
            textMesh.transform.localScale = new Vector3(0.8f, 1, 1);
            textMesh.transform.localPosition = new Vector3(textMesh.transform.localPosition.x - 0.05f,
                                                        textMesh.transform.localPosition.y,
                                                        textMesh.transform.localPosition.z);
          }
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.UpgradeResetConfirm(true);
        };
        break;
      case buttonTypes.upgradeResetConfirm:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("reset");
        }
        onReleaseProcedure += delegate {
          // The confirm prompt is closed before the reset runs.
          GuiManager.instance.UpgradeResetConfirm(false);
          GuiManager.instance.UpgradeReset((int)objectKind, (int)objectType);
        };
        break;
      case buttonTypes.upgradeResetCancel:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("cancel");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.UpgradeResetConfirm(false);
        };
        break;
      case buttonTypes.upgradeResetBuy:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("buy reset");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.UpgradeResetConfirm(false);
          // Go from upgrade window to the store window don't close it in between
          GuiManager.instance.StartCoroutine(GuiManager.instance.UpgradeToSWindow(Scat.u, -1));
        };
        break;
      case buttonTypes.upgradeUnitBuy:
        onReleaseProcedure += delegate {
          // Go from upgrade window to the store window don't close it in between
          GuiManager.instance.StartCoroutine(GuiManager.instance.UpgradeToSWindow(Scat.u, (int)objectType));
        };
        break;
      case buttonTypes.upgradeDone:
        // This caption is set in every language, English included.
        if (textMesh != null) {
          textMesh.text = TextManager.GetText("done");
        }
        onReleaseProcedure += delegate {
          GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(PrefabManager.instance.upgradeWindow, true, true));
        };
        break;
      case buttonTypes.mainMenu:
        onReleaseProcedure += delegate {
          GuiManager.instance.StartCoroutine(GuiManager.instance.MapMenuBack());
        };
        break;
      case buttonTypes.mailFeedback:
        onReleaseProcedure += delegate {
          Application.OpenURL("" + DataManager.feedbackUrl);
        };
        break;
      case buttonTypes.facebookQuesionYes:
        onReleaseProcedure += delegate {
          // set the question layer to hidden and the second layer to shown
          PrefabManager.instance.facebookQuestionText1.gameObject.layer = (int)layerTypes.hidden;
          PrefabManager.instance.facebookQuestionText2.gameObject.layer = (int)layerTypes.UI;
          DataManager.settings["facebook"] = 1;
          DataManager.settings["facebookQuestion"] = 1;
          if (GuiManager.instance.buttonList.ContainsKey(PrefabManager.instance.facebookSettingsButton)) {
            GuiManager.instance.buttonList[PrefabManager.instance.facebookSettingsButton].SettingsButtonsToggle();
          }
          // The login is invoked by name on ScoreManager after 2 s, and the question panel is
          // hidden 4 s later by a string Invoke on this button.
          ScoreManager.instance.Invoke("LoginFacebook", 2);
          Invoke("HideFacebookQuestion", 4);
        };
        break;
      case buttonTypes.facebookQuestionNo:
        onReleaseProcedure += delegate {
          // set the question layer to hidden and the second layer to shown
          PrefabManager.instance.facebookQuestionText1.gameObject.layer = (int)layerTypes.hidden;
          // No shows the third text, stores 0 for the setting and 1 for the question flag, and
          // hides the panel after 5 s.
          PrefabManager.instance.facebookQuestionText3.gameObject.layer = (int)layerTypes.UI;
          DataManager.settings["facebook"] = 0;
          DataManager.settings["facebookQuestion"] = 1;
          if (GuiManager.instance.buttonList.ContainsKey(PrefabManager.instance.facebookSettingsButton)) {
            GuiManager.instance.buttonList[PrefabManager.instance.facebookSettingsButton].SettingsButtonsToggle();
          }
          Invoke("HideFacebookQuestion", 5);
        };
        break;
      case buttonTypes.facebookShare:
        onReleaseProcedure += delegate {
          ScoreManager.instance.FacebookShare();
        };
        break;
      case buttonTypes.twitterShare:
        onReleaseProcedure += delegate {
          ScoreManager.instance.TwitterShare();
        };
        break;
      case buttonTypes.play:
        onReleaseProcedure += delegate {
          // open the save game window
          GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleSmallWindow(PrefabManager.instance.saveSlotWindow));
        };
        break;
      case buttonTypes.saveWindowClose:
        textMesh.renderer.material.color = GuiManager.colorMilkDark;
        // set the text of the back button
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("close");
        }
        onReleaseProcedure += delegate {
          // close the save game window
          GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleSmallWindow(PrefabManager.instance.saveSlotWindow));
        };
        break;
      case buttonTypes.saveSlot:
        // The slot caption, leaf count and delete button are built at Start from the save data.
        CheckSaveSlot();
        onReleaseProcedure += delegate {
          // set the save slot that is chosen and start playing the game
          GuiManager.instance.StartCoroutine(GuiManager.instance.SetSaveSlot(thisSaveSlot));
        };
        break;
      case buttonTypes.deleteSaveSlot:
        onReleaseProcedure += delegate {
          // ask if really sure and show the Yes and no buttons 
          if (GuiManager.instance.buttonList.ContainsKey(thisTransform.parent)) {
            GuiManager.instance.buttonList[thisTransform.parent].SaveSlotDeleteQuestion();
          }
        };
        break;
      case buttonTypes.deleteSaveSlotNo:
        onReleaseProcedure += delegate {
          // check the savegame state of the slot again and change the text and functionality if needed
          if (GuiManager.instance.buttonList.ContainsKey(thisTransform.parent)) {
            GuiManager.instance.buttonList[thisTransform.parent].CheckSaveSlot();
          }
        };
        break;
      case buttonTypes.deleteSaveSlotYes:
        onReleaseProcedure += delegate {
          // control who more yes is it really!?
          SaveSlotConfirmShow();
        };
        break;
      case buttonTypes.saveSlotConfirmDelete:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("delete");
        }
        onReleaseProcedure += delegate {
          // delete now!
          SaveSlotDelete();
        };
        break;
      case buttonTypes.saveSlotConfirmCancel:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("cancel");
        }
        onReleaseProcedure += delegate {
          // hide confirm screen
          SaveSlotConfirmHide();
        };
        break;
      case buttonTypes.facebook:
        onReleaseProcedure += delegate {
          GameManager.instance.Facebook();
        };
        break;
      case buttonTypes.twitter:
        onReleaseProcedure += delegate {
          GameManager.instance.Twitter();
        };
        break;
      case buttonTypes.googlePlayConnect:
        // With this platform flag false, release flips the leaderboard settings toggle visual when
        // the stored value is not 1 and then opens the score view. With it true, the button is
        // hidden and gets an empty handler.
        if (!DataManager.kindle) {
          onReleaseProcedure += delegate {
            // switch the leaderboard setting button on if it is off
            if (DataManager.settings["googlePlay"] != 1) {
              if (PrefabManager.instance.leaderboardSettingsButton != null &&
                  GuiManager.instance.buttonList.ContainsKey(PrefabManager.instance.leaderboardSettingsButton)) {
                GuiManager.instance.buttonList[PrefabManager.instance.leaderboardSettingsButton].SettingsButtonsToggle();
              }
            }
            ScoreManager.instance.OpenScore();
          };
        } else {
          onReleaseProcedure += delegate {
          };
          GameManager.SetLayer(thisTransform, (int)layerTypes.hidden);
        }

        break;
      case buttonTypes.amazonConnect:
        // Mirror of the previous case with the flag inverted and a different settings key.
        if (DataManager.kindle) {
          onReleaseProcedure += delegate {
            // switch the leaderboard setting button on if it is off
            if (DataManager.settings["amazon"] != 1) {
              if (PrefabManager.instance.leaderboardSettingsButton != null &&
                  GuiManager.instance.buttonList.ContainsKey(PrefabManager.instance.leaderboardSettingsButton)) {
                GuiManager.instance.buttonList[PrefabManager.instance.leaderboardSettingsButton].SettingsButtonsToggle();
              }
            }
            ScoreManager.instance.OpenScore();
          };
        } else {
          onReleaseProcedure += delegate {
          };
          GameManager.SetLayer(thisTransform, (int)layerTypes.hidden);
        }
        break;
      case buttonTypes.score:
        onReleaseProcedure += delegate {
          ScoreManager.instance.OpenScore();
        };
        break;
      case buttonTypes.achievement:
        onReleaseProcedure += delegate {
          ScoreManager.instance.OpenAchievement();
        };
        break;
      case buttonTypes.settings:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("done");
        }
        // SettingsDone is subscribed as a method group; which path it takes depends on
        // GuiManager.buttonLayer at release time.
        onReleaseProcedure += SettingsDone;
        break;
      case buttonTypes.facebookToggle:
        if (DataManager.settings["facebook"] == 0) {
          SettingsButtonsToggle();
        }
        onReleaseProcedure += delegate {
          if (DataManager.settings["facebook"] == 1) {
            DataManager.settings["facebook"] = 0;
          } else {
            DataManager.settings["facebook"] = 1;
          }
          SettingsButtonsToggle();
        };
        break;
      case buttonTypes.gamecenterToggle:
        if (DataManager.settings["gamecenter"] == 0) {
          SettingsButtonsToggle();
        }
        onReleaseProcedure += delegate {
          if (DataManager.settings["gamecenter"] == 1) {
            DataManager.settings["gamecenter"] = 0;
          } else {
            DataManager.settings["gamecenter"] = 1;
          }
          SettingsButtonsToggle();
        };
        break;
      case buttonTypes.leaderboardToggle:
        // The platform flag picks which settings key this toggle flips. On the flagged platform
        // the toggle is also hidden and the settings text is replaced.
        if (!DataManager.kindle) {
          if (DataManager.settings["googlePlay"] == 0) {
            SettingsButtonsToggle();
          }
          onReleaseProcedure += delegate {
            if (DataManager.settings["googlePlay"] == 1) {
              DataManager.settings["googlePlay"] = 0;
            } else {
              DataManager.settings["googlePlay"] = 1;
            }
            SettingsButtonsToggle();
          };
        } else {
          if (DataManager.settings["amazon"] == 0) {
            SettingsButtonsToggle();
          }
          onReleaseProcedure += delegate {
            if (DataManager.settings["amazon"] == 1) {
              DataManager.settings["amazon"] = 0;
            } else {
              DataManager.settings["amazon"] = 1;
            }
            SettingsButtonsToggle();
          };
          GameManager.SetLayer(thisTransform, (int)layerTypes.hidden);

          if (PrefabManager.instance.settingsText != null) {
            PrefabManager.instance.settingsText.text = TextManager.GetText("settingsTextKindle");
          }
        }
        break;
      case buttonTypes.newVersion:
        onReleaseProcedure += delegate {
          // The first true platform flag picks the download address; OpenURL exceptions are
          // swallowed.
          if (DataManager.kindle) {
            try {
              Application.OpenURL("" + DataManager.amazonDownloadURL);
            } catch (Exception) {
              // website could not be opened
            }
          } else {
            if (DataManager.samsung) {
              try {
                Application.OpenURL("" + DataManager.samsungDownloadURL);
              } catch (Exception) {
                // website could not be opened
              }
            } else {
              try {
                Application.OpenURL("" + DataManager.downloadURL);
              } catch (Exception) {
                // website could not be opened
              }
            }
          }
        };
        break;
      case buttonTypes.creditsToggle:
        textMesh.renderer.material.color = GuiManager.colorMilk;
        if (textMesh != null && DataManager.language != languages.en) {
          if (thisTransform.name == "CreditsLegal") {
            textMesh.text = TextManager.GetText("credits and legal");
          } else {
            textMesh.text = TextManager.GetText("close");
          }
        }
        onReleaseProcedure += delegate {
          // When the credits are hidden, release shows them. When they are shown, the analytics
          // choice is applied, settings are saved and the credits are hidden.
          if (!PrefabManager.instance.credits.gameObject.activeSelf) {
            GuiManager.instance.StartCoroutine(GuiManager.instance.ShowCredits());
          } else {
            // Opting out tracks a 0 event and submits the queue before the tracker object is
            // destroyed; opting in creates the tracker first and then tracks a 1 event.
            if (DataManager.settings["analytics"] == 0 && GA_SystemTracker.GA_SYSTEMTRACKER != null && GA_SystemTracker.GA_SYSTEMTRACKER.gameObject != null) {
              TrackManager.Track(trackEventNames.analytics, 0);
              GA_Queue.ForceSubmit();
              Destroy(GA_SystemTracker.GA_SYSTEMTRACKER.gameObject);
            } else if (DataManager.settings["analytics"] == 1 && GA_SystemTracker.GA_SYSTEMTRACKER == null) {
              Instantiate(PrefabManager.instance.systemTracker, new Vector3(0, 0, 0), Quaternion.identity);
              TrackManager.Track(trackEventNames.analytics, 1);
            }
            DataManager.instance.SaveSettings();
            GuiManager.instance.StartCoroutine(GuiManager.instance.HideCredits());
          }
        };
        break;
      case buttonTypes.zalneliaWebsite:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("visit webpage");
          // The localized caption is longer or shorter, so the button is shifted 0.5 right and
          // 0.08 up; the two buttons below shift 0.2 right.
          thisTransform.position = new Vector3(thisTransform.position.x + 0.5f, thisTransform.position.y + 0.08f,
                                               thisTransform.position.z);
        }
        textMesh.renderer.material.color = GuiManager.colorMilkDark;
        onReleaseProcedure += delegate {
          GameManager.GoToWebPage("http://www.studio.example");
        };
        break;
      case buttonTypes.eulaWebsite:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("visit webpage");
          thisTransform.position = new Vector3(thisTransform.position.x + 0.2f, thisTransform.position.y,
                                               thisTransform.position.z);
        }
        textMesh.renderer.material.color = GuiManager.colorMilkDark;
        onReleaseProcedure += delegate {
          GameManager.GoToWebPage("http://www.studio.example/privacy-policy.html");
        };
        break;
      case buttonTypes.privacyWebsite:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("visit webpage");
          thisTransform.position = new Vector3(thisTransform.position.x + 0.2f, thisTransform.position.y,
                                               thisTransform.position.z);
        }
        textMesh.renderer.material.color = GuiManager.colorMilkDark;
        onReleaseProcedure += delegate {
          GameManager.GoToWebPage("http://www.studio.example/privacy-policy.html");
        };
        break;
      case buttonTypes.analyticsToggle:
        if (textMesh != null && DataManager.language != languages.en) {
          textMesh.text = TextManager.GetText("share data");
        }
        // Same rule as the other toggles: a stored 0 flips the meshes at Start, and each release
        // flips 1 and other values.
        if (DataManager.settings["analytics"] == 0) {
          SettingsButtonsToggle();
        }
        onReleaseProcedure += delegate {
          if (DataManager.settings["analytics"] == 1) {
            DataManager.settings["analytics"] = 0;
          } else {
            DataManager.settings["analytics"] = 1;
          }
          SettingsButtonsToggle();
        };
        break;
      case buttonTypes.movieSkip:
        //basicly is the same as back button, but load level completely new, so the game movie wont be played again on level load
        onReleaseProcedure += delegate {
          // The button layer is set to noButtons before the reload, so no further button responds
          // during the load.
          GuiManager.instance.buttonLayer = (int)layerTypes.noButtons;
          GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("Level"));
        };
        break;
    }
  }

  /// <summary>
  /// HighlightEffect only swaps when thisMesh currently uses guiMaterial, so darkened or already
  /// highlighted buttons stay as they are.
  /// </summary>
  internal void OnPress() {
    // set the highlight the be the mesh material if the mesh hast the material guiMaterial attached
    HighlightEffect(true);
  }

  /// <summary>
  /// The highlight is removed only if the highlight material is still on thisMesh.
  /// </summary>
  internal void UnPress() {
    // remove button highlight material if it is currently set and the pressed mouse down (touch)
    // is released over the button (see Control.cs ClickCheckOverButton() )
    HighlightEffect(false);
  }

  internal void OnRelease(bool clickSound = true) {
    // Handlers run in the order OwnStart subscribed them, and the click follows them. clickSound
    // false lets callers release a button silently.
    onReleaseProcedure(); //execute the subscribed methodes from the awake function
    if (playClick && clickSound) {
      AudioManager.instance.PlayCollection(audioTypes.click);
    }
  }

  /// <summary>
  /// Two release handlers start this by a string Invoke, so its name has to match those strings.
  /// </summary>
  public void HideFacebookQuestion() {
    GameManager.SetLayer(PrefabManager.instance.facebookQuestion, (int)layerTypes.hidden);
  }

  void InventoryTextDisplay() {
    // The text's own layer is set after its parent's, so the text ends on the UI layer whatever
    // SetLayer does to children.
    GameManager.SetLayer(inventoryText.parent, (int)layerTypes.hidden);
    inventoryText.gameObject.layer = (int)layerTypes.UI;
    // InventoryTextHide is started by name after 2 s.
    Invoke("InventoryTextHide", 2);
  }

  public void InventoryTextHide() {
    inventoryText.gameObject.layer = (int)layerTypes.hidden;
  }

  /// <summary>
  /// Digit slot 1 is always refreshed. Slot 0 is refreshed only for amounts of 10 or more and
  /// hidden below that; for example, going from 12 to 7 updates slot 1 and hides slot 0.
  /// </summary>
  void SetInventoryNumber(int amount) {
    //insert the digits of the int
    inventoryAmountArray = GuiManager.ToDigitArray(amount, 2);
    //change the numbers to show
    ChangeInventoryNumber(1);
    if (amount >= 10) {
      ChangeInventoryNumber(0);
    } else {
      // Hiding resets the remembered slot-0 digit to 0, so the next amount of 10 or more passes
      // the change check.
      if (inventoryNumber[0, oldInventoryAmountArray[0]].gameObject.layer != (int)layerTypes.hidden) {
        inventoryNumber[0, oldInventoryAmountArray[0]].gameObject.layer = (int)layerTypes.hidden;
        oldInventoryAmountArray[0] = 0;
      }
    }
  }

  /// <summary>
  /// The swap runs when the digit changed or when the last shown digit was 0. From 3 to 5 it hides
  /// object 3 and shows object 5; from 0 to 0 it hides and re-shows object 0.
  /// </summary>
  void ChangeInventoryNumber(int digitSlot) {
    if ((inventoryAmountArray[digitSlot] != oldInventoryAmountArray[digitSlot]) ||
        oldInventoryAmountArray[digitSlot] == 0) {
      //if this number is currently visible hide it
      inventoryNumber[digitSlot, oldInventoryAmountArray[digitSlot]].gameObject.layer = (int)layerTypes.hidden;
      //show number
      inventoryNumber[digitSlot, inventoryAmountArray[digitSlot]].gameObject.layer = (int)layerTypes.UI;
      //set old number amount to current number amount
      oldInventoryAmountArray[digitSlot] = inventoryAmountArray[digitSlot];
    }
  }

  /// <summary>
  /// The if/else below always runs first and gives a past or future look. The block after it can
  /// then override that with the claimable look for today's entry.
  /// </summary>
  internal void DailyStatusCheck() {
    //if the item has already been claimed
    if (dailyIndex < DataManager.dailyAwardIndex) {
      if (thisMesh != null) {
        thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialDark;
        thisMesh.renderer.material.color = new Color(0.4f, 0.4f, 0.4f);
      }
      if (textMesh != null) {
        if (textMesh.transform.localScale.x != 1) {
          textMesh.transform.localScale = new Vector3(1, 1, 1);
        }
      }
      if (thisMesh2 != null) {
        if (thisMesh2.gameObject.layer != (int)layerTypes.UI) {
          thisMesh2.gameObject.layer = (int)layerTypes.UI;
        }
      }
      if (thisMesh3 != null) {
        if (thisMesh3.transform.localPosition.z != 0) {
          thisMesh3.transform.localPosition = new Vector3(thisMesh3.transform.localPosition.x,
                                                          thisMesh3.transform.localPosition.y, 0);
        }
      }
      if (dailyEffect != null) {
        GameManager.SetLayer(dailyEffect, (int)layerTypes.hidden);
      }
      buttonActive = false;
    }
    //if the item has not yet been claimed  &&  not already claimed yesterday ( dalyIndex is higher or lower is the important part)
    else {
      // Later entries, and today's entry before the override below, get a darker 0.3 tint, a
      // hidden thisMesh2 and thisMesh3 at z -0.2.
      if (thisMesh != null) {
        thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialDark;
        thisMesh.renderer.material.color = new Color(0.3f, 0.3f, 0.3f);
      }
      if (textMesh != null) {
        if (textMesh.transform.localScale.x != 1) {
          textMesh.transform.localScale = new Vector3(1, 1, 1);
        }
      }
      if (thisMesh2 != null) {
        if (thisMesh2.gameObject.layer != (int)layerTypes.hidden) {
          thisMesh2.gameObject.layer = (int)layerTypes.hidden;
        }
      }
      if (thisMesh3 != null) {
        if (thisMesh3.transform.localPosition.z != -0.2f) {
          thisMesh3.transform.localPosition = new Vector3(thisMesh3.transform.localPosition.x,
                                                          thisMesh3.transform.localPosition.y, -0.2f);
        }
      }
      if (dailyEffect != null) {
        GameManager.SetLayer(dailyEffect, (int)layerTypes.hidden);
      }
      buttonActive = false;
    }
    //if the item has not yet been claimed but is already claimable (dailyIndex is equal)
    if (dailyIndex == DataManager.dailyAwardIndex && DataManager.instance.dbADateCheck()) {
      if (thisMesh != null) {
        thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
      }
      if (textMesh != null) {
        // The text is scaled to 1.3 by 1.4. The check looks only at x, so it runs once while x
        // stays 1.3.
        if (textMesh.transform.localScale.x != 1.3f) {
          // make the font larger, so the puddle and the amount of mushrooms can be read better
          textMesh.transform.localScale = new Vector3(1.3f, 1.4f, 1);
        }
      }
      if (thisMesh2 != null) {
        if (thisMesh2.gameObject.layer != (int)layerTypes.hidden) {
          thisMesh2.gameObject.layer = (int)layerTypes.hidden;
        }
      }
      if (thisMesh3 != null) {
        if (thisMesh3.transform.localPosition.z != 0) {
          thisMesh3.transform.localPosition = new Vector3(thisMesh3.transform.localPosition.x,
                                                          thisMesh3.transform.localPosition.y, 0);
        }
      }
      if (dailyEffect != null) {
        // dailyEffect is moved to layer 26 for the claimable entry and hidden in both other
        // states.
        GameManager.SetLayer(dailyEffect, 26);
      }
      buttonActive = true;
    }
  }

  internal void DailyNotification() {
    if (notif != null && notifText != null) {
      // The bubble shows "1" while dailyAwardIndex is below 31 and the date check passes;
      // otherwise it is hidden.
      if (DataManager.dailyAwardIndex < 31 && DataManager.instance.dbADateCheck()) {
        notifText.text = "1";
        // show the notification text
        notif.gameObject.SetActive(true);
      } else {
        // hide the notification text
        notif.gameObject.SetActive(false);
      }
    }
  }

  internal void aStatusCheck() {
    // The status array is only read when it is long enough for the found index; otherwise the
    // button keeps its current state.
    int index = GameManager.IndexOfInt(AchievementManager.achievementList, aType);
    if (AchievementManager.achievementStatus.Length > index) {
      int status = AchievementManager.achievementStatus[index];
      // Status 0 darkens the button through DeActivateButton, hides the claim button's parent and
      // darkens the icon.
      if (status == 0) {
        DeActivateButton();
        if (aClaimButton != null) {
          aClaimButton.parent.gameObject.SetActive(false);
        }
        if (aIcon != null && PrefabManager.instance.guiMaterial2Dark != null) {
          aIcon.renderer.sharedMaterial = PrefabManager.instance.guiMaterial2Dark;
        }
      } else if (status == 1) {
        // Status 1 enables the button and shows the claim button's parent.
        buttonActive = true;
        if (aClaimButton != null) {
          aClaimButton.parent.gameObject.SetActive(true);
        }
      } else {
        // Any other status hides the claim button's parent and turns the button off without
        // fading, and the icon goes back to the normal material.
        if (aClaimButton != null) {
          aClaimButton.parent.gameObject.SetActive(false);
        }
        buttonActive = false;
        if (aIcon != null && PrefabManager.instance.guiMaterial2 != null) {
          aIcon.renderer.sharedMaterial = PrefabManager.instance.guiMaterial2;
        }
      }
    }
  }


  /// <summary>
  /// Every other tab in aTabsControllers is reset to the light, raised and active look and its
  /// container hidden. This tab then becomes dark, lowered by 0.05, inactive, and its container
  /// moves to layer 28. Each tab needs thisMesh, thisMesh2 and textMesh assigned.
  /// </summary>
  internal void aCatSwitch() {
    for (int i = 0; i < PrefabManager.instance.aTabsControllers.Length; i++) {
      if (PrefabManager.instance.aTabsControllers[i] != this) {
        // set all tabs that are not this tab to light brown
        PrefabManager.instance.aTabsControllers[i].thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
        PrefabManager.instance.aTabsControllers[i].thisMesh2.gameObject.layer = (int)layerTypes.hidden;
        PrefabManager.instance.aTabsControllers[i].textMesh.renderer.material.color = GuiManager.colorBrownLight;
        PrefabManager.instance.aTabsControllers[i].thisTransform.localPosition = new Vector2(PrefabManager.instance.aTabsControllers[i].thisTransform.localPosition.x, 0);
        // set all windows (containers with the respective items) that are not this to hidden
        GameManager.SetLayer(PrefabManager.instance.aTabsControllers[i].acTransform, (int)layerTypes.hidden);
        PrefabManager.instance.aTabsControllers[i].buttonActive = true;
      }
    }
    // The selected tab is made inactive so pressing it again does nothing until another tab is
    // chosen.
    buttonActive = false;
    // set this tab to the dark material
    thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialDarkMedium;
    thisMesh2.gameObject.layer = 26;
    textMesh.renderer.material.color = GuiManager.colorBrownDark;
    thisTransform.localPosition = new Vector2(thisTransform.localPosition.x, -0.05f);
    // unveil the container
    GameManager.SetLayer(acTransform, 28);
    // The drag setup has to follow the reveal, because it measures this tab's container.
    aSetDragCat();
  }

  /// <summary>
  /// The limit comes from the lowest child's local y. Lowest y -9 gives -9 + 5.8 = -3.2, times the
  /// window's y scale; with scale 0.9 that is -2.88.
  /// </summary>
  internal float GetADragLimit() {
    float lastButton = 0;
    foreach (Transform item in acContainerTransform) {
      if (item.localPosition.y < lastButton) {
        lastButton = item.localPosition.y;
      }
    }
    // Children that all sit above -6.92 fit without scrolling, so the limit is 0.
    if (lastButton > -6.92f) {
      lastButton = 0;
    } else {
      lastButton += 5.8f;
    }

    return lastButton * PrefabManager.instance.aWindow.localScale.y;
  }

  /// <summary>
  /// The achievement slider is stored in GuiManager.sDragTransform, the same field the store tabs
  /// use, so only one catalogue can be dragged at a time.
  /// </summary>
  void aSetDragCat() {
    // set the active catalogue container so the GuiManager knows what to drag
    GuiManager.instance.aCategory = acTransform;

    // gets all Sitems and there parents to get the fitting drag limit
    GuiManager.instance.aDragLimitY = GetADragLimit();

    // make the drag parameters fit the active container
    GuiManager.instance.drag = false;
    // Drag state is cleared so a drag from the previous tab does not carry over.
    GuiManager.instance.dragPos = new Vector3(0, 0, 0);
    GuiManager.instance.dragOffset = GuiManager.instance.dragPos;
    // the slider is not being touched, so reset its x pos, prepare it for drag. fade it in
    acSliderTransform.localPosition = new Vector3(acSliderTransform.localPosition.x, 0,
                                                  acSliderTransform.localPosition.z);
    GuiManager.instance.sDragTransform = acSliderTransform;
  }

  /// <summary>
  /// This works like aCatSwitch, but for store tabs and their scTransform containers. In addition,
  /// sInventory is shown only for Scat.i.
  /// </summary>
  internal void sCatSwitch() {
    for (int i = 0; i < PrefabManager.instance.sTabsControllers.Length; i++) {
      if (PrefabManager.instance.sTabsControllers[i] != this) {
        // set all tabs that are not this tab to light brown
        PrefabManager.instance.sTabsControllers[i].thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
        PrefabManager.instance.sTabsControllers[i].thisMesh2.gameObject.layer = (int)layerTypes.hidden;
        PrefabManager.instance.sTabsControllers[i].textMesh.renderer.material.color = GuiManager.colorBrownLight;
        PrefabManager.instance.sTabsControllers[i].thisTransform.localPosition = new Vector2(PrefabManager.instance.sTabsControllers[i].thisTransform.localPosition.x, 0);
        // set all windows (containers with the respective items) that are not this to hidden
        GameManager.SetLayer(PrefabManager.instance.sTabsControllers[i].scTransform, (int)layerTypes.hidden);
        PrefabManager.instance.sTabsControllers[i].buttonActive = true;
      }
    }
    buttonActive = false;
    // set this tab to the dark material
    thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterialDarkMedium;
    thisMesh2.gameObject.layer = 26;
    textMesh.renderer.material.color = GuiManager.colorBrownDark;
    thisTransform.localPosition = new Vector2(thisTransform.localPosition.x, -0.05f);
    // unveil the container
    GameManager.SetLayer(scTransform, 28);
    sSetDragCat();
    // show the tooltip only on the items catalogue
    if (sCat == Scat.i) {
      GameManager.SetLayer(PrefabManager.instance.sInventory, (int)layerTypes.UI);
    } else {
      GameManager.SetLayer(PrefabManager.instance.sInventory, (int)layerTypes.hidden);
    }
  }

  /// <summary>
  /// The rightmost child's world x, minus 5.14, gives the scroll limit. x 8 gives 2.86, while x 6
  /// gives 0.86, which is below 1.3 and becomes 0 (no scrolling).
  /// </summary>
  float GetDragLimit() {
    float lastButton = 0;
    foreach (Transform item in scContainerTransform) {
      if (item.position.x > lastButton) {
        lastButton = item.position.x;
      }
    }
    // move the last button in the middle of the visible page
    lastButton -= 5.14f;
    // if only 2 or less buttons are available for scrolling the button x now will be negative (nedd tobe more then 3)
    if (lastButton < 1.3f) {
      lastButton = 0;
    }
    return lastButton;
  }

  void sSetDragCat() {
    // reset the carousel items position
    if (scSliderTransform.localPosition.x != 0) {
      // Local x is reset to 0 first; world x is set to 0 again below after the drag state is
      // cleared.
      scSliderTransform.localPosition = new Vector3(0, 0, 0);
    }

    // set the active catalogue container so the GuiManager knows what to drag
    GuiManager.instance.sCatTransform = scTransform;

    // gets all Sitems and there parents to get the fitting drag limit
    GuiManager.instance.sDragLimitX = GetDragLimit();

    // make the drag parameters fit the active container
    GuiManager.instance.drag = false;
    GuiManager.instance.dragPos = new Vector3(0, 0, 0);
    GuiManager.instance.dragOffset = GuiManager.instance.dragPos;
    // the slider is not being touched, so reset its x pos, prepare it for drag. fade it in
    scSliderTransform.position = new Vector3(0, scSliderTransform.position.y, scSliderTransform.position.z);
    // This slider becomes the transform that GuiManager drags.
    GuiManager.instance.sDragTransform = scSliderTransform;
  }

  /// <summary>
  /// For Chinese, store text gets the bold font, a small downward shift and tighter sizes. Prices
  /// paid in the soft currency use the number font.
  /// </summary>
  void StyleSitemText() {
    if (DataManager.language == languages.cn) {
      sd.transform.localScale = new Vector3(1f, 1f, 1f);
      sd.transform.position = new Vector3(sd.transform.position.x, sd.transform.position.y - 0.06f, sd.transform.position.z);
      sd.font = PrefabManager.instance.fontBold.font;
      sd.renderer.sharedMaterial = PrefabManager.instance.fontBold.renderer.sharedMaterial;
      sd.lineSpacing = 1.2f;
      textMesh.transform.localScale = new Vector3(1f, 1f, 1f);
      textMesh.characterSize = 0.11f;
      textMesh.transform.position = new Vector3(textMesh.transform.position.x, textMesh.transform.position.y - 0.03f, textMesh.transform.position.z);
      // The lookup into sData is guarded by IntArrayContains, so an objectType missing from sList
      // leaves sp unchanged.
      if (PrefabManager.instance.fontNumber != null && PrefabManager.instance.helsinkiWhite != null &&
          GameManager.IntArrayContains(SManager.sList, (int)objectType) &&
          (int)SManager.sData[GameManager.IndexOfInt(SManager.sList, (int)objectType)]["curr"] == (int)Curr.soft) {
        sp.font = PrefabManager.instance.fontNumber.font;
        sp.renderer.sharedMaterial = PrefabManager.instance.helsinkiWhite;
        sp.characterSize = 0.07f;
      }
    }
  }

  /// <summary>
  /// Unlike DeActivateButton, this does not fade materials and ignores the cooldown, so the item
  /// keeps its normal look.
  /// </summary>
  internal void sItemDeActivate() {
    // used to mark a sb window item button own the story mode for not beeing selectable
    buttonActive = false;
    // Only Scat.u items lose their price, price icon and price background.
    if (sCat == Scat.u) {
      // this sitem is an unlock so hide the price for the item
      if (sp != null) {
        sp.gameObject.SetActive(false);
      }
      // hide the price icon
      if (thisMesh2 != null) {
        thisMesh2.gameObject.SetActive(false);
      }
      // hide the price icon BG
      if (sItemPriceBGMesh != null) {
        sItemPriceBGMesh.gameObject.SetActive(false);
      }
    }
  }

  internal void sItemActivate() {
    // ActivateButton does nothing while a cooldown runs, but the unlocked slider is still hidden
    // and the look restored.
    ActivateButton();
    //hides the backdrop sliders
    if (sSliderUnlocked != null) {
      sSliderUnlocked.gameObject.SetActive(false);
    }
    // fade off button
    sItemFade(false);
  }

  /// <summary>
  /// true gives the dark variants, false the normal ones. The background mesh expects up to two
  /// material slots (plain, then opaque); the array is edited and assigned back as a whole.
  /// </summary>
  void sItemFade(bool state) {
    if (state) {
      if (sItemMesh != null) {
        sItemMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial2Dark;
      }
      if (thisMesh2 != null) {
        thisMesh2.renderer.sharedMaterial = PrefabManager.instance.guiMaterialDark;
      }
      if (sItemBGMesh != null) {
        Material[] mats = sItemBGMesh.renderer.sharedMaterials;
        if (mats.Length > 0) {
          mats[0] = PrefabManager.instance.guiMaterial2Dark;
        }
        if (mats.Length > 1) {
          mats[1] = PrefabManager.instance.guiMaterial2OpaqueDark;
        }
        sItemBGMesh.renderer.sharedMaterials = mats;
      }
      if (sItemPriceBGMesh != null) {
        sItemPriceBGMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial2Dark;
      }
      if (sd != null) {
        sd.renderer.material.color = GuiManager.colorBlack;
      }
      // For Chinese the price also switches between the grey and white number materials.
      if (DataManager.language == languages.cn) {
        if (sp != null && PrefabManager.instance.helsinkiGrey != null) {
          sp.renderer.sharedMaterial = PrefabManager.instance.helsinkiGrey;
        }
      }
    } else {
      if (sItemMesh != null) {
        sItemMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial2;
      }
      if (thisMesh2 != null) {
        thisMesh2.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
      }
      if (sItemBGMesh != null) {
        Material[] mats = sItemBGMesh.renderer.sharedMaterials;
        if (mats.Length > 0) {
          mats[0] = PrefabManager.instance.guiMaterial2;
        }
        if (mats.Length > 1) {
          mats[1] = PrefabManager.instance.guiMaterial2Opaque;
        }
        sItemBGMesh.renderer.sharedMaterials = mats;
      }
      if (sItemPriceBGMesh != null) {
        sItemPriceBGMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial2;
      }
      if (sd != null) {
        sd.renderer.material.color = GuiManager.colorBrownDark;
      }
      if (DataManager.language == languages.cn) {
        if (sp != null && PrefabManager.instance.helsinkiWhite != null) {
          sp.renderer.sharedMaterial = PrefabManager.instance.helsinkiWhite;
        }
      }
    }
  }

  internal void sItemShowActive() {
    if (sSliderUnlocked != null) {
      sSliderUnlocked.gameObject.SetActive(true);
    }
  }

  internal void sItemHideActive() {
    if (sSliderUnlocked != null) {
      sSliderUnlocked.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// sItemLock darkens the item and shows the locked slider. The locked description is written only
  /// when the slider was not already active, so repeated calls do not rewrite it.
  /// </summary>
  internal void sItemLock() {
    // fade off button
    DeActivateButton();
    sItemFade(true);
    if (sSliderLocked != null && !sSliderLocked.gameObject.activeSelf) {
      sSliderLocked.gameObject.SetActive(true);
      if (sd != null) {
        GuiManager.WrapText(sd, TextManager.GetText("animal locked"), 2.9f);
      }
    }
  }

  /// <summary>
  /// During the map tutorial's shop step the button stays inactive, but the look is still restored.
  /// </summary>
  internal void sItemUnLock() {
    // fade on the button
    if (DataManager.mapTutorial != (int)mapTutorialPhases.shop) {
      // during the map tutorial's shop step, do not active the button and keep it faded out
      ActivateButton();
    }
    sItemFade(false);

    // The description is restored only when the item was locked and its type is in SManager.sList.
    if (sSliderLocked != null && sSliderLocked.gameObject.activeSelf) {
      sSliderLocked.gameObject.SetActive(false);
      if (GameManager.IntArrayContains(SManager.sList, (int)objectType)) {
        GuiManager.WrapText(sd,
                            (string)SManager.sData[GameManager.IndexOfInt(SManager.sList, (int)objectType)]["desc"], 2.9f);
      }
    }
  }

  /// <summary>
  /// Values 1 to 5 mark one item: sale 3 shows the icon only when sList[2] equals this objectType.
  /// 6 marks every item, and any other value shows nothing.
  /// </summary>
  void CheckSale() {
    if (SManager.sale > 0 && SManager.sale < 6) {
      for (int i = 0; i < SManager.sList.Length; i++) {
        if (SManager.sale == i + 1 && SManager.sList[i] == (int)objectType) {
          if (saleIcon != null) {
            saleIcon.gameObject.SetActive(true);
          }
          break;
        }
      }
    } else if (SManager.sale == 6) {
      // an sale on all items is on
      if (saleIcon != null) {
        saleIcon.gameObject.SetActive(true);
      }
    }
  }

  void SettingsDone() {
    // When buttonLayer is 26, settings are saved, tooltips are hidden in the map menu if turned
    // off, and logins start for newly enabled accounts. With any other layer, only the current
    // values are recorded as the old ones.
    if (GuiManager.instance.buttonLayer == 26) {
      // settings button is on top, out of mapmenu
      DataManager.instance.SaveSettings();
      // check if the player put off the tooltips
      if (GameManager.instance.gameScene == gameScenes.mapMenu) {
        if (DataManager.settings["tooltip"] == 0) {
          GuiManager.instance.HideTooltip();
        }
      }
      SettingsDoneCheck();
    } else {
      //general settings button is on top, log in method has been activated already
      if (DataManager.settings["facebook"] == 1) {
        DataManager.instance.oldFacebookSetting = 1;
      } else {
        DataManager.instance.oldFacebookSetting = 0;
      }
      if (DataManager.settings["googlePlay"] == 1) {
        DataManager.instance.oldGooglePlaySetting = 1;
      } else {
        DataManager.instance.oldGooglePlaySetting = 0;
      }
    }
    // The settings window is toggled on both paths.
    GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleSmallWindow(PrefabManager.instance.settingsWindow));
  }

  /// <summary>
  /// A login starts 0.8 s later, by name on ScoreManager, only when a setting changed from 0 to 1
  /// since the old value was recorded.
  /// </summary>
  void SettingsDoneCheck() {
    if (DataManager.instance.oldFacebookSetting == 0 && DataManager.settings["facebook"] == 1) {
      ScoreManager.instance.Invoke("LoginFacebook", 0.8f);
    }
    if (DataManager.instance.oldGooglePlaySetting == 0 && DataManager.settings["googlePlay"] == 1) {
      ScoreManager.instance.Invoke("GoogleLogin", 0.8f);
    }
  }

  /// <summary>
  /// GameManager.level has to be set before this starts. The coroutine blocks buttons, drops the
  /// axe (except for level 0), tracks and plays the select sound, hides the bars, waits 0.3 s and
  /// loads Level.
  /// </summary>
  IEnumerator MapLevelSelect() {
    // Buttons are blocked first so no second selection can start during the animation.
    GuiManager.instance.buttonLayer = (int)layerTypes.noButtons;
    // the axe drop effect woould fail if the map menu is not shown yet, so if this is the map menu first tutorial, skip it
    if (GameManager.level != 0) {
      // Tutorial continue and restart place the axe at their stored levelButton; if that is null,
      // the axe keeps its position.
      if (this != PrefabManager.instance.tutorialContinue && this != PrefabManager.instance.tutorialRestart) {
        PrefabManager.instance.mapAxe.parent.position = new Vector3(thisTransform.position.x,
                                                                    thisTransform.position.y + 0.07f,
                                                                    thisTransform.position.z - 0.1f);
      } else if (levelButton != null) {
        PrefabManager.instance.mapAxe.parent.position = new Vector3(levelButton.position.x,
                                                                    levelButton.position.y + 0.07f,
                                                                    levelButton.position.z - 0.1f);
      }
      GameManager.SetLayer(PrefabManager.instance.mapAxe.parent, (int)layerTypes.UI);
      PrefabManager.instance.mapAxe.animation.Play("spawn");
      yield return new WaitForSeconds(0.02f);
    }
    // The event is tracked with the level number set by the caller.
    TrackManager.Track(trackEventNames.levelSelect, GameManager.level);
    AudioManager.instance.PlayCollection(audioTypes.mapLevelSelect);
    GuiManager.instance.HideTooltip();

    // hide the map menu top and bottom bar 
    PrefabManager.instance.mapMenuTopBar.animation.Play("TopBarHide");
    PrefabManager.instance.mapMenuBottomBar.animation.Play("BottomBarHide");
    yield return new WaitForSeconds(0.3f);
    // load the level
    GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("Level"));
  }

  void CheckSaveSlot() {
    // checks the variables file for an empty save state. If necessary add text to tell the player the game is saved or resume game
    if (textMesh != null) {
      // Slot numbers other than 1 to 3 keep 0 and show the new game caption.
      int currentSlotIsActive = 0;
      buttonActive = true;
      // get the current save slot to be checked
      switch (thisSaveSlot) {
        case 1:
          currentSlotIsActive = DataManager.instance.variablesforSaving.saveSlot1["active"][0];
          break;
        case 2:
          currentSlotIsActive = DataManager.instance.variablesforSaving.saveSlot2["active"][0];
          break;
        case 3:
          currentSlotIsActive = DataManager.instance.variablesforSaving.saveSlot3["active"][0];
          break;
      }
      // For an active slot, old children are destroyed first so repeated calls do not stack leaf
      // icons or delete buttons.
      if (currentSlotIsActive == 1) {
        // this save slot is not voif add stuff
        CleanButton();
        //position the text to be leftmounted
        textMesh.transform.position = new Vector3(thisTransform.position.x - 1.84f, thisTransform.position.y,
                                                  thisTransform.position.z - 0.01f);
        //set the character size for the text mesh
        textMesh.characterSize = 0.135f;
        // The caption key is "slot" plus the slot number, such as "slot2".
        textMesh.text = TextManager.GetText("slot" + thisSaveSlot);
        // Add a icon of leaf and a leafeffect for the icon
        Transform thisLeaf = (Transform)Instantiate(PrefabManager.instance.iconLeaf,
                                                    new Vector3(thisTransform.position.x + 0.45f,
                                                                thisTransform.position.y,
                                                                thisTransform.position.z - 0.01f), Quaternion.identity);
        // The leaf icon sits 0.45 right of the button, with its amount 0.28 further right. Both
        // are children on layer 26.
        thisLeaf.localScale = new Vector3(0.675f, 0.45f, 1);
        thisLeaf.parent = thisTransform;
        thisLeaf.gameObject.layer = 26;

        //instantiate text mesh (clone of font number)
        Transform thisLeafAmount =
          (Transform)Instantiate(PrefabManager.instance.fontNumber.transform,
                                 new Vector3(thisLeaf.position.x + 0.28f, thisLeaf.position.y, thisLeaf.position.z),
                                 Quaternion.identity);
        thisLeafAmount.localScale = new Vector3(0.9f, 1, 1);
        thisLeafAmount.parent = thisTransform;
        thisLeafAmount.gameObject.layer = 26;
        // change material properties of text mesh
        thisLeafAmount.renderer.material.color = GuiManager.colorYellow;
        TextMesh thisLeafAmountText = thisLeafAmount.GetComponent<TextMesh>();
        thisLeafAmountText.anchor = TextAnchor.MiddleLeft;
        thisLeafAmountText.characterSize = 0.1f;
        // The saved leaf amount is clamped to 0 to 9999, so 12345 shows as 9999.
        thisLeafAmountText.text = "" + Mathf.Clamp(DataManager.instance.LeafSavedAmount(thisSaveSlot), 0, 9999);
        //instantiate the delete slot button
        Transform deleteSlotButton =
          (Transform)Instantiate(PrefabManager.instance.deleteSaveSlot,
                                 new Vector3(thisTransform.position.x + 2.26f, thisTransform.position.y + 0.65f,
                                             thisTransform.position.z - 0.01f), Quaternion.identity);
        // This delete button is what deleteSaveSlot handlers use, through their parent.
        deleteSlotButton.parent = thisTransform;
      } else {
        // The Chinese new game caption is moved 1.05 left and enlarged to 0.17.
        textMesh.text = TextManager.GetText("new game");
        if (DataManager.language == languages.cn) {
          textMesh.transform.localScale = new Vector3(1,1,1);
          textMesh.transform.position = new Vector3(thisTransform.position.x - 1.05f, thisTransform.position.y,
                                                    thisTransform.position.z - 0.1f);
          textMesh.characterSize = 0.17f;
        }
      }
    }
  }

  /// <summary>
  /// Every child except thisMesh and textMesh is destroyed, so both must be assigned.
  /// </summary>
  void CleanButton() {
    foreach (Transform child in thisTransform) {
      if (child != thisMesh.transform && child != textMesh.transform) {
        Destroy(child.gameObject);
      }
    }
  }

  /// <summary>
  /// Both confirm buttons get the slot button so that either one can refresh it afterwards. The
  /// confirm panel and buttonLayer then move to 27.
  /// </summary>
  void SaveSlotConfirmShow() {
    if (GuiManager.instance.buttonList.ContainsKey(thisTransform.parent)) {
      PrefabManager.instance.saveSlotConfirmDelete.saveSlotButton =
        GuiManager.instance.buttonList[thisTransform.parent];
    }
    if (GuiManager.instance.buttonList.ContainsKey(thisTransform.parent)) {
      PrefabManager.instance.saveSlotConfirmCancel.saveSlotButton =
        GuiManager.instance.buttonList[thisTransform.parent];
    }
    GameManager.SetLayer(PrefabManager.instance.saveSlotConfirmDelete.transform.parent, 27);
    GuiManager.instance.buttonLayer = 27;
  }

  void SaveSlotConfirmHide() {
    GameManager.SetLayer(PrefabManager.instance.saveSlotConfirmDelete.transform.parent, (int)layerTypes.hidden);
    if (saveSlotButton != null) {
      // The slot is rebuilt from its save data, and the references on this button and on the
      // delete confirm button are cleared, whichever button ran this.
      saveSlotButton.CheckSaveSlot();
      saveSlotButton = null;
      PrefabManager.instance.saveSlotConfirmDelete.saveSlotButton = null;
    }
    // buttonLayer returns to 26.
    GuiManager.instance.buttonLayer = 26;
  }

  /// <summary>
  /// The slot's children are replaced by a delete question with yes and no buttons as children, and
  /// the slot itself stops responding until CheckSaveSlot runs.
  /// </summary>
  void SaveSlotDeleteQuestion() {
    CleanButton();
    if (DataManager.language == languages.cn) {
      textMesh.characterSize = 0.13f;
    } else {
      textMesh.characterSize = 0.105f;
      textMesh.lineSpacing = 0.9f;
    }
    textMesh.text = TextManager.GetText("delete slot");
    Transform yesButton =
      (Transform)Instantiate(PrefabManager.instance.deleteSaveSlotYes,
                             new Vector3(thisTransform.position.x + 0.38f, thisTransform.position.y,
                                         thisTransform.position.z - 0.01f), Quaternion.identity);
    yesButton.parent = thisTransform;
    Transform noButton =
      (Transform)Instantiate(PrefabManager.instance.deleteSaveSlotNo,
                             new Vector3(thisTransform.position.x + 1.4f, thisTransform.position.y,
                                         thisTransform.position.z - 0.01f), Quaternion.identity);
    noButton.parent = thisTransform;
    buttonActive = false;
  }

  /// <summary>
  /// This runs only when a slot button with a number above 0 was handed over by
  /// SaveSlotConfirmShow. The view is reset to new game, the save data is deleted, and
  /// SaveSlotConfirmHide rebuilds the slot from the now-empty data.
  /// </summary>
  void SaveSlotDelete() {
    // clean the savefoldername last save state and the current save state
    if (saveSlotButton != null && saveSlotButton.thisSaveSlot > 0) {
      saveSlotButton.CleanButton();
      if (DataManager.language == languages.cn) {
        //adjust size and font style because san matteo font is to huge for this small button
        saveSlotButton.textMesh.transform.position = new Vector3(saveSlotButton.thisTransform.position.x - 1.05f,
                                                                 saveSlotButton.thisTransform.position.y,
                                                                 saveSlotButton.thisTransform.position.z - 0.01f);
        saveSlotButton.textMesh.characterSize = 0.17f;
      } else {
        saveSlotButton.textMesh.transform.position = new Vector3(saveSlotButton.thisTransform.position.x - 1.42f,
                                                                 saveSlotButton.thisTransform.position.y,
                                                                 saveSlotButton.thisTransform.position.z - 0.01f);
        // Outside Chinese, the caption goes 1.42 left at size 0.145.
        saveSlotButton.textMesh.characterSize = 0.145f;
      }
      saveSlotButton.textMesh.lineSpacing = 1.0f;
      //set the text of the button to new game
      saveSlotButton.textMesh.text = TextManager.GetText("new game");
      DataManager.instance.DeleteSaveSlot(saveSlotButton.thisSaveSlot);
      SaveSlotConfirmHide();
    }
  }

  /// <summary>
  /// Whichever mesh is visible is hidden and the other moves to layer 26. Without both meshes this
  /// does nothing.
  /// </summary>
  internal void SettingsButtonsToggle() {
    //toggles the visibility of the linked buttons which are used to toggle a settings state
    if (thisMesh != null && thisMesh2 != null) {
      if (thisMesh.gameObject.layer != (int)layerTypes.hidden) {
        thisMesh.gameObject.layer = (int)layerTypes.hidden;
        thisMesh2.gameObject.layer = 26;
      } else {
        thisMesh.gameObject.layer = 26;
        thisMesh2.gameObject.layer = (int)layerTypes.hidden;
      }
    }
  }

  /// <summary>
  /// A time scale of 1 becomes 0, and any other value, such as 0 or 0.5, becomes 1.
  /// </summary>
  internal void Pause() {
    if (Time.timeScale == 1) {
      Time.timeScale = 0;
    } else {
      Time.timeScale = 1;
    }
  }

  /// <summary>
  /// This only acts when the button is off and no cooldown is running.
  /// </summary>
  public void ActivateButton() {
    if (!buttonActive) {
      if (!timerRunning) {
        buttonActive = true;
        FadeEffect(false);
      }
    }
  }

  /// <summary>
  /// This only acts when the button is on and no cooldown is running; ButtonTimer calls it before
  /// setting timerRunning for that reason.
  /// </summary>
  public void DeActivateButton() {
    if (buttonActive) {
      if (!timerRunning) {
        buttonActive = false;
        FadeEffect(true);
      }
    }
  }

  /// <summary>
  /// The cache is built only once, while thisMeshMaterials is null.
  /// </summary>
  internal void SetMeshMaterials() {
    if (thisMesh != null && thisMeshMaterials == null) {
      // The two arrays are read in separate calls and only the dark array is edited below.
      thisMeshMaterials = thisMesh.renderer.sharedMaterials;
      thisMeshDarkMaterials = thisMesh.renderer.sharedMaterials;
      for (int i = 0; i < thisMeshMaterials.Length; i++) {
        // Each known GUI material maps to its dark variant: guiMaterial goes to DarkMedium for
        // inventory items and to Dark otherwise. Other materials, or a missing dark variant, keep
        // the original.
        if (thisMeshMaterials[i] == PrefabManager.instance.guiMaterial) {
          if (buttonType == buttonTypes.inventoryItem) {
            if (PrefabManager.instance.guiMaterialDarkMedium != null) {
              thisMeshDarkMaterials[i] = PrefabManager.instance.guiMaterialDarkMedium;
            }
          } else {
            if (PrefabManager.instance.guiMaterialDark != null) {
              thisMeshDarkMaterials[i] = PrefabManager.instance.guiMaterialDark;
            }
          }
        } else if (thisMeshMaterials[i] == PrefabManager.instance.guiMaterialOpaque) {
          if (PrefabManager.instance.guiMaterialOpaqueDark != null) {
            thisMeshDarkMaterials[i] = PrefabManager.instance.guiMaterialOpaqueDark;
          }
        } else if (thisMeshMaterials[i] == PrefabManager.instance.guiMaterial2) {
          if (PrefabManager.instance.guiMaterial2Dark != null) {
            thisMeshDarkMaterials[i] = PrefabManager.instance.guiMaterial2Dark;
          }
        } else if (thisMeshMaterials[i] == PrefabManager.instance.guiMaterial2Opaque) {
          if (PrefabManager.instance.guiMaterial2OpaqueDark != null) {
            thisMeshDarkMaterials[i] = PrefabManager.instance.guiMaterial2OpaqueDark;
          }
        }
      }
    }
  }

  /// <summary>
  /// The button is darkened while timerRunning is still false, so the guard in DeActivateButton
  /// lets the fade happen.
  /// </summary>
  void ButtonTimer() {
    DeActivateButton();
    timerRunning = true;
    fadeTimer.gameObject.layer = (int)layerTypes.UI;
    fadeTimer.animation.Play(fadeTimerAnim);
    // ButtonTimerStop is started by name, so its name has to match this string; ChangeTimer
    // cancels and reschedules the same name.
    Invoke("ButtonTimerStop", currentRefreshTime);
  }

  /// <summary>
  /// Unit buttons ask GuiManager.UnitButtonCheck. Other buttons reactivate at once, except the
  /// coconut boost, which needs the player not big, a target with health above 0, and ground or
  /// tree contact.
  /// </summary>
  public void ButtonTimerStop() {
    fadeTimer.gameObject.layer = (int)layerTypes.hidden;
    timerRunning = false;
    if (buttonType == buttonTypes.unit) {
      GuiManager.instance.UnitButtonCheck();
    } else {
      // stack the calls before now allow the button to be activated.
      // if the monkey is currently translatable and a block is current targeted and a health budget is currently shown on screen
      if (objectType != objectTypes.coconutBoost ||
          objectType == objectTypes.coconutBoost && !PlayerController.instance.big &&
          PlayerController.instance.targetController != null && PlayerController.instance.targetController.health > 0 &&
          (PlayerController.instance.groundContact == PlayerController.groundContacts.ground ||
           PlayerController.instance.groundContact == PlayerController.groundContacts.tree)) {
        // make the button active immediately
        ActivateButton();
      }
    }
  }

  internal void ChangeTimer(int time) {
    // Values below 2 become 2, so 1, 0 or -3 all give a 2 s cooldown.
    if (time < 2) {
      currentRefreshTime = 2;
    } else {
      currentRefreshTime = time;
    }
    if (!buttonActive) {
      // the button is currently on cooldown
      if (IsInvoking("ButtonTimerStop")) {
        // some upgrade is maybe reducing the cooldown time of this unit
        // stop current timer and start next one
        CancelInvoke("ButtonTimerStop");
        // The remaining delay uses the clip's progress. A new 8 s cooldown with a 2 s clip at time
        // 0.5 gives 8 × (1 − 0.25) = 6 s.
        Invoke("ButtonTimerStop",
               currentRefreshTime *
               (1 - fadeTimer.animation[fadeTimerAnim].time / fadeTimer.animation[fadeTimerAnim].length));
      }
    }
    // The clip speed is updated even when no cooldown is running, so the next cooldown uses the
    // new time.
    fadeTimer.animation[fadeTimerAnim].speed = fadeTimer.animation[fadeTimerAnim].length / (currentRefreshTime);
  }

  void FadeEffect(bool fade) {
    if (thisMesh != null) {
      // The cache is built on demand if SetMeshMaterials has not run yet.
      if (thisMeshMaterials == null) {
        // this matiral mesh is null so there might have been an important chance after editor animation play, eg. the current time is null
        SetMeshMaterials();
      }
      if (fade) {
        // Materials are swapped only when the first slot is not null. aItem buttons apply the same
        // arrays to thisMesh2 and thisMesh3.
        if (thisMeshDarkMaterials.Length > 0 && thisMeshDarkMaterials[0] != null) {
          thisMesh.renderer.sharedMaterials = thisMeshDarkMaterials;
          if (buttonType == buttonTypes.aItem) {
            // set thisMesh2 and 3 dark as well
            if (thisMesh2 != null) {
              thisMesh2.renderer.sharedMaterials = thisMeshDarkMaterials;
            }
            if (thisMesh3 != null) {
              thisMesh3.renderer.sharedMaterials = thisMeshDarkMaterials;
            }
          }
        }
        if (upgradeArrow != null && PrefabManager.instance.guiMaterialDark != null) {
          upgradeArrow.renderer.sharedMaterial = PrefabManager.instance.guiMaterialDark;
        }

        if (textMesh != null && buttonType != buttonTypes.sItem) {
          // Text is halved per channel, so (1, 0.8, 0.6) becomes (0.5, 0.4, 0.3), and the colour
          // is built with alpha 1. sItem text is not changed.
          textColor = textMesh.renderer.material.color;
          textMesh.renderer.material.color = new Color(textColor.r * 0.5f, textColor.g * 0.5f, textColor.b * 0.5f);
        }
      } else {
        //revert to the orignial materials
        if (thisMeshMaterials.Length > 0 && thisMeshMaterials[0] != null) {
          // The cached originals are restored; the text gets the colour saved by the last fade.
          thisMesh.renderer.sharedMaterials = thisMeshMaterials;
          if (buttonType == buttonTypes.aItem) {
            // set thisMesh2 and 3 back as well
            if (thisMesh2 != null) {
              thisMesh2.renderer.sharedMaterials = thisMeshMaterials;
            }
            if (thisMesh3 != null) {
              thisMesh3.renderer.sharedMaterials = thisMeshMaterials;
            }
          }
        }
        if (upgradeArrow != null && PrefabManager.instance.guiMaterial != null) {
          upgradeArrow.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
        }
        if (textMesh != null && buttonType != buttonTypes.sItem) {
          textMesh.renderer.material.color = textColor;
        }
      }
    }
  }

  /// <summary>
  /// This only runs with thisMesh assigned. On press, thisMesh2 is highlighted only when it is not
  /// hidden; on release it is reset to guiMaterial either way.
  /// </summary>
  void HighlightEffect(bool highlight) {
    //for the OnClick effect: material highlighting mesh ref.: http://docs.unity3d.com/Documentation/ScriptReference/Material-color.html
    if (thisMesh != null) {
      if (highlight && thisMesh.transform.renderer.sharedMaterial == PrefabManager.instance.guiMaterial) {
        thisMesh.transform.renderer.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
        // if the button has several materials, maker them highlight as well. This was added for the Sitem window 
        // for z fighting with the button filter texture
        if (thisMesh2 != null && thisMesh2.gameObject.layer != (int)layerTypes.hidden) {
          thisMesh2.transform.renderer.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
        }
      } else if (!highlight &&
                 thisMesh.transform.renderer.sharedMaterial == PrefabManager.instance.guiMaterialHighlight) {
        thisMesh.transform.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
        if (thisMesh2 != null) {
          thisMesh2.transform.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
        }
      }
    }
  }

  internal void SetObjectKind(objectKinds kind) {
    objectKind = kind;
  }

  internal void upgradeTabActive() {
    buttonActive = false;
    // font settings
    textMesh.lineSpacing = 1;
    textMesh.renderer.material.color = GuiManager.colorMilk;
    //set buttons z to standard value
    Transform selectButtons = thisTransform.Find("SelectButtons");
    // The "SelectButtons" child moves to z -1 on the active tab and to -100 on inactive tabs.
    selectButtons.localPosition = new Vector3(selectButtons.localPosition.x, selectButtons.localPosition.y, -1);
  }

  internal void upgradeTabDeActive() {
    buttonActive = true;
    // font settings
    textMesh.lineSpacing = 0.8f;
    textMesh.renderer.material.color = new Color(0.91f, 0.85f, 0.68f);
    //hide buttons by moving them back and near the end of rendering queue (-100)
    Transform selectButtons = thisTransform.Find("SelectButtons");
    selectButtons.localPosition = new Vector3(selectButtons.localPosition.x, selectButtons.localPosition.y, -100);
  }

  /// <summary>
  /// The level rises by one and is clamped from 1 to maxUpgradeLevel, so with a maximum of 5, level
  /// 4 becomes 5 and 5 stays 5. Leaves spent, the refreshed UI, the sound, the flash and the
  /// achievement check follow.
  /// </summary>
  void Upgrade() {
    //check type of objet upgrading - upgrade level in table
    switch (objectKind) {
      case objectKinds.unit:
        DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)objectType)]["lv"] =
          Mathf.Clamp(
            DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)objectType)]["lv"] + 1, 1,
            DataManager.maxUpgradeLevel);
        //track this event
        TrackManager.Track(trackEventNames.upgradeUnit,
                           DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)objectType)]["lv"],
                           (int)objectType);
        //animate animal portrait
        if (GuiManager.instance.tempPortrait != null) {
          // it is the upgrade window, stop the portrait from looping the attack animation
          if (IsInvoking("unitPortraitPlayIdle")) {
            // A pending return to idle is cancelled and the animation stopped before a new clip
            // starts.
            GuiManager.instance.tempPortrait.animation.Stop();
            CancelInvoke("unitPortraitPlayIdle");
          }
          // A panda plays damage. Other units play attack2 half the time when it exists, otherwise
          // attack1, and idle is scheduled after the clip length.
          if (objectType == objectTypes.panda) {
            if (GuiManager.instance.tempPortrait.animation["damage"]) {
              GuiManager.instance.tempPortrait.animation.Play("damage");
              Invoke("unitPortraitPlayIdle", GuiManager.instance.tempPortrait.animation["damage"].length);
            }
          } else {
            if (GuiManager.instance.tempPortrait.animation["attack2"] && UnityEngine.Random.value > 0.5f) {
              GuiManager.instance.tempPortrait.animation.Play("attack2");
              Invoke("unitPortraitPlayIdle", GuiManager.instance.tempPortrait.animation["attack2"].length);
            } else if (GuiManager.instance.tempPortrait.animation["attack1"]) {
              GuiManager.instance.tempPortrait.animation.Play("attack1");
              Invoke("unitPortraitPlayIdle", GuiManager.instance.tempPortrait.animation["attack1"].length);
            }
          }
        }
        break;
      case objectKinds.action:
        DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectType)]["lv"] =
          Mathf.Clamp(
            DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectType)]["lv"] + 1, 1,
            DataManager.maxUpgradeLevel);
        //track this event
        TrackManager.Track(trackEventNames.upgradeAction,
                           DataManager.actionDataList[
                             GameManager.IndexOfInt(DataManager.actionList, (int)objectType)]["lv"],
                           (int)objectType);
        break;
    }
    // Only a positive cost is added to the spent total before the leaf amount is updated.
    if (upgradeCost > 0) {
      //update the money amount spend on upgrades
      DataManager.leafAmountSpent += upgradeCost;
      //update and save money amount
      DataManager.instance.UpdateLeafAmount();
    }
    //refresh upgrade details
    GuiManager.instance.ToggleUpgradeDetails((int)objectKind, (int)objectType, false);
    GuiManager.instance.ToggleUpgradeArrows();
    AudioManager.instance.PlayCollection(audioTypes.upgrade);
    // upgrade effect
    Material darkMaterial = PrefabManager.instance.guiMaterialDark;
    // The background gets the dark material. If that material exists, a running flash is stopped
    // and its colour reset before restarting.
    PrefabManager.instance.upgradeBG.renderer.sharedMaterial = darkMaterial;
    if (darkMaterial) {
      StopCoroutine("UpgradeEffect");
      PrefabManager.instance.upgradeBG.renderer.material.color = GuiManager.colorNormal;
    }
    // The coroutine is started by name so StopCoroutine with the same string can stop it.
    StartCoroutine("UpgradeEffect");
    // check the upgrade achievement
    AchievementManager.CheckAStatus((int)achievementCat.upgrade);
  }

  /// <summary>
  /// Alpha drops by 14 per second, reaching 0 in about 0.07 s. After a 0.1 s pause it rises by 2
  /// per second, back to 1 in about 0.5 s, and then the normal colour and material return.
  /// </summary>
  public IEnumerator UpgradeEffect() {
    if (PrefabManager.instance.upgradeBG) {
      PrefabManager.instance.upgradeBG.renderer.sharedMaterial = PrefabManager.instance.guiMaterialDark;
      float alphaValue = 1;
      while (alphaValue > 0) {
        alphaValue -= 14f * Time.deltaTime;
        PrefabManager.instance.upgradeBG.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, alphaValue);
        yield return 0;
      }
      yield return new WaitForSeconds(0.1f);
      while (alphaValue < 1) {
        alphaValue += 2f * Time.deltaTime;
        PrefabManager.instance.upgradeBG.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, alphaValue);
        yield return 0;
      }
      PrefabManager.instance.upgradeBG.renderer.material.color = GuiManager.colorNormal;
      PrefabManager.instance.upgradeBG.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
    }
  }

  // for upgradeUnit method
  public void unitPortraitPlayIdle() {
    // Upgrade schedules this by name. It cross-fades to idle over 0.2 s when the portrait has an
    // idle clip.
    if (GuiManager.instance.tempPortrait.animation["idle"]) {
      GuiManager.instance.tempPortrait.animation.CrossFade("idle", 0.2f);
    }
  }

  /// <summary>
  /// The arrow sits behind the button (z 0.1) when the cost exceeds the leaf amount or the level is
  /// at the maximum, and in front (z -0.1) otherwise. A cost of 300 with 250 leaves puts it behind.
  /// </summary>
  internal void ToggleUpgradeArrow() {
    //check type of objet upgrading - upgrade level in table
    int objectLevel = 0;
    switch (objectKind) {
      case objectKinds.unit:
        objectLevel = DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)objectType)]["lv"];
        break;
      case objectKinds.action:
        objectLevel = DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectType)]["lv"];
        break;
    }
    int thisUpgradeCost = DataManager.GetUpgradeCost((int)objectKind, (int)objectType, objectLevel);
    if (thisUpgradeCost > DataManager.leafAmount || objectLevel >= DataManager.maxUpgradeLevel) {
      //the upgrade can not be bought - arrow is below material
      upgradeArrow.localPosition = new Vector3(upgradeArrow.localPosition.x, upgradeArrow.localPosition.y, 0.1f);
    } else {
      //the upgrade can be bought - arrow is in front of material
      upgradeArrow.localPosition = new Vector3(upgradeArrow.localPosition.x, upgradeArrow.localPosition.y, -0.1f);
    }
  }

  /// <summary>
  /// The cheapest next upgrade across all units and actions is found. The bubble shows when the
  /// leaf amount covers it; if both lists are empty, the start value 999999 is compared instead.
  /// </summary>
  internal void UpgradeNotification() {
    if (notif != null) {
      int lowestUpgradeAmount = 999999;
      int upgradeCost = 0;
      // compare all unit levels, to check if any is upgradeable
      for (int i = 0; i < DataManager.unitList.Length; i++) {
        upgradeCost = DataManager.GetUpgradeCost((int)objectKinds.unit, DataManager.unitList[i],
                                                 DataManager.unitDataList[
                                                   GameManager.IndexOfInt(DataManager.unitList, DataManager.unitList[i])]["lv"
                                                 ]);
        if (upgradeCost < lowestUpgradeAmount) {
          lowestUpgradeAmount = upgradeCost;
        }
      }
      // compare all action levels, to check if any is upgradeable
      for (int i = 0; i < DataManager.actionList.Length; i++) {
        upgradeCost = DataManager.GetUpgradeCost((int)objectKinds.action, DataManager.actionList[i],
                                                 DataManager.actionDataList[
                                                   GameManager.IndexOfInt(DataManager.actionList,
                                                                          DataManager.actionList[i])]["lv"]
          );
        if (upgradeCost < lowestUpgradeAmount) {
          lowestUpgradeAmount = upgradeCost;
        }
      }
      // if one upgrade can be purchased, show the notif
      if (lowestUpgradeAmount <= DataManager.leafAmount) {
        //show the upgrade button notification screen
        notif.gameObject.SetActive(true);
      } else {
        //hide the upgrade button notification screen
        notif.gameObject.SetActive(false);
      }
    }
  }

  internal void AchievementNotification() {
    //check all achievnment notifications (active and claimable)
    if (notif != null && notifText != null) {
      int aAmount = 0;
      // Only statuses equal to 1 are counted, and the bubble shows that count when it is above 0.
      foreach (int status in AchievementManager.achievementStatus) {
        if (status == 1) {
          aAmount += 1;
        }
      }
      if (aAmount > 0) {
        notifText.text = "" + aAmount;
        // show the notification text
        notif.gameObject.SetActive(true);
      } else {
        // hide the notification text
        notif.gameObject.SetActive(false);
      }
    }
  }

  /// <summary>
  /// The icon scales to 1.15, 1.3 and 1.15 at 0.05 s steps and then back, about 0.15 s in all. When
  /// the stock reaches 0, the icon also moves to local z 0.
  /// </summary>
  IEnumerator ConsumeButtonEffect() {
    if (thisMesh != null) {
      Vector3 oldScale = thisMesh.transform.localScale;
      thisMesh.transform.localScale = oldScale * 1.15f;
      yield return new WaitForSeconds(0.05f);
      thisMesh.transform.localScale = oldScale * 1.3f;
      yield return new WaitForSeconds(0.05f);
      thisMesh.transform.localScale = oldScale * 1.15f;
      yield return new WaitForSeconds(0.05f);
      thisMesh.transform.localScale = oldScale;
      if (consumeAmount < 1) {
        thisMesh.transform.localPosition = new Vector3(thisMesh.transform.localPosition.x, thisMesh.transform.localPosition.y, 0);
      }
    }
  }
}
