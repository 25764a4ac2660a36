using System;
using UnityEngine;

/// <summary>
/// The up and down bob of the camera while walking: a curve over one step cycle, scaled by the bob
/// range. The cycle advances with the walking speed, so standing still holds the current height.
/// </summary>
[Serializable]
public class CurveControlledBob
{
    public float verticalBobRange = 0.05f;
    /// <summary>
    /// Distance covered by one step cycle.
    /// </summary>
    public float stepLength = 1.4f;
    public AnimationCurve bobCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.5f, 0f), new Keyframe(0.75f, -1f), new Keyframe(1f, 0f));

    private float cyclePosition;

    public void Setup(Transform camera)
    {
        cyclePosition = 0f;
    }

    /// <summary>
    /// Advances the cycle by the distance walked this frame and returns the vertical offset.
    /// </summary>
    public float DoHeadBob(float speed)
    {
        cyclePosition = Mathf.Repeat(cyclePosition + speed * Time.deltaTime / stepLength, 1f);
        return bobCurve.Evaluate(cyclePosition) * verticalBobRange;
    }
}
