/*
 * Drives one character's visible body in the world. It builds the rig and moves it with a
 * CharacterController from InputProxy key state, then passes the resulting blend values, flags and
 * layer weights to the Animator. init must run before anything else: it allocates the raycast
 * buffers and picks the rig. It also splits the work between the locally controlled character
 * (camera parented here, mouse look, 2D audio) and remote ones (fakeCam, position correction
 * through processPositionUpdate, a mirrored build-mode preview). Update runs its steps in a fixed
 * order: swim detection, handheld and tablet props, speed choice, horizontal motion and air
 * control, jumping and auto-climb, gravity, ladder and platform forces, the Move call, slope
 * snapping, landing, look rotation, sounds and the animator upload. FixedUpdate counts down ladder
 * and platform contact and pushes the capsule out of solid terrain. The camera-ray queries share
 * one hit buffer, so each result must be used before the next query runs.
 */
using System;
using UnityEngine;
using Rewired;
using TMPro;
using RENMETIX.Profiling;
using System.Collections;
using System.Collections.Generic;

public class RenderCharacter : MonoBehaviour
{
    /// <summary>
    /// Placeholder shown for a remote player's build-mode preview; processBuildModePreviewUpdate
    /// writes its orientation-change time and buildModePreviewRenderUpdate positions and tints it.
    /// </summary>
    BuildingModeHelpers.BuildingPlaceholderInstance buildingModePreviewPlaceholderInstance = new BuildingModeHelpers.BuildingPlaceholderInstance();
    /// <summary>
    /// Working data for the remote drag-mode preview; init prepares it in init, and each
    /// processBuildModePreviewUpdate replaces its syncData before buildModePreviewRenderUpdate runs
    /// the drag logic on it.
    /// </summary>
    BuildingModeHelpers.DragModeWorkingData buildModePreviewDragModeWorkingData = new BuildingModeHelpers.DragModeWorkingData();

    /// <summary>
    /// Pitch limits in degrees, applied to cameraTargetRot by ClampRotationAroundXAxis and used to
    /// normalise the head pitch when steering vertically while swimming.
    /// </summary>
    private const float minCameraXRotation = -89.5f;
    private const float maxCameraXRotation = 89.5f;

    /// <summary>
    /// Rig prefab used whenever the chosen skin has no model_thirdPersonOverride.
    /// </summary>
    public RenderCharacterRig defaultRenderCharacterRigTemplate;
    /// <summary>
    /// Live rig instance under this transform. SetCharacterSkinTemplate replaces it, and the
    /// renderCharacterAnimator and animator properties read through it, so those properties cannot
    /// be used before init has built a rig.
    /// </summary>
    [NonSerialized]
    public RenderCharacterRig renderCharacterRig;

    public CharacterController controller;
    public InputProxy inputProxy;
    public PlayerInputListener inputListener;
    public TextMeshPro uiTextMeshPro_username;
    public AudioSource audioSource_footsteps;
    public AudioSource audioSource_foley;
    public AudioSource audioSource_jump;
    public AudioSource audioSource_waterSplash;
    public MovementSoundPack genericMovementSoundPack;
    public MovementSoundPack movementSoundPack_worldDecor;
    public HeadLamp headLamp;
    public AudioSource audioSource_flashlight;
    public Transform tabletAimConstraint;
    public Transform drillAimConstraint;
    public Transform fakeCam;
    public UnityEngine.GameObject drillPrefab;
    public UnityEngine.GameObject tabletPrefab;
    public CharacterJetpack characterJetpack;
    public SkinGroupTemplate playerSkinGroup;
    /// <summary>
    /// Look sensitivities; refreshMouseSensitivity overwrites these for the client-controlled
    /// character, and the defaults only apply until then.
    /// </summary>
    float mouseXSensitivity = 2f;
    float mouseYSensitivity = 2f;
    /// <summary>
    /// Local offset placed on both aim constraints in init, 1.5 units forward of their parent.
    /// </summary>
    Vector3 aimConstraintOffset = new Vector3(0, 0, 1.5f);
    /// <summary>
    /// Camera position relative to the character root, shared by all instances; init puts the main
    /// camera there for the local player and fakeCam there for remote ones.
    /// </summary>
    public static Vector3 localCamPos = new Vector3(0, 1.7f, 0.1f);
    
    /// <summary>
    /// Velocity in units per second that persists between frames. The y component builds up gravity
    /// and jump impulses across frames, while x and z are rewritten or nudged each Update before
    /// being handed to controller.Move.
    /// </summary>
    Vector3 moveDirection = Vector3.zero;

    /// <summary>
    /// SPEED_SPRINTING also acts as the sprint threshold: the animation doubling, the jetpack
    /// multiplier and the sprint auto-climb all compare the chosen speed against it.
    /// </summary>
    public const float SPEED_WALKING = 6f;
    public const float SPEED_SPRINTING = 10f;
    /// <summary>
    /// Horizontal speed above which air control starts fading out the perpendicular input axis.
    /// </summary>
    private const float SPEED_CAP = 10f;
    /// <summary>
    /// Airborne horizontal control: scaled by 0.15 to form inertiaControl, and also the horizontal
    /// velocity below which input along the current direction may still add speed.
    /// </summary>
    private const float SPEED_AIR_CONTROL = 3f;
    private const float SPEED_FOCUS = 3f;
    /// <summary>
    /// Upward velocity set by a normal jump.
    /// </summary>
    private const float SPEED_JUMP = 8f;
    /// <summary>
    /// Multiplier on vertical velocity while climbing a ladder.
    /// </summary>
    private const float LADDER_SPEED_MODIFIER = 0.5f;
    /// <summary>
    /// Units per second squared removed from moveDirection.y each frame under default gravity.
    /// </summary>
    private const float gravity = 20f;

    /// <summary>
    /// Swim modifiers are blended in by swimStateAlpha. Gravity modifiers scale the whole vertical
    /// velocity each frame, crouching uses the larger one to sink faster, and the movement modifier
    /// scales horizontal velocity.
    /// </summary>
    private const float swimGravityModifier = 0.625f;
    private const float swimCrouchGravityModifier = 0.9f;
    private const float swimMovementModifier = 0.6f;

    /// <summary>
    /// Horizontal speed kept while airborne; set from the speed at the moment of a jump, auto-climb
    /// or external jump force.
    /// </summary>
    float speedAtJump = SPEED_WALKING;

    /// <summary>
    /// Seconds of frozen movement left after disableMovementForXSeconds; Update only counts it down
    /// while disableMovementUntilChunkTransitionDone is set.
    /// </summary>
    float disableMovementTimer = -1f;

    /// <summary>
    /// Starts as Color.clear so the first SetCharacterTint with any other colour passes the change
    /// check and tints the renderers.
    /// </summary>
    Color currentTint = Color.clear;

    private const float transitionTime = 4f;

    /// <summary>
    /// Grounded state at the end of the previous Update, used to detect landing and to reset the
    /// jump gravity type.
    /// </summary>
    bool previouslyGrounded = true;
    
    /// <summary>
    /// Smoothed animation input that moves toward the raw input at a limited rate so blend-tree
    /// changes are not instant.
    /// </summary>
    Vector3 animationVectorInterpolation = Vector3.zero;

    /// <summary>
    /// Playback multiplier for the turn-in-place animation, between 1 and 4, derived from the last
    /// horizontal look delta.
    /// </summary>
    float rotateMultiplier = 1f;

    /// <summary>
    /// Seconds over which swim effects blend in after entering or leaving liquid; isDiving is also
    /// true only inside this window.
    /// </summary>
    float swimStateRampTime = 0.7f;

    protected enum eJumpType {INVALID, FULL_JUMP, HALF_JUMP};
    private const float climbSpeed_normal = 9f;
    /// <summary>
    /// Upward speeds for the half-height auto-climb; the full-height climb uses literals 9 and 10.
    /// </summary>
    private const float climbSpeed_normal_halfJump = 5.5f;
    /// <summary>
    /// Per-second gravity used after an auto-climb instead of the default 20, capped at 3.5 per
    /// frame in Update.
    /// </summary>
    private const float climbGravity_normal = 35f;
    private const float climbTriggerDistance_normal = 0.6f;
    private const float climbSpeed_sprint = 10f;
    private const float climbSpeed_sprint_halfJump = 6.5f;
    private const float climbGravity_sprint = 45f;
    private const float climbTriggerDistance_sprint = 1f;
    /// <summary>
    /// Chooses the gravity branch in Update. DEFAULT uses the constant gravity; CLIMB and
    /// SPRINT_CLIMB use the climb gravities and are reset to DEFAULT after a grounded frame, a
    /// normal jump or a jetpack thrust.
    /// </summary>
    private enum eJumpGravityType {DEFAULT, CLIMB, SPRINT_CLIMB};

    /// <summary>
    /// Also added to the rounded Y when autoFixCollision picks its search origin, lifting the
    /// capsule just off the voxel floor.
    /// </summary>
    const float WORLD_POSITION_UPDATE_AUTO_ALIGN_DELTA_MAX = 0.05f;
    /// <summary>
    /// Velocity added per axis by positionDeltaAutoAlign while a remote character is off its
    /// reported position.
    /// </summary>
    const float WORLD_POSITION_UPDATE_AUTO_ALIGN_SPEED = 0.15f;
    /// <summary>
    /// Authoritative position minus local position, written by processPositionUpdate and worked
    /// down by positionDeltaAutoAlign.
    /// </summary>
    Vector3 positionDelta = Vector3.zero;

    public const float INTERACTIBLE_OBJECT_RAYCAST_DISTANCE = 2f;
    /// <summary>
    /// Tag passed to ColorUtilities.TintRendererList when tinting the body and the tablet.
    /// </summary>
    public const string PLAYER_COLOR_TINT_TAG = "PLAYER_COLOR_TINT";

    /// <summary>
    /// Speeds used instead of the walk and sprint constants when debug commands are enabled; set
    /// through _dbgSetMovementSpeed.
    /// </summary>
    float _dbg_walkSpeed = SPEED_WALKING;
    float _dbg_sprintSpeed = SPEED_SPRINTING;

    SkinTemplate characterSkin;
    HandheldGameObject rightHandPrefab;

    /// <summary>
    /// Only assigned for the client-controlled character; LateUpdate dereferences it on that path.
    /// </summary>
    GameCamera gameCamera;
    CharacterTemplate characterTemplate;
    RenderCharacterRig currentRenderCharacterRigTemplate;

    /// <summary>
    /// Both properties read through renderCharacterRig, which SetCharacterSkinTemplate may destroy
    /// and recreate, so callers should not cache the result across skin changes.
    /// </summary>
    public RenderCharacterAnimator renderCharacterAnimator
    {
        get
        {
            return renderCharacterRig.renderCharacterAnimator;
        }
    }
    public Animator animator
    {
        get
        {
            return renderCharacterRig.renderCharacterAnimator.animator;
        }
    }
    public bool isOrbitCamera { get; set; } //used for character when hovering over screens, false by default to actually take input

    ////////////
    //main comp
    [HideInInspector]
    public Character relatedCharacter;
    /// <summary>
    /// True for the locally controlled character. It decides camera ownership, audio
    /// spatialisation, object layers, and whether remote position correction and the build preview
    /// run.
    /// </summary>
    [HideInInspector]
    public bool isClientControlled;

    /// <summary>
    /// Null for remote characters; getLookRay and setOnLadderDescentVolume fall back to this
    /// transform or fakeCam, but the raycast query methods use it directly.
    /// </summary>
    [HideInInspector]
    public Transform cameraTransform;
    /// <summary>
    /// Accumulated yaw for the body and pitch for the camera. updateRotation multiplies each
    /// frame's delta into them and writes them back to the transforms.
    /// </summary>
    public Quaternion characterTargetRot;
    public Quaternion cameraTargetRot;

    /// <summary>
    /// Tablet prop created under the left elbow while the equipment mode is nonzero and destroyed
    /// when it returns to zero.
    /// </summary>
    UnityEngine.GameObject tablet;
    HandheldTablet3rdPerson tablet3rdPersonController;

    /// <summary>
    /// Mode last sent to the tablet controller; reset to 0 when the tablet is created so the first
    /// nonzero mode is always applied.
    /// </summary>
    int lastSetTabletEquipmentMode = 0;

    Rewired.Player rewiredPlayer;

    /// <summary>
    /// While set, Update returns early until the timer has run out and ChunkManager reports no
    /// render chunk transition.
    /// </summary>
    bool disableMovementUntilChunkTransitionDone = false;

    /// <summary>
    /// Sent to the animator: true only when airborne with zero or negative vertical velocity.
    /// </summary>
    bool isFalling = false;
    eJumpGravityType lastJumpGravityType = eJumpGravityType.DEFAULT;
    /// <summary>
    /// Time of the last normal, climb or external jump; ladder and platform forces wait 0.25 s
    /// after it.
    /// </summary>
    float lastJumpTime;
    /// <summary>
    /// Time of the last normal jump, passed to the jetpack handler.
    /// </summary>
    float lastDefaultJumpTime;
    /// <summary>
    /// Set by setExternalJumpForce so the next Update counts as a jump and skips handleJumping for
    /// that frame.
    /// </summary>
    bool externalJumpTriggered = false;

    private bool isSwimmingInternal = false;

    public bool isSwimming
    {
        get
        {
            return isSwimmingInternal;
        }
        set
        {
            isSwimmingInternal = value;
        }
    }
    /// <summary>
    /// Animation layer weights in 0 to 1. Each moves 5 per second, so a full fade in or out takes
    /// 0.2 s.
    /// </summary>
    private float miningStateWeight = 0f;
    private float tabletStateWeight = 0f;
    private float detonatorStateWeight = 0f;
    private float explosivesStateWeight = 0f;

    /// <summary>
    /// Seconds spent grounded or floating in liquid. A normal jump needs 0.15 and auto-climb needs
    /// 0.05; landing resets it to 0, or to 0.05 when there is movement input.
    /// </summary>
    private float groundedTime = 0f;

    /// <summary>
    /// True for the first swimStateRampTime seconds after the swim state changed, while still
    /// swimming. Leaving liquid also stamps swimStateChangeTime, which matters only for the next
    /// entry.
    /// </summary>
    public bool isDiving
    {
        get
        {
            return isSwimming && (Time.time - swimStateChangeTime) < swimStateRampTime;
        }
    }

    public GameCamera LocalGameCamera
    {
        get
        {
            return gameCamera;
        }
    }

    /// <summary>
    /// Turn-in-place flags, recomputed each Update and sent to the animator.
    /// </summary>
    bool rotateLeft = false;
    bool rotateRight = false;

    /// <summary>
    /// Smoothed input sent to the animator's Horizontal and Vertical floats; each ranges from -2 to
    /// 2, with sprint doubling the value.
    /// </summary>
    private float blendTreeHorizontal = 0f;
    private float blendTreeVertical = 0f;
    private bool isMouseDown = false;
    private bool isMining = false;
    private bool shakeRightArm = false;

    /// <summary>
    /// When set from outside, Update returns after the swim and equipment checks are skipped, so
    /// the character neither moves nor animates through this component.
    /// </summary>
    public bool movementDisabledBecauseOfDistance;
    [NonSerialized]
    public float lastDecorationEventTime;
    [NonSerialized]
    public Vector3 lastDecorationEventPosition;

    public Color getCurrentTint()
    {
        return currentTint;
    }

    public SkinTemplate GetCurrentCharacterSkin()
    {
        return characterSkin;
    }

    /// <summary>
    /// Seconds since the last world position update from the local player; reset at 1 or more.
    /// </summary>
    float timer_worldPositionUpdate = 0f;

    /// <summary>
    /// Liquid amount sampled 0.75 above the feet; any positive amount counts as swimming.
    /// </summary>
    private float swimmingLiquidDensisty = 0f;
    private float swimStateChangeTime = 0;
    /// <summary>
    /// Derives both axes from one setting divided by 10; a look_sense of 20 gives a sensitivity of
    /// 2.
    /// </summary>
    public void refreshMouseSensitivity()
    {
        mouseXSensitivity = GlobalStateManager.getSettingsData().look_sense / 10f;
        mouseYSensitivity = GlobalStateManager.getSettingsData().look_sense / 10f;
    }

    /// <summary>
    /// Must run once before Update. mainCamera is required when isClientControlled is true, because
    /// it is dereferenced without a null check.
    /// </summary>
    public void init(Character relatedCharacter, CharacterTemplate template, bool isClientControlled, Camera mainCamera = null)
    {
        this.isClientControlled = isClientControlled;
        this.relatedCharacter = relatedCharacter;
        characterTemplate = template;

        // Picks the rig from playerSkinGroup. refreshCharacterSkin at the end of init may swap it
        // again when the base skin group resolves to a different rig template.
        RenderCharacterRig useRenderCharacterRigTemplate = defaultRenderCharacterRigTemplate;
        SkinTemplate playerSkinTemplate = relatedCharacter.getSkinTemplateForSkinGroup(playerSkinGroup);
        if (playerSkinTemplate && playerSkinTemplate.model_thirdPersonOverride != null)
        {
            useRenderCharacterRigTemplate = playerSkinTemplate.model_thirdPersonOverride.GetComponent<RenderCharacterRig>();
        }
        this.SetCharacterSkinTemplate(useRenderCharacterRigTemplate);

        // Reusable hit buffers of 32 entries; the NonAlloc queries fill at most that many hits and
        // drop the rest.
        hitinfo_demolition = new RaycastHit[32];
        hitinfo_generic = new RaycastHit[32];
        hitinfo_edgeFall = new RaycastHit[32];
        hitinfo_slopes = new RaycastHit[32];
        raycastHits_autoClimb = new RaycastHit[32];
        raycastHits_inertia = new RaycastHit[32];
        overlapCapsuleResults = new Collider[32];

        // Only the origin changes later; Update moves it to the feet before each downward slope
        // probe.
        slopeRay = new Ray(Vector3.zero, Vector3.down);

        // Prepares the drag-mode working data so buildModePreviewRenderUpdate can clean up and
        // refill it later.
        this.buildModePreviewDragModeWorkingData.init();


        if (isClientControlled)
        {
            refreshMouseSensitivity();
        }

        this.uiTextMeshPro_username.text = relatedCharacter.username;
        if (isClientControlled)
        {
            // The main camera becomes a child at head height with no rotation. Mouse look then
            // turns the body for yaw and only this camera for pitch.
            mainCamera.transform.SetParent(this.transform, false);
            mainCamera.transform.localPosition = localCamPos;
            mainCamera.transform.localRotation = Quaternion.identity;
            cameraTransform = mainCamera.transform;
            cameraTargetRot = cameraTransform.localRotation;

            inputListener.enabled = true;

            // The local player does not see their own name label.
            uiTextMeshPro_username.transform.gameObject.SetActive(false);

            // Parenting the head lamp to the camera makes it follow the look pitch; remote
            // characters use fakeCam for the same purpose.
            this.headLamp.transform.SetParent(mainCamera.transform, true);
            this.headLamp.transform.localPosition = new Vector3(0f, 0f, 0.1f);
            rewiredPlayer = GlobalStateManager.getRewiredPlayer0();

            drillAimConstraint.transform.localPosition = aimConstraintOffset;
            tabletAimConstraint.transform.localPosition = aimConstraintOffset;

            // The GameCamera lookup can fail; LateUpdate still dereferences gameCamera for the
            // local player unless isOrbitCamera is set.
            gameCamera = mainCamera.GetComponent<GameCamera>();
            if (gameCamera)
                gameCamera.SetRenderCharacter(this);

            // A spatialBlend of 0 plays the player's own sounds in 2D; remote characters below use
            // 1 so their sounds are positioned in 3D.
            this.audioSource_foley.spatialBlend = 0f;
            this.audioSource_footsteps.spatialBlend = 0f;
            this.audioSource_jump.spatialBlend = 0f;
            this.audioSource_flashlight.spatialBlend = 0f;
            this.characterJetpack.jetpackAudioEmitter.spatialBlend = 0f;
            this.audioSource_waterSplash.spatialBlend = 0f;
        }
        else
        {
            inputListener.enabled = false;

            // Remote characters get no real camera, so fakeCam stands in as the head transform for
            // the lamp.
            fakeCam.localPosition = localCamPos;
            this.headLamp.transform.SetParent(fakeCam.transform, true);
            this.headLamp.transform.localPosition = new Vector3(0f, 0f, 0.1f);
            drillAimConstraint.transform.localPosition = aimConstraintOffset;
            tabletAimConstraint.transform.localPosition = aimConstraintOffset;

            this.name = "Character (connected)";
            // Spawns a waypoint marker that tracks this remote character.
            Instantiate<GameObject>(ResourceDB.ui_playerMarker, GameRoot.getPlayerWaypointCointainer().transform).GetComponent<PlayerMarker>().init(this);

            this.audioSource_foley.spatialBlend = 1f;
            this.audioSource_footsteps.spatialBlend = 1f;
            this.audioSource_jump.spatialBlend = 1f;
            this.audioSource_flashlight.spatialBlend = 1f;
            this.characterJetpack.jetpackAudioEmitter.spatialBlend = 1f;
            this.audioSource_waterSplash.spatialBlend = 1f;
        }

        // Seeds yaw accumulation from the spawn rotation so the first updateRotation does not snap
        // the body.
        characterTargetRot = this.transform.rotation;

        // The local player reads the lamp state from clientData and remote ones from saveSyncData.
        headLamp.setHeadLamp(this.isClientControlled ? relatedCharacter.clientData.spotlightEnabled : relatedCharacter.saveSyncData.spotlightEnabled);

        this.characterJetpack.relatedCharacter = relatedCharacter;

        this.refreshCharacterSkin();
    }

    /// <summary>
    /// Resolves the base character skin group. It rebuilds the rig only if the template changed,
    /// then reapplies the tint. For the local player it also stores the result in PlayerPrefs for
    /// the menu preview.
    /// </summary>
    public void refreshCharacterSkin()
    {
        if (relatedCharacter == null)
        {
            Debug.LogError("RenderCharacter.refreshCharacterSkin called while relatedCharacter is still null!");
            return;
        }

        string skinGroupToRender = "_base_skin_group_character";

        SkinTemplate skinTemplateToUse = relatedCharacter.getSkinTemplateForSkinGroup(ItemTemplateManager.getSkinGroupTemplate(skinGroupToRender));
        characterSkin = skinTemplateToUse;

        RenderCharacterRig useRenderCharacterRigTemplate = defaultRenderCharacterRigTemplate;
        if (skinTemplateToUse && skinTemplateToUse.model_thirdPersonOverride != null)
        {
            useRenderCharacterRigTemplate = skinTemplateToUse.model_thirdPersonOverride.GetComponent<RenderCharacterRig>();
        }
        // Skipping the rebuild when the template is unchanged keeps the existing rig instance and
        // its attachments.
        if (useRenderCharacterRigTemplate != null && useRenderCharacterRigTemplate != currentRenderCharacterRigTemplate)
        {
            this.SetCharacterSkinTemplate(useRenderCharacterRigTemplate);
        }


        // SetCharacterTint only retints renderers when the colour differs from the current one,
        // but it refreshes held items on every call.
        Color tintToApply = relatedCharacter.getColorTintForSkinTemplate(skinTemplateToUse);
        SetCharacterTint(tintToApply);

        if (isClientControlled)
        {
            PlayerPrefs.SetString(MainMenuSkinPreview.PREF_KEY_SKIN_GROUP_IDENTIFIER, skinGroupToRender);
            // An empty identifier is stored when no skin template resolves.
            PlayerPrefs.SetString(MainMenuSkinPreview.PREF_KEY_SKIN_TEMPLATE_IDENTIFIER, skinTemplateToUse ? skinTemplateToUse.identifier : "");
            // Stored as an RGBA hex string so the menu can parse it back with ColorUtility.
            var colorHTML = ColorUtility.ToHtmlStringRGBA(tintToApply);
            PlayerPrefs.SetString(MainMenuSkinPreview.PREF_KEY_SKIN_TINT_COLOR, colorHTML);
            PlayerPrefs.SetInt(MainMenuSkinPreview.PREF_KEY_SKIN_TINT_INDEX, (int)relatedCharacter.getColorVariantForSkinTemplate(skinTemplateToUse));
        }
    }

    /// <summary>
    /// Last position where the capsule overlapped no terrain or buildable object; autoFixCollision
    /// searches outward from it when the capsule is found inside geometry.
    /// </summary>
    Vector3 lastNonCollissionPos = Vector3.zero;

    /// <summary>
    /// Lets teleporting code reset the recovery anchor so a later overlap does not pull the
    /// character back to the old spot.
    /// </summary>
    public void forceUpdateLastNonCollisionPos()
    {
        lastNonCollissionPos = transform.position;
    }

    /// <summary>
    /// If the capsule currently overlaps terrain or buildable objects, moves it to the nearest free
    /// spot around the last clear position. Otherwise it records the current position as clear.
    /// Both the voxel grid and physics must agree a spot is free before it is used.
    /// </summary>
    void autoFixCollision()
    {
        int layermask_A = GlobalStaticCache.s_LayerMask_Terrain | GlobalStaticCache.s_LayerMask_BuildableObjectFullSize | GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize;

        float radius = this.controller.radius;
        // The test capsule is shrunk by 1.1 times the skin width so merely touching a surface does
        // not count as a collision.
        float margin = this.controller.skinWidth * 1.1f;

        // Capsule sphere centres relative to the feet: one radius up and one radius below the top.
        Vector3 start = new Vector3(0f, radius, 0);
        Vector3 end = new Vector3(0f, this.controller.height - radius, 0);

        if (!Physics.CheckCapsule(this.transform.position + start, this.transform.position + end, radius - margin, layermask_A, QueryTriggerInteraction.Ignore))
        {
            this.lastNonCollissionPos = this.transform.position;
            return;
        }

        // Snaps to the centre of the last clear voxel column. For example, (3.7, 10.4, -2.2)
        // becomes x 3.5, y 10 + 0.05 = 10.05 and z -3 + 0.5 = -2.5.
        Vector3 targetPos = new Vector3();
        targetPos.x = Mathf.FloorToInt(lastNonCollissionPos.x) + 0.5f;
        targetPos.y = Mathf.RoundToInt(lastNonCollissionPos.y) + WORLD_POSITION_UPDATE_AUTO_ALIGN_DELTA_MAX;
        targetPos.z = Mathf.FloorToInt(lastNonCollissionPos.z) + 0.5f;

        // Searches distances 1 to 25 in the order up, +x, -x, +z, -z at each distance, so an
        // upward escape wins over a sideways one at the same distance.
        for (int i = 1; i <= 25; i++)
        {
            Vector3 offset = new Vector3(0f, i, 0);
            // The voxel test runs first; the physics capsule is only checked when both voxels at
            // the target report empty.
            if (autoFixCollision_validateVoxelsEmpty(targetPos, offset))
            {
                if (!Physics.CheckCapsule(targetPos + start + offset, targetPos + end + offset, radius - margin, layermask_A, QueryTriggerInteraction.Ignore))
                {
                    this.transform.position = targetPos + offset;
                    return;
                }
            }
            offset = new Vector3(i, 0f, 0);
            if (autoFixCollision_validateVoxelsEmpty(targetPos, offset))
            {
                if (!Physics.CheckCapsule(targetPos + start + offset, targetPos + end + offset, radius - margin, layermask_A, QueryTriggerInteraction.Ignore))
                {
                    this.transform.position = targetPos + offset;
                    return;
                }
            }
            offset = new Vector3(i * -1, 0f, 0);
            if (autoFixCollision_validateVoxelsEmpty(targetPos, offset))
            {
                if (!Physics.CheckCapsule(targetPos + start + offset, targetPos + end + offset, radius - margin, layermask_A, QueryTriggerInteraction.Ignore))
                {
                    this.transform.position = targetPos + offset;
                    return;
                }
            }
            offset = new Vector3(0f, 0f, i);
            if (autoFixCollision_validateVoxelsEmpty(targetPos, offset))
            {
                if (!Physics.CheckCapsule(targetPos + start + offset, targetPos + end + offset, radius - margin, layermask_A, QueryTriggerInteraction.Ignore))
                {
                    this.transform.position = targetPos + offset;
                    return;
                }
            }
            offset = new Vector3(0f, 0f, i * -1);
            if (autoFixCollision_validateVoxelsEmpty(targetPos, offset))
            {
                if (!Physics.CheckCapsule(targetPos + start + offset, targetPos + end + offset, radius - margin, layermask_A, QueryTriggerInteraction.Ignore))
                {
                    this.transform.position = targetPos + offset;
                    return;
                }
            }
        }

        // When nothing within 25 voxels is free, drops the character in the same column at 257,
        // above the height that checkIfBlockIsEmpty already treats as empty.
        this.transform.position = new Vector3(targetPos.x, 257f, targetPos.z);
    }

    /// <summary>
    /// Replaces the rig with a new instance of the given template and tells the rig who owns it.
    /// Unity's Destroy is deferred, so the old rig still exists until the end of the frame.
    /// </summary>
    public void SetCharacterSkinTemplate(RenderCharacterRig render_character_rig_template)
    {
        currentRenderCharacterRigTemplate = render_character_rig_template;
        if (renderCharacterRig)
        {
            Destroy(renderCharacterRig.gameObject);
        }
        renderCharacterRig = Instantiate<RenderCharacterRig>(render_character_rig_template, this.transform);
        renderCharacterRig.name = render_character_rig_template.name;
        renderCharacterRig.setRenderCharacter(this);

        // The local player's rig goes on the client-character layer and remote rigs on the
        // character layer, recursively through all children.
        if (isClientControlled)
        {
            renderCharacterRig.gameObject.layer = GlobalStaticCache.s_Layer_ClientCharacter;
            renderCharacterRig.gameObject.iterateChildren(setLayerToClientCharacter, true);
        }
        else
        {
            renderCharacterRig.gameObject.layer = GlobalStaticCache.s_Layer_Character;
            renderCharacterRig.gameObject.iterateChildren(setLayerToCharacter, true);
        }
    }

    RaycastHit[] hitinfo_demolition;
    RaycastHit[] hitinfo_edgeFall;
    RaycastHit[] hitinfo_slopes;
    RaycastHit[] raycastHits_autoClimb;
    /// <summary>
    /// Filled by getMovementSoundPackBasedOnPosition; unlike the other buffers it is allocated with
    /// the field rather than in init.
    /// </summary>
    RaycastHit[] raycastHits_movementSoundPack = new RaycastHit[32];
    RaycastHit[] raycastHits_inertia;
    /// <summary>
    /// Used only by the auto-climb headroom check.
    /// </summary>
    Collider[] overlapCapsuleResults;
    Ray slopeRay;
    /// <summary>
    /// Alternated every Update to switch the controller step offset between two values.
    /// </summary>
    bool stepOffsetToggle = false;
    Vector3 _dbg_moveDirection = Vector3.zero;
    Vector3 _dbg_sphereCastDirectionAutoClimb = Vector3.zero;

    /// <summary>
    /// Treats everything below y 0 as solid and everything at 256 or above as empty; only the range
    /// between is looked up in the chunks.
    /// </summary>
    static IOBool checkIfBlockIsEmpty(Vector3Int v)
    {
        if(v.y < 0)
        {
            return IOBool.iofalse;
        }
        else if(v.y >= 256)
        {
            return IOBool.iotrue;
        }
        else
        {
            return ChunkManager.chunks_checkBlockEmpty(v.x, v.y, v.z, IOBool.iotrue, IOBool.iotrue);
        }
    }

    /// <summary>
    /// A spot counts as free only when the voxel at it and the one above are both empty, giving
    /// room for a two-voxel-tall character. X and z are floored and y is rounded; for example,
    /// (3.5, 10.05, -2.5) with offset (0, 1, 0) checks (3, 11, -3) and (3, 12, -3).
    /// </summary>
    static bool autoFixCollision_validateVoxelsEmpty(Vector3 centeredPosition, Vector3 offset)
    {
        Vector3Int lowerVoxel = Vector3Int.one;
        lowerVoxel.x = Mathf.FloorToInt((centeredPosition + offset).x);
        lowerVoxel.y = Mathf.RoundToInt((centeredPosition + offset).y);
        lowerVoxel.z = Mathf.FloorToInt((centeredPosition + offset).z);

        Vector3Int upperVoxel = Vector3Int.one;
        upperVoxel.x = Mathf.FloorToInt((centeredPosition + offset + new Vector3(0f, 1f, 0f)).x);
        upperVoxel.y = Mathf.RoundToInt((centeredPosition + offset + new Vector3(0f, 1f, 0f)).y);
        upperVoxel.z = Mathf.FloorToInt((centeredPosition + offset + new Vector3(0f, 1f, 0f)).z);

        IOBool pos0empty = checkIfBlockIsEmpty(lowerVoxel);

        IOBool pos1empty = checkIfBlockIsEmpty(upperVoxel);

        if(pos0empty == IOBool.iotrue && pos1empty == IOBool.iotrue)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The counters decrement before the control-disabled check, so ladder and platform contact
    /// still expires while control is disabled. Contact set by setOnLadder or setOnMovingPlatform
    /// lasts two FixedUpdate calls unless it is set again.
    /// </summary>
    void FixedUpdate()
    {
        if (this.onLadderCounter > 0)
        {
            this.onLadderCounter--;
        }

        if (onPlatformCounter > 0)
        {
            onPlatformCounter--;
        }

        if (CameraTool.isCharacterControlDisabled())
        {
            return;
        }

        // Runs for both local and remote characters on every fixed step while control is enabled.
        this.autoFixCollision();
    }

    /// <summary>
    /// Movement stays frozen for the given seconds, and after that until the render chunk
    /// transition finishes.
    /// </summary>
    public void disableMovementForXSeconds(float seconds)
    {
        this.disableMovementTimer = seconds;
        this.disableMovementUntilChunkTransitionDone = true;
    }

    /// <summary>
    /// Raises a weight by 5 per second up to 1; at 60 fps each call adds about 0.083.
    /// </summary>
    void _enableAnimationWeight(ref float weightParam)
    {
        weightParam += Time.deltaTime * 5;
        weightParam = Mathf.Min(weightParam, 1f);
    }

    void _disableAnimationWeight(ref float weightParam)
    {
        weightParam -= Time.deltaTime * 5;
        weightParam = Mathf.Max(weightParam, 0f);
    }

    /// <summary>
    /// Standing on a ladder counts as grounded, so jumping, speed choice and landing logic treat
    /// ladders like floor.
    /// </summary>
    public bool isGrounded
    {
        get
        {
            return this.controller.isGrounded || isOnLadder;
        }
    }
    /// <summary>
    /// Ignores vertical velocity, so falling straight down is not moving.
    /// </summary>
    public bool isMoving {
        get
        {
            return !Mathf.Approximately(moveDirection.x, 0f) || !Mathf.Approximately(moveDirection.z, 0f);
        }
    }
    /// <summary>
    /// Copies the game camera pose into fakeCam after Update has moved the character and camera, so
    /// fakeCam holds this frame's view.
    /// </summary>
    void LateUpdate()
    {
        if (this.isClientControlled && !this.isOrbitCamera)
        {
            this.fakeCam.SetPositionAndRotation(this.gameCamera.transform.position, this.gameCamera.transform.rotation);
        }
    }

    /// <summary>
    /// Per-frame movement and animation. The order matters: equipment and speed are decided before
    /// motion, gravity after jumping, ladder and platform forces after gravity, and the animator
    /// update last, once everything has been computed.
    /// </summary>
    void Update()
    {
        // Nothing runs while a sub-state is open or before the game has finished initialising.
        if (GameRoot.SubState != GameRoot.GameSubState.None || !GameRoot.IsGameInitDone)
        {
            return;
        }

        // First waits out the timer, then waits until no render chunk transition is active before
        // clearing the flag.
        if (disableMovementUntilChunkTransitionDone)
        {
            if (this.disableMovementTimer > 0f)
            {
                this.disableMovementTimer -= Time.deltaTime;
                return;
            }
            else if (!ChunkManager.isRenderChunkTransitionActive())
            {
                this.disableMovementUntilChunkTransitionDone = false;
            }
            else
            {
                return;
            }
        }

        // While the camera tool holds control, only the current position is pushed to the
        // Character, so the model stays in sync without moving.
        if (isClientControlled && CameraTool.isCharacterControlDisabled())
        {
            this.relatedCharacter.position = this.transform.position;
            return;
        }

        // The local character reads clientData; others read the synced saveSyncData.
        Character.ClientData dataToUse = relatedCharacter.sessionOnly_isClientCharacter ? relatedCharacter.clientData : relatedCharacter.saveSyncData;

        if (movementDisabledBecauseOfDistance)
        {
            return;
        }

        // Pushes transform changes made since the last physics step, such as snaps from
        // processPositionUpdate, into physics before this frame's raycasts and Move.
        using (RenderCharacter.Markers.syncTransforms.Auto())
        {
            Physics.SyncTransforms();
        }

        // The swim change callback fires on both entering and leaving liquid.
        bool wasSwimming = isSwimming;
        swimmingLiquidDensisty = GameRoot.World.Systems.Get<LiquidSystem>().getLiquidAmount(transform.position + Vector3.up * 0.75f);
        isSwimming = swimmingLiquidDensisty > 0;
        if (isSwimming != wasSwimming)
        {
            onSwimStateChanged(isSwimming);
        }

        this.isMouseDown = dataToUse.handheld_mouseDown;
        ItemTemplate equipedItemTemplate = dataToUse.getEquippedItemTemplate();
        // A held item keeps its right-hand prop; the prop is rebuilt when the equipped item or its
        // resolved skin differs from what was instantiated.
        if (equipedItemTemplate != null && equipedItemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.HANDHELD))
        {
            if (rightHandPrefab != null)
            {
                if (rightHandPrefab.relatedItemTemplate != equipedItemTemplate || rightHandPrefab.skinTemplate != relatedCharacter.getSkinTemplateForSkinGroup(equipedItemTemplate.skinGroup))
                {
                    Destroy(this.rightHandPrefab.gameObject);
                    this.rightHandPrefab = null;
                }
            }
            if (rightHandPrefab == null)
            {
                // The third-person prefab is preferred. In both branches the elbow bone is chosen
                // by the first-person prefab's attachToElbow.
                if(equipedItemTemplate.gethandheldObjectPrefabThirdPerson(relatedCharacter) == null)
                {
                    rightHandPrefab = Instantiate<GameObject>(equipedItemTemplate.getHandheldObjectPrefab(relatedCharacter), equipedItemTemplate.getHandheldObjectPrefab(relatedCharacter).GetComponent<HandheldGameObject>().attachToElbow ? renderCharacterRig.Rig_Elbow_R : renderCharacterRig.Rig_ElbowPart1_R).GetComponent<HandheldGameObject>();
                }
                else
                {
                    rightHandPrefab = Instantiate<GameObject>(equipedItemTemplate.gethandheldObjectPrefabThirdPerson(relatedCharacter), equipedItemTemplate.getHandheldObjectPrefab(relatedCharacter).GetComponent<HandheldGameObject>().attachToElbow ? renderCharacterRig.Rig_Elbow_R : renderCharacterRig.Rig_ElbowPart1_R).GetComponent<HandheldGameObject>();
                }

                this.rightHandPrefab.relatedItemTemplate = equipedItemTemplate;
                this.rightHandPrefab.relatedCharacter = this.relatedCharacter;
                // Props created here are marked as third-person body equipment, not the client's
                // own first-person handheld.
                this.rightHandPrefab.isClientCharacterEquip = false;
                this.rightHandPrefab.skinTemplate = relatedCharacter.getSkinTemplateForSkinGroup(equipedItemTemplate.skinGroup);

                if (isClientControlled)
                {
                    this.rightHandPrefab.gameObject.iterateChildren(setLayerToClientCharacter, true);
                }
                else
                {
                    this.rightHandPrefab.gameObject.iterateChildren(setLayerToCharacter, true);
                }

                rightHandPrefab.RefreshSkinSystem();
            }

            // Hides the skinned right hand mesh while a prop is in it.
            renderCharacterRig.smr_hand_r.enabled = false;

            // Only mining tools set isMining and shakeRightArm; other handhelds leave both flags
            // as they were.
            if (equipedItemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.MINING_TOOL))
            {
                if (isMouseDown)
                {
                    this.shakeRightArm = equipedItemTemplate.handheld_miner_shakeRightArmOnUse;
                    this.isMining = true;
                }
                else
                {
                    this.shakeRightArm = false;
                    this.isMining = false;
                }
            }

            // Exactly one of the three hand layers fades in, chosen with orbit camera first, then
            // detonator, then dynamite, then mining for any other handheld; the other two fade
            // out.
            if(isOrbitCamera)
            {
                _disableAnimationWeight(ref miningStateWeight);
                _disableAnimationWeight(ref explosivesStateWeight);
                _disableAnimationWeight(ref detonatorStateWeight);
            }
            else if(equipedItemTemplate.handheldSubType.HasFlagNonAlloc(ItemTemplate.HandheldSubType.DYNAMITE_REMOTE_CONTROL))
            {
                _enableAnimationWeight(ref detonatorStateWeight);
                _disableAnimationWeight(ref miningStateWeight);
                _disableAnimationWeight(ref explosivesStateWeight);
            }
            else if (equipedItemTemplate.handheldSubType.HasFlagNonAlloc(ItemTemplate.HandheldSubType.DYNAMITE))
            {
                _enableAnimationWeight(ref explosivesStateWeight);
                _disableAnimationWeight(ref miningStateWeight);
                _disableAnimationWeight(ref detonatorStateWeight);
            }
            else
            {
                _enableAnimationWeight(ref miningStateWeight);
                _disableAnimationWeight(ref explosivesStateWeight);
                _disableAnimationWeight(ref detonatorStateWeight);
            }
        }
        else
        {
            // Without a handheld, all hand layers fade out, the prop is destroyed and the bare
            // right hand is shown again.
            _disableAnimationWeight(ref miningStateWeight);
            _disableAnimationWeight(ref explosivesStateWeight);
            _disableAnimationWeight(ref detonatorStateWeight);
            if (rightHandPrefab != null)
            {
                Destroy(this.rightHandPrefab.gameObject);
                this.rightHandPrefab = null;
            }

            renderCharacterRig.smr_hand_r.enabled = true;

            this.shakeRightArm = false;
            this.isMining = false;
        }

        // A nonzero equipment mode shows the tablet in the left hand; zero fades its layer and
        // destroys it.
        int tabletMode = dataToUse.getEquipmentMode();
        if (tabletMode != 0)
        {
            if (tablet == null)
            {
                // Resetting the last mode to 0 forces setMode to run for the fresh tablet below.
                this.tablet = Instantiate<GameObject>(this.tabletPrefab, renderCharacterRig.Rig_ElbowPart1_L);
                this.tablet3rdPersonController = this.tablet.GetComponentInChildren<HandheldTablet3rdPerson>();
                this.lastSetTabletEquipmentMode = 0;

                if (isClientControlled)
                {
                    tablet.iterateChildren(setLayerToClientCharacter, true);
                }
                else
                {
                    tablet.iterateChildren(setLayerToCharacter, true);
                }

                tablet.transform.localRotation = Quaternion.Euler(0f, 180, 0f);

                // The tablet is tinted when it is created, because SetCharacterTint only retints a
                // tablet that already exists.
                ColorUtilities.TintRendererList(
                    tablet3rdPersonController.tintableRenderers,
                    this.getCurrentTint(),
                    false,
                    RenderCharacter.PLAYER_COLOR_TINT_TAG,
                    false
                );
            }

            if (this.lastSetTabletEquipmentMode != tabletMode)
            {
                tablet3rdPersonController.setMode(tabletMode);
                this.lastSetTabletEquipmentMode = tabletMode;
            }

            // Same 5 per second ramp as _enableAnimationWeight, written inline.
            this.tabletStateWeight += Time.deltaTime * 5;
            this.tabletStateWeight = Mathf.Min(this.tabletStateWeight, 1f);

            renderCharacterRig.smr_hand_l.enabled = false;
        }
        else
        {
            this.tabletStateWeight -= Time.deltaTime * 5;
            this.tabletStateWeight = Mathf.Max(this.tabletStateWeight, 0f);
            if (this.tablet != null)
            {
                Destroy(tablet);
                this.tablet = null;
                this.tablet3rdPersonController = null;
            }

            renderCharacterRig.smr_hand_l.enabled = true;
        }

        // When grounded or on the jetpack, the sprint key selects sprint speed, or walk speed when
        // toggleSprint is set, which inverts the key. In the air the speed from the last jump is
        // kept.
        float speedToUse = 0f;
        if (isGrounded || this.characterJetpack.JetpackActive)
        {
            if (!dataToUse.toggleSprint)
            {
                if (inputProxy.getKeyPressed(InputProxy.eKey.SPRINT))
                {
                    speedToUse = RenderCharacter.SPEED_SPRINTING;
                }
                else
                {
                    speedToUse = RenderCharacter.SPEED_WALKING;
                }
            }
            else
            {
                if (inputProxy.getKeyPressed(InputProxy.eKey.SPRINT))
                {
                    speedToUse = RenderCharacter.SPEED_WALKING;
                }
                else
                {
                    speedToUse = RenderCharacter.SPEED_SPRINTING;
                }
            }

            // With debug commands enabled, the same choice is repeated using the debug speeds,
            // overriding the constants.
            if (GameRoot.isDebugCommandsEnabled())
            {
                if (!dataToUse.toggleSprint)
                {
                    if (inputProxy.getKeyPressed(InputProxy.eKey.SPRINT))
                    {
                        speedToUse = _dbg_sprintSpeed;
                    }
                    else
                    {
                        speedToUse = _dbg_walkSpeed;
                    }
                }
                else
                {
                    if (inputProxy.getKeyPressed(InputProxy.eKey.SPRINT))
                    {
                        speedToUse = _dbg_walkSpeed;
                    }
                    else
                    {
                        speedToUse = _dbg_sprintSpeed;
                    }
                }
            }

            // The research jetpack multiplier only applies when the chosen speed is at least
            // sprint speed.
            if (this.characterJetpack.JetpackActive)
            {
                if (speedToUse >= RenderCharacter.SPEED_SPRINTING)
                {
                    speedToUse *= ResearchSystem.getJetpackSpeedMultiplier();
                }
            }
        }
        else
        {
            speedToUse = speedAtJump;
        }

        // The surface-block modifier also applies in the air, using the voxel under the current
        // position.
        if (!this.characterJetpack.JetpackActive)
        {
            speedToUse *= this._getMovementSpeedModifierBasedOnPosition();
        }

        // The world-space vector drives the animation blend (±1, doubled when sprinting). The
        // local one drives motion, with strafing weighted at 0.75.
        Vector3 movementInputWorldSpace = Vector3.zero;
        Vector3 movementInputLocalSpace = Vector3.zero;

        if (inputProxy.getKeyPressed(InputProxy.eKey.FORWARD))
        {
            movementInputWorldSpace.z++;
            movementInputLocalSpace.z++;
        }
        if (inputProxy.getKeyPressed(InputProxy.eKey.BACK))
        {
            movementInputWorldSpace.z--;
            movementInputLocalSpace.z--;
        }
        if (inputProxy.getKeyPressed(InputProxy.eKey.RIGHT))
        {
            movementInputWorldSpace.x++;
            movementInputLocalSpace.x += 0.75f;
        }
        if (inputProxy.getKeyPressed(InputProxy.eKey.LEFT))
        {
            movementInputWorldSpace.x--;
            movementInputLocalSpace.x -= 0.75f;
        }

        // A sprint forward press gives an animation vector of (0, 0, 2), which selects the run
        // area of the blend tree.
        if (speedToUse >= RenderCharacter.SPEED_SPRINTING)
        {
            movementInputWorldSpace *= 2f;
        }

        // Each axis moves toward its target at 4 units per second, doubled while the gap exceeds
        // 0.75, and is clamped so it never overshoots. From 0 to a sprint target of 2 at 60 fps,
        // steps are about 0.133 until within 0.75, then about 0.067.
        if (this.animationVectorInterpolation.x < movementInputWorldSpace.x)
        {
            float interpolationBoost = 1f;
            if (movementInputWorldSpace.x - animationVectorInterpolation.x > 0.75f)
            {
                interpolationBoost = 2f;
            }
            animationVectorInterpolation.x += 4f * Time.deltaTime * interpolationBoost;
            animationVectorInterpolation.x = Mathf.Min(animationVectorInterpolation.x, movementInputWorldSpace.x);
        }
        if (this.animationVectorInterpolation.x > movementInputWorldSpace.x)
        {
            float interpolationBoost = 1f;
            if (animationVectorInterpolation.x - movementInputWorldSpace.x > 0.75f)
            {
                interpolationBoost = 2f;
            }
            animationVectorInterpolation.x -= 4f * Time.deltaTime * interpolationBoost;
            animationVectorInterpolation.x = Mathf.Max(animationVectorInterpolation.x, movementInputWorldSpace.x);
        }
        if (this.animationVectorInterpolation.z < movementInputWorldSpace.z)
        {
            float interpolationBoost = 1f;
            if (movementInputWorldSpace.z - animationVectorInterpolation.z > 0.75f)
            {
                interpolationBoost = 2f;
            }
            animationVectorInterpolation.z += 4f * Time.deltaTime * interpolationBoost;
            animationVectorInterpolation.z = Mathf.Min(animationVectorInterpolation.z, movementInputWorldSpace.z);
        }
        if (this.animationVectorInterpolation.z > movementInputWorldSpace.z)
        {
            float interpolationBoost = 1f;
            if (animationVectorInterpolation.z - movementInputWorldSpace.z > 0.75f)
            {
                interpolationBoost = 2f;
            }
            animationVectorInterpolation.z -= 4f * Time.deltaTime * interpolationBoost;
            animationVectorInterpolation.z = Mathf.Max(animationVectorInterpolation.z, movementInputWorldSpace.z);
        }

        // These blend values are set on the animator in updateAnimator at the end of Update.
        this.blendTreeHorizontal = this.animationVectorInterpolation.x;
        this.blendTreeVertical = this.animationVectorInterpolation.z;

        // Only diagonal input is normalised. Forward plus right, (0.75, 0, 1), has squared length
        // 1.5625 and becomes (0.6, 0, 0.8); pure strafe stays at 0.75.
        if (movementInputLocalSpace.sqrMagnitude > 1f)
        {
            movementInputLocalSpace.Normalize();
        }

        Vector3 movementInputLocalToWorldSpace = this.transform.TransformDirection(movementInputLocalSpace);
        Vector3 movementToUse = movementInputLocalToWorldSpace * speedToUse;

        // Floating in liquid, the camera pitch turns forward input partly into vertical motion.
        // The pitch is made signed and divided by 89.5, and its magnitude is raised to 1.5.
        // Looking up 45 degrees gives about 0.357, so forward input becomes z 0.643 and y +0.357.
        if (isSwimming && !isGrounded)
        {
            float desiredDirection = movementInputLocalSpace.z;
            float head_xRot = cameraTargetRot.eulerAngles.x;
            head_xRot = Mathf.Clamp(head_xRot > 180f ? head_xRot - 360f : head_xRot, minCameraXRotation, maxCameraXRotation);
            float clampedRotAlpha = -Mathf.Clamp(head_xRot / maxCameraXRotation, -1f, 1f);
            float rotAlpha = Mathf.Pow(Mathf.Abs(clampedRotAlpha), 1.5f);
            movementInputLocalSpace.z = (1f - rotAlpha) * desiredDirection;
            movementInputLocalSpace.y = Mathf.Sign(clampedRotAlpha) * rotAlpha * desiredDirection;

            movementInputLocalToWorldSpace = this.transform.TransformDirection(movementInputLocalSpace);
            movementToUse = movementInputLocalToWorldSpace * speedToUse;

            moveDirection.x = movementToUse.x;
            moveDirection.z = movementToUse.z;
            // Vertical swim input adds to velocity in its current direction only while below the
            // chosen speed. Against the current direction it adds only after the diving window.
            // Mathf.Sign returns 1 for 0, so zero velocity counts as upward.
            if (Mathf.Approximately(Mathf.Sign(movementToUse.y), Mathf.Sign(moveDirection.y)))
            {
                if(Mathf.Abs(moveDirection.y) < speedToUse)
                {
                    moveDirection.y += movementToUse.y;
                }
            }
            else if (!isDiving)
            {
                moveDirection.y += movementToUse.y;
            }
        }
        else if (isGrounded || this.characterJetpack.JetpackActive || isSwimming)
        {
            moveDirection.x = movementToUse.x;
            moveDirection.z = movementToUse.z;
        }
        else if (Mathf.Approximately(moveDirection.x, 0f) && Mathf.Approximately(moveDirection.z, 0f))
        {
            moveDirection.x = movementToUse.x * 0.5f;
            moveDirection.z = movementToUse.z * 0.5f;
        }
        else
        {
            float inertiaControl = SPEED_AIR_CONTROL * 0.15f * Mathf.Min(1f, Time.deltaTime * 60f);
            
            Vector3 localSpaceControllerVelocity = Quaternion.Inverse(this.transform.rotation) * this.controller.velocity;
            localSpaceControllerVelocity.y = 0f;
            float horizontalVelocityMagnitude = localSpaceControllerVelocity.magnitude;

            Vector3 localSpaceMoveDirection = Quaternion.Inverse(this.transform.rotation) * moveDirection;
            bool applyControlInLocalSpaceZ = Mathf.Sign(localSpaceMoveDirection.z) != Mathf.Sign(localSpaceControllerVelocity.z)
                                          || Mathf.Abs(localSpaceMoveDirection.z) <= Mathf.Abs(localSpaceControllerVelocity.z) + inertiaControl;
            bool applyControlInLocalSpaceX = Mathf.Sign(localSpaceMoveDirection.x) != Mathf.Sign(localSpaceControllerVelocity.x)
                                          || Mathf.Abs(localSpaceMoveDirection.x) <= Mathf.Abs(localSpaceControllerVelocity.x) + inertiaControl;

            Vector3 applyAirControlInLocalSpace = Vector3.zero;
            if (applyControlInLocalSpaceX)
            {
                if (Mathf.Sign(movementInputLocalSpace.x) != Mathf.Sign(localSpaceControllerVelocity.x) || Mathf.Abs(localSpaceControllerVelocity.x) < SPEED_AIR_CONTROL)
                {
                    applyAirControlInLocalSpace.x = movementInputLocalSpace.x;
                }
            }
            if (applyControlInLocalSpaceZ)
            {
                if (Mathf.Sign(movementInputLocalSpace.z) != Mathf.Sign(localSpaceControllerVelocity.z) || Mathf.Abs(localSpaceControllerVelocity.z) < SPEED_AIR_CONTROL)
                {
                    applyAirControlInLocalSpace.z = movementInputLocalSpace.z;
                }
            }

            // When adding x would push horizontal speed over the cap, the z input fades instead.
            // At speed 9.8 with x input 0.75, the expected speed is 9.8 + 0.3375 = 10.1375, and
            // the 0.1375 overage over 0.45 cuts z by about 31 percent.
            if (!Mathf.Approximately(applyAirControlInLocalSpace.x, 0f))
            {
                float xAirControlInfluence = applyAirControlInLocalSpace.x * inertiaControl;
                float expectedXMagnitude = horizontalVelocityMagnitude + xAirControlInfluence;
                float xSpeedCapOverage = expectedXMagnitude - SPEED_CAP;
                if (xSpeedCapOverage > 0f)
                {
                    applyAirControlInLocalSpace.z = Mathf.Lerp(applyAirControlInLocalSpace.z, 0f, Mathf.Clamp01(xSpeedCapOverage / inertiaControl));
                }
            }

            // The same cap check for z input fades the x input.
            if (!Mathf.Approximately(applyAirControlInLocalSpace.z, 0f))
            {
                float zAirControlInfluence = applyAirControlInLocalSpace.z * inertiaControl;
                float expectedZMagnitude = horizontalVelocityMagnitude + zAirControlInfluence;
                float zSpeedCapOverage = expectedZMagnitude - SPEED_CAP;
                if (zSpeedCapOverage > 0f)
                {
                    applyAirControlInLocalSpace.x = Mathf.Lerp(applyAirControlInLocalSpace.x, 0f, Mathf.Clamp01(zSpeedCapOverage / inertiaControl));
                }
            }

            Vector3 applyAirControlInWorldSpace = this.transform.TransformDirection(applyAirControlInLocalSpace);
            moveDirection.x += applyAirControlInWorldSpace.x * inertiaControl;
            moveDirection.z += applyAirControlInWorldSpace.z * inertiaControl;
        }

        // Remote characters are nudged toward the last authoritative position while they move.
        if (!isClientControlled)
        {
            positionDeltaAutoAlign(ref moveDirection, moveDirection, speedToUse, Time.deltaTime);
        }

        //jumping
        bool justJumped = externalJumpTriggered || handleJumping(dataToUse, speedToUse);
        externalJumpTriggered = false;

        // Jetpack thrust cancels any climb gravity so normal gravity applies once it stops.
        if (characterJetpack.handleJetpack(this.lastDefaultJumpTime, inputProxy, ref moveDirection))
        {
            lastJumpGravityType = eJumpGravityType.DEFAULT;
        }
        if (!characterJetpack.JetpackActive)
        {
            if (this.lastJumpGravityType == eJumpGravityType.DEFAULT)
            {
                moveDirection.y -= gravity * Time.deltaTime;
            }
            else
            {
                // Climb gravity of 35 or 45 per second, capped at 3.5 per frame; at 60 fps that
                // removes about 0.58 or 0.75 per frame.
                float useGravity = Mathf.Min(3.5f, (this.lastJumpGravityType == eJumpGravityType.CLIMB ? climbGravity_normal : climbGravity_sprint) * Time.deltaTime);
                moveDirection.y -= useGravity;
            }
        }

        // The swim effect eases in with SmoothStep over swimStateRampTime seconds after the state
        // change. The gravity modifier multiplies the whole vertical velocity each frame, so it
        // also damps upward motion.
        if (isSwimming)
        {
            float swimStateAlpha = Mathf.SmoothStep(0, 1, Mathf.Min(swimStateRampTime, Time.time - swimStateChangeTime) * (1f / swimStateRampTime));

            float modifyMoveInput = Mathf.Lerp(1f, swimMovementModifier, swimStateAlpha);
            moveDirection.x *= modifyMoveInput;
            moveDirection.z *= modifyMoveInput;

            if (!isGrounded && lastJumpGravityType == eJumpGravityType.DEFAULT)
            {
                float swimGravityToUse = inputProxy.getKeyPressed(InputProxy.eKey.CROUCH) ? swimCrouchGravityModifier : swimGravityModifier;
                moveDirection.y *= Mathf.Lerp(1f, swimGravityToUse, swimStateAlpha);
            }
        }

        // Terminal fall speed is 7 in liquid and 33 otherwise.
        float minimumYForce = this.isSwimming ? -7f : -33f;
        moveDirection.y = Mathf.Max(moveDirection.y, minimumYForce);

        // Ladder and platform forces wait 0.25 s after any jump so they do not cancel the jump
        // impulse.
        if (Time.time - this.lastJumpTime > 0.25 && !justJumped)
        {
            if (isOnLadder)
            {
                float useLadderMovementModifier;
                Vector3 ladderMovementDirectionLocal;
                Vector3 ladderBestClimbDirection;
                if (ILadderInterface.getLadderParameters(this.onLadder, this, moveDirection, out useLadderMovementModifier, out ladderMovementDirectionLocal, out ladderBestClimbDirection))
                {
                    // Blends between the ladder movement direction and that direction with the
                    // best-climb component removed, weighted by the modifier.
                    this.moveDirection = Vector3.Lerp(ladderMovementDirectionLocal, Vector3.ProjectOnPlane(ladderMovementDirectionLocal, ladderBestClimbDirection), useLadderMovementModifier);
                    // Any positive modifier becomes 1 for the off-ground damping below, leaving 25
                    // percent of horizontal speed; a zero modifier leaves it unchanged.
                    if (useLadderMovementModifier > 0f)
                    {
                        useLadderMovementModifier = 1f;
                    }
                    this.moveDirection.y *= RenderCharacter.LADDER_SPEED_MODIFIER;
                    if (!controller.isGrounded)
                    {
                        this.moveDirection.x *= 0.25f + 0.75f * (1f - useLadderMovementModifier);
                        this.moveDirection.z *= 0.25f + 0.75f * (1f - useLadderMovementModifier);
                    }
                }
                else
                {
                    // Without usable ladder parameters the character hangs with no vertical
                    // velocity.
                    this.moveDirection.y = 0f;
                }
            }
            else if (this.isOnPlatform)
            {
                // Platform motion is added to whatever the character is already doing.
                this.moveDirection = this.moveDirection + this.onPlatform.getMovementForce(this.transform.position);
            }
        }

        // The step offset alternates between 0.15 and 0.05 on successive frames.
        controller.stepOffset = 0.05f + ((stepOffsetToggle) ? 0f : 0.1f);
        stepOffsetToggle = !stepOffsetToggle;

        // Move the controller
        float deltaTimeClamped = Mathf.Min(Time.deltaTime, 0.14f);
        controller.Move(moveDirection * deltaTimeClamped);

        // validate slopes walking to adjust animation
        if (movementInputWorldSpace != Vector3.zero && this.previouslyGrounded && (!justJumped && moveDirection.y <= 0))
        {
            int layerMaskToUse = GlobalStaticCache.s_LayerMask_BuildableObjectFullSize | GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize | GlobalStaticCache.s_LayerMask_Terrain | GlobalStaticCache.s_LayerMask_WorldDecor;
            this.slopeRay.origin = this.transform.position;
            int count = Physics.RaycastNonAlloc(this.slopeRay, this.hitinfo_slopes, 0.5f, layerMaskToUse);
            if (count > 0)
            {
                int closestHitIdx = hitinfo_slopes.findNearestHit(count);
                if (hitinfo_slopes[closestHitIdx].normal != Vector3.up)
                {
                    controller.Move(Vector3.down * 10f * deltaTimeClamped);
                }
            }
        }

        // just landed logic
        if (this.previouslyGrounded == false && isGrounded == true)
        {
            MovementSoundPack soundPackToUse = this.getMovementSoundPackBasedOnPosition();
            if (!this.audioSource_jump.isPlaying && soundPackToUse != null && !NarrativeManager.isFullScreenVideoPlaying())
            {
                var soundArrayToUse = isClientControlled ? soundPackToUse.jumpClips_land_stereo : soundPackToUse.jumpClips_land_mono;
                if (soundArrayToUse.Length > 0)
                {
                    var foleyArrayToUse = isClientControlled ? ResourceDB.resourceLinker.audioClips_characterFoley_land_stereo : ResourceDB.resourceLinker.audioClips_characterFoley_land_mono;
                    this.audioSource_jump.PlayOneShot(soundArrayToUse[UnityEngine.Random.Range(0, soundArrayToUse.Length)]);
                    StartCoroutine(PlayFoleyDelayed(0.06f, foleyArrayToUse[UnityEngine.Random.Range(0, foleyArrayToUse.Length)]));
                }
            }
            this.renderCharacterAnimator.justLanded = true;
            // Landing with input sets groundedTime to 0.05, which already allows auto-climb, while
            // a normal jump still needs 0.1 s more.
            if (movementInputWorldSpace == Vector3.zero)
            {
                this.groundedTime = 0f;
            }
            else
            {
                this.groundedTime = 0.05f;
            }
        }

        // Falling means airborne and not moving upward; a velocity of exactly 0 in the air counts
        // as falling.
        if (isGrounded)
        {
            this.isFalling = false;
        }
        else if (moveDirection.y > 0f)
        {
            this.isFalling = false;
        }
        else
        {
            this.isFalling = true;
        }

        rotateLeft = false;
        rotateRight = false;
        // Turn-in-place plays only when idle on real ground; the sign of the last yaw delta picks
        // the direction.
        if (movementInputWorldSpace == Vector3.zero && controller.isGrounded && !this.isOrbitCamera)
        {
            if (this.yRot > 0)
            {
                rotateLeft = true;
            }
            else if (this.yRot < 0)
            {
                rotateRight = true;
            }
        }

        this.previouslyGrounded = isGrounded;

        // Look input is zeroed while a cursor is needed or a video plays, so the turn flags clear
        // on the next frame.
        if (this.isClientControlled)
        {
            if (GlobalStateManager.checkIfCursorIsRequired(false) || NarrativeManager.isFullScreenVideoPlaying())
            {
                this.xRot = 0f;
                this.yRot = 0f;
            }
            else if (!CameraTool.isCharacterControlDisabled() && !this.isOrbitCamera)
            {
                this.mouseLookRotation();
            }

            // Reports position and yaw to GameRoot about once per second, using the timer advanced
            // at the end of Update.
            if (timer_worldPositionUpdate >= 1f)
            {
                GameRoot.initWorldPositionUpdate(this.transform.position, this.transform.rotation.eulerAngles.y, this.relatedCharacter);
                timer_worldPositionUpdate = 0f;
            }

            // Anything falling below -15 is put back at height 261 in the same column.
            if (this.transform.position.y < -15f)
            {
                this.transform.position = new Vector3(this.transform.position.x, 261f, this.transform.position.z);
            }

            // Debug Ctrl+T teleports to the point under the view, 0.5 units back from it and 0.01
            // up. The controller is disabled during the move so the transform change takes effect.
            if (DebugInput.GetKeyDown(KeyCode.T) && DebugInput.GetKey(KeyCode.LeftControl))
            {
                var cam = Camera.main;
                RaycastHit teleportHit;
                if (Physics.Raycast(new Ray(cam.transform.position, cam.transform.forward), out teleportHit))
                {
                    controller.enabled = false;
                    this.transform.position = teleportHit.point - cam.transform.forward * 0.5f + Vector3.up * 0.01f;
                    controller.enabled = true;
                    this.forceUpdateLastNonCollisionPos();
                }
            }

            // Debug Ctrl+Shift+R drops the character to height 1 in the same column.
            if (DebugInput.GetKeyDown(KeyCode.R) && DebugInput.GetKey(KeyCode.LeftControl) && DebugInput.GetKey(KeyCode.LeftShift))
            {
                this.transform.position = new Vector3(this.transform.position.x, 1f, this.transform.position.z);
            }
        }

        // A yaw delta of 2.5 gives a turn animation speed of 3.5; values are clamped between 1 and
        // 4.
        float absYRot = Mathf.Abs(yRot);
        rotateMultiplier = Mathf.Clamp(absYRot + 1, 1f, 4f);

        // A dedicated server skips writing the rendered transform back to the Character.
        if (!GlobalStateManager.isDedicatedServer)
        {
            this.relatedCharacter.position = this.transform.position;
            this.relatedCharacter.rotationY = this.transform.rotation.eulerAngles.y;
        }

        timer_worldPositionUpdate += Time.deltaTime;

        updateFootstepSound(speedToUse);

        updateAnimator();

        if (!this.isClientControlled)
        {
            this.buildModePreviewRenderUpdate();
        }
    }

    /// <summary>
    /// Handles normal jumps and auto-climb while grounded or floating in liquid outside the diving
    /// window, and returns whether a jump started this frame. Grounding zeroes vertical velocity
    /// first, so a jump sets it fresh.
    /// </summary>
    private bool handleJumping(Character.ClientData characterDataToUse, float speedToUse)
    {
        bool st_justJumped = false;

        if (isGrounded || (isSwimming && !isDiving))
        {
            this.groundedTime += Time.deltaTime;

            if (isGrounded)
            {
                moveDirection.y = 0f;
            }

            // After a grounded frame, climb gravity from an auto-climb reverts to default.
            if (previouslyGrounded)
            {
                lastJumpGravityType = eJumpGravityType.DEFAULT;
            }

            // The jump key only works after 0.15 s of ground contact, which limits how fast jumps
            // can repeat.
            if (this.groundedTime >= 0.15f && inputProxy.getKeyPressed(InputProxy.eKey.JUMP))
            {
                st_justJumped = true;
                this.speedAtJump = speedToUse;
                moveDirection.y = SPEED_JUMP;
                this.renderCharacterAnimator.justJumped = true;
                lastJumpGravityType = eJumpGravityType.DEFAULT;
                this.lastDefaultJumpTime = Time.time;

                MovementSoundPack soundPackToUse = this.getMovementSoundPackBasedOnPosition();
                if (!this.audioSource_jump.isPlaying && soundPackToUse != null)
                {
                    // Footsteps and foley are cut so the jump sound is not layered over them.
                    if (this.audioSource_footsteps.isPlaying)
                    {
                        this.audioSource_footsteps.Stop();
                    }
                    if (this.audioSource_foley.isPlaying)
                    {
                        this.audioSource_foley.Stop();
                    }

                    var soundArrayToUse = isClientControlled ? soundPackToUse.jumpClips_jump_stereo : soundPackToUse.jumpClips_jump_mono;
                    if (soundArrayToUse.Length > 0)
                    {
                        var foleyArrayToUse = isClientControlled ? ResourceDB.resourceLinker.audioClips_characterFoley_jump_stereo : ResourceDB.resourceLinker.audioClips_characterFoley_jump_mono;
                        this.audioSource_jump.PlayOneShot(soundArrayToUse[UnityEngine.Random.Range(0, soundArrayToUse.Length)]);
                        StartCoroutine(PlayFoleyDelayed(0.06f, foleyArrayToUse[UnityEngine.Random.Range(0, foleyArrayToUse.Length)]));
                    }
                }
            }

            // The forward probe length is five times this frame's horizontal travel, clamped to
            // 0.5 to 1. At 6 units per second and 60 fps that is 0.5; at 10 units per second it is
            // about 0.83.
            Vector3 estimatedMovement = moveDirection * Time.deltaTime;
            estimatedMovement.y = 0;
            float horizontalSpeedMag = estimatedMovement.magnitude;
            float topCheckHeight = Mathf.Max(0.5f, Mathf.Min(1f, horizontalSpeedMag * 5f));
            // Auto-climb needs mode 1 and must not be in focus mode.
            if (characterDataToUse.autoClimbMode == 1 && !characterDataToUse.focusMode())
            {
                float inputActive = Mathf.Abs(moveDirection.x) + Mathf.Abs(moveDirection.z);
                if (!st_justJumped && this.groundedTime >= 0.05f && !Mathf.Approximately(inputActive, 0f))
                {
                    // A sprint climb requires the chosen speed to be about exactly 10, so speeds
                    // changed by a terrain modifier or the jetpack count as normal.
                    bool isSprinting = Mathf.Approximately(speedToUse, SPEED_SPRINTING);
                    Vector3 dir = moveDirection;
                    dir.y = 0;
                    _dbg_sphereCastDirectionAutoClimb = dir.normalized;
                    RenderCharacter.eJumpType jumpTypeToUse = RenderCharacter.eJumpType.INVALID;
                    float castRadius = 0.1f;
                    int deepCheckLayerMask = GlobalStaticCache.s_LayerMask_Terrain | GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize | GlobalStaticCache.s_LayerMask_BuildableObjectFullSize;
                    // The first cast starts 0.75 up. A hit there asks for a full jump, unless the
                    // collider is tagged NO_AUTO_CLIMB or belongs to a buildable object. Conveyors
                    // and balancers are an exception when their box collider's top is between 0
                    // and 1.05 above the feet.
                    int totalDeepHits = UnityEngine.Physics.SphereCastNonAlloc(new Ray(this.transform.position + new Vector3(0, 0.75f, 0), dir.normalized), castRadius, raycastHits_autoClimb, topCheckHeight, deepCheckLayerMask, QueryTriggerInteraction.Ignore);
                    if (totalDeepHits > 0)
                    {
                        int nearestHitIdx = raycastHits_autoClimb.findNearestHit(totalDeepHits);
                        Collider otherCollider = raycastHits_autoClimb[nearestHitIdx].collider;
                        bool bTopOk = !otherCollider.CompareTag("NO_AUTO_CLIMB");
                        if (otherCollider.gameObject.layer == GlobalStaticCache.s_Layer_BuildableObjectFullSize || otherCollider.gameObject.layer == GlobalStaticCache.s_Layer_BuildableObjectPartialSize)
                        {
                            bTopOk = false;
                            BuildableObjectGO bogo = otherCollider.gameObject.GetComponentInParent<BuildableObjectGO>();
                            if (bogo != null && bogo.template)
                            {
                                if (bogo.template.type == BuildableObjectTemplate.BuildableObjectType.Conveyor || bogo.template.type == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
                                {//special case conveyor belt, less picky about height of the strut block for PVP shenanigans
                                    if (otherCollider.GetType() == typeof(BoxCollider) && !otherCollider.CompareTag("NO_AUTO_CLIMB"))
                                    {
                                        Bounds bounds = ((BoxCollider)(raycastHits_autoClimb[nearestHitIdx].collider)).bounds;
                                        float heightDiff = bounds.max.y - this.transform.position.y;
                                        if (heightDiff > 0f && heightDiff < 1.05f)
                                        {
                                            bTopOk = true;
                                        }
                                    }
                                }
                            }
                        }
                        if (bTopOk)
                        {
                            jumpTypeToUse = RenderCharacter.eJumpType.FULL_JUMP;
                        }
                    }
                    // The second cast starts 0.25 up and asks for a half jump. Here other
                    // buildable objects are accepted; only conveyors and balancers must pass the
                    // same height test.
                    if (jumpTypeToUse == RenderCharacter.eJumpType.INVALID)
                    {
                        totalDeepHits = UnityEngine.Physics.SphereCastNonAlloc(new Ray(this.transform.position + new Vector3(0, 0.25f, 0), dir.normalized), castRadius, raycastHits_autoClimb, topCheckHeight, deepCheckLayerMask, QueryTriggerInteraction.Ignore);
                        if (totalDeepHits > 0)
                        {
                            int nearestHitIdx = raycastHits_autoClimb.findNearestHit(totalDeepHits);
                            Collider otherCollider = raycastHits_autoClimb[nearestHitIdx].collider;
                            bool bBottomOk = !otherCollider.CompareTag("NO_AUTO_CLIMB");
                            if (otherCollider.gameObject.layer == GlobalStaticCache.s_Layer_BuildableObjectFullSize || otherCollider.gameObject.layer == GlobalStaticCache.s_Layer_BuildableObjectPartialSize)
                            {
                                BuildableObjectGO bogo = otherCollider.gameObject.GetComponentInParent<BuildableObjectGO>();
                                if (bogo != null && bogo.template)
                                {
                                    if (bogo.template.type == BuildableObjectTemplate.BuildableObjectType.Conveyor || bogo.template.type == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
                                    {//special case conveyor belt, less picky about height of the strut block for PVP shenanigans
                                        bBottomOk = false;
                                        if (otherCollider.GetType() == typeof(BoxCollider) && !otherCollider.CompareTag("NO_AUTO_CLIMB"))
                                        {
                                            Bounds bounds = ((BoxCollider)(raycastHits_autoClimb[nearestHitIdx].collider)).bounds;
                                            float heightDiff = bounds.max.y - this.transform.position.y;
                                            if (heightDiff > 0f && heightDiff < 1.05f)
                                            {
                                                bBottomOk = true;
                                            }
                                        }
                                    }
                                }
                            }
                            if (bBottomOk)
                            {
                                jumpTypeToUse = RenderCharacter.eJumpType.HALF_JUMP;
                            }
                        }
                    }
                    // Default shares the FULL_JUMP case, so HALF_JUMP also goes through the
                    // headroom check.
                    switch (jumpTypeToUse)
                    {
                        case eJumpType.INVALID:
                            break;
                        case eJumpType.FULL_JUMP:
                        default:
                            {
                                // Headroom check: a capsule of radius 0.3, 1.2 tall, starts 1.3
                                // (full) or 0.8 (half) above the feet and the probe length ahead.
                                // Any overlap cancels the climb.
                                float checkVerticalOffset = jumpTypeToUse == RenderCharacter.eJumpType.FULL_JUMP ? 1f : 0.5f;
                                int layer_mask = GlobalStaticCache.s_LayerMask_Terrain | GlobalStaticCache.s_LayerMask_BuildableObjectFullSize | GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize;
                                float playerRadius = 0.3f;
                                Vector3 verticalCastStart = this.transform.position + new Vector3(0, checkVerticalOffset + playerRadius, 0) + dir.normalized * topCheckHeight;
                                totalDeepHits = UnityEngine.Physics.OverlapCapsuleNonAlloc(verticalCastStart, verticalCastStart + new Vector3(0, 1.2f, 0), playerRadius, this.overlapCapsuleResults, layer_mask, QueryTriggerInteraction.Ignore);
                                if (totalDeepHits <= 0)
                                {
                                    st_justJumped = true;
                                    this.speedAtJump = speedToUse;
                                    if (jumpTypeToUse == RenderCharacter.eJumpType.FULL_JUMP)
                                    {
                                        // The literals 9 and 10 match climbSpeed_normal and
                                        // climbSpeed_sprint.
                                        moveDirection.y = isSprinting ? 10 : 9;
                                    }
                                    else
                                    {
                                        moveDirection.y = isSprinting ? climbSpeed_sprint_halfJump : climbSpeed_normal_halfJump;
                                    }
                                    this.renderCharacterAnimator.justJumped = true;
                                    // The climb gravity type makes the character fall with 35 or
                                    // 45 per second instead of 20 until grounded again.
                                    lastJumpGravityType = isSprinting ? eJumpGravityType.SPRINT_CLIMB : eJumpGravityType.CLIMB;
                                    MovementSoundPack soundPackToUse = this.getMovementSoundPackBasedOnPosition();
                                    if (!this.audioSource_jump.isPlaying && soundPackToUse != null)
                                    {
                                        if (this.audioSource_footsteps.isPlaying)
                                        {
                                            this.audioSource_footsteps.Stop();
                                        }
                                        if (this.audioSource_foley.isPlaying)
                                        {
                                            this.audioSource_foley.Stop();
                                        }

                                        var soundArrayToUse = isClientControlled ? soundPackToUse.jumpClips_jump_stereo : soundPackToUse.jumpClips_jump_mono;
                                        if (soundArrayToUse.Length > 0)
                                        {
                                            var foleyArrayToUse = isClientControlled ? ResourceDB.resourceLinker.audioClips_characterFoley_jump_stereo : ResourceDB.resourceLinker.audioClips_characterFoley_jump_mono;
                                            this.audioSource_jump.PlayOneShot(soundArrayToUse[UnityEngine.Random.Range(0, soundArrayToUse.Length)]);
                                            StartCoroutine(PlayFoleyDelayed(0.06f, foleyArrayToUse[UnityEngine.Random.Range(0, foleyArrayToUse.Length)]));
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }
            }
        }

        // Records the time so ladder and platform forces stay off for 0.25 s.
        if (st_justJumped)
        {
            this.lastJumpTime = Time.time;
        }

        return st_justJumped;
    }

    /// <summary>
    /// Replaces the whole velocity with the given force and counts it as a jump on the next Update.
    /// The airborne speed is the force's horizontal length; for example, (3, 8, 4) keeps 5.
    /// </summary>
    public void setExternalJumpForce(Vector3 force)
    {
        this.moveDirection = force;
        lastJumpTime = Time.time;
        this.lastJumpGravityType = eJumpGravityType.DEFAULT;
        externalJumpTriggered = true;
        force.y = 0f;
        this.speedAtJump = force.magnitude;
        if (this.audioSource_footsteps.isPlaying)
        {
            this.audioSource_footsteps.Stop();
        }
        if (this.audioSource_foley.isPlaying)
        {
            this.audioSource_foley.Stop();
        }
        this.renderCharacterAnimator.justJumped = true;
    }

    /// <summary>
    /// Ladder and platform contact each last while their counter, set to 2 and decremented in
    /// FixedUpdate, stays positive.
    /// </summary>
    private ILadderInterface onLadder;
    private int onLadderCounter = 0;
    private int onPlatformCounter = 0;
    private MovingPlatformGO onPlatform;

    public void setOnLadder(ILadderInterface ladder)
    {
        this.onLadder = ladder;
        this.onLadderCounter = 2;
    }

    public void setOnMovingPlatform(MovingPlatformGO platform)
    {
        this.onPlatform = platform;
        this.onPlatformCounter = 2;
    }


    ///Special case the ground metal ladders, we need to test other directions too, even though the player trigger is on the ground.
    public void setOnLadderDescentVolume(ILadderInterface ladder)
    {
        float ladderMovementModifier = 0f;
        Vector3 ladderMovementDirection;
        Vector3 ladderBestClimbDirection;
        if(this.isOnLadder == false && ladder != null && !isGrounded && ILadderInterface.getLadderParameters(ladder, this, moveDirection, out ladderMovementModifier, out ladderMovementDirection, out ladderBestClimbDirection))
        {
            float forwardDot = Vector3.Dot(ladderBestClimbDirection, transform.forward);
            float camDot = Vector3.Dot(this.cameraTransform ? this.cameraTransform.forward : this.fakeCam.transform.forward, Vector3.down);
            if (forwardDot > 0f && camDot > 0.7d)
            {
                setOnLadder(ladder);
            }
        }
    }

    /// <summary>
    /// Casting to MonoBehaviour makes the comparison use Unity's null check, so a destroyed ladder
    /// object counts as no ladder.
    /// </summary>
    public bool isOnLadder
    {
        get
        {
            return (MonoBehaviour)this.onLadder != null && this.onLadderCounter > 0;
        }
    }

    /// <summary>
    /// Platform forces only apply while grounded on it.
    /// </summary>
    public bool isOnPlatform
    {
        get
        {
            return this.onPlatform && this.onPlatformCounter > 0 && isGrounded;
        }
    }

    public void Emote(string emote_identifier)
    {
        // Emotes go out as a lockstep event keyed by username hash rather than playing locally at
        // once.
        GameRoot.addLockstepEvent(new GameRoot.EmoteEvent(this.relatedCharacter.usernameHash, RenderCharacterAnimator.GetEmoteHash(emote_identifier)));
    }

    public bool isInValidEmoteState()
    {
        return this.isGrounded && !hasAnyMovementInput();
    }

    public bool hasMovementInput()
    {
        return inputProxy.getKeyPressed(InputProxy.eKey.FORWARD) || inputProxy.getKeyPressed(InputProxy.eKey.LEFT) || inputProxy.getKeyPressed(InputProxy.eKey.RIGHT) || inputProxy.getKeyPressed(InputProxy.eKey.BACK);
    }

    /// <summary>
    /// Same as hasMovementInput, but the jump key also counts, so jumping blocks emotes.
    /// </summary>
    public bool hasAnyMovementInput()
    {
        return inputProxy.getKeyPressed(InputProxy.eKey.FORWARD) || inputProxy.getKeyPressed(InputProxy.eKey.LEFT) || inputProxy.getKeyPressed(InputProxy.eKey.RIGHT) || inputProxy.getKeyPressed(InputProxy.eKey.BACK) || inputProxy.getKeyPressed(InputProxy.eKey.JUMP);
    }

    /// <summary>
    /// Round-robin indices so consecutive steps cycle through the clip arrays instead of repeating.
    /// </summary>
    int lastFootstepSfxIdx_walking = 0;
    int lastFoleySfxIdx_walking = 0;
    int lastFootstepSfxIdx_running = 0;
    int lastFoleySfxIdx_running = 0;
    /// <summary>
    /// A step plays only when the footsteps source is idle, so clip length sets the cadence. Speeds
    /// of about 6 use walking clips and all other speeds use running clips; in liquid a splash is
    /// added on top.
    /// </summary>
    private void updateFootstepSound(float speedToUse)
    {
        var foleyArrayToUseWalking = isClientControlled ? ResourceDB.resourceLinker.audioClips_characterFoley_walking_stereo : ResourceDB.resourceLinker.audioClips_characterFoley_walking_mono;
        var foleyArrayToUseRunning = isClientControlled ? ResourceDB.resourceLinker.audioClips_characterFoley_running_stereo : ResourceDB.resourceLinker.audioClips_characterFoley_running_mono;
        if (!this.audioSource_footsteps.isPlaying && isGrounded && this.hasMovementInput())
        {
            MovementSoundPack soundPackToUse = this.getMovementSoundPackBasedOnPosition();
            if (soundPackToUse != null)
            {
                var soundArrayToUseWalking = isClientControlled ? soundPackToUse.walkingClips_stereo : soundPackToUse.walkingClips_mono;
                var soundArrayToUseRunning = isClientControlled ? soundPackToUse.runningClips_stereo : soundPackToUse.runningClips_mono;
                if (Mathf.Approximately(speedToUse, SPEED_WALKING))
                {
                    if (soundArrayToUseWalking.Length > 0)
                    {
                        this.lastFootstepSfxIdx_walking = (lastFootstepSfxIdx_walking + 1) % soundArrayToUseWalking.Length;
                        this.audioSource_footsteps.PlayOneShot(soundArrayToUseWalking[lastFootstepSfxIdx_walking]);
                        lastFoleySfxIdx_walking = (lastFoleySfxIdx_walking + 1) % foleyArrayToUseWalking.Length;
                        StartCoroutine(PlayFoleyDelayed(0.06f, foleyArrayToUseWalking[lastFoleySfxIdx_walking]));
                    }
                }
                else
                {
                    if (soundArrayToUseRunning.Length > 0)
                    {
                        this.lastFootstepSfxIdx_running = (this.lastFootstepSfxIdx_running + 1) % soundArrayToUseRunning.Length;
                        this.audioSource_footsteps.PlayOneShot(soundArrayToUseRunning[this.lastFootstepSfxIdx_running]);
                        lastFoleySfxIdx_running = (lastFoleySfxIdx_running + 1) % foleyArrayToUseRunning.Length;
                        StartCoroutine(PlayFoleyDelayed(0.06f, foleyArrayToUseRunning[lastFoleySfxIdx_running]));
                    }
                }

                if(this.isSwimming)
                {
                    var soundArrayToUse = ResourceDB.resourceLinker.audioClip_liquidStepSounds;
                    this.audioSource_footsteps.PlayOneShot(soundArrayToUse[UnityEngine.Random.Range(0, soundArrayToUse.Length)]);
                }
            }
        }
    }

    /// <summary>
    /// Plays the foley clip after the delay if the foley source still exists; callers use 0.06 s so
    /// the foley follows the step or jump sound.
    /// </summary>
    public IEnumerator PlayFoleyDelayed(float delaySeconds, AudioClip clip)
    {
        yield return new WaitForSeconds(delaySeconds);
        if (this.audioSource_foley != null)
        {
            this.audioSource_foley.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Uploads this frame's state. Layers 1, 3 and 4 hold the mining, detonator and explosives
    /// weights and layer 2 the tablet. The right scapula aim constraint follows the largest hand
    /// weight, the left one the tablet weight, and each is active only above zero.
    /// </summary>
    private void updateAnimator()
    {
        using (RenderCharacter.Markers.updateAnimator.Auto())
        {
            /////////////
            //update animator
            animator.SetFloat("Horizontal", this.blendTreeHorizontal);
            animator.SetFloat("Vertical", this.blendTreeVertical);

            animator.SetBool("isMining", this.isMining);

            animator.SetBool("isFalling", isFalling);
            animator.SetBool("RotateLeft", rotateLeft);
            animator.SetBool("RotateRight", rotateRight);

            animator.SetFloat("RotateMultiplier", this.rotateMultiplier);

            animator.SetBool("shakeRightArm", this.shakeRightArm);

            animator.SetBool("isJetpack", this.characterJetpack.JetpackActive);

            animator.SetBool("isSwimming", this.isSwimming);

            if (this.rightHandPrefab != null && this.rightHandPrefab.autoSetMouseDownAtAnimator && this.rightHandPrefab.animator != null)
            {
                this.rightHandPrefab.animator.SetBool("mouseDown", this.isMouseDown);
            }

            //handle animation layers
            animator.SetLayerWeight(1, miningStateWeight);
            animator.SetLayerWeight(3, detonatorStateWeight);
            animator.SetLayerWeight(4, explosivesStateWeight);
            float largestStateWeight = Mathf.Max(detonatorStateWeight, Mathf.Max(miningStateWeight, explosivesStateWeight));
            renderCharacterRig.aimConstraint_scapula_r.weight = largestStateWeight;
            renderCharacterRig.aimConstraint_scapula_r.constraintActive = largestStateWeight > 0f;

            animator.SetLayerWeight(2, tabletStateWeight);
            renderCharacterRig.aimConstraint_scapula_l.weight = tabletStateWeight;
            renderCharacterRig.aimConstraint_scapula_l.constraintActive = tabletStateWeight > 0f;

            this.renderCharacterAnimator.UpdateAnimationState(Time.deltaTime);
        }
    }

    /// <summary>
    /// Retints every child renderer only when the colour changes, then refreshes the held props'
    /// skins on every call so they pick up the current tint.
    /// </summary>
    public void SetCharacterTint(Color tint)
    {
        if (tint != currentTint)
        {
            this.currentTint = tint;
            ColorUtilities.TintRendererList(
                base.GetComponentsInChildren<Renderer>(),
                tint,
                false,
                RenderCharacter.PLAYER_COLOR_TINT_TAG,
                false
            );
        }

        if (rightHandPrefab)
        {
            this.rightHandPrefab.RefreshSkinSystem();
        }

        if (isClientControlled)
        {
            HandheldGameObject currentItem = GameRoot.getCurrentHandheldGO();
            if (currentItem)
            {
                currentItem.RefreshSkinSystem();
            }
        }

        if (tablet && tablet3rdPersonController)
        {
            ColorUtilities.TintRendererList(
                tablet3rdPersonController.tintableRenderers,
                getCurrentTint(),
                false,
                RenderCharacter.PLAYER_COLOR_TINT_TAG,
                false
            );
        }
    }

    /// <summary>
    /// Reads the voxel 0.2 below the feet. Empty voxels and values of 128 and above give 1; other
    /// values use the terrain block's movement speed modifier, or 1 if no template is found.
    /// </summary>
    float _getMovementSpeedModifierBasedOnPosition()
    {
        Vector3Int position = new Vector3Int(
            Mathf.FloorToInt(this.transform.position.x),
            Mathf.FloorToInt(this.transform.position.y - 0.2f),
            Mathf.FloorToInt(this.transform.position.z)
        );

        ulong chunkId;
        uint voxelIdx;
        ChunkManager.getChunkIdxAndTerrainArrayIdxFromWorldCoords(position.x, position.y, position.z, out chunkId, out voxelIdx);
        byte terrainData = ChunkManager.chunks_getTerrainData(chunkId, voxelIdx);
        if (terrainData != 0 && terrainData < 128)
        {
            TerrainBlockType tbt = ItemTemplateManager.getTerrainBlockTemplateByByteIdx(terrainData);
            if (tbt != null)
            {
                return tbt.movementSpeedModifier;
            }
        }
        return 1f;
    }

    /// <summary>
    /// Picks step and jump sounds from what is under the character; null means no sound. Ray
    /// normalises its direction and no distance is passed, so the cast reaches any distance on all
    /// layers and the nearest hit decides.
    /// </summary>
    private MovementSoundPack getMovementSoundPackBasedOnPosition()
    {
        if (isOnLadder)
        {
            return this.genericMovementSoundPack;
        }

        int layerBitmask = Physics.RaycastNonAlloc(new Ray(this.transform.position, Vector3.down * 0.2f), this.raycastHits_movementSoundPack);
        if (layerBitmask == 0)
        {
            return null;
        }
        else
        {
            int hitIdx = raycastHits_movementSoundPack.findNearestHit(layerBitmask);

            // On the terrain layer, dissolving placeholders give the generic pack for building
            // parts or the placeholder block's pack. Otherwise the voxel under the feet is read:
            // values of 128 and above give the generic pack, lower values give their block's pack.
            if (this.raycastHits_movementSoundPack[hitIdx].collider.gameObject.layer == GlobalStaticCache.s_Layer_Terrain)
            {
                if (this.raycastHits_movementSoundPack[hitIdx].collider.gameObject.CompareTag("BUILDING_PLACEHOLDER_DISSOLVE"))
                {
                    if (this.raycastHits_movementSoundPack[hitIdx].collider.gameObject.GetComponent<BuildingPartGO>() != null)
                    {
                        return this.genericMovementSoundPack;
                    }
                    else
                    {
                        TerrainPlaceholderGO tgo = this.raycastHits_movementSoundPack[hitIdx].collider.gameObject.GetComponent<TerrainPlaceholderGO>();
                        if (tgo != null && tgo.tbt != null)
                        {
                            return tgo.tbt.movementSoundPack;
                        }
                    }
                }
                else
                {
                    Vector3Int position = new Vector3Int(
                        Mathf.FloorToInt(this.transform.position.x),
                        Mathf.FloorToInt(this.transform.position.y - 0.2f),
                        Mathf.FloorToInt(this.transform.position.z)
                    );

                    ulong chunkId;
                    uint voxelIdx;
                    ChunkManager.getChunkIdxAndTerrainArrayIdxFromWorldCoords(position.x, position.y, position.z, out chunkId, out voxelIdx);
                    byte terrainData = ChunkManager.chunks_getTerrainData(chunkId, voxelIdx);
                    if (terrainData != 0)
                    {
                        if (terrainData < 128)
                        {
                            TerrainBlockType tbt = ItemTemplateManager.getTerrainBlockTemplateByByteIdx(terrainData);
                            if (tbt != null && tbt.movementSoundPack != null)
                            {
                                return tbt.movementSoundPack;
                            }
                        }
                        else
                        {
                            return this.genericMovementSoundPack;
                        }
                    }
                }
                return null;
            }
            else
            {
                // Off the terrain layer, mineable world decor gets its own pack, other buildable
                // objects, elevator close-offs and natively managed objects get the generic pack,
                // and anything else is silent.
                BuildableObjectGO bogo = this.raycastHits_movementSoundPack[hitIdx].collider.gameObject.GetComponentInParent<BuildableObjectGO>();
                if (bogo != null)
                {
                    if (bogo.template != null && bogo.template.type == BuildableObjectTemplate.BuildableObjectType.WorldDecorMineAble)
                    {
                        return this.movementSoundPack_worldDecor;
                    }
                    else
                    {
                        return this.genericMovementSoundPack;
                    }
                }
                else
                {
                    if (this.raycastHits_movementSoundPack[hitIdx].collider.gameObject.GetComponentInParent<ElevatorCloseOffGO>() != null)
                    {
                        return this.genericMovementSoundPack;
                    }
                    else if (this.raycastHits_movementSoundPack[hitIdx].collider.gameObject.GetComponentInParent<NativelyManagedGO>() != null)
                    {
                        return this.genericMovementSoundPack;
                    }
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Zeroes vertical velocity, for example after the head hits a ceiling, so the rise stops at
    /// once.
    /// </summary>
    public void upperCollisionCB()
    {
        this.moveDirection.y = 0f;
    }

    /// <summary>
    /// Only acts while the character moves horizontally. Each axis off by more than 0.05 gains 0.15
    /// units per second toward the reported position, and the stored delta shrinks by 0.15 times
    /// speed times deltaTime. At speed 6 and 60 fps that is 0.015 per frame.
    /// </summary>
    void positionDeltaAutoAlign(ref Vector3 motion, Vector3 input, float moveSpeed, float deltaTime)
    {
        if (Mathf.Abs(input.x) > 0.01 || Mathf.Abs(input.z) > 0.01f)
        {
            if (this.positionDelta.x > 0.05f)
            {
                motion.x += RenderCharacter.WORLD_POSITION_UPDATE_AUTO_ALIGN_SPEED;
                this.positionDelta.x -= RenderCharacter.WORLD_POSITION_UPDATE_AUTO_ALIGN_SPEED * moveSpeed * deltaTime;
            }
            if (this.positionDelta.x < -0.05f)
            {
                motion.x -= RenderCharacter.WORLD_POSITION_UPDATE_AUTO_ALIGN_SPEED;
                this.positionDelta.x += RenderCharacter.WORLD_POSITION_UPDATE_AUTO_ALIGN_SPEED * moveSpeed * deltaTime;
            }
            if (this.positionDelta.z > 0.05f)
            {
                motion.z += RenderCharacter.WORLD_POSITION_UPDATE_AUTO_ALIGN_SPEED;
                this.positionDelta.z -= RenderCharacter.WORLD_POSITION_UPDATE_AUTO_ALIGN_SPEED * moveSpeed * deltaTime;
            }
            if (this.positionDelta.z < -0.05f)
            {
                motion.z -= RenderCharacter.WORLD_POSITION_UPDATE_AUTO_ALIGN_SPEED;
                this.positionDelta.z += RenderCharacter.WORLD_POSITION_UPDATE_AUTO_ALIGN_SPEED * moveSpeed * deltaTime;
            }
        }
    }

    /// <summary>
    /// Applies an authoritative position. It snaps only when off by more than 1 horizontally or 2
    /// vertically, and snaps yaw when the raw Euler difference exceeds 2 degrees. The remaining
    /// difference is left for positionDeltaAutoAlign and is zero after a snap.
    /// </summary>
    public void processPositionUpdate(Vector3 position, float eulerY)
    {
        if (Mathf.Abs(this.transform.position.x - position[0]) > 1f || Mathf.Abs(this.transform.position.y - position[1]) > 2f || Mathf.Abs(this.transform.position.z - position[2]) > 1f)
        {
            this.transform.position = position;
        }

        if (Mathf.Abs(this.transform.rotation.eulerAngles.y - eulerY) > 2f)
        {
            this.transform.rotation = Quaternion.Euler(0f, eulerY, 0f);
        }

        this.positionDelta = new Vector3(position.x - this.transform.position.x, position.y - this.transform.position.y, position.z - this.transform.position.z);
    }

    /// <summary>
    /// Resolves what a demolition would hit along the camera ray. It returns true with an entity,
    /// building-part byte, template, placeholder or power line. It returns false with the terrain
    /// or world-decor flag set when those are hit instead, or false with nothing set. The byte
    /// defaults to 255 when no building part is found.
    /// </summary>
    public bool getDemolitionInteractionTarget(float maxDistance, out BuildableObjectGO out_hitBuildableObjectGO, out ulong out_entityId, out byte out_bpByteIdx, out bool out_hitWorldDecor, out bool out_hitTerrain, out BuildableObjectTemplate out_targetBOT, out bool out_isPlaceholder, out int out_placeholderId, out PowerLineGO out_powerlineGO)
    {
        out_hitBuildableObjectGO = null;
        out_targetBOT = null;
        out_entityId = 0;
        out_bpByteIdx = 255;
        out_hitWorldDecor = false;
        out_hitTerrain = false;
        out_isPlaceholder = false;
        out_placeholderId = 0;
        out_powerlineGO = null;

        int layerMaskToUse = GlobalStaticCache.s_LayerMask_Default | GlobalStaticCache.s_LayerMask_BuildableObjectFullSize | GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize | GlobalStaticCache.s_LayerMask_Terrain | GlobalStaticCache.s_LayerMask_WorldDecor | GlobalStaticCache.s_LayerMask_TrainTracks | GlobalStaticCache.s_LayerMask_NoCharacterCollision | GlobalStaticCache.s_LayerMask_Critter;
        int hits = Physics.RaycastNonAlloc(this.cameraTransform.position, this.cameraTransform.forward, hitinfo_demolition, maxDistance, layerMaskToUse, QueryTriggerInteraction.Ignore);
        if (hits > 0)
        {
            int closestHitIdx = hitinfo_demolition.findNearestHit(hits);

            GameObject hitGO = hitinfo_demolition[closestHitIdx].collider.gameObject;
            // Default or critter hits only count when they are an elevator close-off, and are
            // redirected to its station.
            if (hitGO.layer == GlobalStaticCache.s_Layer_Default || hitGO.layer == GlobalStaticCache.s_Layer_Critter)
            {
                if (hitGO.CompareTag("ELEVATOR_CLOSE_OFF"))
                {
                    ElevatorCloseOffGO cogo = hitGO.GetComponentInParent<ElevatorCloseOffGO>();
                    if (cogo != null)
                    {
                        ElevatorStationGO esgo = cogo.getRelatedStation();
                        if (esgo == null)
                        {
                            return false;
                        }
                        hitGO = esgo.gameObject;
                        if (hitGO == null)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            // Power lines sit on the no-character-collision layer and are returned on their own.
            if (hitGO.layer == GlobalStaticCache.s_Layer_NoCharacterCollision)
            {
                PowerLineGO pgo = hitGO.GetComponent<PowerLineGO>();
                if (pgo != null)
                {
                    out_powerlineGO = pgo;
                    return true;
                }
                return false;
            }
            else if (hitGO.CompareTag("BUILDING_PLACEHOLDER_DISSOLVE"))
            {
                out_hitBuildableObjectGO = hitGO.GetComponentInParent<BuildableObjectGO>();
                if (out_hitBuildableObjectGO != null)
                {
                    if (out_hitBuildableObjectGO.template.type == BuildableObjectTemplate.BuildableObjectType.TerrainBlock)
                    {
                        out_hitTerrain = true;
                        return false;
                    }
                    else
                    {
                        out_targetBOT = out_hitBuildableObjectGO.template;
                        out_isPlaceholder = true;
                        out_placeholderId = out_hitBuildableObjectGO.placeholderId;

                        if (out_hitBuildableObjectGO.template.type == BuildableObjectTemplate.BuildableObjectType.BuildingPart)
                        {
                            Chunk chunk;
                            uint voxelIdx;
                            if (ChunkManager.getTerrainDataForWorldCoord(out_hitBuildableObjectGO.aabb.anchorToV3I(), out chunk, out voxelIdx) >= 128)
                            {//hit a building part gameobject with the aabb relating to a terrain voxel, meaning we actually hit a placeholder, let's grab actual terrain data here.
                                ulong entityId = 0;
                                byte blocktype = ChunkManager.chunks_getBuildingPartBlock(chunk.chunkId, voxelIdx, ref entityId);
                                out_entityId = entityId;
                                out_bpByteIdx = blocktype;
                            }
                            else
                            {
                                out_entityId = 0;
                                out_bpByteIdx = (byte)GameRoot.BuildingPartIdxLookupTable.getKeyByValue(out_hitBuildableObjectGO.template.id);
                            }
                            return true;
                        }
                        else
                        {
                            out_entityId = Character.DemolishBuildingByAnchorPositionEvent.buildingManager_tryGetBuildableEntityByAnchorPos(new v3i(out_hitBuildableObjectGO.aabb.anchorToV3I()), out_targetBOT.id);
                            return true;
                        }
                    }
                }
            }
            else if (hitGO.layer == GlobalStaticCache.s_Layer_WorldDecor)
            {
                out_hitWorldDecor = true;
                return false;
            }
            else if (hitGO.layer == GlobalStaticCache.s_Layer_Terrain)
            {
                // Terrain hits repeat the ray through getVoxelInteractionTarget with terrain tile
                // colliders excluded. That query shares hitinfo_generic, so any earlier generic
                // result is overwritten.
                Vector3Int targettedTerrainCoord;
                int faceHit;
                RaycastHit hitinfo;
                if (getVoxelInteractionTarget(maxDistance, out targettedTerrainCoord, out faceHit, out hitinfo, 0, GlobalStaticCache.s_LayerMask_TerrainTileCollider) != -1)
                {
                    Chunk chunk;
                    uint voxelIdx;
                    // Voxel values of 128 and above are building-part blocks, whose entity and
                    // template are returned; lower values only set the terrain flag.
                    if (ChunkManager.getTerrainDataForWorldCoord(targettedTerrainCoord, out chunk, out voxelIdx) >= 128)
                    {
                        ulong entityId = 0;
                        byte blocktype = ChunkManager.chunks_getBuildingPartBlock(chunk.chunkId, voxelIdx, ref entityId);
                        out_entityId = entityId;
                        out_bpByteIdx = blocktype;
                        out_targetBOT = ItemTemplateManager.getBuildableObjectTemplate(GameRoot.BuildingPartIdxLookupTable.table[out_bpByteIdx]);
                        return true;
                    }
                    else
                    {
                        out_hitTerrain = true;
                    }
                }
                return false;
            }
            else if (hitGO.layer == GlobalStaticCache.s_Layer_BuildableObjectFullSize || hitGO.layer == GlobalStaticCache.s_Layer_BuildableObjectPartialSize)
            {
                // Full-size objects carry the component on the hit object itself, while
                // partial-size ones carry it on a parent.
                if (hitGO.layer == GlobalStaticCache.s_Layer_BuildableObjectFullSize)
                {
                    out_hitBuildableObjectGO = hitGO.GetComponent<BuildableObjectGO>();
                }
                else if (hitGO.layer == GlobalStaticCache.s_Layer_BuildableObjectPartialSize)
                {
                    out_hitBuildableObjectGO = hitGO.GetComponentInParent<BuildableObjectGO>();
                }
                if (out_hitBuildableObjectGO == null)
                {
                    return false;
                }
                else
                {
                    // A walkway piece inside another walkway is redirected to its parent walkway.
                    if (out_hitBuildableObjectGO is WalkwayGO && ((WalkwayGO)out_hitBuildableObjectGO).intraWalkwayParent != null)
                    {
                        out_hitBuildableObjectGO = ((WalkwayGO)out_hitBuildableObjectGO).intraWalkwayParent;
                        if (out_hitBuildableObjectGO == null)
                        {
                            return false;
                        }
                    }

                    if (!(out_hitBuildableObjectGO is BuildingPartGO)) // building part needs to specifically handled by the terrain hit case above, this case can never deliver building part data from block type or entityid
                    {
                        if (EntityManager.checkForEntityType(out_hitBuildableObjectGO.relatedEntityId, 23))
                        { //pipe placeholder, these don't drop materials, only demolish
                            return false;
                        }
                    }
                    out_entityId = out_hitBuildableObjectGO.relatedEntityId;
                    out_targetBOT = out_hitBuildableObjectGO.template;
                    return true;
                }
            }
            else if (hitGO.layer == GlobalStaticCache.s_Layer_TrainTracks)
            {
                // Track hits return the track entity with the building-part byte set to 0.
                out_hitBuildableObjectGO = null;
                out_bpByteIdx = 0;
                TrainTracksGO tgo = hitGO.GetComponentInParent<TrainTracksGO>();
                if (tgo == null)
                {
                    return false;
                }
                out_entityId = tgo.entityId;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the train vehicle only when the nearest hit is on the Default layer under a train
    /// top; every other outcome returns null.
    /// </summary>
    public TrainVehicleGO getDemolitionInteractionTargetForTrainVehicle(float maxDistance)
    {
        int layerMaskToUse = GlobalStaticCache.s_LayerMask_Default | GlobalStaticCache.s_LayerMask_BuildableObjectFullSize | GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize | GlobalStaticCache.s_LayerMask_Terrain | GlobalStaticCache.s_LayerMask_WorldDecor | GlobalStaticCache.s_LayerMask_TrainTracks;
        int hits = Physics.RaycastNonAlloc(this.cameraTransform.position, this.cameraTransform.forward, hitinfo_demolition, maxDistance, layerMaskToUse, QueryTriggerInteraction.Ignore);
        if (hits > 0)
        {
            int closestHitIdx = hitinfo_demolition.findNearestHit(hits);
            if (hitinfo_demolition[closestHitIdx].collider.gameObject.layer == GlobalStaticCache.s_Layer_Default)
            {
                TrainTopGO tgo = hitinfo_demolition[closestHitIdx].collider.gameObject.GetComponentInParent<TrainTopGO>();
                if (tgo != null)
                {
                    return tgo.parentTrainVehicle;
                }
            }
            else
            {
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Static, so all characters share this 256-entry buffer for interactable-object queries.
    /// </summary>
    private static RaycastHit[] _hitResults_interactableObjects = new RaycastHit[256];

    //Here to make unnessary getComponent calls as this will be called every frame, we want to keep reusing a hit result
    //this does mean that we cannot call getDefaultRaycastTarget inside this loop until that specific result has been acted on.
    private RaycastHit[] hitinfo_generic;
    /// <summary>
    /// Returns the layer of the first hit in sorted order that is not a tagged passthrough terrain
    /// tile collider, or -1 with an empty hit when none remains. Extra layers are added to the mask
    /// before the exclusions are removed, so an exclusion wins.
    /// </summary>
    public int getDefaultRaycastTarget(float maxDistance, out RaycastHit hitInfo, int additionalLayers = 0, int excludeLayers = 0)
    {
        int layerMaskToUse = GlobalStaticCache.s_LayerMask_Default | GlobalStaticCache.s_LayerMask_Terrain | GlobalStaticCache.s_LayerMask_TerrainTileCollider | GlobalStaticCache.s_LayerMask_BuildableObjectFullSize | GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize | GlobalStaticCache.s_LayerMask_InteractableObject | GlobalStaticCache.s_LayerMask_WorldDecor;
        layerMaskToUse |= additionalLayers;
        layerMaskToUse &= ~excludeLayers;
        int hits = Physics.RaycastNonAlloc(this.cameraTransform.position, this.cameraTransform.forward, hitinfo_generic, maxDistance, layerMaskToUse, QueryTriggerInteraction.Ignore);
        if (hits > 0)
        {
            hitinfo_generic.sort(hits);

            for (int i = 0; i < hits; i++)
            {
                //ignore terrain tile collider gas passthrough
                if (!(hitinfo_generic[i].collider.gameObject.layer == GlobalStaticCache.s_Layer_TerrainTileCollider && hitinfo_generic[i].collider.gameObject.CompareTag("NO_TTC_INTERACTION")))
                {
                    hitInfo = hitinfo_generic[i];
                    return hitinfo_generic[i].collider.gameObject.layer;
                }
            }
        }
        hitInfo = new RaycastHit();
        return -1;
    }

    /// <summary>
    /// Chooses the voxel to build against. The face code is 0 to 5 for +x, -x, +y, -y, +z, -z, and
    /// stays 0 for any normal that is not near an axis. Partial-size colliders other than boxes and
    /// passthrough tile colliders are skipped.
    /// </summary>
    public int getConstructionRaycastInteractionTarget(float maxDistance, out Vector3Int targetCube, out int faceTarget, out RaycastHit hitInfo, Vector3Int objectSizeInWorldSpace, int additionalLayers = 0, int excludeLayers = 0)
    {
        int layerMaskToUse = GlobalStaticCache.s_LayerMask_Terrain | GlobalStaticCache.s_LayerMask_TerrainTileCollider | GlobalStaticCache.s_LayerMask_BuildableObjectFullSize | GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize;
        layerMaskToUse |= additionalLayers;
        layerMaskToUse &= ~excludeLayers;
        bool coordNegotiatedX = false;
        bool coordNegotiatedY = false;
        bool coordNegotiatedZ = false;
        int hits = Physics.RaycastNonAlloc(this.cameraTransform.position, this.cameraTransform.forward, hitinfo_generic, maxDistance, layerMaskToUse, QueryTriggerInteraction.Ignore);
        if (hits > 0)
        {
            hitinfo_generic.sort(hits);

            for (int i = 0; i < hits; i++)
            {
                //ignore terrain tile collider gas passthrough
                if (!(hitinfo_generic[i].collider.gameObject.layer == GlobalStaticCache.s_Layer_TerrainTileCollider && hitinfo_generic[i].collider.gameObject.CompareTag("NO_TTC_INTERACTION")))
                {
                    if (!(hitinfo_generic[i].collider.gameObject.layer == GlobalStaticCache.s_Layer_BuildableObjectPartialSize && hitinfo_generic[i].collider.GetType() != typeof(BoxCollider)))
                    {
                        hitInfo = hitinfo_generic[i];
                        faceTarget = 0;
                        if (hitinfo_generic[i].normal.x > 0.95f)
                        {
                            faceTarget = 0;
                        }
                        else if (hitinfo_generic[i].normal.x < -0.95f)
                        {
                            faceTarget = 1;
                        }
                        else if (hitinfo_generic[i].normal.y > 0.95f)
                        {
                            faceTarget = 2;
                            // On a top face, an even object size along x or z switches that axis
                            // from floor to round, so even-sized objects centre on a voxel
                            // boundary.
                            if (objectSizeInWorldSpace.x % 2 == 0)
                            {
                                coordNegotiatedX = true;
                            }
                            if (objectSizeInWorldSpace.z % 2 == 0)
                            {
                                coordNegotiatedZ = true;
                            }
                        }
                        else if (hitinfo_generic[i].normal.y < -0.95f)
                        {
                            faceTarget = 3;
                        }
                        else if (hitinfo_generic[i].normal.z > 0.95f)
                        {
                            faceTarget = 4;
                        }
                        else if (hitinfo_generic[i].normal.z < -0.95f)
                        {
                            faceTarget = 5;
                        }

                        // The world-decor branch is only reachable when additionalLayers adds that
                        // layer; it floors the raw hit point.
                        if (hitinfo_generic[i].collider.gameObject.layer == GlobalStaticCache.s_Layer_WorldDecor)
                        {
                            Vector3 targetPoint = hitinfo_generic[i].point;
                            targetCube = new Vector3Int(Mathf.FloorToInt(targetPoint.x), Mathf.FloorToInt(targetPoint.y), Mathf.FloorToInt(targetPoint.z));
                        }
                        else
                        {
                            // The target steps back into the hit voxel, by 0.5 for flooring and
                            // 0.6 for rounding. For a hit at (4.3, 3.0, 7.8) with an up normal,
                            // floor gives (4, 2, 7) and round gives (4, 2, 8); a 2 by 2 object
                            // takes (4, 2, 8). A top face more than 0.1 above a whole number
                            // rounds y instead.
                            bool allowYPrecision = false;
                            if (faceTarget == 2 && hitinfo_generic[i].point.y % 1f > 0.1f)
                            {
                                allowYPrecision = true;
                            }
                            Vector3 adjustedPoint_floor = hitinfo_generic[i].point + hitinfo_generic[i].normal * (-0.5f);
                            Vector3Int adjustedCubeTarget_floor = new Vector3Int(Mathf.FloorToInt(adjustedPoint_floor.x), allowYPrecision ? Mathf.RoundToInt(adjustedPoint_floor.y) : Mathf.FloorToInt(adjustedPoint_floor.y), Mathf.FloorToInt(adjustedPoint_floor.z));
                            Vector3 adjustedPoint_round = hitinfo_generic[i].point + hitinfo_generic[i].normal * (-0.6f);
                            Vector3Int adjustedCubeTarget_round = new Vector3Int(Mathf.RoundToInt(adjustedPoint_round.x), Mathf.RoundToInt(adjustedPoint_round.y), Mathf.RoundToInt(adjustedPoint_round.z));

                            targetCube = adjustedCubeTarget_floor;
                            if (coordNegotiatedX)
                            {
                                targetCube.x = adjustedCubeTarget_round.x;
                            }
                            if (coordNegotiatedY)
                            {
                                targetCube.y = adjustedCubeTarget_round.y;
                            }
                            if (coordNegotiatedZ)
                            {
                                targetCube.z = adjustedCubeTarget_round.z;
                            }
                        }
                        return hitinfo_generic[i].collider.gameObject.layer;
                    }
                }
            }
        }

        targetCube = new Vector3Int(0, 0, 0);
        faceTarget = 0;
        hitInfo = new RaycastHit();
        return -1;
    }

    /// <summary>
    /// Same hit filtering and face codes as the construction query, but the target steps back only
    /// 0.2 into the surface. A hit at (5.0, 2.7, 3.4) on a +x face gives (4, 2, 3).
    /// </summary>
    public int getVoxelInteractionTarget(float maxDistance, out Vector3Int targetCube, out int faceTarget, out RaycastHit hitInfo, int additionalLayers = 0, int excludeLayers = 0)
    {
        int layerMaskToUse = GlobalStaticCache.s_LayerMask_Default | GlobalStaticCache.s_LayerMask_Terrain | GlobalStaticCache.s_LayerMask_TerrainTileCollider | GlobalStaticCache.s_LayerMask_BuildableObjectFullSize | GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize | GlobalStaticCache.s_LayerMask_WorldDecor;
        layerMaskToUse |= additionalLayers;
        layerMaskToUse &= ~excludeLayers;
        int hits = Physics.RaycastNonAlloc(this.cameraTransform.position, this.cameraTransform.forward, hitinfo_generic, maxDistance, layerMaskToUse, QueryTriggerInteraction.Ignore);
        if (hits > 0)
        {
            hitinfo_generic.sort(hits);
            for (int i = 0; i < hits; i++)
            {
                //ignore terrain tile collider gas passthrough
                if (!(hitinfo_generic[i].collider.gameObject.layer == GlobalStaticCache.s_Layer_TerrainTileCollider && hitinfo_generic[i].collider.gameObject.CompareTag("NO_TTC_INTERACTION")))
                {
                    if (!(hitinfo_generic[i].collider.gameObject.layer == GlobalStaticCache.s_Layer_BuildableObjectPartialSize && hitinfo_generic[i].collider.GetType() != typeof(BoxCollider)))
                    {
                        hitInfo = hitinfo_generic[i];
                        faceTarget = 0;
                        if (hitinfo_generic[i].normal.x > 0.95f)
                        {
                            faceTarget = 0;
                        }
                        else if (hitinfo_generic[i].normal.x < -0.95f)
                        {
                            faceTarget = 1;
                        }
                        else if (hitinfo_generic[i].normal.y > 0.95f)
                        {
                            faceTarget = 2;
                        }
                        else if (hitinfo_generic[i].normal.y < -0.95f)
                        {
                            faceTarget = 3;
                        }
                        else if (hitinfo_generic[i].normal.z > 0.95f)
                        {
                            faceTarget = 4;
                        }
                        else if (hitinfo_generic[i].normal.z < -0.95f)
                        {
                            faceTarget = 5;
                        }

                        bool negotiateHit = false;
                        // Non-box colliders outside terrain and tile layers have no reliable voxel
                        // face, so the face becomes -1 and the raw point is floored instead.
                        if (!(hitinfo_generic[i].collider.GetType() == typeof(BoxCollider)) && hitinfo_generic[i].collider.gameObject.layer != GlobalStaticCache.s_Layer_Terrain && hitinfo_generic[i].collider.gameObject.layer != GlobalStaticCache.s_Layer_TerrainTileCollider)
                        {
                            negotiateHit = true;
                        }

                        if (negotiateHit)
                        {
                            faceTarget = -1;
                            Vector3 targetPoint = hitinfo_generic[i].point;
                            targetCube = new Vector3Int(Mathf.FloorToInt(targetPoint.x), Mathf.FloorToInt(targetPoint.y), Mathf.FloorToInt(targetPoint.z));
                        }
                        else
                        {
                            Vector3 adjustedPoint = hitinfo_generic[i].point + hitinfo_generic[i].normal * (-0.2f);
                            targetCube = new Vector3Int(Mathf.FloorToInt(adjustedPoint.x), Mathf.FloorToInt(adjustedPoint.y), Mathf.FloorToInt(adjustedPoint.z));
                        }
                        return hitinfo_generic[i].collider.gameObject.layer;
                    }
                }
            }
        }

        targetCube = new Vector3Int(0, 0, 0);
        faceTarget = 0;
        hitInfo = new RaycastHit();
        return -1;
    }

    /// <summary>
    /// Includes trigger colliders and skips door vicinity triggers. The first Default or Terrain
    /// hit blocks the view, and the first interactable hit before that is returned. The 2-unit
    /// reach is scaled by GameRoot's multiplier for the camera pitch.
    /// </summary>
    public bool isLookingAtInteractibleObject(out GameObject out_hitGO)
    {
        int layerMaskToUse = GlobalStaticCache.s_LayerMask_Default | GlobalStaticCache.s_LayerMask_Terrain | GlobalStaticCache.s_LayerMask_InteractableObject;

        float useDistance = INTERACTIBLE_OBJECT_RAYCAST_DISTANCE;

        useDistance *= GameRoot.getAngleMultiplier(this.cameraTransform.localRotation.eulerAngles.x);

        int hits = Physics.RaycastNonAlloc(getLookRay(), _hitResults_interactableObjects, useDistance, layerMaskToUse, QueryTriggerInteraction.Collide);
        if (hits > 0)
        {
            _hitResults_interactableObjects.sort(hits);

            for (int i = 0; i < hits; i++)
            {
                if (!_hitResults_interactableObjects[i].collider.gameObject.CompareTag("DOOR_VICINITY_TRIGGER"))
                {
                    if (_hitResults_interactableObjects[i].collider.gameObject.layer == GlobalStaticCache.s_Layer_Default || _hitResults_interactableObjects[i].collider.gameObject.layer == GlobalStaticCache.s_Layer_Terrain)
                    {
                        break;
                    }
                    else if (_hitResults_interactableObjects[i].collider.gameObject.layer == GlobalStaticCache.s_Layer_InteractableObject)
                    {
                        out_hitGO = _hitResults_interactableObjects[i].collider.gameObject;
                        return true;
                    }
                }
            }
        }
        out_hitGO = null;
        return false;
    }

    /// <summary>
    /// Floors the point the given distance along the main camera's view into a voxel coordinate.
    /// </summary>
    public Vector3Int getGhostLookTarget(float distance)
    {
        UnityEngine.Vector3 lookPoint = GameRoot.getMainCamera().transform.position + GameRoot.getMainCamera().transform.forward * distance;
        return new Vector3Int(Mathf.FloorToInt(lookPoint.x), Mathf.FloorToInt(lookPoint.y), Mathf.FloorToInt(lookPoint.z));
    }

    /// <summary>
    /// Remote characters have no cameraTransform, so their look ray starts at the feet along the
    /// body's forward direction.
    /// </summary>
    public Ray getLookRay()
    {
        if (this.cameraTransform == null)
        {
            return new Ray(this.transform.position, this.transform.forward);
        }
        else
        {
            return new Ray(this.cameraTransform.position, this.cameraTransform.forward);
        }
    }

    /// <summary>
    /// Last frame's look deltas, not absolute angles; Update uses yRot for the turn-in-place flags
    /// and speed.
    /// </summary>
    [HideInInspector]
    public float yRot;

    [HideInInspector]
    public float xRot;

    public void mouseLookRotation()
    {
        // Reads this frame's look deltas into the fields, then applies them.
        computeCameraRotation(out yRot, out xRot);
        updateRotation(xRot, yRot);
    }

    /// <summary>
    /// Applies pitch only; positive values tilt the view upward because updateRotation negates
    /// pitch.
    /// </summary>
    public void tiltCamera(float amountInDegrees)
    {
        updateRotation(amountInDegrees, 0f);
    }

    /// <summary>
    /// Yaw turns the whole body and pitch turns only the camera, clamped to ±89.5 degrees. Requires
    /// cameraTransform, so it only works for the client-controlled character.
    /// </summary>
    public void updateRotation(float xRot, float yRot)
    {
        characterTargetRot *= Quaternion.Euler(0f, yRot, 0f);
        cameraTargetRot *= Quaternion.Euler(-xRot, 0f, 0f);

        cameraTargetRot = ClampRotationAroundXAxis(cameraTargetRot, RenderCharacter.minCameraXRotation, RenderCharacter.maxCameraXRotation);

        this.transform.rotation = characterTargetRot;
        cameraTransform.localRotation = cameraTargetRot;
    }

    public void computeCameraRotation(out float y_rot, out float x_rot)
    {
        SettingsSaveData settings = GlobalStateManager.getSettingsData();

        // Controller input is scaled by deltaTime times 50, which equals 1 at 50 fps; mouse input
        // is not scaled.
        float timeCapComp = CursorManager.singleton.WasLastUsedController() ? UnityEngine.Time.deltaTime * 50f : 1f;
        y_rot = this.rewiredPlayer.GetAxis("Mouse X") * timeCapComp * mouseXSensitivity;
        x_rot = this.rewiredPlayer.GetAxis("Mouse Y") * timeCapComp * mouseYSensitivity;

        if (settings.invert_mouse_y == 1)
        {
            x_rot = x_rot * -1f;
        }

        if (settings.invert_mouse_x == 1)
        {
            y_rot = y_rot * -1f;
        }
    }

    /// <summary>
    /// Scales the quaternion so w is 1, which makes x the tangent of half the pitch, then clamps
    /// that angle and writes it back. A 100 degree pitch gives tan 50° ≈ 1.19, is clamped to 89.5,
    /// and becomes tan 44.75° ≈ 0.991.
    /// </summary>
    public static Quaternion ClampRotationAroundXAxis(Quaternion q, float min_angle, float max_angle)
    {
        q.x /= q.w;
        q.y /= q.w;
        q.z /= q.w;
        q.w = 1.0f;

        float angleX = 2.0f * Mathf.Rad2Deg * Mathf.Atan(q.x);

        angleX = Mathf.Clamp(angleX, min_angle, max_angle);

        q.x = Mathf.Tan(Mathf.Deg2Rad * 0.5f * angleX);

        return q;
    }

    public void spotLightToggle(bool newState)
    {
        if(this.headLamp == null)
        {
            return;
        }
        this.headLamp.setHeadLamp(newState);
    }

    /// <summary>
    /// Callbacks for iterateChildren when putting rigs and props on the matching layer.
    /// </summary>
    public void setLayerToClientCharacter(GameObject go)
    {
        go.layer = GlobalStaticCache.s_Layer_ClientCharacter;
    }

    public void setLayerToCharacter(GameObject go)
    {
        go.layer = GlobalStaticCache.s_Layer_Character;
    }


    /// <summary>
    /// Swaps between the template's static and default controllers on the current rig's animator.
    /// </summary>
    public void setAnimationController(bool isStatic)
    {
        if (isStatic)
        {
            this.animator.runtimeAnimatorController = characterTemplate.rac_staticAnim;
        }
        else
        {
            this.animator.runtimeAnimatorController = characterTemplate.rac_default;
        }
    }

    public Vector3 _getMoveDirection()
    {
        return moveDirection;
    }

    /// <summary>
    /// Does nothing unless the held prop is a detonator; otherwise it starts both the prop's own
    /// animation and the body trigger.
    /// </summary>
    public void triggerExplosiveDetonator()
    {
        if (rightHandPrefab == null || !(rightHandPrefab is DynamiteRemoteControlHH))
        {
            return;
        }
        ((DynamiteRemoteControlHH)rightHandPrefab).triggerDetonationAnimation();
        this.animator.SetTrigger("ExplosivesDetonatorTrigger");
    }

    /// <summary>
    /// Does nothing unless the held prop is dynamite; the prop animation and the body throw trigger
    /// start together.
    /// </summary>
    public void triggerDynamiteThrow()
    {
        if (rightHandPrefab == null || !(rightHandPrefab is DynamiteHH))
        {
            return;
        }
        ((DynamiteHH)rightHandPrefab).triggerThrowAimation3rdPerson();
        this.animator.SetTrigger("ExplosivesC4Throw");
    }

    public void despawn()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Fires on both entering and leaving liquid. It stamps the time that drives the swim blend and
    /// the diving window, and plays a splash with delayed foley.
    /// </summary>
    private void onSwimStateChanged(bool to)
    {
        swimStateChangeTime = Time.time;

        var liquidStepSounds = ResourceDB.resourceLinker.audioClip_liquidStepSounds;
        var foleyClips = isClientControlled ? ResourceDB.resourceLinker.audioClips_characterFoley_walking_stereo : ResourceDB.resourceLinker.audioClips_characterFoley_walking_mono;
        audioSource_footsteps.PlayOneShot(liquidStepSounds[UnityEngine.Random.Range(0, liquidStepSounds.Length)]);
        StartCoroutine(PlayFoleyDelayed(0.06f, foleyClips[lastFoleySfxIdx_running]));
    }

    /// <summary>
    /// Stores the latest preview state from a remote player and stamps when it arrived. For the
    /// same template, a yaw change (or a free-rotation change for rotatable templates) stamps the
    /// placeholder's orientation-change time. Upgrade mode or a drag-mode toggle sets that time to
    /// -1 instead.
    /// </summary>
    public void processBuildModePreviewUpdate(BuildingModeHelpers.BuildModePreviewSyncData data)
    {
        buildModePreviewLastUpdate = Time.time;

        if (data.botId != 0)
        {
            if (data.botId == buildModePreviewSyncData.botId)
            {
                BuildableObjectTemplate targetBot = ItemTemplateManager.getBuildableObjectTemplate(data.botId);
                if (!targetBot.canBeRotatedAroundXAxis && data.regular_buildOrientationY != buildModePreviewSyncData.regular_buildOrientationY)
                {
                    buildingModePreviewPlaceholderInstance.buildOrientationChanged = Time.time;
                }

                if (targetBot.canBeRotatedAroundXAxis && data.regular_buildOrientationUnlocked != buildModePreviewSyncData.regular_buildOrientationUnlocked)
                {
                    buildingModePreviewPlaceholderInstance.buildOrientationChanged = Time.time;
                }

                if (data.regular_isUpgrade)
                {
                    buildingModePreviewPlaceholderInstance.buildOrientationChanged = -1f;
                }
                else if (buildModePreviewSyncData.regular_isUpgrade && !data.regular_isUpgrade)
                {
                    buildingModePreviewPlaceholderInstance.buildOrientationChanged = -1f;
                }

                if (buildModePreviewSyncData.dragModeActive != data.dragModeActive)
                {
                    buildingModePreviewPlaceholderInstance.buildOrientationChanged = -1f;
                }
            }
        }

        buildModePreviewSyncData = data;

        buildModePreviewDragModeWorkingData.syncData = data.dragModeSyncData;
    }

    private void buildModePreviewRenderUpdate()
    {
        // Runs every Update for remote characters. A template id of 0 means no preview and is
        // passed through as null to ensureBuildingPlaceholder.
        BuildableObjectTemplate targetBot = buildModePreviewSyncData.botId == 0 ? null : ItemTemplateManager.getBuildableObjectTemplate(buildModePreviewSyncData.botId);
        this.buildingModePreviewPlaceholderInstance.ensureBuildingPlaceholder(targetBot, buildModePreviewSyncData.itemMode, true);

        if (targetBot != null)
        {
            Quaternion useOrientation = buildModePreviewSyncData.regular_buildOrientationUnlocked;
            if (!targetBot.canBeRotatedAroundXAxis)
            {
                // Templates that cannot tilt use 90-degree yaw steps; a stored value of 3 gives
                // 270 degrees.
                useOrientation = Quaternion.Euler(0, buildModePreviewSyncData.regular_buildOrientationY * 90, 0);
            }

            buildingModePreviewPlaceholderInstance.updatePositonAndRotation(buildModePreviewSyncData.regular_position, useOrientation, true, buildModePreviewSyncData.dragModeActive);
            buildingModePreviewPlaceholderInstance.setBuildableTint(buildModePreviewSyncData.regular_isBuildable, true);

            if (buildModePreviewSyncData.dragModeActive)
            {
                // Drag mode is recomputed from scratch each frame from the synced target cube.
                this.buildModePreviewDragModeWorkingData.cleanupMatrixData();

                int step = 0;
                bool dud = false;
                Vector3Int dragTarget = buildModePreviewSyncData.dragMode_targetCube;
                BuildingModeHelpers._handleDragMode(
                    this.buildModePreviewDragModeWorkingData,
                    this.relatedCharacter,
                    ItemTemplateManager.getItemTemplate(buildModePreviewSyncData.itemTemplateId),
                    targetBot,
                    buildModePreviewSyncData.itemMode,
                    ref dragTarget,
                    ref step,
                    ref dud,
                    0,
                    ref buildModePreviewSyncData.dragMode_hasEnoughItems,
                    true
                );
            }
        }

        // If no preview update has arrived for 5 s, the stored preview data is reset.
        if (buildModePreviewLastUpdate + 5f < Time.time)
        {
            this.cleanUpBuildModePreview();
        }
    }

    float buildModePreviewLastUpdate = 0f;
    BuildingModeHelpers.BuildModePreviewSyncData buildModePreviewSyncData;

    private void cleanUpBuildModePreview()
    {
        buildModePreviewSyncData.reset();
    }

    /// <summary>
    /// Only takes effect while debug commands are enabled, where Update reads these speeds.
    /// </summary>
    public void _dbgSetMovementSpeed(float walkSpeed, float sprintSpeed)
    {
        this._dbg_walkSpeed = walkSpeed;
        this._dbg_sprintSpeed = sprintSpeed;
    }

    /// <summary>
    /// Play-mode gizmos show the auto-climb probe direction in magenta and the two chunk frustum
    /// edge directions, rotated by the body, in red and blue.
    /// </summary>
    private void OnDrawGizmos()
    {
        if(!Application.isPlaying)
        {
            return;
        }
        //local direction
        Vector3 dirToUse = _dbg_moveDirection;
        dirToUse.y = 0f;

        Gizmos.color = Color.cyan;

        Gizmos.DrawLine(this.transform.position + new Vector3(0f, 0.5f, 0f), this.transform.position + new Vector3(0f, 0.5f, 0f) + dirToUse);

        Gizmos.DrawSphere(this.transform.position + new Vector3(0f, 1.3f, 0f), 0.3f);
        Gizmos.DrawSphere(this.transform.position + new Vector3(0f, 2.5f, 0f), 0.3f);

        Gizmos.DrawLine(this.transform.position + new Vector3(0f, 0.9f, 0f), this.transform.position + new Vector3(0f, 0.9f, 0f) + this.transform.forward);

        Gizmos.color = Color.magenta;
        Gizmos.DrawLine(this.transform.position + new Vector3(0f, 0.6f, 0f), this.transform.position + new Vector3(0f, 0.6f, 0f) + _dbg_sphereCastDirectionAutoClimb);

        Quaternion adjustmentFrustum0_local = ChunkManager.CharacterFrustumQ0;
        Quaternion adjustmentFrustum1_local = ChunkManager.CharacterFrustumQ1;
        Quaternion adjustmentFrustum0_world = adjustmentFrustum0_local * (this.transform.rotation);
        Quaternion adjustmentFrustum1_world = adjustmentFrustum1_local * (this.transform.rotation);
        
        Gizmos.color = Color.red;
        Gizmos.DrawLine(this.transform.position, this.transform.position + adjustmentFrustum0_world * new Vector3(10f, 0f, 0f));
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(this.transform.position, this.transform.position + adjustmentFrustum1_world * new Vector3(10f, 0f, 0f));
    }

    /// <summary>
    /// Profiler markers around the transform sync and the animator upload.
    /// </summary>
    private class Markers
    {
        public static readonly ProfilerMarker syncTransforms = new ProfilerMarker("syncTransforms");
        public static readonly ProfilerMarker updateAnimator = new ProfilerMarker("updateAnimator");
    }
}
