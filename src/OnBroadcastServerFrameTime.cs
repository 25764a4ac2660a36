/*
 * Event carrying the server's median frame time as a float.
 */
using UnityEngine;

public struct OnBroadcastServerFrameTime : IEvent
{
    public float medianFrameTime;
}
