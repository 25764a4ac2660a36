/*
 * Parents characters that enter this trigger to the anchor, so they move with it, and unparents
 * them on exit, keeping their world position each time. onParentDestroyCallback releases every
 * tracked character and blocks new entries until reinitialize is called.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// intended for moveable platforms that allows the Character to keep the inertia of the moveable platforms, so they don't have a sudden jolt when they leave the platform
/// </summary>
public class InertiaAnchor : MonoBehaviour {

    List<RenderCharacter> list_parentedCharacters = new List<RenderCharacter>();
    bool onDestroyCalled;

    void OnTriggerEnter(Collider other) {
        if (onDestroyCalled) {
            return;
        }

        RenderCharacter renderCharacter = other.gameObject.GetComponent<RenderCharacter>();
        if (renderCharacter == null) {
            return;
        }

        renderCharacter.transform.SetParent(this.transform, true);
        // A character that enters again is added again, so the list can hold duplicate entries.
        list_parentedCharacters.Add(renderCharacter);
    }

    void OnTriggerExit(Collider other) {
        RenderCharacter renderCharacter = other.gameObject.GetComponent<RenderCharacter>();
        if (renderCharacter == null) {
            return;
        }

        // Remove drops a single entry, so a character entered twice stays parented until its
        // second exit.
        list_parentedCharacters.Remove(renderCharacter);
        if (!list_parentedCharacters.Contains(renderCharacter)) {
            renderCharacter.transform.SetParent(null, true);
        }
    }

    public void onParentDestroyCallback() {
        foreach (var rc in list_parentedCharacters) {
            // Destroyed characters compare equal to null in Unity, so they are skipped.
            if (rc == null) {
                continue;
            }

            rc.transform.SetParent(null, true);
        }
        list_parentedCharacters.Clear();
        onDestroyCalled = true;
    }

    public void reinitialize() {
        onDestroyCalled = false;
        // Characters should all have been released by onParentDestroyCallback before this is
        // called; any left over are logged.
        if (this.list_parentedCharacters.Count > 0) {
            Debug.LogError("InertiaAnchor.reinitialize: list not empty!");
        }
    }
}
