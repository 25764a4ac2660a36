/*
 * Physics-driven companion that follows a FollowerTarget. Each physics step applies a spring force
 * that keeps it inside a horizontal ring and a vertical band around the target. It adds a sine
 * wobble, then turns toward the target while leaning into the summed force. Without a target, it
 * springs back to the local offset recorded in Awake under its parent. If it drifts far from a
 * target while off camera, it is teleported beside it. All motion goes through the Rigidbody
 * fetched in Awake, so Awake must run before the first FixedUpdate.
 */
using UnityEngine;

public class Follower : MonoBehaviour
{
    [SerializeField]
    private Vector2 m_SpringCoefficients = Vector3.one * 10f;
    [SerializeField]
    private Vector2 m_Damping = Vector3.one * 0.2f;

    [SerializeField]
    private Vector2 m_SineDisplacement = Vector3.zero;
    [SerializeField]
    private Vector2 m_SineSpeed = Vector3.one;

    /// <summary>
    /// x is the inner radius of the horizontal ring kept around the target, and y is the lowest
    /// height above the target. m_MaxDistance gives the outer radius and the highest height. With
    /// the defaults, the follower stays 1 to 2 units away and within 0.2 units above or below.
    /// </summary>
    public Vector2 m_MinDistance = new Vector2(1, -0.2f);
    public Vector2 m_MaxDistance = new Vector2(2, 0.2f);

    [SerializeField]
    private float m_RotationSpeed = 3f;
    
    [SerializeField]
    private Vector2 m_RotationLeanAngle = Vector2.one * 90;
    [SerializeField]
    private Vector2 m_RotationLeanForce = Vector2.one;

    protected bool m_MotionEnabled = true;

    private const float RESPAWN_DISTANCE = 15f;

    private FollowerTarget _followerTarget;

    public FollowerTarget FollowerTarget
    {
        get => _followerTarget;
        // Unregisters from the previous target and registers with the new one. It requires a
        // non-null value, since ActivateTargetFor is called on it.
        set
        {
            if (_followerTarget != value)
            {
                if (_followerTarget != null)
                {
                    _followerTarget.DeactivateTargetFor(this);
                }

                value.ActivateTargetFor(this);
                _followerTarget = value;
            }
        }
    }

    private Rigidbody rigidBody;
    private Vector3 m_InitialOffset;
    private Quaternion m_InitalRotation;

    protected void Awake()
    {
        rigidBody = GetComponent<Rigidbody>();
        m_InitialOffset = transform.localPosition;
        m_InitalRotation = transform.localRotation;
    }

    public void SetCharacterTarget(RenderCharacter character, bool teleport)
    {
        // Unity's bool conversion skips null and destroyed characters. The target is looked up
        // among the character's children and added to the character itself if none is found.
        if (character)
        {
            var target = character.GetComponentInChildren<FollowerTarget>();
            if (target == null)
            {
                target = character.gameObject.AddComponent<FollowerTarget>();
            }
            FollowerTarget = target;
            if (teleport)
            {
                var targetPos = FollowerTarget.Position;
                // Picks a random spot within a horizontal circle whose radius is half the ring
                // width, e.g. (2 - 1) * 0.5 = 0.5 units. The height is chosen at random inside the
                // vertical band.
                var res = UnityEngine.Random.insideUnitCircle * .5f * (m_MaxDistance.x - m_MinDistance.x);
                var location = Vector3.zero;
                location.x = targetPos.x + res.x;
                location.y = targetPos.y + UnityEngine.Random.Range(m_MinDistance.y, m_MaxDistance.y);
                location.z = targetPos.z + res.y;
                transform.position = location;
            }
        }

    }

    private void FixedUpdate()
    {
        if (!m_MotionEnabled) return;
        if (transform.parent == null && FollowerTarget == null)
        {
            return;
        }

        bool has_target = FollowerTarget != null;

        // Without a target, this rebuilds the world position of the local offset recorded in Awake
        // from the parent's position, rotation and lossy scale.
        Vector3 target_position = has_target
            ? FollowerTarget.Position
            : ((transform.parent.position + transform.parent.rotation * Vector3.Scale(m_InitialOffset, transform.parent.lossyScale)));

        if (has_target)
        {
            RespawnIfNecessary(target_position); 
        }

        Vector3 total_force = SpringForce(has_target, target_position) + SineForce();
        // Faces the target, or, without one, a point one unit ahead along the parent's rotation
        // combined with the initial local rotation.
        Rotation(total_force, has_target ? FollowerTarget.transform.position : (transform.parent.rotation * m_InitalRotation * Vector3.forward) + transform.position);
    }

    private void RespawnIfNecessary(Vector3 target_position)
    {
        Vector3 target_offset = transform.position - target_position;
        // The squared comparison avoids a square root: 15 units becomes 225.
        if (target_offset.sqrMagnitude > RESPAWN_DISTANCE * RESPAWN_DISTANCE)
        {
            if (!Utilities.InFrontOfCamera(GameRoot.getMainCamera(), target_offset))
            {
                // Places the follower half a band width from the target along its old direction.
                // For example, a unit offset (1,0,0) with a ring width of 1 lands 0.5 units away.
                // Setting the rigidbody position moves it without travel.
                target_offset.Normalize();
                target_offset.x *= (m_MaxDistance.x - m_MinDistance.x);
                target_offset.y *= (m_MaxDistance.y - m_MinDistance.y);
                target_offset.z *= (m_MaxDistance.x - m_MinDistance.x);
                rigidBody.position = target_position + 0.5f * target_offset;
            }
        }
    }

    private Vector3 SpringForce(bool has_target, Vector3 target_position)
    {
        Vector3 total_force = Vector3.zero;
        Vector3 target_offset = target_position - transform.position;

        Vector3 target_offset_xz = target_offset;
        target_offset_xz.y = 0;
        Vector3 rb_velocity_xz = rigidBody.velocity;
        rb_velocity_xz.y = 0;

        // With a target, the horizontal distance is held between min and max x, with no force
        // inside that band. Without a target, both limits are 0, so this is a plain spring.
        // Example: 3 units away with max 2 and coefficient 10 gives a pull of 10 toward the
        // target, minus damping.
        float max_distance_xz = has_target ? m_MaxDistance.x : 0;
        if (target_offset_xz.sqrMagnitude > max_distance_xz * max_distance_xz)
        {
            total_force = m_SpringCoefficients.x * target_offset_xz.normalized * (target_offset_xz.magnitude - max_distance_xz) - m_Damping.x * rb_velocity_xz;
        }
        else
        {
            float min_distance_xz = has_target ? m_MinDistance.x : 0;
            // Being too close gives a negative stretch, e.g. 0.5 - 1 = -0.5, which pushes the
            // follower away from the target.
            if (target_offset_xz.sqrMagnitude < min_distance_xz * min_distance_xz)
            {
                total_force = m_SpringCoefficients.x * target_offset_xz.normalized * (target_offset_xz.magnitude - min_distance_xz) - m_Damping.x * rb_velocity_xz;
            }
        }

        float max_distance_y = has_target ? m_MaxDistance.y : 0;
        // -target_offset.y is the follower's height above the target. Above max y, the force pulls
        // down by the excess. Below min y, it pushes up.
        if (-target_offset.y > max_distance_y)
        {
            total_force.y = m_SpringCoefficients.y * (target_offset.y + max_distance_y) - m_Damping.y * rigidBody.velocity.y;
        }
        else
        {
            float min_distance_y = has_target ? m_MinDistance.y : 0;
            if (-target_offset.y < min_distance_y)
            {
                total_force.y = m_SpringCoefficients.y * (target_offset.y + min_distance_y) - m_Damping.y * rigidBody.velocity.y;
            }
        }
        rigidBody.AddForce(total_force, ForceMode.Force);

        return total_force;
    }

    private Vector3 SineForce()
    {
        // The force is the componentwise product of the displacement-weighted axes and the
        // sine-weighted axes. With the default zero displacement, the force is zero.
        var lateral = transform.right * m_SineDisplacement.x + transform.up * m_SineDisplacement.y;
        var intensity = transform.right * Mathf.Sin(Time.time * m_SineSpeed.x) + transform.up * Mathf.Sin(Time.time * m_SineSpeed.y);
        var total_sine_force = Vector3.Scale(lateral, intensity);
        rigidBody.AddForce(total_sine_force, ForceMode.Force);
        return total_sine_force;
    }

    private void Rotation(Vector3 total_force, Vector3 target_position)
    {
        var rotation = Quaternion.LookRotation(target_position - transform.position, Vector3.up);

        if (m_RotationLeanAngle.x != 0)
        {
            var right = transform.right;
            right.y = 0;
            right.Normalize();
            float force = Vector3.Dot(total_force, right);
            // The sideways force is clamped to plus or minus the lean force and mapped to 0..1.
            // Zero force gives 0.5, the midpoint, with no roll. Force at or past the limit gives
            // the full roll of the opposite sign.
            rotation = rotation * Quaternion.Lerp(Quaternion.Euler(0, 0, m_RotationLeanAngle.x), Quaternion.Euler(0, 0, -m_RotationLeanAngle.x), (Mathf.Clamp(force, -m_RotationLeanForce.x, m_RotationLeanForce.x) / m_RotationLeanForce.x * .5f + .5f));
        }
        if (m_RotationLeanAngle.y != 0)
        {
            var forward = transform.forward;
            forward.y = 0;
            forward.Normalize();
            float force = Vector3.Dot(total_force, forward);
            // The same mapping is applied to the forward force, giving a pitch instead of a roll.
            rotation = rotation * Quaternion.Lerp(Quaternion.Euler(-m_RotationLeanAngle.y, 0, 0), Quaternion.Euler(m_RotationLeanAngle.y, 0, 0), (Mathf.Clamp(force, -m_RotationLeanForce.y, m_RotationLeanForce.y) / m_RotationLeanForce.y * .5f + .5f));
        }


        // Eases toward the goal rotation by fixedDeltaTime * speed each step, e.g. 0.02 * 3 = 0.06
        // of the way.
        rigidBody.MoveRotation(Quaternion.Lerp(transform.rotation, rotation, Time.fixedDeltaTime * m_RotationSpeed));
    }
}
