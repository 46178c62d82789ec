/*
 * Nine values 0 to 8; mainMenu is 0 here but 1 in gameScenes, so the two enums do not share
 * integers.
 */
using UnityEngine;

internal enum pageTypes
{
	mainMenu,
	mapMenu,
	selectMenu,
	level,
	unlockMenu,
	upgrade,
	daily,
	achievement,
	shop
}
