/*
 * Pre-cull event carrying the Camera involved.
 */
using UnityEngine;

public struct OnCameraPreCull : IEvent
{
    public Camera camera;
}
