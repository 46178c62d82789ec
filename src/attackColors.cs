/// <summary>
/// Four members valued 0 to 3 in order; red is 0 and the default.
/// </summary>
public enum attackColors
{
	red,
	green,
	blue,
	orange
}
