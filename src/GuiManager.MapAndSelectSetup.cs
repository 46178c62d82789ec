/*
 * Builds the world map screen and the screen that comes between the map and a level, then hands
 * over to the in-level GUI. PrepareMap walks the numbered map nodes and adds a completion marker
 * and a clickable button for each finished level. It also reveals the path dots and unplayed
 * neighbours of finished levels and centres the map. It then calls SetMapTexture,
 * CheckContinentUnlockStatus and CreateLevelUnlockButtons in that order, and all of them share the
 * buttonLevelsAdded set so that no node gets two buttons. SelectUI prepares the level and may
 * build the unit and action select windows; SelectUIRoutine then either opens those windows or
 * goes straight to LevelUI, which drops the select-screen state and builds the level HUD.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GuiManager : MonoBehaviour
{
	/// <summary>
	/// Turns back on each map button that is still inactive, restores its guiMaterial and refreshes
	/// the daily, achievement and upgrade notifications. It then moves every level-select button
	/// onto the UI layer and sends the tutorialFinish event on every call.
	/// </summary>
	private void MapTutorialButtonsReset ()
	{
		if (!PrefabManager.instance.dailyWindowButton.buttonActive)
		{
			PrefabManager.instance.dailyWindowButton.buttonActive							= true;
			PrefabManager.instance.dailyWindowButton.DailyNotification ();
			PrefabManager.instance.dailyWindowButton.thisMesh.renderer.sharedMaterial		= PrefabManager.instance.guiMaterial;
		}
		if (!PrefabManager.instance.mapAchievementButton.buttonActive)
		{
			PrefabManager.instance.mapAchievementButton.buttonActive						= true;
			GameManager.SetLayer (PrefabManager.instance.mapAchievementButton.notif, (int)layerTypes.UI);
			PrefabManager.instance.mapAchievementButton.AchievementNotification ();
			PrefabManager.instance.mapAchievementButton.thisMesh.renderer.sharedMaterial	= PrefabManager.instance.guiMaterial;
		}
		if (!PrefabManager.instance.buyUnlockMapButton.buttonActive)
		{
			PrefabManager.instance.buyUnlockMapButton.buttonActive							= true;
			PrefabManager.instance.buyUnlockMapButton.thisMesh.renderer.sharedMaterial		= PrefabManager.instance.guiMaterial;
		}
		// The acorn button is turned on only when DataManager.billing is set, and unlike the other
		// buttons its material is not touched.
		if (!PrefabManager.instance.mapAcornAmountButton.buttonActive && DataManager.billing)
		{
			PrefabManager.instance.mapAcornAmountButton.buttonActive						= true;
		}
		if (!PrefabManager.instance.mapShopButton.buttonActive)
		{
			PrefabManager.instance.mapShopButton.buttonActive								= true;
			PrefabManager.instance.mapShopButton.thisMesh.renderer.sharedMaterial			= PrefabManager.instance.guiMaterial;
		}
		if (!PrefabManager.instance.mapUpgradeButton.buttonActive)
		{
			PrefabManager.instance.mapUpgradeButton.buttonActive							= true;
			GameManager.SetLayer (PrefabManager.instance.mapUpgradeButton.notif, (int)layerTypes.UI);
			PrefabManager.instance.mapUpgradeButton.UpgradeNotification ();
			PrefabManager.instance.mapUpgradeButton.thisMesh.renderer.sharedMaterial		= PrefabManager.instance.guiMaterial;
		}
		// The endless button is set active without checking its current state.
		PrefabManager.instance.mapEndlessButton.buttonActive								= true;
		
		// Only level-select buttons not already on the UI layer are moved; GameManager.SetLayer is
		// given the Transform key of each entry.
		foreach (KeyValuePair<Transform,ButtonController> entry in buttonList) 
		{
		    if (entry.Value.buttonType == buttonTypes.levelSelect && entry.Value.gameObject.layer != (int)layerTypes.UI)
		    {
		    	GameManager.SetLayer (entry.Key, (int)layerTypes.UI);
		    }
		}
		TrackManager.Track (trackEventNames.tutorialFinish);
	}
	
	/// <summary>
	/// When state is true, each shared material that matches one of the four light GUI materials is
	/// swapped for its dark counterpart, and any other material is kept. The edited array is then
	/// written back, and the colour animation is started. When state is false, the coroutine is
	/// only stopped and the dark materials stay on the renderer.
	/// </summary>
	private void PulsateButton (Renderer meshRenderer, bool state)
	{
		if (state)
		{
			Material[] materialArray = meshRenderer.renderer.sharedMaterials;
			for (int j = 0; j < meshRenderer.sharedMaterials.Length; j++) 
			{
				if (materialArray[j] == PrefabManager.instance.guiMaterial)
				{
					materialArray[j]  = PrefabManager.instance.guiMaterialDark;
				}
				else if (materialArray[j] == PrefabManager.instance.guiMaterialOpaque)
				{
					materialArray[j]  = PrefabManager.instance.guiMaterialOpaqueDark;
				}
				else if (materialArray[j] == PrefabManager.instance.guiMaterial2)
				{
					materialArray[j]  = PrefabManager.instance.guiMaterial2Dark;
				}
				else if (materialArray[j] == PrefabManager.instance.guiMaterial2Opaque)
				{
					materialArray[j]  = PrefabManager.instance.guiMaterial2OpaqueDark;
				}
			}
			meshRenderer.renderer.sharedMaterials			= materialArray;
			// The string form is used because StopCoroutine("PulsateButtonAnim") can only stop
			// coroutines that were started by name; it stops every one of them on this component.
			StartCoroutine ("PulsateButtonAnim", meshRenderer);
		}
		else
		{
			StopCoroutine ("PulsateButtonAnim");
		}
	}

	/// <summary>
	/// Moves a grey value up and down at 1.1 units per second, reversing once it passes 0.8 or
	/// drops below 0.4. It pauses 0.1 s at the top and 0.05 s at the bottom. Starting at 0.5, it
	/// takes about 0.3 / 1.1 ≈ 0.27 s to reach the top, and each full fall of about 0.4 takes about
	/// 0.36 s. The loop ends once the renderer is destroyed, because Unity's null check then
	/// returns true.
	/// </summary>
	public IEnumerator PulsateButtonAnim (Renderer meshRenderer) 
	{
		float	colorValue		= 0.5f;
		bool	increase		= true;
		while (meshRenderer != null)
		{
			if (increase)
			{
				colorValue	+= 1.1f * Time.deltaTime;
				if (colorValue > 0.8f)
				{
					increase = false;
					yield return new WaitForSeconds (0.1f);
				}
			}
			else
			{
				colorValue	-= 1.1f * Time.deltaTime;
				if (colorValue < 0.4f)
				{
					increase = true;
					yield return new WaitForSeconds (0.05f);
				}
			}
			
			// The renderer is checked again because it may have been destroyed during the
			// WaitForSeconds above.
			if (meshRenderer != null)
			{
				// This writes through materials rather than sharedMaterials, so the colour goes to
				// this renderer's own material instances, not to the shared dark materials set by
				// PulsateButton.
				for (int j = 0; j < meshRenderer.materials.Length; j++) 
				{
					meshRenderer.materials[j].color		= new Color (colorValue,colorValue,colorValue,1);
				}
			}
			// Yielding 0 waits one frame, so the colour changes once per frame by 1.1 times
			// deltaTime.
			yield return 0;
		}
	}
	
	
	private void ShowContinueHere ()
	{
		if (PrefabManager.instance.tooltipContinueHere != null)
		{
			// The tooltip is placed at a fixed offset of (-7.57, -3.4, -0.2) from the map's
			// current world position and is attached under the same parent as mapButtons.
			Transform continueHere	= (Transform)Instantiate (PrefabManager.instance.tooltipContinueHere, new Vector3 (PrefabManager.instance.map.position.x-7.57f,PrefabManager.instance.map.position.y-3.4f,PrefabManager.instance.map.position.z-0.2f), Quaternion.identity);
			continueHere.parent	= PrefabManager.instance.mapButtons.parent;
		}
	}
	
	private void PrepareMap () 
	{
		// 200 acts as a starting value above any level number: the lowest-numbered unplayed
		// neighbour found below it replaces it and supplies mapPosition. If none is found,
		// mapPosition stays at the zero vector.
		int 		firstButtonLevel	= 200;
		Vector3		mapPosition			= new Vector3 ();
		int 		level;
		Transform	levelParent			= null;
		Transform 	levelDoneParent		= null;
		Transform 	button				= null;
		Transform	unlockItem			= null;
		Transform 	dot1				= null;
		Transform 	dot2				= null;
		
		foreach (Transform child in PrefabManager.instance.mapButtons)
		{
			// Node names are expected to be "Level" followed by the number, so dropping the first
			// five characters turns "Level12" into 12; any other name makes int.Parse throw.
			level	= int.Parse (child.name.Remove(0,5));
			
			// buttonLevelsAdded is a field, so levels handled by an earlier call, or earlier in
			// this loop as a neighbour, are skipped here.
			if (!buttonLevelsAdded.Contains (level))
			{
				if (DataManager.levelDataList[level]["status"] == 1)
				{
					foreach (Transform child2 in child)
					{
						child2.gameObject.layer		= (int)layerTypes.UI;
					}
					// Level 1 always gets the tutorial-done marker, whatever its percent.
					if (level == 1)//Tutorial
					{
						levelDoneParent					= (Transform)Instantiate (PrefabManager.instance.mapButtonTutorialDone, child.position, Quaternion.identity);
						levelDoneParent.parent			= PrefabManager.instance.map;
						CreateLevelSelectButton (level, levelDoneParent);
					}
					else if (DataManager.levelDataList[level]["percent"] != 100)
					{
						// Percent picks the marker: below 35 gives Done25, 35 to 59 gives Done50,
						// and 60 to 99 gives Done75. For example, 40 percent spawns Done50 and
						// increments level50Amount.
						if (DataManager.levelDataList[level]["percent"] < 35)
						{
							levelDoneParent					= (Transform)Instantiate (PrefabManager.instance.mapButtonDone25, child.position, Quaternion.identity);
							levelDoneParent.parent			= PrefabManager.instance.map;
							level25Amount++;
						}
						else if (DataManager.levelDataList[level]["percent"] < 60)
						{
							levelDoneParent					= (Transform)Instantiate (PrefabManager.instance.mapButtonDone50, child.position, Quaternion.identity);
							levelDoneParent.parent			= PrefabManager.instance.map;
							level50Amount++;
						}
						else
						{
							levelDoneParent					= (Transform)Instantiate (PrefabManager.instance.mapButtonDone75, child.position, Quaternion.identity);
							levelDoneParent.parent			= PrefabManager.instance.map;
							level75Amount++;
						}
						CreateLevelSelectButton (level, levelDoneParent);
					}
					else
					{
						// At 100 percent no marker is spawned; the map node itself becomes the
						// button.
						CreateLevelSelectButton (level, child);
						level100Amount++;
					}
					buttonLevelsAdded.Add (level);
					
					// levelPaths[level] lists the levels connected to this one. The dots are
					// looked up under the neighbour's node but named after the current level, so
					// level 5 with a path to 6 reveals Level6/Level5Dot1 and Level6/Level5Dot2.
					for (int i = 0; i < DataManager.levelPaths[level].Length; i++)
					{
						if (!buttonLevelsAdded.Contains (DataManager.levelPaths[level][i]))
						{
							levelParent		= PrefabManager.instance.mapButtons.Find ("Level" + DataManager.levelPaths[level][i]);
							if (levelParent != null)
							{
								dot1 = levelParent.Find ("Level" + level + "Dot1");
								if (dot1 != null && dot1.gameObject.layer != (int)layerTypes.UI)
								{
									dot1.gameObject.layer	= (int)layerTypes.UI;
								}
								dot2 = levelParent.Find ("Level" + level + "Dot2");
								if (dot2 != null && dot2.gameObject.layer != (int)layerTypes.UI)
								{
									dot2.gameObject.layer	= (int)layerTypes.UI;
								}
								
								// A neighbour with status 0 that is still on the hidden layer gets
								// a button prefab chosen by unlockKind: 0 gives the animal prefab,
								// 8, 11 or 12 give the item prefab, and anything else gives the
								// plain prefab. The neighbour is then recorded so it is not built
								// twice.
								if (DataManager.levelDataList[DataManager.levelPaths[level][i]]["status"] == 0)
								{
									if (levelParent.gameObject.layer == (int)layerTypes.hidden)
									{
										if (DataManager.levelDataList[DataManager.levelPaths[level][i]]["unlockKind"] == 0)
										{
											unlockItem	= (Transform)Instantiate (PrefabManager.instance.mapButtonAnimal, levelParent.position, Quaternion.identity);
										}
										else if (DataManager.levelDataList[DataManager.levelPaths[level][i]]["unlockKind"] == 12 || DataManager.levelDataList[DataManager.levelPaths[level][i]]["unlockKind"] == 8 || DataManager.levelDataList[DataManager.levelPaths[level][i]]["unlockKind"] == 11)
										{
											unlockItem	= (Transform)Instantiate (PrefabManager.instance.mapButtonItem, levelParent.position, Quaternion.identity);
										}
										else
										{
											unlockItem	= (Transform)Instantiate (PrefabManager.instance.mapButton, levelParent.position, Quaternion.identity);
										}
										CreateLevelSelectButton (DataManager.levelPaths[level][i], unlockItem);
										unlockItem.parent	= PrefabManager.instance.map;
										buttonLevelsAdded.Add (DataManager.levelPaths[level][i]);
									}
									
									
									// This check also runs when the neighbour was not on the
									// hidden layer. For example, if neighbours 8 and 6 both have
									// status 0, level 6's position is used to centre the map.
									if (DataManager.levelPaths[level][i] < firstButtonLevel)
									{
										firstButtonLevel		= DataManager.levelPaths[level][i];
										mapPosition				= levelParent.position;
									}
								}
							}
						}
					}
				}
				else if (level == 1)
				{
					// An unfinished level 1 gets the tutorial button, and the map centres on it.
					// firstButtonLevel is not lowered here, so a later neighbour with a lower
					// number than the current best can still replace this position.
					button		= (Transform)Instantiate (PrefabManager.instance.mapButtonTutorial, child.position, Quaternion.identity);
					CreateLevelSelectButton (level, button);
					button.parent	= PrefabManager.instance.map;
					mapPosition		= child.position;
				}
			}
		}
		
		// A saved position is restored only when its x is nonzero; a saved x of exactly 0 counts
		// as no saved position.
		if (DataManager.oldMapPos.x != 0)
		{
			PrefabManager.instance.map.position		= DataManager.oldMapPos;
		}
		else
		{
			// The map is shifted so the chosen node moves toward the origin, clamped to plus or
			// minus mapDragLimit. For example, a map at (0,0), a target at (5,-12) and a limit of
			// (10,8) give (-5,8).
			PrefabManager.instance.map.position		= new Vector3 (Mathf.Clamp(PrefabManager.instance.map.position.x - mapPosition.x,-mapDragLimit.x,mapDragLimit.x), Mathf.Clamp(PrefabManager.instance.map.position.y - mapPosition.y,-mapDragLimit.y,mapDragLimit.y), PrefabManager.instance.map.position.z);
		}
		
		// The fog is sized 0.1 larger than sWidth by sHeight.
		PrefabManager.instance.mapFog.localScale	= new Vector2 (sWidth+0.1f, sHeight + 0.1f);
		
		// SetMapTexture reads buttonLevelsAdded before CreateLevelUnlockButtons adds the grey
		// buttons, and CheckContinentUnlockStatus must run first because CreateLevelUnlockButtons
		// reads the stage it stores.
		SetMapTexture ();
		CheckContinentUnlockStatus ();
		CreateLevelUnlockButtons ();
	}
	
	/// <summary>
	/// Makes a transform clickable as a level button by putting it on the UI layer and adding a
	/// 1×1×1 box collider, a kinematic rigidbody and a ButtonController that carries the level
	/// number. Each call adds new components.
	/// </summary>
	internal void CreateLevelSelectButton (int buttonLevel, Transform button) 
	{
		button.gameObject.layer				= (int)layerTypes.UI;
		
		BoxCollider boxCollider				= button.gameObject.AddComponent<BoxCollider>();
		boxCollider.size					= new Vector3 (1,1,1);
		
		Rigidbody rBody						= button.gameObject.AddComponent<Rigidbody>();
		rBody.isKinematic					= true;
		
		ButtonController buttonController	= button.gameObject.AddComponent (typeof (ButtonController)) as ButtonController;
		buttonController.buttonType			= buttonTypes.levelSelect;
		buttonController.buttonLevel		= buttonLevel;
	}
	
	private void SetMapTexture ()
	{
		// Checks run from the highest level down, so only one branch applies: having level 57
		// shows continents 2 to 4, 29 shows 2 and 3, and 17 shows 2. Continents are only ever
		// switched to the UI layer here, never hidden.
		if (buttonLevelsAdded.Contains (57))
		{
			PrefabManager.instance.continent2.gameObject.layer	= (int)layerTypes.UI;
			PrefabManager.instance.continent3.gameObject.layer	= (int)layerTypes.UI;
			PrefabManager.instance.continent4.gameObject.layer	= (int)layerTypes.UI;
		}
		else if (buttonLevelsAdded.Contains (29))
		{
			PrefabManager.instance.continent2.gameObject.layer	= (int)layerTypes.UI;
			PrefabManager.instance.continent3.gameObject.layer	= (int)layerTypes.UI;
		}
		else if (buttonLevelsAdded.Contains (17))
		{
			PrefabManager.instance.continent2.gameObject.layer	= (int)layerTypes.UI;
		}
	}
	
	internal void CheckContinentUnlockStatus ()
	{
		// The mapUnlock amount is the map unlock stage, from 0 to 4. Each stage below is only tried
		// once the one before it passed, so a single call can raise the stage by several steps.
		int unlockStatus	= DataManager.unlockDataList[GameManager.IndexOfInt (DataManager.unlockList, (int)objectTypes.mapUnlock)]["amount"];
		
		// allowed is shared by all stages, so once one level blocks a stage, none of the later
		// stages can pass in the same call.
		bool allowed		= true;
		
		if (unlockStatus == 0)
		{
			// Levels 0 to 16 are checked, and the length guard skips indices past the end of
			// levelDataList. For example, if none of them has status 0 the stage becomes 1, and
			// the next block then checks levels 0 to 28.
			for (int i = 0; i < 17; ++i)
			{
				if (DataManager.levelDataList.Length > i && DataManager.levelDataList[i]["status"] == 0)
				{
					allowed	= false;
				}
			}
			if (allowed)
			{
				unlockStatus	= 1;
			}
		}
		
		if (unlockStatus == 1)
		{
			for (int i = 0; i < 29; ++i)
			{
				if (DataManager.levelDataList.Length > i && DataManager.levelDataList[i]["status"] == 0)
				{
					allowed	= false;
				}
			}
			if (allowed)
			{
				unlockStatus	= 2;
			}
		}
		if (unlockStatus == 2)
		{
			for (int i = 0; i < 57; ++i)
			{
				if (DataManager.levelDataList.Length > i && DataManager.levelDataList[i]["status"] == 0)
				{
					allowed	= false;
				}
			}
			if (allowed)
			{
				unlockStatus	= 3;
			}
		}
		if (unlockStatus == 3)
		{
			for (int i = 0; i < 67; ++i)
			{
				if (DataManager.levelDataList.Length > i && DataManager.levelDataList[i]["status"] == 0)
				{
					allowed	= false;
				}
			}
			if (allowed)
			{
				unlockStatus	= 4;
			}
		}
		
		// The stored stage is only ever raised, never lowered, and the buy-unlock button is
		// rechecked only when the stage changes.
		if (unlockStatus > DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.mapUnlock)]["amount"])
		{
			DataManager.unlockDataList[GameManager.IndexOfInt (DataManager.unlockList, (int)objectTypes.mapUnlock)]["amount"]	= unlockStatus;
			if (PrefabManager.instance.buyUnlockMapButton != null)
			{
				sItemActiveCheck (PrefabManager.instance.buyUnlockMapButton);
			}
		}
	}
	
	internal void CreateLevelUnlockButtons ()
	{
		// Reads the stage stored by CheckContinentUnlockStatus and shows greyed, non-clickable
		// buttons for every level up to that stage's limit that has none yet.
		int unlockStatus	= DataManager.unlockDataList[GameManager.IndexOfInt (DataManager.unlockList, (int)objectTypes.mapUnlock)]["amount"];
		
		if (unlockStatus > 0)
		{
			int levelAmount	= 0;
			// Stage 1 covers levels up to 16, stage 2 up to 28, stage 3 up to 56 and stage 4 up to
			// 66. Any other value leaves levelAmount at 0, so no node matches.
			switch (unlockStatus)
			{
			case 1:
				levelAmount	= 31-15;
				break;
			case 2:
				levelAmount	= 67-39;
				break;
			case 3:
				levelAmount	= 56;
				break;
			case 4:
				levelAmount	= 66;
				break;
			}
			
			int 		level;
			Transform	unlockItem;
			
			foreach (Transform child in PrefabManager.instance.mapButtons)
			{
				level	= int.Parse (child.name.Remove(0,5));
				if (level != 1 && level <= levelAmount)
				{
					// The children of every node in range go onto the UI layer, even when the node
					// already has a button.
					foreach (Transform child2 in child)
					{
						child2.gameObject.layer	= (int)layerTypes.UI;
					}
					
					if (!buttonLevelsAdded.Contains (level))
					{
						// The grey prefab is chosen by unlockKind in the same way as in
						// PrepareMap, and no ButtonController is added, so these buttons cannot be
						// clicked.
						if (DataManager.levelDataList[level]["unlockKind"] == 0)
						{
							unlockItem	= (Transform)Instantiate (PrefabManager.instance.mapButtonAnimalGrey, child.position, Quaternion.identity);
						}
						else if (DataManager.levelDataList[level]["unlockKind"] == 12 || DataManager.levelDataList[level]["unlockKind"] == 8 || DataManager.levelDataList[level]["unlockKind"] == 11)
						{
							unlockItem	= (Transform)Instantiate (PrefabManager.instance.mapButtonItemGrey, child.position, Quaternion.identity);
						}
						else
						{
							unlockItem	= (Transform)Instantiate (PrefabManager.instance.mapButtonGrey, child.position, Quaternion.identity);
						}
						
						if (unlockItem != null)
						{
							unlockItem.parent				= PrefabManager.instance.map;
							// After parenting, the local z is raised by 0.05.
							unlockItem.localPosition		= new Vector3 (unlockItem.localPosition.x, unlockItem.localPosition.y, unlockItem.localPosition.z+0.05f);
							GameManager.SetLayer (unlockItem, (int)layerTypes.UI);
							buttonLevelsAdded.Add (level);
						}
					}
				}
			}
		}
	}
	
	private void SelectUI () 
	{
		// _Fade on the loading screen's shared material is forced to 1 before anything else is set
		// up.
		if (PrefabManager.instance.loadingScreen.renderer.sharedMaterial.GetFloat("_Fade") != 1)
		{
			PrefabManager.instance.loadingScreen.renderer.sharedMaterial.SetFloat ("_Fade", 1);
		}
		DataManager.instance.DBCheck ();
		
		SetUnitSlotAmount ();
		SetActionSlotAmount ();
		
		// On level 1 the tutorial step chooses levelTreePos[1]: step 0 gives {7,14}, 1 gives {7}
		// and 2 gives {6}; any other step keeps the current value.
		if (GameManager.level == 1)
		{
			if (DataManager.tutorialLevel == 0)
			{
				DataManager.levelTreePos[1]	= new int[] {7,14};
			}
			else if (DataManager.tutorialLevel == 1)
			{
				DataManager.levelTreePos[1]	= new int[] {7};
			}
			else if (DataManager.tutorialLevel == 2)
			{
				DataManager.levelTreePos[1]	= new int[] {6};
			}
		}
		
		GameManager.instance.PrepareLevel ();
		
		AudioManager.instance.StartMusic ();
		// Sound effects are unmuted only when the setting is on and the first audio source is
		// muted.
		if (DataManager.settings["sfx"] == 1 && AudioManager.instance.thisAudioSources.Length > 0 && AudioManager.instance.thisAudioSources[0].mute)
		{
			AudioManager.instance.MuteSfx (false);
		}
		
		// Shaders are warmed up and enemy animations pre-sampled while the select screen is being
		// set up.
		Shader.WarmupAllShaders ();
		Transform enemies	= GameManager.instance.preShow.Find ("Enemies");
		if (enemies != null)
		{
			foreach (Transform child in enemies)
			{
				if (child.animation != null)
				{
					GameManager.PreSampleAnimation (child.animation);
				}
			}
		}
		
		// The first tutorial level saves and goes straight to the level, skipping the select
		// screen and SelectUIRoutine.
		if (GameManager.level == 1 && DataManager.tutorialLevel == 0)
		{
			DataManager.instance.SaveData ();
			LevelUI ();
			return;
		}
		// If the level's reward is already owned, the reward objects are hidden. That is the case
		// for kind 12 when the level has status 1, and for kinds 0, 8 and 11 when the unit, action
		// or special unlock named by unlockType has a nonzero lv. Only the first object found with
		// each tag is disabled.
		if ((DataManager.levelDataList[GameManager.level]["unlockKind"] == 12 && DataManager.levelDataList[GameManager.level]["status"] == 1) || (DataManager.levelDataList[GameManager.level]["unlockKind"] == 0 && DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"] != 0) || (DataManager.levelDataList[GameManager.level]["unlockKind"] == 8 && DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"] != 0) || (DataManager.levelDataList[GameManager.level]["unlockKind"] == 11 && DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"] != 0))
		{
			GameObject fade = GameObject.FindGameObjectWithTag ("unlockFadeOut");
			if(fade != null)
			{
				fade.transform.parent.gameObject.SetActive (false);
			}
			
			GameObject unlock = GameObject.FindGameObjectWithTag ("unlock");
			if(unlock != null)
			{
			unlock.gameObject.SetActive (false);
			}
		}
		
		// The unit window needs at least 3 unlocked units and the action window at least 2
		// unlocked actions, and neither appears on level 1. This method only ever clears the two
		// flags.
		int	allUnitsUnlocked	= 0;
		for (int j = 0; j < DataManager.unitDataList.Length; j++) 
		{
			if (DataManager.unitDataList[j]["lv"] > 0)
			{
				++allUnitsUnlocked;
			}
		}
		if (allUnitsUnlocked < 3 || GameManager.level == 1)
		{
			unitSelectInterface		= false;
		}
		
		int	allActionsUnlocked	= 0;
		for (int j = 0; j < DataManager.actionDataList.Length; j++) 
		{
			if (DataManager.actionDataList[j]["lv"] > 0)
			{
				++allActionsUnlocked;
			}
		}
		if (allActionsUnlocked < 2 || GameManager.level == 1)
		{
			actionSelectInterface	= false;
		}
		
		
		if (unitSelectInterface || actionSelectInterface)
		{
			CreateSelectTopBar ();
			CreateSelectBottomBar ();
			if (unitSelectInterface)
			{
				CreateUnitSelectWindow ();
				CreateUnitSelectBar ();
				// Each window is pre-sampled at a temporary position and moved to
				// selectWindowStartPos after the camera is placed.
				unitSelectWindow.position		= new Vector3 (-3f,3f,0);
				GameManager.PreSampleAnimation (unitSelectWindow.animation);
			}
			if (actionSelectInterface)
			{
				CreateActionSelectWindow ();
				CreateActionSelectBar ();
				actionSelectWindow.position		= new Vector3 (-2f,2f,0);
				GameManager.PreSampleAnimation (actionSelectWindow.animation);
			}
		}
		
		// The camera is put 10 units past the level width on x, keeping its y and z.
		CameraController.instance.thisTransform.position	= new Vector3 (GameManager.instance.levelWidth + 10, CameraController.instance.thisTransform.position.y, CameraController.instance.thisTransform.position.z);
		
		if (unitSelectInterface)
		{
			unitSelectWindow.position		= selectWindowStartPos;
		}
		if (actionSelectInterface)
		{
			actionSelectWindow.position		= selectWindowStartPos;
		}
		
		TrackManager.Track (trackEventNames.pageEnter, (int)pageTypes.selectMenu);
		CameraController.instance.MoveToStartPos ();
		StartCoroutine (SelectUIRoutine ());
	}
	
	/// <summary>
	/// After the loading screen is toggled, the camera pans to levelWidth + 10.9 - widthOffset, and
	/// moveFinished is polled every 0.1 s. A new touch ends the pan at once by jumping straight to
	/// the target and waiting 0.5 s. With no select window to show, the routine saves, toggles the
	/// loading screen again and enters the level.
	/// </summary>
	private IEnumerator SelectUIRoutine ()
	{
		yield return new WaitForSeconds (0.5f);
		yield return StartCoroutine (ToggleLoadingScreen ());
		
		yield return new WaitForSeconds (0.2f);
		
		StartCoroutine (CameraController.instance.MoveTo (GameManager.instance.levelWidth + 10.9f - CameraController.instance.widthOffset));
		
		while (!CameraController.instance.moveFinished)
		{
			if (!newTouch)
			{
				yield return new WaitForSeconds (0.1f);
			}
			else
			{
				CameraController.instance.moveFinished	= true;
				CameraController.instance.MoveToInstant (GameManager.instance.levelWidth + 10.9f - CameraController.instance.widthOffset);
				yield return new WaitForSeconds (0.5f);
				break;
			}
		}
		
		
		if (unitSelectInterface || actionSelectInterface)
		{
			StartCoroutine (ToggleSelectWindow ());
		}
		else
		{
			yield return new WaitForSeconds (0.5f);
			DataManager.instance.SaveData ();
			
			yield return new WaitForSeconds	(1f);
			yield return StartCoroutine (ToggleLoadingScreen ());
			LevelUI ();
		}
	}
	
	private void SetUnitSlotAmount () 
	{
		selectedUnitsMax	= 4;
		
		if (DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, (int)objectTypes.unitSlot1Unlock)]["lv"] == 1 || DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, (int)objectTypes.unitSlot2Unlock)]["lv"] == 1)
		{
			// Having either unitSlot1Unlock or unitSlot2Unlock adds one unit slot, giving at most 5.
			// The unitSlotAdd amount is then added on top, capped at 10. For example, 4 slots plus
			// 1 plus 3 from unitSlotAdd gives 8.
			selectedUnitsMax	= Mathf.Clamp (selectedUnitsMax+1,selectedUnitsMax, 5);
		}
		
		// The lower bound of the clamp is the current count, so a negative unitSlotAdd amount
		// leaves it unchanged.
		selectedUnitsMax		= Mathf.Clamp (selectedUnitsMax+DataManager.unlockDataList[GameManager.IndexOfInt (DataManager.unlockList, (int)objectTypes.unitSlotAdd)]["amount"], selectedUnitsMax, 10);
	}
	
	private void SetActionSlotAmount () 
	{
		selectedActionsMax	= 2;
		
		// There are 2 base action slots plus the actionSlotAdd amount, capped at 3.
		selectedActionsMax	= Mathf.Clamp (selectedActionsMax+DataManager.unlockDataList[GameManager.IndexOfInt (DataManager.unlockList, (int)objectTypes.actionSlotAdd)]["amount"], selectedActionsMax, 3);
	}
	
	private void LevelUI () 
	{
		if (PrefabManager.instance.loadingScreen.renderer.sharedMaterial.GetFloat("_Fade") != 1)
		{
			PrefabManager.instance.loadingScreen.renderer.sharedMaterial.SetFloat ("_Fade", 1);
		}
		// Switches to the level scene. The select-screen references are dropped and the tables
		// emptied before assets are unloaded, so released objects can count as unused.
		GameManager.instance.gameScene	= gameScenes.level;
		if (GA.SettingsGA != null)
		{
			GA.SettingsGA.SetCustomArea ("Level " + GameManager.level);
		}
		TrackManager.Track (trackEventNames.pageEnter, (int)pageTypes.level);
		// Find("Enemy") is expected to succeed here, because its result is dereferenced directly.
		Destroy (GameManager.instance.preShow.Find ("Enemy").gameObject);
		
		ClearGui ();
		
		selectTopBar							= null;
		selectBottomBar							= null;
		
		unitSelectWindow						= null;
		unitSelectBar							= null;
		unitSelectedButtons						= null;
		
		actionSelectWindow						= null;
		actionSelectBar							= null;
		actionSelectedButtons					= null;
		
		selectContinueButton					= null;
		
		activeUnitButtonTable.Clear ();
		activeActionButtonTable.Clear ();
		selectedUnitButtonTable.Clear ();
		
		// UnloadUnusedAssets frees assets no longer referenced, and GC.Collect then forces a
		// managed collection.
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
		
		// The tooltip parts shift sideways by the horizontal camera offset, the right one by +H
		// and the others by -H, and the pause window moves in y by the vertical offset. The
		// offsets are added to the current positions, so each call shifts them again.
		if (cameraHOffset != 0 || cameraVOffset != 0)
		{
			PrefabManager.instance.tooltipRight.localPosition				= new Vector2 (PrefabManager.instance.tooltipRight.localPosition.x + cameraHOffset, PrefabManager.instance.tooltipRight.localPosition.y);
			PrefabManager.instance.tooltipLeft.localPosition				= new Vector2 (PrefabManager.instance.tooltipLeft.localPosition.x - cameraHOffset, PrefabManager.instance.tooltipLeft.localPosition.y);
			PrefabManager.instance.tooltipHead.localPosition				= new Vector2 (PrefabManager.instance.tooltipHead.localPosition.x - cameraHOffset, PrefabManager.instance.tooltipHead.localPosition.y);
			PrefabManager.instance.tooltipText.transform.localPosition		= new Vector2 (PrefabManager.instance.tooltipText.transform.localPosition.x - cameraHOffset, PrefabManager.instance.tooltipText.transform.localPosition.y);
			PrefabManager.instance.pauseWindow.transform.position			= new Vector3 (PrefabManager.instance.pauseWindow.transform.position.x, PrefabManager.instance.pauseWindow.transform.position.y + cameraVOffset, PrefabManager.instance.pauseWindow.transform.position.z);
		}
		PrefabManager.instance.pauseWindowTitle.renderer.material.color		= colorBrown;
		Instantiate (PrefabManager.instance.prefabTable[33], new Vector3(0,5.4f,0), Quaternion.identity);
		
		
		// The player is added to the NPC table and set as the camera target. The camera's right
		// border is set to levelWidth - 4.55 - widthOffset.
		GameManager.instance.npcControllerTable.Add (PlayerController.instance.thisTransform, PlayerController.instance);
		CameraController.instance.MoveToStartPos ();
		CameraController.instance.target		= PlayerController.instance.thisTransform;
		CameraController.instance.rightBorder	= GameManager.instance.levelWidth - 4.55f - CameraController.instance.widthOffset;
		
		// The bottom bar is built on every level except level 1 at tutorial steps 0 and 1.
		if (GameManager.level != 1 || (GameManager.level == 1 && DataManager.tutorialLevel > 1))
		{
			CreateLevelBottomBar ();
		}
		CreateLevelTopBar ();
		PlayerController.instance.setHpBar (playerHpBar);
		
		CreateFoodField ();
		
		TrackManager.TrackUnitAndActionSelect ();
		
		GameManager.instance.SetAvarageUpgradeLevel ();
		GameManager.instance.SetCarDotDmg ();
		
		// Level 1 blocks player movement and all direction inputs; every other level goes on to
		// the power-up selection.
		if (GameManager.level == 1)
		{
			PlayerController.instance.movable	= false;
			playerRightAllowed					= false;
			playerLeftAllowed					= false;
			playerStopAllowed					= false;
			playerDirectionAllowed				= false;
		}
		
		else
		{
			PreparePowerUpSelect ();	
		}
		// The lumber truck animation is pre-sampled and played only when the mesh exists.
		if (GameManager.instance.lumberTruckMesh != null)
		{
			GameManager.PreSampleAnimation(GameManager.instance.lumberTruckMesh.animation);
			GameManager.instance.lumberTruckMesh.animation.Play ();
		}
		StartCoroutine (LevelUIRoutine ());
	}
}
