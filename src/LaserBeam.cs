/*
 * Renders a laser from this object's position to a target point. Show turns the line, lights and
 * particle effects on or off and records when the beam came on. SetTarget, called while the beam
 * is shown, places the line, hit light and two travelling pulse lights, ramping their intensities
 * from that activation time toward the values captured in Awake.
 */
using UnityEngine;
using RENMETIX;

public class LaserBeam : MonoBehaviour
{
    public GameObject sparksGameObject;

    public LineRenderer lineRenderer;

    public Light laserHit;
    public Light laserPulseA;
    public Light laserPulseB;

    public ParticleSystem laserForwardParticles;
    public Transform laserParticleCollisionPlane;

    float laserHitIntensity;
    float laserPulseAIntensity;
    float laserPulseBIntensity;
    public float laserPulseTime = 0.5f;
    [HideInInspector]
    public ParticleSystem[] ps_effects;

    bool laserActive = false;
    float laserActivationTime = 0f;

    void Awake()
    {
        ps_effects = this.gameObject.GetComponentsInChildren<ParticleSystem>();

        // The inspector intensities are kept as maxima, because SetTarget overwrites each light's
        // intensity on every call.
        laserHitIntensity = laserHit.intensity;
        laserPulseAIntensity = laserPulseA.intensity;
        laserPulseBIntensity = laserPulseB.intensity;
    }

    public void Show(bool to)
    {
        if (to)
        {
            foreach (var particleSystems in ps_effects)
            {
                particleSystems.Play(false);
            }

            lineRenderer.enabled = true;
            laserHit.gameObject.SetActive(true);
            laserPulseA.gameObject.SetActive(true);
            laserPulseB.gameObject.SetActive(true);
        }
        else
        {
            foreach (var particleSystems in ps_effects)
            {
                particleSystems.Stop(false, ParticleSystemStopBehavior.StopEmitting);
            }

            lineRenderer.enabled = false;
            lineRenderer.positionCount = 0;
            laserHit.gameObject.SetActive(false);
            laserPulseA.gameObject.SetActive(false);
            laserPulseB.gameObject.SetActive(false);
        }

        // The activation time resets only on an off-to-on change, so repeated Show(true) calls do
        // not restart the intensity ramp.
        if (laserActive != to)
        {
            laserActive = to;
            if (laserActive) laserActivationTime = Time.time;
        }
    }

    public void SetTarget(Vector3 target)
    {
        // draw laser dot
        Vector3 muzzlePosition = transform.position;

        if (lineRenderer.positionCount != 2) lineRenderer.positionCount = 2;
        lineRenderer.SetPosition(0, muzzlePosition);
        lineRenderer.SetPosition(1, target);
        
        orientLaserTowardsHitPoint(this.gameObject, target);

        float myTime = Time.time;
        float myOnTime = myTime - laserActivationTime;
        float distance = Vector3.Distance(laserForwardParticles.transform.position, target);
        laserParticleCollisionPlane.localPosition = Vector3.back * distance;

        // After the rotation toward the target, forward points at it, so the hit point sits 0.1
        // units short of the target on the muzzle side.
        Vector3 hitPoint = target - (transform.forward * 0.1f);
        laserHit.transform.position = hitPoint;
        float laserTimerApply = 2f;
        // The intensity ramps at 2 per second, is floored at 30% and capped at the stored maximum,
        // then flickers at 75 to 100%. With a maximum of 4, at 0.5 s the raw value 1 is clamped up
        // to 1.2 before flicker.
        laserHit.intensity = Mathf.Clamp(myOnTime * laserTimerApply, laserHitIntensity * 0.3f, laserHitIntensity) * UnityEngine.Random.Range(0.75f, 1f);

        float laserPulseApply = 0.75f;
        laserPulseA.intensity = Mathf.Clamp(myOnTime * laserPulseApply, 0, laserPulseAIntensity);
        laserPulseB.intensity = Mathf.Clamp(myOnTime * laserPulseApply, 0, laserPulseBIntensity);

        // Each pulse loops from the muzzle to the hit point every laserPulseTime seconds, with A
        // half a period ahead of B. With 0.5 s at time 1.1, B is 20% and A is 70% along.
        laserPulseA.transform.position = Vector3.Lerp(muzzlePosition, hitPoint, Mathf.Repeat(myTime + laserPulseTime * 0.5f, laserPulseTime) / laserPulseTime);
        laserPulseB.transform.position = Vector3.Lerp(muzzlePosition, hitPoint, Mathf.Repeat(myTime, laserPulseTime) / laserPulseTime);
    }

    void orientLaserTowardsHitPoint(GameObject go, Vector3 destination)
    {
        Vector3 alvo = (destination - go.transform.position);
        go.transform.rotation = Quaternion.LookRotation(alvo);
    }
}
