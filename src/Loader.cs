/*
 * Keeps one Loader alive across scenes to load nextScene, MainMenu by default, and prints debug
 * messages only when debugMode is true. The first instance survives scene loads, and any later
 * copy destroys itself in Awake.
 */
using UnityEngine;

public class Loader : MonoBehaviour {
    internal static bool debugMode = false;
    internal static string nextScene = "MainMenu";
    internal static Loader instance = null;

    #region Monobehaviour Methods
    public void OnLevelWasLoaded() {
        OwnOnLevelWasLoaded();
    }

    private void OwnOnLevelWasLoaded() {
        // Returning to the Loader scene moves straight on to nextScene; the scene's own copy,
        // destroyed at the end of the frame, does not.
        if (instance == this && Application.loadedLevelName == "Loader") {
            LoadNextScene();
        }
    }

    public void Awake() {
        OwnAwake();
    }

    private void OwnAwake() {
            if (instance == null) {
                instance = this;
                DontDestroyOnLoad(transform.gameObject);
            } else {
                Destroy(gameObject);
            }
    }
    #endregion

    #region Own methods
    internal void LoadNextScene() {
        // Loads by scene name, so nextScene can be changed before this is called to pick the
        // destination.
        Application.LoadLevel(nextScene);     
    }

    internal static void DebugLog(string msg) {
        if (debugMode) {
            Debug.Log("* DebugLog:" + msg + " *");
        }
    }

    /// <summary>
    /// Same as the string overload, with the int converted by concatenation.
    /// </summary>
    internal static void DebugLog(int msg) {
        if (debugMode) {
            Debug.Log("* DebugLog:" + msg + " *");
        }
    }
    #endregion
}
