using System.Linq;
using UnityEngine;
using Xunit;

public class NamesTests {
	[Fact]
	public void ThePandasProtectionUnlockRaisesTheHealthOfAPandaSent() => Fresh.Run(() => {
		// The panda (unit entry 6, 280 health) won at level 45, its shop unlock bought once.
		LevelTests.ToMap(9);
		DataManager.unitDataList[6]["lv"] = 1;
		DataManager.selectedUnits[0] = (int)objectTypes.panda;
		DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.panda)]["amount"] = 1;
		Game.Press(Game.Button(buttonTypes.levelSelect, b => b.buttonLevel == 9));
		Play.To("Level");
		Assert.True(Game.RunUntil(() => CameraController.instance.moveFinished, 60));
		Game.Run(2);
		Game.Press(buttonTypes.selectContinue);
		Game.Run(2);
		Game.Press(Game.Button(buttonTypes.actionSelect, b => b.objectType == objectTypes.instantBanana));
		Game.Press(buttonTypes.selectContinue);
		Game.Run(8);
		ButtonController panda = Game.Button(buttonTypes.unit, b => b.objectType == objectTypes.panda);
		ButtonController banana = Game.Button(buttonTypes.action, b => b.objectType == objectTypes.instantBanana);
		while (!panda.buttonActive && Game.RunUntil(() => banana.buttonActive || panda.buttonActive, 60)) {
			if (banana.buttonActive) {
				Game.Press(banana);
			}
		}
		Game.Press(panda);
		NpcController sent = GameManager.instance.activeNpcController.Single(n => n.objectType == objectTypes.panda);
		// "Protection": +20% health per amount.
		Assert.Equal(280 * 1.2f, sent.health, 3);
		Assert.Equal(sent.health, sent.maxHealth);
		Play.NoErrors();
	});
}
