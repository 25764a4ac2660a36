/*
 * Shared movement and arrival logic for drones owned by a NativelyManagedGO. Setup records the
 * docked pose and starting positions, and SetTarget assigns a target with a staggered start delay.
 * Subclasses then call MoveTowards, GeneratePerturbedTarget, IsStuckCheck and HasReachedTarget
 * each frame, all working on unsmoothMovementPosition, which the subclass smooths onto the
 * transform. Arrival is set either by distance in HasReachedTarget or by CheckClear's sphere cast
 * hitting a construction module whose parent entity is the target. SetTargetReached timestamps
 * each change, and the perturbation and subclass timers read that time.
 */
using System;
using UnityEngine;

public abstract class GenericConstructionDroneGO : MonoBehaviour
{
    public float droneMovementSpeed;

    public float droneRotationSpeed;

    public LayerMask movementLayerMask;

    public AnimationCurve bobCurve;

    public GameObject model;

    public AudioSource audioSourceHover;

    public Transform thrusterTransform;

    public bool rotationAlternateDirection;

    /// <summary>
    /// Extra delay per drone index: drone i waits i times this value on top of the random delay.
    /// </summary>
    public float droneIndexWaitTime;

    public float droneRadius = 0.5f;

    public bool collidesWithConstructionTarget = true;

    /// <summary>
    /// Degrees per second that the wobble angle sweeps around the target.
    /// </summary>
    public float peterbSpeed = 52.5f;

    /// <summary>
    /// Pitch, in degrees, applied to the offset toward the target before the sweeping yaw.
    /// </summary>
    public float perturbAmount = 32.5f;

    public float randomTargetWaitTime = 2f;

    protected Vector3 movementVelocity = Vector3.zero;

    protected float smoothMovementSpeed = 0.5f;

    protected float lastStuckTick;

    protected float stateChangeTime;

    protected bool targetReached;

    protected Vector3 targetPosition;

    protected Vector3 localPositionOffset;

    protected bool isDocked = true;

    protected float targetWaitTime;

    protected Vector3 constructionEffectsTarget;

    protected Quaternion localDockedRotation;

    protected float targetReachedStateChangedTime;

    protected Vector3 disengageNormal;

    /// <summary>
    /// Raw position at the start of the current stuck-check window.
    /// </summary>
    protected Vector3 cumulativePositionDelta;

    private ulong targetEntityId;

    private Vector3 initialDirectionalSpread;

    /// <summary>
    /// Random phase in [0, 360) so drones sharing a ship do not wobble in step.
    /// </summary>
    private float perturbRotationOffset;

    /// <summary>
    /// Raw position moved each frame by MoveTowards or Teleport; the visible transform trails it.
    /// </summary>
    protected Vector3 unsmoothMovementPosition;

    protected bool _internalIgnoreConstructionSiteCollision;

    protected int droneIndex;

    protected NativelyManagedGO shipGO;

    protected Vector3 currentPosition;

    protected abstract Vector3 scaledOnVerticalThrusters();

    protected abstract Vector3 scaledOffVerticalThrusters();

    public virtual void Setup(NativelyManagedGO owner, int index)
    {
        // Setup must run before any frame update; SetTarget reads shipGO, and docking reads the
        // recorded local offset and rotation.
        droneIndex = index;
        shipGO = owner;
        cumulativePositionDelta = base.transform.position;
        currentPosition = base.transform.position;
        lastStuckTick = Time.time;
        localPositionOffset = base.transform.localPosition;
        localDockedRotation = base.transform.localRotation;
        unsmoothMovementPosition = base.transform.position;
        perturbRotationOffset = UnityEngine.Random.Range(0f, 360f);
        thrusterTransform.localScale = scaledOffVerticalThrusters();
    }

    public virtual void SetTarget(ulong target_entity_id, Vector3 position)
    {
        unsmoothMovementPosition = base.transform.position;
        // Random value in [0, randomTargetWaitTime) plus index times droneIndexWaitTime; with
        // defaults and 0.5 s per index, drone 3 waits 1.5 to 3.5 s.
        targetWaitTime = UnityEngine.Random.Range(0f, randomTargetWaitTime) + (float)droneIndex * droneIndexWaitTime;
        initialDirectionalSpread = (unsmoothMovementPosition - shipGO.transform.position).normalized;
        constructionEffectsTarget = position;
        targetEntityId = target_entity_id;
        targetPosition = position;
        SetTargetReached(to: false, targetPosition);
    }

    protected bool IsStuckCheck()
    {
        // Every 3.25 s, the raw position is compared with the one saved at the start of the
        // window. Moving less than 1 unit (squared magnitude under 1) counts as stuck. When stuck,
        // the window is not restarted, so the check keeps returning true until something else
        // refreshes lastStuckTick.
        float checkTime = 3.25f;
        if (lastStuckTick + checkTime < Time.time)
        {
            if ((cumulativePositionDelta - unsmoothMovementPosition).sqrMagnitude < 1f)
            {
                return true;
            }
            lastStuckTick = Time.time;
            cumulativePositionDelta = unsmoothMovementPosition;
        }
        return false;
    }

    protected float CheckClear(Vector3 move_direction, float max_distance)
    {
        // Returns the hit distance, or -1 when nothing is hit or a construction site is being
        // ignored. A site of any other entity still blocks movement.
        if (Physics.SphereCast(unsmoothMovementPosition, droneRadius, move_direction, out var hitInfo, max_distance, movementLayerMask.value))
        {
            GameObject gameObject = hitInfo.collider.gameObject;
            if ((bool)gameObject && gameObject.CompareTag("CONSTRUCTION_SITE_NMGO"))
            {
                if (!collidesWithConstructionTarget || _internalIgnoreConstructionSiteCollision)
                {
                    return -1f;
                }
                NativelyManagedConstructionModuleGO component = gameObject.GetComponent<NativelyManagedConstructionModuleGO>();
                if ((bool)component && !targetReached && component.getParentEntityId() == targetEntityId)
                {
                    constructionEffectsTarget = hitInfo.point;
                    // SetTargetReached first sets disengageNormal to point from the hit toward the
                    // drone; the next line moves it 60% toward the surface normal.
                    SetTargetReached(to: true, hitInfo.point);
                    disengageNormal = Vector3.Lerp(disengageNormal, hitInfo.normal + Vector3.forward * 0.001f, 0.6f).normalized;
                }
            }
            return hitInfo.distance;
        }
        return -1f;
    }

    protected Vector3 GeneratePerturbedTarget(Vector3 target)
    {
        Vector3 vector = target - unsmoothMovementPosition;
        // Sweeping yaw angle: time times speed plus the random phase, wrapped to 0–360, with the
        // sign flipped for alternate-direction drones.
        float num = (Time.timeSinceLevelLoad * peterbSpeed + perturbRotationOffset) % 360f;
        if (rotationAlternateDirection)
        {
            num *= -1f;
        }
        Quaternion quaternion = Quaternion.Euler(0f, num, 0f) * Quaternion.Euler(perturbAmount, 0f, 0f);
        Vector3 vector2 = unsmoothMovementPosition + quaternion * vector;
        float sqrMagnitude = vector.sqrMagnitude;
        // Weight for pulling back onto the true target. It is 1 at squared distance 10 or less and
        // 0 at 35 or more; at distance 5 (squared 25) it is 1 - 15/25 = 0.4.
        float num2 = 1f - Mathf.Clamp01((sqrMagnitude - 10f) / 25f);
        // Oscillates between -0.05 and 0.65; the clamp below drops the negative part.
        float value = Mathf.Sin(Time.timeSinceLevelLoad * 4f + perturbRotationOffset + 1f) * 0.5f * 0.7f + 0.3f;
        float value2 = num2 * value;
        value2 = Mathf.Clamp01(value2);
        float num3 = Time.time - targetReachedStateChangedTime;
        // Grows from 0 at 1.5 s after the last reached change to 1 at about 3.32 s, so the wobble
        // fades and the drone settles on the real target.
        value2 = Mathf.Max(value2, Mathf.Clamp01((num3 - 1.5f) * 0.55f));
        Vector3 a = Vector3.Lerp(vector2, target, value2);
        // The wobble point is never lower than 2 units below the target.
        float num4 = target.y - 2f;
        if (a.y < num4)
        {
            a.y = num4;
        }
        return a;
    }

    protected void Teleport(Vector3 to)
    {
        // All three positions are set so SmoothDamp does not glide the drone back from its old
        // spot.
        currentPosition = to;
        base.transform.position = to;
        unsmoothMovementPosition = to;
    }

    protected float MoveTowards(Vector3 target, float max_clear_check, bool raycast_check = true, float move_step_bonus = 0f)
    {
        // Example: speed 10 at 0.02 s per frame gives a 0.2 step. With max_clear_check 4 the cast
        // reaches 4 units, and a hit at 0.1 shortens the step to 0.1.
        float num = droneMovementSpeed * Time.deltaTime + move_step_bonus;
        Vector3 vector = target - unsmoothMovementPosition;
        float max_distance = Mathf.Max(max_clear_check, num);
        if (raycast_check)
        {
            float num2 = CheckClear(vector, max_distance);
            if (num2 >= 0f)
            {
                num = Mathf.Min(num, num2);
            }
        }
        unsmoothMovementPosition = Vector3.MoveTowards(unsmoothMovementPosition, target, num);
        return num;
    }

    protected Vector3 LookAt(Vector3 target)
    {
        Vector3 vector = target - currentPosition;
        // Skips turning when within 0.01 units, so LookRotation never gets a near-zero vector.
        if (vector.sqrMagnitude > 0.0001f)
        {
            float t = droneRotationSpeed * Time.deltaTime;
            Quaternion to = Quaternion.LookRotation(vector, Vector3.up);
            base.transform.rotation = Quaternion.Slerp(base.transform.rotation, to, t);
        }
        return vector;
    }

    protected bool HasReachedTarget(Vector3 target, float distance_to_reach_sqr)
    {
        // Turns toward the target on every call, even after arrival.
        Vector3 vector = LookAt(target);
        if (targetReached)
        {
            return true;
        }
        // The threshold is compared with the squared distance, so callers pass the square of the
        // reach radius.
        if (vector.sqrMagnitude < distance_to_reach_sqr)
        {
            SetTargetReached(to: true, target);
            return true;
        }
        return false;
    }

    protected virtual void SetTargetReached(bool to, Vector3 target)
    {
        if (to != targetReached)
        {
            targetReached = to;
            targetReachedStateChangedTime = Time.time;
            if (targetReached)
            {
                Vector3 vector = unsmoothMovementPosition - target;
                // If the drone is within about 0.003 units of the target, the direction is
                // undefined, so Vector3.left is used.
                if (vector.sqrMagnitude < 1E-05f)
                {
                    disengageNormal = Vector3.left;
                }
                else
                {
                    disengageNormal = vector.normalized;
                }
                targetReached = true;
            }
            // Each change restarts the stuck window, so arriving or leaving does not trigger a
            // teleport straight away.
            lastStuckTick = Time.time;
        }
    }
}
