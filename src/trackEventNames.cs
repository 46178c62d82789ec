using UnityEngine;

/// <summary>
/// Values follow declaration order from 0. Append new event names at the end so existing numbers
/// stay stable.
/// </summary>
internal enum trackEventNames
{
	settingsMusic,
	settingsSFX,
	settingsVibration,
	settingsTutorial,
	settingsFacebook,
	newSaveSlot,
	deleteSaveSlot,
	analytics,
	levelSelect,
	upgradeUnit,
	upgradeAction,
	selectUnit,
	removeUnit,
	selectAction,
	removeAction,
	treeLost,
	prepareObject,
	balanceSpawn,
	victory,
	defeat,
	unlock,
	cracked,
	sBuy,
	aBuy,
	dailyFacebook,
	dailyTwitter,
	sBuyFailed,
	sBuyVerFailed,
	rate,
	newUser,
	sessionStart,
	sessionEnd,
	pageEnter,
	pageExit,
	tutorialFinish,
	levelEnter,
	levelExit,
	notEnoughAcorn,
	powerUpSelect,
	consume,
	upgradeResetUnit,
	upgradeResetAction
}
