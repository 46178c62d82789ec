using UnityEngine;

/// <summary>
/// Layer numbers that the GUI code also writes as literals: 1 hides, 25 is the GUI, 26 the open
/// window's buttons, 27 a pop-up over it, 28 the list items, 29 a confirm over the list, and 40
/// matches no button.
/// </summary>
enum layerTypes
{
	hidden = 1,
	UI = 25,
	upMenuHidden = 26,
	storeMenu = 26,
	SSHidden = 27,
	aItems = 28,
	successWindow = 28,
	aClaimWindow = 29,
	aClaimItems = 40,
	noButtons = 40
}
