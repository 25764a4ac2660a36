/*
 * Moves the object along an independent sine wave on each axis, centered on its position at Awake,
 * using per-axis amplitude, angular frequency in radians per second, and phase.
 */
using UnityEngine;
public class CuriousObjectTest : MonoBehaviour
{
    Vector3 startPos;
    public Vector3 amplitude;
    public Vector3 frequency;
    public Vector3 phase;
    float time;
    void Awake()
    {
        startPos = transform.position;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // The time is this component's own accumulated deltaTime. For example, with amplitude.y 2,
        // frequency.y π and phase 0, y sits 2 above start at 0.5 s.
        time += Time.deltaTime;
        float x = startPos.x + amplitude.x * Mathf.Sin(time * frequency.x + phase.x);
        float y = startPos.y + amplitude.y * Mathf.Sin(time * frequency.y + phase.y);
        float z = startPos.z + amplitude.z * Mathf.Sin(time * frequency.z + phase.z);
        transform.position = new Vector3(x,y,z);
    }
}
