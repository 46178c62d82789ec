/*
 * Groups four unsigned 32-bit fields in a value type that is copied on assignment.
 */
using UnityEngine;

internal struct ABCDStruct
{
	public uint A;
	public uint B;
	public uint C;
	public uint D;
}
