/*
 * Drives one combatant that moves along the x axis: a player, a friendly unit or an enemy. It
 * wires up the mesh, effects and health bar, runs a timed state machine of idle, walk, attack,
 * heal, boost and death, and applies damage, knockback, damage over time and boosts. DefaultAwake
 * has to run before DefaultStart, because it finds child transforms, builds the hp bar and fills
 * the start, offset, dead and take-damage delegates that DefaultStart, SetMeshOffset, Dead and
 * TakeDamage later invoke. Most behaviour is driven by Invoke and InvokeRepeating timers keyed by
 * method name, which ChangeActionState starts and cancels per state. Other controllers are reached
 * through GameManager's npcControllerTable after sphere casts.
 */
using UnityEngine;

using System.Collections;

/// <summary>
/// Current hit points. DefaultStart resets this to maxHealth, and TakeDamage and HealDamage clamp
/// it to the range 0 to maxHealth.
/// </summary>
public class NpcController: MonoBehaviour {public float health = 100;
 public float speed = 0.4f;
 public float damage = 6;
 /// <summary>
 /// Sent to the target's TakeDamage as attackerDamageTime. There it sets the colour flash length,
 /// or the damage-over-time length for dot hits. DefaultAwake multiplies it by 1.2, so the default
 /// 0.15 becomes 0.18.
 /// </summary>
 public float damageTime = 0.15f;
 public float boostPower = 0.1f;
 public float healRange = 2.25f;
 /// <summary>
 /// A lower value attacks faster: AttackHit schedules the next Attack after 0.35 +
 /// currentAttackSpeed + 0 to 0.3 seconds. Boosts subtract from it.
 /// </summary>
 public float attackSpeed = 1;
 /// <summary>
 /// The delay between starting the attack clip and AttackHit applying the damage. DefaultAwake
 /// scales it by 1.1, so the default 0.4 becomes 0.44.
 /// </summary>
 public float attackTime = 0.4f;
 /// <summary>
 /// Reach of the forward sphere cast in AttackCheck and of the window in TargetInRange.
 /// SetMeshOffset widens it from defaultAttackRange by row.
 /// </summary>
 public float attackRange = 1.4f;
 /// <summary>
 /// The pause between one heal or boost cycle and the next, plus 0 to 0.5 seconds of randomness.
 /// BoostStats shortens it for units and keeps the earlier value in oldHealSpeed so BoostStatsEnd
 /// can restore it.
 /// </summary>
 public float healSpeed = 1;
 public float oldHealSpeed = 1;
 public objectKinds objectKind;
 public objectTypes objectType;
 public objectTypes bulletType;
 public attackTypes attackType;
 public damageTypes damageType;
 /// <summary>
 /// Set to dot while a DotDamage coroutine runs. TakeDamage, ResetColor and HealDamage read it to
 /// avoid overriding the dot colour or starting a second coroutine.
 /// </summary>
 internal damageStates damageState;
 public attackColors attackColor;
 public Transform thisTransform;
 public BoxCollider thisCollider;
 public bool thisActive;
 internal UnitController unitController;
 internal EnemyController enemyController;
 /// <summary>
 /// Reference to this same controller, set in DefaultAwake. It is handed to a bullet's Shoot as its
 /// owner.
 /// </summary>
 internal NpcController npcController;
 internal HpBarRotationLock hpBarRotationLock;
 internal Transform target;
 /// <summary>
 /// The controller of the current target, looked up from target. ChooseTarget also overwrites it
 /// while scanning candidates, before AttackCheck sets it again.
 /// </summary>
 internal NpcController targetController;
 private NpcController healTargetController;
 /// <summary>
 /// Scratch reference reused by the heal and boost scans.
 /// </summary>
 internal NpcController tempTargetController;
 internal TreeController treeController;
 public Transform thisMesh;
 public Transform thisShadow;
 public Transform thisSkeleton;
 public Transform thisMeshRenderer;
 public Transform thisUnlockMesh;
 public Transform thisHead;
 public Transform dmgEffects;
 public Transform knockEffect;
 public Transform stunEffect;
 /// <summary>
 /// Row offset given to SetMeshOffset. Effect placement multiplies it so that units in different
 /// rows do not overlap.
 /// </summary>
 internal int thisOffset;
 internal int thisZOffset;
 internal Transform hpBar;
 private Transform hpBarGreen;
 private Transform hpBarYellow;
 private Transform hpBarRed;
 internal Transform hpBarFrame;
 /// <summary>
 /// Points at whichever bar, green or yellow, currently shows remaining health. CheckCurrentSlider
 /// swaps it at 40 percent.
 /// </summary>
 internal Transform hpBarSlider;
 public Transform healEffect;
 public Transform healCircleEffect;
 public Transform boostEffect;
 /// <summary>
 /// Set in DefaultAwake: right for units other than the crocodile, left for enemies and the
 /// crocodile. runAway turns units to the left. Many range and edge checks branch on it.
 /// </summary>
 internal Vector2 moveDirection;
 public Transform shootEffect;
 public AudioSource thisAudioLoop;
 public audioTypes audioStart;
 public audioTypes audioIdle;
 public audioTypes audioSpecial;
 public audioTypes audioGrunt;
 private audioTypes audioAttack;
 public audioTypes audioAttack1;
 public audioTypes audioAttack2;
 public audioTypes audioDead;
 /// <summary>
 /// True between BoostStats and BoostStatsEnd. ChangeSpeed and ChangeAttackSpeed read it to keep
 /// the boost amount when they recompute stats.
 /// </summary>
 private bool boosted;
 internal float bulletXOffset;
 internal float bulletYOffset;
 internal LayerMask targetLayer;
 internal string attackAnimation;
 internal string cutTreeAnimation;
 /// <summary>
 /// Stays empty when the mesh has no attack1 clip. Attack tests the length of clipAttack2 to decide
 /// whether a second clip exists.
 /// </summary>
 internal string clipAttack1 = string.Empty;
 internal string clipAttack2 = string.Empty;
 internal string clipCutTree1 = string.Empty;
 internal string clipCutTree2 = string.Empty;
 internal actionStates actionState;
 internal actionStates nextActionState;
 public Transform truckSmoke;
 /// <summary>
 /// Set for half of currentAttackSpeed after leaving the attack or cutTree state. Re-entering
 /// either state during that window delays the first swing instead of swinging at once.
 /// </summary>
 private bool attackDelay;
 internal bool gettingKnocked;
 /// <summary>
 /// Marks that a dot hit arrived while a dot was already running. DotDamage reads it when it
 /// finishes.
 /// </summary>
 private bool dotDamage;
 /// <summary>
 /// The unlock values below are passed on every melee hit: dotUnlock as the attack slow, stunUnlock
 /// as the stun time and snareUnlock as the snare time. enrageUnlock multiplies damage when health
 /// is low.
 /// </summary>
 internal float dotUnlock;
 internal float stunUnlock;
 internal float boostUnlock;
 internal float enrageUnlock;
 internal float snareUnlock;
 internal bool stunned;
 private bool enraged;
 private bool tookDamage;
 private bool carDot;
 private bool pepperEffect;
 internal float currentSpeed;
 internal float currentDamage;
 public float healPower;
 private float thisBoostAmount;
 internal float currentAttackSpeed;
 private Transform birdMouth;
 /// <summary>
 /// Percent chance, compared with a roll of 0 to 99, that a knockback-type melee hit knocks the
 /// target back.
 /// </summary>
 internal int knockBackChance;
 internal float knockBackPowerBase;
 /// <summary>
 /// Alternates between knockBackPowerBase and 0 in AttackHit. Its value is passed to the target and
 /// drives the distance and speed of the knockback.
 /// </summary>
 internal float knockBackPower;
 private Transform bullet;
 /// <summary>
 /// Progress from 0 to 1 along the Bezier curve from knockStartPos through knockControlPos to
 /// knockTargetPos in KnockBackAnim.
 /// </summary>
 private float knockMoveTime;
 private Vector2 knockStartPos;
 private Vector2 knockControlPos;
 private Vector2 knockTargetPos;
 private int dropType;
 private Transform dropTransform;
 private float hpPercent;
 /// <summary>
 /// Fade amount written to the fade material's _Fade. It goes from 1 down to 0 or below in FadeOut,
 /// and EatenByBirdAnim polls it to know when the fade is done.
 /// </summary>
 public float currentFade;
 /// <summary>
 /// Multicast delegates filled in DefaultAwake according to kind and type. A delegate with nothing
 /// added stays null, which is why DefaultStart and SetMeshOffset check before calling.
 /// </summary>
 private Procedure startProcedure;
 private Procedure setOffsetProcedure;
 private Procedure deadProcedure;
 private Procedure takeDamageProcedure;
 /// <summary>
 /// Base positions and range captured in DefaultAwake. SetMeshOffset always adds to these saved
 /// values, so repeated calls do not accumulate offsets.
 /// </summary>
 private Vector3 skeletonPos;
 private float defaultAttackRange;
 private Vector3 hpBarPosition;
 private RaycastHit[] attackCheckSpherecast;
 private RaycastHit attackCheckHitInfo;
 private RaycastHit stopHitInfo;
 private RaycastHit[] hitList;
 /// <summary>
 /// Multiplier from ChangeSpeed. It applies on top of the base speed and any boost, and ResetSpeed
 /// returns it to 1.
 /// </summary>
 internal float speedModifier = 1;
 internal float animationWalkSpeed = 1;
 internal float attackSpeedModifier = 1;
 private attackColors healColor = attackColors.blue;
 private float healColorTime = 0.5f;
 private Vector2 stunEffectPos = new Vector2(0, 0);
 /// <summary>
 /// Upper bound for health and denominator for hpPercent and heal target choice. DefaultStart
 /// copies it into health.
 /// </summary>
 internal float maxHealth = 100f;
 /// <summary>
 /// Wires the object once. Each lookup runs only when the field is still unset, so references
 /// assigned in the inspector are kept. It then registers the per-kind and per-type delegates that
 /// later calls run.
 /// </summary>
 internal void DefaultAwake () {
  if (npcController == null) {
   npcController = this;
  }
  if (thisTransform == null) {
   thisTransform = transform;
  }
  if (thisMesh == null) {
   // The mesh child is found by name: objectType followed by "Mesh", with the first letter
   // uppercased.
   thisMesh = thisTransform.Find(GameManager.UppercaseFirst(objectType + "Mesh")).transform;
  }
  // Inactive objects stop after the basic references. They get no animation layers, hp bar or
  // procedures.
  if (thisActive) {
   // The block is skipped in the map and unlock menus.
   if (GameManager.instance.gameScene != gameScenes.mapMenu && GameManager.instance.gameScene != gameScenes.unlockMenu) {
    if (thisMeshRenderer == null) {
     thisMeshRenderer = thisMesh.Find(GameManager.UppercaseFirst(objectType + string.Empty)).transform;
    }
    if (dmgEffects == null) {
     // Ranged attackers get no damage effects, except jackDynamite.
     if (attackType != attackTypes.ranged || objectType == objectTypes.jackDynamite) {
      if (thisMesh.Find("DmgEffects") != null) {
       dmgEffects = thisMesh.Find("DmgEffects").transform;
      }
     }
    }
    // In legacy animation a higher layer takes precedence. Damage on layer 2 and attacks on layer
    // 3 therefore play over the walk and idle clips on layer 0.
    thisMesh.animation["damage"].layer = 2;
    thisMesh.animation["damage"].speed = 0.8f;
    // The clip name is stored only when the clip exists, so clipAttack1 and clipAttack2 stay empty
    // for meshes without them.
    if (thisMesh.animation["attack1"]) {
     thisMesh.animation["attack1"].layer = 3;
     clipAttack1 = "attack1";
    }
    if (thisMesh.animation["attack2"]) {
     thisMesh.animation["attack2"].layer = 3;
     clipAttack2 = "attack2";
    }
    if (objectType == objectTypes.jackBigAxe) {
     thisMesh.animation["dead"].speed = 0.7f;
    } else {
     thisMesh.animation["dead"].speed = 0.8f;
    }
    // Everything in this branch is for units and enemies. The player takes the short branch at the
    // bottom.
    if (objectType != objectTypes.player) {
     if (thisCollider == null) {
      thisCollider = thisTransform.GetComponent<BoxCollider>();
     }
     if (thisShadow == null) {
      thisShadow = thisMesh.Find("Shadow").transform;
     }
     if (thisSkeleton == null) {
      thisSkeleton = thisMesh.Find("Skeleton").transform;
     }
     // The damage effects are shown on start, repositioned by row on every SetMeshOffset and
     // hidden on death.
     if (dmgEffects != null) {
      startProcedure += delegate {
       GameManager.SetLayer(dmgEffects, 0);
      }
      ;
      setOffsetProcedure += delegate {
       // The effect is placed 0.01 in front of the skeleton's z so it draws over the body.
       dmgEffects.localPosition = new Vector3(0, thisOffset * 0.04f, thisSkeleton.position.z - 0.01f);
      }
      ;
      deadProcedure += delegate {
       GameManager.SetLayer(dmgEffects, (int)layerTypes.hidden);
      }
      ;
     }
     startProcedure += delegate {
      thisShadow.gameObject.layer = 0;
     }
     ;
     if (thisHead == null) {
      FindHead();
     }
     // createHpBar places the bar relative to thisHead, so FindHead has to run first.
     createHpBar();
     // The saved localPosition is taken after createHpBar parents the bar, so it is relative to
     // the head or its parent.
     skeletonPos = thisSkeleton.localPosition;
     defaultAttackRange = attackRange;
     hpBarPosition = hpBar.localPosition;
     if (stunEffect != null) {
      stunEffectPos = stunEffect.parent.localPosition;
     }
     if (objectKind == objectKinds.enemy) {
      moveDirection = - Vector2.right;
      takeDamageProcedure += new Procedure(TakeDamageEnemy);
      // The looping idle sound is attached only when sfx is enabled at wake time. Changing the
      // setting later does not add or remove it.
      if (audioIdle != audioTypes.none && DataManager.settings["sfx"] == 1) {
       startProcedure += new Procedure(IdleSound);
       deadProcedure += new Procedure(IdleSoundStop);
      }
      deadProcedure += delegate {
       // Loot waits for the full length of the dead clip, so it appears as the body lands. The
       // kill counter goes up immediately.
       Invoke("DropLoot", thisMesh.animation["dead"].clip.length);
       GameManager.instance.enemiesKilled++;
      }
      ;
      if (GameManager.level == 0) {
       deadProcedure += delegate {
        GuiManager.instance.SetJackNumber(GameManager.instance.enemiesKilled);
       }
       ;
      }
     } else {
      takeDamageProcedure += new Procedure(TakeDamageUnit);
      if (objectType != objectTypes.crocodile) {
       moveDirection = Vector2.right;
      } else {
       moveDirection = - Vector2.right;
      }
     }
     // Trucks run after SetMeshOffset has placed the skeleton, so they shift it a further 0.06 up
     // and 1.3 back in z on each offset change.
     if (objectType == objectTypes.jackTruck || objectType == objectTypes.jackBigTruck) {
      setOffsetProcedure += delegate {
       thisSkeleton.localPosition = new Vector3(thisSkeleton.localPosition.x, thisSkeleton.localPosition.y + 0.06f, thisSkeleton.localPosition.z + 1.3f);
      }
      ;
     }
     // Only one special role applies: deer and jackMedic heal, jackBoss and lion boost, and other
     // ranged types get shoot effects and bullet setup.
     if (objectType == objectTypes.deer || objectType == objectTypes.jackMedic) {
      if (healEffect == null) {
       healEffect = thisTransform.Find("HealEffectMesh").transform;
      }
      if (healCircleEffect == null) {
       healCircleEffect = thisMesh.Find("HealCircleEffect").transform;
      }
      startProcedure += new Procedure(HealerStart);
      setOffsetProcedure += delegate {
       healCircleEffect.localPosition = new Vector3(0, thisOffset * 0.006f, thisSkeleton.position.z + 0.01f);
      }
      ;
      deadProcedure += delegate {
       healCircleEffect.transform.gameObject.layer = (int)layerTypes.hidden;
      }
      ;
      GameManager.PreSampleAnimation(healEffect.animation);
     } else if (objectType == objectTypes.jackBoss || objectType == objectTypes.lion) {
      if (boostEffect == null) {
       boostEffect = thisMesh.Find("BoostEffect").transform;
      }
      startProcedure += new Procedure(BoosterStart);
      setOffsetProcedure += delegate {
       boostEffect.localPosition = new Vector3(0, thisOffset * 0.006f, thisSkeleton.position.z + 0.01f);
      }
      ;
      deadProcedure += delegate {
       boostEffect.transform.gameObject.layer = (int)layerTypes.hidden;
      }
      ;
     } else if (attackType == attackTypes.ranged) {
      if (shootEffect == null && thisMesh.Find("ShootEffect") != null) {
       shootEffect = thisMesh.Find("ShootEffect");
      }
      if (shootEffect != null) {
       startProcedure += delegate {
        shootEffect.transform.gameObject.layer = 0;
       }
       ;
       setOffsetProcedure += delegate {
        shootEffect.localPosition = new Vector3(0, thisOffset * 0.006f, thisSkeleton.position.z - 0.01f);
       }
       ;
       deadProcedure += delegate {
        shootEffect.transform.gameObject.layer = (int)layerTypes.hidden;
       }
       ;
      }
      // Has GameManager prepare bullet objects of bulletType, with the argument 2, before the
      // first shot.
      GameManager.instance.PrepareObject((int)objectKinds.bullet, ( int ) bulletType, 2);
      // Bullets spawn 0.8 ahead of the collider centre on the side the object faces. jackGun
      // overrides both offsets.
      if (moveDirection == - Vector2.right) {
       bulletXOffset = - 0.8f;
      } else {
       bulletXOffset = 0.8f;
      }
      if (objectType == objectTypes.jackGun) {
       bulletXOffset = - 1.4f;
       bulletYOffset = - 0.57f;
      }
     }
     deadProcedure += new Procedure(NpcDead);
    } else {
     GameManager.instance.PrepareObject((int)objectKinds.bullet, ( int ) bulletType, 2);
     deadProcedure += new Procedure(PlayerDead);
     takeDamageProcedure += new Procedure(TakeDamagePlayer);
    }
    // Both timings are scaled every time this block runs. With the defaults, damageTime goes from
    // 0.15 to 0.18 and attackTime from 0.4 to 0.44.
    damageTime = damageTime * 1.2f;
    attackTime = attackTime * 1.1f;
   }
  }
 }

 /// <summary>
 /// Tries two skeleton layouts for the head. If neither path exists, thisHead stays null.
 /// </summary>
 private void FindHead () {
  if (thisMesh.Find("Skeleton/Head") != null) {
   thisHead = thisMesh.Find("Skeleton/Head").transform;
  } else if (thisMesh.Find("Skeleton/Back/Head") != null) {
   thisHead = thisMesh.Find("Skeleton/Back/Head").transform;
  }
 }

 /// <summary>
 /// Builds the overhead hp bar and, for enemies, the stun effect. Each type gets its own offset
 /// from the head's world position. Types without their own stunEffectPos keep whatever value the
 /// field already holds. For example, a tiger's bar is placed 0.2 left of and 0.8 above the head.
 /// </summary>
 private void createHpBar () {
  Vector2 hpBarPosition;
  switch (objectType) {
  case objectTypes.jackBigTruck :
   hpBarPosition = new Vector2(thisHead.position.x - 3f, thisHead.position.y + 2.3f);
   break;
  case objectTypes.jackTruck :
   hpBarPosition = new Vector2(thisHead.position.x - 0.2f, thisHead.position.y + 1.65f);
   stunEffectPos = new Vector2(thisHead.position.x - 0.2f, thisHead.position.y + 1.2f);
   break;
  case objectTypes.jackAxeHelmet :
   hpBarPosition = new Vector2(thisHead.position.x, thisHead.position.y + 1.2f);
   stunEffectPos = new Vector2(thisHead.position.x, thisHead.position.y + 0.75f);
   break;
  case objectTypes.jackSawHelmet :
   hpBarPosition = new Vector2(thisHead.position.x, thisHead.position.y + 1.2f);
   stunEffectPos = new Vector2(thisHead.position.x, thisHead.position.y + 0.75f);
   break;
  case objectTypes.jackChainsaw :
   hpBarPosition = new Vector2(thisHead.position.x - 0.1f, thisHead.position.y + 1.2f);
   stunEffectPos = new Vector2(thisHead.position.x - 0.1f, thisHead.position.y + 0.75f);
   break;
  case objectTypes.tiger :
   hpBarPosition = new Vector2(thisHead.position.x - 0.2f, thisHead.position.y + 0.8f);
   break;
  case objectTypes.panda :
   hpBarPosition = new Vector2(thisHead.position.x - 0.1f, thisHead.position.y + 1.1f);
   break;
  case objectTypes.cobra :
   hpBarPosition = new Vector2(thisHead.position.x + 0.1f, thisHead.position.y + 0.7f);
   break;
  case objectTypes.deer :
   hpBarPosition = new Vector2(thisHead.position.x - 0.1f, thisHead.position.y + 1.22f);
   break;
  case objectTypes.rhino :
   hpBarPosition = new Vector2(thisHead.position.x, thisHead.position.y + 1.22f);
   break;
  case objectTypes.ape :
   hpBarPosition = new Vector2(thisHead.position.x - 0.05f, thisHead.position.y + 1.05f);
   break;
  default :
   hpBarPosition = new Vector2(thisHead.position.x - 0.1f, thisHead.position.y + 1.15f);
   stunEffectPos = new Vector2(thisHead.position.x - 0.1f, thisHead.position.y + 0.7f);
   break;
  }
  // Only enemies get a stun effect, and never jackBigTruck. Its first child is what later calls
  // show, hide and animate.
  if (objectKind == objectKinds.enemy && PrefabManager.instance.stunEffect != null && objectType != objectTypes.jackBigTruck) {
   Transform stunEffectTransform = Instantiate(PrefabManager.instance.stunEffect, stunEffectPos, Quaternion.identity) as Transform;
   stunEffectTransform.parent = thisHead;
   stunEffect = stunEffectTransform.GetChild(0);
  }
  hpBar = Instantiate(PrefabManager.instance.hpBar, hpBarPosition, Quaternion.identity) as Transform;
  // For these four types the bar hangs from the head's parent rather than the head itself.
  if (objectType == objectTypes.rhino || objectType == objectTypes.cobra || objectType == objectTypes.crocodile || objectType == objectTypes.deer) {
   hpBar.parent = thisHead.parent;
  } else {
   hpBar.parent = thisHead;
  }
  setHpBar(hpBar);
  // Adds the HpBarRotationLock component and hands it the bar. UpdateHpBar enables it and
  // HideHpBar disables it.
  hpBarRotationLock = thisTransform.gameObject.AddComponent<HpBarRotationLock>();
  hpBarRotationLock.hpBar = hpBar;
 }

 /// <summary>
 /// Finds the green, yellow, red and frame parts of a bar by child name. The player's bar uses UI
 /// names and publishes its frame to PlayerController. hpBar is only taken from the argument when
 /// it is still unset.
 /// </summary>
 internal void setHpBar (Transform bar) {
  if (hpBar == null) {
   hpBar = bar;
  }
  if (objectType != objectTypes.player) {
   hpBarGreen = bar.Find("HpBarGreenMesh").transform;
   hpBarYellow = bar.Find("HpBarYellowMesh").transform;
   hpBarRed = bar.Find("HpBarRedMesh").transform;
   hpBarFrame = bar.Find("HpBarFrameMesh").transform;
  } else {
   hpBarGreen = bar.Find("UIPlayerHpBarGreenMesh").transform;
   hpBarYellow = bar.Find("UIPlayerHpBarYellowMesh").transform;
   hpBarRed = bar.Find("UIPlayerHpBarRedMesh").transform;
   hpBarFrame = bar.Find("UIPlayerHpBarFrameMesh/Frame").transform;
   PlayerController.instance.playerHpBarFrame = hpBarFrame;
  }
  // The idle clips are frozen at speed 0. UpdateHpBar then uses their normalizedTime as a static
  // fill position rather than playing them.
  hpBarGreen.animation["idle"].speed = 0;
  hpBarYellow.animation["idle"].speed = 0;
  hpBarRed.animation["idle"].speed = 0;
  hpBarSlider = hpBarGreen;
 }

 /// <summary>
 /// Returns health, flags, modifiers and animation speeds to their base values. It then runs
 /// startProcedure and tells the unit or enemy companion controller to begin. The player has
 /// neither companion call.
 /// </summary>
 internal void DefaultStart () {
  thisBoostAmount = 0;
  enraged = false;
  gettingKnocked = false;
  stunned = false;
  damageState = damageStates.none;
  attackDelay = false;
  boosted = false;
  speedModifier = 1;
  attackSpeedModifier = 1;
  carDot = false;
  tookDamage = false;
  health = maxHealth;
  // Kangaroos keep their authored attack1 speed. Every other attack clip plays at 0.8.
  if (thisMesh.animation["attack1"] && objectType != objectTypes.kangaroo) {
   thisMesh.animation["attack1"].speed = 0.8f;
  }
  if (thisMesh.animation["attack2"]) {
   thisMesh.animation["attack2"].speed = 0.8f;
  }
  if (objectType == objectTypes.tiger) {
   animationWalkSpeed = 1.2f;
  }
  thisMesh.animation["walk"].speed = animationWalkSpeed;
  currentSpeed = speed;
  currentAttackSpeed = attackSpeed;
  currentDamage = damage;
  // The player's path adds nothing to startProcedure, so it can be null here.
  if (startProcedure != null) {
   startProcedure();
  }
  if (objectKind == objectKinds.unit) {
   unitController.AddStart();
  } else if (objectKind == objectKinds.enemy) {
   enemyController.AddStart();
  }
 }

 /// <summary>
 /// Shows the heal circle and starts the heal loop of AEHeal, AEHealTarget and AEHealEnd. StopCheck
 /// then runs every half second to decide between walking and waiting.
 /// </summary>
 private void HealerStart () {
  if (healCircleEffect.gameObject.layer != 0) {
   GameManager.SetLayer(healCircleEffect, 0);
  }
  AEHeal();
  InvokeRepeating("StopCheck", 0.5f, 0.5f);
 }

 private void BoosterStart () {
  if (boostEffect.gameObject.layer != 0) {
   boostEffect.gameObject.layer = 0;
  }
  AEBoost();
  InvokeRepeating("StopCheck", 0.5f, 0.5f);
 }

 /// <summary>
 /// Stops every timer and coroutine and the animation. Remove calls this before handing the object
 /// back to GameManager.
 /// </summary>
 private void DeActivate () {
  StopAllInvokes();
  thisMesh.animation.Stop();
 }

 /// <summary>
 /// Registers the loop source with AudioManager's list of looping sources before playing the idle
 /// clip. IdleSoundStop removes it again.
 /// </summary>
 private void IdleSound () {
  AudioManager.instance.loopingAudioSources.Add(thisAudioLoop);
  thisAudioLoop.clip = AudioManager.instance.GetClip(ref audioIdle);
  thisAudioLoop.Play();
 }

 private void IdleSoundStop () {
  if (AudioManager.instance.loopingAudioSources.Contains(thisAudioLoop)) {
   AudioManager.instance.loopingAudioSources.Remove(thisAudioLoop);
  }
  thisAudioLoop.Stop();
 }

 /// <summary>
 /// Places the object in its row. A larger offset raises the skeleton and bar slightly, pushes the
 /// skeleton further back in z and extends attack reach. Example with offset 2, zOffset 1 and a
 /// range of 1.4: y rises by 0.014, z becomes -3.07 and attackRange becomes 1.76.
 /// </summary>
 internal void SetMeshOffset (int offset, int zOffset) {
  thisSkeleton.localPosition = new Vector3(skeletonPos.x, skeletonPos.y + offset * 0.007f, - 2f - offset * 0.5f - zOffset * 0.07f);
  attackRange = defaultAttackRange + offset * 0.18f;
  hpBar.localPosition = new Vector3(hpBarPosition.x, hpBarPosition.y + offset * 0.007f, - 0.01f);
  thisOffset = offset;
  thisZOffset = zOffset;
  if (setOffsetProcedure != null) {
   setOffsetProcedure();
  }
  if (stunEffect != null) {
   // The stun parent is placed from its position saved in DefaultAwake, like the hp bar.
   stunEffect.parent.localPosition = new Vector3(stunEffectPos.x, stunEffectPos.y + offset * 0.007f, - 0.01f);
  }
 }

 /// <summary>
 /// Applies a movement multiplier that lasts sec seconds. Stats are recomputed only when the
 /// modifier changes, but the reset timer restarts on every call. Example: speed 0.4, boosted by
 /// 0.1, modifier 0.6 gives currentSpeed (0.4 + 0.1) × 0.6 = 0.3.
 /// </summary>
 internal void ChangeSpeed (float modifier, float sec = 10) {
  if (actionState != actionStates.dead) {
   if (modifier != speedModifier) {
    speedModifier = modifier;
    if (boosted) {
     currentSpeed = (speed + thisBoostAmount) * speedModifier;
     thisMesh.animation["walk"].speed = (animationWalkSpeed + thisBoostAmount * 0.5f) * speedModifier;
    } else {
     currentSpeed = speed * speedModifier;
     thisMesh.animation["walk"].speed = animationWalkSpeed * speedModifier;
    }
   }
   if (IsInvoking("ResetSpeed")) {
    CancelInvoke("ResetSpeed");
   }
   Invoke("ResetSpeed", sec);
  }
 }

 public void ResetSpeed () {
  ChangeSpeed(1, 10);
 }

 /// <summary>
 /// A modifier above 1 slows attacks and one below 1 speeds them up, because currentAttackSpeed is
 /// added to the delay between swings. When boosted, the boost is subtracted first: attackSpeed 1,
 /// boost 0.1 and modifier 0.1 give 0.09.
 /// </summary>
 internal void ChangeAttackSpeed (float modifier, float sec = 10) {
  if (actionState != actionStates.dead) {
   if (modifier != attackSpeedModifier) {
    attackSpeedModifier = modifier;
    if (boosted) {
     currentAttackSpeed = (attackSpeed - thisBoostAmount) * attackSpeedModifier;
    } else {
     currentAttackSpeed = attackSpeed * attackSpeedModifier;
    }
   }
   if (IsInvoking("ResetAttackSpeed")) {
    CancelInvoke("ResetAttackSpeed");
   }
   Invoke("ResetAttackSpeed", sec);
  }
 }

 public void ResetAttackSpeed () {
  ChangeAttackSpeed(1, 10);
 }

 /// <summary>
 /// Runs every 0.1 seconds for walking units. Right-movers stop at the right edge of the level, and
 /// once within 1.8 of it they start one delayed car damage tick, guarded by carDot. Level 1 is
 /// exempt. Left-movers are removed once fully past x = -2.
 /// </summary>
 public void WalkCheck () {
  if (moveDirection == Vector2.right) {
   if (thisTransform.collider.bounds.max.x + attackRange * 0.5 > GameManager.instance.levelWidth) {
    NewActionState(actionStates.idle);
   }
   if (! carDot && GameManager.instance.gameState == gameStates.running && actionState != actionStates.cheer) {
    if (thisTransform.collider.bounds.max.x + 1.8f > GameManager.instance.levelWidth) {
     carDot = true;
     if (GameManager.level != 1) {
      Invoke("CarDotDamage", Random.Range(0.25f, 1f));
     }
    }
   }
  } else if (thisTransform.collider.bounds.max.x < - 2f) {
   StopAllInvokes();
   NewActionState(actionStates.idle);
   Remove();
  }
 }

 /// <summary>
 /// Deals a dot hit of maxHealth × carDotDmg with a duration of 2000. DotDamage keeps ticking every
 /// 2 seconds for as long as the object lives and the game runs. The tooltip is shown only once and
 /// only after level 1.
 /// </summary>
 public void CarDotDamage () {
  if (GameManager.instance.gameState == gameStates.running && actionState != actionStates.cheer) {
   TakeDamage(attackColors.green, damageTypes.dot, 2000, maxHealth * GameManager.instance.carDotDmg, - Vector2.right, 0, 0, 0, 0);
   if (DataManager.tooltipStatus[19] == 0 && GameManager.level > 1 && ! GuiManager.instance.tooltipShowing) {
    GuiManager.instance.NewTooltip(19, false);
   }
  }
 }

 /// <summary>
 /// Deals 20 at once, then a 10-second dot. The loop runs for i = 0, 2, 4, 6 and 8, giving five
 /// ticks of RoundToInt(6) = 6, or 50 damage in total, while also slowing movement to 0.6 for 10
 /// seconds.
 /// </summary>
 public void MushroomDotDamage () {
  TakeDamage(attackColors.green, damageTypes.dot, 10, 20, Vector2.right, 0, 0, 0, 0);
  ChangeSpeed(0.6f, 10);
 }

 /// <summary>
 /// Polled every 0.1 seconds while idle or walking. A radius-1 sphere is cast forward from 1.5
 /// inside the leading edge over attackRange on targetLayer. A hit either switches to attack or,
 /// failing that, decides whether to walk. Knocked or stunned objects skip the check entirely.
 /// </summary>
 public void AttackCheck () {
  if (gettingKnocked || stunned) {
   return;
  }
  if (moveDirection == Vector2.right) {
   attackCheckSpherecast = Physics.SphereCastAll(new Vector3(thisTransform.collider.bounds.max.x - 1.5f, 0, 0), 1, ( Vector3 ) moveDirection, attackRange, ( int ) targetLayer);
  } else {
   attackCheckSpherecast = Physics.SphereCastAll(new Vector3(thisTransform.collider.bounds.min.x + 1.5f, 0, 0), 1, ( Vector3 ) moveDirection, attackRange, ( int ) targetLayer);
  }
  if (attackCheckSpherecast.Length > 0) {
   // The first hit is taken directly when it is alone, when the attacker is the player, or when it
   // lies on layer 10. Otherwise ChooseTarget picks among the hits.
   if (attackCheckSpherecast.Length == 1 || objectType == objectTypes.player || attackCheckSpherecast[0].transform.gameObject.layer == 10) {
    target = attackCheckSpherecast[0].transform;
   } else {
    target = ChooseTarget();
   }
   if (target != null) {
    targetController = GameManager.instance.npcControllerTable[target];
    if (targetController != null && targetController.health > 0) {
     if (objectKind == objectKinds.unit) {
      NewActionState(actionStates.attack);
      return;
     } else {
      // Enemies attack the player only while it stands or walks. Melee enemies may do so from up
      // to 2 past the level width, ranged enemies from 0.5 past it.
      if (targetController.objectKind == objectKinds.player && (targetController.actionState == actionStates.stand || targetController.actionState == actionStates.playerWalk)) {
       if (attackType == attackTypes.melee) {
        if (thisTransform.collider.bounds.min.x < GameManager.instance.levelWidth + 2f) {
         NewActionState(actionStates.attack);
         return;
        }
       }
       if (attackType == attackTypes.ranged) {
        if (thisTransform.collider.bounds.min.x < GameManager.instance.levelWidth + 0.5f) {
         NewActionState(actionStates.attack);
         return;
        }
       }
      } else if (thisTransform.collider.bounds.min.x < GameManager.instance.levelWidth && targetController.objectType != objectTypes.crocodile || targetController.objectType == objectTypes.crocodile && thisTransform.collider.bounds.min.x < GameManager.instance.levelWidth + 3.5f) {
       NewActionState(actionStates.attack);
       return;
      }
     }
    }
   }
  }
  // Runs only when no attack began. Walking, boosting and healing states are left alone. Boss and
  // medic enemies never start walking here, and neither do lions, deer or collecting units. Other
  // units walk while clear of the right edge, and the crocodile always walks.
  if (actionState != actionStates.walk && actionState != actionStates.boost && actionState != actionStates.heal) {
   if (objectKind == objectKinds.enemy) {
    if (objectType != objectTypes.jackBoss && objectType != objectTypes.jackMedic && actionState != actionStates.cutTree) {
     NewActionState(actionStates.walk);
    }
   } else {
    if (objectType != objectTypes.lion && objectType != objectTypes.deer && actionState != actionStates.collect) {
     if (objectType == objectTypes.crocodile || thisTransform.collider.bounds.max.x + attackRange * 0.5f < GameManager.instance.levelWidth) {
      NewActionState(actionStates.walk);
     }
    }
   }
  }
 }

 /// <summary>
 /// Prefers the first living hit that has not taken damage within the last second, which spreads
 /// attacks across a group. If every candidate was hit recently, it falls back to the first hit.
 /// </summary>
 private Transform ChooseTarget () {
  for (int i = 0; i < attackCheckSpherecast.Length; i++) {
   targetController = GameManager.instance.npcControllerTable[attackCheckSpherecast[i].transform];
   if (targetController != null && ! targetController.tookDamage && targetController.health > 0) {
    return attackCheckSpherecast[i].transform;
   }
  }
  return attackCheckSpherecast[0].transform;
 }

 /// <summary>
 /// Checks whether checkTarget lies in a window in front of this object. For right-movers the
 /// target's left edge must lie between max.x - 0.6 and max.x - 0.4 + attackRange. With max.x 5 and
 /// range 1.4, that is 4.4 to 6.0.
 /// </summary>
 internal bool TargetInRange (Transform checkTarget) {
  if (moveDirection == Vector2.right) {
   if (checkTarget.collider.bounds.min.x < thisTransform.collider.bounds.max.x - 0.4f + attackRange) {
    if (checkTarget.collider.bounds.min.x > thisTransform.collider.bounds.max.x - 0.6f) {
     return true;
    }
   }
  } else {
   // Tree cutting uses the enemy's treeAttackRange with no near limit. The layer 10 branch reads
   // PlayerController's collider and counts only when the target's y is below 0.5.
   if (objectKind == objectKinds.enemy && actionState == actionStates.cutTree) {
    if (checkTarget.collider.bounds.max.x > thisTransform.collider.bounds.min.x + 0.4f - enemyController.treeAttackRange) {
     return true;
    }
   } else if (objectKind == objectKinds.enemy && checkTarget.gameObject.layer == 10) {
    if (checkTarget.position.y < 0.5f) {
     if (PlayerController.instance.playerCollider.bounds.max.x > thisTransform.collider.bounds.min.x + 0.4f - attackRange) {
      if (PlayerController.instance.playerCollider.bounds.max.x < thisTransform.collider.bounds.min.x + 0.6f) {
       return true;
      }
     }
    }
   } else {
    // The default left-facing window is 1.6 times wider. With min.x 10 and range 1.4, the target's
    // right edge must lie between 8.16 and 10.6.
    if (checkTarget.collider.bounds.max.x > thisTransform.collider.bounds.min.x + 0.4f - attackRange * 1.6f) {
     if (checkTarget.collider.bounds.max.x < thisTransform.collider.bounds.min.x + 0.6f) {
      return true;
     }
    }
   }
  }
  return false;
 }

 /// <summary>
 /// Starts one swing if the target is still alive and in range, otherwise ends the attack after 0.2
 /// seconds. Against a player who is neither standing nor walking, AttackEnd fires after 0.2
 /// seconds. Its move to idle runs AttackStop, which cancels the AttackHit due at 0.44 seconds.
 /// </summary>
 public void Attack () {
  if (! gettingKnocked && ! stunned && actionState == actionStates.attack && targetController != null && targetController.health > 0 && TargetInRange(target)) {
   if (targetController.objectKind == objectKinds.player && targetController.actionState != actionStates.stand && targetController.actionState != actionStates.playerWalk) {
    Invoke("AttackEnd", 0.2f);
   }
   // Random.Range over ints excludes 100, so a roll of 51 to 99 picks the second clip: 49 percent
   // when it exists.
   if (clipAttack2.Length > 0 && Random.Range(0, 100) > 50) {
    attackAnimation = clipAttack2;
    audioAttack = audioAttack2;
   } else {
    attackAnimation = clipAttack1;
    audioAttack = audioAttack1;
   }
   // The big truck always grunts, at its collider's left edge. Others with a grunt clip do so on a
   // roll of 61 to 99, which is 39 percent.
   if (objectType == objectTypes.jackBigTruck) {
    AudioManager.instance.PlayCollection(audioGrunt, new Vector3(thisCollider.bounds.min.x, 0, 0));
   } else if (audioGrunt != audioTypes.none && Random.Range(0, 100) > 60) {
    AudioManager.instance.PlayCollection(audioGrunt, thisTransform.position);
   }
   thisMesh.animation.CrossFade(attackAnimation, 0.1f);
   Invoke("AttackHit", attackTime);
  } else {
   Invoke("AttackEnd", 0.2f);
  }
 }

 /// <summary>
 /// Applies the swing's effect if the state and target still hold. Melee calls the target's
 /// TakeDamage, and ranged spawns a bullet. The next Attack is then scheduled, which keeps the
 /// attack loop running. Example: currentAttackSpeed 1 gives a next swing 1.35 to 1.65 seconds
 /// later.
 /// </summary>
 public void AttackHit () {
  if (actionState == actionStates.attack && targetController != null && targetController.health > 0 && TargetInRange(target)) {
   AudioManager.instance.PlayCollection(audioAttack, thisTransform.position);
   if (dmgEffects != null) {
    DmgEffectsPosition(targetController);
   }
   if (attackType == attackTypes.melee) {
    if (damageType == damageTypes.knockBack && knockBackPowerBase > 0 && targetController.objectType != objectTypes.jackBigTruck) {
     // A hit knocks back with knockBackChance percent. knockBackPower also alternates between
     // base and 0 across hits, so at most every other hit knocks back. A hit that would kill the
     // target never knocks back.
     if (knockBackPower == 0 && Random.Range(0, 100) < knockBackChance && targetController.health - currentDamage > 0) {
      knockBackPower = knockBackPowerBase;
      if (! targetController.gettingKnocked) {
       KnockEffect(targetController);
      }
     } else {
      knockBackPower = 0;
     }
    }
    targetController.TakeDamage(attackColor, damageType, damageTime, currentDamage, moveDirection, dotUnlock, stunUnlock, snareUnlock, knockBackPower);
   } else {
    // The bullet spawns at the collider's centre plus bulletXOffset and its top plus
    // bulletYOffset. It is fired only if GameManager registered a controller for it.
    bullet = GameManager.instance.AddObject((int)objectKinds.bullet, ( int ) bulletType, new Vector2(thisCollider.bounds.center.x + bulletXOffset, thisCollider.bounds.max.y + bulletYOffset));
    if (GameManager.instance.bulletControllerTable.ContainsKey(bullet)) {
     GameManager.instance.bulletControllerTable[bullet].Shoot(npcController);
    }
   }
   Invoke("Attack", 0.35f + currentAttackSpeed + Random.Range(0f, 0.3f));
  } else {
   // A failed hit hides the damage effects for 0.4 seconds before ending the attack.
   if (dmgEffects != null) {
    GameManager.SetLayer(dmgEffects, (int)layerTypes.hidden);
    Invoke("ShowDmgEffect", 0.4f);
   }
   Invoke("AttackEnd", 0.2f);
  }
 }

 public void AttackEnd () {
  if (actionState == actionStates.attack) {
   NewActionState(actionStates.idle);
  }
 }

 /// <summary>
 /// Cancels all three attack timers. Leaving the attack state calls this so that no pending swing
 /// lands afterwards.
 /// </summary>
 private void AttackStop () {
  CancelInvoke("Attack");
  CancelInvoke("AttackHit");
  CancelInvoke("AttackEnd");
 }

 public void ShowDmgEffect () {
  if (dmgEffects != null) {
   GameManager.SetLayer(dmgEffects, 0);
  }
 }

 /// <summary>
 /// Places the knock effect just behind the target's left edge and shows it after 0.1 seconds, the
 /// same delay KnockBackAnim waits. The damage effects are hidden meanwhile, and HideKnockEffect
 /// shows them again.
 /// </summary>
 private void KnockEffect (NpcController effectsController) {
  if (knockEffect != null) {
   if (dmgEffects != null) {
    GameManager.SetLayer(dmgEffects, (int)layerTypes.hidden);
   }
   knockEffect.parent.position = new Vector3(effectsController.thisCollider.bounds.min.x - 0.6f - thisOffset * 0.05f, effectsController.thisSkeleton.position.y + 0.1f, effectsController.thisSkeleton.position.z - 0.01f);
   Invoke("ShowKnockEffect", 0.1f);
  }
 }

 public void ShowKnockEffect () {
  if (knockEffect != null) {
   knockEffect.gameObject.layer = 0;
   knockEffect.animation.Play("knock");
   Invoke("HideKnockEffect", knockEffect.animation["knock"].length);
  }
 }

 public void HideKnockEffect () {
  if (knockEffect != null) {
   knockEffect.gameObject.layer = (int)layerTypes.hidden;
   knockEffect.animation.Stop();
   ShowDmgEffect();
  }
 }

 /// <summary>
 /// Hides the stun visuals. Both the end of KnockBackAnim and StopAllInvokes for enemies call this.
 /// </summary>
 private void HideStunEffect () {
  if (stunEffect != null) {
   GameManager.SetLayer(stunEffect, (int)layerTypes.hidden);
   stunEffect.animation.Stop();
  }
 }

 /// <summary>
 /// Moves the damage effects onto the struck side of the target and keeps their own height. For a
 /// layer 10 target the target's transform is used rather than its collider. The row offset nudges
 /// the position so that hits from different rows separate.
 /// </summary>
 internal void DmgEffectsPosition (NpcController effectsController) {
  if (effectsController.gameObject.layer == 10) {
   dmgEffects.position = new Vector3(effectsController.thisTransform.position.x + 0.2f + thisOffset * 0.05f, dmgEffects.position.y, effectsController.thisMesh.position.z - 0.01f);
  } else if (moveDirection == - Vector2.right) {
   dmgEffects.position = new Vector3(effectsController.thisCollider.bounds.max.x - 0.2f + thisOffset * 0.05f, dmgEffects.position.y, effectsController.thisSkeleton.position.z - 0.01f);
  } else {
   dmgEffects.position = new Vector3(effectsController.thisCollider.bounds.min.x + 0.2f - thisOffset * 0.05f, dmgEffects.position.y, effectsController.thisSkeleton.position.z - 0.01f);
  }
 }

 /// <summary>
 /// Scans for allies on this object's own layer within healRange on either side, looking at up to
 /// 10 hits and skipping itself. It picks the living, injured one with the lowest health fraction.
 /// Example: 30/100 = 0.3 and 50/200 = 0.25, so the second is healed. With no candidate, the scan
 /// is repeated after healSpeed plus 0 to 0.5 seconds.
 /// </summary>
 public void AEHeal () {
  if (actionState != actionStates.dead) {
   hitList = Physics.SphereCastAll(new Vector2(thisCollider.bounds.center.x - healRange, thisCollider.bounds.center.y), 1, Vector2.right, healRange * 2, 1 << thisTransform.gameObject.layer);
   var lowestHpPercent = 1000f;
   tempTargetController = null;
   healTargetController = null;
   for (int i = 0; i < Mathf.Clamp(hitList.Length, 0, 10); i++) {
    if (hitList[i].transform != thisTransform) {
     tempTargetController = GameManager.instance.npcControllerTable[hitList[i].transform];
     if (tempTargetController.health > 0 && tempTargetController.health < tempTargetController.maxHealth && tempTargetController.objectType != objectTypes.jackBigTruck) {
      var thisHpPercent = tempTargetController.health / tempTargetController.maxHealth;
      if (thisHpPercent < lowestHpPercent) {
       lowestHpPercent = thisHpPercent;
       healTargetController = tempTargetController;
      }
     }
    }
   }
   if (healTargetController != null && healTargetController.health > 0) {
    NewActionState(actionStates.heal);
    Invoke("AEHealTarget", 0.3f);
   } else {
    Invoke("AEHeal", healSpeed + Random.Range(0f, 0.5f));
   }
  }
 }

 /// <summary>
 /// Heals the chosen ally, plays the sparkle just under its top edge at z -5 and ends the heal
 /// state after 1 second.
 /// </summary>
 public void AEHealTarget () {
  AudioManager.instance.PlayCollection(audioSpecial, thisTransform.position);
  healTargetController.HealDamage(healPower);
  healEffect.position = new Vector3(healTargetController.thisCollider.bounds.center.x, healTargetController.thisCollider.bounds.max.y - 0.2f, - 5f);
  healEffect.animation.Play("sparkle");
  Invoke("AEHealEnd", 1);
 }

 /// <summary>
 /// Returns to idle only if still healing, then schedules the next scan. This keeps the heal loop
 /// alive even if another state took over.
 /// </summary>
 public void AEHealEnd () {
  if (actionState == actionStates.heal) {
   NewActionState(actionStates.idle);
  }
  Invoke("AEHeal", healSpeed + Random.Range(0f, 0.5f));
 }

 /// <summary>
 /// One boost cycle: the boost state, the buff at 0.2 seconds and the end at 1.2 seconds.
 /// AEBoostEnd then reschedules the cycle after healSpeed plus 0 to 0.5 seconds.
 /// </summary>
 public void AEBoost () {
  if (actionState != actionStates.dead) {
   NewActionState(actionStates.boost);
   Invoke("AEBoostTarget", 0.2f);
   Invoke("AEBoostEnd", 1.2f);
  }
 }

 /// <summary>
 /// Boosts up to 10 allies in range for 4 seconds, skipping itself, dead allies, big trucks and
 /// anyone already boosted.
 /// </summary>
 public void AEBoostTarget () {
  AudioManager.instance.PlayCollection(audioSpecial, thisTransform.position);
  hitList = Physics.SphereCastAll(new Vector2(thisCollider.bounds.center.x - healRange, thisCollider.bounds.center.y), 1, Vector2.right, healRange * 2, 1 << thisTransform.gameObject.layer);
  for (int i = 0; i < Mathf.Clamp(hitList.Length, 0, 10); i++) {
   if (hitList[i].transform != thisTransform) {
    tempTargetController = GameManager.instance.npcControllerTable[hitList[i].transform];
    if (! tempTargetController.boosted && tempTargetController.health > 0 && tempTargetController.objectType != objectTypes.jackBigTruck) {
     tempTargetController.BoostStats(boostPower, 4);
    }
   }
  }
 }

 public void AEBoostEnd () {
  if (actionState == actionStates.boost) {
   NewActionState(actionStates.idle);
  }
  Invoke("AEBoost", healSpeed + Random.Range(0f, 0.5f));
 }

 /// <summary>
 /// Adds boostAmount to speed and subtracts it from the attack and unit heal delays, with a floor
 /// of 0.1. Example: speed 0.4 with boost 0.1 gives 0.5, and attackSpeed 1 gives 0.9. Clip speeds
 /// rise by half the boost. BoostStatsEnd subtracts the same thisBoostAmount, and AEBoostTarget
 /// only boosts controllers that are not boosted.
 /// </summary>
 internal void BoostStats (float boostAmount, int sec) {
  boosted = true;
  thisBoostAmount = boostAmount;
  currentSpeed = (speed + thisBoostAmount) * speedModifier;
  currentAttackSpeed = (attackSpeed - thisBoostAmount) * attackSpeedModifier;
  if (currentAttackSpeed < 0.1f) {
   currentAttackSpeed = 0.1f;
  }
  if (objectKind == objectKinds.unit) {
   oldHealSpeed = healSpeed;
   healSpeed = healSpeed - thisBoostAmount;
   if (healSpeed < 0.1f) {
    healSpeed = 0.1f;
   }
  }
  thisMesh.animation["walk"].speed = (animationWalkSpeed + thisBoostAmount * 0.5f) * speedModifier;
  if (thisMesh.animation["attack1"] != null) {
   thisMesh.animation["attack1"].speed += thisBoostAmount * 0.5f;
  }
  if (thisMesh.animation["attack2"] != null) {
   thisMesh.animation["attack2"].speed += thisBoostAmount * 0.5f;
  }
  Invoke("BoostStatsEnd", sec);
 }

 /// <summary>
 /// Recomputes the stats without the boost, using whatever modifiers are current at that moment,
 /// and takes back the half-boost added to the attack clips.
 /// </summary>
 public void BoostStatsEnd () {
  currentSpeed = speed * speedModifier;
  currentAttackSpeed = attackSpeed * attackSpeedModifier;
  if (objectKind == objectKinds.unit) {
   healSpeed = oldHealSpeed;
  }
  thisMesh.animation["walk"].speed = animationWalkSpeed * speedModifier;
  if (thisMesh.animation["attack1"] != null) {
   thisMesh.animation["attack1"].speed -= thisBoostAmount * 0.5f;
  }
  if (thisMesh.animation["attack2"] != null) {
   thisMesh.animation["attack2"].speed -= thisBoostAmount * 0.5f;
  }
  boosted = false;
 }

 /// <summary>
 /// Runs every 0.5 seconds for healers and boosters while they walk or idle. Enemies within
 /// levelWidth + 2 wait while a forward cast hits layer 18 and walk otherwise. Units wait when a
 /// cast hits layer 13 with something other than a parachute or ninja jack and the same cast also
 /// hits layer 16. Otherwise they walk.
 /// </summary>
 public void StopCheck () {
  if (actionState == actionStates.walk || actionState == actionStates.idle) {
   if (objectKind == objectKinds.enemy) {
    if (thisTransform.position.x < GameManager.instance.levelWidth + 2f) {
     if (Physics.SphereCast(new Vector2(thisCollider.bounds.center.x + 1.4f, 0.5f), 1, moveDirection, out stopHitInfo, healRange - 0.2f, 1 << 18)) {
      if (actionState != actionStates.idle) {
       NewActionState(actionStates.idle);
      }
     } else {
      if (actionState != actionStates.walk) {
       NewActionState(actionStates.walk);
      }
     }
    } else {
     if (actionState != actionStates.walk) {
      NewActionState(actionStates.walk);
     }
    }
   } else {
    if (Physics.SphereCast(new Vector2(thisCollider.bounds.center.x - 1, 0.5f), 1, moveDirection, out stopHitInfo, healRange + 1, 1 << 13)) {
     if (GameManager.instance.npcControllerTable[stopHitInfo.transform].objectType != objectTypes.jackParachute && GameManager.instance.npcControllerTable[stopHitInfo.transform].objectType != objectTypes.jackNinja) {
      if (Physics.SphereCast(new Vector2(thisCollider.bounds.center.x - 1, 0.5f), 1, moveDirection, out stopHitInfo, healRange + 1, 1 << 16)) {
       if (actionState == actionStates.walk) {
        NewActionState(actionStates.idle);
       }
      } else if (actionState == actionStates.idle) {
       NewActionState(actionStates.walk);
      }
     }
    } else if (actionState == actionStates.idle) {
     NewActionState(actionStates.walk);
    }
   }
  }
 }

 /// <summary>
 /// Applies a hit while the game runs and this object is not cheering. Damage is clamped into
 /// health first. Surviving hits flag tookDamage for 1 second, run the per-kind damage reaction and
 /// refresh the bar. A hit that empties health goes to the parachute, cap or death handling.
 /// </summary>
 internal void TakeDamage (attackColors attackerColor, damageTypes attackerDamageType, float attackerDamageTime, float attackerDamage, Vector2 attackerMoveDirection, float attackSlowPower = 0f, float stunTime = 0f, float snareTime = 0f, float knockBackPower = 0f) {
  if (GameManager.instance.gameState == gameStates.running && actionState != actionStates.cheer) {
   health = Mathf.Clamp(health - attackerDamage, 0, maxHealth);
   if (health > 0) {
    tookDamage = true;
    Invoke("TookDamageEnd", 1f);
    takeDamageProcedure();
    UpdateHpBar();
    // A dot hit while a dot is already running only sets dotDamage. A new coroutine starts only
    // from a non-dot state. The attack slow applies only when attackSlowPower exceeds 1.
    if (attackerDamageType == damageTypes.dot) {
     dotDamage = true;
     if (damageState != damageStates.dot) {
      dotDamage = false;
      damageState = damageStates.dot;
      StartCoroutine(DotDamage(attackerDamage, attackerDamageTime, attackerColor));
      if (attackSlowPower > 1) {
       ChangeAttackSpeed(attackSlowPower, attackerDamageTime);
      }
     }
    } else {
     if (snareTime > 0) {
      ChangeSpeed(0.6f, snareTime);
     }
     GameManager.instance.FightCheck();
     // The colour flash is applied only over the plain unit material and only when no dot, pepper
     // or enrage colour is active. Trucks never flash.
     if (damageState != damageStates.dot && ! pepperEffect && ! enraged && thisMeshRenderer.renderer.sharedMaterial == PrefabManager.instance.unitMaterial && objectType != objectTypes.jackTruck && objectType != objectTypes.jackBigTruck) {
      ColorEffect(attackerColor, attackerDamageTime);
     }
     // Knockback needs a knockback-type hit with non-zero power from an attacker moving right. The
     // target must be inside the level, not already being knocked and not a big truck.
     if (attackerDamageType == damageTypes.knockBack && knockBackPower != 0 && attackerMoveDirection == Vector2.right && ! gettingKnocked) {
      if (thisCollider.bounds.max.x < GameManager.instance.levelWidth && objectType != objectTypes.jackBigTruck) {
       Knockback(knockBackPower, stunTime);
      }
     }
    }
   } else {
    if (actionState != actionStates.dead) {
     if (objectType == objectTypes.jackParachute) {
      enemyController.parachuteDead();
     } else if (objectType == objectTypes.player && PlayerController.instance.capActive) {
      if (GameManager.IntArrayContains(DataManager.unlockList, (int)objectTypes.playerCap)) {
       int capAmount = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.playerCap)]["amount"];
       if (capAmount < 2) {
        PlayerController.instance.capActive = false;
        PlayerController.instance.playerNormal = PlayerController.instance.playerNormalMesh;
        PlayerController.instance.playerBig = PlayerController.instance.playerBigMesh;
        if (PlayerController.instance.big) {
         PlayerController.instance.playerBigMesh.gameObject.layer = 0;
         PlayerController.instance.playerBigCapMesh.gameObject.layer = (int)layerTypes.hidden;
        } else {
         PlayerController.instance.playerNormalMesh.gameObject.layer = 0;
         PlayerController.instance.playerNormalCapMesh.gameObject.layer = (int)layerTypes.hidden;
        }
       }
       DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.playerCap)]["amount"] = Mathf.Clamp(capAmount - 1, 0, 9999);
      }
      health = Mathf.Clamp(health + maxHealth, 0, maxHealth);
      UpdateHpBar();
      AudioManager.instance.PlayCollection(audioTypes.melonMend);
     } else {
      NewActionState(actionStates.dead);
     }
    }
   }
  }
 }

 public void TookDamageEnd () {
  tookDamage = false;
 }

 /// <summary>
 /// The player's damage reaction. The low-health tooltip is shown only on levels 1 to 14, with
 /// tooltips on, while grounded and below half health.
 /// </summary>
 private void TakeDamagePlayer () {
  thisMesh.animation.CrossFade("damage", 0.2f);
  AudioManager.instance.PlayCollection(audioTypes.playerDamage, thisTransform.position);
  if (GameManager.level != 0 && GameManager.level < 15 && DataManager.tooltipStatus[4] == 0 && DataManager.settings["tooltip"] == 1 && PlayerController.instance.groundContact == PlayerController.groundContacts.ground && health < maxHealth * 0.5f) {
   GuiManager.instance.NewTooltip(4, false);
  }
 }

 /// <summary>
 /// Parachuting enemies use their own damage clip. The damage grunt plays on a roll of 61 to 99.
 /// </summary>
 private void TakeDamageEnemy () {
  if (actionState != actionStates.parachute) {
   thisMesh.animation.CrossFade("damage", 0.2f);
  } else {
   thisMesh.animation.CrossFade("parachuteDamage", 0.2f);
  }
  if (Random.Range(0, 100) > 60) {
   AudioManager.instance.PlayCollection(audioTypes.jackDamage, thisTransform.position);
  }
 }

 /// <summary>
 /// When a unit off screen is hit, a 20-second tooltip timer starts toward the side it is on,
 /// relative to the player.
 /// </summary>
 private void TakeDamageUnit () {
  thisMesh.animation.CrossFade("damage", 0.2f);
  if (! thisMeshRenderer.renderer.isVisible && objectType != objectTypes.crocodile) {
   if (thisTransform.position.x > PlayerController.instance.thisTransform.position.x) {
    GameManager.instance.tooltipFightRightTimer = 20;
    GameManager.instance.tooltipFightRightTransform = thisMeshRenderer;
   } else if (thisTransform.position.x < PlayerController.instance.thisTransform.position.x) {
    GameManager.instance.tooltipFightLeftTimer = 20;
    GameManager.instance.tooltipFightLeftTransform = thisMeshRenderer;
   }
  }
 }

 /// <summary>
 /// Starts a knockback arc toward +x: up 0.03 × power at the control point and landing 0.04 × power
 /// ahead. Example: power 50 rises 1.5 and lands 2 further right.
 /// </summary>
 private void Knockback (float knockPower, float stunTime = 0) {
  if (! gettingKnocked) {
   gettingKnocked = true;
   knockMoveTime = 0;
   knockStartPos = thisTransform.position;
   knockControlPos = new Vector2(thisTransform.position.x + knockPower * 0.03f, thisTransform.position.y + knockPower * 0.03f);
   knockTargetPos = new Vector2(thisTransform.position.x + knockPower * 0.04f, thisTransform.position.y);
   StartCoroutine(KnockBackAnim(stunTime, knockPower));
  }
 }

 /// <summary>
 /// Moves along the Bezier curve after a 0.1 second pause. Progress per frame is 3 × deltaTime ÷
 /// (0.04 × power), so power 50 takes about 0.67 seconds. After landing it optionally stuns with an
 /// orange flash for stunTime, then clears both flags.
 /// </summary>
 private IEnumerator KnockBackAnim (float stunTime = 0, float knockPower = 0) {
  yield return new WaitForSeconds(0.1f);
  while (knockMoveTime < 1) {
   thisTransform.position = GameManager.BezierCurve(ref knockStartPos, ref knockControlPos, ref knockTargetPos, ref knockMoveTime);
   knockMoveTime += 3 * Time.deltaTime / (knockPower * 0.04f);
   yield return 0;
  }
  thisTransform.position = knockTargetPos;
  if (stunTime > 0 && ! stunned) {
   stunned = true;
   ColorEffect(attackColors.orange, 1.5f);
   if (stunEffect != null) {
    GameManager.SetLayer(stunEffect, 0);
    stunEffect.animation.Play("stun");
   }
   yield return new WaitForSeconds(stunTime);
  }
  HideStunEffect();
  stunned = false;
  gettingKnocked = false;
  yield break;
 }

 /// <summary>
 /// Colours the mesh for the duration of the dot, except on trucks. Every 2 seconds it removes
 /// RoundToInt(30 percent of the hit's damage), for i stepping by 2 while i &lt; damageTime. A
 /// damageTime of 3 therefore gives ticks at i = 0 and 2. Ticks change health directly rather than
 /// through TakeDamage, so no takeDamageProcedure runs for them.
 /// </summary>
 internal IEnumerator DotDamage (float attackerDamage, float damageTime, attackColors attackerColor) {
  if (objectType != objectTypes.jackTruck && objectType != objectTypes.jackBigTruck) {
   thisMeshRenderer.renderer.sharedMaterial = GameManager.GetAttackColors(attackerColor);
  }
  for (int i = 0; i < damageTime && health > 0 && GameManager.instance.gameState == gameStates.running && actionState != actionStates.cheer;
   i += 2) {
   yield return new WaitForSeconds(2);
   health = Mathf.Clamp(health - Mathf.RoundToInt(attackerDamage * 0.3f), 0, maxHealth);
   thisMesh.animation.CrossFade("damage", 0.1f);
   UpdateHpBar();
  }
  if (health < 1) {
   damageState = damageStates.none;
   NewActionState(actionStates.dead);
  }
  // A second dot hit that lands while this one runs only sets dotDamage, because TakeDamage starts
  // no new coroutine then. Here that flag is seen and the dot restarts with the attacker's damage.
  // If no new hit came, the state and colour are cleared.
  if (! dotDamage) {
   damageState = damageStates.none;
   ResetColor();
  } else {
   dotDamage = false;
   if (GameManager.instance.gameState == gameStates.running && actionState != actionStates.cheer) {
    StartCoroutine(DotDamage(attackerDamage, damageTime, attackerColor));
   }
  }
  yield break;
 }

 /// <summary>
 /// Cancels the pending ResetColor so that the latest flash sets the duration. A player also turns
 /// the hp bar frame red for the same time.
 /// </summary>
 internal void ColorEffect (attackColors attackerColor, float sec) {
  CancelInvoke("ResetColor");
  thisMeshRenderer.renderer.sharedMaterial = GameManager.GetAttackColors(attackerColor);
  if (objectType == objectTypes.player) {
   CancelInvoke("ResetPlayerColor");
   PlayerController.instance.playerHpBarFrame.renderer.sharedMaterials = PlayerController.instance.playerHpBarFrameMaterialsRed;
   Invoke("ResetPlayerColor", sec);
  }
  Invoke("ResetColor", sec);
 }

 /// <summary>
 /// Keeps a dot, enrage or pepper colour in place, so these effects are not cleared by an expiring
 /// flash.
 /// </summary>
 public void ResetColor () {
  if (damageState != damageStates.dot && ! enraged && ! pepperEffect) {
   thisMeshRenderer.renderer.sharedMaterial = PrefabManager.instance.unitMaterial;
  }
 }

 public void ResetPlayerColor () {
  PlayerController.instance.playerHpBarFrame.renderer.sharedMaterials = PlayerController.instance.playerHpBarFrameMaterials;
 }

 /// <summary>
 /// Heals only living, injured objects. Example: 70 + 50 clamps to 100 with maxHealth 100. The blue
 /// flash applies only over the plain material. During a dot only trucks flash, since the dot does
 /// not recolour them.
 /// </summary>
 public void HealDamage (float healPower) {
  if (health > 0 && health < maxHealth) {
   health = Mathf.Clamp(health + healPower, 0, maxHealth);
   UpdateHpBar();
   if (thisMeshRenderer.renderer.sharedMaterial == PrefabManager.instance.unitMaterial) {
    if (damageState != damageStates.dot || objectType == objectTypes.jackTruck || objectType == objectTypes.jackBigTruck) {
     ColorEffect(healColor, healColorTime);
    }
   }
  }
 }

 /// <summary>
 /// Sets the slider's frozen idle clip to 1 - hpPercent: 75/100 gives 0.25. The red bar follows 0.4
 /// seconds later in UpdateHpBarEnd, so the lost chunk stays visible briefly. A bar that was hidden
 /// is shown again. Non-player bars hide 10 seconds after the last update.
 /// </summary>
 internal void UpdateHpBar () {
  if (actionState != actionStates.dead) {
   hpPercent = health / maxHealth;
   if (hpPercent > 0) {
    CheckCurrentSlider();
    hpBarSlider.animation["idle"].normalizedTime = Mathf.Clamp(1 - hpPercent, 0, 1);
    hpBarSlider.animation.Play("idle");
    if (hpBarFrame.gameObject.layer == (int)layerTypes.hidden) {
     hpBarSlider.gameObject.layer = 0;
     hpBarRed.gameObject.layer = 0;
     hpBarFrame.gameObject.layer = 0;
    }
    Invoke("UpdateHpBarEnd", 0.4f);
    if (objectType != objectTypes.player) {
     hpBarRotationLock.enabled = true;
     if (IsInvoking("HideHpBar")) {
      CancelInvoke("HideHpBar");
     }
     Invoke("HideHpBar", 10);
    }
    // Enrage toggles around 60 percent health, and only when enrageUnlock is positive. It turns on
    // below that threshold and off again once healing brings health back to it or above.
    if (enrageUnlock > 0) {
     if (hpPercent < 0.6f) {
      if (! enraged) {
       enraged = true;
       EnrageBoost(true);
      }
     } else {
      if (enraged) {
       enraged = false;
       EnrageBoost(false);
      }
     }
    }
   }
  }
 }

 /// <summary>
 /// Enrage sets an attack speed modifier of 0.1, so attackSpeed 1 turns a 1.35 to 1.65 second gap
 /// into 0.45 to 0.75 seconds. Damage is multiplied by enrageUnlock and the mesh turns red. Leaving
 /// enrage restores all three.
 /// </summary>
 private void EnrageBoost (bool state) {
  if (state) {
   ChangeAttackSpeed(0.1f, 10);
   currentDamage = damage * enrageUnlock;
   thisMeshRenderer.renderer.sharedMaterial = PrefabManager.instance.unitMaterialRed;
  } else {
   ChangeAttackSpeed(1, 10);
   currentDamage = damage;
   ResetColor();
  }
 }

 /// <summary>
 /// Swaps to the yellow bar below 40 percent and back to green at or above it. Player bars use the
 /// UI layer instead of layer 0.
 /// </summary>
 internal void CheckCurrentSlider () {
  if (hpPercent < 0.4f && hpBarSlider == hpBarGreen) {
   hpBarGreen.gameObject.layer = (int)layerTypes.hidden;
   if (objectKind != objectKinds.player) {
    hpBarYellow.gameObject.layer = 0;
   } else {
    hpBarYellow.gameObject.layer = (int)layerTypes.UI;
   }
   hpBarSlider = hpBarYellow;
  } else if (hpPercent >= 0.4f && hpBarSlider != hpBarGreen) {
   hpBarYellow.gameObject.layer = (int)layerTypes.hidden;
   if (objectKind != objectKinds.player) {
    hpBarGreen.gameObject.layer = 0;
   } else {
    hpBarGreen.gameObject.layer = (int)layerTypes.UI;
   }
   hpBarSlider = hpBarGreen;
  }
 }

 public void UpdateHpBarEnd () {
  if (actionState != actionStates.dead) {
   hpBarRed.animation["idle"].normalizedTime = Mathf.Clamp(1 - hpPercent, 0, 1);
   hpBarRed.animation.Play("idle");
  }
 }

 public void HideHpBar () {
  GameManager.SetLayer(hpBar, (int)layerTypes.hidden);
  hpBarRotationLock.enabled = false;
 }

 /// <summary>
 /// Ninja and parachute jacks drop nothing. Level 1 drops only when tutorialLevel is 1.
 /// </summary>
 public void DropLoot () {
  if (objectType != objectTypes.jackNinja && objectType != objectTypes.jackParachute) {
   if (GameManager.level != 1 || (GameManager.level == 1 && DataManager.tutorialLevel == 1)) {
    DropTheLoot();
   }
  }
 }

 /// <summary>
 /// Level 0 may spawn a leaf on its own roll, then takes the first inventory item whose
 /// DropChanceItem roll succeeds. Other levels allow acorns while acornLevelDrop &lt;
 /// (currentSpawnList.Length / 2) × 0.4. The division is integer, so a length of 25 gives 4.8 and
 /// at most five acorns.
 /// </summary>
 private void DropTheLoot () {
  dropType = 0;
  if (GameManager.level == 0) {
   if (GameManager.instance.DropChance((int)objectTypes.leaf)) {
    dropTransform = GameManager.instance.AddObject((int)objectKinds.collect, (int)objectTypes.leaf, new Vector3(thisCollider.bounds.center.x + 0.2f, thisCollider.bounds.center.y, thisSkeleton.position.z));
    GameManager.instance.collectControllerTable[dropTransform].GroundSpawn();
   }
   for (int i = 0; i < DataManager.inventoryList.Length; i++) {
    if (GameManager.instance.DropChanceItem(( int ) objectType, DataManager.inventoryList[i])) {
     dropType = DataManager.inventoryList[i];
     break;
    }
   }
  } else if (GameManager.instance.acornLevelDrop < GameManager.instance.currentSpawnList.Length / 2 * 0.4f && GameManager.instance.DropChance((int)objectTypes.acorn)) {
   dropType = (int)objectTypes.acorn;
   GameManager.instance.acornLevelDrop++;
  }
  // A fallback drop is rolled only when no item was chosen. The burger is tried first, then the
  // big meat, then the meat, so at most one drop results.
  if (dropType == 0) {
   if (GameManager.instance.DropChance((int)objectTypes.burger)) {
    dropType = (int)objectTypes.burger;
   } else if (GameManager.instance.DropChance((int)objectTypes.meatBig)) {
    dropType = (int)objectTypes.meatBig;
   } else if (GameManager.instance.DropChance((int)objectTypes.meat)) {
    dropType = (int)objectTypes.meat;
   }
  }
  if (dropType != 0) {
   // The drop spawns slightly right of the collider centre at the skeleton's z, then falls to the
   // ground through GroundSpawn.
   dropTransform = GameManager.instance.AddObject((int)objectKinds.collect, dropType, new Vector3(thisCollider.bounds.center.x + 0.2f, thisCollider.bounds.center.y, thisSkeleton.position.z));
   GameManager.instance.collectControllerTable[dropTransform].GroundSpawn();
  }
 }

 /// <summary>
 /// Kills instantly by writing actionState directly. The dead case of ChangeActionState therefore
 /// does not run: no Dead, no deadProcedure and no loot. The bars and effects are hidden here
 /// instead. Layer 2 is Unity's Ignore Raycast layer.
 /// </summary>
 internal void EatenByBird (Transform birdMouthTransform) {
  actionState = actionStates.dead;
  health = 0;
  thisTransform.gameObject.layer = 2;
  thisMesh.animation.Rewind();
  thisMesh.animation.Stop();
  GameManager.SetLayer(hpBar, (int)layerTypes.hidden);
  thisShadow.gameObject.layer = (int)layerTypes.hidden;
  if (dmgEffects != null) {
   GameManager.SetLayer(dmgEffects, (int)layerTypes.hidden);
  }
  if (boostEffect != null) {
   GameManager.SetLayer(boostEffect, (int)layerTypes.hidden);
  }
  if (healCircleEffect != null) {
   GameManager.SetLayer(healCircleEffect, (int)layerTypes.hidden);
  }
  birdMouth = birdMouthTransform;
  StartCoroutine(EatenByBirdAnim());
 }

 /// <summary>
 /// After a random 0.01 to 0.02 second delay, the body starts fading and is pulled toward a point
 /// 1.5 right of and 0.5 above the bird's mouth at 20 units per second, turning toward -90 degrees.
 /// It stops once currentFade drops to 0, after four 0.3 steps.
 /// </summary>
 private IEnumerator EatenByBirdAnim () {
  yield return new WaitForSeconds(0.01f + Random.value * 0.01f);
  StartCoroutine(FadeOut());
  while (currentFade > 0) {
   thisTransform.position = new Vector2(Mathf.MoveTowards(thisTransform.position.x, birdMouth.position.x + 1.5f, 20 * Time.deltaTime), Mathf.MoveTowards(thisTransform.position.y, birdMouth.position.y + 0.5f, 20 * Time.deltaTime));
   thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, Quaternion.AngleAxis(- 90f, Vector3.forward), 6 * Time.deltaTime);
   yield return 0;
  }
  thisTransform.rotation = Quaternion.AngleAxis(0f, Vector3.forward);
  Remove();
  yield break;
 }

 /// <summary>
 /// Clears any effect colour, plays the death sound and runs deadProcedure, which holds the effect
 /// hiding, loot and NpcDead or PlayerDead set up in DefaultAwake.
 /// </summary>
 private void Dead () {
  ResetColor();
  AudioManager.instance.PlayCollection(audioDead, thisTransform.position);
  deadProcedure();
 }

 /// <summary>
 /// Moves the corpse to layer 2, plays the dead clip and hides the bar. It starts fading one second
 /// after the clip ends.
 /// </summary>
 private void NpcDead () {
  thisTransform.gameObject.layer = 2;
  thisMesh.animation.Stop();
  thisMesh.animation.Play("dead");
  HideHpBar();
  Invoke("DeadFadeOut", 1 + thisMesh.animation["dead"].clip.length);
 }

 /// <summary>
 /// Freezes the player's rigidbody on x, z and rotation, so it can only fall vertically. Near the
 /// ground the mesh is pulled forward and the shadow widened. The fill bars and bananas are hidden,
 /// and the defeat screen runs as a coroutine on GuiManager.
 /// </summary>
 private void PlayerDead () {
  PlayerController.instance.thisRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
  if (thisTransform.position.y < 1) {
   thisMesh.localPosition = new Vector3(thisMesh.localPosition.x, thisMesh.localPosition.y, - 1);
   PlayerController.instance.ToggleShadow(true);
   PlayerController.instance.thisShadow.localScale = new Vector3(PlayerController.instance.thisShadow.localScale.x + 1f, PlayerController.instance.thisShadow.localScale.y + 0.1f, PlayerController.instance.thisShadow.localScale.z);
  }
  thisMesh.animation.Play("dead");
  hpBarGreen.gameObject.layer = (int)layerTypes.hidden;
  hpBarYellow.gameObject.layer = (int)layerTypes.hidden;
  hpBarRed.gameObject.layer = (int)layerTypes.hidden;
  if (PlayerController.instance.bananaController.Count > 0) {
   for (int i = 0; i < PlayerController.instance.bananaController.Count; i++) {
    PlayerController.instance.bananaController[i].thisTransform.gameObject.layer = (int)layerTypes.hidden;
   }
  }
  GuiManager.instance.StartCoroutine(GuiManager.instance.DefeatUI());
 }

 public void DeadFadeOut () {
  if (truckSmoke != null) {
   GameManager.SetLayer(truckSmoke, (int)layerTypes.hidden);
  }
  thisShadow.gameObject.layer = (int)layerTypes.hidden;
  StartCoroutine(FadeOut());
 }

 /// <summary>
 /// Takes the next of seven shared fade materials, wrapping the index from 6 back to 0, and sets
 /// its starting _Fade to 1 or 0. An eighth simultaneous fade reuses the first one's material.
 /// </summary>
 internal void NpcFadeMaterial (bool fadeOut) {
  int fade;
  if (fadeOut) {
   fade = 1;
  } else {
   fade = 0;
  }
  PrefabManager.instance.unitMaterialFade[GameManager.instance.npcFadeMaterial].SetFloat("_Fade", fade);
  thisMeshRenderer.renderer.sharedMaterial = PrefabManager.instance.unitMaterialFade[GameManager.instance.npcFadeMaterial];
  GameManager.instance.npcFadeMaterial++;
  if (GameManager.instance.npcFadeMaterial > 6) {
   GameManager.instance.npcFadeMaterial = 0;
  }
 }

 /// <summary>
 /// Lowers _Fade by 0.3 every 0.03 seconds, 1 to 0.7 to 0.4 to 0.1 to -0.2, then removes the
 /// object.
 /// </summary>
 private IEnumerator FadeOut () {
  currentFade = 1;
  NpcFadeMaterial(true);
  while (currentFade > 0f) {
   currentFade -= 0.3f;
   thisMeshRenderer.renderer.sharedMaterial.SetFloat("_Fade", currentFade);
   yield return new WaitForSeconds(0.03f);
  }
  Remove();
  yield break;
 }

 /// <summary>
 /// Stops everything and clears the target references. Scale is reset, since runAway mirrors it to
 /// -1. The object is then handed back to GameManager along with its row offset.
 /// </summary>
 internal void Remove () {
  DeActivate();
  target = null;
  targetController = null;
  thisTransform.localScale = new Vector3(1, 1, 1);
  GameManager.instance.RemoveObject(( int ) objectKind, ( int ) objectType, thisTransform, thisOffset);
 }

 internal void StopAnimation () {
  thisMesh.animation.Stop();
 }

 /// <summary>
 /// Besides its own timers and coroutines, this cancels the companion controller's timers. Enemies
 /// also hide the stun effect and units the knock effect.
 /// </summary>
 internal void StopAllInvokes () {
  CancelInvoke();
  StopAllCoroutines();
  if (objectKind == objectKinds.enemy) {
   enemyController.CancelInvoke();
   HideStunEffect();
  } else if (objectKind == objectKinds.unit) {
   unitController.CancelInvoke();
   HideKnockEffect();
  } else {
   PlayerController.instance.CancelInvoke();
  }
 }

 public void RemoveAttackDelay () {
  attackDelay = false;
 }

 /// <summary>
 /// Ignores a request that matches the current state or the last one requested, so repeated polls
 /// do not restart clips or timers.
 /// </summary>
 internal void NewActionState (actionStates newState) {
  if (newState != actionState && newState != nextActionState) {
   nextActionState = newState;
   ChangeActionState(newState);
  }
 }

 /// <summary>
 /// Works in two phases. The old state's timers are cancelled according to where the object is
 /// going, then the new state's timers and clips are started. Leaving attack or cutTree arms
 /// attackDelay for half of currentAttackSpeed. With attackSpeed 1, a return within 0.5 seconds
 /// waits 0.5 seconds before swinging.
 /// </summary>
 private void ChangeActionState (actionStates newState) {
  switch (actionState) {
  case actionStates.idle:
   // Moving between idle and walk keeps every polling timer running. Going to cutTree keeps
   // AttackCheck.
   if (newState != actionStates.walk) {
    if (newState != actionStates.cutTree) {
     CancelInvoke("AttackCheck");
    }
    CancelInvoke("TreeCheck");
    CancelInvoke("WalkCheck");
    CancelInvoke("CollectCheck");
   }
   break;
  case actionStates.walk:
   if (newState != actionStates.idle) {
    if (newState != actionStates.cutTree) {
     CancelInvoke("AttackCheck");
    }
    CancelInvoke("TreeCheck");
   }
   break;
  case actionStates.cutTree:
   enemyController.CutTreeStop();
   attackDelay = true;
   Invoke("RemoveAttackDelay", currentAttackSpeed * 0.5f);
   break;
  case actionStates.attack:
   AttackStop();
   if (objectType == objectTypes.panda) {
    unitController.PandaSitStop();
   }
   attackDelay = true;
   Invoke("RemoveAttackDelay", currentAttackSpeed * 0.5f);
   break;
  }
  actionState = newState;
  switch (actionState) {
  case actionStates.idle:
   // The random start of 0.01 to 0.21 seconds staggers the polling of many objects that enter a
   // state together.
   if (! IsInvoking("AttackCheck")) {
    InvokeRepeating("AttackCheck", 0.01f + Random.Range(0f, 0.2f), 0.1f);
   }
   if (objectKind == objectKinds.enemy && ! IsInvoking("TreeCheck") && objectType != objectTypes.jackBoss && objectType != objectTypes.jackMedic) {
    InvokeRepeating("TreeCheck", 0.01f + Random.Range(0f, 0.2f), 0.2f);
   }
   thisMesh.animation.CrossFade("idle", 0.2f);
   break;
  case actionStates.walk:
   if (! IsInvoking("AttackCheck")) {
    InvokeRepeating("AttackCheck", 0.01f + Random.Range(0f, 0.2f), 0.1f);
   }
   if (objectKind == objectKinds.unit) {
    if (! IsInvoking("WalkCheck")) {
     InvokeRepeating("WalkCheck", 0.01f + Random.Range(0f, 0.2f), 0.1f);
    }
    if (objectType == objectTypes.ape && GameManager.instance.unitCheckCollect && ! IsInvoking("CollectCheck")) {
     InvokeRepeating("CollectCheck", 0.01f, 0.2f);
    }
   } else if (objectKind == objectKinds.enemy && objectType != objectTypes.jackBoss && objectType != objectTypes.jackMedic && ! IsInvoking("TreeCheck")) {
    InvokeRepeating("TreeCheck", 0.01f + Random.Range(0f, 0.2f), 0.2f);
   }
   // The walk clip starts 0.2 seconds in rather than from its first frame.
   thisMesh.animation["walk"].time = 0.2f;
   thisMesh.animation.CrossFade("walk", 0.2f);
   break;
  case actionStates.cutTree:
   thisMesh.animation.CrossFade("idle", 0.2f);
   if (attackDelay) {
    enemyController.Invoke("CutTree", currentAttackSpeed * 0.5f);
    CancelInvoke("RemoveAttackDelay");
    attackDelay = false;
   } else {
    enemyController.CutTree();
   }
   break;
  case actionStates.attack:
   // The damage type none never swings. A panda sits instead, and leaving attack stops the sit.
   switch (damageType) {
   case damageTypes.none :
    switch (objectType) {
    case objectTypes.panda :
     unitController.PandaSit();
     break;
    }
    break;
   default:
    thisMesh.animation.CrossFade("idle", 0.2f);
    if (attackDelay) {
     Invoke("Attack", currentAttackSpeed * 0.5f);
     CancelInvoke("RemoveAttackDelay");
     attackDelay = false;
    } else {
     Attack();
    }
    break;
   }
   break;
  case actionStates.heal:
   thisMesh.animation.CrossFade("heal", 0.1f);
   break;
  case actionStates.boost:
   thisMesh.animation.CrossFade("boost", 0.1f);
   break;
  case actionStates.collect:
   CancelInvoke("CollectCheck");
   break;
  case actionStates.dead:
   StopAllInvokes();
   Dead();
   break;
  case actionStates.playerWalk:
   thisMesh.animation.CrossFade("walk", 0.2f);
   break;
  case actionStates.stand:
   thisMesh.animation.CrossFade("idle", 0.1f);
   break;
  case actionStates.climb:
   thisMesh.animation.CrossFade("climb", 0.2f);
   break;
  case actionStates.hang:
   thisMesh.animation.CrossFade("hang", 0.2f);
   break;
  case actionStates.jump:
   thisMesh.animation.CrossFade("jump", 0.2f);
   PlayerController.instance.StopAttack();
   break;
  case actionStates.climbTree:
   PlayerController.instance.ClimbTree();
   break;
  // Cheering ends combat. The car damage tick is cancelled, non-players lose all timers, effects
  // and the bar are hidden and the plain material is restored. TakeDamage and DotDamage also
  // ignore cheering objects.
  case actionStates.cheer:
   CancelInvoke("CarDotDamage");
   if (objectType != objectTypes.player) {
    StopAllInvokes();
   }
   if (dmgEffects != null) {
    GameManager.SetLayer(dmgEffects, (int)layerTypes.hidden);
   }
   if (healCircleEffect != null) {
    healCircleEffect.gameObject.layer = (int)layerTypes.hidden;
   }
   if (hpBar != null) {
    GameManager.SetLayer(hpBar, (int)layerTypes.hidden);
   }
   if (boostEffect != null) {
    boostEffect.gameObject.layer = (int)layerTypes.hidden;
   }
   if (thisMeshRenderer.renderer.sharedMaterial != PrefabManager.instance.unitMaterial) {
    thisMeshRenderer.renderer.sharedMaterial = PrefabManager.instance.unitMaterial;
   }
   thisMesh.animation.CrossFade("cheer", 0.2f);
   break;
  // Flees left at 1.5 times speed with a mirrored mesh and no hp bar. The crocodile keeps its
  // direction. WalkCheck is cancelled along with everything else here, so the object leaves only
  // through whatever moves it.
  case actionStates.runAway:
   StopAllInvokes();
   unitController.CancelInvoke();
   hpBar.gameObject.SetActive(false);
   if (thisMeshRenderer.renderer.sharedMaterial != PrefabManager.instance.unitMaterial) {
    thisMeshRenderer.renderer.sharedMaterial = PrefabManager.instance.unitMaterial;
   }
   if (objectType != objectTypes.crocodile) {
    moveDirection = - Vector2.right;
    thisTransform.localScale = new Vector3(- 1, 1, 1);
   }
   currentSpeed = speed * 1.5f;
   thisMesh.animation["walk"].speed = animationWalkSpeed * 1.5f;
   thisMesh.animation["walk"].time = 0.2f;
   thisMesh.animation.CrossFade("walk", 0.2f);
   break;
  }
 }

 /// <summary>
 /// Because none is the first member, it is the default value, so actionState and nextActionState
 /// start as none before any transition.
 /// </summary>
 internal enum actionStates {
  none,
  idle,
  stand,
  walk,
  hang,
  climb,
  climbTree,
  jump,
  cutTree,
  attack,
  heal,
  dead,
  boost,
  collect,
  cheer,
  parachute,
  playerWalk,
  runAway
 }
}
