/*
 * Builds and maintains the game manager's bottom-bar GUI: the bars where units and actions are
 * picked before a level, the in-level unit and action button bars, the food counter and a grid of
 * daily items. Picks live in DataManager.selectedUnits and selectedActions, where 0 marks an empty
 * slot. The Add and Remove methods keep those arrays, the per-type button tables, the button
 * positions and the continue button in step. The select bars lay out empty slots first, then
 * replay the saved picks through SetOldUnitSelect and SetOldActionSelect, which call the Add
 * methods. Food changes flow from UpdateFoodAmount to SetFoodNumber, which toggles the per-digit
 * meshes that CreateFoodField looks up.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class GuiManager : MonoBehaviour 
{
	#region Bottom Bar

	/// <summary>
	/// Builds the unit selection bar. A guide object holds selectedUnitsMax empty slot graphics,
	/// and a separate "SelectedButtons" container receives the real buttons. The saved selection is
	/// then replayed, and while fewer than 10 slots are owned a buy-slot button is added after the
	/// last slot.
	/// </summary>
	void CreateUnitSelectBar()
	{
		unitSelectBar = (Transform)Instantiate(PrefabManager.instance.bottomBar, PrefabManager.instance.bottomBar.position, Quaternion.identity);
		unitSelectBar.parent = bottomBarContainer;

		Transform guide = new GameObject("EmptySelectedButtons").transform;
		guide.parent = unitSelectBar;
        // Both containers sit at selectBarPos, so a selected button placed at the same x offset
        // lands over its empty slot.
        guide.localPosition = selectBarPos;

		unitSelectedButtons = new GameObject("SelectedButtons").transform;
		unitSelectedButtons.parent = unitSelectBar;
        unitSelectedButtons.localPosition = selectBarPos;

		float xPos = 0;

		Transform objButton = null;

		for(int i = 0; i < selectedUnitsMax; i++)
		{
			// Each slot is centred half a button width past xPos, and xPos then moves to the
			// slot's right edge plus buttonMargin. Example with an unscaled guide, width 1 and
			// margin 0.2: first slot at 0.5, xPos becomes 1.2, second slot at 1.7.
			objButton = (Transform)Instantiate(PrefabManager.instance.unitButtonEmpty, new Vector3(guide.position.x + (xPos + PrefabManager.instance.unitButtonEmpty.localScale.x * 0.5f), guide.position.y, guide.position.z + 20), Quaternion.identity);
			objButton.parent = guide;

			// Resizing runs after parenting, so the scale and position it changes are local to the
			// guide.
			UnitSlotResize(objButton, i, selectedUnitsMax);

			xPos = objButton.localPosition.x + objButton.localScale.x * 0.5f + buttonMargin;

			objButton.gameObject.layer = (int)layerTypes.UI;
		}

		// Rebuilds the selected buttons from DataManager.selectedUnits through UnitSelectBarAdd.
		SetOldUnitSelect();

		// Add Slot Button
		if(selectedUnitsMax < 10)
		{
			objButton = (Transform)Instantiate(PrefabManager.instance.buySlotButton.transform, new Vector3(guide.position.x + (xPos + PrefabManager.instance.unitButtonEmpty.localScale.x * 0.5f), guide.position.y, guide.position.z), Quaternion.identity);
			// Slot index selectedUnitsMax + 1 pushes this button's z past that of every empty slot
			// when UnitSlotResize applies.
			UnitSlotResize(objButton, selectedUnitsMax + 1, selectedUnitsMax);
			objButton.parent = unitSelectBar;
		}
	}

	/// <summary>
	/// Puts objectType into the first empty slot of DataManager.selectedUnits and builds its
	/// deselect button at the right end of the row. The loop has three exits. If the type is
	/// already stored, as when SetOldUnitSelect replays a saved selection, only the button is
	/// built. An empty slot takes the type. If the last slot is reached full, the method returns
	/// with nothing changed.
	/// </summary>
	internal void UnitSelectBarAdd(int objectType)
	{
		for(int i = 0; i < selectedUnitsMax; i++)
		{
			if(DataManager.selectedUnits[i] == objectType) break;
			if(DataManager.selectedUnits[i] == 0)
			{
				DataManager.selectedUnits[i] = objectType;
				break;
			}
			if(i == selectedUnitsMax - 1) return;
		}

		// Deactivates this unit's source button in buttonList while it is selected;
		// UnitSelectBarRemove reactivates it.
		if(buttonList.ContainsKey(activeUnitButtonTable[objectType])) buttonList[activeUnitButtonTable[objectType]].DeActivateButton();

		// Read before the new button is added, so it equals the new button's zero-based slot index
		// for resizing.
		int unitSelectCount = unitSelectedButtons.childCount;

		float xPos = 0;

		// Ends at the rightmost selected button's right edge plus buttonMargin. With no children,
		// xPos stays 0 and the new button starts at the left end of the row.
		foreach(Transform child in unitSelectedButtons.transform)
		{
			if(child.localPosition.x > xPos)
			{
				xPos = child.localPosition.x + child.localScale.x * 0.5f + buttonMargin;
			}
		}

		Transform objButton = CreateUnitButton(objectType, buttonTypes.unitDeSelect, new Vector3(unitSelectedButtons.position.x + (xPos + PrefabManager.instance.unitButtonEmpty.localScale.x * 0.5f), unitSelectedButtons.position.y, unitSelectedButtons.position.z - 0.2f));
		objButton.parent = unitSelectedButtons;
		UnitSlotResize(objButton, unitSelectCount, selectedUnitsMax);

		// Any selection enables the continue button.
		if(buttonList.ContainsKey(selectContinueButton)) buttonList[selectContinueButton].ActivateButton();
	}

	/// <summary>
	/// Removes a selected unit's button and slides the buttons to its right one place left. It then
	/// reactivates the source button, drops the type from the button table and clears it from every
	/// slot of DataManager.selectedUnits.
	/// </summary>
	internal void UnitSelectBarRemove(int objectType, Transform button)
	{
		float xPos = button.localPosition.x;
		float temp;

		// The shift is chained in table enumeration order: each button right of the gap takes the
		// x held in xPos, and its old x becomes the next target. Example with buttons at 0.5, 1.7
		// and 2.9, removing 0.5: 1.7 moves to 0.5, then 2.9 moves to 1.7. The removed button has
		// an equal x and is skipped.
		foreach(KeyValuePair<int, ButtonController> child in selectedUnitButtonTable)
		{
			if(child.Value.transform.localPosition.x > xPos)
			{
				temp = child.Value.transform.localPosition.x;
				child.Value.transform.localPosition = new Vector3(xPos, child.Value.transform.localPosition.y, child.Value.transform.localPosition.z);
				xPos = temp;
			}
		}

		Destroy(button.gameObject);

		if(buttonList.ContainsKey(activeUnitButtonTable[objectType])) buttonList[activeUnitButtonTable[objectType]].ActivateButton();
		// Removing the key lets a later CreateUnitButton register a new controller for this type,
		// because registration skips keys already present.
		selectedUnitButtonTable.Remove(objectType);

		// isEmpty stays true only if no slot holds a positive type after clearing, and only then
		// is the continue button turned off.
		bool isEmpty = true;
		for (int i = 0; i < DataManager.selectedUnits.Length; i++)
		{
			if (DataManager.selectedUnits[i] == objectType) DataManager.selectedUnits[i] = 0;
			if (DataManager.selectedUnits[i] > 0 && isEmpty) isEmpty = false;
		}
		if(isEmpty && buttonList.ContainsKey(selectContinueButton)) buttonList[selectContinueButton].DeActivateButton();
	}  

	/// <summary>
	/// Cleans the saved unit selection, then rebuilds its buttons. An entry is kept only if it is
	/// positive, not seen earlier in the array, and the unit's "lv" value is above 0; anything else
	/// becomes 0. Duplicates therefore keep only their first slot, and gaps stay in place. Example:
	/// {3, 3, 0, 5} with unit 5 at level 0 becomes {3, 0, 0, 0}.
	/// </summary>
	void SetOldUnitSelect()
	{
		List<int> checkSelected = new List<int>();

		for(int i = 0; i < DataManager.selectedUnits.Length; i++)
		{
			if(DataManager.selectedUnits[i] > 0 && !checkSelected.Contains(DataManager.selectedUnits[i])
			 && DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.selectedUnits[i])]["lv"] > 0)
			{
				checkSelected.Add(DataManager.selectedUnits[i]);
			}
			else
			{
				DataManager.selectedUnits[i] = 0;
			}
		}

		// Only the first selectedUnitsMax slots get buttons, and only for types with an entry in
		// activeUnitButtonTable.
		for(int i = 0; i < selectedUnitsMax; i++)
		{
			if(DataManager.selectedUnits[i] != 0 && activeUnitButtonTable.ContainsKey(DataManager.selectedUnits[i]))
			{
				UnitSelectBarAdd(DataManager.selectedUnits[i]);
			}
		}
	}

	/// <summary>
	/// Action counterpart of CreateUnitSelectBar, built for selectedActionsMax slots without slot
	/// resizing. The buy-slot button appears while fewer than 3 action slots are owned.
	/// </summary>
	void CreateActionSelectBar()
	{
		actionSelectBar = (Transform)Instantiate(PrefabManager.instance.bottomBar, PrefabManager.instance.bottomBar.position, Quaternion.identity);
		actionSelectBar.parent = bottomBarContainer;

		Transform guide = new GameObject("EmptySelectedButtons").transform;
		guide.parent = actionSelectBar;
		guide.localPosition = selectBarPos;

		actionSelectedButtons = new GameObject("SelectedButtons").transform;
		actionSelectedButtons.parent = actionSelectBar;
		actionSelectedButtons.localPosition = selectBarPos;

		float xPos = 0;

		Transform objButton = null;

		for(int i = 0; i < selectedActionsMax; i++)
		{
			objButton = (Transform)Instantiate(PrefabManager.instance.unitButtonEmpty, new Vector3(guide.position.x + (xPos + PrefabManager.instance.unitButtonEmpty.localScale.x / 2f), guide.position.y, guide.position.z), Quaternion.identity);
			objButton.parent = guide;
	
			xPos = objButton.localPosition.x + objButton.localScale.x * 0.5f + buttonMargin;

			objButton.gameObject.layer = (int)layerTypes.UI;
		}

		SetOldActionSelect();

		if(selectedActionsMax < 3)
		{
			objButton = (Transform)Instantiate(PrefabManager.instance.buySlotButton.transform, new Vector3(guide.position.x + (xPos + PrefabManager.instance.unitButtonEmpty.localScale.x * 0.5f), guide.position.y, guide.position.z), Quaternion.identity);
			objButton.parent = actionSelectBar;
			ButtonController button = objButton.GetComponent<ButtonController>();
			// The same buy-slot prefab serves the unit bar, so this copy is marked as an action
			// slot.
			button.objectKind = objectKinds.action;
		}
	}

	/// <summary>
	/// Uses the same slot rules as UnitSelectBarAdd.
	/// </summary>
	internal void ActionSelectBarAdd(int objectType)
	{
		for(int i = 0; i < selectedActionsMax; i++)
		{
			if(DataManager.selectedActions[i] == objectType) break;
			if(DataManager.selectedActions[i] == 0)
			{
				DataManager.selectedActions[i] = objectType;
				break;
			}
			if(i == selectedActionsMax - 1) return;
		}

		if(buttonList.ContainsKey(activeActionButtonTable[objectType])) buttonList[activeActionButtonTable[objectType]].DeActivateButton();

		// Unlike the unit bar, x comes from the child count. Example with width 1, margin 0.2 and
		// two buttons present: offset 2.4, so the new button is centred at 2.9.
		float margin = (PrefabManager.instance.unitButtonEmpty.localScale.x + buttonMargin) * actionSelectedButtons.childCount;

		Transform objButton = CreateActionButton(objectType, buttonTypes.actionDeSelect, new Vector3(actionSelectedButtons.position.x + (margin + PrefabManager.instance.unitButtonEmpty.localScale.x / 2f), actionSelectedButtons.position.y, actionSelectedButtons.position.z - 0.01f));
		objButton.parent = actionSelectedButtons;

		if(buttonList.ContainsKey(selectContinueButton)) buttonList[selectContinueButton].ActivateButton();
	}

	/// <summary>
	/// Moves every action button right of the removed one left by one button width plus
	/// buttonMargin and destroys the removed one. It then restores the source button, table,
	/// selection array and continue button in the same way as UnitSelectBarRemove.
	/// </summary>
	internal void ActionSelectBarRemove(int objectType, Transform button)
	{
		foreach(Transform child in actionSelectedButtons.transform)
		{
			// The comparison is in world x; the removed button itself has an equal x and is not
			// moved.
			if(child.position.x > button.position.x)
			{
				child.localPosition = new Vector3(child.localPosition.x - (button.localScale.x + buttonMargin), child.localPosition.y, child.localPosition.z);
			}
		}

		Destroy(button.gameObject);

		if(buttonList.ContainsKey(activeActionButtonTable[objectType])) buttonList[activeActionButtonTable[objectType]].ActivateButton();
		selectedActionButtonTable.Remove(objectType);

		bool isEmpty = true;
		for(int i = 0; i < DataManager.selectedActions.Length; i++)
		{
			if(DataManager.selectedActions[i] == objectType) DataManager.selectedActions[i] = 0;
			if (DataManager.selectedActions[i] > 0 && isEmpty) isEmpty = false;
		}
		if(isEmpty && buttonList.ContainsKey(selectContinueButton)) buttonList[selectContinueButton].DeActivateButton();
	}

	/// <summary>
	/// Applies the same cleanup and replay as SetOldUnitSelect, checking "lv" in
	/// DataManager.actionDataList.
	/// </summary>
	void SetOldActionSelect()
	{
		List<int> checkSelected = new List<int>();

		for(int i = 0; i < DataManager.selectedActions.Length; i++)
		{
			if(DataManager.selectedActions[i] > 0 && !checkSelected.Contains(DataManager.selectedActions[i])
				&& DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.selectedActions[i])]["lv"] > 0)
			{
				checkSelected.Add(DataManager.selectedActions[i]);
			}
			else
			{
				DataManager.selectedActions[i] = 0;
			}
		}

		for(int i = 0; i < selectedActionsMax; i++)
		{
			if(DataManager.selectedActions[i] != 0 && activeActionButtonTable.ContainsKey(DataManager.selectedActions[i]))
			{
				ActionSelectBarAdd(DataManager.selectedActions[i]);
			}
		}
	}

	/// <summary>
	/// Acts only when total buttons, each at the current width plus buttonMargin, would pass
	/// borderRight. Above slotMax (8, or 7 in the select menu) buttons shrink to 92.5%. Every slot
	/// but the first is then pulled left by 0.2 when two or more are over the limit, or by 0.011
	/// when exactly one is. Otherwise sizeChange stays 1 and only z changes.
	/// </summary>
	void UnitSlotResize(Transform button, int slot, int total)
	{
		if((button.localScale.x + buttonMargin) * total > borderRight)
		{
			float sizeChange = 1f;
			// Reset on every qualifying call, so no offset carries over from a previous button.
			unitSlotoffset = 0;

			int slotMax = 8;
			if(GameManager.instance.gameScene == gameScenes.selectMenu)
			{
				slotMax = 7;
			}

			if(total > slotMax)
			{
				sizeChange = 0.925f;

				if(slot != 0)
				{
					if(total > slotMax + 1) unitSlotoffset = 0.2f;
					else unitSlotoffset = 0.011f;
				}
			}

			button.localScale *= sizeChange;
			// Moves the button left and down by half its lost size, computed on the new scale,
			// plus the offset. z is pushed out by twice the slot index. Example: width 1 becomes
			// 0.925, and x moves by 0.925 × 0.0375 ≈ 0.035 plus the offset.
			button.localPosition = new Vector3(button.localPosition.x - button.localScale.x * ((1f - sizeChange)/2f) - unitSlotoffset,
			button.localPosition.y - button.localScale.y * ((1f - sizeChange)/2f), button.localPosition.z + slot * 2);
		}
	}

	/// <summary>
	/// When sWidth is 15 or less, shrinks an action button to 95% and moves it right and up by half
	/// its lost size.
	/// </summary>
	void ActionSlotResize(Transform button, int slot, int total)
	{
		if(sWidth <= 15f)
		{
			float sizeChange = 0.95f;

			button.localScale *= sizeChange;
			button.localPosition = new Vector3(button.localPosition.x + (button.localScale.x * ((1f - sizeChange)/2f)),
				button.localPosition.y + (button.localScale.y * ((1f - sizeChange)/2f)), button.localPosition.z);
		}
	}

	/// <summary>
	/// Rebuilds the unit bar after SetUnitSlotAmount. The table is cleared because CreateUnitButton
	/// only registers types not already present, so controllers from the destroyed bar would block
	/// the new ones.
	/// </summary>
	internal void UpdateUnitSlotAmount()
	{
		SetUnitSlotAmount();

		if(unitSelectBar != null) Destroy(unitSelectBar.gameObject);
		unitSelectBar = null;
		selectedUnitButtonTable.Clear();
		CreateUnitSelectBar();

		if(unitSelectBar != null) unitSelectBar.animation.Play("BottomBarShow");
	}

	internal void UpdateActionSlotAmount()
	{
		SetActionSlotAmount();

		if(actionSelectBar != null) Destroy(actionSelectBar.gameObject);
		actionSelectBar = null;
		selectedActionButtonTable.Clear();
		CreateActionSelectBar();

		if(actionSelectBar != null) actionSelectBar.animation.Play("BottomBarShow");
	}

	#endregion

	#region Level Bars

	/// <summary>
	/// Builds the in-level unit bar. On any level but 1 it creates one button per non-zero selected
	/// slot, packed left to right. Level 1 always gets just the ape button.
	/// </summary>
	void CreateUnitBar()
	{
		unitBar = new GameObject("UnitBar").transform;
		unitBar.parent = levelBottomBar;
		unitBar.localPosition = selectBarPos;

		float xPos = 0f;

		Transform objButton = null;

		int selectedCount = 0;
		// Level 1 always shows one fixed ape button, whatever was selected.
		if(GameManager.level != 1)
		{
			for(int i = 0; i < selectedUnitsMax; i++)
			{
				if(DataManager.selectedUnits[i] != 0) selectedCount++;
			}
			
			// UnitSlotResize receives the count of non-zero slots as its total, but the slot
			// passed is the array index, so a gap in the selection still adds z depth.
			for(int i = 0; i < selectedUnitsMax; i++)
			{
				if(DataManager.selectedUnits[i] != 0)
				{
					objButton = CreateUnitButton(DataManager.selectedUnits[i], buttonTypes.unit, new Vector3(unitBar.position.x + (xPos + PrefabManager.instance.unitButtonEmpty.localScale.x * 0.5f), unitBar.position.y, unitBar.position.z));
					UnitSlotResize(objButton, i, selectedCount);
					objButton.parent = unitBar;

					xPos = objButton.localPosition.x + objButton.localScale.x * 0.5f + buttonMargin;
				}
			}
		}
		else
		{
			objButton = CreateUnitButton((int)objectTypes.ape, buttonTypes.unit, new Vector3(unitBar.position.x + (PrefabManager.instance.unitButtonEmpty.localScale.x * 0.5f), unitBar.position.y, unitBar.position.z));
			objButton.parent = unitBar;
		}
	}

	/// <summary>
	/// Builds the in-level action bar right to left from actionBarPos under levelTopBar. The first
	/// button is centred half a width left of the origin. Each later one is centred half a width
	/// left of a point that lies 1.2 × buttonMargin + 0.02 left of the previous button's left edge.
	/// </summary>
	void CreateActionBar()
	{
		actionBar = new GameObject("ActionBar").transform;
		actionBar.parent = levelTopBar;
		actionBar.localPosition = actionBarPos;
		
		float xPos = 0;

		Transform objButton = null;
		// Level 1 always shows one fixed coconut boost button.
		if(GameManager.level != 1)
		{
			for(int i = 0; i < selectedActionsMax; i++)
			{
				if(DataManager.selectedActions[i] != 0)
				{
					objButton = CreateActionButton(DataManager.selectedActions[i], buttonTypes.action, new Vector3(actionBar.position.x + (xPos - PrefabManager.instance.unitButtonEmpty.localScale.x * 0.5f), actionBar.position.y, actionBar.position.z));
					objButton.parent = actionBar;
					ActionSlotResize(objButton, i, selectedActionsMax);

					xPos = objButton.localPosition.x - objButton.localScale.x * 0.5f - buttonMargin * 1.2f - 0.02f;
				}
			}
		}
		else
		{
			objButton = CreateActionButton((int)objectTypes.coconutBoost, buttonTypes.action, new Vector3(actionBar.position.x + (-(PrefabManager.instance.unitButtonEmpty.localScale.x * 0.5f)), actionBar.position.y, actionBar.position.z));
			objButton.parent = actionBar;
		}
	}

	/// <summary>
	/// Instantiates the unit's button prefab at its index in DataManager.unitList and puts it on
	/// the UI layer with the opaque GUI material. It adds a BoxCollider, a kinematic Rigidbody so
	/// physics does not move it, and a ButtonController set up by buttonType. The result is
	/// unparented; callers set the parent.
	/// </summary>
	Transform CreateUnitButton(int objectType, buttonTypes buttonType, Vector3 pos)
	{
		int index = GameManager.IndexOfInt(DataManager.unitList, objectType);
		Transform objButton = (Transform)Instantiate(unitButtonList[index], pos, Quaternion.identity);
		objButton.gameObject.layer = (int)layerTypes.UI;
		objButton.renderer.sharedMaterial = PrefabManager.instance.guiMaterialOpaque;
		BoxCollider col = objButton.gameObject.AddComponent<BoxCollider>();
		Rigidbody rb = objButton.gameObject.AddComponent<Rigidbody>();
		rb.isKinematic = true;

		ButtonController controller = objButton.gameObject.AddComponent<ButtonController>();
		controller.thisMesh = objButton.GetComponent<MeshFilter>();
		controller.buttonType = buttonType;
		controller.objectKind = objectKinds.unit;
		controller.objectType = (objectTypes)objectType;

		switch(buttonType)
		{
			case buttonTypes.unit:
				// The level bar pools 25 copies of the unit ahead of use.
				GameManager.instance.PrepareObject((int)objectKinds.unit, objectType, 25);

				controller.fadeTimer = CreateFadeTimer(controller);

				controller.refreshTime = DataManager.unitDataList[index]["refresh"];
				controller.currentRefreshTime = controller.refreshTime;

				controller.unitCost = DataManager.unitDataList[index]["cost"];

				// The unit and unitDeSelect cases share this table, and the first controller
				// registered for a type stays.
				if(!selectedUnitButtonTable.ContainsKey(objectType)) selectedUnitButtonTable.Add(objectType, controller);
				// The collider grows taller as the camera zooms in: height is 1.1 + (5 −
				// orthographicSize) × 0.5, held between 1.1 and 1.4. Example: size 4.6 gives 1.3,
				// size 5 or more gives 1.1, and 4.4 or less gives 1.4.
				col.size = new Vector3(1.03f, Mathf.Clamp(1.1f + (5f - thisTransform.camera.orthographicSize) * 0.5f, 1.1f, 1.4f), 1f);
				break;

			case buttonTypes.upgradeSelect:
				controller.upgradeCost = DataManager.unitDataList[index]["upgradeCost"];

				CreateUpgradeArrow(controller);

				col.size = new Vector3(1.05f, 1.05f, 1f);
				break;

			case buttonTypes.unitDeSelect:
				// Deselect buttons keep the collider size they were added with, since no size is
				// assigned here.
				if(!selectedUnitButtonTable.ContainsKey(objectType)) selectedUnitButtonTable.Add(objectType, controller);
				break;

			default:
				col.size = new Vector3(1.05f, 1.05f, 1f);
				break;
		}

		return objButton;
	}

	/// <summary>
	/// Action counterpart of CreateUnitButton, indexed through DataManager.actionList. Only
	/// level-bar action buttons are registered in selectedActionButtonTable; every other type,
	/// actionDeSelect included, gets the default collider size.
	/// </summary>
	Transform CreateActionButton(int objectType, buttonTypes buttonType, Vector3 pos)
	{
		int index = GameManager.IndexOfInt(DataManager.actionList, objectType);
		Transform objButton = (Transform)Instantiate(actionButtonList[index], pos, Quaternion.identity);
		objButton.gameObject.layer = (int)layerTypes.UI;
		objButton.renderer.sharedMaterial = PrefabManager.instance.guiMaterialOpaque;
		BoxCollider col = objButton.gameObject.AddComponent<BoxCollider>();
		Rigidbody rb = objButton.gameObject.AddComponent<Rigidbody>();
		rb.isKinematic = true;

		ButtonController controller = objButton.gameObject.AddComponent<ButtonController>();
		controller.buttonType = buttonType;
		controller.objectKind = objectKinds.action;
		controller.objectType = (objectTypes)objectType;
		controller.thisMesh = objButton.GetComponent<MeshFilter>();

		switch(buttonType)
		{
			case buttonTypes.action:
				controller.fadeTimer = CreateFadeTimer(controller);
				controller.refreshTime = DataManager.actionDataList[index]["refresh"];
				controller.currentRefreshTime = controller.refreshTime;
				if(!selectedActionButtonTable.ContainsKey(objectType)) selectedActionButtonTable.Add(objectType, controller);
				col.size = new Vector3(1.03f, Mathf.Clamp(1.1f + (5f - thisTransform.camera.orthographicSize) * 0.5f, 1.1f, 1.4f), 1f);
				break;
			
			case buttonTypes.upgradeSelect:
				col.size = new Vector3(1.05f, 1.05f, 1f);
				controller.upgradeCost = DataManager.actionDataList[index]["upgradeCost"];
				CreateUpgradeArrow(controller);
				break;

			default:
				col.size = new Vector3(1.05f, 1.05f, 1f);
				break;
		}

		return objButton;
	}

	Transform CreateFadeTimer(ButtonController controller)
	{
		// Places the fade timer at world offset x + 0.01, y − 0.61, z − 1.5 from the button and
		// parents it there. The method returns the "UIFadeTimerMesh" child, not the prefab root.
		Transform img = (Transform)Instantiate(PrefabManager.instance.fadeTimer, new Vector3(controller.thisTransform.position.x + 0.01f, controller.thisTransform.position.y - 0.61f, controller.thisTransform.position.z - 1.5f),
			Quaternion.identity);
		img.parent = controller.thisTransform;

		Transform obj = img.FindChild("UIFadeTimerMesh");
		obj.animation.cullingType = AnimationCullingType.BasedOnRenderers;
		// Speed 0 stops the idle animation from playing by itself, and renderer-based culling
		// skips it while unseen.
		obj.animation["idle"].speed = 0;

		return obj;
	}

	/// <summary>
	/// Nothing is set if the HP bar frame is null. Row 2 comes from Number1, row 1 from Number2 and
	/// row 0 from Number3. SetFoodNumber always shows row 2 and shows row 0 only from 100, so the
	/// rows run hundreds, tens, ones.
	/// </summary>
	void CreateFoodField()
	{
		if(PlayerController.instance.playerHpBarFrame != null)
		{
			foodFieldEffect = PlayerController.instance.playerHpBarFrame.parent.Find("Food");
			for(int i = 0; i < 10; i++)
			{
				foodNumber[2, i] = PlayerController.instance.playerHpBarFrame.parent.parent.Find("FoodAmount/Number1/UIFoodNumber" + i + "Mesh");
			}
			for(int i = 0; i < 10; i++)
			{
				foodNumber[1, i] = PlayerController.instance.playerHpBarFrame.parent.parent.Find("FoodAmount/Number2/UIFoodNumber" + i + "Mesh");
			}
			for(int i = 0; i < 10; i++)
			{
				foodNumber[0, i] = PlayerController.instance.playerHpBarFrame.parent.parent.Find("FoodAmount/Number3/UIFoodNumber" + i + "Mesh");
			}
		}
	}
	#endregion

	/// <summary>
	/// Applies a change only if the new total stays within 0 to 998; otherwise neither the amount
	/// nor the display changes. Only gains play the digit animation.
	/// </summary>
	internal void UpdateFoodAmount(int amount)
	{
		if(GameManager.instance.foodAmount + amount >= 0 && GameManager.instance.foodAmount + amount < 999)
		{
			GameManager.instance.foodAmount += amount;

			bool getAnim = false;
			if(amount > 0)
			{
				getAnim = true;
			}
				
			if(GameManager.instance.foodAmount < 1000)
			{
				SetFoodNumber(GameManager.instance.foodAmount, getAnim);
			}

			foodFieldEffect.gameObject.layer = (int)layerTypes.UI;
			// Restarting the pending HideFoodEffect call means it runs 0.2 seconds after the last
			// change, however rapid the changes are.
			CancelInvoke("HideFoodEffect");
			Invoke("HideFoodEffect", 0.2f);
			UnitButtonCheck();
			
			// Tooltip
			if(GameManager.level < 7)
			{
				if(GameManager.level == 2 | GameManager.level == 3 | GameManager.level == 6)
				{
					if(!tooltipShowing && DataManager.settings["tooltip"] == 1)
					{
						if(GameManager.instance.levelTime > 15 && GameManager.instance.foodAmount < 20)
						{
							// A hint is shown only when all of these hold: after 15 seconds, below
							// 20 food, past x 19, with tooltips enabled and no ape or gorilla on
							// the field.
							if(PlayerController.instance.thisTransform.position.x > 19)
							{
								if(!GameManager.instance.objectListTable[(int)objectKinds.unit].ContainsKey((int)objectTypes.ape) || GameManager.instance.objectListTable[(int)objectKinds.unit][(int)objectTypes.ape].Count == 0)
								{
									if(!GameManager.instance.objectListTable[(int)objectKinds.unit].ContainsKey((int)objectTypes.gorilla) || GameManager.instance.objectListTable[(int)objectKinds.unit][(int)objectTypes.gorilla].Count == 0)
									{
										NewTooltip(8);
									}
								}
							}
						}
					}
				}
				else if(GameManager.level == 1)
				{
					// Tutorial step 2 of level 1. At 20 food or more, tooltip 5 shows while the
					// player cannot move right. Otherwise, with no tooltip up, the arrow is turned
					// 90°, placed relative to the camera offsets and moved to layer 26. The layer
					// check keeps it from being placed again. Below 20 food the arrow is hidden.
					if(DataManager.tutorialLevel == 2)
					{
						if(GameManager.instance.foodAmount >= 20)
						{
							if(!playerRightAllowed)
							{
								NewTooltip(5, true);
							}
							else if(!tooltipShowing && PrefabManager.instance.tooltipArrow.gameObject.layer != 26)
							{
								PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(90f, Vector3.forward);
								PrefabManager.instance.tooltipArrow.localPosition = new Vector2(-6.51f - cameraHOffset, -3f - cameraVOffset);
								GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
							}
						}
						else
						{
							GameManager.SetLayer(PrefabManager.instance.tooltipArrow, (int)layerTypes.hidden);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows amount on the three digit rows using ToDigitArray(amount, 3). The ones row always
	/// updates. The tens and hundreds rows update only when amount has that many digits; otherwise
	/// their visible mesh is hidden and the remembered digit reset to 0.
	/// </summary>
	void SetFoodNumber(int amount, bool anim = false)
	{
		foodAmountArray = ToDigitArray(amount, 3);

		ChangeFoodNumber(2, anim);

		if(amount >= 10)
		{
			ChangeFoodNumber(1, anim);
		}
		else
		{
			if(foodNumber[1, oldFoodAmountArray[1]].gameObject.layer != (int)layerTypes.hidden)
			{
				foodNumber[1, oldFoodAmountArray[1]].gameObject.layer = (int)layerTypes.hidden;
				// After the reset, ChangeFoodNumber's "old == 0" clause still shows a new digit 0.
				// Example: going from 5 to 105 leaves tens remembered as 0 and the new tens digit
				// 0; they are equal, but the digit is shown anyway.
				oldFoodAmountArray[1] = 0;
			}
		}

		if(amount >= 100)
		{
			ChangeFoodNumber(0, anim);
		}
		else
		{
			if(foodNumber[0, oldFoodAmountArray[0]].gameObject.layer != (int)layerTypes.hidden)
			{
				foodNumber[0, oldFoodAmountArray[0]].gameObject.layer = (int)layerTypes.hidden;
				oldFoodAmountArray[0] = 0;
			}
		}
	}

	/// <summary>
	/// Swaps the visible mesh in one digit row: it hides the remembered digit's mesh, shows the new
	/// one and remembers it. This runs when the digit changed or the remembered digit is 0, which
	/// covers a row that was hidden and reset.
	/// </summary>
	void ChangeFoodNumber(int digitSlot, bool anim = false)
	{
		if(foodAmountArray.Length > digitSlot)
		{
			if(foodAmountArray[digitSlot] != oldFoodAmountArray[digitSlot] || oldFoodAmountArray[digitSlot] == 0)
			{
				foodNumber[digitSlot, oldFoodAmountArray[digitSlot]].gameObject.layer = (int)layerTypes.hidden;
				foodNumber[digitSlot, foodAmountArray[digitSlot]].gameObject.layer = (int)layerTypes.UI;

				oldFoodAmountArray[digitSlot] = foodAmountArray[digitSlot];

				// foodNumber[slot, 0].parent is the row container, for example "Number1", whose
				// animation is played.
				if(anim) foodNumber[digitSlot, 0].parent.animation.Play();
			}
		}
	}

	/// <summary>
	/// Fills the daily window with 31 items labelled 1 to 31, seven per row, 1.87 apart across and
	/// 1.5 lower per row. Each gets its zero-based dailyIndex before DailyStatusCheck. Example: i =
	/// 7 starts the second row at x 0, y −1.5, and the fifth row holds the last three items.
	/// </summary>
	void PrepareDailyWindow()
	{
		int xPos = 0;
		float yPos = 0;

		ButtonController button;

		for(int i = 0; i < 31; i++)
		{
			button = (ButtonController)Instantiate(PrefabManager.instance.dailyItem, PrefabManager.instance.dailyItem.transform.position, Quaternion.identity);

			button.textMesh.text = "" + (i+1);
			button.transform.parent = PrefabManager.instance.dailyItemContainer;

			button.transform.localScale = new Vector3(1f, 1f, 1f);
			button.transform.localPosition = new Vector3(1.87f * xPos, yPos, 0f);

			button.dailyIndex = i;
			button.DailyStatusCheck();

			xPos++;
			if(xPos > 6)
			{
				xPos = 0;
				yPos -= 1.5f;
			}
		}
	}
}
