/*
 * Runs the local player's held dynamite. Each frame it bobs the held model. On an Action press it
 * starts the throw coroutine, but only once the one-second wait has elapsed, with no cursor, no
 * interactable object in view, no demolition mode active, and the item present in the inventory.
 * The coroutine fires the animator trigger, announces the animation to other clients, plays the
 * throw sound at about 0.125 s and calls _throw at about 0.3 s. _throw works out the origin and
 * force, spawns the dynamite locally under a placeholder id and sends a DynamiteThrowEvent
 * carrying fixed-point values so other clients can spawn the same throw.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class DynamiteHH : HandheldGameObject
{
    private const float FORCE_AMOUNT = 10;
    private const float MOVEMENT_FORCE_MODIFIER = 0.55f;
    private const float THROW_IDLE_TIME = 1; // Time it takes to be able to throw another dynamite.


    private float bobMultiplier = 2;
    /// <summary>
    /// Starts at the idle time so the first press after creation can throw at once. _updateBehavoir
    /// adds deltaTime to it each frame and sets it back to 0 on each accepted press.
    /// </summary>
    private float throwTimer = THROW_IDLE_TIME;


    private RaycastHit[] hitResults_interactableObjects = new RaycastHit[16];


    public AudioSource audioSource_throw;

    private float bobTimer;
    private Coroutine coroutine_animation;


    public override void _updateBehavoir()
    {
        if (!relatedCharacter.sessionOnly_isClientCharacter)
            return;

        if (!isClientCharacterEquip)
            return;

        if (isClientCharacterEquip)
        {
            var localPosition = transform.localPosition;

            // The multiplier eases toward 1 by keeping 97% of itself and adding 0.03 each frame,
            // so it runs 2, 1.97, 1.9409 and so on. The bob therefore starts fast and settles to
            // normal speed.
            bobMultiplier = bobMultiplier * 0.97f + 0.03f;
            bobTimer += Time.deltaTime * bobMultiplier;
            // Perlin noise of roughly 0..1 is mapped to -1..1 and scaled, so the model drifts up
            // to about 0.0075 units above or below its rest height.
            localPosition.y = defaultPosition.y +
                              ((Mathf.PerlinNoise(0, bobTimer) * 2 - 1) * 0.0075f);

            transform.localPosition = localPosition;
        }

        var objectIsInteractible = GameRoot.getClientRenderCharacter()
            .isLookingAtInteractibleObject(out var _);

        if (throwTimer >= THROW_IDLE_TIME &&
            GlobalStateManager.checkForKeyboardModifier(0, 0) &&
            GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action") &&
            !GlobalStateManager.checkIfCursorIsRequired(false) &&
            !objectIsInteractible &&
            !relatedCharacter.clientData.isAnyDemolitionModeActive())
        {
            // The throw animation starts only when the inventory check for this item's id returns
            // iotrue.
            if (InventoryManager.inventoryManager_hasItem(relatedCharacter.inventoryId, relatedItemTemplate.id, 1, IOBool.iotrue) ==
                IOBool.iotrue)
            {
                // Throw only, don't detonate.
                triggerThrowAnimation();
            }

            // The timer is reset on every accepted press, even when the inventory check failed. A
            // press with no dynamite therefore also starts the one-second wait.
            throwTimer = 0;
        }

        // This keeps counting on the same frame a press was accepted, so right after a throw the
        // timer already holds one frame's deltaTime.
        throwTimer += Time.deltaTime;
    }


    private void _throw()
    {
        var lookRay = relatedCharacter.renderCharacter.getLookRay();


        // The origin is taken from the main camera at the horizontal centre and bottom edge of the
        // screen (y = 0), 0.5 units in front of the camera, not from the look ray origin.
        var origin = GameRoot.getMainCamera()
            .ScreenToWorldPoint(new Vector3(Screen.width / 2f, 0, 0.5f));
        origin.y -= 0.2f; // Half further down from the camera to emulate the dynamite being shoot from the hand  


        var characterMovement = relatedCharacter.renderCharacter._getMoveDirection();

        if (characterMovement.y > 0)
            // moving up?
            // Don't allow the dynamite to have any forces of going upwards.
            characterMovement.y = 0;

        // Only downward vertical movement survives the check above. It is scaled by 0.45, while
        // the horizontal components use the 0.55 modifier.
        var movementForce = new Vector3
        {
            x = characterMovement.x * MOVEMENT_FORCE_MODIFIER,
            y = characterMovement.y * 0.45000002f,
            z = characterMovement.z * MOVEMENT_FORCE_MODIFIER
        };


        // Example: looking level while standing still gives a force of direction*10 with y = 0,
        // which the lift below raises to y = 8. Looking straight down gives y = -10 + 8 = -2,
        // which the check below replaces with 1.5.
        var force = lookRay.direction.normalized * FORCE_AMOUNT + movementForce;
        force.y += 8; // overlifting; makes the whole gameplay feel way better


        if (force.y < 0)
            // Make a constant minimum when trys to throw downwards.
            // Becasue if you project your gaze downwards, it's negative
            force.y = 1.5f;


        // Camera pitch is passed as a fixed-point long scaled by 10000, and the cast truncates.
        // For example, 12.34567 degrees becomes 123456.
        var dynamiteHash = DynamiteEntity.spawnDynamiteGOWithMovement
        (
            relatedCharacter,
            relatedItemTemplate,
            origin,
            force,
            (long)(relatedCharacter.renderCharacter.cameraTransform.eulerAngles.x * 10000)
        );
        // The placeholder id is the local username hash plus a generic id from BuildingManager.
        // The spawned dynamite is registered under this id, and the same id is sent in the
        // DynamiteThrowEvent below, which ties the event to this local object.
        dynamiteHash.placeholderId =
            GameRoot.getClientCharacter().usernameHash +
            BuildingManager.client_getGenericPlaceholderId();

        BuildingManager.client_insertGenericPlaceholderToDictionary(dynamiteHash.placeholderId,
            dynamiteHash);

        // Every vector component is sent as a long scaled by 10000, so 3.14159 becomes 31415 and
        // receivers get at most four decimal places.
        GameRoot.addLockstepEvent(new DynamiteThrowEvent
        (
            relatedCharacter.usernameHash,
            (long)(origin.x * 10000),
            (long)(origin.y * 10000),
            (long)(origin.z * 10000),
            (long)(force.x * 10000),
            (long)(force.y * 10000),
            (long)(force.z * 10000),
            relatedItemTemplate.id,
            (long)(relatedCharacter.renderCharacter.cameraTransform.eulerAngles.x * 10000),
            // Save camera pitch to make sure it displays correctly on other clients.
            dynamiteHash.placeholderId
        ));
    }

    public void triggerThrowAnimation()
    {
        // Restarting cancels any throw still running. If that throw is stopped before 0.3 s, its
        // _throw call never happens.
        if (coroutine_animation != null)
            StopCoroutine(coroutine_animation);

        coroutine_animation = StartCoroutine(TriggerThrowCoroutine());
    }

    public void triggerThrowAimation3rdPerson()
    {
        // The handle is not stored, so repeated calls run overlapping coroutines.
        StartCoroutine(TriggerThrowCoroutine3rdPerson());
    }

    private IEnumerator TriggerThrowCoroutine()
    {
        float timer = 0;


        animator.SetTrigger("Throw");

        // Notify other clients that we have thrown our dynamite!
        GameRoot.addLockstepEvent(new Dynamite3rdPersonThrowAnimationEvent(
            GameRoot.getClientCharacter().usernameHash));

        bool throwDone = false;
        bool throwSfxPlayed = false;
        // The sound plays after 0.125 s and the spawn happens after 0.3 s. Each fires once because
        // of its flag, and the loop ends after 1 s of accumulated frame time. At low frame rates
        // both can fire in the same frame.
        while (timer < 1)
        {
            if (timer > 0.25f * 0.5f && !throwSfxPlayed)
            {
                if (audioSource_throw != null)
                    audioSource_throw.PlayOneShot(ResourceDB.resourceLinker.audioClip_dynamiteThrow);

                throwSfxPlayed = true;
            }

            if (timer > 0.6f * 0.5f && !throwDone)
            {
                throwDone = true;
                _throw();
            }

            timer += Time.deltaTime;
            yield return null;
        }

        // The handle is cleared at the natural end of the coroutine; triggerThrowAnimation checks
        // it before calling StopCoroutine.
        coroutine_animation = null;
    }

    private IEnumerator TriggerThrowCoroutine3rdPerson()
    {
        float timer = 0;

        // This is only applied to 3rd person characters,
        // we don't have to do any of the work the lockstep event does.
        animator.SetTrigger("Throw");


        bool throwSfxPlayed = false;
        // Uses the same sound timing as the first-person coroutine, but creates no dynamite and
        // sends no lockstep event.
        while (timer < 1)
        {
            if (timer > 0.25f * 0.5f && !throwSfxPlayed)
            {
                if (audioSource_throw != null)
                    audioSource_throw.PlayOneShot(ResourceDB.resourceLinker.audioClip_dynamiteThrow);

                throwSfxPlayed = true;
            }

            timer += Time.deltaTime;
            yield return null;
        }
    }

    public override void unequip()
    {
        throwTimer = THROW_IDLE_TIME; // Don't wait for other throws when equipping this item.
        base.unequip();
    }


    private void OnDrawGizmos()
    {
        // Draws a 2-unit green line along the look ray. It draws only during play, because it
        // needs relatedCharacter and its render character.
        if (!Application.isPlaying)
            return;


        var lookRay = relatedCharacter.renderCharacter.getLookRay();

        var origin = lookRay.origin;
        var dir = origin + lookRay.direction.normalized * 2;


        Gizmos.color = Color.green;
        Gizmos.DrawLine(origin, dir);
    }
}
