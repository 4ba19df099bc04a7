/*
 * Five anchor points: the four corners plus the center.
 */
using UnityEngine;

public enum OffsetAnchor
{
	TopLeft,
	TopRight,
	Center,
	BottomLeft,
	BottomRight
}
