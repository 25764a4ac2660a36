/*
 * Bobs the object up and down around its local position from Awake, with amplitude m_Height. An
 * optional random phase keeps copies from moving in step.
 */
using UnityEngine;

public class SinHeight : MonoBehaviour
{
    public float m_Speed = 1f;
    public float m_Height = 2f;
    public bool m_UseRandomOffset = true;

    float m_RandomOffset;

    Vector3 m_LocalPosition = Vector3.zero;

    void Awake()
    {
        if (m_UseRandomOffset)
            m_RandomOffset = Random.Range(0f, Mathf.PI * 2f);
        m_LocalPosition = transform.localPosition;
    }

    void Update()
    {
        transform.localPosition = m_LocalPosition + Vector3.up * Mathf.Sin(Time.time * m_Speed + m_RandomOffset) * m_Height;
    }
}
