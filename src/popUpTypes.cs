/*
 * Five kinds valued 0 to 4; facebook is 0 and the default.
 */
using UnityEngine;

public enum popUpTypes
{
	facebook,
	rate,
	unitUnlock,
	version,
	googlePlay
}
