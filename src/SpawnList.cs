// Spawn tables: rows of {seconds after the previous row, enemy objectType}, -1 = wave message, -2 = final wave message.
using System.Collections.Generic;

/// <summary>
/// Delays are relative: GameManager.SpawnEnemies waits each row's seconds before acting on it, so
/// a level's total time is the sum of column 0. Levels are built by one rule (Wave); only level 1
/// and the last enemies of level 66 are literal.
/// </summary>
public static class SpawnList
{
	// {first level, enemy type}, in order of appearance. Helmets by level 3 and the chainsaw by
	// level 4 follow the per-level scaling in EnemyController.
	private static readonly int[,] intro = {{1, (int)objectTypes.jackAxe},
											{2, (int)objectTypes.jackSaw},
											{3, (int)objectTypes.jackAxeHelmet},
											{3, (int)objectTypes.jackSawHelmet},
											{4, (int)objectTypes.jackChainsaw},
											{5, (int)objectTypes.jackRifle},
											{10, (int)objectTypes.jackMedic},
											{16, (int)objectTypes.jackParachute},
											{20, (int)objectTypes.jackDynamite},
											{25, (int)objectTypes.jackBigAxe},
											{30, (int)objectTypes.jackGun},
											{35, (int)objectTypes.jackNinja},
											{44, (int)objectTypes.jackRunner}};
	// Levels 1..13 by the difficulty groups of EnemyController's scaling ({3,6}, {4,7,8},
	// {5,9,12}): the map branches after level 2, so 6..9 and 12 are played as early as 3..5.
	private static readonly int[] tier = {0, 1, 2, 3, 4, 5, 3, 4, 4, 5, 10, 11, 5, 13};
	private const int bossLevel = 13;
	// Trucks start where GameManager.NewOffset keeps left lane 0 free (levels above 56).
	private const int truckLevel = 57;

	/// <summary>
	/// Level 1 is the tutorial: two axe jacks, so only the first drops the tutorial acorn
	/// (count * 0.4 in NpcController.DropTheLoot) and the second is "the last lumberjack".
	/// </summary>
	public static int[,] GetSpawnList (int level)
	{
		if (level == 1) {
			return new int[,]{{2, (int)objectTypes.jackAxe}, {14, (int)objectTypes.jackAxe}};
		}
		List<int[]> rows = new List<int[]> ();
		int rank = level < tier.Length ? tier [level] : level;
		int waves = 2 + level / 15;
		// Levels 2, 3 and 6 have no timer bar (GuiManager.CreateLevelTopBar), so their middle
		// waves get no -1: the first -1 shows tooltip 39, which points at the bar's first icon.
		bool timer = level > 3 && level != 6;
		for (int w = 0; w < waves; w++) {
			bool final = w == waves - 1;
			int marker = final ? -2 : (timer ? -1 : 0);
			Wave (rows, rank, w, marker, final && level >= bossLevel, level == 66 && final);
		}
		return ToArray (rows);
	}

	/// <summary>
	/// 0 is the first endless list, 1..12 the full set used once hard endless is on. Endless
	/// never ends, so its lists use -1 only.
	/// </summary>
	public static int[,] GetEndlessSpawnList (int n)
	{
		List<int[]> rows = new List<int[]> ();
		if (n == 0) {
			Wave (rows, 8, 0, -1, false, false);
		} else {
			Wave (rows, 42 + 2 * n, 0, -1, true, false);
		}
		return ToArray (rows);
	}

	/// <summary>
	/// 1..6, the easier set picked while endless is still easy.
	/// </summary>
	public static int[,] GetEndlessSpawnListStart (int n)
	{
		List<int[]> rows = new List<int[]> ();
		Wave (rows, 6 + 4 * n, 0, -1, false, false);
		return ToArray (rows);
	}

	/// <summary>
	/// One wave: single jacks at a steady pace, then the marker (0 = none) after a gap, then a
	/// burst one second apart. Counts grow and the pace tightens with the level.
	/// </summary>
	private static void Wave (List<int[]> rows, int level, int w, int marker, bool boss, bool bigTruck)
	{
		int available = 0;
		while (available < intro.GetLength (0) && intro [available, 0] <= level) {
			available++;
		}
		int count = 4 + System.Math.Min (level, 20) / 2 + level / 10 + w;
		int trickle = count / 2;
		int burst = count - trickle;
		int pace = System.Math.Max (3, 7 - level / 12);
		for (int j = 0; j < trickle; j++) {
			rows.Add (new int[]{pace, intro [(j + w * trickle) % available, 1]});
		}
		int gap = 8;
		if (marker != 0) {
			rows.Add (new int[]{gap, marker});
			gap = 2;
		}
		if (bigTruck) {
			rows.Add (new int[]{gap, (int)objectTypes.jackBigTruck});
			gap = 3;
		}
		if (level >= truckLevel) {
			rows.Add (new int[]{gap, (int)objectTypes.jackTruck});
			gap = 2;
		}
		// The burst starts with the newest type, so a type is seen in the level it first appears.
		for (int j = 0; j < burst; j++) {
			rows.Add (new int[]{j == 0 ? gap : 1, intro [available - 1 - j % available, 1]});
		}
		if (boss) {
			rows.Add (new int[]{3, (int)objectTypes.jackBoss});
		}
	}

	private static int[,] ToArray (List<int[]> rows)
	{
		int[,] list = new int[rows.Count, 2];
		for (int i = 0; i < rows.Count; i++) {
			list [i, 0] = rows [i] [0];
			list [i, 1] = rows [i] [1];
		}
		return list;
	}
}
