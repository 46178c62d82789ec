// Stand-in for the GameAnalytics Unity SDK's event queue (analytics service, not available here): records the submit, sends nothing.
public static class GA_Queue
{
	public static void ForceSubmit()
	{
		GA.Record("GA_Queue ForceSubmit");
	}
}
