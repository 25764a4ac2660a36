/*
 * Returns true when a world point lies within half the camera's vertical field of view of its
 * forward axis.
 */
using UnityEngine;

public static class Utilities
{
    public static bool InFrontOfCamera(Camera camera, Vector3 world_position)
    {
        float angle = Mathf.Acos(Vector3.Dot((world_position - camera.transform.position).normalized, camera.transform.forward)) * Mathf.Rad2Deg;
        return angle <= camera.fieldOfView * .5f;
    }
}
