/*
 * Sixteen categories valued 0 to 15; names shared with achievement differ in value, e.g.
 * upgradeReset is 7 here but 61 there.
 */
using UnityEngine;

enum achievementCat
{
	tutorial,
	unit,
	action,
	kill,
	leaf,
	tree,
	upgrade,
	upgradeReset,
	level,
	survivalTime,
	survivalPlay,
	survivalKill,
	unlock,
	food,
	buy,
	consume
}
