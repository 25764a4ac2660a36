/*
 * Tracks one indicator widget with its world position and whether it is within scan range.
 */
using UnityEngine;

internal struct ScanIndicator
{
	public ScanIndicatorWidget widget;
	public Vector3 worldPos;
	public bool isInScanRange;
}
