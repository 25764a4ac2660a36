/*
 * Returns its game object to the shared audio source pool once the attached AudioSource stops
 * playing.
 */
using UnityEngine;

public class PlaceableAudioSource : MonoBehaviour
{
    public AudioSource audioSource;

    private void Update()
    {
        if (!audioSource.isPlaying)
        {
            GameRoot.getAudioSourceObjectPool().returnObject(gameObject);
        }
    }
}
