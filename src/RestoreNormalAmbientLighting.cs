/*
 * Resets scene lighting to a flat ambient setup. It zeroes Unity's built-in ambient color and
 * pushes the chosen color, an occlusion volume and fixed values into global shader properties.
 * Because of ExecuteInEditMode, OnEnable also runs in the editor, but it applies the settings only
 * when runOnlyInEditor is false. The static method can also be called directly.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class RestoreNormalAmbientLighting : MonoBehaviour
{
    #region Inspector settings

    public bool runOnlyInEditor = true;
    public Color m_AmbientLightTerm;
    public Texture3D m_WhiteLightingVolume;
    #endregion

    void OnEnable()
    {
        if (!runOnlyInEditor)
        {
            SetDefaultAmbientLighting(m_AmbientLightTerm, m_WhiteLightingVolume);
        }
    }

    public static void SetDefaultAmbientLighting(Color ambientLightTerm, Texture3D whiteLightVolume)
    {
        // The flag is 1 outside play mode and 0 while playing.
        Shader.SetGlobalFloat("_DisableParticleFogInEditor", Application.isPlaying ? 0.0f : 1.0f);

        // The built-in ambient is set to black, while the chosen color goes to the custom global
        // properties below.
        RenderSettings.ambientLight = Color.black;

        Shader.SetGlobalColor("_GlobalAmbientLighting", ambientLightTerm);

        //we need to set those also in the editor
        Shader.SetGlobalColor("_GlobalFogSkyColor", ambientLightTerm);
        Shader.SetGlobalColor("_GlobalFogEquatorColor", ambientLightTerm);
        Shader.SetGlobalColor("_GlobalFogGroundColor", ambientLightTerm);

        Shader.SetGlobalFloat("_GlobalSkyOcclusionFactor", 0f);

        Shader.SetGlobalTexture("_globalOcclusionTexture", whiteLightVolume);
        Shader.SetGlobalFloat("_GlobalReflectionStrength", 1f);

        //AddaptiveProbeVolumes
        Shader.SetGlobalFloat("_chunksSW_sideLength", 1f);
        Shader.SetGlobalFloat("_chunksSW_centerWorldCoords_x", 1f);
        Shader.SetGlobalFloat("_chunksSW_centerWorldCoords_z", 1f);
        Shader.SetGlobalFloat("_chunksSW_localCenter_x", 1f);
        Shader.SetGlobalFloat("_chunksSW_localCenter_z", 1f);
        Shader.SetGlobalVector("_globalLightmapStepSize", new Vector4(1f, 1f, 1f));
        Shader.SetGlobalVector("_globalLightmapTextureSize", new Vector4(1f, 1f, 1f));
        Shader.SetGlobalVector("_GlobalSecondaryFogParameters", new Vector4(0f, 0f, 0f, 1f));
        // Called only after every global above has been set.
        TranslucencySystem.setValuesOnStartup();
    }
}
