/*
 * Forwards every collision this object enters to the render character's upperCollisionCB.
 */
using UnityEngine;

public class RenderCharacterUpwardsMomentumStopper : MonoBehaviour
{
    public RenderCharacter renderCharacter;

    void OnCollisionEnter(Collision collision)
    {
        renderCharacter.upperCollisionCB();
    }
}
