/*
 * unClaimed is 0, so it is the default for unset fields; claimed is 1.
 */
using UnityEngine;

public enum aCategories
{
	unClaimed,
	claimed,
}
