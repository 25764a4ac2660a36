using UnityEngine;

/// <summary>
/// Simple script that constantly applies a force to a Rigidbody.
/// </summary>
[RequireComponent( typeof(Rigidbody) )]
public class AddForceOverTime : MonoBehaviour
{
    /// <summary>
    /// Defaults to Impulse, and the force is re-applied every physics step.
    /// </summary>
    public ForceMode m_ForceMode = ForceMode.Impulse;

    /// <summary>
    /// The force to apply.
    /// </summary>
    public Vector3 m_Force;

    /// <summary>
    /// Whether or not to transform the force to this object's local space.
    /// </summary>
    public bool m_TransformRelative;

    /// <summary>
    /// Whether or not to automatically scale the force based on the time step configured in the Fixed Time Step setting, under Time. This results in user experience acceleration over time being unaffected by changing the Fixed Time Step setting.
    /// </summary>
    public bool m_ConsiderFixedTimestep = true;

    Rigidbody m_RigidBody;

    private void Awake()
    {
        m_RigidBody = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Transform AddForce into FixedUpdate (from Update)
    /// </summary>
    void FixedUpdate()
    {
        // Kinematic bodies ignore forces, so the step is skipped.
        if ( m_RigidBody.isKinematic )
        {
            return;
        }

        var finalForce = m_TransformRelative
            ? m_RigidBody.transform.rotation * m_Force
            : m_Force;

        if ( m_ConsiderFixedTimestep )
        {
            // Scaling by fixedDeltaTime makes an impulse per step add up to the same amount per
            // second at any fixed step. For example, 10 × 0.02 = 0.2 per step, which gives 10 per
            // second.
            finalForce *= Time.fixedDeltaTime;
        }

        m_RigidBody.AddForce( finalForce, m_ForceMode );
    }
}
