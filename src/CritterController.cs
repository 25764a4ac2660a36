/*
 * Drives a critter through a timed state machine. SetState enters a state, sets its animation and
 * a random or fixed duration. FixedUpdate leaves the state once that time passes and picks the
 * next one with a roll from 0 to 9. Moving takes a random axis direction from lookMove, which
 * turns the critter and may call for a jump. Update eases that turn and passes the measured speed
 * to the animator. The color is a NetVar whose change handler paints all child renderers. A ghost
 * that is playing back is disabled and made kinematic instead.
 */
using UnityEngine;

public class CritterController : MonoBehaviour
{
    protected enum eState
    {
        NONE, IDLE, EXCITED, EAT, MOVE, SLEEP, JUMP, DEAD
    }

    public float moveSpeed = 0.5f;
    public float jumpForce = 5f;
    public Animator animator;
    public Rigidbody rigidBody;
    public LayerMask moveLayerMask;
    public bool canJump = true;
    /// <summary>
    /// Seconds a turn takes; 0 or less makes lookMove turn instantly.
    /// </summary>
    public float rotationTime = -1.0f;
    /// <summary>
    /// Minimum and maximum seconds, as x and y, rolled with Random.Range each time the state is
    /// entered.
    /// </summary>
    public Vector2 stateIdleTime = new Vector2(0.5f, 5f);
    public Vector2 stateEatTime = new Vector2(1.0f, 2.5f);

    public NetVar<Color> color = new NetVar<Color>();

    /// <summary>
    /// When true, leaving idle leads to EXCITED instead of EAT.
    /// </summary>
    public bool hasExcitedSate = false;
    public float excitedTime = 0.0f;

    private Color originalColor;

    private Vector3 destination;
    private float stateExitTime;
    private float stateStartTime;
    private Quaternion sourceRotation;
    private Quaternion targetRotation;
    /// <summary>
    /// Elapsed turn time; -1 means no turn is running.
    /// </summary>
    private float rotationTimeDelta = -1;

    Vector3 lastPosition;
    /// <summary>
    /// NONE has no case in FixedUpdate, so a critter in it keeps its velocity and never changes
    /// state by itself.
    /// </summary>
    private eState currentState = eState.NONE;

    void Awake()
    {
        // A playing-back ghost runs neither the state machine nor physics for itself.
        if(this.TryGetComponent(out NetworkGhost ghost) && ghost.isPlayingBack)
        {
            this.enabled = false;
            this.GetComponent<Rigidbody>().isKinematic = true;
        }
        else
        {
            SetState(eState.IDLE);
        }

        // Saved so the end of EXCITED can restore it.
        this.originalColor = this.GetComponentInChildren<Renderer>().material.color;
        this.color.Set(this.originalColor);

        // Each later color change, such as green while EXCITED and the restore afterwards, is
        // applied to the material of every child renderer.
        this.color.onValueChanged += (newColor) =>
        {
            var renderers = this.GetComponentsInChildren<Renderer>();

            foreach (Renderer renderer in renderers)
            {
                renderer.material.color = newColor;
            }
        };
    }

    protected void SetState(eState state)
    {
        // Entering any state restarts its clock, even when the state is entered again.
        stateStartTime = Time.time;

        // update current state
        currentState = state;

        switch (currentState)
        {
            case eState.IDLE:
                {
                    if (animator)
                    {
                        animator.SetInteger("animation", 1);
                    }

                    this.stateExitTime = Random.Range(this.stateIdleTime.x, this.stateIdleTime.y);
                }
                break;
            case eState.EAT:
                {
                    if (animator)
                    {
                        animator.SetInteger("animation", 5);
                    }

                    this.stateExitTime = Random.Range(this.stateEatTime.x, this.stateEatTime.y);
                }
                break;
            case eState.EXCITED:
                {
                    if (animator)
                    {
                        animator.SetTrigger("excited");
                    }

                    this.color.Set(Color.green);
                    // EXCITED lasts exactly excitedTime seconds.
                    this.stateExitTime = this.excitedTime;
                }
                break;
            case eState.JUMP:
                {
                    if (animator)
                    {
                        animator.SetInteger("animation", 10);
                    }

                    Vector3 velocity = this.rigidBody.velocity;
                    // Upward speed is capped at jumpForce. With jumpForce 5, a body falling at -3
                    // gets 2, and one rising at 1 gets 5 rather than 6.
                    velocity.y = Mathf.Min(velocity.y + this.jumpForce, this.jumpForce);
                    this.rigidBody.velocity = velocity;
                    // The jump ends after 2.5 seconds at the latest, or earlier through the
                    // distance checks in FixedUpdate.
                    this.stateExitTime = 2.5f;
                }
                break;
            case eState.MOVE:
                {
                    bool jump = false;
                    Vector3 direction;

                    // destination is set before the jump check, so JUMP measures its progress
                    // against the same cell as a move would.
                    if (lookMove(transform.position, out direction, out jump))
                    {
                        this.destination = transform.position + direction;

                        if (jump)
                        {
                            // The nested call turns MOVE into JUMP; returning skips the move
                            // timing below.
                            SetState(eState.JUMP);
                            return;
                        }

                        if (animator)
                        {
                            animator.SetInteger("animation", 17);
                        }

                        float distance = Vector3.Distance(transform.position, this.destination);
                        // Travel time plus half a second of slack: moveSpeed 0.5 over distance 1
                        // gives 1 / 0.5 × 1 + 0.5 = 2.5 seconds.
                        this.stateExitTime = (1.0f / this.moveSpeed * distance) + 0.5f;
                    }
                    else
                    {
                        // No usable direction, so the critter idles again for a new random time.
                        SetState(eState.IDLE);
                        return;
                    }
                }
                break;
        }
    }

    private void OnEnable()
    {
        // A sphere of radius 0.3 cast up to 1 unit down drops the critter by the distance
        // travelled until it hit the ground.
        if(Physics.SphereCast(this.transform.position, 0.3f, Vector3.down, out RaycastHit hitInfo, 1f, this.moveLayerMask.value))
        {
            this.transform.position += Vector3.down * hitInfo.distance;
        }

        // Reset so the first Update doesn't count this snap as speed.
        lastPosition = transform.position;
    }

    /// <summary>
    /// Tries the four axis directions in random order. It stops at the first one where a sphere
    /// cast at 0.5 height hits nothing within 1 unit. When canJump is set, it also stops where that
    /// cast hits but the same cast at 1.5 height doesn't, and marks a jump. It returns true with
    /// that direction and faces the critter toward it. If every direction is blocked, it returns
    /// false, leaving direction set to the last one tried.
    /// </summary>
    protected bool lookMove(Vector3 startPosition, out Vector3 direction, out bool jumping)
    {
        Vector3[] directions = new Vector3[] {
            new Vector3(1, 0, 0), new Vector3(0, 0, -1),
            new Vector3(0, 0, 1), new Vector3(-1, 0, 0)};

        shuffle(directions);

        // success stays true only while every direction is blocked; clearing it marks a usable
        // direction, and the method returns its negation.
        bool success = true;
        direction = Vector3.zero;
        jumping = false;

        for(int i = 0; i < directions.Length; i++)
        {
            direction = directions[i];

            // Need to floor
            if (!Physics.SphereCast(startPosition + 0.5f * Vector3.up, 0.3f, direction, out RaycastHit hitInfo, 1f, this.moveLayerMask.value))
            {
                success = false;
                break;
            }
            // Need to jump
            else if (canJump && !Physics.SphereCast(startPosition + 1.5f * Vector3.up, 0.3f, direction, out hitInfo, 1f, this.moveLayerMask.value))
            {
                success = false;
                jumping = true;
                break;
            }
        }

        if (!success)
        {
            // With a positive rotationTime, LookAt only computes the target rotation, and the old
            // rotation is restored so Update can slerp between the two.
            if (this.rotationTime > 0f)
            {
                this.sourceRotation = this.transform.rotation;
                this.rotationTimeDelta = 0f;
                this.transform.LookAt(transform.position + direction);
                this.targetRotation = this.transform.rotation;
                this.transform.rotation = this.sourceRotation;
            }
            else
            {
                this.transform.LookAt(transform.position + direction);
            }
        }

        return !success;
    }

    /// <summary>
    /// Fisher-Yates shuffle: each slot swaps with a random index from itself to the end, and the
    /// int Random.Range excludes its upper bound, so the index stays in range.
    /// </summary>
    protected void shuffle(Vector3[] array)
    {
        for(int i = 0; i < array.Length; i++)
        {
            Vector3 swap = array[i];
            int swapIndex = Random.Range(i, array.Length);

            array[i] = array[swapIndex];
            array[swapIndex] = swap;
        }
    }

    public void Update()
    {
        if (this.rotationTimeDelta >= 0f)
        {
            this.rotationTimeDelta += Time.deltaTime;
            // Fraction of the turn done: with rotationTime 0.5, after 0.25 s the rotation is
            // halfway; past 1 it snaps to the target and stops.
            float value = this.rotationTimeDelta / this.rotationTime;

            if (value > 1f)
            {
                this.transform.rotation = this.targetRotation;
                this.rotationTimeDelta = -1;
            }
            else
            {
                this.transform.rotation = Quaternion.Slerp(this.sourceRotation, this.targetRotation, value);
            }
        }

        // Speed is the position change over the frame time, skipped when deltaTime is 0; for
        // example, 0.02 units in 0.016 s gives 1.25.
        if(Time.deltaTime > 0.0f && animator)
        {
            var position = this.transform.position;
            Vector3 velocity = position - lastPosition;
            var speed = velocity.magnitude / Time.deltaTime;

            if (animator)
            {
                animator.SetFloat("speed", speed);
            }

            lastPosition = position;
        }
    }

    public void FixedUpdate()
    {
        // Seconds since the current state began.
        float time = Time.time - this.stateStartTime;
        eState previousState = currentState;
        Vector3 velocity = this.rigidBody.velocity;
        // The vertical speed read here is written back at the end, so state logic only changes
        // horizontal motion.
        float gravity = velocity.y;

        switch (currentState)
        {
            case eState.IDLE:
                {
                    this.rigidBody.velocity = Vector3.zero;

                    if (time > this.stateExitTime)
                    {
                        if (hasExcitedSate)
                        {
                            // Random.Range(0, 10) gives 0 to 9, so 0 to 6 means 7 in 10 for
                            // EXCITED and 3 in 10 for MOVE; the same split applies to the other
                            // rolls.
                            int rnd = Random.Range(0, 10);
                            SetState((rnd <= 6) ? eState.EXCITED : eState.MOVE);
                        }
                        else
                        {
                            int rnd = Random.Range(0, 10);
                            SetState((rnd <= 6) ? eState.EAT : eState.MOVE);
                        }
                    }
                }
                break;
            case eState.EAT:
                {
                    this.rigidBody.velocity = Vector3.zero;

                    if (time > this.stateExitTime)
                    {
                        int rnd = Random.Range(0, 10);
                        SetState((rnd <= 6) ? eState.IDLE : eState.MOVE);
                    }
                }
                break;
            case eState.EXCITED:
                {
                    this.rigidBody.velocity = Vector3.zero;

                    if (time > this.stateExitTime)
                    {
                        this.color.Set(this.originalColor);

                        int rnd = Random.Range(0, 10);
                        SetState((rnd <= 6) ? eState.IDLE : eState.MOVE);
                    }
                }
                break;
            case eState.MOVE:
            case eState.JUMP:
                {
                    float distance = Vector3.Distance(transform.position, this.destination);

                    // Movement ends when the critter gets within 0.08 of the target, drifts more
                    // than 1.9 away, or runs past the exit time. A roll of 0 to 5, six in ten,
                    // then goes to idle, and the rest go to eating.
                    if (distance < 0.08f || distance > 1.9f || time > this.stateExitTime)
                    {
                        int rnd = Random.Range(0, 10);
                        SetState((rnd <= 5) ? eState.IDLE : eState.EAT);
                    }
                    else
                    {
                        // Speed follows the facing direction set by lookMove, not a vector toward
                        // destination.
                        velocity = this.moveSpeed * transform.forward;
                    }
                }
                break;
            default:
                {

                }
                break;
        }

        // A jump entered during this step has already set its own velocity.
        if (currentState == eState.JUMP && previousState != eState.JUMP)
        {
            return;
        }

        // The local velocity goes back to the body with its original vertical part; only a
        // continuing MOVE or JUMP step has replaced the horizontal part.
        velocity.y = gravity;
        this.rigidBody.velocity = velocity;
    }
}
