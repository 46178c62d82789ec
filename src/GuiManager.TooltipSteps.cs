/*
 * Runs one numbered tutorial or hint step as a coroutine: it first brings the shared tooltip
 * objects onto layer 26 (or, if a tooltip is already showing, waits, clears its arrow, hand and
 * text), then fills in the step's text and runs that step's case in the switch. Many gameplay
 * steps wait for player input by adding a one-shot anonymous method to a PlayerController
 * procedure delegate. That method reassigns the delegate to the plain movement method, which
 * removes itself, and often starts the next step with NewTooltip. This gives chains such as 0, 1,
 * 30, 31 and 14, 17, 18. Several steps pause the game with Time.timeScale = 0 until a hook or
 * another coroutine sets it back. Case 5 saves the camera x that case 6 later returns to. When the
 * switch finishes, the step's entry in DataManager.tooltipStatus is set to 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GuiManager : MonoBehaviour {
	/// <summary>
	/// Coroutine for tooltip step n, where n indexes both DataManager.tooltipText and
	/// DataManager.tooltipStatus. Steps with no case of their own use the default branch: a 4 s
	/// wait, then HideTooltip. The finished mark is written only if the coroutine runs to its end.
	/// If it is stopped during one of its waits, tooltipStatus[n] keeps its earlier value.
	/// </summary>
	public IEnumerator ShowTooltip (int n) {
		//if tutorial opened no camera offset needed, so get back to start position 
		if(cameraHOffset != 0 || cameraVOffset != 0){
			// Only x is changed and y is kept. For example, cameraHOffset = 1 puts the head at x =
			// -7.38 and the text at -6.19, shifting both left by the same amount so they stay in
			// line.
			PrefabManager.instance.tooltipHead.localPosition = new Vector2(-6.38f - cameraHOffset, PrefabManager.instance.tooltipHead.localPosition.y);
			PrefabManager.instance.tooltipText.transform.localPosition = new Vector2(-5.19f - cameraHOffset, PrefabManager.instance.tooltipText.transform.localPosition.y);
		}
		//if tutorial is not activated:  
		if(PrefabManager.instance.tooltipBG.gameObject.layer == (int)layerTypes.hidden){
			//bring up ToolTip - display layers change (cause tt - is also used for Levelresults & powerUp info popups, so only display layer change)
			if(PrefabManager.instance.tooltipText != null) GameManager.SetLayer(PrefabManager.instance.tooltipText.transform, 26);
			// The background is moved only when its layer equals layerTypes.hidden, so a tooltip
			// that is already up is never re-layered here. The head's cap layout is also decided
			// only in this branch.
			if(PrefabManager.instance.tooltipBG != null) GameManager.SetLayer(PrefabManager.instance.tooltipBG, 26);
			if(PrefabManager.instance.tooltipHead != null){
				GameManager.SetLayer(PrefabManager.instance.tooltipHead, 26);
				// The cap layout applies only on the map menu. In other scenes the head keeps
				// whatever y it already has.
				if(GameManager.instance.gameScene == gameScenes.mapMenu){
					// The row for playerCap is found by looking up its index in unlockList and
					// reading that row of unlockDataList. If its "amount" is above zero and a cap
					// object exists, the head drops to y 0.2 and the cap goes onto the UI layer.
					// Otherwise the head is put back to y 0.35, but only if it is not already
					// there.
					if(DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.playerCap)]["amount"] > 0 && PrefabManager.instance.tooltipCap != null) {
						PrefabManager.instance.tooltipHead.localPosition = new Vector3(PrefabManager.instance.tooltipHead.localPosition.x, 0.2f, PrefabManager.instance.tooltipHead.localPosition.z);
						PrefabManager.instance.tooltipCap.gameObject.layer = (int)layerTypes.UI;
					}else if(PrefabManager.instance.tooltipHead.localPosition.y != 0.35f){
						PrefabManager.instance.tooltipHead.localPosition = new Vector3(PrefabManager.instance.tooltipHead.localPosition.x, 0.35f, PrefabManager.instance.tooltipHead.localPosition.z);
					}
				}
			}
		}else{
			//if tutorial popups still display
			if(PrefabManager.instance.tooltipBG != null) GameManager.SetLayer(PrefabManager.instance.tooltipBG, 26);
			//hide tooltip-extra's
			//delay
			if(n != 6)yield return new WaitForSeconds(1f);
			// This branch runs when a tooltip is still showing. It waits 1 s (except for step 6,
			// which starts straight away), then hides the arrow and hand and empties the text so
			// nothing from the old step is left over.
			if(PrefabManager.instance.tooltipArrow != null) GameManager.SetLayer(PrefabManager.instance.tooltipArrow, (int)layerTypes.hidden);
			if(PrefabManager.instance.tooltipHandGesture != null) GameManager.SetLayer(PrefabManager.instance.tooltipHandGesture, (int)layerTypes.hidden);
			if(PrefabManager.instance.tooltipText != null) PrefabManager.instance.tooltipText.text = string.Empty;
			//small delay
			yield return new WaitForSeconds(0.1f);
		}
		// The text is set only when the array has an entry for n. With no entry, the label keeps
		// its old text, or stays empty if it was cleared above.
		if(PrefabManager.instance.tooltipText != null && DataManager.tooltipText.Length > n) PrefabManager.instance.tooltipText.text = DataManager.tooltipText[n];
		
		// Some cases below read PrefabManager objects such as tooltipArrow, tooltipBG,
		// tooltipText.transform.parent and the map buttons without a null check. Those objects
		// must exist before such a step is shown.
		switch(n){
			//start movement(bottom)
		case 0:
			//gesture animation
			if(PrefabManager.instance.tooltipHandGesture != null){
				//bottom
				PrefabManager.instance.tooltipHandGesture.animation.Play("swipeRight");
				GameManager.SetLayer(PrefabManager.instance.tooltipHandGesture, 26);
			}
			//animation delay
			yield return new WaitForSeconds(0.2f);
			// This is a one-shot hook. The += adds the anonymous method to the delegate, and when
			// it runs, its last line reassigns the field to MoveRight alone, which drops the hook.
			// The first right move therefore hides the tooltip and turns off playerRightAllowed,
			// and later moves run only MoveRight.
			PlayerController.instance.moveRightProcedure += delegate() {		//moveRight procedure
				playerRightAllowed = false;
				HideTooltip();
				PlayerController.instance.moveRightProcedure = PlayerController.instance.MoveRight;
			};
			// When the player stops after that first move, step 1 is queued. This hook also
			// restores the plain MoveStop, so it fires only once.
			PlayerController.instance.moveStopProcedure += delegate() {		//moveStop procedure
				instance.NewTooltip(1, false);
				PlayerController.instance.moveStopProcedure = PlayerController.instance.MoveStop;
			};
			// The allowed flag, movable and the running state are set only after the hooks are
			// added. The first move the player can make therefore already goes through them.
			playerRightAllowed = true;
			//clear stop functions
			PlayerController.instance.movable = true;
			GameManager.instance.gameState = gameStates.running;
			break;
		case 1:
			//gesture animation
			if(PrefabManager.instance.tooltipHandGesture != null){
				//bottom
				PrefabManager.instance.tooltipHandGesture.animation.Play("swipeLeft");
				GameManager.SetLayer(PrefabManager.instance.tooltipHandGesture, 26);
			}
			//animation delay
			yield return new WaitForSeconds(0.2f);
			// This is the same one-shot pattern as step 0, but for the left move. It also closes
			// playerLeftAllowed so no further left moves are allowed.
			PlayerController.instance.moveLeftProcedure += delegate() {		//moveLeft procedure
				playerLeftAllowed = false;
				HideTooltip();
				PlayerController.instance.moveLeftProcedure = PlayerController.instance.MoveLeft;
			};
			// The current tree-contact delegate is saved before the += so that it can be put back
			// exactly once the condition below is met.
			Procedure oldTreeProcedure = PlayerController.instance.contactTreeProcedure;	//save oldProcedure
			PlayerController.instance.contactTreeProcedure += delegate() {	//tree contact procedure
				// The hook fires on every tree contact but acts only when the tree touched is
				// levelTreeList[1] and the player's rigidbody is to its left. Contacts with other
				// trees, or from the right side, leave the hook in place.
				if(PlayerController.instance.treeGround != null && PlayerController.instance.treeGround == GameManager.instance.levelTreeList[1]){
					if(PlayerController.instance.thisRigidbody.position.x < PlayerController.instance.treeGround.position.x){
						PlayerController.instance.contactTreeProcedure = oldTreeProcedure;			//reset contactTree procedure
						NewTooltip(30, true);
					}
				}
			};
			playerLeftAllowed = true;
			break;
		case 30:
			//gesture animation
			if(PrefabManager.instance.tooltipHandGesture != null){
				//bottom
				PrefabManager.instance.tooltipHandGesture.position = new Vector2(PrefabManager.instance.tooltipHandGesture.position.x, PrefabManager.instance.tooltipHandGesture.position.y + 0.1f);
				// The hand is first moved up 0.1 from where it currently is, so each run of this
				// step shifts it again. Any running animation is stopped before the "tap" clip
				// starts through PlayAnimation and Animate.
				PrefabManager.instance.tooltipHandGesture.animation.Stop();
				PlayAnimation(PrefabManager.instance.tooltipHandGesture.animation["tap"]);
				StartCoroutine(Animate());
				GameManager.SetLayer(PrefabManager.instance.tooltipHandGesture, 26);
			}
			// The game is frozen by timeScale 0 at the end of this case. The stop hook unfreezes
			// it, hides the tooltip and chains into step 31.
			PlayerController.instance.moveStopProcedure += delegate() {		//moveStop procedure
				playerStopAllowed = false;
				Time.timeScale = 1f;
				HideTooltip();
				NewTooltip(31, true);
				PlayerController.instance.moveStopProcedure = PlayerController.instance.MoveStop;
			};
			playerStopAllowed = true;
			// From here on, WaitForSeconds calls, which count scaled time, will not finish until
			// something sets timeScale back above zero.
			Time.timeScale = 0f;
			break;
		case 31:
			//gesture animation
			if(PrefabManager.instance.tooltipHandGesture != null){
				//bottom
				PrefabManager.instance.tooltipHandGesture.position = new Vector2(PrefabManager.instance.tooltipHandGesture.position.x + 3f, PrefabManager.instance.tooltipHandGesture.position.y);
				PrefabManager.instance.tooltipHandGesture.animation.Play(("tap"));
				GameManager.SetLayer(PrefabManager.instance.tooltipHandGesture, 26);
			}
			//animation delay
			yield return new WaitForSeconds(0.2f);
			// The first turn closes playerDirectionAllowed, hides the tooltip and starts
			// VictoryUIdelayed(1). This ends the 0, 1, 30, 31 chain.
			PlayerController.instance.moveTurnProcedure += delegate() {	//moveTurn procedure
				playerDirectionAllowed = false;
				HideTooltip();
				StartCoroutine(VictoryUIdelayed(1));
				PlayerController.instance.moveTurnProcedure = PlayerController.instance.MoveTurn;
			};
			playerDirectionAllowed = true;
			break;
		case 33:
			//gesture animation
			if(PrefabManager.instance.tooltipHandGesture != null){
				//bottom
				PrefabManager.instance.tooltipHandGesture.animation.Play(("swipeRight"));
				GameManager.SetLayer(PrefabManager.instance.tooltipHandGesture, 26);
			}
			yield return new WaitForSeconds(0.1f);
			// Only index 2 of tooltipStatus is set back to 0 here. Step 33's own entry is still
			// set to 2 when this coroutine ends.
			DataManager.tooltipStatus[2] = 0;	//reset attackWarning stats
			// Step 9 sets attackRange to 0 and step 29's left hook sets it to 8. This step uses
			// 7.9.
			PlayerController.instance.attackRange = 7.9f;
			PlayerController.instance.moveRightProcedure += delegate() {		//moveRight procedure
				playerRightAllowed = false;
				HideTooltip();
				// SpawnEnemies is started on GameManager, so it belongs to that object and
				// stopping GuiManager's coroutines does not stop it.
				GameManager.instance.StartCoroutine(GameManager.instance.SpawnEnemies());
				PlayerController.instance.moveRightProcedure = PlayerController.instance.MoveRight;
			};
			playerRightAllowed = true;
			PlayerController.instance.movable = true;
			GameManager.instance.gameState = gameStates.running;
			break;
		case 2:
			// Step 2 plays the arrow mesh's idle loop and pauses the game. No hook or wait in this
			// case sets timeScale back to 1.
			if(PrefabManager.instance.tooltipArrowMesh != null) {
				PlayAnimation(PrefabManager.instance.tooltipArrowMesh.animation["idle"]);
				StartCoroutine(Animate());
			}
			//pause the game 
			Time.timeScale = 0f;
			//reposition the arrow, and make it visible
			if(PrefabManager.instance.tooltipArrow != null && PlayerController.instance.coconutBoostController != null){
			    // A 180 degree turn about z flips the arrow. It is then placed 1.7 units left of
			    // the coconut boost controller, at the same height. This happens only when both
			    // the arrow and that controller exist.
			    PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
				PrefabManager.instance.tooltipArrow.localPosition = new Vector2(PlayerController.instance.coconutBoostController.thisTransform.position.x - 1.7f, PlayerController.instance.coconutBoostController.thisTransform.position.y);
				GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
			}
		    break;
		case 9:
			//gesture animation
			if(PrefabManager.instance.tooltipHandGesture != null){
				// Unlike steps 0, 1 and 31, this case starts Animate by its string name. Step 29
				// and the hooks can then stop it by name, since StopCoroutine with a string only
				// stops coroutines that were started with that string.
				PlayAnimation(PrefabManager.instance.tooltipHandGesture.animation["swipeRight"]);
				StartCoroutine("Animate");
				GameManager.SetLayer(PrefabManager.instance.tooltipHandGesture, 26);
			}
			// The game stays frozen until the first right move. That move restores timeScale 1,
			// hides the tooltip and removes this hook. playerRightAllowed is not closed here; step
			// 29 closes it.
			PlayerController.instance.moveRightProcedure += delegate() {		//moveRight procedure
				Time.timeScale = 1f;
				HideTooltip();
				PlayerController.instance.moveRightProcedure = PlayerController.instance.MoveRight;
			};
			playerRightAllowed = true;
			// Setting attackRange to 0 during this step is undone by step 29's left hook, which
			// sets it to 8.
			PlayerController.instance.attackRange = 0f;
			Time.timeScale = 0f;
			break;
		case 29:
			playerRightAllowed = false;
			// Calling moveStopProcedure directly runs everything currently attached to it,
			// including any one-shot stop hook still waiting, before the new hooks below are
			// added.
			PlayerController.instance.moveStopProcedure();
			//gesture animation
			if(PrefabManager.instance.tooltipHandGesture != null){
				// The right-swipe Animate is stopped by name before the left swipe starts, so only
				// one named Animate loop is running at a time.
				StopCoroutine ("Animate");
				StopAnimation(PrefabManager.instance.tooltipHandGesture.animation["swipeRight"]);
				PlayAnimation(PrefabManager.instance.tooltipHandGesture.animation["swipeLeft"]);				
				StartCoroutine ("Animate");
				//bottom
				GameManager.SetLayer(PrefabManager.instance.tooltipHandGesture, 26);
			}
			// When the player moves left, the game resumes, attackRange becomes 8, left moves
			// close and the hand animation stops. This hook reads tooltipHandGesture without
			// checking it for null.
			PlayerController.instance.moveLeftProcedure += delegate() {		//moveLeft procedure
				Time.timeScale = 1f;
				PlayerController.instance.attackRange = 8f;
				playerLeftAllowed = false;
				HideTooltip();
				StopCoroutine ("Animate");
				StopAnimation(PrefabManager.instance.tooltipHandGesture.animation["swipeLeft"]);
				PlayerController.instance.moveLeftProcedure = PlayerController.instance.MoveLeft;
			};
			// The stop that follows the left move queues step 11, continuing 9, 29, 11.
			PlayerController.instance.moveStopProcedure += delegate() {		//moveStop procedure
				NewTooltip(11, true);
				PlayerController.instance.moveStopProcedure = PlayerController.instance.MoveStop;
			};
			playerLeftAllowed = true;
			// The game is frozen again until the left hook restores timeScale. playerLeftAllowed
			// has just been opened so that the left move can get through.
			Time.timeScale = 0f;
			break;
		case 11:
			//gesture animation
			if(PrefabManager.instance.tooltipHandGesture != null){
				//bottom
				PrefabManager.instance.tooltipHandGesture.position = new Vector2(PrefabManager.instance.tooltipHandGesture.position.x + 1f, PrefabManager.instance.tooltipHandGesture.position.y + 0.1f);
				PlayAnimation(PrefabManager.instance.tooltipHandGesture.animation["tap"]);
				StopCoroutine(("Animate"));
				StartCoroutine(("Animate"));
				GameManager.SetLayer(PrefabManager.instance.tooltipHandGesture, 26);
			}
			Time.timeScale = 0f;
			// The game stays paused until the first turn. That turn resumes time, closes
			// playerDirectionAllowed, hides the tooltip and removes the hook.
			PlayerController.instance.moveTurnProcedure += delegate() {	//moveTurn procedure
				Time.timeScale = 1f;
				playerDirectionAllowed = false;
				HideTooltip();
				PlayerController.instance.moveTurnProcedure = PlayerController.instance.MoveTurn;
			};
			playerDirectionAllowed = true;
			break;
		case 3:
			//clear stop functions
			//gesture animation
			if(PrefabManager.instance.tooltipHandGesture != null){
				//bottom
				PrefabManager.instance.tooltipHandGesture.animation.Play(("swipeRight"));
				GameManager.SetLayer(PrefabManager.instance.tooltipHandGesture, 26);
			}
			//animation delay
			yield return new WaitForSeconds(0.1f);
			// This is a plain one-shot right-move hook. It only hides the tooltip and starts
			// nothing further.
			PlayerController.instance.moveRightProcedure += delegate() {		//moveRight procedure
				playerRightAllowed = false;
				HideTooltip();
				PlayerController.instance.moveRightProcedure = PlayerController.instance.MoveRight;
			};
			playerRightAllowed = true;
			PlayerController.instance.movable = true;
			GameManager.instance.gameState = gameStates.running;
			break;
		case 5:
			//bring player to rest
			playerRightAllowed = false;
			// The player is stopped by calling the stop delegate directly, and right moves are
			// shut off first so the player can't start moving again while the camera pans.
			PlayerController.instance.moveStopProcedure();
			yield return new WaitForSeconds(0.2f);
			//move level into view 
			CameraController.instance.StopCoroutine("FollowTarget");
			CameraController.instance.oldCameraXPos = CameraController.instance.thisTransform.position.x;
			// Yielding the started coroutine makes this step wait until MoveToSmooth has finished.
			// The arrow below appears only after the pan ends.
			yield return (CameraController.instance.StartCoroutine(CameraController.instance.MoveToSmooth(CameraController.instance.leftBorder)));
			//show furthour tt
			PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(90, Vector3.forward);
			// The arrow is turned 90 degrees and placed at a fixed local spot moved by both camera
			// offsets. For example, with cameraHOffset 0.5 and cameraVOffset 0.2 it lands at
			// (-7.01, -3.1).
			PrefabManager.instance.tooltipArrow.localPosition = new Vector2(-6.51f - cameraHOffset, -2.9f - cameraVOffset);
			GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
			break;
		case 6:
			//spawn monkey 
			GameManager.instance.StartCoroutine(GameManager.instance.SpawnEnemies());
			//spawn food
			for(int i = 0; i < GameManager.instance.levelTreeList.Count; i++){
				// Each level tree gets SpawnFood repeated, first after 2 s and then every 6 s.
				// InvokeRepeating is per call, so running this step twice would schedule each tree
				// twice.
				GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[i]].InvokeRepeating("SpawnFood", 2f, 6f);
			}
			yield return new WaitForSeconds(1f);
			//move level back into view 
			yield return (CameraController.instance.StartCoroutine(CameraController.instance.MoveToSmooth(CameraController.instance.oldCameraXPos)));
			CameraController.instance.StartCoroutine("FollowTarget");
			//clear stop functions
			PlayerController.instance.movable = true;
			// All four input flags are opened together, so from here on nothing is held back by
			// the tutorial.
			playerRightAllowed = true;
			playerLeftAllowed = true;
			playerStopAllowed = true;
			playerDirectionAllowed = true;
			//show tooltip for 3 (check finished)
			yield return new WaitForSeconds(3f);
			// Step 6 ends with a 3 s display that counts only while timeScale is above zero.
			HideTooltip();
			break;
		case 20:
			//upgradeAttentionThing
			tooltipUpgrade = (Transform)Instantiate(PrefabManager.instance.tooltipUpgrade, new Vector3(PrefabManager.instance.mapUpgradeButton.transform.position.x - 0.1f, PrefabManager.instance.mapUpgradeButton.transform.position.y + 1.7f, 0), Quaternion.identity);		
			// The marker is placed 0.1 left of and 1.7 above the upgrade button. It is parented to
			// the bottom bar so it moves with that bar, and it is kept in tooltipUpgrade so step
			// 26 can hide it.
			tooltipUpgrade.parent = PrefabManager.instance.mapMenuBottomBar;
			break;
		case 26:
			// The marker is hidden by layer, not destroyed, so tooltipUpgrade still refers to it
			// afterwards.
			if(tooltipUpgrade != null) GameManager.SetLayer(tooltipUpgrade, (int)layerTypes.hidden);
			//wait for shop to be in proper position
			if(PrefabManager.instance.mapShopButton.transform.position.y < -4f) yield return new WaitForSeconds(0.3f);
			//arrow thing
			if(PrefabManager.instance.tooltipArrow != null) {
				PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(90, Vector3.forward);
				// The world position is used here, not the local one: 0.1 left of and 1.55 above
				// the shop button.
				PrefabManager.instance.tooltipArrow.position = new Vector2(PrefabManager.instance.mapShopButton.transform.position.x - 0.1f, PrefabManager.instance.mapShopButton.transform.position.y + 1.55f);
				GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
			}
			break;
		case 28:
			//unlockAttentionThing
			//set buttonActive and color
			if(PrefabManager.instance.buyUnlockMapButton != null) {
				// If the buy-unlock button is off, it is turned on and given guiMaterial so it
				// shows as active. An active button is left untouched.
				if(!PrefabManager.instance.buyUnlockMapButton.buttonActive) {
					PrefabManager.instance.buyUnlockMapButton.buttonActive = true;
					PrefabManager.instance.buyUnlockMapButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
				}
				//wait for shop to be in proper position
				if(PrefabManager.instance.buyUnlockMapButton.transform.position.y < -4.5f) yield return new WaitForSeconds(0.25f);
				//arrow thing
				if(PrefabManager.instance.tooltipArrow != null) {
					PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(90, Vector3.forward);
					// The arrow is centred on the button's x, 1.3 above it.
					PrefabManager.instance.tooltipArrow.position = new Vector2(PrefabManager.instance.buyUnlockMapButton.transform.position.x, PrefabManager.instance.buyUnlockMapButton.transform.position.y + 1.3f);
					GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
				}
			}
			break;
		case 34:
			//Juice label
			if(PrefabManager.instance.toolTipAnimal != null && PrefabManager.instance.toolTipItem != null) {
				//animal
				if(DataManager.language != languages.en) PrefabManager.instance.toolTipAnimal.text = TextManager.GetText("animals") + "!";
				// The layer is set on the label's grandparent, so the whole group the label sits
				// in is shown or hidden together.
				GameManager.SetLayer(PrefabManager.instance.toolTipAnimal.transform.parent.parent, (int)layerTypes.UI);
				//item
				if(DataManager.language != languages.en) PrefabManager.instance.toolTipItem.text = TextManager.GetText("items") + "!";
				GameManager.SetLayer(PrefabManager.instance.toolTipItem.transform.parent.parent, (int)layerTypes.UI);
				
				// Both labels are shown at once and hidden together after 4 s.
				yield return new WaitForSeconds(4f);
				//Hide
				GameManager.SetLayer(PrefabManager.instance.toolTipAnimal.transform.parent.parent, (int)layerTypes.hidden);
				GameManager.SetLayer(PrefabManager.instance.toolTipItem.transform.parent.parent, (int)layerTypes.hidden);
			}
				// This runs whether or not the two labels exist. The tooltip is always hidden, and
				// map tutorial step 4 is always requested.
				HideTooltip();
				//bring up next tt
				MapTutorialTooltip(4);
			break;
		case 35:
			//achievement button - available, cause of COINS tutorial
			//attentionThing
			//set buttonActive and color
			if(PrefabManager.instance.mapAchievementButton != null) {
				// Turning the achievement button on works the same way as for the buy-unlock
				// button in step 28.
				if(!PrefabManager.instance.mapAchievementButton.buttonActive) {
					PrefabManager.instance.mapAchievementButton.buttonActive = true;
					PrefabManager.instance.mapAchievementButton.thisMesh.renderer.sharedMaterial = PrefabManager.instance.guiMaterial;
				}
				//wait for shop to be in proper position
				if(PrefabManager.instance.mapAchievementButton.transform.position.y < -4.5f) yield return new WaitForSeconds(0.25f);
				//arrow thing
				if(PrefabManager.instance.tooltipArrow != null) {
					PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(90, Vector3.forward);
					PrefabManager.instance.tooltipArrow.position = new Vector2(PrefabManager.instance.mapAchievementButton.transform.position.x, PrefabManager.instance.mapAchievementButton.transform.position.y + 1.3f);
					GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
				}
			}
			break;
		case 7:
			//show continue button
			PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(90, Vector3.forward);
			// Here the horizontal offset is subtracted and the vertical one is also subtracted.
			// For example, with cameraHOffset 1 and cameraVOffset 0.5 the arrow sits at (-7.51,
			// -3.5).
			PrefabManager.instance.tooltipArrow.localPosition = new Vector2(-6.51f - cameraHOffset, -3f - cameraVOffset);
            GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
			yield return new WaitForSeconds(4f);
			HideTooltip();
			break;
		case 8:
			PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
			// The arrow is not rotated (0 degrees) and is placed near the top. The vertical offset
			// is added here rather than subtracted, so with cameraVOffset 0.5 the y becomes 3.37.
			PrefabManager.instance.tooltipArrow.localPosition = new Vector2(-5.53f - cameraHOffset, 2.87f + cameraVOffset);
			GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
			yield return new WaitForSeconds(4f);
			HideTooltip();
			break;
		case 10:
			PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
			// This step uses a fixed 3D local position with no camera offsets and puts the arrow
			// on layer 0, not 26.
			PrefabManager.instance.tooltipArrow.localPosition = new Vector3(0.29f, 0.96f, -0.55f);
			GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 0);
			yield return new WaitForSeconds(4f);
			HideTooltip();
			break;
		case 12:
			// The tooltip's parent is centred at x 0 and moved 4.44 down. Its z is set to 0.2 less
			// than the fade screen's z.
			PrefabManager.instance.tooltipText.transform.parent.position = new Vector3(0, PrefabManager.instance.tooltipText.transform.parent.position.y - 4.44f, PrefabManager.instance.fadeScreen.position.z - 0.2f);
			yield return new WaitForSeconds(0.5f);
			//set the preload done mark
			PrefabManager.instance.tooltipButtonController.nextTooltip = 13;
			//bring up the BG
			GameManager.SetLayer(PrefabManager.instance.tooltipBG, (int)layerTypes.UI);
			//wait for 4 sec
			yield return new WaitForSeconds(4f);
			// The continue bar's show clip plays after the 4 s wait and before the tooltip is
			// hidden. levelContinueBar must not be null at that point.
			levelContinueBar.animation.Play("LevelContinueBarShow");
			HideTooltip();
			break;
		case 13:
			// The parent moves 3 units up from where it is now. Step 12 moves it 4.44 down.
			PrefabManager.instance.tooltipBG.parent.position = new Vector3(0, PrefabManager.instance.tooltipBG.parent.position.y + 3f, PrefabManager.instance.tooltipBG.parent.position.z);
			//wait for 5 sec
			yield return new WaitForSeconds(5f);
			HideTooltip();
			break;
		case 14:
			yield return new WaitForSeconds(0.5f);
			//set the preload done mark
			PrefabManager.instance.tooltipButtonController.nextTooltip = 17;
			//bring up the BG
			GameManager.SetLayer(PrefabManager.instance.tooltipBG, (int)layerTypes.UI);
			//wait for 4 sec
			yield return new WaitForSeconds(4f);
			NewTooltip(17, false);
			break;
		case 15:
			PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
			// This layout moves the arrow, text, background and head to fixed local spots, with
			// the camera offsets subtracted from x and added to y. For example, with cameraHOffset
			// 1 the head is at x 1.5. Step 16 uses the same layout.
			PrefabManager.instance.tooltipArrow.localPosition = new Vector2(0.2f - cameraHOffset, 2.39f + cameraVOffset);
			PrefabManager.instance.tooltipText.transform.localPosition = new Vector2(3.75f - cameraHOffset, 2.33f + cameraVOffset);
			PrefabManager.instance.tooltipBG.localPosition = new Vector2(21.35f - cameraHOffset, 1.81f + cameraVOffset);
			PrefabManager.instance.tooltipHead.localPosition = new Vector2(2.5f - cameraHOffset, 2.4f + cameraVOffset);
			GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
			yield return new WaitForSeconds(1f);
			break;
		case 16:
			PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
			// This repeats step 15's layout exactly, including the 1 s wait at the end. Neither
			// step hides the tooltip.
			PrefabManager.instance.tooltipArrow.localPosition = new Vector2(0.2f - cameraHOffset, 2.39f + cameraVOffset);
			PrefabManager.instance.tooltipText.transform.localPosition = new Vector2(3.75f - cameraHOffset, 2.33f + cameraVOffset);
			PrefabManager.instance.tooltipBG.localPosition = new Vector2(21.35f - cameraHOffset, 1.81f + cameraVOffset);
			PrefabManager.instance.tooltipHead.localPosition = new Vector2(2.5f - cameraHOffset, 2.4f + cameraVOffset);
			GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
			yield return new WaitForSeconds(1f);
			break;
		case 17:
			yield return new WaitForSeconds(0.5f);
			//set the preload done mark
			PrefabManager.instance.tooltipButtonController.nextTooltip = 18;
			//bring up the BG
			GameManager.SetLayer(PrefabManager.instance.tooltipBG, (int)layerTypes.UI);
			//wait for 4 sec
			yield return new WaitForSeconds(4f);
			// This call is made after the 4 s wait. Step 18 then runs as its own coroutine, while
			// this one goes on to mark step 17 finished.
			NewTooltip(18, false);
			break;
		case 18:
			yield return new WaitForSeconds(0.5f);
			//set the preload done mark
			PrefabManager.instance.tooltipButtonController.nextTooltip = 100;			//wild number
			//bring up the BG
			GameManager.SetLayer(PrefabManager.instance.tooltipBG, (int)layerTypes.UI);
			//wait for 3 sec
			yield return new WaitForSeconds(3f);
			// The background goes to layer 26 after the 3 s wait, and then the "start here" marker
			// is created.
			GameManager.SetLayer(PrefabManager.instance.tooltipBG, 26);
			// The marker is placed 9.64 left of and 3.31 below the map, with z 0.2 less than the
			// map's. Making it a child of the map keeps it at that offset when the map moves.
			Transform tooltip = (Transform)Instantiate(PrefabManager.instance.tooltipStartHere, new Vector3(PrefabManager.instance.map.position.x - 9.64f, PrefabManager.instance.map.position.y - 3.31f, PrefabManager.instance.map.position.z - 0.2f), Quaternion.identity);
			tooltip.parent = PrefabManager.instance.map;
			break;
		case 21:
			// The parent moves 2.5 up from its current position, then the tooltip is hidden after
			// 4 s.
			PrefabManager.instance.tooltipBG.parent.position = new Vector3(0, PrefabManager.instance.tooltipBG.parent.position.y + 2.5f, PrefabManager.instance.tooltipBG.parent.position.z);
			//wait for 4 sec
			yield return new WaitForSeconds(4f);
			HideTooltip();
			break;
		case 22:
			//wait for 5 sec
			yield return new WaitForSeconds(5f);
			HideTooltip();
			break;
		case 23:
			// The y is set to an absolute value, not a relative one: -4.73 minus the vertical
			// camera offset. Step 23 neither waits nor hides.
			PrefabManager.instance.tooltipBG.parent.position = new Vector3(0, -4.73f - cameraVOffset, PrefabManager.instance.tooltipBG.parent.position.z);
			break;
		case 24:
			//attentionThing
			//wait for shop to be in proper position
			if(PrefabManager.instance.mapEndlessButton.transform.position.y < -4.5f) yield return new WaitForSeconds(0.25f);
			//arrow thing
			if(PrefabManager.instance.tooltipArrow != null) {
				PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(90, Vector3.forward);
				// The arrow points at the endless button, 0.44 left of it and 1.5 above it.
				PrefabManager.instance.tooltipArrow.position = new Vector2(PrefabManager.instance.mapEndlessButton.transform.position.x - 0.44f, PrefabManager.instance.mapEndlessButton.transform.position.y + 1.5f);
				GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
			}
			break;
		case 25:
			//upgradeAttentionThing
			tooltipUpgrade = (Transform)Instantiate(PrefabManager.instance.tooltipUpgrade, new Vector3(PrefabManager.instance.mapUpgradeButton.transform.position.x, PrefabManager.instance.mapUpgradeButton.transform.position.y + 1.7f, 0), Quaternion.identity);		
			tooltipUpgrade.parent = PrefabManager.instance.mapMenuBottomBar;
			//wait for 6 sec
			yield return new WaitForSeconds(6f);
			HideTooltip();
			break;
		case 27:
			//dailyWindow 
			//wait for window to be in proper position
			yield return new WaitForSeconds(1f);
			//arrow thing
			if(PrefabManager.instance.tooltipArrow != null) {
				PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(90, Vector3.forward);
				// The wait before this is fixed at 1 s and does not check the button's position.
				// The arrow is placed 0.05 left of and 1.65 above the daily window button, and it
				// stays for 7 s.
				PrefabManager.instance.tooltipArrow.position = new Vector2(PrefabManager.instance.dailyWindowButton.transform.position.x - 0.05f, PrefabManager.instance.dailyWindowButton.transform.position.y + 1.65f);
				GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);
			}
		    yield return new WaitForSeconds(7f);
			HideTooltip();
			break;

		case 36:
			// Both power-up texts are hidden before the tooltip is moved, each only if it exists.
			if(PrefabManager.instance.powerUpText1 != null) PrefabManager.instance.powerUpText1.gameObject.layer = (int)layerTypes.hidden;
			if(PrefabManager.instance.powerUpText2 != null) PrefabManager.instance.powerUpText2.gameObject.layer = (int)layerTypes.hidden;
			// The parent keeps its x and is placed 1.4 below borderTop, with z 0.2 less than the
			// fade screen's z.
			PrefabManager.instance.tooltipBG.parent.position = new Vector3(PrefabManager.instance.tooltipBG.parent.position.x, borderTop - 1.4f, PrefabManager.instance.fadeScreen.position.z - 0.2f);
			yield return new WaitForSeconds(6f);
			NewTooltip(37, false);
			break;
		case 37:
			// Step 37 has no actions of its own. Its text is still shown above, and its status is
			// still set to 2.
			break;
		case 38:
			if(PrefabManager.instance.tooltipArrow != null && actionBar != null) {
				PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
				// The arrow moves further left for each consume button. For example, 2 buttons
				// give 0.75 + 2 × 1.3 = 3.35 units left of the action bar, and 1.3 below it.
				PrefabManager.instance.tooltipArrow.position = new Vector2(actionBar.position.x - (0.75f + consumeButtons.Count * 1.3f), actionBar.position.y - 1.3f);
				GameManager.SetLayer(PrefabManager.instance.tooltipArrow, (int)layerTypes.UI);
				PlayAnimation(PrefabManager.instance.tooltipArrowMesh.animation["idle"]);
				StartCoroutine("Animate");
				//for pause
				StartCoroutine(CustomUnpause(5f));
				// timeScale becomes 0 only inside this block, so the 0.5 s wait below counts in
				// game time only while timeScale is above zero. CustomUnpause(5f) is started just
				// before the pause.
				Time.timeScale = 0f;
			}
			yield return new WaitForSeconds(0.5f);
			//show only once!
			StopCoroutine("Animate");
			StopAnimation(PrefabManager.instance.tooltipArrowMesh.animation["idle"]);
			HideTooltip();
			break;
		case 39:
			//bring up the tut CoinDonatorBubble
			if(timerEventIcons.Count > 0 && PrefabManager.instance.tooltipArrow != null) {
				PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(270, Vector3.forward);
				// The arrow is turned 270 degrees and placed 1 unit below the first timer event
				// icon. This happens only when at least one icon exists.
				PrefabManager.instance.tooltipArrow.position = new Vector2(timerEventIcons[0].position.x, timerEventIcons[0].position.y - 1f);
				GameManager.SetLayer(PrefabManager.instance.tooltipArrow, (int)layerTypes.UI);
				PlayAnimation(PrefabManager.instance.tooltipArrowMesh.animation["idle"]);
				StartCoroutine("Animate");
				//for pause
				StartCoroutine (CustomUnpause (5f));
				Time.timeScale = 0f;
			}
			yield return new WaitForSeconds(0.5f);
			//show only once!
			StopCoroutine("Animate");
			StopAnimation(PrefabManager.instance.tooltipArrowMesh.animation["idle"]);
			HideTooltip();
			break;
		default:
			// Every step number without its own case shows its text for 4 s and is then hidden.
			yield return new WaitForSeconds(4f);
			HideTooltip();
			break;
		}
		//set finished status
		DataManager.tooltipStatus[n] = 2;
	}
}
