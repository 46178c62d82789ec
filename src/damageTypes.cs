/// <summary>
/// Five kinds valued 0 to 4; none is last at 4, so the default is dd.
/// </summary>
public enum damageTypes
{
	dd,
	dot,
	slow,
	knockBack,
	none
}
