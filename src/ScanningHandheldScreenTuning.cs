/*
 * Tuning asset for the handheld screen, loaded from Resources by name; textureDimensions sets both
 * the texture's width and height.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "FOUNDRY/Tuning/ScanningHandheldScreenTuning", fileName = "ScanningHandheldScreenTuning")]
public class ScanningHandheldScreenTuning : ScriptableObject
{
    public int textureDimensions = 64;
    public int markerRadiusInTexels = 3;
    public float gridIntensityFadeSpeed = 1.0f;

    public float objectRadius = 5.0f;

    public Vector2Int testMarkerOffset;

    public Material handheldMaterial;
}
