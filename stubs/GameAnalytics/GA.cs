// Stand-in for the GameAnalytics Unity SDK (analytics service, not available here): records events, sends nothing.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class GA
{
	/// <summary>Every recorded call of this SDK (GA, GA_Queue), one line each, oldest first.</summary>
	public static readonly List<string> sent = new List<string>();

	public static readonly GA_API API = new GA_API();
	public static readonly GA_Settings SettingsGA = new GA_Settings();

	internal static void Record(string line)
	{
		Debug.Log(line);
		sent.Add(line);
	}

	internal static string Num(float value)
	{
		return value.ToString(CultureInfo.InvariantCulture);
	}
}

public class GA_API
{
	public readonly GA_Design Design = new GA_Design();
	public readonly GA_Business Business = new GA_Business();
}

public class GA_Design
{
	public void NewEvent(string eventName)
	{
		GA.Record("GA Design NewEvent " + eventName);
	}

	public void NewEvent(string eventName, float eventValue)
	{
		GA.Record("GA Design NewEvent " + eventName + " " + GA.Num(eventValue));
	}
}

public class GA_Business
{
	public void NewEvent(string eventName, string currency, int amount)
	{
		GA.Record("GA Business NewEvent " + eventName + " " + currency + " " + amount.ToString(CultureInfo.InvariantCulture));
	}
}

public class GA_Settings
{
	public void SetCustomArea(string customArea)
	{
		GA.Record("GA SetCustomArea " + customArea);
	}
}
