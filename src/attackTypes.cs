/// <summary>
/// melee is 0 and the default; ranged is 1.
/// </summary>
public enum attackTypes
{
	melee,
	ranged
}
