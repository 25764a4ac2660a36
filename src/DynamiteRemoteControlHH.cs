/*
 * Runs the local player's held detonator. It bobs the model the same way as other handhelds. An
 * Action press with no cursor, no screen panel, no interactable object in view and no running
 * cooldown starts the detonation coroutine and sets a 0.55 s cooldown. The coroutine plays the
 * detonator sound at the character, sends the explosion lockstep event once when the captured hash
 * belongs to the local client, and drives the lamp emission from an animation curve until the
 * curve fades out.
 */
using System.Collections;
using UnityEngine;

public class DynamiteRemoteControlHH : HandheldGameObject
{
    private float bobMultiplier = 2;

    private float bobTimer;
    private float cooldownTimer;
    private Coroutine coroutine_animation;


    public SkinnedMeshRenderer skinnedMeshRenderer_detonator;
    public AnimationCurve lightCurve_detonatorLamp;
    private MaterialPropertyBlock _mpb;

    private void Awake()
    {
        // A single block is created here and reused on every frame of the coroutine, so setting
        // the lamp emission does not create per-renderer material copies.
        _mpb = new MaterialPropertyBlock();
    }

    public override void _updateBehavoir()
    {
        if (!relatedCharacter.sessionOnly_isClientCharacter)
            return;

        if (!isClientCharacterEquip)
            return;

        var clientData = relatedCharacter.clientData;


        if (isClientCharacterEquip)
        {
            var localPosition = transform.localPosition;
            bobMultiplier = bobMultiplier * 0.97f + 0.03f;
            bobTimer += Time.deltaTime * bobMultiplier;
            localPosition.y = defaultPosition.y +
                              ((Mathf.PerlinNoise(0, bobTimer) * 2 - 1) * 0.0075f);
            transform.localPosition = localPosition;
        }

        var lookingAtInteractableObj = GameRoot.getClientRenderCharacter()
            .isLookingAtInteractibleObject(out var _);

        if (GlobalStateManager.checkForKeyboardModifier(0, 0) &&
            GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action") &&
            !GlobalStateManager.checkIfCursorIsRequired(false) &&
            !ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel() &&
            !lookingAtInteractableObj)
        {
            // This returns early, so on a press during the cooldown the decrement below is skipped
            // for that frame.
            if (cooldownTimer > 0)
                return;

            triggerDetonationAnimation();
            cooldownTimer = 0.55f;
        }

        // The cooldown counts down to zero or slightly below it, and a press is accepted on the
        // first frame the value is no longer positive.
        if (cooldownTimer > 0)
            cooldownTimer -= Time.deltaTime;
    }

    public void triggerDetonationAnimation()
    {
        if (coroutine_animation != null)
            StopCoroutine(coroutine_animation);


        coroutine_animation =
            StartCoroutine(TriggerDetonationCoroutine(relatedCharacter.usernameHash));
    }

    /// <summary>
    /// Characterhash is packed into coroutine to negate race conditions.
    /// </summary>
    /// <param name="characterHash"></param>
    /// <returns></returns>
    private IEnumerator TriggerDetonationCoroutine(ulong characterHash)
    {
        float timer = 0;
        float emissionValue = 0;
        bool playedSFX = false;
        bool sentEvent = false;

        animator.SetTrigger("DetonateTrigger");
        // The loop runs for at least one second. After that it continues while the curve,
        // evaluated before the timer advances, still returns a positive value, so the lamp fades
        // fully before the loop ends.
        while (timer < 1f || emissionValue > 0)
        {
            if (timer > 0.1f && !playedSFX)
            {
                AudioManager.playSoundEffectAtCharacterHash
                (
                    ResourceDB.resourceLinker.audioClip_dynamiteDetonator,
                    characterHash,
                    new Vector3(0, 1f, 0),
                    1,
                    15f
                );

                playedSFX = true;
            }

            // Only the client whose hash was captured at the start sends the event. It sends it
            // once, 0.2 s in.
            if (characterHash == GameRoot.getClientUsernameHash()
                && timer > 0.2f
                && !sentEvent)
            {
                GameRoot.addLockstepEvent(new DynamiteTriggerExplosionEvent(characterHash));
                sentEvent = true;
            }

            /* We use a mix of timers and curve evaluations because there's no other way to
             * easily send a flag to stop iterating when the light fades out completely. */
            emissionValue = lightCurve_detonatorLamp.Evaluate(timer);
            timer += Time.deltaTime;


            // Curve values are clamped to 0..1 here, so values above 1 still give full emission.
            _mpb.SetFloat("_EmissionRate", Mathf.Clamp01(emissionValue));
            skinnedMeshRenderer_detonator.SetPropertyBlock(_mpb);
            yield return null;
        }

        coroutine_animation = null;
    }
}
