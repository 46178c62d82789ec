/// <summary>
/// start is 0 and the default; running is 1 and finished is 2.
/// </summary>
internal enum gameStates
{
	start,
	running,
	finished
}
