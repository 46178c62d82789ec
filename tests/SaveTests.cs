/*
 * Checks that slot 1's data lives through separate runs and that an unreadable save file is left
 * untouched while the game falls back to its starting values. Every Fresh.Run in a test gets the
 * same dataPath, so a later run starts from the files an earlier run wrote.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests {
	/// <summary>
	/// Plays slot 1, which is no longer new, from the main menu to the map.
	/// </summary>
	static void PlayToMap() {
		Play.ToMainMenu();
		Game.Press(buttonTypes.play);
		Play.To("MapMenu");
	}

	static int Ape() {
		return GameManager.IndexOfInt(DataManager.unitList, (int)objectTypes.ape);
	}

	[Fact]
	public void ASlotSurvivesASaveARestartAndALoad() {
		string dataPath = Play.NewDataPath();
		// This run only plays a new slot as far as the intro movie, which is what lets PlayToMap
		// treat slot 1 as no longer new.
		Fresh.Run(() => {
			Play.ToMainMenu();
			Game.Press(buttonTypes.play);
			Play.To("MovieIntro");
		}, dataPath);
		Fresh.Run(() => {
			PlayToMap();
			DataManager.unitDataList[Ape()]["lv"] = 4;
			DataManager.acornAB = 250;
			DataManager.instance.UpdateAcornAmount();
			DataManager.settings["music"] = 0;
			DataManager.instance.SaveData();
		}, dataPath);
		Fresh.Run(() => {
			PlayToMap();
			Assert.Equal(1, DataManager.saveSlot);
			Assert.Equal(4, DataManager.unitDataList[Ape()]["lv"]);
			Assert.Equal(250, DataManager.acornAB);
			// For example, with acornAC, acornAchieved and acornAS all at 0, the expected total is
			// 250 + 0 + 0 - 0 = 250.
			Assert.Equal(250 + DataManager.acornAC + DataManager.acornAchieved - DataManager.acornAS, DataManager.acornAmount);
			Assert.Equal(0, DataManager.settings["music"]);
		}, dataPath);
	}

	[Fact]
	public void ADamagedSaveFileKeepsTheData() {
		string dataPath = Play.NewDataPath();
		Fresh.Run(() => {
			Play.ToMainMenu();
			DataManager.settings["music"] = 0;
			DataManager.instance.SaveSettings();
		}, dataPath);
		File.WriteAllText(Path.Combine(dataPath, "credits.binary"), "not a save\n");
		Fresh.Run(() => {
			Play.ToMainMenu();
			Assert.False(DataManager.saveFileExisted);
			// The music setting was saved as 0 before the file was damaged, and here it reads back
			// as 1.
			Assert.Equal(1, DataManager.settings["music"]);
			Assert.Equal(0, DataManager.instance.variablesforSaving.saveSlot1["active"][0]);
		}, dataPath);
		Assert.Equal("not a save\n", File.ReadAllText(Path.Combine(dataPath, "credits.binary")));
	}
}
