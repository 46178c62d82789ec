using System.Collections.Generic;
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
		// Its unlocked look is the mesh's own child, which the mesh's clips move.
		Assert.Same(sent.thisMesh, sent.thisMeshRenderer.parent);
		Play.NoErrors();
	});

	[Fact]
	public void TheGorillasWildChampionUnlockKnocksBackByItsChanceNotOnEveryOtherHit() => Fresh.Run(() => {
		// Bought once: a 30% chance to knock back, and never on two hits in a row.
		LevelTests.ToMap(9);
		DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.gorilla)]["amount"] = 1;
		Game.Press(Game.Button(buttonTypes.levelSelect, b => b.buttonLevel == 9));
		Play.To("Level");
		LevelTests.Select();
		ButtonController gorilla = Game.Button(buttonTypes.unit, b => b.objectType == objectTypes.gorilla);
		ButtonController banana = Game.Button(buttonTypes.action, b => b.objectType == objectTypes.instantBanana);
		Dictionary<NpcController, bool> swinging = new Dictionary<NpcController, bool>(), knocked = new Dictionary<NpcController, bool>();
		bool twoWithout = false;
		for (float t = 0; t < 120 && !twoWithout; t += Game.frameTime) {
			foreach (ButtonController b in new[] { banana, gorilla }.Where(b => b.buttonActive)) {
				Game.Press(b);
			}
			foreach (NpcController g in GameManager.instance.activeNpcController.Where(n => n.objectType == objectTypes.gorilla).ToList()) {
				// A swing has landed once its hit is over and the next swing is set; a hit that kills
				// never knocks back.
				if (swinging.GetValueOrDefault(g) && !g.IsInvoking("AttackHit") && g.IsInvoking("Attack") && g.targetController != null && g.targetController.health > 0) {
					twoWithout |= g.knockBackPower == 0 && knocked.ContainsKey(g) && !knocked[g];
					knocked[g] = g.knockBackPower > 0;
				}
				swinging[g] = g.IsInvoking("AttackHit");
			}
			EnginePlayer.Step(Game.frameTime);
		}
		Assert.True(twoWithout);
		Play.NoErrors();
	});
}
