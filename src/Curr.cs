/*
 * Two members by declaration order: hard is 0 and the default, soft is 1.
 */
using UnityEngine;

public enum Curr
{
	hard,
	soft
}
