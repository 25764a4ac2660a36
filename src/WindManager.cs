/*
 * Turns its transform toward a yaw that changes at random every windDirectionChangeTime seconds.
 * Every frame, also in edit mode, it publishes the resulting direction and the animated intensity
 * to shaders and to the wind zone.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WindManager : MonoBehaviour
{
    public WindZone windZone;
    public AnimationCurve windAnimation;

    public float baselineIntensity;

    public float windDirectionChangeTime = 2.5f;

    public Vector3 WindDirection { get; set; }
    public float WindIntensity { get; set; } = 0f;
    public Vector4 WindForce { get; set; }

    private Quaternion rotationSrc = Quaternion.identity;
    private Quaternion rotationTarget = Quaternion.identity;

    private float timeSinceLastRotation = 0f;

    private void Update()
    {
        timeSinceLastRotation += Time.deltaTime;
        if (timeSinceLastRotation > windDirectionChangeTime)
        {
            timeSinceLastRotation = 0f;
            rotationSrc = rotationTarget;
            // Each step turns up to 75 degrees either way from the previous target, and the
            // integer Random.Range never returns 75 itself.
            var rotYaw = Quaternion.Euler(0f, Random.Range(-75, 75), 0f);
            rotationTarget =  rotationSrc * rotYaw;
        }

        var rot = Quaternion.Slerp(rotationSrc, rotationTarget, Mathf.Min(1f, timeSinceLastRotation / windDirectionChangeTime));
        // A second slerp by deltaTime smooths the transform further, so it lags behind the
        // scheduled rotation.
        this.transform.rotation = Quaternion.Slerp(this.transform.rotation, rot, Time.deltaTime);

        // Samples the curve at absolute game time, so the curve's wrap mode decides the intensity
        // after its last key.
        float magnitude = windAnimation.Evaluate(Time.time);
        WindDirection = this.transform.forward;
        WindIntensity = this.baselineIntensity + magnitude;

        WindForce = new UnityEngine.Vector4(WindDirection.x, WindDirection.y, WindDirection.z, WindIntensity);
        Shader.SetGlobalVector("_GlobalWindForce", WindForce);
        windZone.windMain = WindIntensity;
    }
}
