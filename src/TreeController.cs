/*
 * Runs one tree's life in a level: it places banana food on its free slots, takes damage from NPC
 * attackers and shows it on an hp bar and a shrinking trunk, and finally breaks or falls. Awake
 * builds the slot positions and the hp bar, and Start applies the health bonus and fills the
 * slots. TakeDamage drives the hp bar, trunk and death steps. Dead then releases attached ropes,
 * clears the food and tells neighbouring trees in GameManager.levelTreeList that their rope is
 * gone. A tree tagged "homeTree" breaks in place and starts the defeat UI; any other tree plays a
 * fall animation instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreeController : MonoBehaviour {

	#region varables
	private CollectController collectController;

	/// <summary>
	/// Idle is the only state in which SpawnFood works. Fall and dead both block hp bar updates,
	/// further damage handling and a second Dead call.
	/// </summary>
	public enum actionStates {idle,fall,dead};
	public actionStates actionState;
	
	private float hpPercent;
	/// <summary>
	/// Start copies the boosted health into maxHealth, so the inspector value is only a base.
	/// </summary>
	public float health=200;
	public float maxHealth=200;
	
	#region joint varables
	public FixedJoint leftJoint;
	public FixedJoint rightJoint;
	#endregion
	
	#region transform varables
	public Transform thisTransform;
	public Transform thisMesh;
	public Transform thisLeafFront;
	public Transform visibleRenderer;
	public Transform trunk;
	public Transform homeTreeLeafBack;
	public Transform homeTreeBranch;
	public Transform homeTreeBroken;
	#endregion
	
	#region tree trunk
	/// <summary>
	/// Trunk meshes in shrink order. ShrinkTrunk shows the entry at trunkLevel and hides the one
	/// before it.
	/// </summary>
	public Transform[] treeTrunk={};
	public int trunkLevel=0;
	/// <summary>
	/// Health percent thresholds, indexed by trunkLevel. A hit that brings health to or below the
	/// current entry shrinks the trunk one step.
	/// </summary>
	private int[] trunkHpList={95,75,55,35,15,0};
	#endregion
	
	#region hpbar
	private Transform hpBar;
	private Transform hpBarGreen;
	private Transform hpBarYellow;
	private Transform hpBarRed;
	private Transform hpBarFrame;
	private Transform hpBarSlider;
	#endregion
	
	#region spawn Food varables
	/// <summary>
	/// Free food positions. Awake fills it, spawning removes entries, and AddFoodSlot returns them.
	/// </summary>
	internal List<Vector3> foodSlotList = new List<Vector3>();
	/// <summary>
	/// Positions waiting for their one second delay before going back into foodSlotList.
	/// </summary>
	internal List<Vector3> foodSlotAdd = new List<Vector3>();
	/// <summary>
	/// Bananas currently spawned on this tree, so Shake and RemoveAllFood can reach them.
	/// </summary>
	internal List<CollectController> foodControllers = new List<CollectController>();
	private int randomFoodSlot;
	private Vector3 foodPos;
	#endregion

	
	/// <summary>
	/// These two flags are only cleared, by a neighbouring tree's NotifyRopeChange when that tree
	/// falls.
	/// </summary>
	internal bool haveRightRope=true;
	internal bool haveLeftRope=true;

	#endregion
	#region start/awake
	public void Awake(){
		OwnAwake();
	}
	private void OwnAwake(){
		if(thisTransform==null){
			thisTransform=transform;
		}
		// Slot positions sit at fixed heights and are offset from the tree's x. A home tree gets
		// three slots and its own hp bar offset; other trees get four.
		if(thisTransform.tag=="homeTree"){
			foodSlotList.Add(new Vector3(thisTransform.position.x-0.2f,6.1f,0));
			foodSlotList.Add(new Vector3(thisTransform.position.x+0.6f,6.1f,0));
			foodSlotList.Add(new Vector3(thisTransform.position.x+1.4f,5.75f,0));
			hpBar=Instantiate(PrefabManager.instance.hpBar,new Vector3(thisTransform.position.x-0.5f,thisTransform.position.y+0.8f,-5.1f),Quaternion.identity)as Transform;
		}else{
			foodSlotList.Add(new Vector3(thisTransform.position.x-1f,6f,0));
			foodSlotList.Add(new Vector3(thisTransform.position.x-0.3f,6.1f,0));
			foodSlotList.Add(new Vector3(thisTransform.position.x+0.35f,6.1f,0));
			foodSlotList.Add(new Vector3(thisTransform.position.x+1f,5.9f,0));
			
			// Parenting the joint to the leaf mesh makes it move with that mesh.
			leftJoint.transform.parent=thisLeafFront;
			
			// Layer 2 lets the fall clips override lower layer clips such as shake.
			thisMesh.animation["fallLeft"].layer=2;
			thisMesh.animation["fallRight"].layer=2;

			hpBar=Instantiate(PrefabManager.instance.hpBar,new Vector3(thisTransform.position.x+0.06f,thisTransform.position.y-0.11f,-5.1f),Quaternion.identity)as Transform;
		}
		hpBar.parent=thisTransform;
		hpBarGreen=hpBar.Find("HpBarGreenMesh").transform;
		hpBarYellow=hpBar.Find("HpBarYellowMesh").transform;
		hpBarRed=hpBar.Find("HpBarRedMesh").transform;
		hpBarFrame=hpBar.Find("HpBarFrameMesh").transform;
		
		// With speed 0 the idle clip never advances by itself. UpdateHpBar and UpdateHpBarEnd pick
		// a frame by setting normalizedTime, so each clip works as a static fill gauge.
		hpBarGreen.animation["idle"].speed=0;
		hpBarYellow.animation["idle"].speed=0;
		hpBarRed.animation["idle"].speed=0;

		rightJoint.transform.parent=thisLeafFront;
	}
	public void Start(){
		OwnStart();
	}
	private void OwnStart(){
			// The bonus must be applied before maxHealth is copied; otherwise the boosted tree
			// would start above 100%. Example: 200 becomes 220, and maxHealth is then 220.
			DBEffect();
			maxHealth=health;
			
			if(GameManager.level!=1 && thisTransform.tag!="homeTree"){
				// SpawnFoodInstant uses every slot and then clears the list, so these trees start
				// full of food.
				SpawnFoodInstant();
			}
	}
	private void DBEffect(){
		if(DataManager.dbFUnlock==4 || DataManager.dbTUnlock==4){
			health=health*1.1f;
		}
	}
	#endregion
	//---------------------------------------------------
	
	#region spawn food methods
	internal void AddFoodSlotDelayed(Vector3 pos){
		// Each Invoke later moves one entry, always the last one added. Positions queued within
		// one second therefore come back in reverse order, one per call.
		foodSlotAdd.Add(pos);
		Invoke("AddFoodSlot",1);
	}
	public void AddFoodSlot(){
		if(foodSlotAdd.Count>0){
			foodSlotList.Add(foodSlotAdd[foodSlotAdd.Count-1]);
			foodSlotAdd.RemoveAt(foodSlotAdd.Count-1);
		}
	}
	private void SpawnFoodInstant(){
		for(var i=0;i<foodSlotList.Count;i++){
			// Slot positions are used as world positions, and the banana is then parented to the
			// leaf mesh.
			Transform tempFoodTransform=GameManager.instance.AddObject((int)objectKinds.collect,(int)objectTypes.banana,foodSlotList[i]);
			if(tempFoodTransform){
				tempFoodTransform.parent=thisLeafFront;
				collectController=GameManager.instance.collectControllerTable[tempFoodTransform];
				collectController.treeController=this;
				collectController.BananaSpawn();
				foodControllers.Add(collectController);
			}
		}
		foodSlotList.Clear();
	}
	public void SpawnFood(){
		// Slots are only refilled while the tree is idle. Once it falls or dies, calls do nothing.
		if(foodSlotList.Count>0&&actionState==actionStates.idle){
			// The integer Random.Range excludes its upper bound, so any slot index can be picked.
			// The slot is removed before spawning, so it can't be used twice.
			randomFoodSlot=Random.Range(0,foodSlotList.Count);
			foodPos=foodSlotList[randomFoodSlot];
			foodSlotList.RemoveAt(randomFoodSlot);
			Transform tempFoodTransform=GameManager.instance.AddObject((int)objectKinds.collect,(int)objectTypes.banana,foodPos);
			if(tempFoodTransform){
				collectController=GameManager.instance.collectControllerTable[tempFoodTransform];
				foodControllers.Add(collectController);
				tempFoodTransform.parent=thisLeafFront;
				collectController.treeController=this;
				collectController.Invoke("BananaSpawn",0.01f);
			}	
		}
	}
	/// <summary>
	/// Four spawn attempts 0.1s apart, then tooltip 3. An attempt made when no slot is left does
	/// nothing.
	/// </summary>
	public IEnumerator SpawnFoodTutorial(){
				SpawnFood();
				yield return new WaitForSeconds(0.1f);
				SpawnFood();
				yield return new WaitForSeconds(0.1f);
				SpawnFood();
				yield return new WaitForSeconds(0.1f);
				SpawnFood();
				yield return new WaitForSeconds(0.1f);
				GuiManager.instance.NewTooltip(3,true);
	}
	private void RemoveAllFood(){
		for(var i=0;i<foodControllers.Count;i++){
			foodControllers[i].Remove();
		}
		// The list is replaced rather than cleared, after Remove has been called on each banana.
		foodControllers=new List<CollectController>();
	}
	#endregion
	
	#region hp bar methods
		private void UpdateHpBar(){
			if(actionState!=actionStates.dead&&actionState!=actionStates.fall){
				hpPercent=health/maxHealth;
				// At zero health nothing is drawn here; Dead hides the bar instead.
				if(hpPercent>0){
					
					CheckCurrentSlider();
			
					// The fill frame is the damage fraction. Example: health 50 of 200 gives
					// hpPercent 0.25, so CheckCurrentSlider picks yellow and normalizedTime is
					// 0.75.
					hpBarSlider.animation["idle"].normalizedTime=Mathf.Clamp(1-hpPercent,0,1);
					hpBarSlider.animation.Play("idle");
					if(hpBarFrame.gameObject.layer==(int)layerTypes.hidden){
						hpBarSlider.gameObject.layer=0;
						hpBarRed.gameObject.layer=0;
						hpBarFrame.gameObject.layer=0;
					}
					// The red bar catches up 0.4s later, so the lost part stays visible for a
					// moment.
					Invoke("UpdateHpBarEnd",0.4f);
					if(IsInvoking("HideHpBar")){
						CancelInvoke("HideHpBar");
					}
					// Each update restarts the ten second timer, so the bar hides only after ten
					// seconds without a hit.
					Invoke("HideHpBar",10);
				}
			}
		}
		private void CheckCurrentSlider(){
		// Below 40% the yellow bar is used; at 40% or more the green one is. The unused one goes
		// to layer 1. A slider still null becomes the one for its percent.
		if(hpPercent<0.4f && hpBarSlider!=hpBarYellow){
					hpBarGreen.gameObject.layer=(int)layerTypes.hidden;
					hpBarYellow.gameObject.layer=0;
					hpBarSlider=hpBarYellow;
				}else if(hpPercent>=0.4f && hpBarSlider!=hpBarGreen){
					hpBarYellow.gameObject.layer=(int)layerTypes.hidden;
					hpBarGreen.gameObject.layer=0;
					hpBarSlider=hpBarGreen;
				}
		}	
		/// <summary>
		/// Copies the hpPercent saved by the last UpdateHpBar onto the red bar.
		/// </summary>
		public void UpdateHpBarEnd(){
			if(actionState!=actionStates.dead){
				hpBarRed.animation["idle"].normalizedTime=Mathf.Clamp(1-hpPercent,0,1);
				hpBarRed.animation.Play("idle");
			}
		}
		public void HideHpBar(){
			GameManager.SetLayer(hpBar,(int)layerTypes.hidden);
		}
	#endregion
	
	#region generic methods

		internal void Shake(){
			thisMesh.animation.CrossFade("shake",0.1f);
			for(var i=0;i<foodControllers.Count;i++){
				foodControllers[i].Shake();
			}
		}
		internal void TakeDamage(NpcController attacker){
			// Health is clamped to 0..maxHealth, so a large hit leaves exactly 0 and the check
			// below can't skip.
			health=Mathf.Clamp(health-attacker.damage,0,maxHealth);
			GameManager.instance.FightCheck();
			if (actionState!=actionStates.fall&&actionState != actionStates.dead){
				
				// A hit that comes while the shake clip is still playing doesn't restart it.
				if(visibleRenderer.renderer.isVisible && !thisMesh.animation["shake"].enabled){
					 Shake(); 
				}
				UpdateHpBar();
				
				if(thisTransform.tag=="homeTree"){
					// The tooltip shows once every other tree of the level is counted as lost,
					// while the player is below x 4 and y 1.
					if(DataManager.settings["tooltip"]==1 && DataManager.tooltipStatus[10]==0 && GameManager.instance.treeLostAmount==DataManager.levelTreePos[GameManager.level].Length){
						if(PlayerController.instance.thisRigidbody.position.x<4){
							if(PlayerController.instance.thisRigidbody.position.y<1){
									GuiManager.instance.NewTooltip(10,false);
							}
						}
					}
				}else if (trunkLevel<=5 && ((health/maxHealth)*100)<=trunkHpList[trunkLevel]){
					ShrinkTrunk();
				}
				
				if(health<=0){
					Dead(true);
				}else if(!visibleRenderer.renderer.isVisible){
								if(this.thisTransform.position.x>PlayerController.instance.thisTransform.position.x){
									GameManager.instance.tooltipTrunkRightTimer=20;
									GameManager.instance.tooltipTrunkRightTransform=visibleRenderer;
								}else if(this.thisTransform.position.x<PlayerController.instance.thisTransform.position.x){
									GameManager.instance.tooltipTrunkLeftTimer=20;
									GameManager.instance.tooltipTrunkLeftTransform=visibleRenderer;
								}
				}
			}	
		}
		internal void ShrinkTrunk(){
			trunkLevel++;
			treeTrunk[trunkLevel].gameObject.layer=0;
			treeTrunk[trunkLevel-1].gameObject.layer=(int)layerTypes.hidden;

			if(trunkLevel==1){
				trunk.localScale=new Vector3(trunk.localScale.x-0.2f,trunk.localScale.y,trunk.localScale.z);
				trunk.position=new Vector3(trunk.position.x-0.1f,trunk.position.y,trunk.position.z);
			}else{
				trunk.localScale=new Vector3(trunk.localScale.x-0.4f,trunk.localScale.y,trunk.localScale.z);
				trunk.position=new Vector3(trunk.position.x-0.2f,trunk.position.y,trunk.position.z);
			}
		}
		
		internal void Dead(bool normalFall){
			if(actionState!=actionStates.dead && actionState!=actionStates.fall){
				// This clears every pending Invoke on this tree, such as HideHpBar,
				// UpdateHpBarEnd, AddFoodSlot and AnimationCulling. The AnimationCulling call
				// further down is scheduled afterwards, so it survives.
				CancelInvoke();
				trunk.localScale=new Vector3(0f,0f,0f);
				if(thisTransform.tag=="homeTree"){
					actionState=actionStates.dead;
					
						if(rightJoint.connectedBody!=null && rightJoint.connectedBody.transform.parent.gameObject.activeSelf){
								GameManager.instance.ropeControllerTable[rightJoint.connectedBody.transform.parent].DeactivateRope();
								// Besides deactivating the rope, the first joint in the rope's
								// ropeJoints is destroyed before the link is cleared.
								Destroy(GameManager.instance.ropeControllerTable[rightJoint.connectedBody.transform.parent].ropeJoints[0]);
								rightJoint.connectedBody=null;
						}
					
					thisTransform.collider.enabled=false;
					// When the player stands on this tree, the player's rigidbody mass and drag
					// are changed and a visible magnet is hidden.
					if(PlayerController.instance.treeGround==thisTransform){
						PlayerController.instance.thisRigidbody.mass=20;
						PlayerController.instance.thisRigidbody.drag=0;
						if(PlayerController.instance.magnet!=null && PlayerController.instance.magnet.gameObject.layer==0){
								GameManager.SetLayer(PlayerController.instance.magnet,(int)layerTypes.hidden);
						}
					}
					RemoveAllFood();
					GameManager.SetLayer(hpBar,(int)layerTypes.hidden);
					visibleRenderer.gameObject.layer=(int)layerTypes.hidden;
					homeTreeLeafBack.gameObject.layer=(int)layerTypes.hidden;
					homeTreeBranch.gameObject.layer=(int)layerTypes.hidden;
					homeTreeBroken.gameObject.layer=0;
					AudioManager.instance.PlayCollection(audioTypes.homeTreeBroken,thisTransform.position);
					StartCoroutine(GuiManager.instance.DefeatUI());
				}else{
					actionState=actionStates.fall;
					// This must run before the levelTreeList.Remove at the end, because it finds
					// the neighbouring trees by this tree's index in that list.
					NotifyRopeChange();
					if(IsInvoking("HideHpBar")){
						CancelInvoke("HideHpBar");
					}
					HideHpBar();
					if(leftJoint.connectedBody!=null && leftJoint.connectedBody.transform.parent.gameObject.activeSelf){
							GameManager.instance.ropeControllerTable[leftJoint.connectedBody.transform.parent].DeactivateRope();
							leftJoint.connectedBody=null;
					}
					if(rightJoint.connectedBody!=null && rightJoint.connectedBody.transform.parent.gameObject.activeSelf){
							GameManager.instance.ropeControllerTable[rightJoint.connectedBody.transform.parent].DeactivateRope();
							Destroy(GameManager.instance.ropeControllerTable[rightJoint.connectedBody.transform.parent].ropeJoints[0]);
							rightJoint.connectedBody=null;
					}

					AudioManager.instance.PlayCollection(audioTypes.treeFall,thisTransform.position);
					thisTransform.collider.enabled=false;
					leftJoint.transform.collider.enabled=false;
					rightJoint.transform.collider.enabled=false;
					thisMesh.animation.Stop();
					RemoveAllFood();
					// AlwaysAnimate lets the fall clip play even off screen. AnimationCulling
					// restores renderer-based culling two seconds later.
					thisMesh.animation.cullingType=AnimationCullingType.AlwaysAnimate;
					// Only a normal fall counts toward treeLostAmount, which the home tree tooltip
					// compares with the level's tree count. The other kind falls to the right
					// instead.
					if(normalFall){
						GameManager.instance.treeLostAmount++;
						thisMesh.animation.Play("fallLeft");
					}else{
						thisMesh.animation.Play("fallRight");	
					}
					thisMesh.localPosition=new Vector3(0,0,0.5f);
					Invoke("AnimationCulling",2);
					if(GameManager.level!=1){
						GameManager.instance.StartBananaSpawn();
					}
				}
				// Both branches remove the tree from the level list, so later neighbour lookups
				// skip it.
				GameManager.instance.levelTreeList.Remove(thisTransform);
			}
		}
		private void NotifyRopeChange(){
			// The tree after this one in levelTreeList loses its left rope, and the one before it
			// loses its right rope.
			var nextIndex = GameManager.instance.levelTreeList.IndexOf(thisTransform)+1;
			var previousIndex = GameManager.instance.levelTreeList.IndexOf(thisTransform)-1;
			if(GameManager.instance.levelTreeList.Count>nextIndex&&GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[nextIndex]]!=null){
				GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[nextIndex]].haveLeftRope=false;
			}
			if(previousIndex>=0 && GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[previousIndex]]!=null){
				GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[previousIndex]].haveRightRope=false;
			}
		}
		public void AnimationCulling(){
			thisMesh.animation.cullingType=AnimationCullingType.BasedOnRenderers;
		}
	#endregion
	
}
