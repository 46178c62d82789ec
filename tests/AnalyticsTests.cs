/*
 * Checks, from a fresh start each time, that page and level events reach both GA.sent and
 * MobclickAgent.sent between the main menu and a level. With the analytics setting at 0, no new
 * entries appear, and once that is saved and the game restarted on the same data path,
 * GA_SystemTracker stays off. It also checks that DataManager's JSON helpers round-trip a
 * Hashtable and return null for a top-level array or malformed text.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class AnalyticsTests {
	[Fact]
	public void TrackedEventsReachBothServicesFromTheMenuAndALevel() => Fresh.Run(() => {
		Play.ToMainMenu();
		Assert.Contains("GA Design NewEvent PageEnter:mainMenu", GA.sent);
		Assert.Contains("MobclickAgent onEvent PageEnter {Page=mainMenu}", MobclickAgent.sent);
		Game.Press(buttonTypes.play);
		Play.To("Level");
		// LevelEnter appears only after the level scene loads, so it is polled with RunUntil
		// rather than asserted at once like the main menu's PageEnter.
		Assert.True(Game.RunUntil(() => GA.sent.Contains("GA Design NewEvent LevelEnter:01"), 60));
		Assert.Contains("MobclickAgent onEvent PageEnter {Page=selectMenu}", MobclickAgent.sent);
	});

	[Fact]
	public void NoEventIsSentWithAnalyticsOff() => Fresh.Run(() => {
		Play.ToMainMenu();
		DataManager.settings["analytics"] = 0;
		// Summing both lists catches an entry added to either one.
		int sent = GA.sent.Count + MobclickAgent.sent.Count;
		TrackManager.Track(trackEventNames.pageEnter, 0);
		Assert.Equal(sent, GA.sent.Count + MobclickAgent.sent.Count);
	});

	[Fact]
	public void WithAnalyticsOffTheTrackerIsGoneAfterARestart() {
		string dataPath = Play.NewDataPath();
		Fresh.Run(() => {
			Play.ToMainMenu();
			Assert.True(GA_SystemTracker.GA_SYSTEMTRACKER);
			DataManager.settings["analytics"] = 0;
			DataManager.instance.SaveSettings();
		}, dataPath);
		Fresh.Run(() => {
			Play.ToMainMenu();
			Assert.False(GA_SystemTracker.GA_SYSTEMTRACKER);
			Assert.DoesNotContain("GA Design NewEvent PageEnter:mainMenu", GA.sent);
			Assert.Empty(MobclickAgent.sent);
		}, dataPath);
	}

	[Fact]
	public void DataManagersJsonRoundTripKeepsTheTable() => Fresh.Run(() => {
		Hashtable table = new Hashtable() { { "ab", "250" }, { "aStatus", new ArrayList() { "0", "1", "2" } } };
		Hashtable back = DataManager.JsonToHashtable(DataManager.HashtableToJson(table));
		Assert.Equal("250", back["ab"]);
		Assert.Equal(new ArrayList() { "0", "1", "2" }, (ArrayList)back["aStatus"]);
		Assert.Null(DataManager.JsonToHashtable("[1, 2]"));
		Assert.Null(DataManager.JsonToHashtable("{ broken"));
	});
}
