using UnityEngine;

/// <summary>
/// Indexes into DataManager.tooltipStatus and the tooltip texts.
/// </summary>
enum tooltipTypes
{
	selectUnits = 15,
	selectActions = 16
}
