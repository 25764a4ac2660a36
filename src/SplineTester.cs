/*
 * Moves its object back and forth along a spline. percentage ping-pongs between 0 and 1, taking
 * timerForFullChange seconds in each direction. Every frame the object copies position and
 * rotation from the spline at that percentage, and the percentage is logged.
 */
using Dreamteck.Splines;
using UnityEngine;

public class SplineTester : MonoBehaviour {
    public SplineComputer splineComputer;

    private bool adding = true;
    private float percentage;

    private float timerForFullChange = 5f;


    void Update() {
        if (splineComputer == null) return;

        // With 5 seconds per pass at 60 frames per second, each step is about 0.0033.
        float delta = Time.deltaTime / timerForFullChange;

        if (adding == true) {
            percentage += delta;
            // Clamping lands exactly on 1 (and 0 below), so the Approximately check reliably flips
            // the direction.
            percentage = Mathf.Clamp01(percentage);

            if (Mathf.Approximately(percentage, 1f) == true) {
                adding = false;
            }
        } else {
            percentage -= delta;
            percentage = Mathf.Clamp01(percentage);

            if (Mathf.Approximately(percentage, 0f) == true) {
                adding = true;
            }
        }
        Debug.Log("percentage: " + percentage);


        transform.position = splineComputer.EvaluatePosition((double)percentage);
        var sample = splineComputer.Evaluate((double)percentage);
        transform.rotation = sample.rotation;
    }
}
