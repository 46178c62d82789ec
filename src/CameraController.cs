/*
 * Drives a single persistent camera that moves only along x. Awake keeps the first instance as the
 * singleton and destroys any later one. Start calls SetAspect, which widens the view on narrow
 * landscape screens or widens the left border on wide ones. The other methods place the camera
 * directly or move it over frames as coroutines. The coroutines share xVelocity for SmoothDamp,
 * and FollowTarget keeps the camera between leftBorder and rightBorder.
 */
using UnityEngine;
using System.Collections;
public class CameraController : MonoBehaviour{
	/// <summary>
	/// Set by the first Awake. Any later camera destroys its own game object, so this reference
	/// stays on the original across scene loads.
	/// </summary>
	internal static CameraController instance;
	/// <summary>
	/// SmoothDamp velocity shared by the move coroutines. MoveToSmooth and MoveTo reset it to zero
	/// before they start, while FollowTarget continues from whatever value is left.
	/// </summary>
	private float xVelocity;
	private float smoothTime = 0.08f;
	internal Transform target;
	public Transform thisTransform;
	internal float widthOffset;
	internal float leftBorder = 5.0f;
	internal float rightBorder;
	public AudioListener audioListener;
	
	private float newCameraXPos = 0.0f;
	internal float oldCameraXPos;
	
	internal bool moveFinished;
	
	public void Awake(){
		this.OwnAwake();
	}
	private void OwnAwake(){
		if(instance == null){
			instance = this;
			camera.transparencySortMode = TransparencySortMode.Orthographic;
			DontDestroyOnLoad(transform.gameObject); 
			
			if(thisTransform == null){
				thisTransform = transform;
			}
			if(audioListener == null){
				audioListener = thisTransform.Find("AudioListener").GetComponent<AudioListener>();
			}
		}
		else{
			Destroy(gameObject);        
		}
	}
	public void Start(){
		this.OwnStart();
	}
	private void OwnStart(){
		this.SetAspect();
	}
    internal void SetAspect(){
		// Only known landscape orientations change the view; Unknown, Portrait and
		// PortraitUpsideDown leave both the projection and leftBorder untouched.
		if(Screen.orientation != ScreenOrientation.Unknown && Screen.orientation != ScreenOrientation.Portrait && Screen.orientation != ScreenOrientation.PortraitUpsideDown){
			if(thisTransform.camera.aspect < 1.5f){
				// Example: with aspect 4/3 (about 1.333) and a field of view of 60, this gives 60
				// * 1.5 / 1.333 = 67.5, scaled to 65.475 below.
				float fieldOfView = thisTransform.camera.fieldOfView * 1.5f / thisTransform.camera.aspect;
				thisTransform.camera.projectionMatrix = Matrix4x4.Perspective(fieldOfView * 0.97f, thisTransform.camera.aspect, thisTransform.camera.nearClipPlane, thisTransform.camera.farClipPlane);
				
				widthOffset = widthOffset * 0.97f;
			}
			else{
				// Example: with aspect 16/9 (about 1.778), widthOffset = 0.278 * 5 = 1.39, so
				// leftBorder moves from 5 to 6.39.
				widthOffset = Mathf.Abs(1.5f - thisTransform.camera.aspect) * 5.0f;					
			}
			
			// Each call adds widthOffset again, so calling SetAspect more than once keeps pushing
			// leftBorder right.
			leftBorder = leftBorder + widthOffset;
		}
	}
	internal void MoveToStartPos(){
		thisTransform.position = new Vector3(leftBorder, thisTransform.position.y, thisTransform.position.z);
	}
	internal IEnumerator MoveToSmooth(float targetPosX){
		// Duration grows with distance: a 50-unit move gives 3.5 seconds, and the result is
		// clamped to between 1 and 20.
		float time = Mathf.Clamp(Mathf.Abs((targetPosX-thisTransform.position.x)*0.07f), 1.0f, 20.0f);
		xVelocity = 0.0f;
		if(thisTransform.position.x < targetPosX){
			while(thisTransform.position.x < targetPosX){
				// The aim lies time * 1.7 past the target, so SmoothDamp, which slows as it nears
				// its aim, still crosses targetPosX and the loop ends. The camera stops at the
				// first frame past the target.
				thisTransform.position = new Vector3(Mathf.SmoothDamp(thisTransform.position.x, targetPosX+time*1.7f, ref xVelocity, time), thisTransform.position.y, thisTransform.position.z);
				yield return 0;
			}
		}
		else{
			while(thisTransform.position.x > targetPosX){
				thisTransform.position = new Vector3(Mathf.SmoothDamp(thisTransform.position.x, targetPosX-time*1.7f, ref xVelocity, time), thisTransform.position.y, thisTransform.position.z);
				yield return 0;
			}			
		}
	}
	internal void MoveToInstant(float targetPosX){
		thisTransform.position = new Vector3(targetPosX, thisTransform.position.y, thisTransform.position.z);
	}
	internal IEnumerator MoveTo(float targetPosX){
		
		float xDistance = Mathf.Abs(targetPosX - thisTransform.position.x);
		// Example: a 50-unit move gives time 2 and an aim 3.5 units beyond the target, with speed
		// capped at 20 below.
		float time = Mathf.Clamp(xDistance*0.040f, 1.0f, 4.0f);
		float aimPosX = targetPosX + xDistance*0.070f;
		moveFinished = false;
		xVelocity = 0.0f;
		// Moves only rightward. Setting moveFinished from outside ends the move early, and it is
		// set back to true when the loop exits.
		while(!moveFinished && thisTransform.position.x < targetPosX){
			thisTransform.position = new Vector3(Mathf.SmoothDamp(thisTransform.position.x, aimPosX, ref xVelocity, time, 20.0f), thisTransform.position.y, thisTransform.position.z);
			yield return 0;
		}
		moveFinished = true;
	}
	public IEnumerator FollowTarget(){
		while(GameManager.instance.gameState != gameStates.finished && target != null){
			// The camera aims 3 units ahead of the target and is clamped to the borders. The loop
			// stops once the game is finished or the target is gone.
			newCameraXPos = Mathf.Clamp(Mathf.SmoothDamp(thisTransform.position.x, target.position.x+3, ref xVelocity, smoothTime), leftBorder, rightBorder);
			if(thisTransform.position.x != newCameraXPos){
				thisTransform.position = new Vector3(newCameraXPos, thisTransform.position.y, thisTransform.position.z);
			}
			yield return 0;
		}
	}
}
