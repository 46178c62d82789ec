// Stand-in for the GameAnalytics Unity SDK's tracker component (analytics service, not available here): only keeps the instance, across scenes.
using UnityEngine;

public class GA_SystemTracker : MonoBehaviour
{
	public static GA_SystemTracker GA_SYSTEMTRACKER;

	void Awake()
	{
		GA_SYSTEMTRACKER = this;
		DontDestroyOnLoad(gameObject);
	}
}
