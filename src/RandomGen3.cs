using System.Security.Cryptography;

/// <summary>
/// Random numbers for purchase keys, from a cryptographic source.
/// </summary>
static class RandomGen3
{
	internal static int Next()
	{
		return RandomNumberGenerator.GetInt32(int.MaxValue);
	}
}
