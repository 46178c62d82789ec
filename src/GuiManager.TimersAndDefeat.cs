/*
 * Runs the in-level timers, the digit counters and the defeat sequence for GuiManager. A bar timer
 * is built from the current spawn list and moved once per second by an InvokeRepeating tick.
 * Endless mode instead gets a six-slot clock and a four-slot counter, whose digits are shown by
 * switching pre-made digit meshes between the hidden and UI layers. Both ticks cancel themselves
 * once the game state stops being running, and DefeatUI causes that by setting it to finished.
 * DefeatUI then hides tooltips, saves stats, freezes the player and NPCs, and reveals the defeat
 * window row by row. Finally it offers retry and quit, or a continue step that
 * ShowInventoryTooltip fills with newly collected items.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public partial class GuiManager : MonoBehaviour {

	/// <summary>
	/// Hides every tooltip piece. Outside the map menu it also moves each piece back to its default
	/// position, but only where the current y differs. The arrow and the hand gesture are checked
	/// after the tooltipShowing block, so they are hidden even when no tooltip was flagged as
	/// showing.
	/// </summary>
	internal void HideTooltip () {
		if (tooltipShowing) {
			// StopCoroutine with a string only stops coroutines that were started by that same
			// name, so this cancels ShowTooltip only if it was started as
			// StartCoroutine("ShowTooltip").
			StopCoroutine ("ShowTooltip");
	
			GameManager.SetLayer (PrefabManager.instance.tooltipText.transform, (int)layerTypes.hidden);
			GameManager.SetLayer (PrefabManager.instance.tooltipBG, (int)layerTypes.hidden);
			
			GameManager.SetLayer (PrefabManager.instance.tooltipHead, (int)layerTypes.hidden);
			if (PrefabManager.instance.tooltipCap != null) {
				PrefabManager.instance.tooltipCap.gameObject.layer = (int)layerTypes.hidden;
			}

			// The head and text x positions subtract cameraHOffset, so their defaults follow the
			// horizontal camera offset.
			if (GameManager.instance.gameScene != gameScenes.mapMenu) {
				if (PrefabManager.instance.tooltipBG.parent.position.y != 0) {
					PrefabManager.instance.tooltipBG.parent.position = new Vector3 (0, 0, -1.8f);
				}
				if (PrefabManager.instance.tooltipHead.localPosition.y != 0.59f) {
					PrefabManager.instance.tooltipHead.localPosition = new Vector2 (-6.38f - cameraHOffset, 0.59f);
				}
				if (PrefabManager.instance.tooltipBG.localPosition.y != 0f) {
					PrefabManager.instance.tooltipBG.localPosition = new Vector3 (0, 0, PrefabManager.instance.tooltipBG.localPosition.z);
				}
				if (PrefabManager.instance.tooltipText.transform.localPosition.y != 0.52f) {
					PrefabManager.instance.tooltipText.transform.localPosition = new Vector2 (-5.19f - cameraHOffset, 0.52f);
				}
			}
			
			tooltipShowing = false;
		}

		if (PrefabManager.instance.tooltipArrow != null && PrefabManager.instance.tooltipArrow.gameObject.layer != (int)layerTypes.hidden) {
			GameManager.SetLayer (PrefabManager.instance.tooltipArrow, (int)layerTypes.hidden);
		}
		if (PrefabManager.instance.tooltipHandGesture != null && PrefabManager.instance.tooltipHandGesture.gameObject.layer != (int)layerTypes.hidden) {
			GameManager.SetLayer (PrefabManager.instance.tooltipHandGesture, (int)layerTypes.hidden);
			// The gesture's animation is stopped as well as hidden, so it does not keep playing
			// out of sight.
			PrefabManager.instance.tooltipHandGesture.animation.Stop ();
		}
	}
	
	/// <summary>
	/// Instantiates the level timer under levelTopBar and caches its Timer child in the timer
	/// field, which RunTime later drives. It adds one icon for each spawn-list row whose second
	/// column is negative. Column 0 of every row is added to a running eventTime, so each icon
	/// marks the cumulative time at its row, not that row's own delay.
	/// </summary>
	private void CreateTimer () {
		Transform newTimer = (Transform) Instantiate (PrefabManager.instance.levelTimer, new Vector2 (timerPos.x, levelTopBar.position.y + (timerPos.y - 0.015f)), Quaternion.identity);
		newTimer.parent = levelTopBar;
		timer = newTimer.Find ("UITimerMesh/Timer");
		timer.renderer.sharedMaterial = PrefabManager.instance.guiMaterialOpaque;
		newTimer.Find ("UITimerMesh/TimerBG").renderer.sharedMaterial = PrefabManager.instance.guiMaterialOpaque;
		
		int eventTime = 0;
		// The array is indexed with two columns, so its Length divided by two is the row count.
		for (int i=0; i < GameManager.instance.currentSpawnList.Length/2; i++) {
			eventTime += GameManager.instance.currentSpawnList [i, 0];
			if (GameManager.instance.currentSpawnList [i, 1] < 0) {
				// Icon x is the bar centre plus half its width, minus the width times eventTime /
				// levelTotalTime. A fraction of 0 lands on the right edge and a fraction of 1 on
				// the left edge, so later events sit further left.
				Transform icon = (Transform) Instantiate (PrefabManager.instance.timerIcon, new Vector3 (newTimer.position.x + timer.localScale.x * 0.5f - timer.localScale.x * (eventTime / GameManager.instance.levelTotalTime), newTimer.position.y + 0.015f, newTimer.position.z), Quaternion.identity);
				icon.parent = newTimer;
				icon.gameObject.layer = (int)layerTypes.UI;
				timerEventIcons.Add (icon);
			}
		}
	}

	/// <summary>
	/// Fills endlessNumber[slot, d] with the mesh for digit d in each slot. The child NumberN goes
	/// to slot N. As SetEndlessNumber writes them, slot 5 is the seconds ones digit, slot 4 the
	/// seconds tens, slot 3 the minutes ones, slot 2 the minutes tens, slot 1 the hours ones and
	/// slot 0 the hours tens.
	/// </summary>
	private void CreateEndlessTimer () {
		Transform timer = (Transform) Instantiate (PrefabManager.instance.endlessTimer, new Vector2 (timerPos.x, levelTopBar.position.y + (timerPos.y - 0.115f)), Quaternion.identity);
		timer.Find ("UIEndlessTimerMesh").renderer.sharedMaterial = PrefabManager.instance.guiMaterialOpaque;
		timer.parent = levelTopBar;
		
		for (int i=0; i < 10; i++) {
			endlessNumber [5, i] = timer.Find ("Number5/UIFoodNumber" + i + "Mesh");
		}
		for (int i=0; i < 10; i++) {
			endlessNumber [4, i] = timer.Find ("Number4/UIFoodNumber" + i + "Mesh");
		}
		for (int i=0; i < 10; i++) {
			endlessNumber [3, i] = timer.Find ("Number3/UIFoodNumber" + i + "Mesh");
		}
		for (int i=0; i < 10; i++) {
			endlessNumber [2, i] = timer.Find ("Number2/UIFoodNumber" + i + "Mesh");
		}
		for (int i=0; i < 10; i++) {
			endlessNumber [1, i] = timer.Find ("Number1/UIFoodNumber" + i + "Mesh");
		}
		for (int i=0; i < 10; i++) {
			endlessNumber [0, i] = timer.Find ("Number0/UIFoodNumber" + i + "Mesh");
		}

		// The Jack children are mapped in reverse: Jack0 fills slot 3, which SetJackNumber always
		// shows and uses as the ones digit, and Jack3 fills slot 0, the thousands.
		for (int i=0; i < 10; i++) {
			jackNumber [3, i] = timer.Find ("Jack0/UIFoodNumber" + i + "Mesh");
		}
		for (int i=0; i < 10; i++) {
			jackNumber [2, i] = timer.Find ("Jack1/UIFoodNumber" + i + "Mesh");
		}
		for (int i=0; i < 10; i++) {
			jackNumber [1, i] = timer.Find ("Jack2/UIFoodNumber" + i + "Mesh");
		}
		for (int i=0; i < 10; i++) {
			jackNumber [0, i] = timer.Find ("Jack3/UIFoodNumber" + i + "Mesh");
		}
	}
	
	private void RunTimer () {
		GameManager.instance.levelTime = 0;
		// Speed 0 stops the idle animation from advancing on its own. RunTime instead scrubs it by
		// setting normalizedTime once per tick.
		timer.parent.animation ["idle"].speed = 0;
		// The first tick comes after one second, then one tick follows every second.
		InvokeRepeating ("RunTime", 1, 1);
	}
	
	/// <summary>
	/// The bar position is set from levelTime before it is incremented, so the first tick shows 0.
	/// Once levelTime reaches levelTotalTime, or the game leaves the running state, the invoke
	/// cancels itself and nothing outside has to stop it.
	/// </summary>
	public void RunTime () {
		if (GameManager.instance.gameState == gameStates.running && GameManager.instance.levelTime < GameManager.instance.levelTotalTime) {
			timer.parent.animation ["idle"].normalizedTime = Mathf.Clamp ((GameManager.instance.levelTime / GameManager.instance.levelTotalTime), 0, 1);
			timer.parent.animation.Play ("idle");
			GameManager.instance.levelTime++;
		} else
			CancelInvoke ("RunTime");
	}
	
	private void RunEndlessTimer () {
		GameManager.instance.endlessTimer = 0;
		InvokeRepeating ("RunEndlessTime", 1, 1);
	}
	
	/// <summary>
	/// Advances both endlessTimer, which feeds the clock and the highscore check in DefeatUI, and
	/// levelTime. TimeSpan(0, 0, s) splits the seconds into parts; for example 3725 becomes 1 hour,
	/// 2 minutes and 5 seconds.
	/// </summary>
	public void RunEndlessTime () {
		if (GameManager.instance.gameState == gameStates.running) {
			GameManager.instance.endlessTimer++;
			GameManager.instance.levelTime++;
			endlessTimeSpan = new TimeSpan (0, 0, GameManager.instance.endlessTimer);
			if (endlessTimeSpan.Hours < 99) {
				SetEndlessNumber (endlessTimeSpan);
			}
		} else
			CancelInvoke ("RunEndlessTime");
	}
	
	/// <summary>
	/// Each pair writes both digits when the value has two digits or when the ones slot currently
	/// shows a non-zero digit. The second test makes a wrap reset the tens slot. Trace from 0:59 to
	/// 1:00: Seconds is 0, but slot 5 still holds 9, so both digits are written and slot 4 goes
	/// from 5 to 0. From 1:00 to 1:01 slot 5 holds 0, so only slot 5 is set to 1.
	/// </summary>
	private void SetEndlessNumber (TimeSpan time) {
		if (time.Seconds >= 10 || endlessTimeArray [5] != 0) {
			endlessTimeArray [5] = GetDigit (time.Seconds, 1);
			ChangeEndlessNumber (5);
			endlessTimeArray [4] = GetDigit (time.Seconds, 2);
			ChangeEndlessNumber (4);
		} else {
			endlessTimeArray [5] = time.Seconds;
			ChangeEndlessNumber (5);
		}
		
		if (time.Minutes >= 10 || endlessTimeArray [3] != 0) {
			endlessTimeArray [3] = GetDigit (time.Minutes, 1);
			ChangeEndlessNumber (3);
			endlessTimeArray [2] = GetDigit (time.Minutes, 2);
			ChangeEndlessNumber (2);
		} else if (time.Minutes > 0) {
			endlessTimeArray [3] = time.Minutes;
			ChangeEndlessNumber (3);
		}
		
		if (time.Hours >= 10 || endlessTimeArray [1] != 0) {
			endlessTimeArray [1] = GetDigit (time.Hours, 1);
			ChangeEndlessNumber (1);
			endlessTimeArray [0] = GetDigit (time.Hours, 2);
			ChangeEndlessNumber (0);
		} else if (time.Hours > 0) {
			endlessTimeArray [1] = time.Hours;
			ChangeEndlessNumber (1);
		}
	}
	
	/// <summary>
	/// oldEndlessTimeArray must always name the mesh that is visible in each slot. The old mesh is
	/// hidden and the new one shown, and slot values must stay within 0 to 9 because they index the
	/// ten meshes.
	/// </summary>
	private void ChangeEndlessNumber (int digitSlot) {
		if (endlessTimeArray [digitSlot] != oldEndlessTimeArray [digitSlot]) {
			endlessNumber [digitSlot, oldEndlessTimeArray [digitSlot]].gameObject.layer = (int)layerTypes.hidden;
			endlessNumber [digitSlot, endlessTimeArray [digitSlot]].gameObject.layer = (int)layerTypes.UI;
			oldEndlessTimeArray [digitSlot] = endlessTimeArray [digitSlot];
		}
	}
	
	/// <summary>
	/// Returns the given decimal digit, counted from 1 at the ones place. For example GetDigit(47,
	/// 1) = 47 / 1 % 10 = 7, and GetDigit(47, 2) = 47 / 10 % 10 = 4.
	/// </summary>
	private static int GetDigit (int number, int digit) {
		return number / (int) Math.Pow (10, digit - 1) % 10;
	}
	
	internal void SetJackNumber (int amount) {
		// Only four digit slots exist, so any count above 9999 leaves the display frozen at its
		// last value.
		if (amount <= 9999) {
			// Slot 3 is always refreshed. Slots 2, 1 and 0 are shown only from 10, 100 and 1000
			// upward, so the code treats slot 3 as the ones digit and slot 0 as the thousands.
			jackArray = ToDigitArray (amount, 4);

			ChangeJackNumber (3);
			if (amount >= 10)
				ChangeJackNumber (2);
			else if (jackNumber [2, oldJackArray [2]].gameObject.layer != (int)layerTypes.hidden) {
				jackNumber [2, oldJackArray [2]].gameObject.layer = (int)layerTypes.hidden;
				oldJackArray [2] = 0;
			}
			if (amount >= 100)
				ChangeJackNumber (1);
			else if (jackNumber [1, oldJackArray [1]].gameObject.layer != (int)layerTypes.hidden) {
				jackNumber [1, oldJackArray [1]].gameObject.layer = (int)layerTypes.hidden;
				oldJackArray [1] = 0;
			}
			if (amount >= 1000)
				ChangeJackNumber (0);
			else if (jackNumber [0, oldJackArray [0]].gameObject.layer != (int)layerTypes.hidden) {
				jackNumber [0, oldJackArray [0]].gameObject.layer = (int)layerTypes.hidden;
				oldJackArray [0] = 0;
			}
		}
	}

	/// <summary>
	/// The oldJackArray == 0 test covers a slot that was hidden and reset to 0. When that slot must
	/// now show the digit 0, for example slot 2 at an amount of 100, the values match even though
	/// nothing is visible. Without the test the slot would stay blank; with it, mesh 0 is hidden
	/// and then shown again, which leaves it visible.
	/// </summary>
	private void ChangeJackNumber (int digitSlot) {
		if (jackArray.Length > digitSlot) {
			if (jackArray [digitSlot] != oldJackArray [digitSlot] || oldJackArray [digitSlot] == 0) {
				jackNumber [digitSlot, oldJackArray [digitSlot]].gameObject.layer = (int)layerTypes.hidden;
				jackNumber [digitSlot, jackArray [digitSlot]].gameObject.layer = (int)layerTypes.UI;
				oldJackArray [digitSlot] = jackArray [digitSlot];
			}
		}
	}
	
	/// <summary>
	/// Selects a save slot, resets the map position and the last-level flags, and clears the loaded
	/// data. It then closes the save-slot window if needed and loads the map menu.
	/// </summary>
	internal IEnumerator SetSaveSlot (int slot) {

		DataManager.saveSlot = slot;
		
		DataManager.oldMapPos = new Vector3(0, 0, 0);
		
		DataManager.lastLevelVictory = true;
		DataManager.playedALevel = false;
		DataManager.playedALevelNum = 0;
		
		DataManager.instance.ClearData ();
		
		// The window counts as open while its y is below 10. The load waits until the close
		// coroutine has finished.
		if (PrefabManager.instance.saveSlotWindow.position.y < 10f) {
			yield return StartCoroutine (ToggleSmallWindow (PrefabManager.instance.saveSlotWindow));
		}

		// The scene load is started on GameManager, so it runs as a coroutine of that object
		// rather than of this one.
		GameManager.instance.StartCoroutine (GameManager.instance.LoadScene ("MapMenu"));
		
		yield break;
	}
	
	/// <summary>
	/// The scheduled tooltip invokes are cancelled before anything is hidden, so they cannot show a
	/// tooltip again afterwards. Each banner is set to hidden only if it is not hidden already; the
	/// victory button is hidden whenever it exists.
	/// </summary>
	private void HideElements () {
		GameManager.instance.CancelInvoke ("TooltipTrunkLeft");
		GameManager.instance.CancelInvoke ("TooltipTrunkRight");
		GameManager.instance.CancelInvoke ("TooltipFightLeft");
		GameManager.instance.CancelInvoke ("TooltipFightRight");
		HideTooltip ();
		if (PrefabManager.instance.manyApproaching.gameObject.layer != (int)layerTypes.hidden) {
			GameManager.SetLayer (PrefabManager.instance.manyApproaching, (int)layerTypes.hidden);
		}
		if (PrefabManager.instance.finalWave.gameObject.layer != (int)layerTypes.hidden) {
			GameManager.SetLayer (PrefabManager.instance.finalWave, (int)layerTypes.hidden);
		}
		if (PrefabManager.instance.tooltipTrunkLeft.gameObject.layer != (int)layerTypes.hidden) {
			GameManager.SetLayer (PrefabManager.instance.tooltipTrunkLeft, (int)layerTypes.hidden);
		}
		if (PrefabManager.instance.tooltipTrunkRight.gameObject.layer != (int)layerTypes.hidden) {
			GameManager.SetLayer (PrefabManager.instance.tooltipTrunkRight, (int)layerTypes.hidden);
		}
		if (PrefabManager.instance.tooltipFightLeft.gameObject.layer != (int)layerTypes.hidden) {
			GameManager.SetLayer (PrefabManager.instance.tooltipFightLeft, (int)layerTypes.hidden);
		}
		if (PrefabManager.instance.tooltipFightRight.gameObject.layer != (int)layerTypes.hidden) {
			GameManager.SetLayer (PrefabManager.instance.tooltipFightRight, (int)layerTypes.hidden);
		}
		if (PrefabManager.instance.victoryButton != null) {
			GameManager.SetLayer (PrefabManager.instance.victoryButton.transform, (int)layerTypes.hidden);
		}
	}
	
	/// <summary>
	/// Stops the fade-timer animation on every selected unit or action button that is inactive and
	/// has a fade timer.
	/// </summary>
	private void StopFadeTimerButtons () {
		foreach (KeyValuePair <int, ButtonController> unitButton in selectedUnitButtonTable) {
			if (!unitButton.Value.buttonActive && unitButton.Value.fadeTimer != null) {
				unitButton.Value.fadeTimer.animation.Stop ();
			}
		}
		foreach (KeyValuePair <int, ButtonController> actionButton in selectedActionButtonTable) {
			if (!actionButton.Value.buttonActive && actionButton.Value.fadeTimer != null) {
				actionButton.Value.fadeTimer.animation.Stop ();
			}
		}
	}
	
	/// <summary>
	/// Runs the whole defeat sequence. It ends the level, stores stats and saves, freezes the
	/// player and the NPCs, then hides the bars, fades the screen, reveals the defeat window row by
	/// row and builds the continue bar.
	/// </summary>
	internal IEnumerator DefeatUI () {
		// The value 26 is also given below to the defeat window's parent and to each continue-bar
		// button.
		buttonLayer = 26;
		
		DataManager.lastLevelVictory = false;
		DataManager.playedALevel = true;

		GameManager.instance.StopCoroutine ("BalanceSpawnCheck");
		// Setting finished makes RunTime and RunEndlessTime cancel themselves on their next tick.
		GameManager.instance.gameState = gameStates.finished;
		HideElements ();
		StopAllButtonInvokes ();
		StopFadeTimerButtons ();
		bool endlessHighscore = false;
		
		// The in-level touch handler matching the swipe setting is stopped, and plain DetectTouch
		// takes over for the menu buttons.
		if (DataManager.swipeControl) {
			StopCoroutine ("DetectTouchLevelSwipe");
		} else {
			StopCoroutine ("DetectTouchLevel");
		}
		StartCoroutine ("DetectTouch");
		
		if (PrefabManager.instance.tooltipArrow != null && PrefabManager.instance.tooltipArrow.gameObject.layer != (int)layerTypes.hidden) {
			GameManager.SetLayer (PrefabManager.instance.tooltipArrow, (int)layerTypes.hidden);
		}
		
		// The acorn and kill totals are added to the global stats for every level before the
		// per-level branch.
		DataManager.acornAC += GameManager.instance.acornLevelCollected;
		DataManager.enemiesKilled += GameManager.instance.enemiesKilled;
		DataManager.levelDataList [GameManager.level] ["defeat"]++;
		// Level 0 is handled as the endless run. Its defeat is recorded with lastLevelVictory set
		// back to true, percent set to 100 and status set to 1. The highscore only changes when
		// the time is strictly greater, so a tie is not flagged.
		if (GameManager.level == 0) {
			DataManager.levelDataList [0] ["leaf"] += GameManager.instance.leafLevelCollected;
			DataManager.levelDataList [0] ["percent"] = 100;
			DataManager.lastLevelVictory = true;
			DataManager.playedALevelNum ++;
			if (GameManager.instance.endlessTimer > DataManager.endlessTimeScore) {
				DataManager.endlessTimeScore = GameManager.instance.endlessTimer;
				endlessHighscore = true;
			}
			DataManager.levelDataList [0] ["status"] = 1;
			DataManager.levelDataList [0] ["killed"] += GameManager.instance.enemiesKilled;
			
			for (int i = 0; i < DataManager.inventoryList.Length; i++) {
				// Each index is checked against all three arrays before use. An item is queued for
				// the reveal when some were collected, it was never bought and its tooltip has not
				// been seen. That queue later decides which continue button is built.
				if (GameManager.instance.survivalItemCollect.Length > i && GameManager.instance.survivalItemCollect [i] > 0 && DataManager.inventoryData.Length > i) {
					DataManager.inventoryData [i] ["amount"] += GameManager.instance.survivalItemCollect [i];
					if (DataManager.inventoryData [i] ["buy"] == 0 && DataManager.inventoryTooltip.Length > i && DataManager.inventoryTooltip [i] == 0) {
						inventoryToolTipShow.Add (DataManager.inventoryList [i]);
					}
				}
			}
		} else if (DataManager.levelDataList [GameManager.level] ["status"] == 0 && GameManager.instance.enemiesKilled > DataManager.levelDataList [GameManager.level] ["killed"]) {
			DataManager.levelDataList [GameManager.level] ["killed"] = GameManager.instance.enemiesKilled;
		}

		for (int i = 0; i < GameManager.instance.levelTreeList.Count; i++) {
			GameManager.instance.treeControllerTable [GameManager.instance.levelTreeList [i]].CancelInvoke ();
		}
		
		AudioManager.instance.MuteLoopingSound (true);
		AudioManager.instance.PlayCollection (audioTypes.jackCheer);
		if (DataManager.settings ["music"] == 1) {
			AudioManager.instance.StartCoroutine (AudioManager.instance.MusicFadeOut ());
		}
		
		PlayerController.instance.movable = false;
		PlayerController.instance.xSpeed = 0;
		PlayerController.instance.thisRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
		
		// A dead player keeps its current state. Otherwise its coroutines and invokes are stopped,
		// its bananas are hidden, and it settles into hang on a rope or idle elsewhere.
		if (PlayerController.instance.actionState != NpcController.actionStates.dead) {
			PlayerController.instance.StopAllCoroutines ();
			PlayerController.instance.CancelInvoke ();
			if (PlayerController.instance.bananaController.Count > 0) {
				for (int i=0; i < PlayerController.instance.bananaController.Count; i++) {
					PlayerController.instance.bananaController [i].thisTransform.gameObject.layer = (int)layerTypes.hidden;
				}
			}
			if (PlayerController.instance.groundContact == PlayerController.groundContacts.rope) {
				PlayerController.instance.thisMesh.animation.CrossFade ("hang", 0.2f);
			} else {
				PlayerController.instance.thisMesh.animation.CrossFade ("idle", 0.2f);
			}
		}

		// Every unit switches to runAway. Every living enemy switches to cheer, except parachute
		// enemies that are still above their ground y, which are skipped.
		if (GameManager.instance.objectListTable.ContainsKey ((int)objectKinds.unit)) {
			foreach (KeyValuePair <int, List <Transform>> objectListTypes in GameManager.instance.objectListTable[(int)objectKinds.unit]) {
				for (int j=0; j < objectListTypes.Value.Count; j++) {
					GameManager.instance.npcControllerTable [objectListTypes.Value [j]].NewActionState (NpcController.actionStates.runAway);
				}
			}
		}
		if (GameManager.instance.objectListTable.ContainsKey ((int)objectKinds.enemy)) {
			foreach (KeyValuePair <int, List <Transform>> objectListTypes in GameManager.instance.objectListTable[(int)objectKinds.enemy]) {
				for (int j=0; j < objectListTypes.Value.Count; j++) {
					npcController = GameManager.instance.npcControllerTable [objectListTypes.Value [j]];
					if (npcController.actionState != NpcController.actionStates.dead) {
						if (npcController.objectType == objectTypes.jackParachute) {
							if (npcController.objectType == objectTypes.jackParachute && !(npcController.thisTransform.position.y <= npcController.enemyController.thisGroundPosY)) {
								continue;
							}
						}
						npcController.NewActionState (NpcController.actionStates.cheer);
					}
				}
			}
		}
		// Data is saved and the score is posted before the first wait.
		DataManager.instance.SaveData ();
		if (GameManager.level == 0) {
			ScoreManager.instance.EndlessPostScore ();
		} else {
			ScoreManager.instance.DefeatPostScore ();
		}

		yield return new WaitForSeconds (1f);
		
		if (levelBottomBar != null) {
			levelBottomBar.animation.Play ("BottomBarHide");
		}
		levelTopBar.animation.Play ("TopBarHide");
		
		yield return new WaitForSeconds (2f);
		// All GameManager coroutines are stopped, and then CustomUpdate alone is started again.
		GameManager.instance.StopAllCoroutines ();
		GameManager.instance.StartCoroutine (GameManager.instance.CustomUpdate ());
		
		AudioManager.instance.PlayCollection (audioTypes.defeat);
		
		// The stats are written only after the fade to screen has finished.
		yield return StartCoroutine (ToggleFadeScreen (true));
		
		PrefabManager.instance.jacksWhackedAmountText.text = "" + GameManager.instance.enemiesKilled;
		if (GameManager.level == 0) {
			PrefabManager.instance.acornAwardText.text = "" + GameManager.instance.leafLevelCollected;
		} else {
			PrefabManager.instance.collectedAmountText.text = "" + GameManager.instance.acornLevelCollected;
			PrefabManager.instance.acornAwardText.text = "" + GameManager.instance.leafLevelAward;
		}
		// The shift is relative to the text's current position, so every run of this code moves it
		// down another 0.25.
		PrefabManager.instance.acornAwardText.transform.localPosition = new Vector3 (PrefabManager.instance.acornAwardText.transform.localPosition.x, PrefabManager.instance.acornAwardText.transform.localPosition.y - 0.25f, PrefabManager.instance.acornAwardText.transform.localPosition.z);

		if (GameManager.level == 0) {
			// TimeSpan's default text is hours:minutes:seconds; for example 3725 seconds shows as
			// 01:02:05.
			PrefabManager.instance.timeAmountText.text = "" + new TimeSpan (0, 0, GameManager.instance.endlessTimer);
			if (endlessHighscore) {
				PrefabManager.instance.timeTitleText.text = TextManager.GetText ("new highscore");
			}
			PrefabManager.instance.jacksWhackedAmountText.transform.parent.localPosition = new Vector3 (PrefabManager.instance.jacksWhackedAmountText.transform.parent.localPosition.x, -0.2f, PrefabManager.instance.jacksWhackedAmountText.transform.parent.localPosition.z);
			PrefabManager.instance.jacksWhackedAmountText.transform.localPosition = new Vector3 (PrefabManager.instance.jacksWhackedAmountText.transform.localPosition.x - 0.11f, PrefabManager.instance.jacksWhackedAmountText.transform.localPosition.y, PrefabManager.instance.jacksWhackedAmountText.transform.localPosition.z);
			PrefabManager.instance.jacksWhackedAmountText.characterSize = 0.11f;
		}
		
		yield return new WaitForSeconds (0.1f);

		PrefabManager.instance.defeatWindow.animation.Play ("WindowPopUp");
		GameManager.SetLayer (PrefabManager.instance.defeatWindow, (int)layerTypes.UI);
		PrefabManager.instance.defeatWindow.parent.gameObject.layer = 26;
		
		yield return new WaitForSeconds (0.5f);
		
		if (DataManager.settings ["music"] == 1) {
			AudioManager.instance.StartMusic ();
			AudioManager.instance.StartCoroutine (AudioManager.instance.MusicFadeIn ());
		}

		// The rows appear one at a time, each with a collect sound. The endless run shows time and
		// kills; other levels show collected acorns, kills and trees saved.
		if (GameManager.level == 0) {
			GameManager.SetLayer (PrefabManager.instance.timeAmountText.transform.parent, (int)layerTypes.UI);
			AudioManager.instance.PlayCollection (audioTypes.playerCollect);
			// skipAwardDisplay only removes the pauses; every row and sound still appears.
			if (!skipAwardDisplay) {
				yield return new WaitForSeconds (0.4f);
			}
			GameManager.SetLayer (PrefabManager.instance.jacksWhackedAmountText.transform.parent, (int)layerTypes.UI);
			AudioManager.instance.PlayCollection (audioTypes.playerCollect);
			if (!skipAwardDisplay) {
				yield return new WaitForSeconds (0.4f);
			}
		} else {
			GameManager.SetLayer (PrefabManager.instance.collectedAmountText.transform.parent, (int)layerTypes.UI);
			AudioManager.instance.PlayCollection (audioTypes.playerCollect);
			if (!skipAwardDisplay) {
				yield return new WaitForSeconds (0.4f);
			}
			GameManager.SetLayer (PrefabManager.instance.jacksWhackedAmountText.transform.parent, (int)layerTypes.UI);
			AudioManager.instance.PlayCollection (audioTypes.playerCollect);
			if (!skipAwardDisplay) {
				yield return new WaitForSeconds (0.4f);
			}
			GameManager.SetLayer (PrefabManager.instance.treesSavedAmountText.transform.parent, (int)layerTypes.UI);
			AudioManager.instance.PlayCollection (audioTypes.playerCollect);
			if (!skipAwardDisplay) {
				yield return new WaitForSeconds (0.4f);
			}
		}
		PrefabManager.instance.acornAwardText.gameObject.layer = (int)layerTypes.UI;
		AudioManager.instance.PlayCollection (audioTypes.playerCollect);
		if (!skipAwardDisplay) {
			yield return new WaitForSeconds (0.5f);
		}
		
		GameManager.instance.StopAllCoroutines ();
		TrackManager.Track (trackEventNames.defeat);

		levelContinueBar = (Transform) Instantiate (PrefabManager.instance.levelContinueBar, new Vector3 (0f, -7, -3), Quaternion.identity);
		// In the endless run with queued items, the bar only gets a continue button, whose type is
		// continueInventoryTooltip. In every other case it gets quit and retry.
		if (GameManager.level == 0 && inventoryToolTipShow.Count > 0) {
			Transform continueButton = CreateGuiButton (buttonTypes.continueInventoryTooltip, TextManager.GetText ("continue"), new Vector3 (levelContinueBar.localPosition.x + 0.2f, levelContinueBar.position.y, levelContinueBar.position.z - 2.5f), thisTransform);
			continueButton.gameObject.layer = 26;
			continueButton.parent = levelContinueBar;
		} else {
			Transform menuButton = CreateGuiButton (buttonTypes.pauseMapMenu, TextManager.GetText ("quit"), new Vector3 (levelContinueBar.localPosition.x - 1.28f, levelContinueBar.position.y, levelContinueBar.position.z - 2.5f), thisTransform);
			menuButton.gameObject.layer = 26;
			menuButton.parent = levelContinueBar;
			Transform retryButton = CreateGuiButton (buttonTypes.levelRetry, TextManager.GetText ("retry"), new Vector3 (levelContinueBar.localPosition.x + 1.78f, levelContinueBar.position.y, levelContinueBar.position.z - 2.5f), thisTransform);
			retryButton.gameObject.layer = 26;
			retryButton.parent = levelContinueBar;
		}
		levelContinueBar.animation.Play ("LevelContinueBarShow");
		yield break;
	}
	
	/// <summary>
	/// Runs only while both the defeat window and the continue bar exist. It hides the bar, lays
	/// out one slide per queued item, reveals the slides one by one and marks each item's tooltip
	/// as seen. It then rebuilds the bar with quit and retry.
	/// </summary>
	internal IEnumerator ShowInventoryTooltip () {

		if (PrefabManager.instance.defeatWindow != null && levelContinueBar != null) {
			levelContinueBar.animation.Play ("LevelContinueBarHide");
			
			yield return new WaitForSeconds (0.5f);
			
			GameObject slideContainer = new GameObject();
			Transform[] itemSlides = new Transform [inventoryToolTipShow.Count];
			// Slides are placed 3.8 apart, starting at 0.3, or at 0 when more than three items are
			// queued. A null slide does not move the next x position forward.
			float xPos = 0.3f;
			if (inventoryToolTipShow.Count > 3) {
				xPos = 0f;
			}
			for (int i = 0; i < inventoryToolTipShow.Count; i++) {
				itemSlides [i] = CreateSUnlockItem (inventoryToolTipShow [i], xPos);
				if (itemSlides[i] != null) {
					itemSlides[i].parent = slideContainer.transform;
					xPos += 3.8f;
				}
			}
			float scale = 1f;
			if (inventoryToolTipShow.Count > 5) {
				scale = 0.64f;
			} else if (inventoryToolTipShow.Count > 4) {
				scale = 0.75f;
			} else if (inventoryToolTipShow.Count > 3) {
				scale = 0.9f;
			}
			if (scale != 1) {
				slideContainer.transform.localScale = new Vector3 (scale, scale, 1);
			}
			// The container is shifted to centre the row. With four items the scale is 0.9 and the
			// shift is (1.9 - 7.6) * 0.9 = -5.13. Slides at 0, 3.8, 7.6 and 11.4, scaled to 0,
			// 3.42, 6.84 and 10.26, end up at -5.13, -1.71, 1.71 and 5.13.
			slideContainer.transform.localPosition = new Vector3 ((1.9f - inventoryToolTipShow.Count * 1.9f) * scale, 0, 0);
			GameManager.SetLayer (PrefabManager.instance.defeatWindow.parent, (int)layerTypes.hidden);
			for (int i = 0; i < itemSlides.Length; i++) {
				itemSlides [i].gameObject.SetActive (true);
				AudioManager.instance.PlayCollection (audioTypes.foodDrop, CameraController.instance.audioListener.transform.position);
				// There is a 0.4 second pause between slides, but none after the last one.
				if (itemSlides.Length > i + 1) {
					yield return new WaitForSeconds (0.4f);
				}
				// The seen flag is written at the item's index in inventoryList, and one save
				// after the loop stores all of them.
				DataManager.inventoryTooltip [GameManager.IndexOfInt (DataManager.inventoryList, inventoryToolTipShow [i])] = 1;
			}
			DataManager.instance.SaveData ();

			// The children already on the bar, such as the continue button, are hidden before quit
			// and retry are added at the same offsets that DefeatUI uses.
			foreach (Transform child in levelContinueBar) {
				GameManager.SetLayer (child, (int)layerTypes.hidden);
			}
			Transform menuButton = CreateGuiButton (buttonTypes.pauseMapMenu, TextManager.GetText ("quit"), new Vector3 (levelContinueBar.localPosition.x - 1.28f, levelContinueBar.position.y, levelContinueBar.position.z - 2.5f), thisTransform);
			menuButton.gameObject.layer = 26;
			menuButton.parent = levelContinueBar;
			Transform retryButton = CreateGuiButton (buttonTypes.levelRetry, TextManager.GetText ("retry"), new Vector3 (levelContinueBar.localPosition.x + 1.78f, levelContinueBar.position.y, levelContinueBar.position.z - 2.5f), thisTransform);
			retryButton.gameObject.layer = 26;
			retryButton.parent = levelContinueBar;

			yield return new WaitForSeconds (0.5f);
			
			levelContinueBar.animation.Play ("LevelContinueBarShow");
		}
	}
	
	/// <summary>
	/// Waits a whole number of seconds, then starts VictoryUI on this component.
	/// </summary>
	internal IEnumerator VictoryUIdelayed (int sec) {
		yield return new WaitForSeconds (sec);
		
		StartCoroutine (VictoryUI ());
		
		yield break;
	}
}
