/*
 * Presents a critter whose target position, look target and state are pushed in from outside
 * through setData. LateUpdate smooths the rendered position toward the destination, plays out
 * timed turns toward the look target, and drives animator parameters. setData decides when a new
 * turn starts and when the position snaps; LateUpdate advances that turn and holds off movement
 * until it ends. Interactions trigger animations, speech timers and sounds, and onHurt queues a
 * hurt interaction through GameRoot subject to a cooldown. In the INTERACTION state, the look
 * target is also handed to a CuriousBehaviour on the same object.
 */
using UnityEngine;
using System;
public class NativelyManagedCritterController : MonoBehaviour {
    public NativelyManagedCritterGO parentNativelyManagedGO;

    public Animator animator;
    public Rigidbody rigidBody;
    public LayerMask moveLayerMask;
    public Collider critterCollider;

    public float moveSpeed = 1.6f;
    /// <summary>
    /// This is the maximum smoothing speed used in both jump states.
    /// </summary>
    private float jumpSpeed = 1.6f;
    public float fallSpeed = 9.8f;
    /// <summary>
    /// This is the duration of each turn in seconds; LateUpdate divides the elapsed turn time by
    /// it.
    /// </summary>
    public float rotationTime = -1.0f;
    public bool canCrouch = true;
    public bool canJump = true;

    //Critter State Properties
    private Vector3 destination;
    private float stateExitTime;
    private float stateStartTime;
    /// <summary>
    /// A negative value means no turn is in progress; zero or more is the elapsed time of the
    /// current turn.
    /// </summary>
    private float rotationTimeDelta = -1.0f;
    private Quaternion sourceRotation;
    private Quaternion targetRotation;
    /// <summary>
    /// The state stays INVALID until the first setData, and leaving INVALID snaps the render
    /// position.
    /// </summary>
    private NativelyManagedCritterGO.eCritterState currentState = NativelyManagedCritterGO.eCritterState.INVALID;

    //Animation State Properties
    private Vector3 lastPosition;
    private Vector3 velocity;
    private Vector3 renderPosition;
    private float currentSpeed;
    private float speedVelocity;
    private float currentTurnSpeed;
    private float turnSpeedVelocity;
    private bool pendingJump = false;
    private bool isJumping = false;
    private Vector3 lookTarget;
    private Vector3 ikLookTarget;
    private bool isHurt = false;

    //Misc State Properties
    private bool firstFrame = true;
    /// <summary>
    /// This offset is added to every incoming look target before it is used for CuriousBehaviour.
    /// </summary>
    private Vector3 ikLookTargetOffset = new Vector3(0, 1.5f, 0);
    public AudioClip[] randomIdleStateSounds;
    public AudioSource audioSource;
    public AudioClip[] randomHurtSounds;
    private float hurtCooldownTime = 0.5f;
    private float lastHurtTime;
    /// <summary>
    /// Seconds of speaking time granted by each talk interaction.
    /// </summary>
    const float speakTime = 4.5f;
    private float speakingTimeRemaining = 0.0f;

    //Animation Layer Indices
    private int defaultAnimationLayerIndex = 0;
    private int crouchAnimationLayerIndex = 0;
    private int randomStateValue = 0;

    public void Awake() {
        // Layers are looked up by name; Unity returns -1 for a missing layer.
        defaultAnimationLayerIndex = animator.GetLayerIndex("Default");
        crouchAnimationLayerIndex = animator.GetLayerIndex("Crouching");
    }

    public void OnEnable() {
        // Re-arming firstFrame makes the next setData snap to its target instead of gliding there.
        firstFrame = true;
    }

    public Vector3 getRenderPosition() {
        if (firstFrame) {
            // Before any data has arrived, the parent's position is reported.
            return transform.parent.position;
        } else {
            return renderPosition;
        }
    }

    public void setData(Vector3 target_position, Vector3 new_look_target, NativelyManagedCritterGO.eCritterState critter_state, bool allowPlayChatterSFX) {
        // The first call after enabling places the critter directly at the target.
        if (firstFrame) {
            renderPosition = target_position;
            destination = target_position;

            firstFrame = false;
        }

        ikLookTarget = new_look_target + ikLookTargetOffset;

        if (critter_state == NativelyManagedCritterGO.eCritterState.INTERACTION) {
            if (gameObject.TryGetComponent<CuriousBehaviour>(out var curiousObject)) {
                curiousObject.SetTarget(ikLookTarget, CuriousBehaviour.MAX_CURIOSITY);
            }
        } else {
            if (gameObject.TryGetComponent<CuriousBehaviour>(out var curiousObject)) {
                curiousObject.ClearTarget();
            }
        }

        // The look target is flattened to the critter's height so LookAt only yaws.
        Vector3 look_target_temp = new_look_target;
        look_target_temp.y = renderPosition.y;
        lookTarget = look_target_temp;
        
        bool rotate = false;
        // A state change, or a destination that moves more than about 0.32 units (squared distance
        // 0.1), counts as a new state: the timer restarts, a new random value from 0 to 9 is
        // drawn, and a turn is allowed.
        if (currentState != critter_state || Vector3.SqrMagnitude(target_position - destination) > 0.1f) {
            rotate = true;
            stateStartTime = Time.time;
            NativelyManagedCritterGO.eCritterState prevState = currentState;
            currentState = critter_state;
            randomStateValue = UnityEngine.Random.Range(0, 10);
            //Update refs and reset our 'render position' to our target position
            if (critter_state == NativelyManagedCritterGO.eCritterState.SUMMONED || prevState == NativelyManagedCritterGO.eCritterState.INVALID) {
                renderPosition = target_position;
            }
            destination = target_position;

            switch (currentState) {
                case NativelyManagedCritterGO.eCritterState.FALLING: break;
                case NativelyManagedCritterGO.eCritterState.JUMP_UP:
                case NativelyManagedCritterGO.eCritterState.JUMP_DOWN: {
                    // The jump is held as pending and only fires after any turn has finished.
                    pendingJump = true;
                    break;
                }
                case NativelyManagedCritterGO.eCritterState.IDLE: {
                    if (allowPlayChatterSFX) {
                        playRandomSound(randomIdleStateSounds, audioSource);
                    }
                    break;
                }
            }
        }

        transform.position = renderPosition;

        // LookAt is used only to measure the facing toward the target; the transform is then put
        // back to its prior rotation.
        Quaternion _tempCurrentRot = this.sourceRotation;
        this.sourceRotation = transform.rotation;
        // snap to look target
        transform.LookAt(lookTarget);
        Quaternion rotationAtTargetDirection = transform.rotation;
        // rotate to last 
        transform.rotation = this.sourceRotation;
        // && binds tighter than ||, so a turn starts either when rotate is set and the facing is
        // more than 5 degrees off, or whenever the look target has drifted more than 5 degrees
        // from the current turn's goal.
        if (rotate && Mathf.Abs(YRotation(this.sourceRotation, rotationAtTargetDirection)) > 5.0f || Mathf.Abs(YRotation(this.targetRotation, rotationAtTargetDirection)) > 5.0f) {
            targetRotation = rotationAtTargetDirection;
            rotationTimeDelta = 0.0f;
        } else {
            // Otherwise, the old start rotation is restored so an unfinished turn keeps its
            // original interpolation.
            this.sourceRotation = _tempCurrentRot;
        }
    }

    public void onInteraction(int interaction_id, Character related_character) {
        // Unmatched ids, including INTERACTION_ID_INVALID, do nothing.
        switch (interaction_id) {
            case INTERACTION_ID_PET: {
                animator.SetTrigger("happy");
                break;
            }
            case INTERACTION_ID_TALK: {
                speakingTimeRemaining = speakTime;
                break;
            }
            case INTERACTION_ID_HURT: {
                playRandomSound(randomHurtSounds, audioSource);
                isHurt = true;
                break;
            }
        }
    }

    public void LateUpdate() {
        float rotationSpeed = 0;
        float targetSpeed = 0;

        //Check to see if we're current setting the rotation for the critter. If so, take priority over the lerp'd position
        if (rotationTimeDelta >= 0.0f) {
            rotationTimeDelta += Time.deltaTime;
            float time = rotationTimeDelta / rotationTime;
            Quaternion lastInstantRotation = transform.rotation;
            // Past the full duration, the rotation snaps to the goal and rotationTimeDelta is
            // reset to -1.
            if (time > 1.0f) {
                transform.rotation = targetRotation;
                rotationTimeDelta = -1.0f;
            } else {
                transform.rotation = Quaternion.Lerp(this.sourceRotation, this.targetRotation, time);
            }
            // This is the signed yaw change in degrees per second, fed to the turn_speed
            // parameter.
            rotationSpeed = YRotation(lastInstantRotation, transform.rotation) / Time.deltaTime;
        } else {
            // The speed cap depends on the state: fallSpeed when falling, jumpSpeed for jumps, and
            // moveSpeed otherwise.
            float speed = moveSpeed;
            switch(currentState) {
                case NativelyManagedCritterGO.eCritterState.FALLING: speed = fallSpeed; break;
                case NativelyManagedCritterGO.eCritterState.JUMP_UP: speed = jumpSpeed; break;
                case NativelyManagedCritterGO.eCritterState.JUMP_DOWN: speed = jumpSpeed; break;
            }

            // SmoothDamp approaches the destination with a 0.1 s smooth time, never faster than
            // the chosen speed.
            renderPosition = Vector3.SmoothDamp(renderPosition, destination, ref velocity, 0.1f, speed);
        }

        transform.position = renderPosition;

        // isJumping is reset after the animator update, so jumping is true for exactly one frame.
        if (pendingJump && rotationTimeDelta < 0.0f) {
            isJumping = true;
            pendingJump = false;
        }

        Vector3 movement = renderPosition - lastPosition;
        // This speed is derived from the actual rendered movement, so it is zero during turns.
        targetSpeed = movement.magnitude / Time.deltaTime;
        lastPosition = renderPosition;

        //Animator
        currentSpeed = Mathf.SmoothDamp(currentSpeed, targetSpeed, ref speedVelocity, 0.1f, 10.0f);
        currentTurnSpeed = Mathf.SmoothDamp(currentTurnSpeed, rotationSpeed, ref turnSpeedVelocity, 0.1f, 1000.0f);

        speakingTimeRemaining = Mathf.Max(0.0f, speakingTimeRemaining - Time.deltaTime);

        bool grounded = IsGrounded();
        bool falling = currentState == NativelyManagedCritterGO.eCritterState.FALLING;
        bool interaction = currentState == NativelyManagedCritterGO.eCritterState.INTERACTION;
        bool idle = currentState == NativelyManagedCritterGO.eCritterState.IDLE;
        bool speaking = speakingTimeRemaining > 0.0f;
        bool crouching = ShouldCrouch();

        animator.SetFloat("speed", currentSpeed);
        animator.SetFloat("turn_speed", currentTurnSpeed);
        animator.SetBool("jumping",isJumping);
        animator.SetBool("grounded", grounded);
        animator.SetBool("falling", falling && !grounded);
        animator.SetBool("idle", idle);
        animator.SetBool("interacting", interaction);
        animator.SetBool("hurt", isHurt);
        animator.SetBool("speaking", speaking);
        animator.SetBool("crouching", crouching);
        animator.SetFloat("random", randomStateValue);
        // The crouch layer weight moves toward 1 or 0 by a fraction of 2.5 × deltaTime each frame.
        animator.SetLayerWeight(crouchAnimationLayerIndex,Mathf.Lerp(animator.GetLayerWeight(crouchAnimationLayerIndex), crouching ? 1f : 0f, Time.deltaTime * 2.5f));

        isJumping = false;

        // The hurt flag clears once more than about 0.83 s have passed since the last onHurt call.
        if (isHurt && Time.time - lastHurtTime > hurtCooldownTime + 0.333f) {
            isHurt = false;
        }
    }

    private bool IsGrounded() {
        float delta = 0.01f;
        // The critter counts as grounded only when a 0.45-radius downward cast hits the move
        // layers within 0.02 units.
        return Physics.SphereCast(transform.position, 0.45f, Vector3.down, out var hit, 1.0f, moveLayerMask.value) && hit.distance < 2.0f * delta;
    }

    /// <summary>
    /// Returns the signed yaw in degrees, from -180 to 180, between the two forward vectors about
    /// world up.
    /// </summary>
    float YRotation(Quaternion a, Quaternion b) {
        Vector3 fFc = a * Vector3.forward;
        Vector3 newRotation = b * Vector3.forward;
        return Vector3.SignedAngle(fFc, newRotation, Vector3.up);
    }

    private void playRandomSound(AudioClip[] audio_clips, AudioSource audio_source) {
        int indexStride = audio_clips.Length;
        // An empty clip array plays nothing.
        if (indexStride > 0) {
            int index = UnityEngine.Random.Range(0,indexStride);
            AudioClip clip = audio_clips[index];
            audio_source.PlayOneShot(clip);
        }
    }

    public void onHurt() {
        // The event is only queued once the cooldown has passed, but every call resets the timer,
        // so repeated hits within 0.5 s queue no further events.
        if (Time.time - lastHurtTime > hurtCooldownTime) {
            GameRoot.addLockstepEvent(new CritterInteractionEvent(GameRoot.getClientUsernameHash(), parentNativelyManagedGO.getParentEntityId(), 120, NativelyManagedCritterController.INTERACTION_ID_HURT));
        }
        lastHurtTime = Time.time;
    }

    public bool ShouldCrouch()
    {
        if (!canCrouch)
        {
            return false;
        }
        // This is a ceiling check: a 0.425-radius sphere centered 0.45 above the feet is cast 1
        // unit upward.
        return Physics.SphereCast(transform.position + Vector3.up * 0.45f, 0.425f, Vector3.up, out var hit, 1.0f, moveLayerMask.value);
    }

    /// <summary>
    /// These ids are the values matched in onInteraction and sent by onHurt.
    /// </summary>
    public const int INTERACTION_ID_INVALID = 0;
    public const int INTERACTION_ID_PET = 1;
    public const int INTERACTION_ID_TALK = 2;
    public const int INTERACTION_ID_HURT = 3;
}
