/*
 * Handles animation events by playing the audio clip whose index is the event's int parameter;
 * indices outside the clip array are ignored.
 */
using UnityEngine;

public class CritterAnimationEvents : MonoBehaviour
{
    public NativelyManagedCritterController critterController;
    public Animator animator;
    public AudioClip[] animatorIndexedAudioClips;
    public AudioSource audioSource;

    public void AudioEvent(AnimationEvent animationEvent)
    {
        int index = animationEvent.intParameter;

        if(index >= 0 && index < animatorIndexedAudioClips.Length)
        {
            float layer0Weight = animationEvent.animatorClipInfo.weight;

            // Clips with a weight of 0.05 or less stay silent, so a nearly blended-out animation
            // doesn't play its sound.
            if(layer0Weight > 0.05f)
            {
                var audioClip = animatorIndexedAudioClips[index];

                // Unity's object truth test skips empty or destroyed clip slots.
                if (audioClip)
                {
                    audioSource.PlayOneShot(audioClip);
                }
            }
        }
    }
}
