/*
 * Plays a four-part intro cutscene, then loads the "Level" scene. On start it may move the skip
 * button and enlarge the whole movie for wide screens, then runs IntroMovie. IntroMovie shows one
 * scene at a time: it hides the previous scene, puts the next on layer 24, plays the matching clip
 * on this transform and waits for that clip's length. The Play and Sound helpers cross-fade
 * character animations and play sound collections at the audio listener's position.
 */
using UnityEngine;
using System.Collections;

public class MovieController : MonoBehaviour 
{
	public Transform thisTransform;
	public Transform scene1;
	public Transform scene2;
	public Transform scene3;
	public Transform scene4;
	public Transform movieCamera;
	public Transform tree;
	public Transform truck;
	
	public Transform jackBoss;
	public Transform jackAxe;
	public Transform jackChainsaw;
	
	public Transform skipButton;

    // --------------
    // Awake()
    // --------------
    public void Awake()
    {
        OwnAwake();
    }

    // --------------
    // OwnAwake()
    // --------------
    private void OwnAwake()
    {
        GameManager.level = 1;

        // On layer 2, these clips take precedence over lower-layer clips such as the idle
        // cross-faded by PlayIdle.
        jackBoss.animation["boost"].layer = 2;
        jackChainsaw.animation["attack1"].layer = 2;
    }

    // -----------------
    // Start()
    // -----------------
    public void Start()
    {
        OwnStart();
    }

    // -----------------
    // OwnStart()
    // -----------------
    private void OwnStart()
    {
	    // Move the skip button and enlarge the scene on wide screens

	    if (GuiManager.instance.cameraHOffset > 0f)
	    {
			// For example, sWidth 15.5 gives 0.5 / 15 ≈ 0.033, so the movie grows by about 3%.
			// Widths of 17.1 or more hit the 0.14 cap, and widths below 15 give 0.
			float scale = Mathf.Clamp((GuiManager.instance.sWidth - 15f) / 15f, 0f, 0.14f);
			// The button moves right by the horizontal offset and down by the vertical offset, and
			// keeps its depth.
			skipButton.position = new Vector3(skipButton.position.x + GuiManager.instance.cameraHOffset, 
											 skipButton.position.y - GuiManager.instance.cameraVOffset, 
											 skipButton.position.z);
			thisTransform.localScale = thisTransform.localScale * (1f + scale);
    	}

        // Started by name, so StopCoroutine("IntroMovie") can end it.
        StartCoroutine("IntroMovie");
    }

    // -------------
    // IntroMovie()
    // -------------
    public IEnumerator IntroMovie()
    {
        // Wait a little

        yield return new WaitForSeconds(0.5f);

        // Scene 1 begins only after the loading-screen toggle has finished.
        yield return StartCoroutine(GuiManager.instance.ToggleLoadingScreen());

        yield return new WaitForSeconds(0.2f);

        // Play scene 1 and wait until it has finished

        thisTransform.animation.Play("MovieIntro_Scene1");
		truck.audio.volume = 0.6f;
        // Each wait uses the clip's length, so the next scene switch is timed to the clip's
        // nominal duration.
        yield return new WaitForSeconds(thisTransform.animation["MovieIntro_Scene1"].length);

        // Switch to scene 2 and wait until it has finished

        GameManager.SetLayer(scene1, (int)layerTypes.hidden);
        // Hiding the old scene before showing the new one keeps only one scene on layer 24.
        GameManager.SetLayer(scene2, 24);

        thisTransform.animation.Play("MovieIntro_Scene2");
        yield return new WaitForSeconds(thisTransform.animation["MovieIntro_Scene2"].length);

        // Switch to scene 3 and wait until it has finished

        GameManager.SetLayer(scene2, (int)layerTypes.hidden);
        GameManager.SetLayer(scene3, 24);

        thisTransform.animation.Play("MovieIntro_Scene3");
        truck.audio.volume = 0.8f;
		yield return new WaitForSeconds(thisTransform.animation["MovieIntro_Scene3"].length);

        // Switch to scene 4 and wait until it has finished.
        // Then load the level.

		GameManager.SetLayer(scene3, (int)layerTypes.hidden);
        GameManager.SetLayer(scene4, 24);

        thisTransform.animation.Play("MovieIntro_Scene4");
        truck.audio.volume = 0.6f;
        // The fade runs alongside scene 4 instead of delaying it.
        StartCoroutine(FadeOutTruckSound());
        yield return new WaitForSeconds(thisTransform.animation["MovieIntro_Scene4"].length);

        // Running the load on GameManager's coroutine keeps it going after this object is
        // destroyed with its scene.
        GuiManager.instance.buttonLayer = (int)layerTypes.noButtons;
        GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("Level"));

        yield break;
    }
    
    public IEnumerator FadeOutTruckSound()
    {
		// Starting from 0.6, each 0.3 s step removes 0.08, so it takes 8 steps, about 2.4 s, to
		// reach zero. The null check ends the loop if the truck is destroyed.
		while (truck != null && truck.audio.volume > 0f)
		{
			yield return new WaitForSeconds(0.3f);
			truck.audio.volume -= 0.08f;
		}
    }
    
    private void PlayBoss()
    {
    	jackBoss.animation.CrossFade("boost", 0.2f);
    	SoundTimber();
    }
    
    private void PlayAxe()
    {
    	jackAxe.animation.CrossFade("walk", 0.2f);
    	SoundJackGrunt();
    }
    
    private void PlayChainsaw()
    {
    	jackChainsaw.animation.CrossFade("attack1", 0.2f);
    	PlayTreeShake();
    	SoundChainSaw();
    }
    
    private void PlayTreeShake()
    {
    	tree.animation.Play("shake");
    }
    
    private void PlayIdle(Transform trans)
    {
		// This 0.1 s blend is faster than the 0.2 s used for the action clips.
		trans.animation.CrossFade("idle", 0.1f);
    }
    
    private void SoundChainSawIdle()
    {
    	jackChainsaw.audio.Play();
    }
    
    private void SoundChainSaw()
    {
    	// Playing at the listener's position makes the sound heard at full volume regardless of
    	// where the characters are.
    	AudioManager.instance.PlayCollection(audioTypes.chainsaw, CameraController.instance.audioListener.transform.position);
    }
    
    public void SoundTruckIdle()
    {
    	truck.audio.Play();
    }
    
    private void SoundTruckStart()
    {
    	AudioManager.instance.PlayCollection(audioTypes.truck, CameraController.instance.audioListener.transform.position);
    	audioTypes type = audioTypes.truck;
    	// The idle loop starts 0.6 s before the start clip ends, so the two sounds overlap rather
    	// than leaving a gap.
    	Invoke("SoundTruckIdle", AudioManager.instance.GetClip(ref type).length - 0.6f);
    }
    
    private void SoundTimber()
    {
    	AudioManager.instance.PlayCollection(audioTypes.jackBoost, CameraController.instance.audioListener.transform.position);
    }
    
    private void SoundAxe()
    {
    	AudioManager.instance.PlayCollection(audioTypes.axeTreeDouble, CameraController.instance.audioListener.transform.position);
    }
    
    private void SoundJackGrunt()
    {
    	AudioManager.instance.PlayCollection(audioTypes.jackGrunt, CameraController.instance.audioListener.transform.position);
    }
    
    private void SoundDanger()
    {
    	AudioManager.instance.PlayCollection(audioTypes.waveMessage, CameraController.instance.audioListener.transform.position);
    }
    
    private void SoundKokoAngry()
    {
    	AudioManager.instance.PlayCollection(audioTypes.apeStart, CameraController.instance.audioListener.transform.position);
    }
}
