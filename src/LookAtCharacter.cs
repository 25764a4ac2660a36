/*
 * Each late frame, turns this object to face the client character without tilting it.
 */
using UnityEngine;

public class LookAtCharacter : MonoBehaviour
{
    private void LateUpdate()
    {
        RenderCharacter character = GameRoot.getClientRenderCharacter();
        if (character != null)
        {
            Vector3 pos = character.transform.position;
            // Using this object's own height keeps the turn level.
            pos.y = transform.position.y;
            transform.LookAt(pos);
        }
    }
}
