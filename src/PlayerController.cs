/*
 * Drives the player character in a side-on level: it switches among ground, tree, rope and air
 * contact, walks and climbs, attacks enemies it finds ahead on its own, and runs special actions
 * such as the boosted throw, the big form and the banana magnet. Awake and Start do the setup, and
 * Start launches four polling coroutines that tick every 0.05 s (0.5 s for regeneration) and route
 * state changes through the contact and move delegates. Attacks are timed chains of named Invoke
 * calls guarded by the shared attacking flag, so the stop methods cancel each chain by name and
 * clear that flag. Scripted moves turn off movable, gravity and collision detection while they
 * run, and restore them when they finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class PlayerController : NpcController 
{
	/// <summary>
	/// Set to this player in OwnAwake; Cheer and ThrowCoconutObject reach the player through it.
	/// </summary>
	internal static PlayerController instance;
	/// <summary>
	/// Set by AddCoconutBoost. Code outside the handlers that AddCoconutBoost adds checks it for
	/// null before toggling the button.
	/// </summary>
	internal ButtonController coconutBoostController;
	internal ButtonController beaverController;
	/// <summary>
	/// Controller of the last bullet spawned by ThrowCoconutObject.
	/// </summary>
	BulletController bulletController;
	
	/// <summary>
	/// Current contact kind. Only the four Contact handlers write it; FixedUpdate and the polling
	/// coroutines read it to choose behaviour.
	/// </summary>
	internal groundContacts groundContact;
	internal enum groundContacts{tree, ground, rope, air};	
	
	/// <summary>
	/// Multicast hooks. OwnAwake subscribes the base handlers, and AddCoconutBoost,
	/// AddInstantBanana and AddBeaver append more, which run after them in subscription order.
	/// OwnAwake assigns the stop and turn hooks with =, which replaces any earlier handler.
	/// </summary>
	internal Procedure contactRopeProcedure, contactTreeProcedure, contactGroundProcedure, contactAirProcedure, moveRightProcedure, moveLeftProcedure, moveStopProcedure, moveTurnProcedure;
	
	/// <summary>
	/// Horizontal input: MoveRight sets 1, MoveLeft sets -1 and MoveStop sets 0. FixedUpdate
	/// applies move force only while it is non-zero.
	/// </summary>
	internal float xSpeed;
	/// <summary>
	/// Cleared while scripted moves or special actions run; it gates walk and stand changes,
	/// attacks and tree stops.
	/// </summary>
	public bool movable = true;
	/// <summary>
	/// Set when an attack or special action starts and cleared by its end or stop method.
	/// RangedAttackCheck and MeleeCheck start nothing while it is set.
	/// </summary>
	internal bool attacking;
	
	float yRot;
	float zRot;
	
	/// <summary>
	/// Local offsets of the boost effect, switched by the handlers that AddCoconutBoost adds to the
	/// ground and tree contact hooks.
	/// </summary>
	Vector3 throwBoostEffectGroundPos = new Vector3(0,0,-0.7f);
	Vector3 throwBoostEffectTreePos = new Vector3(0,0,1.5f);
	
	/// <summary>
	/// Local mesh offsets: the ground one pushes the mesh back along z, and the tree one is used
	/// while facing a tree to climb.
	/// </summary>
	Vector3 thisMeshGroundPos = new Vector3(0,0,-1.5f);
	Vector3 thisMeshTreePos = new Vector3(0,0,0);
	
	internal Transform treeGround; 
	/// <summary>
	/// Last tree where the swipe tree logic stopped the player; it blocks a second stop on the same
	/// tree. Ground, rope and air contact clear it, and ClimbTreeUp sets it to the tree just
	/// climbed.
	/// </summary>
	Transform oldTreeStop;
	RaycastHit ropeInfo;
	public CapsuleCollider playerCollider;
	public audioTypes audioCollect;
	RaycastHit hitInfo;

	/// <summary>
	/// Hit saved by FaceTreeCheck. ClimbTree and ClimbTreeUp read the tree from here because every
	/// later cast overwrites hitInfo.
	/// </summary>
	RaycastHit treeInfo;
	
	Collider[] collectHit;
	
	public Rigidbody thisRigidbody;
	public Transform climbObject;
	public Transform throwBoostEffect;
	float coconutBoostDamage;

	float playerBigDamage;
	float playerBigHp;
	public Transform playerBig;
	public Transform playerNormal;
	public Transform playerNormalMesh;
	public Transform playerBigMesh;
	public Transform playerNormalCapMesh;
	public Transform playerBigCapMesh;
	/// <summary>
	/// While true, throws use the boost clip and the faster bullet speed; CoconutBoostEnd clears
	/// it.
	/// </summary>
	internal bool boost;
	internal bool big;
	internal Transform magnet;
	/// <summary>
	/// Clip chosen by InstantBanana, or null when it ran during a tree climb or a jump, in which
	/// case no magnet pose is shown.
	/// </summary>
	string magnetAnimation;
	internal Transform playerHpBarFrame;
	internal Transform thisMeshRight;
	internal Transform thisMeshLeft;
	internal Material[] playerHpBarFrameMaterials;
	/// <summary>
	/// X column held during a tree climb; ClimbTree sets it and ClimbTreeUp reads it each frame.
	/// </summary>
	float TreeClimbPosX;
	int actionDropObjectType;
	int actionThrowObjectType;
	/// <summary>
	/// Number of bananas launched by InstantBananaCollect. InstantBananaCollectMove ends once that
	/// many have arrived and scales the food reward by it.
	/// </summary>
	int InstantBananaCollected;
	Transform actionTransform;
	
	bool spherecast;
	/// <summary>
	/// Two slots, both filled in OwnStart with the PrefabManager red material.
	/// </summary>
	internal Material[] playerHpBarFrameMaterialsRed = new Material[2];
	internal bool capActive;
	NpcController oldTargetController;
	
	public void Awake()
	{
		OwnAwake();
	}
	
	void OwnAwake()
	{
		instance = this;
		DefaultAwake();
		
		// Inspector references left empty are filled from child objects by name or from components
		// on this object.
		if(thisShadow == null)
		{
			thisShadow = thisTransform.Find("SmallShadow").transform;
		}
		
		if(climbObject == null)
		{
			climbObject = transform.Find("ClimbObject").transform;
		}
		if(playerCollider == null)
		{
			playerCollider = transform.GetComponent<CapsuleCollider>();
		}
		
		if(thisRigidbody == null)
		{
			thisRigidbody = rigidbody;
		}
		
		if(throwBoostEffect == null)
		{
			throwBoostEffect = thisTransform.Find("BoostEffectMesh").transform;
		}
		
		// Enemy mask; the attack casts below pass the same value 8192.
		targetLayer = 8192;
		
		// Z movement and tilt about x and y are locked, so only z rotation stays free; FixedUpdate
		// resets that rotation on ground and tree.
		thisRigidbody.constraints = RigidbodyConstraints.FreezePositionZ|RigidbodyConstraints.FreezeRotationX|RigidbodyConstraints.FreezeRotationY;
		
		ToggleShadow(false);
		// Layer 3 lets the throw, drop and magnet clips override clips on lower layers, such as
		// the default layer 0.
		thisMesh.animation["hangDrop"].layer = 3;
		thisMesh.animation["standThrow"].layer = 3;
		thisMesh.animation["standThrowBoost"].layer = 3;
		thisMesh.animation["actionStandThrow"].layer = 3;
		thisMesh.animation["hangThrow"].layer = 3;
		thisMesh.animation["hangMagnet"].layer = 3;
		thisMesh.animation["standMagnet"].layer = 3;
		
		
		thisMesh.animation["standThrowBoost"].speed = 1.2f;
		thisMesh.animation["walk"].speed = 1.1f;
		thisMesh.animation["climb"].speed = 1.1f;
		thisMesh.animation["climbTree"].speed = 1.1f;
		thisMesh.animation["attack1"].speed = 1.1f;
		thisMesh.animation["attack2"].speed = 1.1f;
		throwBoostEffect.animation["idle"].speed = 1.1f;
		
		// Stats come from the unit row for this object type. Hp and damage scale with level, and
		// speed is 30 plus 0.6 per level, so level 10 gives 36.
		int index = GameManager.IndexOfInt(DataManager.unitList, (int)objectType);
		health = GameManager.CalculateUnitHp(DataManager.unitDataList[index]["lv"], DataManager.unitDataList[index]["hp"]);
		damage = GameManager.CalculateUnitDamage(DataManager.unitDataList[index]["lv"], DataManager.unitDataList[index]["dmg"]-1);
		speed = 30 + DataManager.unitDataList[index]["lv"] * 0.6f;
		
		// Early levels get a health bonus: below level 9 health is doubled, from 9 to 19 it is
		// multiplied by 1.5, and from 20 up it stays as computed. For example, 100 becomes 200,
		// 150 or 100.
		if(GameManager.level < 9)
		{
			health = health * 2;
		}
		else if(GameManager.level >= 9 && GameManager.level < 20)
		{
			health = health * 1.5f;
		}
		
		// maxHealth is taken after the bonus, so regeneration and the big-form changes build on
		// the boosted value.
		maxHealth = health;
	
		coconutBoostDamage = GameManager.CalculateUnitDamage(DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectTypes.coconutBoost)]["lv"], DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectTypes.coconutBoost)]["dmg"] - 2);
		playerBigDamage = GameManager.CalculateUnitDamage(DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectTypes.playerBig)]["lv"], DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectTypes.playerBig)]["dmg"]-2);
		// The big form's damage sets the knockback strength, kept within 1..10; for example, 14
		// gives 10 and 0.5 gives 1.
		knockBackPowerBase = Mathf.Clamp(playerBigDamage, 1, 10);
		playerBigHp = GameManager.CalculateUnitHp(DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectTypes.playerBig)]["lv"], DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectTypes.playerBig)]["hp"]);
		// The big form adds 80% of its computed hp, so 50 becomes 40. MonkeyBig adds it and
		// MonkeyBigEnd removes it.
		playerBigHp = playerBigHp*0.8f;
		
		
		// When the cap is unlocked, the cap meshes take the places of the normal and big meshes,
		// and the plain normal mesh is hidden while the cap mesh is shown.
		if(DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.playerCap)]["amount"] > 0)
		{
			playerNormal = playerNormalCapMesh;
			playerBig = playerBigCapMesh;
			playerNormalCapMesh.gameObject.layer = 0;
			playerNormalMesh.gameObject.layer = (int)layerTypes.hidden;
			capActive = true;
		}
		
		// Bullet spawn offset in front of the player; ChangeDirection flips its sign with facing.
		bulletXOffset = 0.7f;
		
		// The base handlers are subscribed first, so handlers added later run after them.
		contactGroundProcedure += ContactGround;
		contactTreeProcedure += ContactTree;
		contactRopeProcedure += ContactRope;
		contactAirProcedure += ContactAir;
		moveRightProcedure += MoveRight;
		moveLeftProcedure += MoveLeft;
		moveStopProcedure = MoveStop;
		moveTurnProcedure = MoveTurn;
	}
	
	public void Start()
	{
		OwnStart();
	}
	
	void OwnStart()
	{
		DefaultStart();
		if(playerHpBarFrame != null)
		{
			// Frame materials are saved only when a frame was assigned before Start.
			playerHpBarFrameMaterials = playerHpBarFrame.renderer.sharedMaterials;
		}
		
		playerHpBarFrameMaterialsRed[0] = PrefabManager.instance.guiMaterialRed;
		playerHpBarFrameMaterialsRed[1] = PrefabManager.instance.guiMaterialRed;
		
		// Start pose: the mesh sits slightly back along z and the player stands.
		thisMesh.localPosition = new Vector3(0,0,-0.4f);
		NewActionState(actionStates.stand);
	
		StartCoroutine(GroundContactCheck());
		// Started by name because MonkeyBig and MonkeyBigEnd stop and restart it with the string
		// overloads, and those only affect coroutines started by name.
		StartCoroutine("RangedAttackCheck");
		StartCoroutine(PlayerCollectCheck());
		StartCoroutine(RegenerateHp());
	}
		
	/// <summary>
	/// Binds the boost button and adds contact handlers: the effect mesh moves to its ground or
	/// tree offset, and rope or air contact turns the button off. Calling this twice adds every
	/// handler twice.
	/// </summary>
	internal void AddCoconutBoost(ButtonController controller)
	{
		coconutBoostController = controller;
		
		contactGroundProcedure += delegate ()
		{
			throwBoostEffect.localPosition = throwBoostEffectGroundPos;
		};
		
		contactTreeProcedure += delegate ()
		{
			throwBoostEffect.localPosition = throwBoostEffectTreePos;
		};
				
		contactRopeProcedure += DeActivateCoconutBoost;
		contactAirProcedure += DeActivateCoconutBoost;
	}
	
	internal void AddInstantBanana()
	{
		// Spawns the magnet just right of the collider and below its top, slightly in front of the
		// mesh, parents it so it follows the player, and keeps it hidden until
		// InstantBananaCollect shows it.
		magnet = GameManager.instance.AddObject((int)objectKinds.action, (int)objectTypes.instantBanana, new Vector3(playerCollider.bounds.center.x+0.9f, playerCollider.bounds.max.y - 0.3f, thisMesh.position.z-0.01f));
		magnet.parent = thisMesh;
		GameManager.SetLayer(magnet, (int)layerTypes.hidden);
		
		// Going airborne hides the magnet and gives back control if the magnet was showing.
		contactAirProcedure += HideMagnet;
	}
	
	/// <summary>
	/// Keeps the beaver button active only while the player stands on a tree other than the home
	/// tree; ground, rope and air contact turn it off.
	/// </summary>
	internal void AddBeaver(ButtonController controller)
	{
		beaverController = controller;
		
		contactGroundProcedure += DeActivateBeaver;
		
		contactTreeProcedure += delegate ()
		{
			if(treeGround.tag != "homeTree")
			{
				ToggleActionButton(beaverController, true);
			}
			else
			{
				DeActivateBeaver();
			}
		};
				
		contactRopeProcedure += DeActivateBeaver;
		contactAirProcedure += DeActivateBeaver;
	}
		
	void DeActivateBeaver()
	{
		ToggleActionButton(beaverController, false);
	}
	
	void DeActivateCoconutBoost()
	{
		ToggleActionButton(coconutBoostController, false);
	}
	
	public void FixedUpdate ()
	{
		OwnFixedUpdate();
	}
	
	void OwnFixedUpdate()
	{
		// Physics runs only while the game is running and collisions are on. The scripted climbs
		// and the home-tree move turn collisions off, so this block is skipped during them.
		if(GameManager.instance.gameState == gameStates.running && thisRigidbody.detectCollisions)
		{
			if(groundContact == groundContacts.rope)
			{
				// With no input, horizontal velocity is zeroed so the body stops at once instead
				// of sliding; vertical speed is kept.
				if(xSpeed == 0)
				{
					if(thisRigidbody.velocity.x != 0)
					{
						thisRigidbody.velocity = new Vector2(0, thisRigidbody.velocity.y);
					}
				}
			}
			else if(groundContact == groundContacts.ground || groundContact == groundContacts.tree)
			{
				// Resets any z rotation gained from collisions, since z is the one rotation axis
				// left unfrozen.
				if(thisRigidbody.rotation.z != 0)
				{
					thisRigidbody.rotation = Quaternion.AngleAxis(0, Vector3.forward);
				}	
				
				if(xSpeed == 0)
				{
					if(thisRigidbody.velocity.x != 0)
					{
						thisRigidbody.velocity = new Vector2(0, thisRigidbody.velocity.y);
					}			
				}
								
				// On the ground beyond levelWidth minus 1.2, the player takes repeating damage,
				// except on levels 0 and 1 and while a dot is already running. Above level 8 each
				// hit is 20% of current health, otherwise 5%, so 200 health takes 40 or 10.
				if(groundContact == groundContacts.ground && GameManager.level != 0 && damageState != damageStates.dot)
				{
					if(thisRigidbody.position.x+1.2f > GameManager.instance.levelWidth && GameManager.level != 1)
					{
						if(GameManager.level > 8)
						{
							TakeDamage(attackColors.green, damageTypes.dot, 2, health*0.2f, -Vector2.right, 0, 0, 0, 0);	
						}
						else
						{
							TakeDamage(attackColors.green, damageTypes.dot, 2, health*0.05f, -Vector2.right, 0, 0, 0, 0);
						}
					}
				}
			}
			else if(groundContact == groundContacts.air)
			{
				// Extra downward force grows with height at 30 times y, so at y = 4 the pull is
				// 120 on top of gravity.
				thisRigidbody.AddForce(-Vector3.up*(30*thisRigidbody.position.y));
			}
			
			// The move force follows facing, not the sign of xSpeed; MoveLeft and MoveRight keep
			// the two in step.
			if(xSpeed != 0)
			{
				thisRigidbody.AddForce(moveDirection*speed);
			}
		}
	}
	
	/// <summary>
	/// Polls every 0.05 s. Below y = 1 the ground branch runs; above it the tree, rope and air
	/// checks run in that order, so a tree below the player takes priority over a rope.
	/// </summary>
	IEnumerator GroundContactCheck()
	{
		while(true)
		{
			if(thisTransform.position.y < 1)
			{
				if(groundContact != groundContacts.ground)
				{
					// A ray straight down, reaching half the capsule height plus 0.05, must hit
					// mask 256 before the ground handlers run.
					if(Physics.Raycast(thisRigidbody.position, -Vector2.up, out hitInfo, playerCollider.height*.5f + 0.05f, 256))
					{
						contactGroundProcedure();
					}
				}
				else if(groundContact == groundContacts.ground)
				{
					// Swipe control stops the walk once the player is past levelWidth plus 1.8. In
					// both control modes, x below -0.8 sends the player up the home tree;
					// otherwise the code looks for a tree to climb ahead.
					if(DataManager.swipeControl)
					{
						if(xSpeed == 1 && thisRigidbody.position.x > GameManager.instance.levelWidth + 1.8f)
						{
							xSpeed = 0;
						}
						else if(thisRigidbody.position.x < -0.8f)
						{
							HomeTreeUp();
						}
						else
						{
							FaceTreeCheck();
						}
					}
					else
					{
						if(thisRigidbody.position.x < -0.8 )
						{
							HomeTreeUp();
						}
						else
						{
							FaceTreeCheck();
						}
					}
					
					// Walk or stand follows xSpeed only while movable, so scripted moves keep
					// their own state.
					if(movable)
					{
						WalkStandCheck();
					}
				}
			}
			else
			{
				if(groundContact != groundContacts.tree || groundContact != groundContacts.rope)
				{
					// A short sphere cast down looks for a tree (mask 16384), then a ray down from
					// the climb object looks for a rope (mask 512). Air contact fires once, when
					// neither is found; on later air ticks the mesh returns to its ground offset
					// once below y = 3.5.
					if(Physics.SphereCast(playerCollider.bounds.center, 0.2f, -Vector3.up, out hitInfo, playerCollider.height*0.5f + 0.2f, 16384))
					{
						contactTreeProcedure();
					}
					else if(Physics.Raycast(climbObject.transform.position, -Vector3.up, out hitInfo, 1, 512))
					{
						contactRopeProcedure();
					}
					else if(groundContact != groundContacts.air)
					{
						contactAirProcedure();
					}
					else if(movable && groundContact == groundContacts.air)
					{
						if(thisTransform.position.y < 3.5f && thisMesh.localPosition != thisMeshGroundPos)
						{
							thisMesh.localPosition = thisMeshGroundPos;
						}
					}
				}
				
				if(movable && groundContact == groundContacts.tree)
				{
					// With swipe control, a player walking along an idle tree is stopped once 0.2
					// past its center toward a side that has no rope, and oldTreeStop keeps that
					// stop from repeating on the same tree.
					if(DataManager.swipeControl)
					{
						if(xSpeed < 0)
						{
							// Walking left on an idle tree left of x = 0 turns the player back
							// through HomeTreeTurn instead.
							if(thisRigidbody.position.x < 0 && GameManager.instance.treeControllerTable.ContainsKey(treeGround) && GameManager.instance.treeControllerTable[treeGround].actionState == TreeController.actionStates.idle)
							{
								HomeTreeTurn();
							}
							else
							{
								if(treeGround != oldTreeStop)
								{
									if(thisRigidbody.position.x < treeGround.position.x - 0.2f)
									{
										// react if tree has no rope, and no controller sit there
										if(GameManager.instance.treeControllerTable.ContainsKey(treeGround) && GameManager.instance.treeControllerTable[treeGround].haveLeftRope == false && GameManager.instance.treeControllerTable[treeGround].actionState == TreeController.actionStates.idle)
										{
											moveStopProcedure();
											oldTreeStop = treeGround;
										}
									}
								}
							}
						}
						else if(xSpeed > 0)
						{
							if(treeGround != oldTreeStop)
							{
								if(thisRigidbody.position.x > treeGround.position.x + 0.2f)
								{
									// react if tree has no rope, and no controller sit there
									if(GameManager.instance.treeControllerTable.ContainsKey(treeGround) && GameManager.instance.treeControllerTable[treeGround].haveRightRope == false && GameManager.instance.treeControllerTable[treeGround].actionState == TreeController.actionStates.idle)
									{
										moveStopProcedure();
										oldTreeStop = treeGround;
									}
								}	
							}	
						}
					}
					// Refreshes walk or stand after a stop above has set xSpeed to 0.
					WalkStandCheck();
				}
				
				// On a rope the state follows input: climb while moving, hang while still.
				if(groundContact == groundContacts.rope)
				{
					if(xSpeed != 0 && actionState != actionStates.climb)
					{
						NewActionState(actionStates.climb);
					}
					
					if(xSpeed == 0 && actionState != actionStates.hang)
					{
						NewActionState(actionStates.hang);
					}
				}
			}
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	void ContactGround()
	{
		groundContact = groundContacts.ground;
		
		// Clears the stop memory, so the next tree can stop the player again.
		if(treeGround != null)
		{
			oldTreeStop = null;
		}			
		// Landing stops any attack, returns the mesh to its ground offset and shows the shadow.
		StopAttack();
		if(thisMesh.localPosition != thisMeshGroundPos)
		{
			thisMesh.localPosition = thisMeshGroundPos;
		}
		ToggleShadow(true);
		NewActionState(actionStates.stand);
	}
	
	void ContactTree()
	{
		groundContact = groundContacts.tree;
		
		// treeGround comes from the sphere cast that triggered this handler, so the handler must
		// run right after that cast writes hitInfo.
		if(treeGround != hitInfo.transform)
		{
			treeGround = hitInfo.transform;
		}
		
		climbObject.gameObject.layer = (int)layerTypes.hidden;
	}
	
	void ContactRope()
	{
		groundContact = groundContacts.rope;
		// The climb object goes to layer 11 on a rope and is hidden on tree and air contact.
		climbObject.gameObject.layer = 11;
		
		if(treeGround != null)
		{
			oldTreeStop = null;
		}			
	}
	
	void ContactAir()
	{
		climbObject.gameObject.layer = (int)layerTypes.hidden;
		
		groundContact = groundContacts.air;
		
		if(treeGround != null)
		{
			oldTreeStop = null;
		}			
		
		// Jump is set only once and only while movable, so scripted climbs keep their state in the
		// air.
		if(movable && actionState != actionStates.jump)
		{
			NewActionState(actionStates.jump);
		}
	}
	
	void WalkStandCheck()
	{
		// The state changes only when it differs, so NewActionState is not called again on every
		// tick.
		if(xSpeed != 0 && actionState != actionStates.playerWalk)
		{
			NewActionState(actionStates.playerWalk);
		}
		
		if(xSpeed == 0 && actionState != actionStates.stand)
		{
			NewActionState(actionStates.stand);
		}
	}
	
	void FaceTreeCheck()
	{
		// Looks ahead along facing for a tree within radius plus 0.5. A hit stores the tree for
		// ClimbTree, moves the mesh to its tree offset, hides the shadow and switches to the
		// climbTree state.
		if(Physics.Raycast(thisRigidbody.position, moveDirection, out hitInfo, playerCollider.radius + 0.5f, 16384))
		{
			treeInfo = hitInfo;
			thisMesh.localPosition = thisMeshTreePos;
			ToggleShadow(false);
			NewActionState(actionStates.climbTree);
		}
	}
	
	public IEnumerator PlayerCollectCheck()
	{
		while(true)
		{
			// The pickup radius is 1.3 on trees and ropes and 0.5 elsewhere. Any hit plays the
			// sound once and collects every overlapping collider through the collect table.
			if(groundContact == groundContacts.tree || groundContact == groundContacts.rope)
			{
				collectHit = Physics.OverlapSphere(thisRigidbody.position, 1.3f, 4096);
			}
			else
			{
				collectHit = Physics.OverlapSphere(thisRigidbody.position, 0.5f, 4096);
			}
			if(collectHit.Length > 0)
			{
				AudioManager.instance.PlayCollection(audioCollect);
				foreach(Collider collectCollider in collectHit)
				{
					GameManager.instance.collectControllerTable[collectCollider.transform].Collect();
				}
			}
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	internal void MoveRight()
	{
		// xSpeed is set only left of levelWidth plus 1.8, but facing still turns right, so
		// pressing right at the border only turns the player.
		if(thisRigidbody.position.x < GameManager.instance.levelWidth + 1.8f)
		{
			xSpeed = 1;
		}
		
		if(moveDirection != Vector2.right)
		{
			ChangeDirection(Vector2.right);
		}
	}
	
	internal void MoveLeft()
	{
		// Left input is ignored entirely at x 0.1 or less, for both speed and facing.
		if(thisRigidbody.position.x > 0.1f)
		{
			xSpeed = -1;
			
			if(moveDirection == Vector2.right)
			{
				ChangeDirection(-Vector2.right);
			}
		}
	}
	
	internal void MoveStop()
	{
		xSpeed = 0;
	}
	
	/// <summary>
	/// Flips facing without touching xSpeed.
	/// </summary>
	internal void MoveTurn()
	{
		if(moveDirection == Vector2.right)
		{
			ChangeDirection(-Vector2.right);			
		}
		else
		{
			ChangeDirection(Vector2.right);	
		}
	}
	
	/// <summary>
	/// Shows facing by mirroring the mesh's x scale at its current size, and moves the bullet
	/// offset to match. Turning also stops any running attack.
	/// </summary>
	internal void ChangeDirection(Vector2 direction)
	{
		if(direction == Vector2.right)
		{
			thisMesh.localScale = new Vector3(Mathf.Abs(thisMesh.localScale.x), thisMesh.localScale.y, thisMesh.localScale.z);
			bulletXOffset = 0.7f;
		}
		else
		{
			thisMesh.localScale = new Vector3(-Mathf.Abs(thisMesh.localScale.x), thisMesh.localScale.y, thisMesh.localScale.z);
			bulletXOffset = -0.7f;
		}
		moveDirection = direction;
		StopAttack();
	}
	
	/// <summary>
	/// Throws and melee have separate stop methods, chosen by the big flag.
	/// </summary>
	internal void StopAttack()
	{
		if(attacking)
		{
			if(!big)
			{
				ThrowCoconutStop();
			}
			else
			{
				GroundAttackStop();
			}
		}
	}
	
	/// <summary>
	/// Moves the shadow between layer 0 and the hidden layer; a shadow on any other layer is left
	/// alone.
	/// </summary>
	internal void ToggleShadow(bool state)
	{
		if(state)
		{
			if(thisShadow.gameObject.layer == (int)layerTypes.hidden)
			{
				thisShadow.gameObject.layer = 0;
			}
		}
		else if(state==false)
		{
			if(thisShadow.gameObject.layer == 0)
			{
				thisShadow.gameObject.layer = (int)layerTypes.hidden;
			}
		}
	}
	
	void ToggleActionButton(ButtonController buttonController, bool state)
	{
		if(state)
		{
			buttonController.ActivateButton();
		}
		else
		{
			buttonController.DeActivateButton();
		}
	}
	
	/// HOME TREE ///
	
	void HomeTreeUp()
	{
		// Takes away control: the magnet is hidden, any attack and the boost button are stopped,
		// and the target is cleared.
		movable = false;
		if(magnet != null && magnet.gameObject.layer == 0)
		{
			GameManager.SetLayer(magnet, (int)layerTypes.hidden);
		}
		
		if(attacking)
		{
			if(!big)
			{
				ThrowCoconutStop();
				if(coconutBoostController != null)
				{
					ToggleActionButton(coconutBoostController, false);
				}
			}
			else
			{
				GroundAttackStop();
			}
		}
		
		target = null;
		targetController = null;
		
		thisMesh.localPosition = new Vector3(thisMesh.localPosition.x, thisMesh.localPosition.y, -0.4f);
		ToggleShadow(false);
		
		// Velocity is zeroed and collisions and gravity are turned off before the jump to (-1.3,
		// 5.34), so the body neither falls nor collides while HomeTreeUpMove walks it right.
		thisRigidbody.velocity = new Vector3(0.0f, 0.0f, 0.0f);
		thisRigidbody.detectCollisions = false;
		
		thisRigidbody.useGravity = false;
	
		thisTransform.position = new Vector2(-1.3f, 5.34f);
		
		NewActionState(actionStates.playerWalk);
		
		ChangeDirection(Vector2.right);
		
		StartCoroutine(HomeTreeUpMove());
	}
	
	/// <summary>
	/// Each frame it walks right at 3.5 units per second until x reaches 0; from -1.3 that takes
	/// about 0.37 s. It then restores physics, the stand state, the unit material and control.
	/// </summary>
	IEnumerator HomeTreeUpMove()
	{
		while(thisTransform.position.x < 0)
		{
			thisTransform.position = new Vector3(thisTransform.position.x + 3.5f * Time.deltaTime, thisTransform.position.y, thisTransform.position.z);
			yield return 0;
		}
		
		thisRigidbody.detectCollisions = true;
		
		thisRigidbody.useGravity = true;
		
		playerCollider.enabled = true;
		thisRigidbody.velocity = new Vector3(0.0f, 0.0f, 0.0f);
		
		NewActionState(actionStates.stand);
		if(thisMeshRenderer.renderer.sharedMaterial != PrefabManager.instance.unitMaterial)
		{
			thisMeshRenderer.renderer.sharedMaterial = PrefabManager.instance.unitMaterial;
		}
		
		movable = true;
		
		// Tooltip slot 10 goes from 0 to 2 on the first trip up; other values are left alone.
		if(DataManager.tooltipStatus[10] == 0)
		{
			DataManager.tooltipStatus[10] = 2;
		}
		yield break;
	}
	
	/// <summary>
	/// Works like HomeTreeUp without the jump or the physics changes: input is cleared and the
	/// player walks right off the home tree.
	/// </summary>
	void HomeTreeTurn()
	{
		xSpeed = 0;
		
		movable = false;
		
		if(attacking)
		{
			ThrowCoconutStop();
			if(coconutBoostController != null)
			{
				ToggleActionButton(coconutBoostController, false);
			}
		}
		
		target = null;
		targetController = null;
		
		thisMesh.localPosition = new Vector3(thisMesh.localPosition.x, thisMesh.localPosition.y, -0.4f);
		
		ChangeDirection(Vector2.right);
		
		StartCoroutine(HomeTreeTurnMove());
	}
	
	IEnumerator HomeTreeTurnMove()
	{
		while(thisTransform.position.x < 0)
		{
			thisTransform.position = new Vector3(thisTransform.position.x + 3.5f * Time.deltaTime, thisTransform.position.y, thisTransform.position.z);
			yield return 0;
		}
		
		NewActionState(actionStates.stand);
		movable = true;
		
		yield break;
	}
	
	/// <summary>
	/// Returns without doing anything unless the tree saved by FaceTreeCheck has a controller;
	/// otherwise it takes away control and stops attacks the same way HomeTreeUp does.
	/// </summary>
	internal void ClimbTree()
	{
		if(treeInfo.transform != null && GameManager.instance.treeControllerTable.ContainsKey(treeInfo.transform))
		{
			treeController = GameManager.instance.treeControllerTable[treeInfo.transform];
		}
		else
		{
			return;
		}
		
		movable = false;
		if(magnet != null && magnet.gameObject.layer == 0)
		{
			GameManager.SetLayer(magnet, (int)layerTypes.hidden);
		}
			
		if(attacking)
		{
			if(!big)
			{
				ThrowCoconutStop();
				if(coconutBoostController != null)
				{
					ToggleActionButton(coconutBoostController, false);
				}
			}
			else
			{
				GroundAttackStop();
			}
		}
		
		target = null;
		targetController = null;
		
		thisMesh.animation.CrossFade("climbTree", 0.2f);
		
		// The climb column is 1.8 left or 1.9 right of the tree's x, and the player turns to face
		// the tree; a tree at x = 10 gives 8.2 or 11.9.
		if(thisTransform.position.x < treeInfo.transform.position.x)
		{
			TreeClimbPosX = treeInfo.transform.position.x - 1.8f;
			
			if(moveDirection != Vector2.right)
			{
				ChangeDirection(Vector2.right);
			}
		}
		else
		{
			TreeClimbPosX = treeInfo.transform.position.x + 1.9f;
			
			if(moveDirection != -Vector2.right)
			{
				ChangeDirection(-Vector2.right);
			}
		}
		
		// Gravity and collisions are turned off so they do not act on the body during the scripted
		// climb.
		thisRigidbody.detectCollisions = false;
		
		thisRigidbody.useGravity = false;

		
		thisTransform.position = new Vector3(TreeClimbPosX, thisTransform.position.y + 0.1f, thisTransform.position.z);
		
		StartCoroutine(ClimbTreeUp());
	}
	
	/// <summary>
	/// Climbs at 6 units per second to y = 5.38, then walks toward the tree at 3.5 units per second
	/// until the player is 0.4 past the near edge of the tree collider. Either loop ends early if
	/// the tree starts falling.
	/// </summary>
	IEnumerator ClimbTreeUp()
	{
		while(thisTransform.position.y < 5.38f && treeController.actionState != TreeController.actionStates.fall)
		{
			thisTransform.position = new Vector3(TreeClimbPosX, thisTransform.position.y + 6 * Time.deltaTime, thisTransform.position.z);
			yield return 0;
		}
		
		thisMesh.animation.CrossFade("walk", 0.1f);
		
		thisMesh.localPosition = new Vector3(thisMesh.localPosition.x, thisMesh.localPosition.y, -0.4f);
		
		if(treeInfo.transform.position.x > thisTransform.position.x)
		{
			while(thisTransform.position.x - 0.4f < treeInfo.collider.bounds.min.x && treeController.actionState != TreeController.actionStates.fall)
			{
				thisTransform.position = new Vector3(thisTransform.position.x + 3.5f * Time.deltaTime, thisTransform.position.y, thisTransform.position.z);
				yield return 0;
			}
		}
		else
		{
			while(thisTransform.position.x + 0.4f > treeInfo.collider.bounds.max.x && treeController.actionState != TreeController.actionStates.fall)
			{
				thisTransform.position = new Vector3(thisTransform.position.x - 3.5f * Time.deltaTime, thisTransform.position.y, thisTransform.position.z);
				yield return 0;
			}	
		}
		
		thisRigidbody.detectCollisions = true;
		
		thisRigidbody.useGravity = true;
		
		NewActionState(actionStates.stand);
		
		if(thisMeshRenderer.renderer.sharedMaterial != PrefabManager.instance.unitMaterial)
		{
			thisMeshRenderer.renderer.sharedMaterial = PrefabManager.instance.unitMaterial;
		}
		
		// Swipe control clears input and applies the current facing again, which also stops any
		// attack.
		if(DataManager.swipeControl)
		{
			xSpeed = 0;
			
			if(moveDirection == Vector2.right)
			{
				ChangeDirection(Vector2.right);
			}
			else
			{
				ChangeDirection(-Vector2.right);
			}
		}
		// Marks this tree as the last stop, so the swipe tree logic does not stop the player on it
		// again.
		oldTreeStop = treeController.thisTransform;
		
		moveStopProcedure();
		
		movable = true;
		
		yield break;
	}
	
	/// <summary>
	/// Every 0.5 s it heals 1.5% of maxHealth, rounded and capped; for example, 150 of 200 becomes
	/// 153. The loop ends for good on death or at zero health.
	/// </summary>
	IEnumerator RegenerateHp()
	{
		while(actionState != actionStates.dead && health > 0)
		{
			if(health < maxHealth)
			{
				health = Mathf.Clamp(Mathf.RoundToInt(health + maxHealth * 0.015f), 0, maxHealth);
				UpdateHpBar();
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	/// <summary>
	/// Plays the drop clip and spawns the object after 0.1 s on a rope or 0.15 s elsewhere.
	/// </summary>
	internal void ActionDrop(int objectType)
	{
		actionDropObjectType = objectType;
		if(groundContact == groundContacts.rope)
		{
			thisMesh.animation.CrossFade("hangDrop", 0.2f);
			Invoke("ActionDropObject", 0.1f);
		}
		else
		{
			thisMesh.animation.CrossFade("standDrop", 0.2f);
			Invoke("ActionDropObject", 0.15f);
		}
	}
	
	public void ActionDropObject()
	{	
		// Contact is checked again when the spawn runs: on the ground the object appears at the
		// collider center, elsewhere at its bottom, and its controller then starts the drop.
		if(groundContact == groundContacts.ground)
		{
			actionTransform = GameManager.instance.AddObject((int)objectKinds.action, actionDropObjectType, new Vector3(playerCollider.bounds.center.x, playerCollider.bounds.center.y, 0));
		}
		else
		{
			actionTransform = GameManager.instance.AddObject((int)objectKinds.action, actionDropObjectType, new Vector3(playerCollider.bounds.center.x, playerCollider.bounds.min.y, 0));
		}
		GameManager.instance.actionControllerTable[actionTransform].DropStart();
	}
	
	/// <summary>
	/// The thrown object spawns 0.25 s after the clip starts, at the top center of the collider,
	/// and starts flying.
	/// </summary>
	internal void ActionThrow(int objectType)
	{
		actionThrowObjectType = objectType;
		if(groundContact == groundContacts.rope)
		{
			thisMesh.animation.CrossFade("hangThrow", 0.2f);
		}
		else
		{
			thisMesh.animation.CrossFade("actionStandThrow", 0.2f);
		}
		
		Invoke("ActionThrowObject", 0.25f);
	}
	
	public void ActionThrowObject()
	{	
		Transform localTransform = GameManager.instance.AddObject((int)objectKinds.action, actionThrowObjectType, new Vector3(playerCollider.bounds.center.x, playerCollider.bounds.max.y, 0));
		GameManager.instance.actionControllerTable[localTransform].FlyStart();
	}
		
	/// <summary>
	/// Runs while not big, because MonkeyBig stops it by name, and starts an attack only when the
	/// player is not attacking, is standing and is movable. A live target that is still in range is
	/// reused; otherwise a vertical capsule cast ahead looks for a new one.
	/// </summary>
	public IEnumerator RangedAttackCheck()
	{
		while(true)
		{
			if(!attacking && actionState == actionStates.stand && movable)
			{
				if(!big)
				{
					if(target != null && targetController != null && targetController.health > 0 && PlayerRange())
					{
						if(coconutBoostController != null && !big)
						{
							ToggleActionButton(coconutBoostController, true);
						}
						ThrowCoconut();
					}
					else
					{					
						if(moveDirection == Vector2.right)
						{
							// The capsule spans y from -2.1 to 5 with radius 1 and starts 0.1
							// behind the player, so targets at the player's own x are found.
							Physics.CapsuleCast(new Vector2(thisTransform.position.x-0.1f, -2.1f), new Vector2(thisTransform.position.x-0.1f, 5), 1, moveDirection, out hitInfo, attackRange, 8192);
						}
						else
						{
							Physics.CapsuleCast(new Vector2(thisTransform.position.x+0.1f, -2.1f), new Vector2(thisTransform.position.x+0.1f, 5), 1, moveDirection, out hitInfo, attackRange, 8192);
						}

						if(hitInfo.transform != null)
						{
							target = hitInfo.transform;
							targetController = GameManager.instance.npcControllerTable[target];
							if(targetController != null && targetController.health > 0)
							{
								// A target whose left edge lies beyond levelWidth plus 3 is
								// dropped, and the boost button is turned off.
								if(targetController.thisCollider.bounds.min.x < GameManager.instance.levelWidth + 3)
								{
									if(coconutBoostController != null && !big)
									{
										ToggleActionButton(coconutBoostController, true);
										
										// On the level 1 tutorial, tooltip 2 is shown the first
										// time; after that the arrow is rotated, placed relative
										// to the camera offsets and moved to layer 26.
										if(GameManager.level == 1 && DataManager.tutorialLevel == 1)
										{
											if(DataManager.tooltipStatus[2] == 0)
											{
												GuiManager.instance.NewTooltip(2, true);
											}
											else if(PrefabManager.instance.tooltipArrow != null)
											{
												PrefabManager.instance.tooltipArrow.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
												PrefabManager.instance.tooltipArrow.localPosition = new Vector2(4.9f+GuiManager.instance.cameraHOffset, 4.32f+GuiManager.instance.cameraVOffset);
												GameManager.SetLayer(PrefabManager.instance.tooltipArrow, 26);	
											}
										}
									}
									ThrowCoconut();
								}
								else
								{
									target = null;
									targetController = null;

									if(coconutBoostController != null)
									{
										ToggleActionButton(coconutBoostController, false);
									}
								}
							}
							else
							{
								target = null;
								targetController = null;

								if(coconutBoostController != null)
								{
									ToggleActionButton(coconutBoostController, false);
								}
							}
						}
						else
						{
							target = null;
							targetController = null;

							if(coconutBoostController != null)
							{
								ToggleActionButton(coconutBoostController, false);
							}
						}
					}
				}
			}
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	/// <summary>
	/// Returns true when the target's near edge lies between 0.2 behind the player and attackRange
	/// plus 0.7 ahead. Facing right at x = 2 with range 8, it must be between 1.8 and 10.7. A false
	/// result also clears target and attacking.
	/// </summary>
	internal bool PlayerRange()
	{
		if(target != null)
		{
			if(moveDirection == Vector2.right)
			{
				if(target.collider.bounds.min.x < thisTransform.position.x + (attackRange + 0.7f))
				{
					if(target.collider.bounds.min.x > thisTransform.position.x - 0.2f)
					{
						return true;
					}
				}
			}
			else
			{
				if(target.collider.bounds.max.x > thisTransform.position.x - (attackRange + 0.7f))
				{
					if(target.collider.bounds.max.x < thisTransform.position.x + 0.2f)
					{
						return true;
					}
				}
			}
			target = null;
			attacking = false;
		}
		return false;
	}
		
	/// <summary>
	/// Starts the throw chain: the clip after 0.3 s, the bullet after attackTime, and the end after
	/// currentAttackSpeed. Each step checks the target and state again and clears attacking if they
	/// no longer hold.
	/// </summary>
	public void ThrowCoconut()
	{
		attacking = true;
		Invoke("ThrowCoconutAnim", 0.3f);
	}
	
	public void ThrowCoconutAnim()
	{		
		if(target != null && targetController != null && PlayerRange() && actionState == actionStates.stand && movable && !big)
		{
			if(boost)
			{
				thisMesh.animation.CrossFade("standThrowBoost", 0.15f);
			}
			else
			{
				thisMesh.animation.CrossFade("standThrow", 0.15f);
			}
			
			Invoke("ThrowCoconutObject", attackTime);
		}
		else
		{
			attacking = false;
		}
	}
	
	public void ThrowCoconutObject ()
	{				
		if(target != null && targetController != null && PlayerRange())
		{			
			if(actionState == actionStates.stand ||  actionState == actionStates.playerWalk)
			{
				if(movable && !big)
				{			
					// Bullets spawn bulletXOffset ahead and 0.3 up, moving at 18 when boosted or
					// 14 otherwise.
					Transform thisBullet = GameManager.instance.AddObject((int)objectKinds.bullet, (int)bulletType, new Vector2(thisTransform.position.x + bulletXOffset, thisTransform.position.y + 0.3f));
					
					if(thisBullet != null)
					{
						bulletController = GameManager.instance.bulletControllerTable[thisBullet];
						
						if(boost)
						{
							bulletController.currentSpeed = 18;
						}
						else
						{
							bulletController.currentSpeed = 14;
						}
						bulletController.Shoot(instance);
						AudioManager.instance.PlayCollection(audioAttack2, thisTransform.position);
						Invoke("ThrowCoconutEnd", currentAttackSpeed);
					}
					// When a bullet was spawned, attacking stays set until ThrowCoconutEnd.
					return;
				}
			}
		}
		attacking = false;
	}
	
	public void ThrowCoconutEnd()
	{
		attacking = false;
	}
	
	/// <summary>
	/// Cancels each pending step of the chain by name and stops both throw clips.
	/// </summary>
	void ThrowCoconutStop()
	{
		CancelInvoke("ThrowCoconut");
		CancelInvoke("ThrowCoconutAnim");
		CancelInvoke("ThrowCoconutObject");
		CancelInvoke("ThrowCoconutEnd");
		
		thisMesh.animation.Stop("standThrow");
		thisMesh.animation.Stop("standThrowBoost");
		attacking = false;
	}
	
	/// <summary>
	/// Restarts the throw chain with boosted settings for 3 s: a shorter windup, 0.05 s recovery,
	/// and damage plus half the boost damage rounded; a boost damage of 6 adds 3.
	/// </summary>
	public void CoconutBoost()
	{
		if(attacking)
		{
			ThrowCoconutStop();
		}
		
		attacking = true;
		boost = true;
		attackTime = 0.22f;
		currentDamage = damage + (Mathf.RoundToInt(coconutBoostDamage * 0.5f));
		currentAttackSpeed = 0.05f;
		ThrowCoconut();
		AudioManager.instance.PlayCollection(audioSpecial);
		
		throwBoostEffect.animation.Play("idle");
		
		Invoke("CoconutBoostEnd", 3);
	}
	
	/// <summary>
	/// Restores normal timing, with attackTime set back to 0.24.
	/// </summary>
	public void CoconutBoostEnd()
	{
		attackTime = 0.24f;
		currentDamage = damage;
		currentAttackSpeed = attackSpeed;
		
		boost = false;
	}
	
	/// <summary>
	/// Exits once big is false. When the player is on the ground, standing or walking, and movable,
	/// a sphere of radius 1 is cast from 0.5 behind the player at y = 0 within attackRange, and a
	/// live target starts a melee attack.
	/// </summary>
	IEnumerator MeleeCheck()
	{
		while(big)
		{
			if(!attacking && groundContact == groundContacts.ground)
			{
				if(actionState == actionStates.stand || actionState == actionStates.playerWalk)
				{
					if(movable)
					{
						if(moveDirection == Vector2.right)
						{
							spherecast = Physics.SphereCast(new Vector3(thisRigidbody.position.x - 0.5f, 0, 0), 1, moveDirection, out hitInfo, attackRange, 8192);
						}
						else
						{
							spherecast = Physics.SphereCast(new Vector3(thisRigidbody.position.x + 0.5f, 0, 0), 1, moveDirection, out hitInfo, attackRange, 8192);
						}
						
						if(spherecast)
						{
							target = hitInfo.transform;
							if(target != null)
							{
								targetController = GameManager.instance.npcControllerTable[target];
								if(targetController != null && targetController.health > 0)
								{
									GroundAttack();
								}
							}
						}			
					}
				}
			}
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	public void GroundAttack()
	{		
		attacking = true;
		// With ints, Random.Range excludes 100, so rolls 51..99 (49 of 100) pick clipAttack2 and
		// the rest pick clipAttack1.
		if(Random.Range(0, 100) > 50)
		{
			thisMesh.animation.CrossFade(clipAttack2, 0.2f);
		}
		else
		{
			thisMesh.animation.CrossFade(clipAttack1, 0.2f);
		}
		Invoke("GroundAttackHit", 0.3f);
	}
	
	/// <summary>
	/// Hits 0.3 s after the swing starts, using the current damage and knockback. attacking clears
	/// 0.5 s later, or at once when there is no target.
	/// </summary>
	public void GroundAttackHit()
	{		
		if(target != null && targetController != null)
		{
			AudioManager.instance.PlayCollection(audioAttack1, thisTransform.position);
			
			DmgEffectsPosition(targetController);
			
			targetController.TakeDamage(attackColor, damageType, damageTime, currentDamage, moveDirection, dotUnlock, stunUnlock, snareUnlock, knockBackPowerBase);
			
			Invoke("GroundAttackEnd", 0.5f);
		}
		else
		{			
			attacking = false;
		}
	}
	
	public void GroundAttackEnd()
	{
		attacking = false;
	}
	
	void GroundAttackStop()
	{
		CancelInvoke("GroundAttack");
		CancelInvoke("GroundAttackHit");
		CancelInvoke("GroundAttackEnd");
		
		thisMesh.animation.Stop("attack1");
		thisMesh.animation.Stop("attack2");
		
		attacking = false;
	}
	
	/// <summary>
	/// Switches to melee: stops ranged polling by name, ends throws and any boost, sets range to
	/// 1.1 and starts MeleeCheck. The big form adds half its damage, rounded, and adds its hp to
	/// both max and current health; the damage type becomes knockback.
	/// </summary>
	internal void MonkeyBig()
	{
		big = true;
		StopCoroutine("RangedAttackCheck");
		if(attacking)
		{
			ThrowCoconutStop();
		}
		if(coconutBoostController != null)
		{
			ToggleActionButton(coconutBoostController, false);
			if(boost)
			{
				CancelInvoke("CoconutBoost");
				CancelInvoke("CoconutBoostEnd");
				CoconutBoostEnd();
			}
		}
		attackRange = 1.1f;
		target = null;
		targetController = null;
		attacking = false;
		StartCoroutine(MeleeCheck());
		
		AudioManager.instance.PlayCollection(audioTypes.playerBig);
	
		currentDamage = damage + (Mathf.RoundToInt(playerBigDamage * 0.5f));
		maxHealth = maxHealth + playerBigHp;
		health = health + playerBigHp;
		damageType = damageTypes.knockBack;
		StartCoroutine(MonkeyBigEffect());
	}
	
	/// <summary>
	/// Shows the big mesh, flickers once over 0.3 s, holds for 6 plus playerBigDamage seconds,
	/// flickers five times over 1.5 s, then ends. A damage of 4 gives about 11.8 s in all.
	/// </summary>
	IEnumerator MonkeyBigEffect()
	{
		MonkeyBigShow();
		for(int i=0; i<1; i++)
		{
			yield return new WaitForSeconds(0.15f);
			MonkeyBigHide();
			yield return new WaitForSeconds(0.15f);
			MonkeyBigShow();
		}
		yield return new WaitForSeconds(6 + playerBigDamage);
		for(int i=0; i<5; i++)
		{
			MonkeyBigHide();
			yield return new WaitForSeconds(0.15f);
			MonkeyBigShow();
			yield return new WaitForSeconds(0.15f);
		}
		MonkeyBigHide();
		MonkeyBigEnd();
		yield break;
	}
	
	/// <summary>
	/// Each show scales the mesh by 1.1 from its current scale. MonkeyBigHide resets it to unit
	/// size mirrored by facing, so the size stays at 1.1 only while shows and hides alternate.
	/// </summary>
	private void MonkeyBigShow()
	{
		playerNormal.gameObject.layer = (int)layerTypes.hidden;
		playerBig.gameObject.layer = 0;
		thisMesh.localScale = thisMesh.localScale * 1.1f;
		thisMeshRenderer = playerBig;
	}
	
	private void MonkeyBigHide()
	{
		playerNormal.gameObject.layer = 0;
		playerBig.gameObject.layer = (int)layerTypes.hidden;
		thisMeshRenderer = playerNormal;
		if(moveDirection == Vector2.right)
		{
			thisMesh.localScale = new Vector3(1, 1, 1);
		}
		else
		{
			thisMesh.localScale = new Vector3(-1, 1, 1);
		}
	}
	
	/// <summary>
	/// Takes the big hp back off maxHealth and clamps health into the new range. It then restores
	/// normal damage, range 8 and the direct damage type, and restarts ranged polling and the boost
	/// button.
	/// </summary>
	private void MonkeyBigEnd()
	{
		currentDamage = damage;
		maxHealth = maxHealth - playerBigHp;
		health = Mathf.Clamp(health, 0, maxHealth);
		damageType = damageTypes.dd;
		big = false;
		attackRange = 8;
		StartCoroutine("RangedAttackCheck");
		if(coconutBoostController != null)
		{
			ToggleActionButton(coconutBoostController, true);
		}
	}
	
	/// <summary>
	/// Unless the player is climbing a tree or jumping, it freezes the player, stops attacks and
	/// picks the magnet clip by contact. In every case the collect step runs 0.1 s later.
	/// </summary>
	internal void InstantBanana()
	{	
		magnetAnimation = null;
		if(actionState != actionStates.climbTree && actionState != actionStates.jump)
		{		
			if(attacking)
			{
				ThrowCoconutStop();
			}
			attacking = true;
			movable = false;
			moveStopProcedure();
			if(groundContact == groundContacts.rope)
			{
				magnetAnimation = "hangMagnet";
			}
			else
			{
				magnetAnimation = "standMagnet";
			}
			thisMesh.animation.CrossFade(magnetAnimation, 0.1f);
		}
		Invoke("InstantBananaCollect", 0.1f);
	}
	
	/// <summary>
	/// Acts only when the magnet is showing: it hides the magnet, resumes the paused clip and gives
	/// back control.
	/// </summary>
	void HideMagnet()
	{
		if(magnet.gameObject.layer == 0)
		{
			GameManager.SetLayer(magnet, (int)layerTypes.hidden);
			thisMesh.animation[magnetAnimation].speed = 1;
			movable = true;
			attacking = false;
		}
	}
	
	/// <summary>
	/// Bananas in flight; InstantBananaCollect fills it and InstantBananaCollectMove clears it when
	/// all have arrived.
	/// </summary>
	public List<CollectController> bananaController = new List<CollectController>();
	/// <summary>
	/// Ends any boost, turns off the boost button, and when a clip was chosen, pauses it and shows
	/// the magnet.
	/// </summary>
	public void InstantBananaCollect()
	{			
		if(coconutBoostController != null)
		{
			ToggleActionButton(coconutBoostController, false);
			if(boost)
			{
				CancelInvoke("CoconutBoost");
				CancelInvoke("CoconutBoostEnd");
				CoconutBoostEnd();
			}
		}
			
		
		if(coconutBoostController != null)
		{
			coconutBoostController.DeActivateButton();
		}
		
		if(magnetAnimation != null)
		{
			thisMesh.animation[magnetAnimation].speed = 0;
			GameManager.SetLayer(magnet, 0);
		}
		
		AudioManager.instance.PlayCollection(audioTypes.instantBanana, thisTransform.position);
		
		InstantBananaCollected = 0;
		// Gathers each pooled banana on layer 12. Each one is removed from its tree's food list
		// and detached, moved to layer 2 to mark it in flight, has its rotation reset if its tree
		// is not idle, and gets its landing offset from SetInstantCollectPos.
		for(int i=0; i<GameManager.instance.objectListTable[(int)objectKinds.collect][(int)objectTypes.banana].Count; i++)
		{
			if(GameManager.instance.objectListTable[(int)objectKinds.collect][(int)objectTypes.banana][i].gameObject.layer == 12)
			{
				bananaController.Add(GameManager.instance.collectControllerTable[GameManager.instance.objectListTable[(int)objectKinds.collect][(int)objectTypes.banana][i]]);
			}
		}
		for(int i=0; i<bananaController.Count; i++)
		{
			bananaController[i].treeController.foodControllers.Remove(bananaController[i]);
			bananaController[i].oldPos = bananaController[i].thisTransform.position;
			bananaController[i].thisTransform.gameObject.layer = 2;
			bananaController[i].thisTransform.parent = null;
			if(bananaController[i].treeController.actionState != TreeController.actionStates.idle)
			{
				bananaController[i].thisTransform.rotation = Quaternion.AngleAxis(0, Vector3.forward);
			}
			bananaController[i].SetInstantCollectPos();
			InstantBananaCollected = InstantBananaCollected + 1;
		}
		
		StartCoroutine(InstantBananaCollectMove());
	}
	
	/// <summary>
	/// Each frame it moves bananas in flight toward the magnet plus their offsets at 16 units per
	/// second. Within 0.8 of the magnet in x, a banana is hidden, returned to the pool and has its
	/// tree slot refilled later; the sound plays on every second arrival.
	/// </summary>
	IEnumerator InstantBananaCollectMove()
	{
		int collected = 0;
		// Ends only when as many bananas have arrived as were launched; with none launched it ends
		// at once.
		while(collected < InstantBananaCollected)
		{							
			for(int i=0; i<bananaController.Count; i++)
			{
				if(bananaController[i].thisTransform.gameObject.layer == 2)
				{	
					if(bananaController[i].thisTransform.position.x < magnet.position.x - 0.8f || bananaController[i].thisTransform.position.x > magnet.position.x+0.8f)
					{
						bananaController[i].thisTransform.position = Vector3.MoveTowards(bananaController[i].thisTransform.position, new Vector3(magnet.position.x + bananaController[i].instantCollectRandomPosX, magnet.position.y + bananaController[i].instantCollectRandomPosY, 0), 2*8 * Time.deltaTime);
					}
					else
					{
						GameManager.SetLayer(bananaController[i].thisTransform, (int)layerTypes.hidden);
						GameManager.instance.RemoveObject((int)objectKinds.collect, (int)objectTypes.banana, bananaController[i].thisTransform, 0);
						bananaController[i].treeController.AddFoodSlotDelayed(bananaController[i].oldPos);
						
						if(collected%2 == 0)
						{
							AudioManager.instance.PlayCollection(audioCollect);
						}
						collected = collected + 1;
					}
				}
			}
			yield return 0;
		}
		bananaController.Clear();
		
		// Food is half of five per banana plus 7% of that per action level, kept between 50% and
		// 90% of five per banana and rounded up. For example, 4 bananas at level 5 give 10 + 3.5,
		// so 14, within 10..18.
		GuiManager.instance.UpdateFoodAmount(Mathf.Clamp(Mathf.CeilToInt(InstantBananaCollected*5*0.5f + InstantBananaCollected*5*0.5f*(DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectTypes.instantBanana)]["lv"]*0.07f)), Mathf.CeilToInt(InstantBananaCollected*5*0.5f), Mathf.CeilToInt(InstantBananaCollected*5*0.9f)));
		
		// Control returns after the clip resumes for 0.2 s, but only when a clip was chosen and
		// the player has not since started climbing or jumping.
		if(magnetAnimation != null && actionState != actionStates.climbTree && actionState != actionStates.jump)
		{
			thisMesh.animation[magnetAnimation].speed = 1;
			yield return new WaitForSeconds(0.2f);
			GameManager.SetLayer(magnet, (int)layerTypes.hidden);
			
			attacking = false;
			movable = true;
		}
		
		if(coconutBoostController != null)
		{
			ToggleActionButton(coconutBoostController, true);
		}

		yield break;
	}
	
	/// <summary>
	/// Stops pending invokes, hides damage effects and clears input. The XOR removes
	/// FreezePositionY from FreezeAll, so the body can only move vertically during the cheer clip.
	/// </summary>
	public void Cheer()
	{
		StopAllInvokes();
		if(dmgEffects != null)
		{
			GameManager.SetLayer(dmgEffects, (int)layerTypes.hidden);
		}
		instance.xSpeed = 0;
		instance.thisRigidbody.constraints = RigidbodyConstraints.FreezeAll ^ RigidbodyConstraints.FreezePositionY;
		if(instance.groundContact == groundContacts.rope)
		{
			thisMesh.animation.CrossFade("hangCheer", 0.2f);
		}
		else
		{
			thisMesh.animation.CrossFade("standCheer", 0.2f);
		}
	}
}
