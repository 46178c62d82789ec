/// <summary>
/// Three states valued 0 to 2; spawn is 0, making it the default for unset fields.
/// </summary>
public enum actionStates
{
	spawn,
	idle,
	busy
}
