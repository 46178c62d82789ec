// The achievement list and data, the statuses DataManager saves, and the checks that make entries claimable.
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One entry per member of the achievement enum, in enum order, so achievementStatus keeps the
/// order DataManager saves it in. Each data entry holds its category, title, text, reward and a
/// goal. "obj" is the objectTypes id an entry is about, where it has one. Progress is read from
/// counters and state that DataManager already keeps. The claim window pays the reward itself
/// (GuiManager.AcceptAItem), so aClaim only marks the entry complete.
/// </summary>
internal static class AchievementManager
{
	/// <summary>
	/// The statuses only move forward. CheckEntry moves an entry from 0 to 1, and aClaim moves it
	/// from 1 to 2. Nothing in this class moves an entry back, so a ready or complete entry stays
	/// that way.
	/// </summary>
	internal const int aSTATUS_BEFORE = 0;
	internal const int aSTATUS_READY = 1;
	internal const int aSTATUS_COMPLETE = 2;

	/// <summary>
	/// Set to true whenever any status moves. This class never sets it back to false, so whoever
	/// reads it has to reset it.
	/// </summary>
	internal static bool aStatusChanged = false;

	internal static readonly int[] achievementCatList = {
		(int)achievementCat.tutorial,
		(int)achievementCat.unit,
		(int)achievementCat.action,
		(int)achievementCat.kill,
		(int)achievementCat.leaf,
		(int)achievementCat.tree,
		(int)achievementCat.upgrade,
		(int)achievementCat.upgradeReset,
		(int)achievementCat.level,
		(int)achievementCat.survivalTime,
		(int)achievementCat.survivalPlay,
		(int)achievementCat.survivalKill,
		(int)achievementCat.unlock,
		(int)achievementCat.food,
		(int)achievementCat.buy,
		(int)achievementCat.consume
	};

	/// <summary>
	/// Index i ties together achievementList[i], achievementDataList[i] and achievementStatus[i]:
	/// index 0 is tutorialComplete, its "Tutorial Done" data and its saved status. Every loop here
	/// runs to achievementList.Length and reads the data list at the same index. An entry inserted
	/// in the middle of one list but not the other pairs every later id with the wrong data and the
	/// wrong saved status.
	/// </summary>
	internal static readonly int[] achievementList = {
		(int)achievement.tutorialComplete,
		(int)achievement.ape,
		(int)achievement.gorilla,
		(int)achievement.tiger,
		(int)achievement.crocodile,
		(int)achievement.cobra,
		(int)achievement.panda,
		(int)achievement.kangaroo,
		(int)achievement.deer,
		(int)achievement.lion,
		(int)achievement.rhino,
		(int)achievement.instantBanana,
		(int)achievement.coconuts,
		(int)achievement.playerBig,
		(int)achievement.bambooSticks,
		(int)achievement.beeHive,
		(int)achievement.beaver,
		(int)achievement.fish,
		(int)achievement.kill1,
		(int)achievement.kill2,
		(int)achievement.kill3,
		(int)achievement.kill4,
		(int)achievement.kill5,
		(int)achievement.leaf1,
		(int)achievement.leaf2,
		(int)achievement.leaf3,
		(int)achievement.leaf4,
		(int)achievement.leaf5,
		(int)achievement.tree1,
		(int)achievement.tree2,
		(int)achievement.tree3,
		(int)achievement.tree4,
		(int)achievement.tree5,
		(int)achievement.completeAllLevels,
		(int)achievement.survivalTime1,
		(int)achievement.survivalTime2,
		(int)achievement.survivalTime3,
		(int)achievement.survivalTime4,
		(int)achievement.survivalTime5,
		(int)achievement.survivalPlay1,
		(int)achievement.survivalPlay2,
		(int)achievement.survivalPlay3,
		(int)achievement.survivalPlay4,
		(int)achievement.survivalPlay5,
		(int)achievement.survivalKill1,
		(int)achievement.survivalKill2,
		(int)achievement.survivalKill3,
		(int)achievement.survivalKill4,
		(int)achievement.food1,
		(int)achievement.food2,
		(int)achievement.food3,
		(int)achievement.food4,
		(int)achievement.inventoryMelon,
		(int)achievement.inventoryMushroom,
		(int)achievement.inventoryMagnet,
		(int)achievement.inventoryBurger,
		(int)achievement.inventoryTime,
		(int)achievement.inventoryPepper,
		(int)achievement.PlayerCap,
		(int)achievement.upgradeAllAnimalMax,
		(int)achievement.upgradeAllSkillMax,
		(int)achievement.upgradeReset,
		(int)achievement.unlockMap,
		(int)achievement.unlockAllAnimalSlot,
		(int)achievement.unlockAllAnimalSkill,
		(int)achievement.unlockAllAnimalSkillMax,
		(int)achievement.consumeAcorn1,
		(int)achievement.consumeAcorn2,
		(int)achievement.consumeAcorn3
	};

	// Rewards are objectTypes ids read by GuiManager.AcceptAItem: 29 acorn, 68 leaf.
	internal static readonly Hashtable[] achievementDataList = {
		new Hashtable() {{"cat", (int)achievementCat.tutorial}, {"title", "Tutorial Done"}, {"text", "Finish the tutorial."}, {"goal", 3}, {"reward", new int[]{29}}, {"amount", new int[]{20}}},
		new Hashtable() {{"cat", (int)achievementCat.unit}, {"obj", (int)objectTypes.ape}, {"title", "Ape Friend"}, {"text", "Rescue the ape."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.unit}, {"obj", (int)objectTypes.gorilla}, {"title", "Gorilla Friend"}, {"text", "Rescue the gorilla."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.unit}, {"obj", (int)objectTypes.tiger}, {"title", "Tiger Friend"}, {"text", "Rescue the tiger."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.unit}, {"obj", (int)objectTypes.crocodile}, {"title", "Crocodile Friend"}, {"text", "Rescue the crocodile."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.unit}, {"obj", (int)objectTypes.cobra}, {"title", "Cobra Friend"}, {"text", "Rescue the cobra."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.unit}, {"obj", (int)objectTypes.panda}, {"title", "Panda Friend"}, {"text", "Rescue the panda."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.unit}, {"obj", (int)objectTypes.kangaroo}, {"title", "Kangaroo Friend"}, {"text", "Rescue the kangaroo."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.unit}, {"obj", (int)objectTypes.deer}, {"title", "Deer Friend"}, {"text", "Rescue the deer."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.unit}, {"obj", (int)objectTypes.lion}, {"title", "Lion Friend"}, {"text", "Rescue the lion."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.unit}, {"obj", (int)objectTypes.rhino}, {"title", "Rhino Friend"}, {"text", "Rescue the rhino."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.action}, {"obj", (int)objectTypes.instantBanana}, {"title", "Instant Banana"}, {"text", "Find the instant banana skill."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.action}, {"obj", (int)objectTypes.coconuts}, {"title", "Coconuts"}, {"text", "Find the coconuts skill."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.action}, {"obj", (int)objectTypes.playerBig}, {"title", "Big Koko"}, {"text", "Find the big Koko skill."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.action}, {"obj", (int)objectTypes.bambooSticks}, {"title", "Bamboo Sticks"}, {"text", "Find the bamboo sticks skill."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.action}, {"obj", (int)objectTypes.beeHive}, {"title", "Beehive"}, {"text", "Find the beehive skill."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.action}, {"obj", (int)objectTypes.beaver}, {"title", "Beaver"}, {"text", "Find the beaver skill."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.action}, {"obj", (int)objectTypes.fish}, {"title", "Fish"}, {"text", "Find the fish skill."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.kill}, {"title", "Whacker I"}, {"text", "Whack 100 lumberjacks."}, {"goal", 100}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.kill}, {"title", "Whacker II"}, {"text", "Whack 500 lumberjacks."}, {"goal", 500}, {"reward", new int[]{29}}, {"amount", new int[]{20}}},
		new Hashtable() {{"cat", (int)achievementCat.kill}, {"title", "Whacker III"}, {"text", "Whack 1000 lumberjacks."}, {"goal", 1000}, {"reward", new int[]{29}}, {"amount", new int[]{30}}},
		new Hashtable() {{"cat", (int)achievementCat.kill}, {"title", "Whacker IV"}, {"text", "Whack 2000 lumberjacks."}, {"goal", 2000}, {"reward", new int[]{29}}, {"amount", new int[]{40}}},
		new Hashtable() {{"cat", (int)achievementCat.kill}, {"title", "Whacker V"}, {"text", "Whack 3000 lumberjacks."}, {"goal", 3000}, {"reward", new int[]{29}}, {"amount", new int[]{50}}},
		new Hashtable() {{"cat", (int)achievementCat.leaf}, {"title", "Leaf Picker I"}, {"text", "Earn 100 leaves."}, {"goal", 100}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.leaf}, {"title", "Leaf Picker II"}, {"text", "Earn 500 leaves."}, {"goal", 500}, {"reward", new int[]{29}}, {"amount", new int[]{20}}},
		new Hashtable() {{"cat", (int)achievementCat.leaf}, {"title", "Leaf Picker III"}, {"text", "Earn 1000 leaves."}, {"goal", 1000}, {"reward", new int[]{29}}, {"amount", new int[]{30}}},
		new Hashtable() {{"cat", (int)achievementCat.leaf}, {"title", "Leaf Picker IV"}, {"text", "Earn 2000 leaves."}, {"goal", 2000}, {"reward", new int[]{29}}, {"amount", new int[]{40}}},
		new Hashtable() {{"cat", (int)achievementCat.leaf}, {"title", "Leaf Picker V"}, {"text", "Earn 3000 leaves."}, {"goal", 3000}, {"reward", new int[]{29}}, {"amount", new int[]{50}}},
		new Hashtable() {{"cat", (int)achievementCat.tree}, {"title", "Tree Saver I"}, {"text", "Save 10 trees."}, {"goal", 10}, {"reward", new int[]{68}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.tree}, {"title", "Tree Saver II"}, {"text", "Save 50 trees."}, {"goal", 50}, {"reward", new int[]{68}}, {"amount", new int[]{20}}},
		new Hashtable() {{"cat", (int)achievementCat.tree}, {"title", "Tree Saver III"}, {"text", "Save 100 trees."}, {"goal", 100}, {"reward", new int[]{68}}, {"amount", new int[]{30}}},
		new Hashtable() {{"cat", (int)achievementCat.tree}, {"title", "Tree Saver IV"}, {"text", "Save 200 trees."}, {"goal", 200}, {"reward", new int[]{68}}, {"amount", new int[]{40}}},
		new Hashtable() {{"cat", (int)achievementCat.tree}, {"title", "Tree Saver V"}, {"text", "Save 300 trees."}, {"goal", 300}, {"reward", new int[]{68}}, {"amount", new int[]{50}}},
		new Hashtable() {{"cat", (int)achievementCat.level}, {"title", "Forest Hero"}, {"text", "Win every level."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{100}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalTime}, {"title", "Survivor I"}, {"text", "Survive 5 minutes."}, {"goal", 300}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalTime}, {"title", "Survivor II"}, {"text", "Survive 10 minutes."}, {"goal", 600}, {"reward", new int[]{29}}, {"amount", new int[]{20}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalTime}, {"title", "Survivor III"}, {"text", "Survive 20 minutes."}, {"goal", 1200}, {"reward", new int[]{29}}, {"amount", new int[]{30}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalTime}, {"title", "Survivor IV"}, {"text", "Survive 30 minutes."}, {"goal", 1800}, {"reward", new int[]{29}}, {"amount", new int[]{40}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalTime}, {"title", "Survivor V"}, {"text", "Survive 60 minutes."}, {"goal", 3600}, {"reward", new int[]{29}}, {"amount", new int[]{50}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalPlay}, {"title", "Survival Player I"}, {"text", "Play survival once."}, {"goal", 1}, {"reward", new int[]{68}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalPlay}, {"title", "Survival Player II"}, {"text", "Play survival 5 times."}, {"goal", 5}, {"reward", new int[]{68}}, {"amount", new int[]{20}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalPlay}, {"title", "Survival Player III"}, {"text", "Play survival 10 times."}, {"goal", 10}, {"reward", new int[]{68}}, {"amount", new int[]{30}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalPlay}, {"title", "Survival Player IV"}, {"text", "Play survival 25 times."}, {"goal", 25}, {"reward", new int[]{68}}, {"amount", new int[]{40}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalPlay}, {"title", "Survival Player V"}, {"text", "Play survival 50 times."}, {"goal", 50}, {"reward", new int[]{68}}, {"amount", new int[]{50}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalKill}, {"title", "Survival Whacker I"}, {"text", "Whack 100 lumberjacks in survival."}, {"goal", 100}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalKill}, {"title", "Survival Whacker II"}, {"text", "Whack 250 lumberjacks in survival."}, {"goal", 250}, {"reward", new int[]{29}}, {"amount", new int[]{20}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalKill}, {"title", "Survival Whacker III"}, {"text", "Whack 500 lumberjacks in survival."}, {"goal", 500}, {"reward", new int[]{29}}, {"amount", new int[]{30}}},
		new Hashtable() {{"cat", (int)achievementCat.survivalKill}, {"title", "Survival Whacker IV"}, {"text", "Whack 1000 lumberjacks in survival."}, {"goal", 1000}, {"reward", new int[]{29}}, {"amount", new int[]{40}}},
		new Hashtable() {{"cat", (int)achievementCat.food}, {"title", "Well Fed I"}, {"text", "Win a level with 50 food left."}, {"goal", 50}, {"reward", new int[]{68}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.food}, {"title", "Well Fed II"}, {"text", "Win a level with 100 food left."}, {"goal", 100}, {"reward", new int[]{68}}, {"amount", new int[]{20}}},
		new Hashtable() {{"cat", (int)achievementCat.food}, {"title", "Well Fed III"}, {"text", "Win a level with 200 food left."}, {"goal", 200}, {"reward", new int[]{68}}, {"amount", new int[]{30}}},
		new Hashtable() {{"cat", (int)achievementCat.food}, {"title", "Well Fed IV"}, {"text", "Win a level with 400 food left."}, {"goal", 400}, {"reward", new int[]{68}}, {"amount", new int[]{40}}},
		new Hashtable() {{"cat", (int)achievementCat.buy}, {"obj", (int)objectTypes.inventoryMelon}, {"title", "Melon Buyer"}, {"text", "Buy a Melon Mend."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{5}}},
		new Hashtable() {{"cat", (int)achievementCat.buy}, {"obj", (int)objectTypes.inventoryMushroom}, {"title", "Fungi Buyer"}, {"text", "Buy a Fatal Fungi."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{5}}},
		new Hashtable() {{"cat", (int)achievementCat.buy}, {"obj", (int)objectTypes.inventoryMagnet}, {"title", "Magnet Buyer"}, {"text", "Buy a Permanent Magnet."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{5}}},
		new Hashtable() {{"cat", (int)achievementCat.buy}, {"obj", (int)objectTypes.inventoryBurger}, {"title", "Burger Buyer"}, {"text", "Buy a L.W. Burger."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{5}}},
		new Hashtable() {{"cat", (int)achievementCat.buy}, {"obj", (int)objectTypes.inventoryTime}, {"title", "Time Buyer"}, {"text", "Buy a Time Trick."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{5}}},
		new Hashtable() {{"cat", (int)achievementCat.buy}, {"obj", (int)objectTypes.inventoryPepper}, {"title", "Pepper Buyer"}, {"text", "Buy a Hot Pepper."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{5}}},
		new Hashtable() {{"cat", (int)achievementCat.buy}, {"obj", (int)objectTypes.playerCap}, {"title", "Capped"}, {"text", "Get a cap for Koko."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.upgrade}, {"title", "Animal Master"}, {"text", "Upgrade every animal to the top level."}, {"goal", 1}, {"reward", new int[]{68}}, {"amount", new int[]{100}}},
		new Hashtable() {{"cat", (int)achievementCat.upgrade}, {"title", "Skill Master"}, {"text", "Upgrade every skill to the top level."}, {"goal", 1}, {"reward", new int[]{68}}, {"amount", new int[]{100}}},
		new Hashtable() {{"cat", (int)achievementCat.upgradeReset}, {"title", "Resetter"}, {"text", "Reset an upgrade."}, {"goal", 1}, {"reward", new int[]{68}}, {"amount", new int[]{20}}},
		new Hashtable() {{"cat", (int)achievementCat.unlock}, {"title", "Pathfinder"}, {"text", "Unlock the map."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{20}}},
		new Hashtable() {{"cat", (int)achievementCat.unlock}, {"title", "Full Team"}, {"text", "Unlock every animal slot."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{50}}},
		new Hashtable() {{"cat", (int)achievementCat.unlock}, {"title", "Wild Skills"}, {"text", "Unlock a skill for every animal."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{50}}},
		new Hashtable() {{"cat", (int)achievementCat.unlock}, {"title", "Wild Skills Max"}, {"text", "Unlock every animal skill fully."}, {"goal", 1}, {"reward", new int[]{29}}, {"amount", new int[]{100}}},
		new Hashtable() {{"cat", (int)achievementCat.consume}, {"title", "Spender I"}, {"text", "Spend 100 acorns."}, {"goal", 100}, {"reward", new int[]{29}}, {"amount", new int[]{10}}},
		new Hashtable() {{"cat", (int)achievementCat.consume}, {"title", "Spender II"}, {"text", "Spend 500 acorns."}, {"goal", 500}, {"reward", new int[]{29}}, {"amount", new int[]{25}}},
		new Hashtable() {{"cat", (int)achievementCat.consume}, {"title", "Spender III"}, {"text", "Spend 2000 acorns."}, {"goal", 2000}, {"reward", new int[]{29}}, {"amount", new int[]{50}}}
	};

	/// <summary>
	/// Parallel to achievementList. DataManager saves, loads and zeroes it with the slot.
	/// </summary>
	internal static int[] achievementStatus = new int[achievementList.Length];

	/// <summary>
	/// Moves every entry of one achievementCat from before to ready once its progress reaches its
	/// goal.
	/// </summary>
	internal static void CheckAStatus(int cat)
	{
		// Every entry of the category is checked, not just the first match, so several tiers can
		// turn ready in one call. For example, with 600 leaves, Leaf Picker I (goal 100) and II
		// (goal 500) both become ready and III (goal 1000) stays. The badge is then recounted
		// once.
		bool changed = false;
		for (int i=0; i<achievementList.Length; i++){
			// The category test comes first, so && skips Progress, and its lookups into other data
			// lists, for entries of other categories.
			if ((int)achievementDataList[i]["cat"] == cat && CheckEntry(i)){
				changed = true;
			}
		}
		if (changed){
			UpdateBadge();
		}
	}

	internal static void CheckAllAStatus()
	{
		bool changed = false;
		// Unlike CheckAStatus, this runs Progress for every entry still before its goal, so every
		// data list that Progress reads must already be loaded.
		for (int i=0; i<achievementList.Length; i++){
			if (CheckEntry(i)){
				changed = true;
			}
		}
		if (changed){
			UpdateBadge();
		}
	}

	/// <summary>
	/// Marks a ready entry complete. The reward was already paid by GuiManager.AcceptAItem, which
	/// calls this; an entry that is not ready is left as it is.
	/// </summary>
	internal static void aClaim(int aType)
	{
		// The i >= 0 test makes an id that is not in achievementList do nothing.
		int i = GameManager.IndexOfInt(achievementList, aType);
		// Only a ready entry moves. A second call for an entry that is already complete leaves it
		// complete and does not set the flag again.
		if (i >= 0 && achievementStatus[i] == aSTATUS_READY){
			achievementStatus[i] = aSTATUS_COMPLETE;
			aStatusChanged = true;
			UpdateBadge();
		}
	}

	/// <summary>
	/// Returns true only when the entry moves from before to ready on this call. Entries that are
	/// ready or complete skip Progress entirely through &amp;&amp;, so a later drop in their
	/// counter never takes them back.
	/// </summary>
	private static bool CheckEntry(int i)
	{
		// Reaching the goal exactly counts. With enemiesKilled at 100, Whacker I (goal 100) turns
		// ready, and Whacker II (goal 500) waits.
		if (achievementStatus[i] == aSTATUS_BEFORE && Progress(i) >= (int)achievementDataList[i]["goal"]){
			achievementStatus[i] = aSTATUS_READY;
			aStatusChanged = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The counter an entry's goal is measured on. Entries that test a state (all upgraded, all
	/// unlocked, all levels won) give 1 when it holds, against a goal of 1.
	/// </summary>
	private static int Progress(int i)
	{
		Hashtable data = achievementDataList[i];
		switch ((achievementCat)(int)data["cat"]){
			case achievementCat.tutorial:
				// Reaches 3 when the three tutorial runs of level 1 are won.
				return DataManager.tutorialLevel;
			case achievementCat.unit:
				// The unit's position in unitList picks its data, and its "lv" is the progress.
				// Any level of 1 or more meets the rescue goal of 1.
				return DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)data["obj"])]["lv"];
			case achievementCat.action:
				// Works the same way as units, but through actionList and actionDataList.
				return DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)data["obj"])]["lv"];
			case achievementCat.kill:
				return DataManager.enemiesKilled;
			case achievementCat.leaf:
				// Leaves from levels plus collected ones, without rewards.
				return DataManager.leafAmountTotal;
			case achievementCat.tree:
				// Counted for the current save slot through the DataManager instance, unlike the
				// static counters above.
				return DataManager.instance.TreeSavedAmount(DataManager.saveSlot);
			case achievementCat.upgrade:
				// Both upgrade entries share one category and are told apart by their achievement
				// id. Any id other than upgradeAllAnimalMax checks the actions. A single entry
				// below maxUpgradeLevel gives 0.
				if (achievementList[i] == (int)achievement.upgradeAllAnimalMax){
					return AllAtLeast(DataManager.unitDataList, "lv", DataManager.maxUpgradeLevel) ? 1 : 0;
				}
				return AllAtLeast(DataManager.actionDataList, "lv", DataManager.maxUpgradeLevel) ? 1 : 0;
			case achievementCat.upgradeReset:
				// Each reset bought adds one charge and each reset done uses one, so charges left
				// below charges bought means a reset was done.
				Dictionary<string, int> reset = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.upgradeReset)];
				// With 2 charges bought and 1 left, this gives 1 and meets the goal of 1. With 2
				// bought and 2 left, it gives 0.
				return reset["buy"] - reset["amount"];
			case achievementCat.level:
				// The loop starts at 1 and skips level 0, the survival level. One level whose
				// "status" is still 0 makes the whole check give 0.
				for (int l=1; l<DataManager.levelDataList.Length; l++){
					if (DataManager.levelDataList[l]["status"] == 0){
						return 0;
					}
				}
				return 1;
			case achievementCat.survivalTime:
				// Best survival time in seconds.
				return DataManager.endlessTimeScore;
			case achievementCat.survivalPlay:
				// Every survival run ends as a defeat of level 0.
				return DataManager.levelDataList[0]["defeat"];
			case achievementCat.survivalKill:
				// Level 0 adds up the kills of all survival runs.
				return DataManager.levelDataList[0]["killed"];
			case achievementCat.unlock:
				// The unlock entries have different tests, so they are split by achievement id in
				// UnlockProgress.
				return UnlockProgress(achievementList[i]);
			case achievementCat.food:
				// Most food left at a won level.
				return DataManager.foodAmountSaved;
			case achievementCat.buy:
				// The cap's purchases are counted in unlockDataList. The inventory items'
				// purchases are counted in inventoryData under "buy". Either way, one purchase
				// meets the goal of 1.
				if ((int)data["obj"] == (int)objectTypes.playerCap){
					return DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.playerCap)]["buy"];
				}
				return DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)data["obj"])]["buy"];
			case achievementCat.consume:
				// Acorns spent.
				return DataManager.acornAS;
		}
		// Every achievementCat in achievementCatList has a case above. A category without one
		// gives 0, so its entries stay before for any goal above 0.
		return 0;
	}

	/// <summary>
	/// For unlockMap, the map unlock's "amount" is returned as it stands, so any amount of 1 or
	/// more meets the goal of 1. For unlockAllAnimalSlot, the slots must reach their "max". Any
	/// other id falls through to the loop over the animal unlocks.
	/// </summary>
	private static int UnlockProgress(int aType)
	{
		switch ((achievement)aType){
			case achievement.unlockMap:
				return DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.mapUnlock)]["amount"];
			case achievement.unlockAllAnimalSlot:
				Dictionary<string, int> slot = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.unitSlotAdd)];
				return slot["amount"] >= slot["max"] ? 1 : 0;
		}
		// The animal unlocks are the unlockList entries that are units.
		bool max = aType == (int)achievement.unlockAllAnimalSkillMax;
		// Without max, each animal unlock needs an amount of at least 1; with max, it needs its
		// "max". For example, an unlock with amount 1 and max 3 meets Wild Skills but not Wild
		// Skills Max. If no unlockList entry is a unit, the loop finds nothing and gives 1.
		for (int u=0; u<DataManager.unlockList.Length; u++){
			if (GameManager.IntArrayContains(DataManager.unitList, DataManager.unlockList[u])){
				Dictionary<string, int> data = DataManager.unlockDataList[u];
				if (data["amount"] < (max ? data["max"] : 1)){
					return 0;
				}
			}
		}
		return 1;
	}

	/// <summary>
	/// Stops at the first dictionary below value. An empty list gives true. Every dictionary must
	/// hold key, because the Dictionary indexer throws on a missing key.
	/// </summary>
	private static bool AllAtLeast(Dictionary<string, int>[] list, string key, int value)
	{
		for (int l=0; l<list.Length; l++){
			if (list[l][key] < value){
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Recounts the map's achievement badge, as the button does when the map opens, so a change
	/// shows at once. While the map tutorial hides the badge (layer 1), the count waits there.
	/// </summary>
	private static void UpdateBadge()
	{
		// Outside the map scene, or before the map's achievement button exists, nothing is
		// recounted. The status change is still kept in achievementStatus and shows the next time
		// the map opens.
		if (GameManager.instance.gameScene == gameScenes.mapMenu && PrefabManager.instance.mapAchievementButton != null){
			PrefabManager.instance.mapAchievementButton.AchievementNotification();
		}
	}
}
