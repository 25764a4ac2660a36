/*
 * An asset that can be created from the editor menu and lists atmosphere quality presets; each
 * preset has a name, renderer toggles, cloud rendering quality, volume texture scaling and a 3D
 * texture.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "AtmosQualityTuning", menuName = "FOUNDRY/Tuning/AtmosQualityTuning" )]
public class AtmosQualityTuning : ScriptableObject
{
    [System.Serializable]
    public class QualitySettings
    {
        public string name;
        public bool atmosphericRenderer;
        public bool forceFullQuality;
        public float cloudRenderingQuality;
        public float volumeTextureScaling;
        public Texture3D texture;
    }

    public QualitySettings[] qualitySettings;
}
