/*
 * Lists four forced tutorial steps, valued zero to three in declaration order.
 */
using UnityEngine;

public enum ForceTutorialState
{
	DragInTwoBranchToken,
	SelectColor,
	DragInSimpleToken,
	PressPlay,
}
