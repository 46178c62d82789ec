using UnityEngine;
using Xunit;

/// <summary>
/// The screen texts in the start's language (TextManager).
/// </summary>
public class TextTests {
	[Fact]
	public void TheMainMenuShowsChineseTextsAfterTheDefaultStart() => Fresh.Run(() => {
		Play.ToMainMenu();
		Assert.Equal("新游戏", NewSlot().textMesh.text);
		Assert.Equal("关闭", Game.Button(buttonTypes.saveWindowClose).textMesh.text);
		// The fixed texts of the scene (TranslateStaticText).
		Assert.Equal("确定要退出吗？", PrefabManager.instance.quitWindowText.text);
	});

	[Fact]
	public void TheMainMenuShowsEnglishTextsWhenTheLanguageIsEn() => Fresh.Run(() => {
		DataManager.language = languages.en;
		Play.ToMainMenu();
		Assert.Equal("New Game", NewSlot().textMesh.text);
	});

	static ButtonController NewSlot() {
		return Game.Button(buttonTypes.saveSlot, b => b.thisSaveSlot == 1);
	}
}
