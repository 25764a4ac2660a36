/*
 * Copies render-character state into Animator parameters on each update. Emotes set an EmoteID and
 * an Emote flag. The flag is cleared by the StartEmote or EndEmote animation events, or more than
 * 0.5 s after the first update that runs once it is set. justLanded and justJumped last one frame:
 * they are sent, then cleared, but only on frames where time advances.
 */
using UnityEngine;

public class RenderCharacterAnimator : MonoBehaviour
{
    private int emoteID = -1;
    private float emoteActivationTime = -1f;

    public RenderCharacterRig renderCharacterRig;

    public Animator animator;
    public RenderCharacter renderCharacter => renderCharacterRig.renderCharacter;
    public Animator Animator => animator;

    public bool justLanded { get; set; }
    public bool justJumped { get; set; }

    private bool emoteTriggered = false;
    private bool isClientControlled = false;
    private float timeSinceLastJump;

    public static int GetEmoteHash(string emote_identifier)
    {
        var emote_id = Animator.StringToHash(emote_identifier);
        // Integer division truncates toward zero, so a hash of 123456789 gives id 123456.
        return  emote_id / 1000;
    }
    public void PlayEmoteAnimation(string emote_identifier)
    {
        int hash_id = GetEmoteHash(emote_identifier);
        PlayEmoteAnimation(hash_id);
    }
    public void PlayEmoteAnimation(int hash_id)
    {      
        emoteTriggered = true;
        emoteID = hash_id;
        animator.SetInteger("EmoteID", emoteID);
    }

    public void UpdateAnimationState(float delta_time)
    {
        if (animator == null || !animator.isActiveAndEnabled)
        {
            return;
        }
        // The counter resets to 0 on a jump frame and otherwise grows by the frame time.
        timeSinceLastJump = justJumped ? 0 : timeSinceLastJump + Time.deltaTime;

        animator.SetBool("Emote", this.emoteTriggered);
        animator.SetBool("isGrounded", renderCharacter.isGrounded);
        animator.SetBool("isMoving", renderCharacter.isMoving);
        animator.SetBool("justLanded", this.justLanded);
        animator.SetBool("justJumped", this.justJumped);
        animator.SetFloat("timeSinceLastJump", this.timeSinceLastJump);
        animator.SetBool("hasAnyMovementInput", renderCharacter.hasAnyMovementInput());
        animator.SetBool("isOnPlatform", renderCharacter.isOnPlatform);

        // When time is paused (deltaTime 0), the one-frame flags and the emote timer are kept, so
        // they are still sent on the next running frame.
        if (Time.deltaTime > 0)
        {
            this.justLanded = false;
            this.justJumped = false;

            if (emoteTriggered)
            {
                // The first running update after a trigger stamps the time. If the trigger comes
                // at t=10.0, the flag is cleared on the first update after t=10.5.
                if (emoteActivationTime < 0)
                {
                    emoteActivationTime = Time.time;
                }
                else if ((Time.time - emoteActivationTime) > 0.5f)
                {
                    emoteTriggered = false;
                    emoteActivationTime = -1;
                }
            }
        }
    }

    public void StartEmote(AnimationEvent evt)
    {
        emoteTriggered = false;
        emoteActivationTime = -1;
    }

    public void EndEmote(AnimationEvent evt)
    {
        this.emoteTriggered = false;
        this.emoteActivationTime = -1;

        // Ending an emote also leaves orbit camera mode, but only for a client-controlled
        // character that has a local camera.
        if (this.renderCharacter && this.renderCharacter.isClientControlled && this.renderCharacter.LocalGameCamera)
        {
            this.renderCharacter.LocalGameCamera.setOrbitCameraMode(false);
        }
    }
}
