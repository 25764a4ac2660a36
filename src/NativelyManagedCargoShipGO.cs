/*
 * Animates a cargo ship from native per-frame data. Two bit flags in additionalData01 set the
 * animators' landing-gear bool and whether the horizontal thrusters grow. Vertical thrusters grow
 * when the vertical speed measured between frames exceeds 0.1 units per second. Scales ease toward
 * their goal at three times the frame time.
 */
using UnityEngine;

public class NativelyManagedCargoShipGO : NativelyManagedGO
{
    private const int MANAGED_GO_FLAGS_LANDING_GEAR_EXTENDED = 1;

    private const int MANAGED_GO_FLAGS_IS_MOVING_HORIZONTALLY = 2;

    public Rigidbody rigidBody;

    public Animator[] animators;

    public Transform horizontalThrusters;

    public Transform verticalThrusters;

    public InertiaAnchor inertiaAnchor;

    private Vector3 lastFramePosition;

    private Vector3 scaledOffHorizontalThrusters = new Vector3(0.001f, 1f, 1f);

    private Vector3 scaledOffVerticalThrusters = new Vector3(1f, 0.001f, 1f);

    public override void init(BuildingManager.ManagedGameObjectData data, int parentInstanceIdx, int idx, byte runningId)
    {
        // Seeds the last position so the first renderUpdate does not see a jump and fire the
        // vertical thrusters.
        lastFramePosition = data.position.toUnityV3();
        horizontalThrusters.localScale = scaledOffHorizontalThrusters;
        verticalThrusters.localScale = scaledOffVerticalThrusters;
        inertiaAnchor.reinitialize();
        base.init(data, parentInstanceIdx, idx, runningId);
    }

    public override void renderUpdate(BuildingManager.ManagedGameObjectData data)
    {
        bool landingGearExtended = (data.additionalData01 & MANAGED_GO_FLAGS_LANDING_GEAR_EXTENDED) > 0;
        bool isMovingHorizontally = (data.additionalData01 & MANAGED_GO_FLAGS_IS_MOVING_HORIZONTALLY) > 0;
        foreach (Animator animator in animators)
        {
            animator.SetBool("landing_gear_extended", landingGearExtended);
        }
        Vector3 unityV3 = data.position.toUnityV3();
        // Example: 0.01 units of vertical movement in a 0.016 s frame is 0.625 units/s, above 0.1,
        // so the thrusters turn on.
        bool isMovingVertically = Mathf.Abs(lastFramePosition.y - unityV3.y) / Time.deltaTime > 0.1f;
        float t = Time.deltaTime * 3f;
        // Off scales shrink one axis to 0.001 so each flame collapses flat instead of vanishing
        // abruptly.
        horizontalThrusters.localScale = Vector3.Lerp(horizontalThrusters.localScale, isMovingHorizontally ? Vector3.one : scaledOffHorizontalThrusters, t);
        verticalThrusters.localScale = Vector3.Lerp(verticalThrusters.localScale, isMovingVertically ? Vector3.one : scaledOffVerticalThrusters, t);
        lastFramePosition = unityV3;
        base.renderUpdate(data);
    }

    public override void cleanUp()
    {
        // The anchor is notified before base cleanup runs.
        if (inertiaAnchor != null)
        {
            inertiaAnchor.onParentDestroyCallback();
        }
        base.cleanUp();
    }
}
