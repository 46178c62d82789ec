/*
 * Fires a projectile from an NPC or the player at a tree trunk or another NPC, and deals damage
 * when it arrives. Awake caches child transforms and builds a start procedure that depends on the
 * scene, and DefaultStart runs it. Shoot fixes the aim point, the arc control point and the tilt
 * rotations, then sets fly. HitStart plays the hit sound and either hits at once or, for dynamite,
 * sets off a delayed area blast. Remove cancels pending invokes, restores speed and hands the
 * object to GameManager.RemoveObject.
 */
using UnityEngine;

public class BulletController : MonoBehaviour
{
	public objectTypes objectType;
	public objectKinds parentKind;
	
	public Transform thisTransform;
	public Transform thisMesh;
	public Transform thisMeshRenderer;
	public Transform dmgEffect;

	internal NpcController targetController;
	internal NpcController parentController;
	internal TreeController treeController;
	
	public audioTypes audioHit;
	
	public bulletTypes bulletType;

	public float speed = 12;

	internal float currentSpeed;

	internal float moveSpeed;
	internal float attackRange;
	
	internal Quaternion startRotation;
	internal Quaternion endRotation;

	internal Transform target;

	internal Vector3 startPos;
	internal Vector3 targetPos;
	
	internal float shootTime;
	internal float targetDistance;
	
	public float maxHeight = 5;
	internal Vector3 controlPos;

	internal bool fly;
	
	private RaycastHit[] hitInfoList;
	
	public enum bulletTypes
	{
		normal,
		heal
	};

	private Procedure startProcedure;
	private Procedure shootProcedure;
	
	public void Awake ()
	{
		OwnAwake ();
	}

	private void OwnAwake ()
	{
		if (thisTransform == null) {
			thisTransform = transform;
		}
		if (thisMesh == null) {
			// Looks up a child named after objectType plus "Mesh", with the first letter
			// uppercased.
			thisMesh = thisTransform.Find (GameManager.UppercaseFirst (objectType + "Mesh")).transform;
		}
		// In menu scenes only a "demo" animation plays, if the clip exists; combat setup is
		// skipped and currentSpeed is left unset.
		if (GameManager.instance.gameScene == gameScenes.mapMenu || GameManager.instance.gameScene == gameScenes.unlockMenu) {
			startProcedure += delegate {
				if (thisMesh.animation ["demo"] != null) {
					thisMesh.animation.Play ("demo");
				}
			};
		} else {
			// Dynamite skips the DmgEffect1 and renderer lookups because it shows its effects
			// through mesh animations.
			if (objectType != objectTypes.dynamite) {
				if (dmgEffect == null) {
					dmgEffect = thisMesh.Find ("DmgEffect1").transform;
				}

				if (thisMeshRenderer == null) {
					thisMeshRenderer = thisMesh.Find (GameManager.UppercaseFirst ("" + objectType)).transform;
				}

				// Each start hides the damage effect and puts the bullet renderer back on layer 0.
				startProcedure += delegate {
					dmgEffect.gameObject.layer = (int)layerTypes.hidden;
					thisMeshRenderer.gameObject.layer = 0;
						                     
				};
			}
			currentSpeed = speed;		
		}
	}

	public void DefaultStart ()
	{
		if (startProcedure != null) {
			startProcedure ();
		}
	}
	
	internal void Shoot (NpcController controller)
	{
		parentController = controller;

		// A shot is valid only if the shooter has a tree while cutting, or an NPC target
		// otherwise; if not, the bullet is removed at once.
		if (parentController.actionState != NpcController.actionStates.cutTree && 
			parentController.targetController != null || 
			parentController.actionState == NpcController.actionStates.cutTree && 
			parentController.treeController != null) {

			if (parentController.actionState == NpcController.actionStates.cutTree) {
				target = parentController.treeController.trunk;
				treeController = parentController.treeController;
				if (objectType == objectTypes.dynamite) {
					// Dynamite lands at the trunk's lower right edge, while other bullets aim 0.6
					// below the top of the trunk bounds.
					targetPos = new Vector3 (treeController.trunk.collider.bounds.max.x, treeController.trunk.collider.bounds.min.y, -0.61f);
				} else {
					targetPos = new Vector3 (treeController.trunk.collider.bounds.max.x, treeController.trunk.collider.bounds.max.y - .6f, -0.61f);
				}
			} else {
				target = parentController.target;
				targetController = parentController.targetController;
				
				float targetZPos;
				// Aims 0.05 in front of the player's mesh or the NPC's skeleton on the z axis.
				if (targetController.objectType == objectTypes.player) {
					targetZPos = targetController.thisMesh.position.z - 0.05f;
				} else {
					targetZPos = targetController.thisSkeleton.position.z - 0.05f;
				}
				if (objectType == objectTypes.dynamite) {
					targetPos = new Vector3 (target.collider.bounds.center.x - .1f, target.collider.bounds.min.y, targetZPos);
				} else {
					targetPos = new Vector3 (target.collider.bounds.center.x, target.collider.bounds.max.y - .2f, targetZPos);
				}
			}
			startPos = thisTransform.position;
			targetDistance = Vector3.Distance (startPos, targetPos);
			// The rate falls as the distance grows: speed 12 over distance 6 gives 2, and over 24
			// gives 0.5.
			moveSpeed = currentSpeed / targetDistance;
			// For an airborne player, the control point rises above the midpoint by 30% of the
			// distance, capped at 2.5, so distance 10 adds 2.5, not 3.
			if (parentController.objectType == objectTypes.player && PlayerController.instance.groundContact!=PlayerController.groundContacts.ground) {
					controlPos = new Vector3 ((startPos.x + targetPos.x) * 0.5f, (startPos.y + targetPos.y) * 0.5f + Mathf.Clamp (targetDistance * 0.3f, 0, 2.5f), targetPos.z);
			} else { 
				// Otherwise the control height is half the distance, capped at maxHeight: distance
				// 6 gives y 3 and distance 20 gives 5.
				controlPos = new Vector3 ((startPos.x + targetPos.x) * 0.5f, Mathf.Clamp (targetDistance * 0.5f, 0, maxHeight), targetPos.z);
			}
			// Tilts from +40 to -40 degrees about z when firing rightward, mirrored when firing
			// leftward.
			if (targetPos.x >= startPos.x) {
				startRotation = Quaternion.AngleAxis (40, Vector3.forward);
				endRotation = Quaternion.AngleAxis (-40, Vector3.forward);
			} else {
				startRotation = Quaternion.AngleAxis (-40, Vector3.forward);
				endRotation = Quaternion.AngleAxis (40, Vector3.forward);
			}
			shootTime = 0;
			if (objectType == objectTypes.dynamite) {
				// Dynamite starts idle and cross-fades into "land" over 0.5 seconds.
				thisMesh.animation.Play("idle");
				thisMesh.animation.CrossFade("land", 0.5f);
			}
			fly = true;
		} else {
			Remove ();
		}
	}
	
	internal void HitStart ()
	{
		// A target on layer 18 takes the tree branch; the tree is damaged only while its health is
		// above 0.
		if (target.gameObject.layer == 18) {
			AudioManager.instance.PlayCollection (audioHit, thisTransform.position);
			if (objectType == objectTypes.dynamite) {
				DynamiteHit ();
			} else {
				Hit ();
			}
			if (treeController.health > 0) {
				treeController.TakeDamage (parentController);
			}
		} else {
			AudioManager.instance.PlayCollection (audioHit, thisTransform.position);
			// Dynamite does no damage here; the damage comes later in DynamiteDamage.
			if (objectType == objectTypes.dynamite) {
				DynamiteHit ();
			} else {
				Hit ();
				if (targetController.actionState != NpcController.actionStates.dead && targetController.health > 0) {
					targetController.TakeDamage (parentController.attackColor, parentController.damageType, parentController.damageTime, parentController.currentDamage, parentController.moveDirection, parentController.dotUnlock, parentController.stunUnlock, parentController.snareUnlock, parentController.knockBackPower);
				}
			}
		}
	}
	
	private void Hit ()
	{
		// Shows the damage effect, hides the bullet after 0.05 s and removes it after 0.1 s.
		dmgEffect.gameObject.layer = 0;
		Invoke ("HideBullet", 0.05f);
		Invoke ("Remove", 0.1f);
	}
	
	public void HideBullet ()
	{
		thisMeshRenderer.gameObject.layer = (int)layerTypes.hidden;
	}

	private void DynamiteHit ()
	{
		thisMesh.animation.Play ("land");
		Invoke ("DynamiteDamage", 1);
	}
	
	public void Remove ()
	{
		// Drops pending HideBullet, Remove or DynamiteDamage calls so they cannot fire after the
		// object is reused.
		CancelInvoke ();
		currentSpeed = speed;
		GameManager.instance.RemoveObject ((int)objectKinds.bullet, (int)objectType, thisTransform, 0);
	}

	public void DynamiteDamage ()
	{
		AudioManager.instance.PlayCollection (audioTypes.explosion, thisTransform.position);
		thisMesh.animation.Play ("hit");
		// Removal waits for the full length of the hit animation.
		Invoke ("Remove", thisMesh.animation ["hit"].length);
		// Sweeps a sphere of radius 1 from 1.3 right of the bullet at y 0, 2.6 leftward, against
		// layers 10 and 16.
		hitInfoList = Physics.SphereCastAll (new Vector2 (thisTransform.position.x + 1.3f, 0), 1, -Vector2.right, 2.6f, 1 << 10 | 1 << 16);
		for (int i=0; i < hitInfoList.Length; i++) {
			targetController = GameManager.instance.npcControllerTable [hitInfoList [i].transform];
			if (targetController != null && targetController.health > 0) {
				// The blast passes 0 for the dot, stun, snare and knockback values.
				targetController.TakeDamage (parentController.attackColor, parentController.damageType, parentController.damageTime, parentController.currentDamage, parentController.moveDirection, 0, 0, 0, 0);
			}
		}
	}
}
