/*
 * On enable, shakes the main game camera. Strength and length are full at this object's position
 * and fall linearly to zero at m_Radius.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ShakeGameCamera : MonoBehaviour
{
    public float m_Radius = 5f;


    [Range(0f, 1f)]
    public float m_Force = 1f;
    public float m_Length = 1f;

    void OnEnable() => PerformShakeGameCamera();

    void PerformShakeGameCamera()
    {
        var mainCamera = GameRoot.getMainCamera();
        if (!mainCamera) return;

        var cameraScript = mainCamera.GetComponent<GameCamera>();
        if (!cameraScript) return;

        var dist = Vector3.Distance(cameraScript.transform.position, transform.position);
        if (dist >= m_Radius) return;

        // For example, with radius 5 and distance 2 the factor is 0.6, so force 1 gives strength
        // 0.6 and length 1 gives 0.6. A radius of 0 or less has already returned above, so there
        // is no division by zero.
        var distNormalized = 1f - Mathf.Clamp01(dist / m_Radius);
        var resultingForce = distNormalized * m_Force;

        cameraScript.m_CameraShake.StartShake(m_Length * distNormalized, resultingForce, resultingForce);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(transform.position, m_Radius);
    }
}
