/*
 * Plays an endless run (level 0, which the map's endless button opens once level 16 is won) until
 * the fight ends without a win. It then checks that the spawn list was swapped for a new one as
 * waves ran out, and that the run's timer and kill count were written into save slot 1.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EndlessTests {
	[Fact]
	public void ASurvivalRunThatEndsRecordsItsTimeAndKillsInTheSlot() => Fresh.Run(() => {
		// Level 16 won opens the endless button.
		LevelTests.ToMap(17);
		Game.Press(Game.Button(buttonTypes.endless, b => b == PrefabManager.instance.mapEndlessButton));
		Play.To("Level");
		Assert.Equal(0, GameManager.level);
		LevelTests.Select();
		int[,] first = GameManager.instance.currentSpawnList;
		LevelTests.Fight(1200);
		Assert.Equal(gameStates.finished, GameManager.instance.gameState);
		Game.Run(10);
		Play.NoErrors();
		Assert.False(GameManager.instance.victory);
		// The waves were refilled from the endless lists as they ran out.
		Assert.NotSame(first, GameManager.instance.currentSpawnList);
		Assert.True(GameManager.instance.enemiesKilled > 0);
		Assert.Equal(GameManager.instance.endlessTimer, DataManager.endlessTimeScore);
		var slot = DataManager.instance.variablesforSaving.saveSlot1;
		Assert.Equal(DataManager.endlessTimeScore, slot["endlessScore"][0]);
		Assert.Equal(GameManager.instance.enemiesKilled, slot["levelKilled"][0]);
		// The slot's total kills include this run's kills and may hold earlier ones, so they can
		// only be equal or larger.
		Assert.True(slot["enemiesKilled"][0] >= GameManager.instance.enemiesKilled);
	});
}
