/*
 * Builds the upgrade and pre-level selection interface for GuiManager: scaled 3D portraits of
 * units, actions and special unlocks, grids of select buttons, and plain clickable buttons. In
 * each grid an unlocked entry (level above zero) becomes a real button from CreateUnitButton or
 * CreateActionButton; a locked one becomes a darkened copy of its button prefab with a lock icon
 * in front. Every factory button gets a BoxCollider, a kinematic Rigidbody and a ButtonController.
 * The two select windows must be built by CreateUnitSelectWindow and CreateActionSelectWindow
 * before the coroutines animate them. ToggleSelectWindow, SelectWindowBack and
 * SelectWindowContinue then move from the unit window to the action window, and from there to
 * loading, saving and LevelUI. The buttonLayer field gates input during these moves, and the
 * showing flags record which window is currently visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GuiManager : MonoBehaviour {
	
	/// <summary>
	/// Builds a portrait under parentTransform and returns it. It instantiates the mesh at the
	/// parent's world position, parents it, applies a per-type local offset, hides the locked or
	/// unlocked child models depending on the current scene, enlarges the portrait by 1.2 and moves
	/// it to the UI layer. The result is held in the field tempPortrait; extra meshes go in
	/// tempPortrait2, and tempPortrait3 points at whichever mesh carries the unlock children.
	/// </summary>
	private Transform CreateUpgradePortrait(int objectKind, int objectType, Transform parentTransform) {
		if(objectKind == (int) objectKinds.specialUnlock) {
			if(objectType == (int) objectTypes.unitSlot1Unlock || objectType == (int) objectTypes.unitSlot2Unlock) {
				// Both unit slot unlocks share one mesh. The endless unlock uses its own button
				// mesh.
				tempPortrait = (Transform) Instantiate(PrefabManager.instance.unitSlotMesh, parentTransform.position, Quaternion.identity);
			} else if(objectType == (int) objectTypes.endlessUnlock) {
				tempPortrait = (Transform) Instantiate(PrefabManager.instance.endlessButtonMesh, parentTransform.position, Quaternion.identity);
			}
		} else if(objectType == (int) objectTypes.coconut) {
			// The coconut mesh is found by a fixed child name. Its animation is set to
			// AlwaysAnimate so it keeps playing even when the renderer is culled.
			tempPortrait = (Transform) Instantiate(PrefabManager.instance.prefabTable[objectType].Find("CoconutMesh"), parentTransform.position, Quaternion.identity);
			tempPortrait.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		} else {
			// For all other types the child name is the enum name followed by "Mesh", passed
			// through GameManager.UppercaseFirst, and looked up in that type's prefab.
			tempPortrait = (Transform) Instantiate(PrefabManager.instance.prefabTable[objectType].Find(GameManager.UppercaseFirst((objectTypes) objectType + "Mesh")), parentTransform.position, Quaternion.identity);
		}
		
		// The mesh was created at the parent's world position, so after parenting its local
		// position starts at zero. Unit types with no case below keep that zero offset.
		tempPortrait.parent = parentTransform;
		
		switch(objectKind) {
			case (int) objectKinds.unit:
				// Find is null-checked because not every unit mesh has a DmgEffects child. When it
				// exists, it is hidden in the portrait.
				if(tempPortrait.Find("DmgEffects") != null) {
					tempPortrait.Find("DmgEffects").gameObject.SetActive(false);
				}
				
				tempPortrait.animation.Play("idle");
				
				switch(objectType) {
					case (int) objectTypes.player: {
						// Each offset is a hard-coded framing for that model inside the portrait.
						// The player also hides both big models here.
						tempPortrait.localPosition = new Vector2(-0.33f, -0.7f);
						tempPortrait.Find("PlayerBig").gameObject.SetActive(false);
						tempPortrait.Find("PlayerBigCap").gameObject.SetActive(false);
						// Once the cap is unlocked the capped model is kept and the plain one is
						// hidden; otherwise the reverse. The big models are always hidden.
						if(DataManager.unlockDataList[System.Array.IndexOf(DataManager.unlockList, (int) objectTypes.playerCap)]["amount"] > 0) {
							tempPortrait.Find("Player").gameObject.SetActive(false);
						} else {
							tempPortrait.Find("PlayerCap").gameObject.SetActive(false);
						}
						// The shadow sits 0.1 to the right, 0.6 below and one unit behind the
						// model in z. It is flattened by its scale and parented to the portrait,
						// so the 1.2 enlargement below also applies to it.
						Transform tempShadow = (Transform) Instantiate(PrefabManager.instance.smallShadow, new Vector3(tempPortrait.position.x + 0.1f, tempPortrait.position.y - 0.6f, tempPortrait.position.z + 1f), Quaternion.identity);
						tempShadow.localScale = new Vector3(1.7f, 0.65f, 1f);
						tempShadow.parent = tempPortrait;
						break;
					} case (int) objectTypes.ape: {
						tempPortrait.localPosition = new Vector2(-0.33f, -0.57f);
						break;
					} case (int) objectTypes.gorilla: {
						tempPortrait.localPosition = new Vector2(-0.24f, -0.33f);
						break;
					} case (int) objectTypes.tiger: {
						tempPortrait.localPosition = new Vector2(-0.29f, -0.6f);
						break;
					} case (int) objectTypes.crocodile: {
						tempPortrait.localPosition = new Vector2(-0.25f, -0.62f);
						break;
					} case (int) objectTypes.cobra: {
						tempPortrait.localPosition = new Vector2(0.42f, -0.93f);
						break;
					} case (int) objectTypes.panda: {
						tempPortrait.localPosition = new Vector2(-0.25f, -0.52f);
						break;
					} case (int) objectTypes.kangaroo: {
						tempPortrait.localPosition = new Vector2(-0.17f, -0.33f);
						break;
					} case (int) objectTypes.lion: {
						tempPortrait.localPosition = new Vector2(-0.27f, -0.48f);
						break;
					} case (int) objectTypes.deer: {
						tempPortrait.localPosition = new Vector2(-0.48f, -0.42f);
						break;
					} case (int) objectTypes.rhino: {
						tempPortrait.localPosition = new Vector2(-0.93f, -0.23f);
						break;
					}
				}
				break;
			case (int) objectKinds.action:
				// The "demo" clip only plays when the mesh has an Animation component and that
				// clip exists. Other action meshes stay still.
				if(tempPortrait.animation != null && tempPortrait.animation["demo"] != null) {
					tempPortrait.animation.cullingType = AnimationCullingType.AlwaysAnimate;
					tempPortrait.animation.Play("demo");
				}
				
				switch(objectType) {
					case (int) objectTypes.bambooSticks: {
						// The bamboo sticks portrait also adds the apeStick model 1.12 to the left
						// and one unit nearer in z, playing idle. The coconuts case below does the
						// same with apeCoconut, 1.46 to the left.
						tempPortrait.localPosition = new Vector3(0.22f, -0.57f, 1f);
						
						tempPortrait2 = (Transform) Instantiate(PrefabManager.instance.prefabTable[(int) objectTypes.apeStick].Find(GameManager.UppercaseFirst(objectTypes.apeStick + "Mesh")), new Vector3(tempPortrait.position.x - 1.12f, tempPortrait.position.y - 0.05f, tempPortrait.position.z - 1f), Quaternion.identity);
						tempPortrait2.parent = tempPortrait;
						tempPortrait2.animation.Play("idle");
						break;
					} case (int) objectTypes.coconuts: {
						tempPortrait.localPosition = new Vector3(0.65f, -0.67f, 1f);
						
						tempPortrait2 = (Transform) Instantiate(PrefabManager.instance.prefabTable[(int) objectTypes.apeCoconut].Find(GameManager.UppercaseFirst(objectTypes.apeCoconut + "Mesh")), new Vector3(tempPortrait.position.x - 1.46f, tempPortrait.position.y + 0.04f, tempPortrait.position.z - 1f), Quaternion.identity);
						tempPortrait2.parent = tempPortrait;
						tempPortrait2.animation.Play("idle");
						break;
					} case (int) actionTypes.roll: {
						tempPortrait.localPosition = new Vector3(0f, -0.75f, 0f);
						break;
					} case (int) actionTypes.sleep: {
						tempPortrait.localPosition = new Vector3(0f, -0.76f, 0f);
						break;
					} default: {
						tempPortrait.localPosition = new Vector3(0.04f, -1f, 1f);
						break;
					}
				}
				break;
			case (int) objectKinds.specialUnlock:
				// The endless unlock sits further right and higher than the unit slot unlocks.
				if(objectType == (int) objectTypes.endlessUnlock) {
					tempPortrait.localPosition = new Vector3(0.54f, -0.2f, 0f);
				} else {
					tempPortrait.localPosition = new Vector3(0f, -0.15f, 0f);
				}
				break;
		}
		
		// Unlock-state handling applies to every unit and to the two ape weapon actions. For the
		// weapons, the unlock that is checked is the ape's, the child names come from apeStick or
		// apeCoconut, and the children are toggled on the extra mesh in tempPortrait2 rather than
		// on the action mesh.
		if(objectKind == (int) objectKinds.unit || objectType == (int) objectTypes.bambooSticks || objectType == (int) objectTypes.coconuts) {
			int unlockType = objectType,
				prefabType = objectType;
			tempPortrait3 = tempPortrait;
			
			if(objectType == (int) objectTypes.bambooSticks) {
				unlockType = (int) objectTypes.ape;
				prefabType = (int) objectTypes.apeStick;
				tempPortrait3 = tempPortrait2;
			} else if(objectType == (int) objectTypes.coconuts) {
				unlockType = (int) objectTypes.ape;
				prefabType = (int) objectTypes.apeCoconut;
				tempPortrait3 = tempPortrait2;
			}
			
			// On the map menu, only types that appear in unlockList are changed. If the unlock
			// amount is above zero, the child named after the prefab type is hidden; otherwise the
			// child with the "Unlock" suffix is hidden. Types not in the list keep both children.
			if(GameManager.instance.gameScene == gameScenes.mapMenu) {
				// The player portrait shows the locked or unlocked look from the cap unlock,
				// not from its own unit type.
				if(objectType == (int) objectTypes.player) {
					unlockType = (int) objectTypes.playerCap;
				}
				if(GameManager.IntArrayContains(DataManager.unlockList, unlockType)) {
					if(DataManager.unlockDataList[System.Array.IndexOf(DataManager.unlockList, unlockType)]["amount"] > 0) {
						if(tempPortrait3.Find(GameManager.UppercaseFirst(((objectTypes) prefabType).ToString())) != null) {
							tempPortrait3.Find(GameManager.UppercaseFirst(((objectTypes) prefabType).ToString())).gameObject.SetActive(false);
						}
					} else {
						if(tempPortrait3.Find(GameManager.UppercaseFirst(((objectTypes) prefabType).ToString()) + "Unlock") != null) {
							tempPortrait3.Find(GameManager.UppercaseFirst(((objectTypes) prefabType).ToString()) + "Unlock").gameObject.SetActive(false);
						}
					}
				}
			} else if(GameManager.instance.gameScene == gameScenes.unlockMenu) {
				// On the unlock menu the "Unlock" child is always hidden, whatever the unlock
				// amount.
				if(tempPortrait3.Find(GameManager.UppercaseFirst(((objectTypes) prefabType).ToString()) + "Unlock") != null) {
					tempPortrait3.Find(GameManager.UppercaseFirst(((objectTypes) prefabType).ToString()) + "Unlock").gameObject.SetActive(false);
				}
			}
		}
		
		// Scaling happens after the local offset was set in parent space, so it enlarges the model
		// and its children without moving the portrait's origin.
		tempPortrait.localScale = tempPortrait.localScale * 1.2f;
		
		GameManager.SetLayer(tempPortrait, (int)layerTypes.UI);
		
		return tempPortrait;
	}
	
	/// <summary>
	/// Builds an unparented "SelectButtons" container at a fixed offset from the upgrade window and
	/// fills it with a grid of one slot per unit or action. Unit slots start at index 0 here. Real
	/// buttons are added to upgradeSelectButtonList; locked placeholders are not. Any kind other
	/// than unit or action leaves objs at zero and returns an empty container.
	/// </summary>
	private Transform CreateUpgradeSelectButtons(objectKinds objectKind) {
		Transform newObject = new GameObject("SelectButtons").transform;
		newObject.position = new Vector2(PrefabManager.instance.upgradeWindow.position.x - 6.54f, PrefabManager.instance.upgradeWindow.position.y + 1.81f);
		
		int objs = 0;
		switch(objectKind) {
			case objectKinds.unit: objs = DataManager.unitList.Length; break;
			case objectKinds.action: objs = DataManager.actionList.Length; break;
		}
		
		if(objs > 0) {
			Vector3 pos;
			float offsetX = 0, offsetY = 0;
			for(int i = 0; i < objs; i++) {
				// The field is reset on each pass so a locked slot does not re-add the previous
				// iteration's button below.
				upgradeSelectButton = null;
				// Half of unitButtonEmpty's width is added, so offsetX marks a slot's left edge
				// while pos is its centre. The z of -0.1 puts buttons in front of the container.
				pos = new Vector3(newObject.position.x + (offsetX + PrefabManager.instance.unitButtonEmpty.localScale.x/2), newObject.position.y + offsetY, newObject.position.z - 0.1f);
				switch(objectKind) {
					case objectKinds.unit: 
						// A level above zero yields a live button. A level of zero with a prefab
						// in unitButtonList yields a darkened copy plus a lock icon 0.01 nearer in
						// z. A level of zero with no prefab leaves the slot empty, but it still
						// takes its grid position.
						if(DataManager.unitDataList[i]["lv"] > 0) {
							upgradeSelectButton = CreateUnitButton(DataManager.unitList[i], buttonTypes.upgradeSelect, pos);
						} else if(unitButtonList[i] != null) {
							lockedSelect = (Transform) Instantiate(unitButtonList[i], pos, Quaternion.identity);
							lockedSelect.renderer.sharedMaterial = PrefabManager.instance.guiMaterialOpaqueDark;
							lockedSelect.renderer.material.color = colorSelectButtonLock;
							lockedSelect.parent = newObject;
							lockedSelect.gameObject.layer = (int)layerTypes.UI;
							
							lockedIcon = (Transform) Instantiate(PrefabManager.instance.lockedIcon, new Vector3(pos.x, pos.y, pos.z - 0.01f), Quaternion.identity);
							lockedIcon.parent = newObject;
							lockedIcon.gameObject.layer = (int)layerTypes.UI;
						}
						
						break;
					
					case objectKinds.action:
						if(DataManager.actionDataList[i]["lv"] > 0) {
							upgradeSelectButton = CreateActionButton(DataManager.actionList[i], buttonTypes.upgradeSelect, pos);
						} else if(actionButtonList[i] != null) {
							lockedSelect = (Transform) Instantiate(actionButtonList[i], pos, Quaternion.identity);
							lockedSelect.renderer.sharedMaterial = PrefabManager.instance.guiMaterialOpaqueDark;
							lockedSelect.renderer.material.color = colorSelectButtonLock;
							lockedSelect.parent = newObject;
							lockedSelect.gameObject.layer = (int)layerTypes.UI;
							
							lockedIcon = (Transform) Instantiate(PrefabManager.instance.lockedIcon, new Vector3(pos.x, pos.y, pos.z - 0.01f), Quaternion.identity);
							lockedIcon.parent = newObject;
							lockedIcon.gameObject.layer = (int)layerTypes.UI;
						}
						
						break;
				}
				
				if(upgradeSelectButton != null) {
					upgradeSelectButton.parent = newObject;
					// Live upgrade buttons go on layer 26, the same value that ToggleButtonLayer
					// swaps with the UI layer. The locked placeholders stay on the UI layer.
					upgradeSelectButton.gameObject.layer = 26;
					if(buttonList.ContainsKey(upgradeSelectButton)) {
						buttonList[upgradeSelectButton].SetObjectKind(objectKind);
					}
					// Only slot 0 gets the "firstButton" tag and starts deactivated, and only if
					// that unit or action is unlocked.
					if(i == 0) {
						upgradeSelectButton.gameObject.tag = "firstButton";
						if(buttonList.ContainsKey(upgradeSelectButton)) {
							buttonList[upgradeSelectButton].DeActivateButton();
						}
					}
					
					upgradeSelectButtonList.Add(upgradeSelectButton);
				}
				
				// Slots advance by selectButtonMarginX and wrap to a new row once offsetX passes
				// 5. With a margin of 1.5, the offsets are 0, 1.5, 3 and 4.5; the next value, 6,
				// exceeds 5, so the row holds four slots and the fifth goes one row down.
				offsetX += selectButtonMarginX;
				if(offsetX > 5) {
					offsetX = 0;
					offsetY -= selectButtonMarginY;
				}
			}
		}
		
		return newObject;
	}
	
	/// <summary>
	/// Only buttons that have a ButtonController entry in buttonList are toggled. Locked
	/// placeholders are never in upgradeSelectButtonList.
	/// </summary>
	internal void ToggleUpgradeArrows() {
		for(int i = 0; i < upgradeSelectButtonList.Count; i++) {
			if(buttonList.ContainsKey(upgradeSelectButtonList[i])) {
				buttonList[upgradeSelectButtonList[i]].ToggleUpgradeArrow();
			}
		}
	}
	
	/// <summary>
	/// Flips between the UI layer and layer 26. Any other value, such as noButtons, becomes the UI
	/// layer.
	/// </summary>
	private void ToggleButtonLayer() {
		if(buttonLayer == (int)layerTypes.UI) {
			buttonLayer = 26;
		} else {
			buttonLayer = (int)layerTypes.UI;
		}
	}
	
	/// <summary>
	/// pos is relative to the parent's world position. Text longer than five characters picks the
	/// large button prefab, so "Continue" gets the large button and "OK" the default one.
	/// </summary>
	private Transform CreateGuiButton(buttonTypes buttonType, string buttonText, Vector3 pos, Transform parent) {
		Transform buttonPrefab = null;
		if(buttonText.Length > 5) {
			buttonPrefab = PrefabManager.instance.defaultButtonLarge;
		} else {
			buttonPrefab = PrefabManager.instance.defaultButton;
		}
		Transform newButton = (Transform) Instantiate(buttonPrefab, new Vector3(parent.position.x + pos.x, parent.position.y + pos.y, parent.position.z + pos.z), Quaternion.identity);
		newButton.gameObject.layer = (int)layerTypes.UI;
		newButton.parent = parent;
		
		// The label is a copy of the fontTitle prefab placed at the button's centre and parented
		// to it, so it moves with the button.
		Transform newText = (Transform)Instantiate(PrefabManager.instance.fontTitle.transform, newButton.position, Quaternion.identity);
		newText.parent = newButton;
		
		TextMesh newTextMesh = newText.GetComponent<TextMesh>();
		newTextMesh.text = "" + buttonText;
		
		newButton.gameObject.AddComponent<BoxCollider>();
		Rigidbody newButtonRigidBody = newButton.gameObject.AddComponent<Rigidbody>();
		newButtonRigidBody.isKinematic = true;
		
		ButtonController newButtonController = newButton.gameObject.AddComponent<ButtonController>();
		newButtonController.thisMesh = newButton.GetComponent<MeshFilter>();
		newButtonController.textMesh = newTextMesh;
		newButtonController.buttonType = buttonType;
		
		// Chinese labels longer than three characters get a smaller character size so they fit the
		// button.
		if(DataManager.language == languages.cn && buttonText.Length > 3) {
			newTextMesh.characterSize = 0.12f;
		}
		
		return newButton;
	}
	
	/// <summary>
	/// Unlike CreateGuiButton, pos here is a world position, the button has no text and it is
	/// always parented to this GuiManager's transform.
	/// </summary>
	private Transform CreateCustomButton(buttonTypes buttonType, Transform buttonPrefab, Vector3 pos) {
		Transform newButton = (Transform) Instantiate(buttonPrefab, new Vector3(pos.x, pos.y, pos.z), Quaternion.identity);
		newButton.gameObject.layer = (int)layerTypes.UI;
		
		newButton.parent = thisTransform;
		
		newButton.gameObject.AddComponent<BoxCollider>();
		Rigidbody newButtonRigidBody = newButton.gameObject.AddComponent<Rigidbody>();
		newButtonRigidBody.isKinematic = true;
		
		ButtonController newButtonController = newButton.gameObject.AddComponent<ButtonController>();
		newButtonController.thisMesh = newButton.GetComponent<MeshFilter>();
		newButtonController.buttonType = buttonType;
		
		return newButton;
	}
	
	/// <summary>
	/// Same setup as CreateCustomButton, but always using the check button prefab.
	/// </summary>
	private Transform CreateCheckButton(buttonTypes buttonType, Vector3 pos) {
		Transform newButton = (Transform) Instantiate(PrefabManager.instance.checkButton, new Vector3(pos.x, pos.y, pos.z), Quaternion.identity);
		newButton.gameObject.layer = (int)layerTypes.UI;
		
		newButton.parent = thisTransform;
		
		newButton.gameObject.AddComponent<BoxCollider>();
		Rigidbody newButtonRigidBody = newButton.gameObject.AddComponent<Rigidbody>();
		newButtonRigidBody.isKinematic = true;
		
		ButtonController newButtonController = newButton.gameObject.AddComponent<ButtonController>();
		newButtonController.thisMesh = newButton.GetComponent<MeshFilter>();
		newButtonController.buttonType = buttonType;
		
		return newButton;
	}
	
	/// <summary>
	/// Coroutine that swaps between the unit and action select windows. buttonLayer is set to
	/// noButtons at the start and back to the UI layer at the end of either branch, blocking input
	/// while animations run. If the unit window exists and is hidden, the unit window is shown;
	/// otherwise the action window is shown.
	/// </summary>
	private IEnumerator ToggleSelectWindow() {
		buttonLayer = (int)layerTypes.noButtons;
		
		if(unitSelectWindow != null && !unitSelectWindowShowing) {
			// The continue button's state is refreshed from the selection container of the window
			// about to be shown.
			if(unitSelectedButtons != null) {
				SelectedButtonsStatus(unitSelectedButtons);
			}
			
			// The shared top and bottom bars animate in only once; the flag stops replays on later
			// toggles.
			if(!selectTopBarShowing) {
				if(selectBottomBar != null) {
					selectBottomBar.animation.Play("BottomBarShow");
				}
				
				if(selectTopBar != null) {
					selectTopBar.animation.Play("TopBarShow");
				}
				selectTopBarShowing = true;
			}
			
			if(actionSelectWindow != null && actionSelectWindowShowing) {
				actionSelectWindow.animation.Play("SmallWindowHide");
				if(actionSelectBar != null) {
					actionSelectBar.animation.Play("BottomBarHide");
				}
				// The action window must finish hiding before the unit window starts to show, so
				// the coroutine waits the full length of the hide clip.
				yield return new WaitForSeconds(actionSelectWindow.animation["SmallWindowHide"].clip.length);
				actionSelectWindowShowing = false;
			}
			
			unitSelectWindow.animation.Play("SmallWindowShow");
			if(unitSelectBar != null) {
				unitSelectBar.animation.Play("BottomBarShow");
			}
			unitSelectWindowShowing = true;
			// The wait ends 0.3 seconds before the show clip finishes, so input and the tooltip
			// return slightly early.
			yield return new WaitForSeconds(unitSelectWindow.animation["SmallWindowShow"].clip.length - 0.3f);
			
			// The tooltip appears only if it has never been shown (status 0), there are at least
			// two unlocked units, and the second selected-unit slot is still 0.
			if(DataManager.tooltipStatus[(int) tooltipTypes.selectUnits] == 0 && activeUnitButtonTable.Count > 1 && DataManager.selectedUnits.Length > 1 && DataManager.selectedUnits[1] == 0) {
				NewTooltip((int) tooltipTypes.selectUnits, false);
			}
			
			buttonLayer = (int)layerTypes.UI;
		} else if(unitSelectWindow == null || unitSelectWindowShowing) {
			if(actionSelectedButtons != null) {
				SelectedButtonsStatus(actionSelectedButtons);
			}
			
			if(!selectTopBarShowing) {
				if(selectBottomBar != null) {
					selectBottomBar.animation.Play("BottomBarShow");
				}
				
				if(selectTopBar != null) {
					selectTopBar.animation.Play("TopBarShow");
				}
				selectTopBarShowing = true;
			}
			
			// The unit window is hidden and waited on before the action window shows. When there
			// is no unit window, the action window appears at once.
			if(unitSelectWindow != null) {
				unitSelectWindow.animation.Play("SmallWindowHide");
				if(unitSelectBar != null) {
					unitSelectBar.animation.Play("BottomBarHide");
				}
				yield return new WaitForSeconds(unitSelectWindow.animation["SmallWindowHide"].clip.length);
				unitSelectWindowShowing = false;
			}
			
			if(actionSelectWindow != null) {
				actionSelectWindow.animation.Play("SmallWindowShow");
				if(actionSelectBar != null) {
					actionSelectBar.animation.Play("BottomBarShow");
				}
				actionSelectWindowShowing = true;
				yield return new WaitForSeconds(actionSelectWindow.animation["SmallWindowShow"].clip.length - 0.3f);
			}
			
			if(DataManager.tooltipStatus[(int) tooltipTypes.selectActions] == 0 && activeActionButtonTable.Count > 1 && DataManager.selectedActions.Length > 1 && DataManager.selectedActions[1] == 0) {
				NewTooltip((int) tooltipTypes.selectActions, false);
			}
			
			buttonLayer = (int)layerTypes.UI;
		}
	}
	
	/// <summary>
	/// The continue button is active only while the given selection container has at least one
	/// child. An empty selection deactivates it. Nothing happens if selectContinueButton has no
	/// entry in buttonList.
	/// </summary>
	private void SelectedButtonsStatus(Transform selectedButtons) {
		if(selectedButtons.childCount > 0) {
			if(buttonList.ContainsKey(selectContinueButton)) {
				buttonList[selectContinueButton].ActivateButton();
			}
		} else {
			if(buttonList.ContainsKey(selectContinueButton)) {
				buttonList[selectContinueButton].DeActivateButton();
			}
		}
	}
	
	/// <summary>
	/// Back hides any open tooltip, and also the tooltip arrow if it is on layer 26. From the
	/// action window it returns to the unit window. From the unit window, or when no unit window
	/// exists, it loads the map menu.
	/// </summary>
	internal void SelectWindowBack() {
		if(instance.tooltipShowing) {
			instance.HideTooltip();
		}
		
		if(PrefabManager.instance.tooltipArrow.gameObject.layer == 26) {
			GameManager.SetLayer(PrefabManager.instance.tooltipArrow, (int)layerTypes.hidden);
		}
		
		if(unitSelectWindow == null || unitSelectWindowShowing) {
			GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
		} else {
			StartCoroutine(ToggleSelectWindow());
		}
	}
	
	/// <summary>
	/// Continue from the last window (the action window showing, or no action window existing)
	/// hides the bars and window, waits 0.2 seconds, runs the loading screen to completion, saves,
	/// then builds the level UI. From the unit window it only toggles to the action window. When
	/// there is no action window, unitSelectWindow and unitSelectBar are used without null checks,
	/// so both must exist.
	/// </summary>
	internal IEnumerator SelectWindowContinue() {
		if(actionSelectWindow == null || actionSelectWindowShowing) {
			if(selectBottomBar != null) {
				selectBottomBar.animation.Play("BottomBarHide");
			}
			selectTopBar.animation.Play("TopBarHide");
			selectTopBarShowing = false;
			
			if(actionSelectWindow != null) {
				actionSelectWindow.animation.Play("SmallWindowHide");
				actionSelectBar.animation.Play("BottomBarHide");
				actionSelectWindowShowing = false;
			} else {
				unitSelectWindow.animation.Play("SmallWindowHide");
				unitSelectBar.animation.Play("BottomBarHide");
				unitSelectWindowShowing = false;
			}
			yield return new WaitForSeconds(0.2f);
			
			yield return StartCoroutine(ToggleLoadingScreen());
			DataManager.instance.SaveData();
			LevelUI();
		} else {
			StartCoroutine(ToggleSelectWindow());
		}
	}
	
	/// <summary>
	/// Builds the unit select window inside a new container placed at selectWindowStartPos.x and
	/// topBarPos.y. Unlike CreateUpgradeSelectButtons, the loop starts at index 1, so the first
	/// entry of unitList gets no slot. Unlocked units are stored in activeUnitButtonTable, keyed by
	/// their unitList value.
	/// </summary>
	private void CreateUnitSelectWindow() {
		Transform newObject = new GameObject("UnitSelectContainer").transform;
		newObject.position = new Vector3(selectWindowStartPos.x, topBarPos.y, 0);
		
		newObject.parent = thisTransform;
		
		unitSelectWindow = (Transform) Instantiate(PrefabManager.instance.selectWindow, PrefabManager.instance.selectWindow.position, Quaternion.identity);
		unitSelectWindow.parent = newObject;
		
		Transform titleText = unitSelectWindow.Find("fontTitle");
		titleText.renderer.material.color = colorBrown;
		
		TextMesh newText = titleText.GetComponent<TextMesh>();
		newText.text = TextManager.GetText("choose animals");
		// For Chinese, the title is reset to unit scale with a smaller character size and tighter
		// line spacing.
		if(DataManager.language == languages.cn) {
			newText.transform.localScale = new Vector3(1f, 1f, 1f);
			newText.characterSize = 0.17f;
			newText.lineSpacing = 0.9f;
		}
		
		Vector3 pos;
		Transform selectButtons = unitSelectWindow.Find("SelectButtons");
		float offsetX = 0f, offsetY = 0f;
		
		// The table is cleared first so that rebuilding the window does not keep buttons from an
		// earlier build.
		activeUnitButtonTable.Clear();
		for(int i = 1; i < DataManager.unitList.Length; i++) {
			// Beyond the same left-edge offset as the upgrade grid, each slot is also lowered by
			// one button height from the container's top.
			pos = new Vector3(selectButtons.transform.position.x + (offsetX + PrefabManager.instance.unitButtonEmpty.localScale.x/2), selectButtons.transform.position.y + (offsetY - PrefabManager.instance.unitButtonEmpty.localScale.y), selectButtons.transform.position.z - 0.01f);
			if(DataManager.unitDataList[i]["lv"] > 0) {
				Transform selectButton = CreateUnitButton(DataManager.unitList[i], buttonTypes.unitSelect, pos);
				selectButton.parent = selectButtons;
				activeUnitButtonTable.Add(DataManager.unitList[i], selectButton);
			} else if(unitButtonList[i] != null) {
				lockedSelect = (Transform) Instantiate(unitButtonList[i], pos, Quaternion.identity);
				lockedSelect.renderer.sharedMaterial = PrefabManager.instance.guiMaterialOpaqueDark;
				lockedSelect.renderer.material.color = colorSelectButtonLock;
				lockedSelect.parent = selectButtons;
				lockedSelect.gameObject.layer = (int)layerTypes.UI;
				
				lockedIcon = (Transform) Instantiate(PrefabManager.instance.lockedIcon, new Vector3(pos.x, pos.y, pos.z - 0.01f), Quaternion.identity);
				lockedIcon.parent = selectButtons;
				lockedIcon.gameObject.layer = (int)layerTypes.UI;
			}
			
			offsetX += selectButtonMarginX;
			if(offsetX > 5) {
				offsetX = 0;
				offsetY -= selectButtonMarginY;
			}
		}
	}
	
	/// <summary>
	/// Same layout as the unit window, but every action from index 0 gets a slot, live buttons use
	/// the actionSelect type, and unlocked actions go into activeActionButtonTable.
	/// </summary>
	private void CreateActionSelectWindow() {
		Transform newObject = new GameObject("ActionSelectContainer").transform;
		newObject.position = new Vector3(selectWindowStartPos.x, topBarPos.y, 0);
		
		newObject.parent = thisTransform;
		
		actionSelectWindow = (Transform) Instantiate(PrefabManager.instance.selectWindow, PrefabManager.instance.selectWindow.position, Quaternion.identity);
		actionSelectWindow.parent = newObject;
		
		Transform titleText = actionSelectWindow.Find("fontTitle");
		titleText.renderer.material.color = colorBrown;
		
		TextMesh newText = titleText.GetComponent<TextMesh>();
		newText.text = TextManager.GetText("choose skills");
		if(DataManager.language == languages.cn) {
			newText.transform.localScale = new Vector3(1f, 1f, 1f);
			newText.characterSize = 0.17f;
			newText.lineSpacing = 0.9f;
		}
		
		Vector3 pos;
		Transform selectButtons = actionSelectWindow.Find("SelectButtons");
		float offsetX = 0f, offsetY = 0f;
		
		activeActionButtonTable.Clear();
		for(int i = 0; i < DataManager.actionList.Length; i++) {
			pos = new Vector3(selectButtons.transform.position.x + (offsetX + PrefabManager.instance.unitButtonEmpty.localScale.x/2), selectButtons.transform.position.y + (offsetY - PrefabManager.instance.unitButtonEmpty.localScale.y), selectButtons.transform.position.z - 0.01f);
			if(DataManager.actionDataList[i]["lv"] > 0) {
				Transform selectButton = CreateActionButton(DataManager.actionList[i], buttonTypes.actionSelect, pos);
				selectButton.parent = selectButtons;
				activeActionButtonTable.Add(DataManager.actionList[i], selectButton);
			} else if(actionButtonList[i] != null) {
				lockedSelect = (Transform) Instantiate(actionButtonList[i], pos, Quaternion.identity);
				lockedSelect.renderer.sharedMaterial = PrefabManager.instance.guiMaterialOpaqueDark;
				lockedSelect.renderer.material.color = colorSelectButtonLock;
				lockedSelect.parent = selectButtons;
				lockedSelect.gameObject.layer = (int)layerTypes.UI;
				
				lockedIcon = (Transform) Instantiate(PrefabManager.instance.lockedIcon, new Vector3(pos.x, pos.y, pos.z - 0.01f), Quaternion.identity);
				lockedIcon.parent = selectButtons;
				lockedIcon.gameObject.layer = (int)layerTypes.UI;
			}
			
			offsetX += selectButtonMarginX;
			if(offsetX > 5) {
				offsetX = 0;
				offsetY -= selectButtonMarginY;
			}
		}
	}
}
