/// <summary>
/// Two values: en is 0 and the default, cn is 1.
/// </summary>
internal enum languages
{
	en,
	cn
}
