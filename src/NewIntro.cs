using UnityEngine;
using System.Collections;

/// <summary>
/// Intro screen only hands off to the next scene.
/// </summary>
public class NewIntro : MonoBehaviour 
{
	
	// Use this for initialization
	void Start () 
	{
		StartCoroutine(OwnStart());
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	IEnumerator OwnStart()
	{
		// Loader.instance must already exist when this Start runs.
		Loader.instance.LoadNextScene();
		yield break;
	}
}
