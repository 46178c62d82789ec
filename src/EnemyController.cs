/*
 * Drives a lumberjack enemy from spawn to death: Awake scales health and damage by level, sets up
 * animations and queues type-specific start actions on the addStart delegate, which AddStart later
 * runs once. While walking, TreeCheck casts a short ray to the left for trees and switches to the
 * cutTree state. That state loops on timers: CutTree starts a swing, CutTreeHit lands it, and it
 * either schedules the next CutTree or hands off to CutTreeEnd. Parachute and ninja types replace
 * the plain walk start with a drop or fade coroutine that ends in walking.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Special animations, dmg effects for trees and dmg numbers, jack spawn effects, truck smoke and animation on awake and start, jack grunts, parachute death
/// </summary>
public class EnemyController : NpcController
{
	/// <summary>
	/// Played on every hit that CutTreeHit lands on a tree.
	/// </summary>
	public audioTypes audioCutTree;
	/// <summary>
	/// Ground height shared by both parachute coroutines: they fall until the y position reaches
	/// it, then snap exactly onto it.
	/// </summary>
	internal float thisGroundPosY;
	public float treeAttackRange;
	/// <summary>
	/// Multicast list of start actions built in ownAwake. Every branch of its final if/else adds
	/// one, so it is never null when AddStart calls it.
	/// </summary>
	internal Procedure addStart;
	private RaycastHit treeHitInfo;
	private Transform truckSmokeMesh;
	/// <summary>
	/// Level-scaled damage kept here so AddStart can restore damage from it.
	/// </summary>
	private float baseDamage;

	public void Awake()
	{
		ownAwake();
	}

	private void ownAwake()
	{
		// Default awake
		DefaultAwake();

		// Only the first instance sets the static reference when it is still null.
		if (enemyController == null)
		{
			enemyController = this;
		}

		// Target layerMask Unit/BigTruck, used for Raycast target
		targetLayer = (1 << 10 | 1 << 16);

		// Parachute layers animations
		if (objectType == objectTypes.jackParachute)
		{
			// Layer 2 lets these clips play above the base movement clips instead of replacing
			// them.
			thisMesh.animation["parachuteDamage"].layer = 2;
			thisMesh.animation["parachuteDamage"].speed = 0.8F;
			thisMesh.animation["parachuteLand"].speed = 0.9F;

			thisMesh.animation["dead"].layer = 2; // instead of "dead1/2"
			thisMesh.animation["parachuteDead"].speed = 0.8F;
		}

		// Cuttree animation speed, on jack shader awake, if has cutTree
		if (thisMesh.animation["cutTree"])
		{
			thisMesh.animation["cutTree"].layer = 3;
			thisMesh.animation["cutTree"].speed = 0.8F;

			// clipCutTree1 and clipCutTree2 are filled only for clips the model actually has, and
			// CutTree picks between them.
			this.clipCutTree1 = "cutTree";
		}

		// Cuttree2 animation speed, on jack shader awake, if has cutTree2
		if (thisMesh.animation["cutTree2"])
		{
			thisMesh.animation["cutTree2"].layer = 3;
			thisMesh.animation["cutTree2"].speed = 0.8F;

			this.clipCutTree2 = "cutTree2";
		}

		// Tutorial level health and damage change
		if (GameManager.level == 0)
		{
			// no changes
		}
		// Tutorial level health and damage change
		else if (GameManager.level == 1)
		{
			// Early tutorial stages multiply damage by zero: damage 10 becomes 0, so these jacks
			// cannot hurt anything.
			if (DataManager.tutorialLevel < 2)
			{
				health = Mathf.RoundToInt(health * 0.25F);
				damage = Mathf.RoundToInt(damage * 0F);
			}
			else
			{
				health = Mathf.RoundToInt(health * 0.5F);
				damage = Mathf.RoundToInt(damage * 0.6F);
			}
		}
		// Health and damage rounds
		else if (GameManager.level == 2)
		{
			// Worked example: health 100 and damage 10 become 60 and 7 after rounding.
			health = Mathf.RoundToInt(health * 0.6F);
			damage = Mathf.RoundToInt(damage * 0.7F);
		}
		else if (GameManager.level == 3 || GameManager.level == 6)
		{
			if (objectType == objectTypes.jackAxeHelmet  || objectType == objectTypes.jackSawHelmet)
			{
				health = Mathf.RoundToInt(health * 0.6F);
			}
			else
			{
				health = Mathf.RoundToInt(health * 0.7F);
			}

			damage = Mathf.RoundToInt(damage * 0.8F);
		}
		else if (GameManager.level == 4 || GameManager.level == 7 || GameManager.level == 8)
		{
			if (objectType == objectTypes.jackAxeHelmet  || objectType == objectTypes.jackSawHelmet || objectType == objectTypes.jackChainsaw)
			{
				health = Mathf.RoundToInt(health * 0.7F);
			}
			else
			{
				health = Mathf.RoundToInt(health * 0.8F);
			}

			damage = Mathf.RoundToInt(damage * 0.8F);
		}
		else if (GameManager.level == 5 || GameManager.level == 9 || GameManager.level == 12)
		{
			if (objectType == objectTypes.jackAxeHelmet  || objectType == objectTypes.jackSawHelmet || objectType == objectTypes.jackChainsaw)
			{
				health = Mathf.RoundToInt(health * 0.8F);
			}
			else
			{
				health = Mathf.RoundToInt(health * 0.9F);
			}

			damage = Mathf.RoundToInt(damage * 0.9F);
		}
		else if (GameManager.level == 10 || GameManager.level == 11 || GameManager.level == 13)
		{
			if (objectType == objectTypes.jackAxeHelmet  || objectType == objectTypes.jackSawHelmet || objectType == objectTypes.jackChainsaw)
			{
				health = Mathf.RoundToInt(health * 0.9F);
			}
		}
		else if (GameManager.level >= 30 && GameManager.level < 35)
		{
			// Levels 14 to 29 and above 66 fall through every branch and keep their prefab values.
			health = Mathf.RoundToInt(health * 1.05F);
		}
		else if (GameManager.level >= 35 && GameManager.level < 40)
		{
			health = Mathf.RoundToInt(health * 1.1F);
		}
		else if (GameManager.level >= 40 && GameManager.level < 45)
		{
			health = Mathf.RoundToInt(health * 1.15F);
			damage = Mathf.RoundToInt(damage * 1.05F);
		}
		else if (GameManager.level >= 45 && GameManager.level < 50)
		{
			health = Mathf.RoundToInt(health * 1.2F);
			damage = Mathf.RoundToInt(damage * 1.1F);
		}
		else if (GameManager.level >= 50 && GameManager.level <= 66)
		{
			health = Mathf.RoundToInt(health * 1.25F);
			damage = Mathf.RoundToInt(damage * 1.15F);
		}

		this.baseDamage = damage;
		this.maxHealth = health;

		// Knockback Power
		this.knockBackPower = Mathf.Clamp(damage, 1F, 10F);

		// jackBigTruck smoke spawn
		if (objectType == objectTypes.jackBigTruck)
		{
			 // Truck Smoke, 1sprite
			truckSmoke = (Transform)Instantiate(PrefabManager.instance.truckSmoke, new Vector3(thisTransform.position.x - 2.15F, thisTransform.position.y + 2.4F, thisTransform.position.z + 0.01F), Quaternion.identity);
			// Parented to the head so the smoke follows the truck; playback is deferred to
			// AddStart so it starts together with the other start actions.
			truckSmoke.parent = thisHead;
			truckSmokeMesh = truckSmoke.Find("TruckSmokeMesh");
			truckSmokeMesh.animation["idle"].speed = 1.1F;
			GameManager.PreSampleAnimation(truckSmokeMesh.animation);

			this.addStart += delegate
			{
				truckSmokeMesh.animation.Play();
			};
		}

		// Shadow effect
		thisShadow.localScale = new Vector3(thisShadow.localScale.x, thisShadow.localScale.y + 0.1F, thisShadow.localScale.z);

		// Jack grunts
		if (objectType != objectTypes.jackTruck && objectType != objectTypes.jackBigTruck && audioGrunt != audioTypes.none)
		{
			this.addStart += delegate
			{
				// The first grunt comes after 0.01 s, then one every 8 s; JackGrunt skips it
				// unless the jack is walking.
				InvokeRepeating("JackGrunt", 0.01F, 8F); // default 8F
			};
		}

		// jackParachute Start Animation
		if (objectType == objectTypes.jackParachute)
		{
			this.addStart += delegate
			{
				ParachuteSpawn();
			};
		}
		// jackNinja fade Start
		else if (objectType == objectTypes.jackNinja)
		{
			this.addStart += delegate
			{
				NinjaSpawn();
			};
		}
		// jack spawned
		else
		{
			this.addStart += delegate
			{
				NewActionState(actionStates.walk);
			};
		}

	}

	internal void AddStart()
	{
		// tutorial level 0 - reset health&dmg to normal value
		if (GameManager.level == 0)
		{
			// An average upgrade level of 5 gives 1 + 5 × 0.04 = 1.2, so health 100 becomes 120;
			// the multiplier stops at 1.5.
			health = Mathf.RoundToInt(health * Mathf.Clamp(1F + GameManager.instance.avarageUpgradeLevel * 0.04F, 1F, 1.5F));
			maxHealth = health;

			this.baseDamage = Mathf.RoundToInt(damage * Mathf.Clamp(1F + GameManager.instance.avarageUpgradeLevel * 0.03F, 1F, 1.4F)); 
		}

		// Damage Reset
		damage = baseDamage;

		// Cut tree ranges setup
		treeAttackRange = attackRange - 0.2F;
		// With attackRange 1.0 the tree ray reaches 0.8 and the attack range grows to 1.2. Each
		// call adds another 0.2, so this must run once per spawn.
		attackRange = attackRange + 0.2F;

		AudioManager.instance.PlayCollection(audioStart, thisTransform.position);

		// Runs the queued start actions in the order ownAwake added them: truck smoke, grunt
		// timer, then the spawn action.
		addStart();
	}

	public void TreeCheck()
	{
		if (gettingKnocked || stunned)
		{
			return;
		}

		// The ray starts 0.5 inside the collider's left edge at fixed height 0.5, points left, and
		// only tests layer 18.
		if (Physics.Raycast(new Vector2(thisCollider.bounds.min.x + 0.5F, 0.5F), -Vector2.right, out treeHitInfo, treeAttackRange, 1 << 18))
		{
			if (treeHitInfo.transform != null)
			{
				if (actionState != actionStates.cutTree)
				{
					// The hit transform is looked up in the shared tree table to find the tree's
					// controller; a dead or missing controller leaves the state unchanged.
					treeController = GameManager.instance.treeControllerTable[treeHitInfo.transform];
					if (treeController != null && treeController.health > 0F)
					{
						target = treeHitInfo.transform;
						NewActionState(actionStates.cutTree);
					}
					else if (actionState == actionStates.cutTree)
					{
						treeController = null;
						NewActionState(actionStates.walk);
					}
				}
			}
		}
		else if (actionState == actionStates.cutTree)
		{
			treeController = null;
			NewActionState(actionStates.walk);
		}
	}

	// New cut tree attack distance method
	public void CutTree()
	{
		if (gettingKnocked || stunned)
		{
			// A knocked or stunned jack does not swing; it leaves the cutting state 0.2 s later.
			Invoke("CutTreeEnd", 0.2F);
			return;
		}

		if (actionState == actionStates.cutTree)
		{
			if (treeController != null && treeController.health > 0F)
			{
				if (TargetInRange(treeController.trunk))
				{
					// dmg receive audio on 3 hits left.
					if (treeController.health <= currentDamage * 3F && treeController.thisTransform.tag != "homeTree")
					{
						AudioManager.instance.PlayCollection(audioTypes.jackTimber, thisTransform.position);
					}

					// Random.Range(0, 100) returns 0 to 99, so values above 50 pick the second
					// clip 49 times in 100.
					if (clipCutTree2.Length > 0 && UnityEngine.Random.Range(0, 100) > 50) // random clip
					{
						cutTreeAnimation = clipCutTree2;
					}
					else // default clip
					{
						cutTreeAnimation = clipCutTree1;
					}

					// cut tree grunt
					if (audioGrunt != audioTypes.none)
					{
						// Big trucks always grunt on a swing, other jacks 49 times in 100.
						if (UnityEngine.Random.Range(0, 100) > 50 || objectType == objectTypes.jackBigTruck)
						{
							AudioManager.instance.PlayCollection(audioGrunt, thisTransform.position);
						}
					}

					thisMesh.animation.CrossFade(cutTreeAnimation, 0.1F);

					if (thisMeshRenderer.renderer.isVisible && dmgEffects != null)
					{
						DmgEffectsTreePosition(treeController.trunk);
					}

					// The hit lands attackTime after the swing starts so damage matches the
					// animation.
					Invoke("CutTreeHit", attackTime);
				}
				else
				{
					Invoke("CutTreeEnd", 0.2F);
				}
			}
			else
			{
				Invoke("CutTreeEnd", 0.2F);
			}
		}
		else
		{
			Invoke("CutTreeEnd", 0.2F);
		}
	}

	public void CutTreeHit()
	{
		if (actionState == actionStates.cutTree)
		{
			if (treeController != null && treeController.health > 0F)
			{
				AudioManager.instance.PlayCollection(audioCutTree, thisTransform.position);

				switch (attackType)
				{
					case attackTypes.melee:
						treeController.TakeDamage(enemyController);
						break;

					case attackTypes.ranged:
						Transform ownbullet = GameManager.instance.AddObject((int)objectKinds.bullet, (int)this.bulletType, new Vector2(thisCollider.bounds.center.x + bulletXOffset, thisCollider.bounds.max.y + bulletYOffset));
						
						// Ranged jacks spawn a bullet above the collider and fire it rather than
						// hitting the tree directly.
						GameManager.instance.bulletControllerTable[ownbullet].Shoot(enemyController);
						break;
				}

				// The next swing comes 0.5 s plus currentAttackSpeed plus a random 0 to 0.3 s
				// later, so jacks cutting the same tree fall out of step.
				Invoke("CutTree", 0.5F + currentAttackSpeed + UnityEngine.Random.Range(0F, 0.3F)); // cuttree speed based on attackspeed
			}
			else
			{
				// [DISABLE INDICATOR EFFECT] disable indicator/cutTree effect layer
				if (dmgEffects != null)
				{
					dmgEffects.gameObject.layer = (int)layerTypes.hidden;
				}

				Invoke("CutTreeEnd", 0.2F);
			}
		}
		else
		{
			// [DISABLE INDICATOR EFFECT] disable indicator/cutTree effect layer
			if (dmgEffects != null)
			{
				dmgEffects.gameObject.layer = (int)layerTypes.hidden;
			}

			Invoke("CutTreeEnd", 0.2F);
		}
	}

	public void CutTreeEnd()
	{
		if (actionState == actionStates.cutTree)
		{
			// The state check lets a jack that was knocked into another state keep that state.
			NewActionState(actionStates.walk);
		}
	}

	internal void CutTreeStop()
	{
		// Next cutTree Methods stop
		CancelInvoke("CutTree");
		CancelInvoke("CutTreeHit");
		CancelInvoke("CutTreeEnd");
	}

	internal void DmgEffectsTreePosition(Transform effectsTarget)
	{
		// Puts the effect at the tree's right edge, shifted by thisOffset: offset 2 gives max.x −
		// 0.1 + 0.16 = max.x + 0.06. It keeps y and z.
		dmgEffects.position = new Vector3(effectsTarget.collider.bounds.max.x - 0.1F + thisOffset * 0.08F, dmgEffects.position.y, dmgEffects.position.z);
	}

	public void JackGrunt()
	{
		if (actionState == actionStates.walk)
		{
			AudioManager.instance.PlayCollection(audioGrunt, thisTransform.position);
		}
	}

	// jackParachute Start Animation
	private void ParachuteSpawn()
	{
		actionState = actionStates.parachute;
		nextActionState = actionStates.none;

		thisMesh.animation.Play("parachute");
		// A collider 2 high with offset 1 gives a ground height of 1 − 0.3 − 0.1 = 0.6.
		thisGroundPosY = thisCollider.bounds.size.y * 0.5F - 0.3F - thisOffset * 0.1F;

		// Started by name so that parachuteDead can stop it with StopCoroutine("ParachuteDrop").
		StartCoroutine("ParachuteDrop");
	}

	public IEnumerator ParachuteDrop()
	{
		while (thisTransform.position.y > thisGroundPosY)
		{
			thisTransform.Translate(0F, -1.3F * Time.deltaTime, 0F);
			
			yield return 0;
		}

		// Snaps away the last frame's overshoot below the ground height.
		thisTransform.position = new Vector3(thisTransform.position.x, thisGroundPosY, thisTransform.position.z);

		// Idle/Finish Cheer Change
		thisMesh.animation.CrossFade("parachuteLand", 0.2F);
		// No action state while the landing clip plays, so nothing else drives the jack until it
		// ends.
		actionState = actionStates.none;
		yield return new WaitForSeconds(thisMesh.animation["parachuteLand"].length);
		if (GameManager.instance.gameState == gameStates.running)
		{
			NewActionState(actionStates.walk);
		}
		else if (GameManager.instance.gameState == gameStates.finished && DataManager.lastLevelVictory == false)
		{
			// If the game is in neither case, the jack stays in state none.
			NewActionState(actionStates.cheer);
		}
	}

	// jackParachute onDeath
	internal void parachuteDead()
	{
		StopCoroutine("ParachuteDrop");

		actionState = actionStates.dead;

		thisMesh.animation.Stop();

		AudioManager.instance.PlayCollection(audioDead, thisTransform.position);
		thisMesh.animation.CrossFade("parachuteDead", 0.2F);

		StartCoroutine(parachuteDeadAnim());
	}

	private IEnumerator parachuteDeadAnim()
	{
		while (thisTransform.position.y > thisGroundPosY)
		{
			// Falls at 4 units per second, about three times the normal drop speed of 1.3.
			thisTransform.Translate(0F, -4F * Time.deltaTime, 0F);

			yield return 0;
		}

		thisTransform.position = new Vector3(thisTransform.position.x, thisGroundPosY, thisTransform.position.z);

		actionState = actionStates.none;
		NewActionState(actionStates.dead);
	}

	// jackNinja Fade spawn
	private void NinjaSpawn()
	{
		// Layer 0 during the fade, then layer 13 once it is done.
		thisTransform.gameObject.layer = 0;

		actionState = actionStates.none;
		nextActionState = actionStates.none;

		thisMesh.animation.Play("spawn");

		StartCoroutine(NinjaSpawnAnim());
	}

	private IEnumerator NinjaSpawnAnim()
	{
		NpcFadeMaterial(false);
		currentFade = 0F;

		// Steps of 0.07 every 0.04 s reach 1.05 after 15 steps, so the fade takes about 0.6 s.
		while (currentFade < 1F)
		{
			currentFade += 0.07F;

			// sharedMaterial changes the material asset, so every renderer that shares it fades as
			// well.
			thisMeshRenderer.renderer.sharedMaterial.SetFloat("_Fade", currentFade);

			yield return new WaitForSeconds(0.04F);
		}

		// The jack gets the normal unit material back, ending the fade shared with other
		// renderers.
		thisMeshRenderer.renderer.sharedMaterial = PrefabManager.instance.unitMaterial;
		thisTransform.gameObject.layer = 13;

		NewActionState(actionStates.walk);
	}
}
