/*
 * An editor tool that samples a Dreamteck spline into a SplineDataContainer. Ticking
 * clickHereToExecute in the inspector makes OnValidate run exportData once and then clear the
 * flag. exportData checks its inputs and allocates four orientation variants. It fills each with
 * positions, both as floats and as fixed-point longs, plus rotations. Variant j is the base sample
 * rotated by 90·j degrees about the Y axis.
 */
using System;
using UnityEngine;
using Dreamteck.Splines;


public class SplineDataExporter : MonoBehaviour
{
    public SplineDataContainer exportTarget;
    public SplineComputer splineComputer;
    public int amountPointsToGenerate = 10;
    public bool clickHereToExecute;

    public void exportData()
    {
        if (exportTarget == null || splineComputer == null)
        {
            Debug.LogWarning("Not all required properties set!");
            return;
        }

        // A count of zero or less is rejected before any array is touched.
        if (amountPointsToGenerate <= 0)
        {
            Debug.LogWarning("Invalid amountPointsToGenerate.");
            return;
        }

        // Non-linear splines need a sample rate at least as high as the point count.
        if (splineComputer.type != Spline.Type.Linear && splineComputer.sampleRate < amountPointsToGenerate)
        {
            Debug.LogWarning("Spline has not enough points configured: " + splineComputer.sampleRate);
            return;
        }

        // Assumes orientationVariants already has at least four slots. Each run replaces the
        // previous variants.
        exportTarget.orientationVariants[0] = new SplineDataContainer.SplineDataOrientationVariant();
        exportTarget.orientationVariants[0].positionPoints = new v3[amountPointsToGenerate];
        exportTarget.orientationVariants[0].positionPoints_fpm = new v3_fpm[amountPointsToGenerate];
        exportTarget.orientationVariants[0].orientations = new Quaternion[amountPointsToGenerate];

        exportTarget.orientationVariants[1] = new SplineDataContainer.SplineDataOrientationVariant();
        exportTarget.orientationVariants[1].positionPoints = new v3[amountPointsToGenerate];
        exportTarget.orientationVariants[1].positionPoints_fpm = new v3_fpm[amountPointsToGenerate];
        exportTarget.orientationVariants[1].orientations = new Quaternion[amountPointsToGenerate];

        exportTarget.orientationVariants[2] = new SplineDataContainer.SplineDataOrientationVariant();
        exportTarget.orientationVariants[2].positionPoints = new v3[amountPointsToGenerate];
        exportTarget.orientationVariants[2].positionPoints_fpm = new v3_fpm[amountPointsToGenerate];
        exportTarget.orientationVariants[2].orientations = new Quaternion[amountPointsToGenerate];

        exportTarget.orientationVariants[3] = new SplineDataContainer.SplineDataOrientationVariant();
        exportTarget.orientationVariants[3].positionPoints = new v3[amountPointsToGenerate];
        exportTarget.orientationVariants[3].positionPoints_fpm = new v3_fpm[amountPointsToGenerate];
        exportTarget.orientationVariants[3].orientations = new Quaternion[amountPointsToGenerate];

        for (var i = 0; i < amountPointsToGenerate; i++)
        {
            // Samples at i / n, so the end of the spline (percent 1) is never used. With 10 points
            // the percents run from 0.0 to 0.9.
            var sample = splineComputer.Evaluate((double) i / (double) amountPointsToGenerate);

            // Orientation 0
            exportTarget.orientationVariants[0].positionPoints[i] = new v3(sample.position);
            // Fixed point with a scale of 10000, taken from the stored float and truncated toward
            // zero: 1.23456 gives 12345, and -1.5 gives -15000.
            exportTarget.orientationVariants[0].positionPoints_fpm[i] = new v3_fpm((long) (exportTarget.orientationVariants[0].positionPoints[i].x * 10000f), (long) (exportTarget.orientationVariants[0].positionPoints[i].y * 10000f), (long) (exportTarget.orientationVariants[0].positionPoints[i].z * 10000f));
            exportTarget.orientationVariants[0].orientations[i] = sample.rotation;

            // Rotate position points
            for (var j = 1; j < 4; j++)
            {
                // Rotates around the world origin, not around the spline start. In Unity, 90
                // degrees about Y turns (1,0,0) into (0,0,-1).
                exportTarget.orientationVariants[j].positionPoints[i] = new v3(Quaternion.Euler(0f, 90f * j, 0f) * sample.position);
                exportTarget.orientationVariants[j].positionPoints_fpm[i] = new v3_fpm((long) (exportTarget.orientationVariants[j].positionPoints[i].x * 10000f), (long) (exportTarget.orientationVariants[j].positionPoints[i].y * 10000f), (long) (exportTarget.orientationVariants[j].positionPoints[i].z * 10000f));
                // The Y rotation is applied on the left of the sample rotation, so it turns the
                // orientation in world space.
                exportTarget.orientationVariants[j].orientations[i] = Quaternion.Euler(0, 90f * j, 0) * sample.rotation;
            }
        }
        
        Debug.Log("EXPORT OK!");
    }

    private void OnValidate()
    {
        // Only warns; the export still goes ahead.
        if (!gameObject.CompareTag("EditorOnly"))
        {
            Debug.LogWarning("SplineDataExporter GameObject is not set to EditorOnly!");
        }

        if (clickHereToExecute)
        {
            Debug.Log("Triggering Spline Data Export!");
            exportData();
            // Cleared afterwards so the next validation doesn't export again.
            clickHereToExecute = false;
        }
    }
}
