/*
 * Animates and sounds the mining drill handheld from the character's synced client data. Each
 * update swaps the drill particle material when the mining target changes. It also applies bob and
 * sway motion to the local player's held copy and feeds mouse and hit state into two audio faders.
 * The drilling fader is built with asfStartStop_drilling, which starts and stops the drill
 * particles.
 */
using UnityEngine;
using RENMETIX;

public class MiningDrillHH : HandheldGameObject
{
    const float AUDIO_MOUSE_DOWN_FADE_SEC = 0.6f;
    const float AUDIO_DRILLING_FADE_SEC = 0.25f;

    public AudioSource audioSource_mouseDown;
    public AudioSource audioSource_drilling;
    public ParticleSystem drillParticles;
    ParticleSystemRenderer psr;

    AudioSourceFader asf_mouseDown;
    AudioSourceFader asf_mouseDrilling;

    private void Awake()
    {
        asf_mouseDown = new AudioSourceFader(audioSource_mouseDown, AUDIO_MOUSE_DOWN_FADE_SEC, AUDIO_MOUSE_DOWN_FADE_SEC);

        asf_mouseDrilling = new AudioSourceFader(audioSource_drilling, AUDIO_DRILLING_FADE_SEC, AUDIO_DRILLING_FADE_SEC, asfStartStop_drilling);

        psr = drillParticles.gameObject.GetComponent<ParticleSystemRenderer>();
    }

    /// <summary>
    /// Stopping only halts emission, so particles already emitted finish their lifetime.
    /// </summary>
    private void asfStartStop_drilling(bool state)
    {
        if (state)
        {
            drillParticles.Play(false);
        } else
        {
            drillParticles.Stop(false, ParticleSystemStopBehavior.StopEmitting);
        }
    }

    float bobMultiplier = 2f;
    float bobTimer = 0;
    /// <summary>
    /// 0 means no target; the material is reloaded only when a nonzero id differs from the stored
    /// one.
    /// </summary>
    ulong lastSetMiningTargetId = 0;
    public override void _updateBehavoir()
    {
        var relatedClientData = relatedCharacter.sessionOnly_isClientCharacter ? relatedCharacter.clientData : relatedCharacter.saveSyncData;

        if (relatedClientData.miningTargetId != 0 && (lastSetMiningTargetId != relatedClientData.miningTargetId))
        {
            // Type 0 looks the id up as a terrain block. Any other type looks it up as an item
            // whose buildable template supplies the drill material.
            if (relatedClientData.miningTargetType == 0)
            {
                var template = ItemTemplateManager.getTerrainBlockTemplate(relatedClientData.miningTargetId);
                if (template != null && template.miningMaterialThirdPerson != null)
                {
                    psr.sharedMaterial = isFirstPerson ? template.miningMaterialFirstPerson : template.miningMaterialThirdPerson;
                }
            } else
            {
                var itemTemplate = ItemTemplateManager.getItemTemplate(relatedClientData.miningTargetId);
                if (itemTemplate != null && itemTemplate.buildableObjectTemplate != null && itemTemplate.buildableObjectTemplate.worldDecor_drillMaterial != null)
                {
                    psr.material = itemTemplate.buildableObjectTemplate.worldDecor_drillMaterial;
                    if (isFirstPerson)
                    {
                        psr.material.shader = ResourceDB.resourceLinker.firstPersonDepthShader;
                    }
                }
            }

            // The id is recorded even when no material was found, so a failed lookup is not
            // retried until the target id changes.
            lastSetMiningTargetId = relatedClientData.miningTargetId;
        }

        if (isClientCharacterEquip)
        {
            // walk animation
            Vector3 finalPosition = transform.localPosition;
            if (!relatedClientData.handheld_mouseDown)
            {
                // Each branch approaches a fixed point: b = 0.97b + c settles at c / 0.03. The bob
                // speed therefore tends to 1 when idle, 10 while hitting and 3 while pressing
                // without a hit.
                bobMultiplier = bobMultiplier * 0.97f + (3f * 0.01f);
            }
            else if (relatedClientData.miningHitState)
            {
                bobMultiplier = bobMultiplier * 0.97f + (30f * 0.01f);
            }
            else
            {
                bobMultiplier = bobMultiplier * 0.97f + (9f * 0.01f);
            }
            bobTimer += Time.deltaTime * bobMultiplier;
            // Perlin noise in the range 0 to 1 is mapped to -1 to 1 and scaled, so the height
            // stays within 0.0075 of the default.
            finalPosition.y = defaultPosition.y + (Mathf.PerlinNoise(0, bobTimer) * 2 - 1) * 0.0075f;

            //left sway
            if (relatedClientData.handheld_mouseDown)
            {
                // While the button is pressed, the x and z offset moves 5% per update toward
                // (-0.1, 0, 0.05), rotated about Y by defaultRotation.y degrees. On release it
                // eases back toward the default at 3% per update.
                Vector3 targetPosRot = (Quaternion.Euler(0, defaultRotation.y, 0)) * new Vector3(-0.1f, 0, 0.05f);
                Vector3 currentPosRot = finalPosition - defaultPosition;
                finalPosition.x = defaultPosition.x + (currentPosRot.x * (1f - 0.05f) + targetPosRot.x * 0.05f);
                finalPosition.z = defaultPosition.z + (currentPosRot.z * (1f - 0.05f) + targetPosRot.z * 0.05f);
            }
            else
            {
                finalPosition.x = finalPosition.x * (1f - 0.03f) + defaultPosition.x * 0.03f;
                finalPosition.z = finalPosition.z * (1f - 0.03f) + defaultPosition.z * 0.03f;
            }

            transform.localPosition = finalPosition;
        }


        bool shouldCountAsActive = true;
        // For the local player's character, only the instance marked isClientCharacterEquip counts
        // as active for audio; for other characters every instance does.
        if (relatedCharacter.sessionOnly_isClientCharacter && !isClientCharacterEquip)
        {
            shouldCountAsActive = false;
        }

        // sound
        asf_mouseDown.renderUpdate(relatedClientData.handheld_mouseDown, shouldCountAsActive);

        // The drilling sound needs the button held, a hit and a nonzero target.
        asf_mouseDrilling.renderUpdate((relatedClientData.handheld_mouseDown && relatedClientData.miningHitState && relatedClientData.miningTargetId != 0), shouldCountAsActive);
    }
}
