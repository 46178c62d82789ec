/*
 * Holds the default content of a save: a table of int settings flags and three save slots. Each
 * slot maps the same 29 names to lists of ints filled with zeros. Most list lengths are read from
 * the DataManager arrays when the constructor runs, so those arrays must already be loaded and
 * sized for the current content. Single counters are stored as one-element lists, so every entry
 * in a slot has the same List<int> type.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Marks the type for .NET runtime serialization, which writes every instance field, including
/// internal ones, when the whole object is saved or loaded in one go.
/// </summary>
[Serializable]
class VariablesforSaving
{
	/// <summary>
	/// Toggle and state flags stored as ints, where 1 means on and 0 means off.
	/// </summary>
	internal Dictionary<string,int> settings;

	/// <summary>
	/// Each slot is built from its own new lists, so writing progress into one slot never changes
	/// another.
	/// </summary>
	internal Dictionary<string, List<int>> saveSlot1;

	internal Dictionary<string, List<int>> saveSlot2;

	internal Dictionary<string, List<int>> saveSlot3;

	/// <summary>
	/// A slot built here is a blank game; a new entry added to DataManager later means that older
	/// saved slots and a fresh one have different lengths for that key.
	/// </summary>
	internal VariablesforSaving()
	{
		// Music, sound effects, tooltips and analytics start on; the other eight flags start off.
		// A duplicate key in any of these initializers throws ArgumentException when the object is
		// built, because it calls Dictionary.Add.
		settings = new Dictionary<string, int> {
			{ "music", 1 },
			{ "sfx", 1 },
			{ "gamecenter", 0 }, 
			{ "tooltip", 1 }, 
			{ "facebook", 0 }, 
			{ "acornBought", 0 }, 
			{ "analytics", 1 }, 
			{ "facebookQuestion", 0 }, 
			{ "facebookShare", 0 }, 
			{ "versionPopUp", 0 }, 
			{ "googlePlay", 0 },
			{ "amazon", 0 },
		};

		// new List<int>(new int[n]) holds n zeros, not just room for n, so code can index any
		// position up to n − 1 right away. For example, 20 levels give a levelStatus list with
		// Count 20.
		saveSlot1 = new Dictionary<string, List<int>> {
			{ "unitLevels", new List<int>(new int[DataManager.unitDataList.Length]) },
			{ "actionLevels", new List<int>(new int[DataManager.actionDataList.Length]) },
			{ "specialUnlockLevels", new List<int>(new int[DataManager.specialUnlockDataList.Length]) },
			{ "selectedUnits", new List<int>(new int[DataManager.selectedUnits.Length]) },
			{ "selectedActions", new List<int>(new int[DataManager.selectedActions.Length]) },
			{ "levelStatus", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelPercent", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelVictory", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelDefeat", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelKilled", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelAcorn", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelBonus", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "tooltipStatus", new List<int>(new int[DataManager.tooltipStatus.Length]) },
			{ "acornCollected", new List<int>(new int[1]) },
			{ "enemiesKilled", new List<int>(new int[1]) },
			{ "endlessScore", new List<int>(new int[1]) },
			{ "active", new List<int>(new int[1]) },
			{ "acornAchievement", new List<int>(new int[DataManager.amountAchievement["leaf"].Length]) },
			{ "treeAchievement", new List<int>(new int[DataManager.amountAchievement["tree"].Length]) },
			{ "jackAchievement", new List<int>(new int[DataManager.amountAchievement["jack"].Length]) },
			{ "timeAchievement", new List<int>(new int[DataManager.amountAchievement["time"].Length]) },
			{ "dbFd", new List<int>(new int[1]) },
			{ "dbFu", new List<int>(new int[1]) },
			{ "dbTd", new List<int>(new int[1]) },
			{ "dbTu", new List<int>(new int[1]) },
			{ "unitPopup", new List<int>(new int[DataManager.unitPopup.Length]) },
			{ "tutorial", new List<int>(new int[1]) },
			{ "mapTutorial", new List<int>(new int[1]) },
			{ "inventoryTooltip", new List<int>(new int[DataManager.inventoryTooltip.Length]) }
		};

		// Same keys and sizes as saveSlot1, so any slot can be loaded through the same code; a key
		// added to one slot must also be added to the other two.
		saveSlot2 = new Dictionary<string, List<int>> {
			
			{ "unitLevels", new List<int>(new int[DataManager.unitDataList.Length]) },
			{ "actionLevels", new List<int>(new int[DataManager.actionDataList.Length]) },
			{ "specialUnlockLevels", new List<int>(new int[DataManager.specialUnlockDataList.Length]) },
			{ "selectedUnits", new List<int>(new int[DataManager.selectedUnits.Length]) },
			{ "selectedActions", new List<int>(new int[DataManager.selectedActions.Length]) },
			{ "levelStatus", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelPercent", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelVictory", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelDefeat", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelKilled", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelAcorn", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelBonus", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "tooltipStatus", new List<int>(new int[DataManager.tooltipStatus.Length]) },
			{ "acornCollected", new List<int>(new int[1]) },
			{ "enemiesKilled", new List<int>(new int[1]) },
			{ "endlessScore", new List<int>(new int[1]) },
			{ "active", new List<int>(new int[1]) },
			{ "acornAchievement", new List<int>(new int[DataManager.amountAchievement["leaf"].Length]) },
			{ "treeAchievement", new List<int>(new int[DataManager.amountAchievement["tree"].Length]) },
			{ "jackAchievement", new List<int>(new int[DataManager.amountAchievement["jack"].Length]) },
			{ "timeAchievement", new List<int>(new int[DataManager.amountAchievement["time"].Length]) },
			{ "dbFd", new List<int>(new int[1]) },
			{ "dbFu", new List<int>(new int[1]) },
			{ "dbTd", new List<int>(new int[1]) },
			{ "dbTu", new List<int>(new int[1]) },
			{ "unitPopup", new List<int>(new int[DataManager.unitPopup.Length]) },
			{ "tutorial", new List<int>(new int[1]) },
			{ "mapTutorial", new List<int>(new int[1]) },
			{ "inventoryTooltip", new List<int>(new int[DataManager.inventoryTooltip.Length]) }
		};

		// The third copy of the same layout; it also takes its lengths from DataManager when the
		// constructor runs, not when the slot is first used.
		saveSlot3 = new Dictionary<string, List<int>> {
			{ "unitLevels", new List<int>(new int[DataManager.unitDataList.Length]) },
			{ "actionLevels", new List<int>(new int[DataManager.actionDataList.Length]) },
			{ "specialUnlockLevels", new List<int>(new int[DataManager.specialUnlockDataList.Length]) },
			{ "selectedUnits", new List<int>(new int[DataManager.selectedUnits.Length]) },
			{ "selectedActions", new List<int>(new int[DataManager.selectedActions.Length]) },
			{ "levelStatus", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelPercent", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelVictory", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelDefeat", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelKilled", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelAcorn", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "levelBonus", new List<int>(new int[DataManager.levelDataList.Length]) },
			{ "tooltipStatus", new List<int>(new int[DataManager.tooltipStatus.Length]) },
			{ "acornCollected", new List<int>(new int[1]) },
			{ "enemiesKilled", new List<int>(new int[1]) },
			{ "endlessScore", new List<int>(new int[1]) },
			{ "active", new List<int>(new int[1]) },
			{ "acornAchievement", new List<int>(new int[DataManager.amountAchievement["leaf"].Length]) },
			{ "treeAchievement", new List<int>(new int[DataManager.amountAchievement["tree"].Length]) },
			{ "jackAchievement", new List<int>(new int[DataManager.amountAchievement["jack"].Length]) },
			{ "timeAchievement", new List<int>(new int[DataManager.amountAchievement["time"].Length]) },
			{ "dbFd", new List<int>(new int[1]) },
			{ "dbFu", new List<int>(new int[1]) },
			{ "dbTd", new List<int>(new int[1]) },
			{ "dbTu", new List<int>(new int[1]) },
			{ "unitPopup", new List<int>(new int[DataManager.unitPopup.Length]) },
			{ "tutorial", new List<int>(new int[1]) },
			{ "mapTutorial", new List<int>(new int[1]) },
			{ "inventoryTooltip", new List<int>(new int[DataManager.inventoryTooltip.Length]) }
		};
	}
}
