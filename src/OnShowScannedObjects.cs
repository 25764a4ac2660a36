/*
 * Event with a scan's start position and its distance.
 */
using UnityEngine;

public struct OnShowScannedObjects : IEvent
{
    public Vector3 scanStartPosition;

    public float scanDistance;
}
