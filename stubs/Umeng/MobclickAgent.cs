// Stand-in for the Umeng analytics SDK (analytics service, not available here): records events, sends nothing.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class MobclickAgent
{
	/// <summary>Every recorded call, one line each, oldest first.</summary>
	public static readonly List<string> sent = new List<string>();

	public static void onEvent(string eventId, Dictionary<string, string> attributes)
	{
		Record("MobclickAgent onEvent " + eventId + " " + Pairs(attributes));
	}

	public static void onEvent(string eventId, string label, int value)
	{
		Record("MobclickAgent onEvent " + eventId + " " + label + " " + value.ToString(CultureInfo.InvariantCulture));
	}

	public static void onEvent(string eventId, string label)
	{
		Record("MobclickAgent onEvent " + eventId + " " + label);
	}

	public static void onEventDuration(string eventId, Dictionary<string, string> attributes, long duration)
	{
		Record("MobclickAgent onEventDuration " + eventId + " " + Pairs(attributes) + " " + duration.ToString(CultureInfo.InvariantCulture));
	}

	public static void onEventDuration(string eventId, string label, long duration)
	{
		Record("MobclickAgent onEventDuration " + eventId + " " + label + " " + duration.ToString(CultureInfo.InvariantCulture));
	}

	public static void onEventDuration(string eventId, long duration)
	{
		Record("MobclickAgent onEventDuration " + eventId + " " + duration.ToString(CultureInfo.InvariantCulture));
	}

	public static void onPause()
	{
		Record("MobclickAgent onPause");
	}

	// The game reuses and clears one dictionary, so its contents are copied into the line now.
	static string Pairs(Dictionary<string, string> attributes)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in attributes) {
			pairs.Add(pair.Key + "=" + pair.Value);
		}
		return "{" + string.Join(", ", pairs) + "}";
	}

	static void Record(string line)
	{
		Debug.Log(line);
		sent.Add(line);
	}
}
