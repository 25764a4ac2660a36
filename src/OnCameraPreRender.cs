/*
 * Pre-render event carrying the Camera involved.
 */
using UnityEngine;

public struct OnCameraPreRender : IEvent
{
    public Camera camera;
}
