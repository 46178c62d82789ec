/// <summary>
/// Thirteen kinds numbered 0 to 12; unit is 0 and the default.
/// </summary>
public enum objectKinds
{
	unit,
	enemy,
	collect,
	effect,
	bullet,
	tree,
	actionDrop,
	actionThrow,
	action,
	special,
	player,
	specialUnlock,
	sUnlock
}
