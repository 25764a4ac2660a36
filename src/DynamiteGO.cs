/*
 * Controls a dynamite stick in one of two roles. A thrown placeholder (initThrow) is moved by
 * physics until its first qualifying collision. It then stops, aligns its up axis with the surface
 * normal and, on the thrower's own client, sends a DynamiteLandingEvent with fixed-point
 * coordinates. The placeholder is destroyed one second later, or after 60 seconds if no landing
 * happened. A landed instance (initLanded) is bound to a DynamiteEntity and is kinematic; it
 * creates its explosion effect one frame later, triggerExplosion activates and releases that
 * effect, and OnDestroy removes the effect only if it was never released.
 */
using UnityEngine;
using System.Collections;

public class DynamiteGO : MonoBehaviour, IHasInteractableObjectManager
{
    [SerializeField] GameObject explosionEffectPrefab;
    /// <summary>
    /// Held until triggerExplosion; after that the reference is cleared, so OnDestroy no longer
    /// destroys the effect.
    /// </summary>
    GameObject explosionEffect;

    public Rigidbody rb;

    public InteractableObjectManager _interactableObjectManager;

    public InteractableObjectManager InteractableObjectManager
    {
        get { return _interactableObjectManager; }
    }

    /// <summary>
    /// Ensures that only the first qualifying collision lands the placeholder and sends an event.
    /// </summary>
    bool OnCollisionEnterTriggeredOnce = false;

    [HideInInspector] public Character relatedCharacter;
    [HideInInspector] public DynamiteEntity relatedEntity;
    [HideInInspector] public ItemTemplate relatedItemTemplate;
    bool isThrowPlaceholder = false;

    bool despawnTriggered = false;
    float lifecycleTimer = 0;
    float despawnTimer = 0;

    /// <summary>
    /// Camera pitch at throw time, stored as an integer scaled by 10000.
    /// </summary>
    [HideInInspector] public long fpm_onThrowCharacterCameraEulerAngleX;

    [HideInInspector] public ulong placeholderId;

    // @performance: Keeping two Vector3 allocations here
    Vector3 cn;
    /// <summary>
    /// Contact normal and point kept in fields and overwritten on landing.
    /// </summary>
    Vector3 cp;

    public void initThrow(Character relatedCharacter, ItemTemplate itemTemplate, long fpm_onThrowCharacterCameraEulerAngleX)
    {
        this.relatedCharacter = relatedCharacter;
        this.relatedItemTemplate = itemTemplate;
        this.fpm_onThrowCharacterCameraEulerAngleX = fpm_onThrowCharacterCameraEulerAngleX;
        relatedEntity = null;
        isThrowPlaceholder = true;

        // Non-kinematic, so physics drives the thrown placeholder until it collides.
        rb.isKinematic = false;

        _interactableObjectManager.initDynamiteGO_throw(relatedCharacter, itemTemplate, this);
    }

    public void initLanded(DynamiteEntity relatedEntity, Character relatedCharacter, ItemTemplate itemTemplate)
    {
        this.relatedCharacter = relatedCharacter;
        this.relatedItemTemplate = itemTemplate;
        this.relatedEntity = relatedEntity;
        isThrowPlaceholder = false;

        rb.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
        // Landed dynamite is placed by the entity data and must not be moved by physics.
        rb.isKinematic = true;

        _interactableObjectManager.initDynamiteGO_landed(relatedCharacter, itemTemplate, relatedEntity.id, this);

        StartCoroutine(PrepareEffect());
    }

    IEnumerator PrepareEffect()
    {
        // Wait a frame so that chunk manager and terrain mesh renderer etc. are properly instantiated
        yield return null;

        InstantiateDisabledEffectIfNecessary();
    }
    /// <summary>
    /// Calling this again does nothing while an effect instance is still held, so there is at most
    /// one unreleased effect per dynamite.
    /// </summary>
    void InstantiateDisabledEffectIfNecessary()
    {
        if (explosionEffect != null)
            return;

        explosionEffect = Instantiate(explosionEffectPrefab, transform.position, Quaternion.identity);
    }

    void Update()
    {
        // Only thrown placeholders run the lifecycle and despawn timers; landed instances live
        // until destroyed externally.
        if (!isThrowPlaceholder)
            return;

        lifecycleTimer += Time.deltaTime;

        // 60 second lifecycle (in case collision was somehow not triggered)
        if (lifecycleTimer >= 60)
        {
            Destroy(gameObject);
            return;
        }


        if (despawnTriggered)
        {
            despawnTimer += Time.deltaTime;

            if (despawnTimer >= 1)
            {
                Destroy(gameObject);
                return;
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Landed instances ignore all collisions.
        if(relatedEntity != null)
        {
            return;
        }
        // Ignores collisions in the first 0.01 s when the stored pitch, for example 800000 / 10000
        // = 80, lies above 77 and at most 85.
        if (fpm_onThrowCharacterCameraEulerAngleX / 10000f > 77 && fpm_onThrowCharacterCameraEulerAngleX / 10000f <= 85 && lifecycleTimer <= 0.01f)
        {
            return;
        }
        if (OnCollisionEnterTriggeredOnce)
            return;

        OnCollisionEnterTriggeredOnce = true;

        rb.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
        // A VelocityChange of minus the current velocity zeroes the motion before the body becomes
        // kinematic.
        rb.AddForce(-rb.velocity, ForceMode.VelocityChange);
        rb.isKinematic = true;

        // Only the first contact point is used.
        cn = collision.contacts[0].normal;
        cp = collision.contacts[0].point;

        transform.position = cp;
        transform.LookAt(cp + cn);
        // LookAt points forward along the surface normal, and the extra 90° turn about X rotates
        // the local up axis onto that normal.
        transform.localRotation *= Quaternion.Euler(90, 0, 0);

        Character clientCharacter = GameRoot.getClientCharacter();
        // Only the thrower's own client sends the landing event and plays the sound, so the
        // landing is not reported once per peer.
        if (clientCharacter != null && relatedCharacter.usernameHash == clientCharacter.usernameHash)
        {
            GameRoot.addLockstepEvent(new DynamiteLandingEvent(
                relatedCharacter.usernameHash,
                relatedItemTemplate.id,
                (long)(transform.position.x * 10000),
                (long)(transform.position.y * 10000),
                (long)(transform.position.z * 10000),
                transform.rotation.x,
                transform.rotation.y,
                transform.rotation.z,
                transform.rotation.w,
                placeholderId));
            

            AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_dynamiteLand, transform.position, 1.0f, 8.0f);
        }

        // Every client despawns its placeholder one second after landing, whether or not it sent
        // the event.
        despawnTriggered = true;
    }

    public void triggerExplosion()
    {
        InstantiateDisabledEffectIfNecessary();
        explosionEffect.SetActive(true);

        // Removing the reference here,
        // so that another explosion instantiates its own effect
        explosionEffect = null;
    }

    // Stop even the explosion effect, if it is still ongoing
    private void OnDestroy()
    {
        if (explosionEffect != null)
            Destroy(explosionEffect);
    }

    public void destroy()
    {
        // A placeholderId of 0 means no generic placeholder was registered, so none is removed.
        if (placeholderId != 0)
            BuildingManager.client_removeGenericPlaceholderFromDictionary(placeholderId);
        Destroy(gameObject);
    }

    void OnDrawGizmos()
    {
        // Only landed instances draw the gizmo, showing their surface-aligned up axis.
        if (isThrowPlaceholder)
            return;

        // show a ray to look where the dynamite is supposed to be
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + transform.up);
    }
}
