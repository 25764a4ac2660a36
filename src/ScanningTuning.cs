/*
 * Tuning asset for the scan wave, loaded from Resources by ScanningEffectSystem. Its times are
 * seconds counted down with Time.deltaTime, and scanDistance is both the wave's final radius and
 * the lockstep scan radius.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[CreateAssetMenu(menuName = "FOUNDRY/Tuning/ScanningTuning", fileName = "ScanningTuning")]
public class ScanningTuning : ScriptableObject
{
    public PostProcessProfile postProcessingProfile;

    public float scanDistance;
    public float scanTime;
    public float timeScannedObjectsAreRevaledFor;

    public Color scanColor;
    public float scanEdgeWidth;
    public float scanLeadingEdgeWidth;
    public float scanFadeDistance;
    public float scanColorMultiplier;

    public float scannedObjectFadeTime;

    public ScanIndicatorWidget scanIndicatorWidgetPrefab;
}
