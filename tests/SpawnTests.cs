using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SpawnTests {
	[Fact]
	public void ALevelSendsItsListsEnemiesInOrderAndTime() => Fresh.Run(() => {
		LevelTests.ToLevel(9);
		int[,] list = SpawnList.GetSpawnList(9);
		List<int> types = new List<int>();
		List<float> delays = new List<float>();
		float sum = 0, wait = 0;
		for (int i = 0; i < list.Length / 2; i++) {
			sum += list[i, 0];
			wait += list[i, 0];
			if (list[i, 1] >= 0) {
				types.Add(list[i, 1]);
				delays.Add(wait);
				wait = 0;
			}
		}
		Assert.Equal(types.Count, GameManager.instance.enemiesAmount);
		Assert.Equal(sum, GameManager.instance.levelTotalTime);
		LevelTests.Select();
		// Watch the enemies come, with the time each one enters (no units, so no balance spawns).
		List<NpcController> seen = new List<NpcController>();
		List<float> times = new List<float>();
		Game.RunUntil(() => {
			foreach (NpcController n in GameManager.instance.activeNpcController.Where(n => n.objectKind == objectKinds.enemy && !seen.Contains(n))) {
				seen.Add(n);
				times.Add(Time.time);
			}
			return seen.Count == types.Count;
		}, sum + 20);
		Assert.Equal(types, seen.Select(n => (int)n.objectType));
		// Each gap is the list's delay (the wave marker's row adds its own, and the first
		// wave's tooltip a second).
		for (int i = 1; i < times.Count; i++) {
			Assert.InRange(times[i] - times[i - 1], delays[i] - 0.1f, delays[i] + 1.1f);
		}
		Play.NoErrors();
	});
}
