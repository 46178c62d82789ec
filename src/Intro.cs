/*
 * Runs the opening scene: it forces landscape when the screen starts in portrait or unknown
 * orientation, centres itself in the camera view, and fades the loading screen around the logo
 * before asking Loader to load the next scene. Portrait or unknown orientation at start also turns
 * the logo off, and that skips the fade sequence.
 */
using System.Collections;
using UnityEngine;

public class Intro : MonoBehaviour {
    public Transform thisTransform,
                      loadingScreen,
                      fontNormal,
                      logoMesh;

    #region MonoBehaviour Methods
    public void Awake() {
	    OwnAwake();
    }

    private void OwnAwake() {
	        if (thisTransform == null)
		        thisTransform = transform;
	
	        if (loadingScreen == null)
                loadingScreen = GameObject.Find("LoadingScreen").transform;
	
	        if (logoMesh == null)
		        logoMesh = thisTransform.Find("UIZalneliaLogoMesh");
	
	        // The logo's active flag set here is what OwnStart later checks to decide whether the
	        // fade runs.
	        if (Screen.orientation == ScreenOrientation.Unknown || Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
		        logoMesh.gameObject.SetActive(false);
		        Screen.orientation = ScreenOrientation.LandscapeRight;
	        }

            if (DataManager.kindle) {
                //kf tablet detected
                if (SystemInfo.deviceModel == "Amazon KFAPWA" || SystemInfo.deviceModel == "Amazon KFAPWI" || SystemInfo.deviceModel == "Amazon KFTHWA" || SystemInfo.deviceModel == "Amazon KFTHWI" || SystemInfo.deviceModel == "Amazon KFSOWI") {
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                }
            }

            Application.targetFrameRate = 60;
	        useGUILayout = false;
    }

    public void Start() {
        StartCoroutine(OwnStart());
    }

    private IEnumerator OwnStart() {
        // Placed at the centre of the camera view, 570 units in front of it.
        thisTransform.position = CameraController.instance.thisTransform.camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 570f));
        if (logoMesh.gameObject.activeSelf) {
            yield return new WaitForSeconds(0.1f);
            // _Fade steps from 1 down to 0 over 21 frames in steps of 0.05, holds for 2 s, then
            // climbs back to 1 over 21 frames.
            for (int i = 20; i >= 0; i--) {
                loadingScreen.renderer.sharedMaterial.SetFloat("_Fade", i * 0.05f);
                yield return 0;
            }
            yield return new WaitForSeconds(2f);
            for (int i = 0; i <= 20; i++) {
                loadingScreen.renderer.sharedMaterial.SetFloat("_Fade", i * 0.05f);
                yield return 0;
            }
        }
        // Loader.instance is set in Loader's Awake, which has to have run by this point.
        Loader.instance.LoadNextScene();
        yield break;
    }
    #endregion
}
