/*
 * Runs one collectable pickup from its spawn animation to its removal. Ground items slide a short
 * way, schedule a timed DeSpawn, then either become collectable through SpawnActivate or, under
 * the magnet power, join GameManager.bananaCollect through PowerMagnet. Collect branches on
 * objectType: bananas are added to the shared bananaCollect list, while other types update
 * counters or food and are removed at once. Remove cancels every pending Invoke, frees the
 * banana's slot on its treeController and hands the object back to GameManager.RemoveObject.
 */
using UnityEngine;
using System.Collections;
public class CollectController : MonoBehaviour{
	internal TreeController treeController;
	public audioTypes audioSpawn;
	public objectTypes objectType;
	public int foodAmount;
	/// <summary>
	/// Captured only when the configured foodAmount is positive. SpawnActivate derives the reduced
	/// magnet amount from this value, so the reduction never compounds.
	/// </summary>
	private int baseFoodAmount;
	
	public Transform thisTransform;
	public BoxCollider thisCollider;
	public Transform thisMesh;
	
	public actionStates actionState;
	
	internal float baseSpeed = 6.0f;
	internal float collectSpeed = 6.0f;
	internal float rotateBaseSpeed = 70.0f;
	internal float rotateSpeed = 70.0f;
	
	private Vector3 startPos;
	private Vector3 targetPos;
	private float moveTime = 0.0f;
	/// <summary>
	/// Local offset of the mesh during a ground spawn; the acorn in the first tutorial level uses
	/// its own offset.
	/// </summary>
	private Vector3 thisMeshGroundPos = new Vector3(0,0,-0.8f);
	
	internal float instantCollectRandomPosX;
	internal float instantCollectRandomPosY;
	/// <summary>
	/// Half-width of the band around the camera's x into which magnet-pulled items are moved; Awake
	/// sets it to 1 + sWidth / 2.
	/// </summary>
	private float InstantCollectWidth = 9.0f;
	
	internal Vector3 oldPos;
	internal Quaternion collectRot;
	
	public void Awake(){
		this.OwnAwake();
	}
	private void OwnAwake(){
		if(thisTransform == null){
			thisTransform = transform;
		}
		if(thisMesh == null){
			// The child mesh is looked up by name: objectType plus "Mesh", passed through
			// GameManager.UppercaseFirst.
			thisMesh = thisTransform.Find(GameManager.UppercaseFirst(objectType+"Mesh")).transform;
		}
		
		if(thisCollider == null){
			thisCollider = thisTransform.GetComponent<BoxCollider>();
		}
		
		if(objectType == objectTypes.banana){
			thisMesh.animation["spawn"].speed = 0.9f;
			instantCollectRandomPosX = Random.Range(-0.4f,0.4f);
			instantCollectRandomPosY = Random.Range(-0.4f,0.4f);
		}
		
		InstantCollectWidth = 1.0f + GuiManager.instance.sWidth*0.5f;
	
		if(objectType == objectTypes.acorn && GameManager.level == 1 && DataManager.tutorialLevel == 1){
			thisMeshGroundPos = new Vector3(0.1f,-0.3f,-1.8f);
		}
		
		if(foodAmount > 0){
			baseFoodAmount = foodAmount;
		}
	}
	public void BananaSpawn(){
		thisMesh.animation.Play("spawn");
		// Activation is timed to the end of the spawn clip.
		this.Invoke("SpawnActivate", thisMesh.animation["spawn"].length);
		
		if(GameManager.instance.powerMagnet && GameManager.instance.gameState == gameStates.running){
			// Collect needs layer 12 for bananas, which SpawnActivate sets at the clip's length,
			// so collecting half a second later finds the item active.
			this.Invoke("Collect", thisMesh.animation["spawn"].length+0.5f);
		}
	}
	internal void GroundSpawn(){
		thisMesh.localPosition = thisMeshGroundPos;
		thisMesh.animation.Play("spawn");
		AudioManager.instance.PlayCollection(audioSpawn, thisTransform.position);
		startPos = thisTransform.position;
		// The item lands 0.7 to 1.2 units to the right, or to the left once it spawns at or past
		// levelWidth. Its height comes from half the collider height minus 0.35.
		if(startPos.x < GameManager.instance.levelWidth){
			targetPos = new Vector3(startPos.x + 0.7f + Random.Range(0.0f,0.5f), thisCollider.bounds.size.y*0.5f - 0.35f, 0);
		}
		else{
			targetPos = new Vector3(startPos.x - 0.7f - Random.Range(0.0f,0.5f), thisCollider.bounds.size.y*0.5f - 0.35f, 0);
		}
		// Food items despawn after 30 seconds and everything else after 60, unless Remove cancels
		// the timer first.
		if(objectType == objectTypes.burger || objectType == objectTypes.meat || objectType == objectTypes.meatBig){
			this.Invoke( "DeSpawn", 30.0f );
		}
		else{
			this.Invoke("DeSpawn", 60.0f);
		}
		
		StartCoroutine(GroundSpawnAnim());
	}
	private IEnumerator GroundSpawnAnim(){
		
		moveTime = 0.0f;
		// moveTime grows by 4.5 per second, so the slide takes about 0.22 seconds. The line after
		// the loop snaps the item to targetPos, because the last step can stop short.
		while(moveTime < 1.0f){
			thisTransform.position = Vector3.Slerp(startPos, targetPos, moveTime);
			moveTime += 4.5f*Time.deltaTime;
			yield return 0;
		}
		
		thisTransform.position = targetPos;
		
		// Under the magnet the item joins the collection list half a second later instead of
		// waiting to be touched.
		if(GameManager.instance.powerMagnet){
			this.Invoke("PowerMagnet",0.5f);
		}
		else{
			if(objectType == objectTypes.acorn && GameManager.level == 1 && DataManager.tutorialLevel == 1 && DataManager.tooltipStatus[9] == 0){
				GuiManager.instance.NewTooltip(9, true);
			}
			SpawnActivate();
		}
	}
	public void SpawnActivate(){
		if(GameManager.instance.powerMagnet){
			// Example: a base of 10 gives ceil(7) = 7, and a base of 5 gives ceil(3.5) = 4.
			foodAmount = Mathf.CeilToInt(baseFoodAmount*0.7f);
		}
		// Layer 12 is the state that the banana branch of Collect checks for.
		thisTransform.gameObject.layer = 12;
		actionState = actionStates.idle;
		collectSpeed = baseSpeed;
		rotateSpeed = rotateBaseSpeed;
	}
	public void PowerMagnet(){
		// This guard keeps a repeated magnet call from adding the same item to the list twice.
		if(!GameManager.instance.bananaCollect.Contains(this)){
			if(thisMesh.animation["idle"] != null){
				thisMesh.animation.Play("idle");
			}
			thisTransform.gameObject.layer = 2;
			// The tilt direction depends on which side of the item the player stands.
			if(PlayerController.instance.thisTransform.position.x > thisTransform.position.x){
				collectRot = Quaternion.AngleAxis(35, Vector3.forward);
			}
			else{
				collectRot = Quaternion.AngleAxis(-30, Vector3.forward);
			}
			this.SetInstantCollectPos();
			GameManager.instance.bananaCollect.Add( this );
		}
	}
	
	public void DeSpawn(){
		thisMesh.animation.Play("deSpawn");
		this.Invoke("Remove", thisMesh.animation["deSpawn"].clip.length);
	}
	internal void Shake(){
		thisMesh.animation.CrossFade("shake", 0.2f);
	}
	public void Collect(){
		switch(objectType){
			case objectTypes.banana :
				// A banana is collected only once and only after it has been activated.
				if(!GameManager.instance.bananaCollect.Contains(this) && thisTransform.gameObject.layer == 12){
					this.BananaCollect();
				}
			break;
			case objectTypes.acorn :
				this.AcornCollect();
			break;
			case objectTypes.leaf :
				GameManager.instance.leafLevelCollected++;
				this.Remove();
			break;
			case objectTypes.meat :
			case objectTypes.meatBig :
			case objectTypes.burger :
				GuiManager.instance.UpdateFoodAmount( foodAmount );
				this.Remove();
			break;
			case objectTypes.inventoryMelon:
			case objectTypes.inventoryMushroom:
			case objectTypes.inventoryBurger:
			case objectTypes.inventoryTime:
			case objectTypes.inventoryPepper:
			case objectTypes.inventoryMagnet:
				// The item's slot is its position in DataManager.inventoryList. The count is
				// increased only when that index lies within survivalItemCollect.
				int itemID = GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType);
				if(GameManager.instance.survivalItemCollect.Length > itemID){
					GameManager.instance.survivalItemCollect[itemID] ++;
				}
				this.Remove();
			break;
		}
	}
	private void AcornCollect(){
		GameManager.instance.acornLevelCollected++;
		this.Remove();
		// The tutorial tooltip is raised after the acorn has already been removed.
		if(GameManager.level == 1 && DataManager.tutorialLevel == 1){
			GuiManager.instance.NewTooltip(29, true);
		}
	}
	private void BananaCollect(){
		thisTransform.gameObject.layer = 2;
		thisTransform.parent = null;
		// Records the world position after detaching, which Remove later passes to the tree as the
		// freed food slot.
		oldPos = thisTransform.position;
		if(PlayerController.instance.thisTransform.position.x > oldPos.x){
			collectRot = Quaternion.AngleAxis(35, Vector3.forward);
		}
		else{
			collectRot = Quaternion.AngleAxis(-30, Vector3.forward);
		}
		
		if(GameManager.instance.powerMagnet){
			this.SetInstantCollectPos();
		}
		GameManager.instance.bananaCollect.Add( this );
	}
	/// <summary>
	/// Pulls an item into the band of camera x plus or minus InstantCollectWidth. Example: with the
	/// camera at 20, a width of 6 and an item at 10, the item moves to x 14, and its y becomes the
	/// midpoint with the player's y. A banana gets z -5 while the player is on the ground or in the
	/// air.
	/// </summary>
	internal void SetInstantCollectPos(){
		float zPos = thisTransform.position.z;
		if(objectType == objectTypes.banana){
			if(PlayerController.instance.groundContact == PlayerController.groundContacts.ground || PlayerController.instance.groundContact == PlayerController.groundContacts.air){
				zPos = -5.0f;
			}
		}
		if(thisTransform.position.x < CameraController.instance.thisTransform.position.x-InstantCollectWidth){
			thisTransform.position = new Vector3(CameraController.instance.thisTransform.position.x-InstantCollectWidth, (thisTransform.position.y + PlayerController.instance.thisTransform.position.y) * 0.5f, zPos);
		}
		else if(thisTransform.position.x > CameraController.instance.thisTransform.position.x+InstantCollectWidth){
			thisTransform.position = new Vector3(CameraController.instance.thisTransform.position.x+InstantCollectWidth, (thisTransform.position.y + PlayerController.instance.thisTransform.position.y) * 0.5f, zPos);
		}
		else if(zPos != thisTransform.position.z){
			thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y, zPos);
		}
	}
	public void Remove(){
		// This stops any pending DeSpawn, SpawnActivate, Collect or PowerMagnet call from running
		// on a removed item.
		this.CancelInvoke();
		
		if(objectType == objectTypes.banana){
			if( GameManager.instance.bananaCollect.Contains( this ) ){
				GameManager.instance.bananaCollect.Remove( this );
			}
			thisMesh.rotation = Quaternion.AngleAxis(0, Vector3.forward);
			treeController.AddFoodSlotDelayed(oldPos);
			
			// The tree's food list is changed only while the tree is neither dead nor falling, and
			// the rotation below is reset only while it is not dead.
			if(treeController.actionState != TreeController.actionStates.dead && treeController.actionState != TreeController.actionStates.fall){
				treeController.foodControllers.Remove(this);
			}
			
			if(treeController.actionState != TreeController.actionStates.dead){
				thisTransform.rotation = Quaternion.AngleAxis(0, Vector3.forward);
			}
		}
		else if(GameManager.instance.powerMagnet){
			thisMesh.rotation = Quaternion.AngleAxis(0, Vector3.forward);
		}
		
		thisTransform.parent = null;
		// The item's kind and type are passed so GameManager can identify the object it takes
		// back.
		GameManager.instance.RemoveObject((int)objectKinds.collect, (int)objectType, thisTransform, 0);
	}
}
