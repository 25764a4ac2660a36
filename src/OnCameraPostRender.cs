/*
 * Post-render event carrying the Camera involved.
 */
using UnityEngine;

public struct OnCameraPostRender : IEvent
{
    public Camera camera;
}
