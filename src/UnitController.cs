/*
 * Sets up a player unit when it is created and handles some of its in-level actions. In level
 * scenes, Awake reads the unit's health, damage, heal, boost and knockback values from DataManager
 * by level, then applies unlock talents and the DBEffect boosts. Only after that does it copy
 * health into maxHealth. Map and unlock menu scenes skip all of this. The rest is entry audio, a
 * raycast that collects items ahead of the unit, a timed panda sit loop, and a cheer-and-walk
 * coroutine used on unlock.
 */
using UnityEngine;
using System.Collections;

public class UnitController : NpcController {
	
	private RaycastHit collectHitInfo;
	
	#region awake
	public void Awake(){
		OwnAwake();
	}
	private void OwnAwake(){
		DefaultAwake();
		if(GameManager.instance.gameScene!=gameScenes.mapMenu && GameManager.instance.gameScene!=gameScenes.unlockMenu){
				if(unitController==null){
					unitController=this;
				}
				targetLayer=8192;
				if(GameManager.instance.gameScene==gameScenes.level){
					
					// Both ape forms use the ape's unit entry for health and unlock lookup. Damage
					// comes from the coconuts or the bamboo sticks action.
					int unlockType=(int)objectType;
					if(objectType==objectTypes.apeCoconut){
						unlockType=(int)objectTypes.ape;
						//health
							int unitIndex=GameManager.IndexOfInt(DataManager.unitList,(int)objectTypes.ape);
							int actionIndex=GameManager.IndexOfInt(DataManager.actionList,(int)objectTypes.coconuts);
							health=GameManager.CalculateUnitHp(DataManager.unitDataList[unitIndex]["lv"],DataManager.unitDataList[unitIndex]["hp"]);
						//damage 
							damage=(GameManager.CalculateUnitDamage(DataManager.unitDataList[unitIndex]["lv"],DataManager.unitDataList[unitIndex]["dmg"])+GameManager.CalculateUnitDamage(DataManager.actionDataList[actionIndex]["lv"],DataManager.actionDataList[actionIndex]["dmg"]-2))*0.35f;
					}else if(objectType==objectTypes.apeStick){
						unlockType=(int)objectTypes.ape;
						//health
							int unitIndex=GameManager.IndexOfInt(DataManager.unitList,(int)objectTypes.ape);
							int actionIndex=GameManager.IndexOfInt(DataManager.actionList,(int)objectTypes.bambooSticks);
							health=GameManager.CalculateUnitHp(DataManager.unitDataList[unitIndex]["lv"],DataManager.unitDataList[unitIndex]["hp"]);
						//damage 
							damage=(GameManager.CalculateUnitDamage(DataManager.unitDataList[unitIndex]["lv"],DataManager.unitDataList[unitIndex]["dmg"])+GameManager.CalculateUnitDamage(DataManager.actionDataList[actionIndex]["lv"],DataManager.actionDataList[actionIndex]["dmg"]-2))*0.35f;
						//knock
							knockBackPowerBase=20;
							// Level 1 gives 30; level 2 or more gives 50, since 75 is clamped
							// down; level 0 is raised to 30.
							knockBackChance=Mathf.Clamp(DataManager.actionDataList[actionIndex]["lv"]*25,30,50);
					}else{
						//health
							int unitIndex=GameManager.IndexOfInt(DataManager.unitList,(int)objectType);
							health=GameManager.CalculateUnitHp(DataManager.unitDataList[unitIndex]["lv"],DataManager.unitDataList[unitIndex]["hp"]);
						//damage 
							damage=GameManager.CalculateUnitDamage(DataManager.unitDataList[unitIndex]["lv"],DataManager.unitDataList[unitIndex]["dmg"]);
						//healPower
							healPower=GameManager.CalculateUnitDamage(DataManager.unitDataList[unitIndex]["lv"],DataManager.unitDataList[unitIndex]["healPower"]);
						//boostPower
							boostPower=Mathf.Clamp(DataManager.unitDataList[unitIndex]["lv"]*0.03f,0.1f,0.4f);
						//knock
							if(objectType==objectTypes.kangaroo || objectType==objectTypes.deer){
								knockBackPowerBase=20;
								knockBackChance=Mathf.Clamp(DataManager.unitDataList[unitIndex]["lv"]*25,30,50);
							}
					}
					//GORILLA NERF!
					if(objectType==objectTypes.gorilla){
							// Applied before the talents and DBEffect, so their multipliers work
							// on the reduced values.
							health=Mathf.RoundToInt(health*0.9f);
							damage=Mathf.RoundToInt(damage*0.9f);
					}
					
					if(GameManager.IntArrayContains(DataManager.unlockList,unlockType)){
						// The unlock mesh is the child named after the type with a capital first
						// letter plus "Unlock".
						if(!thisUnlockMesh && thisMesh.Find(GameManager.UppercaseFirst(objectType.ToString())+"Unlock")){
								thisUnlockMesh=thisMesh.Find(GameManager.UppercaseFirst(objectType.ToString())+"Unlock");
						}
						// A positive unlock amount swaps the visible mesh and applies the talent.
						// A zero amount hides the unlock mesh instead.
						if(DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList,unlockType)]["amount"]>0){
								thisMeshRenderer.gameObject.SetActive(false);
								thisMeshRenderer=thisUnlockMesh;
								UnitUnlockEffect(unlockType);
						}else{
								thisUnlockMesh.gameObject.SetActive(false);
						}
					}

					DBEffect();
					
					// Runs after both talents and DBEffect, so the panda and health boosts also
					// raise maxHealth.
					maxHealth=health;
				}
	   }
	}
	private void UnitUnlockEffect(int type){
		var amount=DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList,type)]["amount"];
			switch(type){
				case (int)objectTypes.ape:
					// Each unlock point removes 20% of the attack interval, down to a floor of
					// 0.2. Example: 1.0 with amount 2 gives 0.6.
					attackSpeed=Mathf.Clamp(attackSpeed*(1-(amount*2*0.1f)),0.2f,attackSpeed);
				break;
				case (int)objectTypes.gorilla:
					#region talent: gorilla
						damageType=damageTypes.knockBack;
						// Amounts other than 1 to 3 leave knockback unset, though the damage type
						// still changes. The same holds for the deer and rhino tables below.
						switch(amount){
									case 1:
									knockBackPowerBase=20;
									knockBackChance=30;
									break;
									case 2:
									knockBackPowerBase=20;
									knockBackChance=40;
									break;
									case 3:
									knockBackPowerBase=20;
									knockBackChance=50;
									break;
						}
					#endregion
				break;
				case (int)objectTypes.tiger:
					// Amount 1 multiplies speed by 1.2, and amount 2 by 1.3.
					speed=speed*(1.1f+(amount*0.1f));
				break;
				case (int)objectTypes.crocodile:
					snareUnlock=2+(amount*1.5f);
				break;
				case (int)objectTypes.cobra:
					dotUnlock=0.5f+amount;
				break;
				case (int)objectTypes.panda:
					// Each point adds 20% health. Example: 100 with amount 2 gives 140.
					health=health*(1f+(amount*0.2f));
				break;
				case (int)objectTypes.kangaroo:
					stunUnlock=amount*1.5f;
				break;
				case (int)objectTypes.deer:
						switch(amount){
									case 1:
									healSpeed=1.5f;
									break;
									case 2:
									healSpeed=1f;
									break;
									case 3:
									healSpeed=0.5f;
									break;
						}
				break;
				case (int)objectTypes.lion:
						switch(amount){
									case 1:
									// Scales the boostPower computed in Awake, so the level clamp
									// of 0.1 to 0.4 can be exceeded here.
									boostPower=boostPower*1.5f;
									break;
									case 2:
									boostPower=boostPower*2f;
									break;
									case 3:
									boostPower=boostPower*2.5f;
									break;
						}
				break;
				case (int)objectTypes.rhino:
						switch(amount){
									case 1:
									enrageUnlock=1.5f;
									break;
									case 2:
									enrageUnlock=1.75f;
									break;
									case 3:
									enrageUnlock=2f;
									break;
						}
				break;

			}
	}
	private void DBEffect(){
		// Every check is a separate if, so two different values in the two fields give two
		// separate boosts.
		if(DataManager.dbFUnlock==0 || DataManager.dbTUnlock==0){
			damage=damage*1.1f;
		}
		if(DataManager.dbFUnlock==1 || DataManager.dbTUnlock==1){
			speed=speed*1.1f;
		}
		if(DataManager.dbFUnlock==3 || DataManager.dbTUnlock==3){
			attackSpeed=Mathf.Clamp(attackSpeed*0.9f,0.2f,attackSpeed);
		}
		if(DataManager.dbFUnlock==5 || DataManager.dbTUnlock==5){
			health=health*1.1f;
		}
	}
	#endregion
	internal void AddStart(){
		if(GameManager.instance.gameScene==gameScenes.level && objectType!=objectTypes.apeCoconut && objectType!=objectTypes.apeStick){
				// The sound's x is 30% the unit's and 70% the listener's. Example: unit at 10 with
				// the listener at 0 plays at 3.
				AudioManager.instance.PlayCollection(audioStart,new Vector3(thisTransform.position.x*0.3f+CameraController.instance.audioListener.transform.position.x*0.7f,thisTransform.position.y,thisTransform.position.z),false);
				NewActionState(actionStates.walk);
		}
	}	
	
	public void CollectCheck(){
		// The ray starts 0.5 behind the collider's left edge at height 0.2 and reaches the
		// collider width plus 0.5 along moveDirection. It can only hit layer 19.
		if(Physics.Raycast(new Vector2(thisCollider.bounds.min.x-0.5f,0.2f),moveDirection,out collectHitInfo,thisCollider.size.x+0.5f,1<<19)){
			GameManager.instance.actionControllerTable[collectHitInfo.transform].Collect(unitController);
		}
	}
	
	#region talent: panda
	public void PandaSit(){
		thisMesh.animation.CrossFade("sit",0.1f);
		Invoke("PandaSitAnim",0.2f);
	}
	public void PandaSitAnim(){
		thisMesh.animation.CrossFade("idle",0.1f);
		// After one second, PandaSitPause is checked at an interval of 0.5 plus the current attack
		// speed plus up to 0.3 random. The random part is drawn once, when the repeat starts.
		InvokeRepeating("PandaSitPause",1,0.5f+currentAttackSpeed+Random.Range(0,0.3f));
	}
	public void PandaSitPause(){
		// The loop stops and returns to idle as soon as the unit stops attacking, or its target is
		// missing, dead or out of range.
		if(actionState!=actionStates.attack || target==null || targetController.health<=0 || !TargetInRange(target)){
				CancelInvoke("PandaSitPause");
				NewActionState(actionStates.idle);
		}
	}
	internal void PandaSitStop(){
		// All three steps are cancelled, so a sit that is pending or already looping can't restart
		// the loop later.
		CancelInvoke("PandaSit");
		CancelInvoke("PandaSitAnim");
		CancelInvoke("PandaSitPause");
	}
	#endregion
	
	#region unlock
	internal IEnumerator Unlock(){
			thisMesh.animation.CrossFade("cheer",0.2f);
			AudioManager.instance.PlayCollection(audioStart,thisTransform.position);
			// Walks left at 1.5 units per second, one step per frame, until x is no longer past
			// levelWidth.
			while(thisTransform.position.x>GameManager.instance.levelWidth){
			    base.transform.Translate(-1.5f*Time.deltaTime,0,0);
				yield return 0;
			}	
		yield break;
	}
	#endregion
}
