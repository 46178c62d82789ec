/*
 * Runs the end-of-level victory sequence and the unlock screen that can follow it, as coroutines
 * on the GUI manager. VictoryUI stops play, makes units and the player cheer, sweeps up acorns
 * near the player, and computes the tree percentage and leaf awards. It writes those results and
 * any level unlock into DataManager and saves, then reveals the victory window one stat at a time.
 * ShowUnlockObject rebuilds the scene around the unlock named by the same level's unlockKind and
 * unlockType, and UnlockObject plays the reveal. They share the fields levelContinueBar,
 * itemSlide, unlockArrow, touchCamera and buttonLayer, so ShowUnlockObject expects VictoryUI to
 * have created levelContinueBar, and UnlockObject reads unlockArrow and itemSlide, null-checked,
 * as ShowUnlockObject left them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GuiManager : MonoBehaviour
{
	internal IEnumerator VictoryUI()
	{
		// Guards against a second run for the same win, which would count the victory, kills,
		// acorns and replay bonus twice.
		if(GameManager.instance.gameState == gameStates.finished && GameManager.instance.victory)
		{
			yield break;
		}

		// Uses the same layer number that is later given to the continue button and to the victory
		// window's parent.
		buttonLayer=26;
		
		DataManager.lastLevelVictory=true;
		DataManager.playedALevel=true;
		DataManager.playedALevelNum++;
		
		// StopCoroutine with a string only stops a coroutine that was started by that same string
		// name.
		GameManager.instance.StopCoroutine("BalanceSpawnCheck");
		GameManager.instance.gameState=gameStates.finished;
		GameManager.instance.victory=true;
		
		HideElements();

		StopAllButtonInvokes();
		StopFadeTimerButtons();

		
		// Stops whichever in-level touch detector matches the control setting, then starts
		// DetectTouch in its place.
		if(DataManager.swipeControl)
		{
			StopCoroutine("DetectTouchLevelSwipe");
		}
		else
		{
			StopCoroutine("DetectTouchLevel");
		}
		
		StartCoroutine("DetectTouch");
		
		if(PrefabManager.instance.tooltipArrow != null && PrefabManager.instance.tooltipArrow.gameObject.layer != (int)layerTypes.hidden)
		{
			GameManager.SetLayer(PrefabManager.instance.tooltipArrow, (int)layerTypes.hidden);
		}
		
		// Cancels every pending Invoke on each level tree, so nothing scheduled on a tree runs
		// after the level has ended.
		for(int t=0; t<GameManager.instance.levelTreeList.Count; t++)
		{
			GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[t]].CancelInvoke();
		}
		
		AudioManager.instance.MuteLoopingSound(true);
		AudioManager.instance.PlayCollection(audioTypes.animalCheer);
		
		if(DataManager.settings["music"]==1)
		{
			AudioManager.instance.StartCoroutine(AudioManager.instance.MusicFadeOut());
		}
		
		//Cheer
		if(GameManager.instance.objectListTable.ContainsKey((int)objectKinds.unit))
		{
			// Every unit that is not dead switches to cheering; dead units keep their state.
			foreach(KeyValuePair<int, List<Transform>> objectListTypes in GameManager.instance.objectListTable[(int)objectKinds.unit])
			{
				for(int o=0; o<objectListTypes.Value.Count; o++)
				{
					npcController= GameManager.instance.npcControllerTable[objectListTypes.Value[o]];
					
					if(npcController.actionState!=NpcController.actionStates.dead)
					{
						npcController.NewActionState(NpcController.actionStates.cheer);
					}
				}
			}
		}

		
		PlayerController.instance.movable=false;
		
		// A climbing or jumping player is given one second before cheering, through Invoke.
		if(PlayerController.instance.actionState!=NpcController.actionStates.climbTree && PlayerController.instance.actionState!=NpcController.actionStates.jump)
		{
			PlayerController.instance.Cheer();
		}
		else
		{
			PlayerController.instance.Invoke("Cheer", 1.0f);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		if(GameManager.instance.objectListTable.ContainsKey((int)objectKinds.collect))
		{
			foreach(KeyValuePair<int, List<Transform>> objectListTypes in GameManager.instance.objectListTable[(int)objectKinds.collect])
			{
				for(int i=0; i<objectListTypes.Value.Count; i++)
				{
					collectController= GameManager.instance.collectControllerTable[objectListTypes.Value[i]];
			
					if(collectController!=null)
					{
						// Collects acorns whose x lies strictly between 4 units behind and 10
						// units ahead of the player, so a player at x 20 collects those between 16
						// and 30. The 0.1 s stagger depends on the list index i, not on how many
						// acorns were taken, so only acorns at indices 0 to 3 of each list are
						// spaced out.
						if(collectController.objectType==objectTypes.acorn && collectController.thisTransform.position.x > PlayerController.instance.thisTransform.position.x-4 && collectController.thisTransform.position.x < PlayerController.instance.thisTransform.position.x+10)
						{
							GameManager.SetLayer(collectController.thisTransform, (int)layerTypes.hidden);
							GameManager.instance.acornLevelCollected++;

							AudioManager.instance.PlayCollection(audioTypes.playerCollect);

							if(i<4)
							{
								yield return new WaitForSeconds(0.1f);
							}
						}
					}
				}
			}
		}

		// Share of level trees still standing, rounded and clamped to 20..100, with the tree count
		// capped at 100. For 10 trees and 3 lost this gives 100 - 30 = 70; with 9 lost it gives
		// 10, which is raised to 20.
		int treePercentage=Mathf.Clamp(Mathf.RoundToInt(100 - ((float)GameManager.instance.treeLostAmount/(float)Mathf.Clamp(DataManager.levelTreePos[GameManager.level].Length, 0, 100)) * 100), 20, 100);
		
		// Leaf award from the previous best run, for example a leaf record of 30 at 80 percent
		// gives 24.
		int oldLeafAward=Mathf.RoundToInt(DataManager.levelDataList[GameManager.level]["leaf"] * DataManager.levelDataList[GameManager.level]["percent"] * 0.01f);
		// Kills count toward leaves only up to half the spawn list length plus 20, so a 40-entry
		// spawn list caps it at 40.
		int newLeafMax=Mathf.Clamp(GameManager.instance.enemiesKilled, 0, GameManager.instance.currentSpawnList.Length/2 + 20);
		// Scales that cap by the tree percentage, so 40 at 70 percent gives 28.
		int newLeafAward=Mathf.RoundToInt(newLeafMax*treePercentage * 0.01f);
		
		// Level 1 is skipped because its leaf record is raised by the tutorial stages below.
		if(newLeafMax>DataManager.levelDataList[GameManager.level]["leaf"] && GameManager.level!=1)
		{
			DataManager.levelDataList[GameManager.level]["leaf"]=newLeafMax;
		}
		
		// Pays only the improvement over the old best, capped at 200, so 28 - 24 gives 4. With no
		// improvement, leafLevelAward is not assigned here.
		if(newLeafAward>oldLeafAward)
		{
			GameManager.instance.leafLevelAward=Mathf.Clamp((newLeafAward)-oldLeafAward, 0, 200);
		}
		
		int replayBonus=0;
		
		// The victory count read here does not yet include this win, because it is incremented
		// further down. A second win adds 50 percent of newLeafAward and each later win adds 30
		// percent, so 28 gives 14 and then 8; a first win adds nothing.
		if( DataManager.levelDataList[GameManager.level]["victory"]>1)
		{
			replayBonus=Mathf.RoundToInt(newLeafAward * 0.3f);
		}
		else if( DataManager.levelDataList[GameManager.level]["victory"]>0)
		{
			replayBonus=Mathf.RoundToInt(newLeafAward * 0.5f);
		}

		DataManager.levelDataList[GameManager.level]["bonus"]+=replayBonus;
		
		// The percent and killed fields only ever rise, so they always hold the level's best run.
		if(treePercentage>DataManager.levelDataList[GameManager.level]["percent"])
		{
			DataManager.levelDataList[GameManager.level]["percent"]=treePercentage;
		}
		
		if(GameManager.instance.enemiesKilled>DataManager.levelDataList[GameManager.level]["killed"])
		{
			DataManager.levelDataList[GameManager.level]["killed"]=GameManager.instance.enemiesKilled;			
		}
		
		DataManager.acornAC+=GameManager.instance.acornLevelCollected;
		
		DataManager.enemiesKilled+=GameManager.instance.enemiesKilled;

		// Incremented only after the replay bonus check, so that check sees the count from before
		// this win.
		DataManager.levelDataList[GameManager.level]["victory"]++;
		
		if(GameManager.instance.foodAmount>DataManager.foodAmountSaved)
		{
			DataManager.foodAmountSaved=GameManager.instance.foodAmount;
		}
		
		// Clearing level 16 opens the endless unlock.
		if(GameManager.level==16)
		{
			// If the endless unlock is not found, the index may be negative. The length check only
			// guards the upper bound.
			int endlessUnlockIndex=GameManager.IndexOfInt(DataManager.specialUnlockList, (int)objectTypes.endlessUnlock);
			
			if( DataManager.specialUnlockDataList.Length>endlessUnlockIndex && DataManager.specialUnlockDataList[endlessUnlockIndex]!=null)
			{
				DataManager.specialUnlockDataList[endlessUnlockIndex]["lv"]=1;
			}
		}
		
		levelContinueBar=(Transform)(Instantiate(PrefabManager.instance.levelContinueBar, new Vector3(0, -7.3f, -3.0f), Quaternion.identity));

		// The tutorial on level 1 runs in stages 0, 1 and 2. Each pass while status is still 0
		// awards 2 leaves and raises the leaf record by 2, so the record goes 2, 4, 6. Stage 1
		// also unlocks the ape and is the only stage that shows an unlock.
		if(GameManager.level==1)
		{
			switch(DataManager.tutorialLevel)
			{
			case 0:
				if(DataManager.levelDataList[GameManager.level]["status"]==0)
				{
					GameManager.instance.leafLevelAward=2;
					
					if(DataManager.levelDataList[GameManager.level]["leaf"]<2)
					{
						DataManager.levelDataList[GameManager.level]["leaf"]+=2;
					}
				}

				showUnlock=false;
				break;
			case 1:
				if(DataManager.levelDataList[GameManager.level]["status"]==0)
				{
					GameManager.instance.leafLevelAward=2;

					if(DataManager.levelDataList[GameManager.level]["leaf"]<4)
					{
						DataManager.levelDataList[GameManager.level]["leaf"]+=2;
					}

					//Unlock Ape
					if(DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)objectTypes.ape)]["lv"]<2)
					{
						DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)objectTypes.ape)]["lv"]=1;
					}

					showUnlock=true;
				}
				else
				{
					showUnlock=false;
				}
				break;
			case 2:
				if(DataManager.levelDataList[GameManager.level]["status"]==0)
				{
					GameManager.instance.leafLevelAward=2;

					if(DataManager.levelDataList[GameManager.level]["leaf"]<6)
					{
						DataManager.levelDataList[GameManager.level]["leaf"]+=2;
					}

					// Turns on the map tutorial only if level 2 is still unplayed and no acorns or
					// leaves have been spent.
					if(DataManager.levelDataList[2]["status"]==0 && DataManager.acornAB==0 && DataManager.acornAS==0 && DataManager.leafAmountSpent==0)
					{
						DataManager.mapTutorial=1;
					}

					TrackManager.Track(trackEventNames.tutorialFinish);
				}

				showUnlock=false;
				break;
			}

			// The lower bound is the current value, so the stage never drops and stops at 3.
			// Reaching 3 after stage 2 is what lets the status line below mark level 1 complete,
			// which keeps status at 0 through all three stage passes.
			DataManager.tutorialLevel=Mathf.Clamp(DataManager.tutorialLevel+1, DataManager.tutorialLevel, 3);
		}
		else if(DataManager.levelDataList[GameManager.level]["unlockType"]>=0)
		{
			if(DataManager.levelDataList[GameManager.level]["unlockKind"]==0)
			{
				// The unlock is shown only when the entry was still at lv 0, so replays do not
				// show it again.
				if(DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"]==0)
				{
					DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"]=1;
				
					showUnlock=true;
				}
			}
			else if(DataManager.levelDataList[GameManager.level]["unlockKind"]==8)
			{
				if(DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"]==0)
				{
					DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"]=1;
				
					showUnlock=true;
				}
			}
			else if(DataManager.levelDataList[GameManager.level]["unlockKind"]==11)
			{
				if(DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"]==0)
				{
					DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"]=1;
					
					showUnlock=true;
				}
			}
			else if(DataManager.levelDataList[GameManager.level]["unlockKind"]==12)
			{
				// Inventory unlocks add 3 to the item's amount, and only on the first clear, since
				// status is still 0.
				if(DataManager.levelDataList[GameManager.level]["status"]==0 && GameManager.IntArrayContains(DataManager.inventoryList, DataManager.levelDataList[GameManager.level]["unlockType"]))
				{
					DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, DataManager.levelDataList[GameManager.level]["unlockType"])]["amount"]+=3;
					showUnlock=true;
				}
			}
		}

		if(showUnlock)
		{
			ScoreManager.instance.PostUnlock(DataManager.levelDataList[GameManager.level]["unlockType"], DataManager.levelDataList[GameManager.level]["unlockKind"]);
		}

		Transform continueButton;

		// The first clear of level 66 also takes the unlock path even without showUnlock;
		// UnlockObject handles level 66 through SurvivalUnlock.
		if(showUnlock || (GameManager.level==66 && DataManager.levelDataList[GameManager.level]["status"]==0))
		{
			continueButton=CreateGuiButton(buttonTypes.victoryShowUnlock, TextManager.GetText("continue"), new Vector3(levelContinueBar.position.x + 0.25f, levelContinueBar.position.y - 0.2f, levelContinueBar.position.z - 2.5f), thisTransform);
		}
		else
		{
			continueButton=CreateGuiButton(buttonTypes.levelContinue, TextManager.GetText("continue"), new Vector3(levelContinueBar.position.x + 0.25f, levelContinueBar.position.y - 0.2f, levelContinueBar.position.z - 2.5f), thisTransform);
		}

		// Status is set after the unlock checks above, so those checks still see the level as not
		// yet cleared.
		if(GameManager.level!=1 || (GameManager.level==1 && DataManager.tutorialLevel>2))
		{
			DataManager.levelDataList[GameManager.level]["status"]=1;
		}

		continueButton.gameObject.layer=26;
		continueButton.parent=levelContinueBar;
		
		// Progress is saved before the score is posted and before any of the slow animation below,
		// so every award is already stored.
		DataManager.instance.SaveData();
		ScoreManager.instance.VictoryPostScore();
		
		yield return new WaitForSeconds(1.0f);
		
		if(levelBottomBar!=null)
		{		
			levelBottomBar.animation.Play("BottomBarHide");
		}
		
		levelTopBar.animation.Play("TopBarHide");
		
		yield return new WaitForSeconds(2.0f);
		
		// Stops every coroutine on GameManager, not just the spawn check stopped earlier.
		GameManager.instance.StopAllCoroutines();
		
		AudioManager.instance.PlayCollection(audioTypes.fanfare);
		
		// The stat texts are filled in only after the fade screen has finished toggling.
		yield return StartCoroutine(ToggleFadeScreen(true));
		
		PrefabManager.instance.jacksWhackedAmountText.text=string.Empty + GameManager.instance.enemiesKilled;
		PrefabManager.instance.treesSavedAmountText.text=string.Empty + treePercentage;
		PrefabManager.instance.collectedAmountText.text=string.Empty + GameManager.instance.acornLevelCollected;
		
		// The displayed award includes the replay bonus, except on level 1, where leafLevelAward
		// is set by the tutorial stages.
		if(replayBonus>0 && GameManager.level!=1)
		{
			PrefabManager.instance.acornAwardText.text=string.Empty + (GameManager.instance.leafLevelAward + replayBonus);
		}
		else
		{
			PrefabManager.instance.acornAwardText.text=string.Empty + (GameManager.instance.leafLevelAward);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		PrefabManager.instance.victoryWindow.animation.Play("WindowPopUp");
		
		GameManager.SetLayer(PrefabManager.instance.victoryWindow, (int)layerTypes.UI);
		PrefabManager.instance.victoryWindow.parent.gameObject.layer=26;

		yield return new WaitForSeconds(0.5f);	
		
		// Each stat row becomes visible by moving its parent to the UI layer, with a collect
		// sound. skipAwardDisplay removes only the pauses between rows, not the rows.
		GameManager.SetLayer(PrefabManager.instance.collectedAmountText.transform.parent, (int)layerTypes.UI);
		AudioManager.instance.PlayCollection(audioTypes.playerCollect);

		if(!skipAwardDisplay)
		{
			yield return new WaitForSeconds(0.3f);
		}

		// Music faded out at the start of the victory comes back here, partway through the stat
		// reveal.
		if(DataManager.settings["music"]==1)
		{
			AudioManager.instance.StartMusic();
			AudioManager.instance.StartCoroutine(AudioManager.instance.MusicFadeIn());
		}

		GameManager.SetLayer(PrefabManager.instance.jacksWhackedAmountText.transform.parent, (int)layerTypes.UI);
		AudioManager.instance.PlayCollection(audioTypes.playerCollect);
		
		if(!skipAwardDisplay)
		{
			yield return new WaitForSeconds(0.3f);
		}

		GameManager.SetLayer(PrefabManager.instance.treesSavedAmountText.transform.parent, (int)layerTypes.UI);
		AudioManager.instance.PlayCollection(audioTypes.playerCollect);

		if(!skipAwardDisplay)
		{
			yield return new WaitForSeconds(0.3f);
		}

		PrefabManager.instance.acornAwardText.gameObject.layer=(int)layerTypes.UI;
		AudioManager.instance.PlayCollection(audioTypes.playerCollect);

		if(!skipAwardDisplay)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		//if victory tooltip exists, play it, 
		if(DataManager.settings["tooltip"]==1 && DataManager.tooltipStatus[12]==0 && treePercentage<100)
		{
			NewTooltip(12, false);
			DataManager.instance.SaveData();
		}
		else
		{
			//otherwise just skip to level continue
			levelContinueBar.animation.Play("LevelContinueBarShow");
		}

		TrackManager.Track(trackEventNames.victory, treePercentage);

		yield break;
	}
	
	/// <summary>
	/// Rebuilds the scene for the unlock reveal between two ToggleLoadingScreen calls. It hides the
	/// victory window and continue bar and sets the unlock scene. It shows either the unlock window
	/// or, for inventory unlocks, a prepared item slide with a fresh continue button. It places the
	/// camera past the level end, shows the tutorial tooltips, and finally points touch input at
	/// the world camera on layer 0.
	/// </summary>
	internal IEnumerator ShowUnlockObject()
	{
		yield return StartCoroutine(ToggleLoadingScreen());
		
		ClearGui();

		GameManager.SetLayer(PrefabManager.instance.victoryWindow.parent, (int)layerTypes.hidden);
		GameManager.SetLayer(levelContinueBar, (int)layerTypes.hidden);
		
		PrefabManager.instance.fadeScreen.gameObject.layer=(1);
		
		GameManager.instance.gameScene=gameScenes.unlockMenu;

		TrackManager.Track(trackEventNames.pageEnter, (int)pageTypes.unlockMenu);
		
		if(DataManager.levelDataList[GameManager.level]["unlockKind"]!=12)
		{
			CreateUnlockWindow();
		}
		else
		{
			// The item slide is built only if the item has not been bought and its tooltip has not
			// been shown; the tooltip is then marked as shown, so this happens once per item.
			int inventoryListIndex=GameManager.IndexOfInt(DataManager.inventoryList, DataManager.levelDataList[GameManager.level]["unlockType"]);
			if(DataManager.inventoryData.Length>inventoryListIndex && DataManager.inventoryData[inventoryListIndex]["buy"]==0 && DataManager.inventoryTooltip.Length>inventoryListIndex && DataManager.inventoryTooltip[inventoryListIndex]==0)
			{
				itemSlide=CreateSUnlockItem(DataManager.levelDataList[GameManager.level]["unlockType"]);
			
				if(DataManager.inventoryTooltip.Length>inventoryListIndex)
				{
					DataManager.inventoryTooltip[inventoryListIndex]=1;
				}
			}

			if(levelContinueBar!=null)
			{
				// The victory continue button is hidden, and a plain levelContinue button replaces
				// it on the bar, which is moved to y -7.0.
				foreach(Transform buttons in levelContinueBar)
				{
					GameManager.SetLayer(buttons, (int)layerTypes.hidden);
				}
				
				Transform continueButton;
				continueButton=CreateGuiButton(buttonTypes.levelContinue, TextManager.GetText("continue"), new Vector3(0, levelContinueBar.position.y, levelContinueBar.position.z - 2.5f), thisTransform);
				
				continueButton.gameObject.layer=(int)layerTypes.UI;
				continueButton.parent=levelContinueBar;
			
				levelContinueBar.position=new Vector3(levelContinueBar.position.x, -7.0f, levelContinueBar.position.z);
			}
		}

		// Which tooltip shows depends on tutorialLevel, which VictoryUI has already moved on to
		// the next stage.
		if(GameManager.level==1)
		{
			if(DataManager.tutorialLevel==1)
			{
				NewTooltip(32, true);
			}
			else if(DataManager.tutorialLevel==2)
			{
				NewTooltip(13, true);
			}
		}
		else if(GameManager.level==66)
		{
			NewTooltip(23, false);
		}
		
		unlockArrow=GameObject.FindGameObjectWithTag("unlockArrow");
		
		if(unlockArrow!=null)
		{
			unlockArrow.layer=0;
		}

		if(GameManager.level==66)
		{
			// The camera is placed past the level's right edge, for example at x 60.9 for a level
			// 50 wide, or at 55.5 on level 66.
			CameraController.instance.thisTransform.position=new Vector3(GameManager.instance.levelWidth + 5.5f, CameraController.instance.thisTransform.position.y, CameraController.instance.thisTransform.position.z);
		}
		else
		{
			CameraController.instance.thisTransform.position=new Vector3(GameManager.instance.levelWidth + 10.9f, CameraController.instance.thisTransform.position.y, CameraController.instance.thisTransform.position.z);
			
			GameObject unlockObject=GameObject.FindGameObjectWithTag("unlock");
			
			// An unlock object parked on layer 16 is moved to layer 0, and layer 16 is then
			// removed from the camera's culling mask.
			if(unlockObject!=null && unlockObject.gameObject.layer==16)
			{
				GameManager.SetLayer(unlockObject.transform, 0);
			}

			CameraController.instance.camera.cullingMask&=~(1<<16);
		}

		CameraController.instance.camera.cullingMask&=~(1<<13);
		
		yield return StartCoroutine(ToggleLoadingScreen());
		
		// Touches are tested against the world camera on layer 0 for the reveal; UnlockObject
		// switches both settings back to the GUI camera and the UI layer.
		touchCamera=CameraController.instance.camera;
		
		buttonLayer=0;

		yield break;
	}
	
	/// <summary>
	/// Plays the reveal once it is triggered. Level 66 runs SurvivalUnlock and then starts the
	/// animal cheering without waiting for it. A unit unlock breaks the cage, runs the unit's
	/// Unlock coroutine and opens the unlock window after 3 s. Other kinds show the unlock object.
	/// Inventory unlocks then show the x3 marker and either the item slide or a load of MapMenu.
	/// All other unlocks open the unlock window and play the unit's action sounds.
	/// </summary>
	internal IEnumerator UnlockObject()
	{
		if(tooltipShowing)
		{
			instance.HideTooltip();
		}
		
		if(unlockArrow!=null)
		{
			unlockArrow.layer=(int)layerTypes.hidden;
		}
		
		buttonLayer=(int)layerTypes.UI;
		
		touchCamera=thisTransform.camera;
		
		GameObject unlockFadeIn=GameObject.FindGameObjectWithTag("unlockFadeIn");
		GameObject unlockFadeOut=GameObject.FindGameObjectWithTag("unlockFadeOut");
		GameObject unlockUnit=GameObject.FindGameObjectWithTag("unlock");

		if(GameManager.level==66)
		{
			// Waits for SurvivalUnlock to finish, then waits one more second.
			yield return StartCoroutine(SurvivalUnlock());

			yield return new WaitForSeconds(1.0f);

			StartCoroutine(AnimalCheering());
		}
		else if(DataManager.levelDataList[GameManager.level]["unlockKind"]==0)
		{//Show a unit
			if(unlockFadeOut!=null)
			{
				GameManager.SetLayer(unlockFadeOut.transform, (int)layerTypes.hidden);
			}
			
			AudioManager.instance.PlayCollection(audioTypes.cageBreak);
			
			if(unlockFadeIn!=null)
			{
				GameManager.SetLayer(unlockFadeIn.transform, 0);
			}
			
			yield return new WaitForSeconds(0.2f);
			
			AudioManager.instance.PlayCollection(audioTypes.animalCheer);
			
			if(unlockUnit!=null)
			{
				UnitController controller=unlockUnit.GetComponent<UnitController>();
				
				if(controller!=null)
				{
					// The unit's Unlock coroutine runs on its own controller, so it continues in
					// parallel with the waits below.
					controller.StartCoroutine(controller.Unlock());
				}
			}
			
			yield return new WaitForSeconds(3.0f);
			
			AudioManager.instance.PlayCollection(audioTypes.harp);
			
			yield return StartCoroutine(ToggleWindow(unlockWindow, true, true));
		}
		else
		{
			if(unlockFadeOut!=null)
			{
				GameManager.SetLayer(unlockFadeOut.transform, (int)layerTypes.hidden);
			}
			
			AudioManager.instance.PlayCollection(audioTypes.harp);
			
			if(unlockFadeIn!=null)
			{
				GameManager.SetLayer(unlockFadeIn.transform, 0);
			}
			
			if(unlockUnit!=null)
			{
				GameManager.SetLayer(unlockUnit.transform, 0);
			}

			if(DataManager.levelDataList[GameManager.level]["unlockKind"]==12)
			{
				yield return new WaitForSeconds(1.0f);

				// The x3 marker sits just above the revealed item and is not parented or tracked.
				if(PrefabManager.instance.x3!=null && unlockUnit!=null)
				{
					Transform x3;
					x3=(Transform)(Instantiate(PrefabManager.instance.x3, new Vector3(unlockUnit.transform.position.x + 0.05f, unlockUnit.transform.position.y + 1.4f, unlockUnit.transform.position.z), Quaternion.identity));
					
					AudioManager.instance.PlayCollection(audioTypes.confirmDing);
				}
				
				yield return new WaitForSeconds(1.0f);				
				
				// itemSlide is set only when ShowUnlockObject built one; with no slide the game
				// goes straight to MapMenu.
				if(itemSlide!=null)
				{
					// The fade is started without waiting for it, and the slide is activated 0.1 s
					// later while it runs.
					StartCoroutine(ToggleFadeScreen(true));
					
					yield return new WaitForSeconds(0.1f);
					
					itemSlide.gameObject.SetActive(true);
					
					yield return new WaitForSeconds(0.5f);
					
					DataManager.instance.SaveData();

					levelContinueBar.animation.Play("LevelContinueBarShow");
				}
				else
				{
					yield return new WaitForSeconds(1.0f);
					
					GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
				}
			}
			else
			{
				yield return new WaitForSeconds(3.0f);
				
				// For unlockType 22, the portrait's demo animation is restarted from the beginning
				// and set to animate even when off-screen.
				if(DataManager.levelDataList[GameManager.level]["unlockType"]==22 && tempPortrait!=null)
				{
					tempPortrait.animation.cullingType=AnimationCullingType.AlwaysAnimate;
					tempPortrait.animation.Rewind("demo");
					tempPortrait.animation.CrossFade("demo", 1.5f);
				}
				
				yield return StartCoroutine(ToggleWindow(unlockWindow, true, true));
				
				PlayUnitActionSounds(DataManager.levelDataList[GameManager.level]["unlockType"]);
			}
		}

		yield break;
	}

	/// <summary>
	/// Instantiates the item slide prefab at xPos and fills its Title and Text children from
	/// SManager.sData. Chinese gets a bold font, resized text and small position offsets. The child
	/// named after the objectType enum value is made visible on the UI layer, and the slide is
	/// returned inactive for the caller to show later. It returns null when the prefab is absent or
	/// the item has no data entry.
	/// </summary>
	Transform CreateSUnlockItem(int objectType, float xPos=0)
	{
		Transform item=null;

		if(PrefabManager.instance.ItemSlide!=null)
		{
			int itemListIndex=GameManager.IndexOfInt(SManager.sList, objectType);
			
			if(SManager.sData.Length>itemListIndex && SManager.sData[itemListIndex]!=null)
			{			
				item=(Transform)(Instantiate(PrefabManager.instance.ItemSlide, new Vector3(xPos, PrefabManager.instance.ItemSlide.position.y, PrefabManager.instance.ItemSlide.position.z), Quaternion.identity));
				
				Transform itemTitleTransform=item.Find("Title");					
				Transform itemDescTransform=item.Find("Text");
				
				TextMesh itemTitleText=null;
				
				if(itemTitleTransform!=null)
				{
					itemTitleText=itemTitleTransform.GetComponent<TextMesh>();
				}
				
				TextMesh itemDescText=null;
				
				if(itemDescTransform!=null)
				{
					itemDescText=itemDescTransform.GetComponent<TextMesh>();
				}

				if(DataManager.language==languages.cn)
				{
					if(itemTitleText!=null)
					{
						itemTitleText.transform.localScale=new Vector3(1, 1, 1);
						itemTitleText.characterSize=0.11f;
						itemTitleText.transform.position=new Vector3(itemTitleText.transform.position.x, itemTitleText.transform.position.y - 0.03f, itemTitleText.transform.position.z);
					}
					
					if(itemDescText!=null)
					{
						itemDescText.transform.localScale=new Vector3(1, 1, 1);
						itemDescText.transform.position=new Vector3(itemDescText.transform.position.x, itemDescText.transform.position.y - 0.06f, itemDescText.transform.position.z);
						
						itemDescText.font=PrefabManager.instance.fontBold.font;
						itemDescText.renderer.sharedMaterial=PrefabManager.instance.fontBold.renderer.sharedMaterial;
						
						itemDescText.lineSpacing=1.2f;
					}
				}
				
				if(itemTitleText!=null)
				{
					itemTitleText.text=(string)SManager.sData[itemListIndex]["title"];
					itemTitleText.renderer.material.color=colorWhite;
				}
				
				if(itemDescText!=null)
				{
					// The description is wrapped by WrapText with a width of 2.9 instead of being
					// assigned directly.
					WrapText(itemDescText, (string)SManager.sData[itemListIndex]["desc"], 2.9f);
					itemDescText.renderer.material.color=colorBrownDark;
				}
				
				// The icon is found by the enum name of objectType, so a child must use exactly
				// that name to be shown.
				Transform itemIconTransform=item.Find(((objectTypes)objectType).ToString());
				
				if(itemIconTransform!=null)
				{
					itemIconTransform.gameObject.layer=(int)layerTypes.UI;
				}
				
				item.gameObject.SetActive(false);
			}
		}

		return item;
	}
}
