/*
 * Drives the mining laser handheld. On its first update it assigns render layers and, for copies
 * not held by the local player, moves the hit effect under the render character. Each later update
 * bobs the local held copy, fades two sounds and places the hit effect. It also shows or hides the
 * LaserBeam when the button state changes, aims it at the hit point or at mining range along the
 * view, and plays the hit particles while hitting.
 */
using UnityEngine;
using RENMETIX;

public class MiningLaserHH : HandheldGameObject
{
    const float AUDIO_MOUSE_DOWN_FADE_SEC = 0.6f;
    const float AUDIO_DRILLING_FADE_SEC = 0.25f;

    public GameObject laserPrefab;
    public Transform transform_laserStart;

    public AudioSource audioSource_mouseDown;
    public AudioSource audioSource_drilling;

    public GameObject laserHitGameObject;
    public LaserBeam laserBeam;

    AudioSourceFader asf_mouseDown;
    AudioSourceFader asf_mouseDrilling;
    float bobMultiplier = 2f;
    float bobTimer = 0;
    ParticleSystem[] ps_laserHits;

    bool laserActive = false;

    void Awake()
    {
        asf_mouseDown = new AudioSourceFader(audioSource_mouseDown, AUDIO_MOUSE_DOWN_FADE_SEC, AUDIO_MOUSE_DOWN_FADE_SEC, null);

        asf_mouseDrilling = new AudioSourceFader(audioSource_drilling, AUDIO_DRILLING_FADE_SEC, AUDIO_DRILLING_FADE_SEC, null);

        ps_laserHits = laserHitGameObject.GetComponentsInChildren<ParticleSystem>();
    }

    bool firstUpdate = true;
    public override void _updateBehavoir()
    {
        // This runs once, because it reparents and moves objects that must not be moved again.
        if (firstUpdate)
        {
            if (isClientCharacterEquip)
            {
                foreach (ParticleSystem ps in ps_laserHits)
                {
                    ps.gameObject.layer = GlobalStaticCache.s_Layer_Handheld;
                }

                // The beam root and all its children get the handheld layer, matching the hit
                // particles above.
                setLayerToHandheld(this.laserBeam.gameObject);
                this.laserBeam.gameObject.iterateChildren(setLayerToHandheld, true);
            } else
            {
                // This moves the hit effect out of this handheld's hierarchy, which is why
                // OnDestroy destroys it explicitly.
                this.laserHitGameObject.transform.SetParent(relatedCharacter.renderCharacter.transform);
                // The sparks' local offset, rotated -90 degrees about Y, is moved onto the beam,
                // and the sparks are then reset to the beam's origin.
                this.laserBeam.transform.localPosition = (Quaternion.Euler(0, -90, 0) * laserBeam.sparksGameObject.transform.localPosition);
                this.laserBeam.sparksGameObject.transform.localPosition = Vector3.zero;
                setLayerToDefault(this.laserBeam.gameObject);
                this.laserBeam.gameObject.iterateChildren(setLayerToDefault, true);
            }
            firstUpdate = false;
        }

        // For the local player's character only the held instance continues; instances on other
        // characters always continue.
        if (relatedCharacter.sessionOnly_isClientCharacter && !isClientCharacterEquip) return; // can only update handheld

        var relatedClientData = relatedCharacter.sessionOnly_isClientCharacter ? relatedCharacter.clientData : relatedCharacter.saveSyncData;

        if (isClientCharacterEquip)
        {
            // walk animation
            Vector3 finalPosition = transform.localPosition;
            if (!relatedClientData.handheld_mouseDown)
            {
                // The bob speed settles at c / 0.03: 1 when idle, 3 while hitting and 2 while
                // pressing without a hit.
                bobMultiplier = bobMultiplier * 0.97f + (3f * 0.01f);
            }
            else if (relatedClientData.miningHitState)
            {
                bobMultiplier = bobMultiplier * 0.97f + (9f * 0.01f);
            }
            else
            {
                bobMultiplier = bobMultiplier * 0.97f + (6f * 0.01f);
            }
            bobTimer += Time.deltaTime * bobMultiplier;
            finalPosition.y = defaultPosition.y + (Mathf.PerlinNoise(0, bobTimer) * 2 - 1) * 0.0075f;
            transform.localPosition = finalPosition;
        }

        // audio
        asf_mouseDown.renderUpdate(relatedClientData.handheld_mouseDown, true);

        asf_mouseDrilling.renderUpdate((relatedClientData.handheld_mouseDown && relatedClientData.miningHitState), true);


        // posiiton hit object (for effect only)
        if (relatedClientData.miningHitState)
        {
            // The point is offset 0.05 along the surface normal, so the effect sits just off the
            // hit surface.
            laserHitGameObject.transform.position = relatedClientData.miningHitPoint + relatedClientData.miningHitNormal * 0.05f;
        }


        // laser show
        if (!this.isInTransition)
        {
            // Show is called only when the button state changes. During a transition the beam is
            // forced off every update and laserActive is reset, so a held button turns it back on
            // once the transition ends.
            if (relatedClientData.handheld_mouseDown != laserActive)
            {
                laserBeam.Show(relatedClientData.handheld_mouseDown);
                laserActive = relatedClientData.handheld_mouseDown;
            }
        } else
        {
            laserBeam.Show(false);
            laserActive = false;
        }


        // laser aim
        if (laserBeam.lineRenderer.enabled)
        {
            Vector3 targetingPosition = new Vector3();
            if (relatedClientData.miningHitState)
            {
                targetingPosition = relatedClientData.miningHitPoint;
            } else
            {
                // Without a hit, the beam ends at miningRange along the view: the real camera for
                // the local held copy and fakeCam for other copies.
                if (isClientCharacterEquip)
                {
                    targetingPosition = relatedCharacter.renderCharacter.cameraTransform.position + (relatedCharacter.renderCharacter.cameraTransform.forward * relatedItemTemplate.miningRange);
                }
                else
                {
                    targetingPosition = relatedCharacter.renderCharacter.fakeCam.position + (relatedCharacter.renderCharacter.fakeCam.forward * relatedItemTemplate.miningRange);
                }
            }

            laserBeam.SetTarget(targetingPosition);
        }

        
        // particles
        bool shouldBeActive = relatedClientData.handheld_mouseDown && relatedClientData.miningHitState;

        // The first hit particle system stands in for the whole set, so the array must not be
        // empty. Play and Stop are issued only when that state differs from the wanted one.
        if (shouldBeActive != ps_laserHits[0].isPlaying)
        {
            if (shouldBeActive)
            {
                foreach (ParticleSystem ps in ps_laserHits)
                {
                    ps.Play(false);
                }
            } else
            {
                foreach (ParticleSystem ps in ps_laserHits)
                {
                    ps.Stop(false, ParticleSystemStopBehavior.StopEmitting);
                }
            }
        }
    }

    public void OnDestroy()
    {
        if (laserHitGameObject != null)
        {
            Destroy(laserHitGameObject.gameObject);
        }
    }
}
