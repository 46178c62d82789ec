using UnityEngine;

/// <summary>
/// Values of DataManager.mapTutorial: 2 is the shop step, 4 the achievement step.
/// </summary>
enum mapTutorialPhases
{
	shop = 2,
	achievement = 4
}
