/*
 * Lists 69 achievement identifiers with implicit values 0 through 68 in declaration order.
 */
using UnityEngine;

enum achievement
{
	/// <summary>
	/// Adding or reordering a member shifts the integer of every later member.
	/// </summary>
	tutorialComplete,
	ape,
	gorilla,
	tiger,
	crocodile,
	cobra,
	panda,
	kangaroo,
	deer,
	lion,
	rhino,
	instantBanana,
	coconuts,
	playerBig,
	bambooSticks,
	beeHive,
	beaver,
	fish,
	kill1,
	kill2,
	kill3,
	kill4,
	kill5,
	leaf1,
	leaf2,
	leaf3,
	leaf4,
	leaf5,
	tree1,
	tree2,
	tree3,
	tree4,
	tree5,
	completeAllLevels,
	survivalTime1,
	survivalTime2,
	survivalTime3,
	survivalTime4,
	survivalTime5,
	survivalPlay1,
	survivalPlay2,
	survivalPlay3,
	survivalPlay4,
	survivalPlay5,
	survivalKill1,
	survivalKill2,
	survivalKill3,
	survivalKill4,
	food1,
	food2,
	food3,
	food4,
	inventoryMelon,
	inventoryMushroom,
	inventoryMagnet,
	inventoryBurger,
	inventoryTime,
	inventoryPepper,
	PlayerCap,
	upgradeAllAnimalMax,
	upgradeAllSkillMax,
	upgradeReset,
	unlockMap,
	unlockAllAnimalSlot,
	unlockAllAnimalSkill,
	unlockAllAnimalSkillMax,
	consumeAcorn1,
	consumeAcorn2,
	/// <summary>
	/// Last member, value 68.
	/// </summary>
	consumeAcorn3
}
