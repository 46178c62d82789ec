/*
 * Drives three pop-up areas of the game's GUI: the daily reward claim window, the achievements
 * list with its claim window, and the shop window. The claim paths share a shape: read
 * reward/amount arrays for an entry, lay out one icon per known reward in the shared
 * rewardContainer field, and, on accept, credit leaves, acorns or inventory amounts before
 * closing. Opening the achievements or shop window stops the DragMap coroutine and starts that
 * window's own drag coroutine; closing reverses it. The fields buttonLayer, sLayer and
 * backButtonProcedure hold the current input layer and the action for the back button.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class GuiManager : MonoBehaviour
{
	#region daily
			
    /// <summary>
    /// Shows or hides the daily claim pop-up for the award at DataManager.dailyAwardIndex. Nothing
    /// happens if dailyClaimWindow is null. Showing works differently when the daily window is
    /// already open (dailyWindowOpen): the pop-up is then layered over it, otherwise it stands
    /// alone, is moved to y 0 and marks popUpShowing.
    /// </summary>
    internal void ToggleDailyClaimWindow(bool show = true)
    {
        if (PrefabManager.instance.dailyClaimWindow != null)
        {
            if (show)
            {
				int dIndex = DataManager.dailyAwardIndex;
            	// An out-of-range or null award entry skips the whole show path, so no layer,
            	// sound or back button is set.
            	if(DataManager.dailyAwardData.Length > dIndex && DataManager.dailyAwardData[dIndex] != null)
            	{
            		int[] rewards = DataManager.dailyAwardData[dIndex]["reward"];
            		int[] amounts = DataManager.dailyAwardData[dIndex]["amount"];
            		// The reward and amount arrays are paired by index; a mismatch or an empty
            		// list skips the icon layout, but the window is still layered, the sound still
            		// plays and the back button is still set below.
            		if(rewards.Length > 0 && amounts.Length == rewards.Length)
            		{
            		
            			// The fade screen is toggled only when it is currently hidden, so showing
            			// the pop-up twice does not toggle it back off.
            			if(PrefabManager.instance.fadeScreen.gameObject.layer == (int) layerTypes.hidden)
            			{
			            	StartCoroutine(ToggleFadeScreen(true));
            			}
			            
            			Transform reward = null;
            			int count = 0;
						// rewardContainer is shared with the achievement claim window; the old
						// container and all its icons are destroyed before a new one is built.
						if(rewardContainer != null)
						{
							Destroy(rewardContainer);
						}
						
						rewardContainer = new GameObject();
            			rewardContainer.transform.parent = PrefabManager.instance.dailyClaimWindow;
							
            			for(int i = 0 ; i < rewards.Length ; i++)
            			{
            				// Reward ids with no icon in iconTable are skipped and do not advance
            				// count, so the layout has no gaps for them.
            				if(PrefabManager.instance.iconTable.ContainsKey(rewards[i])
            				 && PrefabManager.instance.iconTable[rewards[i]] != null)
            				{
            					reward = (Transform) Instantiate(
										PrefabManager.instance.iconTable[rewards[i]],
										PrefabManager.instance.iconTable[rewards[i]].position,
										Quaternion.identity);
								// Acorn and leaf icons keep their prefab size; every other reward
								// icon is drawn at 80%.
								if(rewards[i] != (int) objectTypes.acorn && rewards[i] != (int) objectTypes.leaf)
								{
									reward.localScale = new Vector3(reward.localScale.x * 0.8f, reward.localScale.y * 0.8f, 1f);
								}
            					reward.parent = rewardContainer.transform;
            					// Icons sit one unit apart inside the container, at local x 0, 1,
            					// 2 and so on.
            					reward.localPosition = new Vector3((float) count, 0, -0.01f);
            					
								// The label is created at world y -0.5 and then parented, so its y
								// and z are what remain after reparenting; only x is reset to
								// centre it under the icon.
								TextMesh amount = (TextMesh) Instantiate(
									PrefabManager.instance.fontNormal,
									new Vector3(0, -0.5f, -0.01f),
									Quaternion.identity);
					            	
								amount.text = "x" + amounts[i];
								amount.characterSize = 0.1f;
								amount.transform.parent = reward;
								amount.transform.localPosition = new Vector3(0f, amount.transform.localPosition.y, amount.transform.localPosition.z);
					            
            					count++;
            				}
            			}
						
						// More than seven icons shrink the container to 0.85, exactly seven to
						// 0.9, fewer stay at 1.
						float scale = 1f;
						if(count > 7)
						{
							scale = 0.85f;
						}
						else if(count > 6)
						{
							scale = 0.9f;
						}
						if(scale != 1f)
						{
							rewardContainer.transform.localScale = new Vector3(scale, scale, 1f);
						}
						
						if(!dailyWindowOpen)
						{
							// The x offset (0.5 - count*0.5)*scale centres the row: with 3 icons
							// it is -1, so icons land at -1, 0, 1; with 8 icons at 0.85 it is
							// -2.975, and the icons at 0 to 5.95 span -2.975 to 2.975.
							rewardContainer.transform.localPosition = new Vector3((0.5f - (count * 0.5f)) * scale, 1.14f, 0f);
							PrefabManager.instance.dailyClaimWindow.position = new Vector3(PrefabManager.instance.dailyClaimWindow.position.x, 0f, PrefabManager.instance.dailyClaimWindow.position.z);
							if(PrefabManager.instance.dailyClaimTitle != null)
							{
								PrefabManager.instance.dailyClaimTitle.renderer.material.color = colorBrown;
								PrefabManager.instance.dailyClaimTitle.transform.parent.gameObject.SetActive(true);
							}
							popUpShowing = true;
							buttonLayer = (int) layerTypes.upMenuHidden;
						}
						else
						{
							// When shown over the open daily window the row sits higher (1.33
							// instead of 1.14) and input goes to the SSHidden layer.
							rewardContainer.transform.localPosition = new Vector3((0.5f - (count * 0.5f)) * scale, 1.33f, 0f);
							buttonLayer = (int) layerTypes.SSHidden;
						}
						GameManager.SetLayer(rewardContainer.transform, (int) layerTypes.UI);
            		}
					
					// buttonLayer is only assigned inside the reward layout block, so if that
					// block was skipped the window takes whatever value buttonLayer already held.
					GameManager.SetLayer(PrefabManager.instance.dailyClaimWindow, buttonLayer);
					
					AudioManager.instance.PlayCollection(audioTypes.harp);
			        
					// The back button closes this pop-up through the hide branch below.
					backButtonProcedure = delegate(){ ToggleDailyClaimWindow(false); };
            	}
            }
			else if(!show)
            {
				// Hiding returns control either to the open daily window, whose back action
				// reopens it via ToggleWindow, or, when shown alone, restores the window's y to
				// the daily window's y, hides the title, clears the back action and saves.
				GameManager.SetLayer(PrefabManager.instance.dailyClaimWindow, (int) layerTypes.hidden);
				
                if(dailyWindowOpen)
            	{
					backButtonProcedure = delegate(){ StartCoroutine(ToggleWindow(PrefabManager.instance.dailyWindow, true, true)); };
					buttonLayer = (int) layerTypes.upMenuHidden;
            	}
            	else
            	{
					if(PrefabManager.instance.dailyClaimTitle != null)
					{
						PrefabManager.instance.dailyClaimTitle.transform.parent.gameObject.SetActive(false);
					}
					backButtonProcedure = null;
					PrefabManager.instance.dailyClaimWindow.position = new Vector3(PrefabManager.instance.dailyClaimWindow.position.x, PrefabManager.instance.dailyWindow.position.y, PrefabManager.instance.dailyClaimWindow.position.z);
					popUpShowing = false;
					buttonLayer = (int) layerTypes.UI;
					// Data is saved only on the stand-alone path; when returning to the daily
					// window no save happens here.
					DataManager.instance.SaveData();
            	}
				
				// Mirror of the show check: the fade screen is toggled only if it is currently
				// visible.
				if(PrefabManager.instance.fadeScreen.gameObject.layer != (int) layerTypes.hidden)
				{
					StartCoroutine(ToggleFadeScreen(true));
				}
			}
        }
    }
    
    /// <summary>
    /// Pays out the current daily award, moves dailyAwardIndex on by one and closes the claim
    /// pop-up. Leaves and acorns go to their running totals with a display refresh; any other
    /// reward id adds its amount to the matching entry in DataManager.inventoryData.
    /// </summary>
    internal void AcceptDailyItem()
    {
    	int dIndex = DataManager.dailyAwardIndex;
    	if(DataManager.dailyAwardData.Length > dIndex && DataManager.dailyAwardData[dIndex] != null)
    	{
    		int[] rewards = DataManager.dailyAwardData[dIndex]["reward"];
    		int[] amounts = DataManager.dailyAwardData[dIndex]["amount"];
    		if(rewards.Length > 0 && amounts.Length == rewards.Length)
    		{
				for(int i = 0 ; i < rewards.Length ; i++)
				{
					if(rewards[i] == (int) objectTypes.leaf)
					{
						DataManager.leafAmountAchieved += amounts[i];
						DataManager.instance.UpdateLeafAmount();
					}
					else if(rewards[i] == (int) objectTypes.acorn)
					{
						DataManager.acornAchieved += amounts[i];
						DataManager.instance.UpdateAcornAmount();
					}
					else
					{
						int iIndex = GameManager.IndexOfInt(DataManager.inventoryList, rewards[i]);
						if(DataManager.inventoryData.Length > iIndex && DataManager.inventoryData[iIndex] != null)
						{
							DataManager.inventoryData[iIndex]["amount"] += amounts[i];
						}
					}
				}
    		}
    	
	    	// dbADateSet is called before the index is advanced, and the advance happens even when
	    	// the reward arrays were empty or mismatched, so an invalid entry is passed over
	    	// rather than retried.
	    	DataManager.instance.dbADateSet();
	    	DataManager.dailyAwardIndex++;
			AudioManager.instance.PlayCollection(audioTypes.confirmDing);
			
			// With the index moved on, the daily button's notification and every daily item button
			// whose dailyIndex is now below the index re-check their status; for example, after
			// claiming award 2 the index is 3 and items 0 to 2 are refreshed.
			PrefabManager.instance.dailyWindowButton.DailyNotification();
			
			if(dailyWindowOpen)
			{
				foreach(KeyValuePair<Transform, ButtonController> button in buttonList)
				{
					if(button.Value.buttonType == buttonTypes.dailyItem && button.Value.dailyIndex < DataManager.dailyAwardIndex)
					{
						button.Value.DailyStatusCheck();
					}
				}
			}
    	}
    	
    	// Closing always runs, even when the award entry was invalid; on the stand-alone path this
    	// is also where data gets saved.
    	ToggleDailyClaimWindow(false);
    }
    #endregion

    #region achievements
    
    /// <summary>
    /// Opens or closes the achievements window depending on aWindowOpen; cat and the fade flags
    /// only matter when opening. Both DragMap and DragA are started by name, which is what lets
    /// StopCoroutine stop them by name here.
    /// </summary>
    internal void ToggleAWindow(aCategories cat = aCategories.unClaimed, bool fadeOut = true, bool fadeIn = true)
    {
    	if(!aWindowOpen)
    	{	
    		StopCoroutine("DragMap");
    		dragTransform = null;

    		// The item list is rebuilt only when AchievementManager reports a status change, and
    		// the flag is cleared right after so the next open reuses the existing items.
    		if(AchievementManager.aStatusChanged)
    		{
				CreateAList();
				AchievementManager.aStatusChanged = false;
			}

			switch (cat)
			{
				// Categories other than these two leave the tabs as they were.
				case aCategories.unClaimed:
					PrefabManager.instance.aTabsControllers[0].aCatSwitch();
					break;
				case aCategories.claimed:
					PrefabManager.instance.aTabsControllers[1].aCatSwitch();
					break;
			}
    		StartCoroutine(ToggleWindow(PrefabManager.instance.aWindow, fadeOut, fadeIn));
    		aWindowOpen = true;
    		
    		PrefabManager.instance.aCamera.gameObject.SetActive(true);
    		
    		// The shared drag holder sDragTransform is reset to the origin, so the list always
    		// opens scrolled to the start.
    		if(sDragTransform != null)
    		{
    			sDragTransform.localPosition = new Vector3(0f, 0f, 0f);
    		}
    		
    		// During the achievement tutorial phase dragging is not started, so the list cannot be
    		// scrolled.
    		if(DataManager.mapTutorial != (int) mapTutorialPhases.achievement)
    		{
    			StartCoroutine("DragA");
    		}
    	}
    	else
    	{
    		StopCoroutine("DragA");
    		dragTransform = null;
    		
    		// Any open claim pop-up is closed first so it does not stay on screen after the list
    		// window is gone.
    		ToggleAClaimWindow(false, null);
    		StartCoroutine(ToggleWindow(PrefabManager.instance.aWindow, fadeOut, fadeIn));
    		aWindowOpen = false;
    		
    		PrefabManager.instance.aCamera.gameObject.SetActive(false);
    		
    		StartCoroutine("DragMap");
		}
    }
    
    void PrepareAWindow()
    {	
    	CreateAList();
    }
    
    /// <summary>
    /// Rebuilds both achievement tabs from scratch. Tab 0 gets every ready entry first in list
    /// order, then, for each category in achievementCatList order, the not-yet-reached entries; tab
    /// 1 gets the completed entries. Each row is 1.73 units below the previous one, so with two
    /// ready entries the first pending entry sits at y -3.46.
    /// </summary>
    void CreateAList()
    {	
    	if(PrefabManager.instance.aTabsControllers[0] != null && PrefabManager.instance.aTabsControllers[0].acContainerTransform != null
    	&& PrefabManager.instance.aTabsControllers[0].acContainerTransform.childCount > 0)
    	{
    	}
    	// Destroy is deferred to the end of the frame, so iterating children while destroying them
    	// is fine; each button is also removed from buttonList so no stale entries remain.
    	foreach(Transform button in PrefabManager.instance.aTabsControllers[0].acContainerTransform)
    	{
    		buttonList.Remove(button);
    		Destroy(button.gameObject);
    	}
    	
    	if(PrefabManager.instance.aTabsControllers[1] != null && PrefabManager.instance.aTabsControllers[1].acContainerTransform != null
    	&& PrefabManager.instance.aTabsControllers[1].acContainerTransform.childCount > 0)
    	{
    	}
    	foreach(Transform button in PrefabManager.instance.aTabsControllers[1].acContainerTransform)
    	{
    		buttonList.Remove(button);
    		Destroy(button.gameObject);
    	}
    	
    	float aYpos = 0;
    	float aYpos2 = 0;
    	for(int j = 0 ; j < AchievementManager.achievementList.Length ; j++)
		{
			// Ready entries are taken regardless of category; a missing or null data entry or a
			// short status array excludes the entry.
			if(AchievementManager.achievementDataList.Length > j
			&& AchievementManager.achievementDataList[j] != null
			&& AchievementManager.achievementStatus.Length > j
			&& AchievementManager.achievementStatus[j] == AchievementManager.aSTATUS_READY)
			{
				CreateAItem(AchievementManager.achievementList[j], 0, aYpos);
				aYpos -= 1.73f;
			}
		}
		
    	for(int k = 0 ; k < AchievementManager.achievementCatList.Length ; k++)
		{
		
			for(int j = 0 ; j < AchievementManager.achievementList.Length ; j++)
			{
				// Pending and completed entries appear only if their "cat" matches a value in
				// achievementCatList; an entry whose category is absent from that list appears in
				// neither tab.
				if(AchievementManager.achievementDataList.Length > j
				&& AchievementManager.achievementDataList[j] != null
				&& (int) AchievementManager.achievementDataList[j]["cat"] == AchievementManager.achievementCatList[k]
				&& AchievementManager.achievementStatus.Length > j)
				{
					if(AchievementManager.achievementStatus[j] == AchievementManager.aSTATUS_BEFORE)
					{
			    		CreateAItem(AchievementManager.achievementList[j], 0, aYpos);
						aYpos -= 1.73f;
					}
					else if(AchievementManager.achievementStatus[j] == AchievementManager.aSTATUS_COMPLETE)
					{
						CreateAItem(AchievementManager.achievementList[j], 1, aYpos2);
						aYpos2 -= 1.73f;
					}
				}
			}
    	}
    }
    
    /// <summary>
    /// Builds one achievement row from the aItem prefab in tab aCat (0 unclaimed, 1 claimed) at
    /// height yPos.
    /// </summary>
    void CreateAItem(int aType, int aCat, float yPos)
    {
    	ButtonController aItemTemp = (ButtonController) Instantiate(
			PrefabManager.instance.aItem,
			PrefabManager.instance.aItem.transform.position,
			Quaternion.identity);
			
		if(PrefabManager.instance.aTabsControllers[aCat] != null && PrefabManager.instance.aTabsControllers[aCat].acContainerTransform != null)
		{
			aItemTemp.transform.parent = PrefabManager.instance.aTabsControllers[aCat].acContainerTransform;
		}
		aItemTemp.transform.localScale = new Vector3 (1f, 1f, 1f);
		// z is tied to y (0.001 per unit), so each row has its own depth and rows do not share a z
		// plane.
		aItemTemp.transform.localPosition = new Vector3(0f, yPos, yPos*0.001f);
		
		int aIndex = GameManager.IndexOfInt(AchievementManager.achievementList, aType);
		if(AchievementManager.achievementDataList.Length > aIndex
		&& AchievementManager.achievementDataList[aIndex] != null)
		{
			// The row icon is picked by the entry's category, not by the achievement type;
			// categories with no icon get none.
			if(PrefabManager.instance.iconTable.ContainsKey((int) AchievementManager.achievementDataList[aIndex]["cat"]))
			{					
				Transform aIcon = (Transform) Instantiate(
					PrefabManager.instance.iconTable[((int) AchievementManager.achievementDataList[aIndex]["cat"])],
					new Vector3(PrefabManager.instance.aItem.transform.localPosition.x - 4.16f, PrefabManager.instance.aItem.transform.localPosition.y + 0.03f, PrefabManager.instance.aItem.transform.localPosition.z - 0.01f),
					Quaternion.identity);
					
				aIcon.parent = aItemTemp.transform;
				aIcon.localPosition = new Vector3(-4.16f, 0f, -0.01f);
				
				aItemTemp.aIcon = aIcon;
    		}
    			
    		if(aItemTemp.textMesh != null)
			{
				aItemTemp.textMesh.text = (string) AchievementManager.achievementDataList[aIndex]["title"];
			}
    		if(aItemTemp.textMesh2 != null)
			{
				// The wrap width follows the window's x scale, and wrapped text over 14 characters
				// is drawn at the smaller character size 0.12.
				WrapText(aItemTemp.textMesh2, (string) AchievementManager.achievementDataList[aIndex]["text"], 5.6f * PrefabManager.instance.aWindow.localScale.x);
				if(aItemTemp.textMesh2.text.Length > 14)
				{
					aItemTemp.textMesh2.characterSize = 0.12f;
				}
			}
		}
		
		// Claimed-tab rows start on the hidden layer; unclaimed rows go straight to the aItems
		// layer.
		if(aCat == 1)
		{
			GameManager.SetLayer(aItemTemp.transform, (int) layerTypes.hidden);
		}
		else
		{
			GameManager.SetLayer(aItemTemp.transform, (int) layerTypes.aItems);
		}
		
		// aType must be set before aStatusCheck, which works on this row's achievement.
		aItemTemp.aType = aType;
		aItemTemp.aStatusCheck();			
    }
    
    /// <summary>
    /// Shows or hides the achievement claim pop-up for aItem. Showing requires a non-null aItem,
    /// since its aType is read straight away; hiding ignores it. Input moves to the
    /// aClaimWindow/aClaimItems layers while shown.
    /// </summary>
    internal void ToggleAClaimWindow(bool show = true, ButtonController aItem = null)
    {
        if (PrefabManager.instance.aClaimWindow != null)
        {
            if (show)
            {
			    if(PrefabManager.instance.fadeScreen.gameObject.layer == (int) layerTypes.hidden)
			    {
				    StartCoroutine(ToggleFadeScreen(true));
			    }
			    
				buttonLayer = (int) layerTypes.aClaimWindow;
				sLayer = (int) layerTypes.aClaimItems;
				
            	int aIndex = GameManager.IndexOfInt(AchievementManager.achievementList, aItem.aType);
            	if(AchievementManager.achievementDataList.Length > aIndex
            	&& AchievementManager.achievementDataList[aIndex] != null
				&& PrefabManager.instance.fontNormal != null)
            	{
            		int[] rewards = (int[]) AchievementManager.achievementDataList[aIndex]["reward"];
            		int[] amounts = (int[]) AchievementManager.achievementDataList[aIndex]["amount"];
            		// Same layout as the daily pop-up: icons one unit apart, non-acorn/leaf icons
            		// at 80%, labels 0.55 below, shrink above six icons, and the centring offset
            		// (0.5 - count*0.5)*scale.
            		if(rewards.Length > 0 && amounts.Length == rewards.Length)
            		{
            			Transform reward = null;
            			int count = 0;
						if(rewardContainer != null)
						{
							Destroy(rewardContainer);
						}
						
						rewardContainer = new GameObject();
            			rewardContainer.transform.parent = PrefabManager.instance.aClaimWindow;
            			for(int i = 0 ; i < rewards.Length ; i++)
            			{
            				if(PrefabManager.instance.iconTable.ContainsKey(rewards[i])
            				 && PrefabManager.instance.iconTable[rewards[i]] != null)
            				{
            					reward = (Transform) Instantiate(
										PrefabManager.instance.iconTable[rewards[i]],
										PrefabManager.instance.iconTable[rewards[i]].position,
										Quaternion.identity);
								if(rewards[i] != (int) objectTypes.acorn && rewards[i] != (int) objectTypes.leaf)
								{
									reward.localScale = new Vector3(reward.localScale.x * 0.8f, reward.localScale.y * 0.8f, 1f);
								}
            					reward.parent = rewardContainer.transform;
            					reward.localPosition = new Vector3((float) count, 0, -0.01f);
            					
								TextMesh amount = (TextMesh) Instantiate(
									PrefabManager.instance.fontNormal,
									new Vector3(0, -0.55f, -0.01f),
									Quaternion.identity);
			            	
								amount.text = "x" + amounts[i];
								amount.characterSize = 0.1f;
								amount.transform.parent = reward;
								amount.transform.localPosition = new Vector3(0f, amount.transform.localPosition.y, amount.transform.localPosition.z);
			            
            					count++;
            				}
            			}
						
						float scale = 1f;
						if(count > 7)
						{
							scale = 0.85f;
						}
						else if(count > 6)
						{
							scale = 0.9f;
						}
						if(scale != 1f)
						{
							rewardContainer.transform.localScale = new Vector3(scale, scale, 1f);
						}
						
						// The row sits at y 1.49 and z -0.2, in front of the pop-up, on the aItems
						// layer.
						rewardContainer.transform.localPosition = new Vector3((0.5f - (count * 0.5f)) * scale, 1.49f, -0.2f);
						
						GameManager.SetLayer(rewardContainer.transform, (int) layerTypes.aItems);
            		}
            	}

				if(PrefabManager.instance.aAcceptButton != null)
				{
					// The accept button is handed the row so AcceptAItem receives it when pressed.
					PrefabManager.instance.aAcceptButton.aItem = aItem;
				}
				
				GameManager.SetLayer(PrefabManager.instance.aClaimWindow, buttonLayer);
				
				AudioManager.instance.PlayCollection(audioTypes.harp);
			        
				backButtonProcedure = delegate(){ ToggleAClaimWindow(false, null); };
            }
			else if(!show)
            {
				// Hiding returns input to upMenuHidden/aItems, the layers of the achievement list.
				GameManager.SetLayer(PrefabManager.instance.aClaimWindow, (int) layerTypes.hidden);
		        
				buttonLayer = (int) layerTypes.upMenuHidden;
				sLayer = (int) layerTypes.aItems;
			    
			    if(PrefabManager.instance.fadeScreen.gameObject.layer != (int) layerTypes.hidden)
			    {
				    StartCoroutine(ToggleFadeScreen(true));
			    }
				
				// While the list is open aWindowOpen is true, so this back action closes the whole
				// achievements window.
				backButtonProcedure = delegate(){ ToggleAWindow(); };
			}
        }
    }
    
    /// <summary>
    /// Claims an achievement row: closes the claim pop-up, pays its rewards if it was ready, marks
    /// it claimed, and moves the row from the unclaimed tab to the top of the claimed tab, keeping
    /// both lists contiguous.
    /// </summary>
    internal void AcceptAItem(ButtonController aItem)
    {
    	ToggleAClaimWindow(false, null);
    	if(aItem != null)
    	{
    		GameManager.SetLayer(aItem.transform, (int) layerTypes.hidden);
    			
			int aIndex = GameManager.IndexOfInt(AchievementManager.achievementList, aItem.aType);
			// Only a ready entry pays; aClaim below marks it complete.
			if(AchievementManager.achievementDataList.Length > aIndex
			&& AchievementManager.achievementDataList[aIndex] != null
			&& AchievementManager.achievementStatus[aIndex] == AchievementManager.aSTATUS_READY)
			{
				int[] rewards = (int[]) AchievementManager.achievementDataList[aIndex]["reward"];
				int[] amounts = (int[]) AchievementManager.achievementDataList[aIndex]["amount"];
				if(rewards.Length > 0 && amounts.Length == rewards.Length)
				{
			    	for(int l = 0 ; l < rewards.Length ; l ++)
			    	{
						if(rewards[l] == (int) objectTypes.leaf)
						{
							DataManager.leafAmountAchieved += amounts[l];
							DataManager.instance.UpdateLeafAmount();
						}
						else if(rewards[l] == (int) objectTypes.acorn)
						{
							DataManager.acornAchieved += amounts[l];
							DataManager.instance.UpdateAcornAmount();
						}
						else
						{
							int iIndex = GameManager.IndexOfInt(DataManager.inventoryList, rewards[l]);
							if(DataManager.inventoryData.Length > iIndex && DataManager.inventoryData[iIndex] != null)
							{
								DataManager.inventoryData[iIndex]["amount"] += amounts[l];
							}
						}
			    	}
				}
			}

    		// aClaim is called whether or not the payout check above passed.
    		AchievementManager.aClaim(aItem.aType);

    		if(PrefabManager.instance.aTabsControllers[0] != null && PrefabManager.instance.aTabsControllers[0].acContainerTransform != null)
    		{
    			foreach(Transform button in PrefabManager.instance.aTabsControllers[0].acContainerTransform)
    			{
    				// Rows below the claimed one move up one row (1.73) to close the gap; the drag
    				// limit is then recomputed for the shorter list.
    				if(button.localPosition.y < aItem.transform.localPosition.y)
    				{
    					button.localPosition = new Vector3(button.localPosition.x, button.localPosition.y + 1.73f, button.localPosition.z);
    				}
    			}
    			aDragLimitY = PrefabManager.instance.aTabsControllers[0].GetADragLimit();
    		}
			
			if(PrefabManager.instance.aTabsControllers[1] != null && PrefabManager.instance.aTabsControllers[1].acContainerTransform != null)
    		{
    			foreach(Transform button in PrefabManager.instance.aTabsControllers[1].acContainerTransform)
    			{
    				// Every claimed row moves down one row so the newly claimed row can take y 0
    				// at the top.
    				button.localPosition = new Vector3(button.localPosition.x, button.localPosition.y - 1.73f, button.localPosition.z);
    			}
		        aItem.transform.parent = PrefabManager.instance.aTabsControllers[1].acContainerTransform;
				aItem.transform.localPosition = new Vector3(0f, 0f, 0f);
		        aItem.aStatusCheck();
    		}
		    
			AudioManager.instance.PlayCollection(audioTypes.confirmDing);	        
    	}
    }
    #endregion
    
    #region shop
    
    /// <summary>
    /// Opens or closes the shop depending on sWindowOpen. On opening, every item's state and the
    /// inventory amounts are refreshed before the tab is chosen; type, if given, scrolls the shop
    /// to that item.
    /// </summary>
    internal void ToggleSWindow(Scat cat = Scat.i, int type = -1, bool fadeOut = true, bool fadeIn = true)
    {
    	if(!sWindowOpen)
    	{	
    		DataManager.goToMarket = false;	
    		StopCoroutine("DragMap");
    		
    		dragTransform = null;
    		
			foreach(ButtonController sItem in sItemList)
			{
				sItemActiveCheck(sItem);
			}
			SInventoryAmounts();
    	
			switch (cat)
			{
				case Scat.i:
					PrefabManager.instance.sTabsControllers[0].sCatSwitch();
					break;
				case Scat.u:
					PrefabManager.instance.sTabsControllers[1].sCatSwitch();
					break;
				case Scat.a:
					// The Scat.a tab is only selected when billing is on; otherwise the tabs stay
					// as they were.
					if(DataManager.billing)
					{
		    			PrefabManager.instance.sTabsControllers[2].sCatSwitch();
		    		}
					break;
			}
    		
    		StartCoroutine(ToggleWindow(PrefabManager.instance.sWindow, fadeOut, fadeIn));
    		sWindowOpen = true;
    		PrefabManager.instance.sCamera.gameObject.SetActive(true);
    		
    		if(sDragTransform != null)
    		{
    			// Scroll position is the negated world x of the first item of that type, clamped
    			// to [-sDragLimitX, 0]: an item at x 6 with limit 10 gives -6, one at x 12 gives
    			// -10, one at x -2 gives 0. A type not in SManager.sList resets to the start.
    			if(type >= 0 && GameManager.IntArrayContains(SManager.sList, type))
    			{
    				foreach(ButtonController sItem in sItemList)
    				{
    					if((int) sItem.objectType == type)
    					{
    						sDragTransform.localPosition = new Vector3(Mathf.Clamp(-sItem.transform.position.x, -sDragLimitX, 0), 0f, 0f);
    						break;
    					}
    				}
    			}
    			else
    			{
    				sDragTransform.localPosition = new Vector3(0f, 0f, 0f);
    			}
    		}
    		
    		// During the shop tutorial phase dragging is not started.
    		if(DataManager.mapTutorial != (int) mapTutorialPhases.shop)
    		{
    			StartCoroutine("DragS");
    		}
    	}
    	else
    	{
    		StopCoroutine("DragS");
    		dragTransform = null;
    		
    		// The confirm and wait pop-ups are closed before the window so neither remains visible
    		// afterwards.
    		ToggleSConfirmWindow(false);
	        ToggleSWaitWindow(false);
    		StartCoroutine(ToggleWindow(PrefabManager.instance.sWindow, fadeOut, fadeIn));
    		sWindowOpen = false;
    		
    		PrefabManager.instance.sCamera.gameObject.SetActive(false);
    		
    		StartCoroutine("DragMap");
    	}
    }
    
    /// <summary>
    /// Refreshes title and price on every shop row that is both a child of a tab container and
    /// registered in buttonList; other children are left alone.
    /// </summary>
    void UpdateSText()
    {
    	foreach(ButtonController tabController in PrefabManager.instance.sTabsControllers)
		{
			foreach(Transform sObject in tabController.scContainerTransform)
			{
				if(buttonList.ContainsKey(sObject))
				{
					SetSItemText(buttonList[sObject]);
				}
			}
		}
    }
    
    /// <summary>
    /// Sets a shop row's title and price from SManager.sData; rows whose type is not in
    /// SManager.sList are left unchanged.
    /// </summary>
    internal void SetSItemText(ButtonController sItem)
    {
        if(sItem != null
        && GameManager.IntArrayContains(SManager.sList, (int) sItem.objectType))
        {
        	sItem.textMesh.text = (string) SManager.sData[GameManager.IndexOfInt(SManager.sList, (int) sItem.objectType)]["title"];
			// When curr is soft, the price is a plain number. Otherwise the Arial font is used and
			// the currency is appended. The font is swapped only when it differs, so repeated
			// calls do not reset it.
			if((int) SManager.sData[GameManager.IndexOfInt(SManager.sList, (int) sItem.objectType)]["curr"] == (int) Curr.soft)
			{
				sItem.sp.text = "" + SManager.GetP((int) sItem.objectType);
			}
			else
			{
				if(PrefabManager.instance.fontArial != null && sItem.sp.font != PrefabManager.instance.fontArial.font)
				{
					sItem.sp.font = PrefabManager.instance.fontArial.font;
					sItem.sp.renderer.sharedMaterial = PrefabManager.instance.fontArial.renderer.sharedMaterial;
					sItem.sp.characterSize = PrefabManager.instance.fontArial.characterSize;
				}
				
				sItem.sp.text = "" + SManager.GetP((int) sItem.objectType) + " " + SManager.currency;
			}
        }
    }
    
    /// <summary>
    /// Refreshes one unlock-tab shop row from its entry in DataManager.unlockDataList. Only Scat.u
    /// rows of kind sUnlock whose type is in DataManager.unlockList are handled; all others return
    /// unchanged.
    /// </summary>
    internal void sItemActiveCheck(ButtonController sItem)
    {
    	if(sItem != null && sItem.sCat == Scat.u && sItem.objectKind == objectKinds.sUnlock
    	&& GameManager.IntArrayContains(DataManager.unlockList, (int) sItem.objectType))
    	{
    		int uIndex = GameManager.IndexOfInt(DataManager.unlockList, (int) sItem.objectType);
    		if(DataManager.unlockDataList.Length > uIndex
    		&& DataManager.unlockDataList[uIndex] != null)
    		{
	    		if(sItem.objectType == objectTypes.upgradeReset || sItem.objectType == objectTypes.playerCap)
	    		{
	    			sItem.sItemShowActive();
	    			if(sItem.sAmount != null)
	    			{
	    				// The badge shows the owned amount capped at 99 (150 shows "x99") and is
	    				// hidden at zero.
	    				if(DataManager.unlockDataList[uIndex]["amount"] > 0)
	    				{
	    					sItem.sAmount.gameObject.SetActive(true);
	    					sItem.sAmount.text = "x" + Mathf.Clamp(DataManager.unlockDataList[uIndex]["amount"], 0, 99);
	    				}
	    				else
	    				{
	    					sItem.sAmount.gameObject.SetActive(false);
	    				}
	    			}
	    		}
	    		else if(sItem.objectType == objectTypes.mapUnlock)
	    		{
	    			// Below four map unlocks the buy button shows the current count and the
	    			// description's "first" becomes the next ordinal: with amount 1 it uses
	    			// TextManager.GetOrdinal(2). From four on the buy button is hidden.
	    			if(DataManager.unlockDataList[uIndex]["amount"] < 4 && PrefabManager.instance.buyUnlockMapButton != null)
					{
						if(PrefabManager.instance.buyUnlockMapButton.textMesh != null)
						{
							PrefabManager.instance.buyUnlockMapButton.textMesh.text = "" + DataManager.unlockDataList[uIndex]["amount"];
						}
						
						WrapText(sItem.sd, SManager.sData[GameManager.IndexOfInt(SManager.sList, (int) sItem.objectType)]["desc"].ToString().Replace("first", TextManager.GetOrdinal(DataManager.unlockDataList[uIndex]["amount"] + 1)), 2.9f);
		    		}
		    		else
		    		{
		    			GameManager.SetLayer(PrefabManager.instance.buyUnlockMapButton.transform, (int) layerTypes.hidden);
		    		}
	    		}
	    		else if(sItem.objectType != objectTypes.unitSlotAdd && sItem.objectType != objectTypes.actionSlotAdd)
	    		{
					// The row is unlocked only when the unit exists in unitList with level above
					// zero; otherwise it is locked and all stars are turned off.
					if(GameManager.IntArrayContains(DataManager.unitList, (int) sItem.objectType)
					&& DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int) sItem.objectType)]["lv"] > 0)
					{
						sItem.sItemUnLock();
						
						// Stars are lit from index 2 downward: amount 1 lights stars[2], amount 2
						// lights stars[2] and stars[1], amount 3 lights all and deactivates the
						// row; zero turns all off. Other amounts leave the stars as they are.
						if(DataManager.unlockDataList[uIndex]["amount"] > 0)
						{
							if(DataManager.unlockDataList[uIndex]["amount"] == 3)
							{
								sItem.sItemDeActivate();
								foreach(Transform star in sItem.stars)
								{
									star.gameObject.SetActive(true);
								}
							}
							else if(DataManager.unlockDataList[uIndex]["amount"] == 2)
							{
								if(sItem.stars.Length > 2)
								{
									if(sItem.stars[2] != null)
									{ sItem.stars[2].gameObject.SetActive(true); }
									if(sItem.stars[1] != null)
									{ sItem.stars[1].gameObject.SetActive(true); }
									if(sItem.stars[0] != null)
									{ sItem.stars[0].gameObject.SetActive(false); }
								}
							}
							else if(DataManager.unlockDataList[uIndex]["amount"] == 1)
							{
								if(sItem.stars.Length > 2)
								{
									if(sItem.stars[2] != null)
									{ sItem.stars[2].gameObject.SetActive(true); }
									if(sItem.stars[1] != null)
									{ sItem.stars[1].gameObject.SetActive(false); }
									if(sItem.stars[0] != null)
									{ sItem.stars[0].gameObject.SetActive(false); }
								}
							}
						}
						else
						{
							foreach(Transform star in sItem.stars)
							{
								star.gameObject.SetActive(false);
							}
						}
					}
					else
					{
						sItem.sItemLock();
						foreach(Transform star in sItem.stars)
						{
							star.gameObject.SetActive(false);
						}
					}
	    		}
    		}
    	}
    }
    #endregion
}
