using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EndlessPlayTests {
	[Fact]
	public void AnimalsAheadAtTheRightEdgeBringBalanceJacksEveryOneThenTwoSecondsWithRisingDamage() => Fresh.Run(() => {
		ToSurvival();
		GameManager gm = GameManager.instance;
		Game.Run(3);
		// No animal near the right edge: no balance jack.
		Assert.Equal(0, gm.balanceSpawnAmount);
		HashSet<NpcController> known = new HashSet<NpcController>(gm.activeNpcController);
		for (int i = 0; i < 3; i++) {
			gm.AddObject(0, (int)objectTypes.gorilla, new Vector3(gm.levelWidth - 5, 0.7f, 0));
		}
		// Three gorillas (3 × 99) outweigh the one jack there: a helmet jack comes at the next
		// check with 1.4 times its damage and counts among the enemies.
		Assert.True(Game.RunUntil(() => gm.balanceSpawnAmount == 1, 1.1f));
		NpcController first = BalanceJack(known);
		Assert.Equal(BaseDamage(first) * 1.4f, first.damage, 3);
		Assert.True(first.thisTransform.position.x > gm.levelWidth);
		Assert.Equal(1, gm.enemiesAmount);
		// Still ahead: the next comes two seconds later, with 1.5 times.
		Game.Run(1.9f);
		Assert.Equal(1, gm.balanceSpawnAmount);
		Assert.True(Game.RunUntil(() => gm.balanceSpawnAmount == 2, 0.2f));
		NpcController second = BalanceJack(known);
		Assert.Equal(BaseDamage(second) * 1.5f, second.damage, 3);
		Assert.Equal(2, gm.enemiesAmount);
		// Three jacks (3 × 104) now outweigh the gorillas: no more.
		Game.Run(4);
		Assert.Equal(2, gm.balanceSpawnAmount);
		Play.NoErrors();
	});

	[Fact]
	public void LateInARunTheRowsComeSoonerAndTheNextListIsFromTheFullSet() => Fresh.Run(() => {
		ToSurvival();
		GameManager gm = GameManager.instance;
		int[,] first = gm.currentSpawnList;
		Assert.Equal(SpawnList.GetEndlessSpawnList(0).Cast<int>(), first.Cast<int>());
		// As if the run had lasted 1000 s: past the speed-up time (60 s at upgrade level 1) each
		// row waits its seconds less levelTime × 0.002, so the 7 s rows of the first list come
		// about 5 s apart.
		gm.levelTime = 1000;
		List<float> spawned = new List<float>();
		int enemies = Enemies(gm);
		while (spawned.Count < 3 && Game.RunUntil(() => Enemies(gm) > enemies, 10)) {
			enemies = Enemies(gm);
			spawned.Add(Time.time);
		}
		Assert.Equal(3, spawned.Count);
		Assert.InRange(spawned[2] - spawned[1], 4.9f, 5.1f);
		// Past 7 × 60 s, the list that follows comes from the full set (1..12, with the boss).
		Assert.True(Game.RunUntil(() => gm.currentSpawnList != first, 30));
		Assert.Contains(Enumerable.Range(1, 12), n => SpawnList.GetEndlessSpawnList(n).Cast<int>().SequenceEqual(gm.currentSpawnList.Cast<int>()));
		Play.NoErrors();
	});

	[Fact]
	public void ARunEndedAndSkippedMakesTheSurvivalAchievementsClaimableFromItsCounters() => Fresh.Run(() => {
		LevelTests.ToMap(17, 8);
		// 99 jacks whacked in earlier runs.
		DataManager.instance.variablesforSaving.saveSlot1["levelKilled"][0] = 99;
		DataManager.levelDataList[0]["killed"] = 99;
		ToSurvivalFromMap();
		GameManager gm = GameManager.instance;
		for (int i = 0; i < 3; i++) {
			gm.AddObject(0, (int)objectTypes.gorilla, new Vector3(gm.levelWidth - 5, 0.7f, 0));
		}
		Assert.True(Game.RunUntil(() => gm.enemiesKilled > 0, 30));
		HomeTreeFalls();
		// A touch on the defeat window skips the pauses between its rows: the buttons come at once.
		Assert.True(Game.RunUntil(() => PrefabManager.instance.defeatWindow.gameObject.layer == 25, 10));
		Game.Press(buttonTypes.gameOverSkip);
		Assert.True(GuiManager.instance.skipAwardDisplay);
		Assert.True(Game.RunUntil(() => Game.Button(buttonTypes.levelRetry) != null, 0.7f));
		Assert.Equal(1, DataManager.levelDataList[0]["defeat"]);
		Assert.Equal(99 + gm.enemiesKilled, DataManager.levelDataList[0]["killed"]);
		Assert.True(DataManager.endlessTimeScore < 300);
		Game.Run(1);
		Game.Press(Game.Button(buttonTypes.pauseMapMenu, b => b.transform.parent != PrefabManager.instance.pauseWindow));
		Play.To("MapMenu");
		// Played once and 100 whacked in survival: claimable; five plays and five minutes: not yet.
		Assert.Equal(AchievementManager.aSTATUS_READY, Status(achievement.survivalPlay1));
		Assert.Equal(AchievementManager.aSTATUS_READY, Status(achievement.survivalKill1));
		Assert.Equal(AchievementManager.aSTATUS_BEFORE, Status(achievement.survivalPlay2));
		Assert.Equal(AchievementManager.aSTATUS_BEFORE, Status(achievement.survivalTime1));
		Play.NoErrors();
	});

	static void ToSurvival() {
		LevelTests.ToMap(17);
		ToSurvivalFromMap();
	}

	/// <summary>
	/// Level 16 won: the map's endless button starts survival (level 0); the select menu as
	/// LevelTests.Select fills it.
	/// </summary>
	static void ToSurvivalFromMap() {
		Game.Press(Game.Button(buttonTypes.endless, b => b == PrefabManager.instance.mapEndlessButton));
		Play.To("Level");
		Assert.Equal(0, GameManager.level);
		LevelTests.Select();
	}

	/// <summary>
	/// A jack's blows on the home tree until it falls, which ends the run.
	/// </summary>
	static void HomeTreeFalls() {
		GameManager gm = GameManager.instance;
		Assert.True(Game.RunUntil(() => Enemies(gm) > 0, 15));
		NpcController jack = gm.activeNpcController.First(n => n.objectKind == objectKinds.enemy);
		TreeController home = gm.treeControllerTable[gm.homeTree];
		while (home.health > 0) {
			home.TakeDamage(jack);
		}
		Assert.Equal(gameStates.finished, gm.gameState);
	}

	static int Enemies(GameManager gm) {
		return gm.activeNpcController.Count(n => n.objectKind == objectKinds.enemy);
	}

	static NpcController BalanceJack(HashSet<NpcController> known) {
		NpcController jack = GameManager.instance.activeNpcController.Single(n => !known.Contains(n) && (n.objectType == objectTypes.jackAxeHelmet || n.objectType == objectTypes.jackSawHelmet));
		known.Add(jack);
		return jack;
	}

	static float BaseDamage(NpcController jack) {
		return (float)typeof(EnemyController).GetField("baseDamage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(jack.enemyController);
	}

	static int Status(achievement a) {
		return AchievementManager.achievementStatus[GameManager.IndexOfInt(AchievementManager.achievementList, (int)a)];
	}
}
