/*
 * Drives one spawned action item in a level: a chopping beaver, a thrown bee hive or fish, or
 * coconuts and bamboo sticks that apes pick up. OwnAwake reads the item's level and damage from
 * DataManager and sets per-type tuning. DefaultStart, DropStart or FlyStart then starts its
 * behaviour. A finished flight calls Hit, which schedules the bee or fish effect. Each path ends
 * in DeSpawn, then Remove, which stops all coroutines and pending invokes and hands the object
 * back to GameManager. The npcController and hit list fields are scratch state reused by several
 * methods.
 */
using UnityEngine;
using System.Collections;

public class ActionController : MonoBehaviour {
	
	private NpcController npcController;
	
	public objectKinds objectKind;
	public objectTypes objectType;
	public Transform thisTransform;
	public Transform thisMesh;
	public Transform birdMouth;
	
	private float dropSpeed = 0.8f;
	private float throwSpeed = 13f;
	private float currentThrowSpeed;
	/// <summary>
	/// World y of the ground surface; DropMove rests the collider's bottom on it, not the object's
	/// centre.
	/// </summary>
	private float groundPosY = -0.24f;
	private float moveTime;
    private int collectAmount;
	private Vector2 startPos;
	private Vector2 controlPos;
	private Vector2 targetPos;
	private float targetDistance;
	
	private Quaternion startRotation = Quaternion.AngleAxis(0, Vector3.forward);
	/// <summary>
	/// Both start as identity; FlyStart swaps startRotation for one of the ±90° rotations below,
	/// while endRotation stays identity, so the mesh turns upright by the end of the flight.
	/// </summary>
	private Quaternion endRotation = Quaternion.AngleAxis(0, Vector3.forward);
	
	private float damage;
	internal Vector2 moveDirection = Vector2.right;
	public float damageTime = 1f;
	
	private float attackRange;
	
	public audioTypes audioAction;
	public audioTypes audioLand;
	public audioTypes audioEffect;
	public audioTypes audioPickup;
	
	private int thisLevel;
	/// <summary>
	/// Kept apart from hitInfoList because the hive casts its targets once and the three delayed
	/// damage ticks all reuse that same list.
	/// </summary>
	private RaycastHit[] beeHiveHitInfoList;
	public attackColors attackColor;
	public damageTypes damageType;
	
	private RaycastHit[] hitInfoList;
	private Transform npcTransform;
	
	private Quaternion startRotRight = Quaternion.AngleAxis(90, Vector3.forward);
	private Quaternion startRotLeft = Quaternion.AngleAxis(-90, Vector3.forward);
	
	void Awake () {
		OwnAwake();
	}
	
	void OwnAwake () {
		if(thisTransform == null) {
			thisTransform = transform;
		}
		if(thisMesh == null) {
			// The mesh child is found by a name built from objectType plus "Mesh" through
			// GameManager.UppercaseFirst, so renaming an enum value or a child object breaks this
			// lookup.
			thisMesh = thisTransform.Find(GameManager.UppercaseFirst(objectType+"Mesh")).transform;
		}
		
		// The position of objectType in DataManager.actionList selects the matching row in
		// actionDataList, which supplies both the level here and the base damage below.
		thisLevel = DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectType)]["lv"];
		damage = GameManager.CalculateUnitDamage(thisLevel, DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectType)]["dmg"]);
		
		switch (objectType) {
        case objectTypes.coconuts:
			thisMesh.animation["spawn"].speed = 1.2f;
			break;
        case objectTypes.bambooSticks:
			thisMesh.animation["spawn"].speed = 1.2f;
			break;
		case objectTypes.beeHive:
			// The hive hits three times, so each tick deals 40% rounded up; a damage of 25 becomes
			// 10 per tick.
			damage = Mathf.CeilToInt(damage*0.4f);
			attackRange = 4f;
			damageTime = 0.5f;
			break;
		case objectTypes.fish:
			// Reach grows with level; level 10 gives 1.5 + 0.5 = 2.0.
			attackRange = 1.5f+(thisLevel*0.05f);
			if(birdMouth == null) {
				birdMouth = thisMesh.Find("Skeleton/Head/Mouth");
			}
			break;
		}
	}
	
	internal void DefaultStart() {
		// Per-type mesh placement and the beaver routine apply only inside a level scene; the
		// resets below run in every scene.
		if (GameManager.instance.gameScene == gameScenes.level) {
			if (objectType == objectTypes.beaver) {
				StartCoroutine(Beaver());
			} else if (objectType == objectTypes.instantBanana) {
				thisMesh.animation.Play("idle");
			} else if (objectType == objectTypes.beeHive) {
				thisMesh.localPosition = new Vector3(0, 0, -0.55f);
			} else if (objectType == objectTypes.fish) {
				thisMesh.localPosition = new Vector3(0, 0, -0.54f);
			} else if (objectType == objectTypes.coconuts) {
                thisMesh.localPosition = new Vector3(0, 0, -0.6f);
			} else if (objectType == objectTypes.bambooSticks) {
                thisMesh.localPosition = new Vector3(0, 0, -0.6f);
			}
		}
        collectAmount = 0;
		currentThrowSpeed = throwSpeed;
	}
	
	//============= beaver
	private TreeController treeController;
	IEnumerator Beaver() {
		// The beaver works only on a non-home tree that has a registered controller; otherwise it
		// does nothing and just despawns after one second.
		if (PlayerController.instance.treeGround.tag != "homeTree" && GameManager.instance.treeControllerTable.ContainsKey(PlayerController.instance.treeGround)) {
			treeController = GameManager.instance.treeControllerTable[PlayerController.instance.treeGround];
			thisMesh.animation.Play("spawn");
			AudioManager.instance.PlayCollection(audioLand, thisTransform.position);
			
			yield return new WaitForSeconds(thisMesh.animation["spawn"].clip.length);
			thisMesh.animation.CrossFade("cutTree");
			
			// Each pass shrinks the trunk one step until trunkLevel reaches the last trunk index.
			// Between steps the beaver walks left at 2.5 units per second until it is within 0.3
			// of the trunk's right edge.
			while (treeController.trunkLevel < treeController.treeTrunk.Length-1) {
				treeController.ShrinkTrunk();
				AudioManager.instance.PlayCollection(audioAction, thisTransform.position);
				if (!treeController.thisMesh.animation["shake"].enabled) {
					treeController.Shake();
				}
				
				while(thisTransform.position.x > treeController.trunk.collider.bounds.max.x+0.3f) {
					thisTransform.Translate(-2.5f*Time.deltaTime,0,0);
					yield return 0;
				}
			}
			
			treeController.health = 0f;
			treeController.Dead(false);
			thisMesh.animation.CrossFade("idle");
			
			yield return new WaitForSeconds(0.6f);
			
			// After the tree falls, the cast starts 1 unit left of the tree and sweeps a radius-1
			// sphere 8 units right on layer mask 8192. At most 20 hits take damage, 0.05 s apart,
			// so a full list takes about one second.
			hitInfoList = Physics.SphereCastAll(new Vector2(treeController.thisTransform.position.x-1f,0), 1f, Vector2.right, 8f, 8192);
			for (int i = 0; i < Mathf.Clamp(hitInfoList.Length,0,20); i++) {
				GameManager.instance.npcControllerTable[hitInfoList[i]
					.transform]
					.TakeDamage(attackColor, damageType, damageTime, damage, moveDirection, 0f, 0f, 0f, 0f);
				AudioManager.instance.PlayCollection(audioTypes.jackDamage, hitInfoList[i].transform.position);
				yield return new WaitForSeconds(0.05f);
			}
		}
		Invoke ("DeSpawn", 1f);
	}
	
	internal void DropStart() {
		thisMesh.animation.Play("spawn");
		AudioManager.instance.PlayCollection(audioLand, thisTransform.position);
		StartCoroutine(DropMove());
	}
	
	IEnumerator DropMove() {
		moveTime = 0;
		while(moveTime < 1f) {
			// MoveTowards uses moveTime itself as the per-frame step, so the fall speeds up: after
			// 0.5 s each frame may move 0.4. The target is the centre height that puts the
			// collider's bottom on groundPosY.
			thisTransform.position = new Vector3(thisTransform.position.x, Mathf.MoveTowards(thisTransform.position.y, groundPosY+thisTransform.collider.bounds.size.y*0.5f, moveTime), thisTransform.position.z);
			// At a dropSpeed of 0.8 the loop runs for 1.25 seconds.
			moveTime += dropSpeed*Time.deltaTime;
			yield return 0;
		}
	}
	
	internal void FlyStart() {
		thisMesh.animation.Play("idle");
		AudioManager.instance.PlayCollection(audioAction, thisTransform.position);
		
		startPos = thisTransform.position;
		
		if (PlayerController.instance.moveDirection == Vector2.right) {
			startPos = new Vector2(startPos.x+1f, startPos.y);
			// The start sits 1 unit ahead of the player, and the landing spot is 2.5 beyond that.
			// To the right the landing spot is capped at levelWidth + 2. With a start of 10 and
			// levelWidth 10, 12.5 exceeds 12, so the item lands at 12.
			if (startPos.x+2.5f <= GameManager.instance.levelWidth+2f) {
				targetPos = new Vector2(startPos.x+2.5f, -0.52f);
			} else {
				targetPos = new Vector2(GameManager.instance.levelWidth+2f, -0.52f);
			}
		} else {
			startPos = new Vector2(startPos.x-1f, startPos.y);
			targetPos = new Vector2(startPos.x-2.5f, -0.52f);
		}
		
		targetDistance = Vector2.Distance(startPos, targetPos);
		// Dividing by distance makes moveTime reach 1 after distance / 13 seconds, so the item
		// flies at roughly constant speed whatever the throw length; a distance of 2.6 takes 0.2
		// s.
		currentThrowSpeed = throwSpeed/targetDistance;
		
		// The control point is midway across and half the distance plus 2 high, so longer throws
		// arc higher.
		controlPos = new Vector2((startPos.x+targetPos.x)*0.5f, targetDistance*0.5f+2);
		
		
		if (targetPos.x >= startPos.x) {
			startRotation = startRotRight;
		} else {
			startRotation = startRotLeft;
		}
		
		StartCoroutine(FlyMove());
	}
	
	IEnumerator FlyMove() {
		moveTime = 0;
		while(moveTime < 1) {
			thisTransform.position = GameManager.BezierCurve(ref startPos, ref controlPos, ref targetPos, ref moveTime);
			thisMesh.localRotation = Quaternion.Slerp(startRotation, endRotation, moveTime);
			moveTime += currentThrowSpeed*Time.deltaTime;
			
			// Once 30% of the flight is done the mesh is pushed to z = -6; the check makes this a
			// one-time change.
			if (moveTime > 0.3f) {
				if (thisMesh.localPosition.z > -6f) {
					thisMesh.localPosition = new Vector3(0,0,-6);
				}
			}
			
			yield return 0;
		}
		
		// The last curve sample is taken with moveTime below 1, so the position is snapped to the
		// landing height before Hit.
		thisTransform.position = new Vector2(thisTransform.position.x, -0.52f);
		Hit();
		AudioManager.instance.PlayCollection(audioLand, thisTransform.position);
	}
	
	internal void Collect(NpcController apeController) {
		// At most five pickups start, but DeSpawn is queued from the third pickup on, so later
		// ones race the despawn.
		if (collectAmount < 5) {
			collectAmount++;
			// Types other than these two still count the pickup but start nothing.
			switch (objectType) {
	        case objectTypes.bambooSticks:
				StartCoroutine(BambooStick(apeController));
				break;
	        case objectTypes.coconuts:
				StartCoroutine(Coconuts(apeController));
				break;
			}
		}
	}
	
	private void Hit() {
		thisMesh.animation.Play("hit");
		// Only the hive and the fish have a follow-up effect, 0.2 s after the hit animation
		// starts; other types just play it.
		switch (objectType) {
		case objectTypes.beeHive:
			Invoke("BeeHive", 0.2f);
			break;
		case objectTypes.fish:
			Invoke("Fish", 0.2f);
			break;
		}
	}
	
	public void DeSpawn() {
		thisMesh.animation.Play("deSpawn");
		// Removal waits for the full deSpawn clip so the animation finishes before the object is
		// handed back.
		Invoke ("Remove", thisMesh.animation["deSpawn"].clip.length);
	}
	
	public void Remove() {
		// Clearing coroutines and invokes keeps queued BeeHiveDamage, FishEnd or DeSpawn calls
		// from firing on an object already returned to GameManager.
		StopAllCoroutines();
		CancelInvoke();
		GameManager.instance.RemoveObject((int)objectKinds.action, (int)objectType, thisTransform, -1);
	}
	
	IEnumerator BambooStick(NpcController apeController) {
		apeController.NewActionState(NpcController.actionStates.collect);
		apeController.thisMesh.animation.CrossFade("getStick", 0.1f);
        AudioManager.instance.PlayCollection(audioPickup, thisTransform.position);
		yield return new WaitForSeconds(0.2f);

        // Swaps the ape for a new apeStick unit at the same spot, copying health, max health and
        // mesh offset so the upgrade keeps its state.
        npcTransform = GameManager.instance.AddObject((int)objectKinds.unit, (int)objectTypes.apeStick, apeController.transform.position);
		npcController = GameManager.instance.npcControllerTable[npcTransform];
        npcController.SetMeshOffset(apeController.thisOffset, apeController.thisZOffset);

        npcController.health = apeController.health;
        npcController.maxHealth = apeController.maxHealth;
        // The new unit's hp bar is refreshed only when the old ape's bar object sits on layer 0.
        if (apeController.hpBarSlider.gameObject.layer == 0) {
            npcController.UpdateHpBar();
            npcController.UpdateHpBarEnd();
        }

        npcController.NewActionState(NpcController.actionStates.walk);

        // The offset is cleared before Remove, so the lane slots the new unit took over are not
        // released with the ape.
        apeController.thisOffset = -1;
        apeController.Remove();

        if (collectAmount >= 3) {
            Invoke("DeSpawn", 0.5f);
        }
	}
	
	IEnumerator Coconuts(NpcController apeController) {
		apeController.NewActionState(NpcController.actionStates.collect);
        AudioManager.instance.PlayCollection(audioPickup, thisTransform.position);
		apeController.thisMesh.animation.CrossFade("getStick", 0.1f);
		yield return new WaitForSeconds(0.2f);
		
        npcTransform = GameManager.instance.AddObject((int)objectKinds.unit, (int)objectTypes.apeCoconut, apeController.thisTransform.position);
        // If AddObject returns null or an unregistered transform, nothing is swapped, the ape is
        // not removed and no despawn is queued.
        if (npcTransform != null && GameManager.instance.npcControllerTable.ContainsKey(npcTransform)) {
           
            npcController = GameManager.instance.npcControllerTable[npcTransform];
            
            npcController.SetMeshOffset(apeController.thisOffset, apeController.thisZOffset);
            
            npcController.health = apeController.health;
            npcController.maxHealth = apeController.maxHealth;
            if (apeController.hpBarSlider.gameObject.layer == 0) {
                npcController.UpdateHpBar();
                npcController.UpdateHpBarEnd();
            }
            
            npcController.NewActionState(NpcController.actionStates.walk);
                
            apeController.thisOffset = -1;
            apeController.Remove();

            if (collectAmount >= 3) {
                Invoke("DeSpawn", 0.5f);
            }
        }
	}
	
	//============= bees
	public void BeeHive() {
		thisMesh.animation.Play("spawn");
		AudioManager.instance.PlayCollection(audioEffect, thisTransform.position);
		// Remove runs after the spawn clip, and its CancelInvoke drops any damage tick still
		// pending. If the clip is shorter than 1.9 s, later ticks never happen.
		Invoke("Remove",  thisMesh.animation["spawn"].clip.length);
		// The cast starts attackRange left of the hive at height 1 and sweeps twice that range to
		// the right, so it covers about ±4 units plus the sphere radius. Targets are fixed here;
		// units entering later are not hit.
		beeHiveHitInfoList = Physics.SphereCastAll(new Vector2(thisTransform.position.x-attackRange, 1f), 1f, Vector2.right, attackRange*2, 8192);
		
		// Three ticks, 0.8 s apart.
		Invoke("BeeHiveDamage", 0.3f);
		Invoke("BeeHiveDamage", 1.1f);
		Invoke("BeeHiveDamage", 1.9f);
	}
	
	public void BeeHiveDamage() {
		for (int a = 0; a < Mathf.Clamp(beeHiveHitInfoList.Length,0,20); a++) {
			
			npcController = GameManager.instance.npcControllerTable[beeHiveHitInfoList[a].transform];
			
			// Units that died between ticks are skipped. At most the first 20 cast hits are
			// considered.
			if (npcController != null && npcController.health > 0f) {
				npcController.TakeDamage(attackColor, damageType, damageTime, damage, moveDirection, 0f, 0f, 0f, 0f);
			}
		}
	}
	
	//============= fish
	public void Fish() {
		// Always animating keeps the clip, and so the timing of FishEnd, running when the bird is
		// off screen; FishEnd restores renderer-based culling.
		thisMesh.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		thisMesh.animation.Play("spawn");
		AudioManager.instance.PlayCollection(audioEffect, thisTransform.position);
        // FishEnd fires 0.1 s before the spawn clip ends.
        Invoke ("FishEnd", thisMesh.animation["spawn"].clip.length-0.1f);
	}
	
	public void FishEnd() {
		// The sweep is centred 0.7 left of the bird's mouth and spans attackRange on each side.
		hitInfoList = Physics.SphereCastAll(new Vector2(birdMouth.position.x-0.7f-attackRange, 1f), 1f, Vector2.right, attackRange*2, 8192);
		
		// The number of slots is ceil(level × 0.4), capped by the hit count and by 4. Level 3
		// gives 2 slots, but only 1 if a single unit was hit; level 10 gives 4.
		for (int a = 0; a < Mathf.Clamp(Mathf.CeilToInt(thisLevel*0.4f),0,Mathf.Clamp(hitInfoList.Length,0,4)); a++) {
			npcController = GameManager.instance.npcControllerTable[hitInfoList[a].transform];
			
			// Trucks, dead units and missing entries are skipped but still use up one of the
			// slots.
			if (npcController != null
		    && npcController.health > 0f
		    && npcController.objectType != objectTypes.jackTruck && npcController.objectType != objectTypes.jackBigTruck) {
				npcController.StopAllInvokes();
				npcController.EatenByBird(birdMouth);
			}
		}
		thisMesh.animation.cullingType = AnimationCullingType.BasedOnRenderers;
		Invoke ("DeSpawn", 0.1f);
	}
}
