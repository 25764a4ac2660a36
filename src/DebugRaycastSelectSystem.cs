/*
 * On left Ctrl+Shift+Minus, read through DebugInput, this casts a ray from the main camera along
 * its forward direction and logs the name of the first hit GameObject, passing the object as log
 * context, or logs a miss.
 */
using UnityEngine;

public class DebugRaycastSelectSystem : SystemManager.System
{
    [EventHandler]
    void handle(OnLateUpdate _)
    {
        if (!DebugInput.GetKey(KeyCode.LeftControl))
        {
            return;
        }

        if (!DebugInput.GetKey(KeyCode.LeftShift))
        {
            return;
        }

        if (!DebugInput.GetKeyDown(KeyCode.Minus))
        {
            return;
        }

        var cam = Camera.main;

        // Raycast forward
        if (Physics.Raycast(
            new Ray(cam.transform.position, cam.transform.forward),
            out var hit))
        {
            var go = hit.collider.gameObject;
            Debug.Log("Raycast hit: " + go.name, go);
        }
        else
        {
            Debug.Log("Raycast missed everything!");
        }
    }
}
