/// <summary>
/// Three values in order; none is 0 and the default, dot is 1, slow is 2.
/// </summary>
internal enum damageStates
{
	none,
	dot,
	slow
}
