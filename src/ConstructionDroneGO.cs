/*
 * Drives one construction drone each frame from the ship state it is given. When sent out, it
 * waits out a staggered delay, flies forward off the dock, then heads for a wobbling point near
 * its target. Once the base class marks the target reached, it aims a beam there, then backs off
 * and seeks again. When sent home, it steers back to the parent and snaps into its docked pose
 * once close. SetState is the entry point for state changes. LateUpdate moves the raw position
 * through base-class helpers, then smooths the transform toward it. Beam, particle and sound
 * effects are switched only through SetConstructionAnimation.
 */
using UnityEngine;

public class ConstructionDroneGO : GenericConstructionDroneGO
{
    public LineRenderer lineRenderer_beam;

    public ParticleSystem ps_beamStart;

    public ParticleSystem ps_beamImpact;

    public ParticleSystem ps_beamDrops;

    public AudioSource audioSourceMining;

    private NativelyManagedConstructionShipGO.ShipState currentState;

    /// <summary>
    /// Seconds of straight forward flight left after undocking; LateUpdate sets it to 1.5 on the
    /// frame the drone leaves the dock.
    /// </summary>
    private float timeToFlyForward;

    /// <summary>
    /// Home target from the previous frame, kept so the distance the home point moves per frame can
    /// be added to the drone's step.
    /// </summary>
    private Vector3 oldReturnHomeTargetPosition;

    /// <summary>
    /// Thruster scale while flying; the off scale shrinks only x, to 0.001, so the flame collapses
    /// along one axis.
    /// </summary>
    private static Vector3 _scaledOnVerticalThrusters = new Vector3(0.2f, 0.26f, 0.26f);

    private static Vector3 _scaledOffVerticalThrusters = new Vector3(0.001f, 0.26f, 0.26f);

    protected override Vector3 scaledOnVerticalThrusters()
    {
        return _scaledOnVerticalThrusters;
    }

    protected override Vector3 scaledOffVerticalThrusters()
    {
        return _scaledOffVerticalThrusters;
    }

    public void SetState(NativelyManagedConstructionShipGO.ShipState next_state)
    {
        // Only a real change resets the timers and stops the beam; repeating the current state
        // changes nothing else.
        if (currentState != next_state)
        {
            stateChangeTime = Time.time;
            SetConstructionAnimation(to: false);
            lastStuckTick = Time.time;
            if (next_state == NativelyManagedConstructionShipGO.ShipState.DronesShouldBeHome)
            {
                targetReached = false;
                targetPosition = base.transform.parent.position + base.transform.parent.rotation * localPositionOffset;
                // Seeds the previous home target so LateUpdate can measure how far the home point
                // moves between frames.
                oldReturnHomeTargetPosition = targetPosition;
            }
        }
        currentState = next_state;
    }

    public void LateUpdate()
    {
        switch (currentState)
        {
            case NativelyManagedConstructionShipGO.ShipState.DronesShouldWorkAtTarget:
                // targetWaitTime comes from SetTarget (random delay plus index stagger), so drones
                // leave the dock at different times.
                if (targetWaitTime > 0f)
                {
                    targetWaitTime -= Time.deltaTime;
                }
                else
                {
                    if (isDocked)
                    {
                        timeToFlyForward = 1.5f;
                    }
                    isDocked = false;
                    if (targetReached)
                    {
                        // num5 is the time since reaching the target. After 2 s the beam stops and
                        // the drone moves toward a point 25 units out along disengageNormal. After
                        // 2.6 s, targetReached is cleared and the drone goes back to seeking.
                        float num5 = Time.time - targetReachedStateChangedTime;
                        float num6 = 2f;
                        float num7 = 0.6f;
                        if (num5 > num6)
                        {
                            SetConstructionAnimation(to: false);
                            // With this flag set, CheckClear returns -1 for construction sites, so
                            // backing off is neither blocked by the site nor marked as a new
                            // arrival; it is cleared right after this one call.
                            _internalIgnoreConstructionSiteCollision = true;
                            MoveTowards(constructionEffectsTarget + disengageNormal * 25f, 1f);
                            _internalIgnoreConstructionSiteCollision = false;
                            if (num5 > num6 + num7)
                            {
                                SetTargetReached(to: false, targetPosition);
                            }
                        }
                    }
                    else if (timeToFlyForward > 0f)
                    {
                        timeToFlyForward -= Time.deltaTime;
                        // The point 100 units ahead is far enough that the step is always the full
                        // speed-based step.
                        MoveTowards(unsmoothMovementPosition + base.transform.forward * 100f, 0.1f);
                    }
                    else
                    {
                        Vector3 vector = targetPosition;
                        float num8 = 4f;
                        // If the drone moved less than 1 unit over a 3.25 s window, it jumps
                        // straight to the target.
                        if (IsStuckCheck())
                        {
                            Teleport(targetPosition);
                        }
                        else
                        {
                            vector = GeneratePerturbedTarget(targetPosition);
                            MoveTowards(vector, num8);
                        }
                        // The threshold is squared distance, so 4 means within 2 units; CheckClear
                        // can also mark arrival earlier, on contact with the target's module.
                        HasReachedTarget(vector, num8);
                    }
                }
                break;
            case NativelyManagedConstructionShipGO.ShipState.DronesShouldBeHome:
                // Once home, the drone is pinned to the docked local pose recorded in Setup on
                // every frame.
                if (targetReached)
                {
                    base.transform.localRotation = localDockedRotation;
                    base.transform.localPosition = localPositionOffset;
                    isDocked = true;
                }
                else
                {
                    float num = Time.time - stateChangeTime;
                    targetPosition = base.transform.parent.position + Quaternion.Euler(0f, 180f, 0f) * base.transform.parent.rotation * localPositionOffset;
                    // For the first 4 s after the state change the drone wobbles and sphere-casts.
                    // After that it flies straight with no collision check, so an obstacle cannot
                    // hold it away from the dock.
                    Vector3 vector2 = ((num > 4f) ? targetPosition : GeneratePerturbedTarget(targetPosition));
                    float num2 = 50f;
                    bool raycast_check = num <= 4f;
                    // The distance the home point moved since the last frame is passed as a step
                    // bonus, so a moving ship does not outrun the drone.
                    float num3 = Vector3.Distance(oldReturnHomeTargetPosition, targetPosition);
                    oldReturnHomeTargetPosition = targetPosition;
                    MoveTowards(vector2, 0.01f, raycast_check, num3);
                    // 50 is a squared distance, so the drone docks within about 7.07 units.
                    HasReachedTarget(targetPosition, num2);
                }
                break;
        }
        // Thrusters grow only while the drone is travelling to, or searching near, a work target.
        bool flag = !targetReached && currentState != NativelyManagedConstructionShipGO.ShipState.DronesShouldBeHome;
        float t = Time.deltaTime * 2f;
        thrusterTransform.localScale = Vector3.Lerp(thrusterTransform.localScale, flag ? scaledOnVerticalThrusters() : scaledOffVerticalThrusters(), t);
        // While docked, the raw and smoothed positions follow the transform, which follows the
        // parent. The stuck timer is kept fresh so a teleport cannot fire right after undocking.
        if (isDocked)
        {
            unsmoothMovementPosition = base.transform.position;
            currentPosition = unsmoothMovementPosition;
            lastStuckTick = Time.time;
        }
        else
        {
            // SmoothDamp uses the base smoothMovementSpeed (0.5) as its smoothing time, trailing
            // the raw position set by MoveTowards or Teleport.
            currentPosition = Vector3.SmoothDamp(currentPosition, unsmoothMovementPosition, ref movementVelocity, smoothMovementSpeed);
            base.transform.position = currentPosition;
        }
        if (targetReached && currentState == NativelyManagedConstructionShipGO.ShipState.DronesShouldWorkAtTarget)
        {
            LookAt(constructionEffectsTarget);
            // The renderer is turned to face the target first. The beam's second point is then set
            // along forward at the target distance, so the beam ends at the hit point.
            lineRenderer_beam.transform.LookAt(constructionEffectsTarget);
            Vector3 vector3 = constructionEffectsTarget - currentPosition;
            lineRenderer_beam.SetPosition(1, Vector3.forward * vector3.magnitude);
            ps_beamImpact.transform.position = constructionEffectsTarget;
            ps_beamDrops.transform.position = constructionEffectsTarget;
        }
    }

    protected override void SetTargetReached(bool to, Vector3 target)
    {
        if (to != targetReached)
        {
            // The beam starts only when arrival happens in the work state; any switch back to not
            // reached stops it.
            SetConstructionAnimation(to && currentState == NativelyManagedConstructionShipGO.ShipState.DronesShouldWorkAtTarget);
        }
        base.SetTargetReached(to, target);
    }

    private void SetConstructionAnimation(bool to)
    {
        // Particles are moved to the hit point and the beam length set before playing, so the
        // first frame shows them in place.
        if (to)
        {
            ps_beamImpact.transform.position = constructionEffectsTarget;
            ps_beamDrops.transform.position = constructionEffectsTarget;
            Vector3 vector = constructionEffectsTarget - currentPosition;
            lineRenderer_beam.SetPosition(1, Vector3.forward * vector.magnitude);
            lineRenderer_beam.enabled = true;
            ps_beamStart.Play();
            ps_beamImpact.Play();
            ps_beamDrops.Play();
            audioSourceMining.enabled = true;
            audioSourceMining.Play();
        }
        else
        {
            lineRenderer_beam.enabled = false;
            ps_beamStart.Stop();
            ps_beamImpact.Stop();
            ps_beamDrops.Stop();
            audioSourceMining.Stop();
            audioSourceMining.enabled = false;
        }
    }
}
