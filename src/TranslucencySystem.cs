/*
 * Pushes translucency shading parameters from a TranslucencyTuning asset into global shader
 * floats. The system loads the asset from Resources by its type name when it is added and
 * reapplies it on every late update. setValuesOnStartup applies it once without needing a system
 * instance. Both shadow fade distances come from the quality settings' shadow distance plus the
 * tuning offsets.
 */
using RENMETIX;
using UnityEngine;

public sealed class TranslucencySystem : RENMETIX.SystemManager.System
{
    TranslucencyTuning tuning;

    /// <summary>
    /// Property ids are resolved once and reused for every per-frame global set.
    /// </summary>
    private static int TRANSLUCENCY_NORMAL_DISTORTION_ID = Shader.PropertyToID("_TranslucencyNormalDistortion");
    private static int TRANSLUCENCY_SCATTERING_FALLOFF_ID = Shader.PropertyToID("_TranslucencyScatteringFalloff");
    private static int TRANSLUCENCY_DIRECT_ID = Shader.PropertyToID("_TranslucencyDirect");
    private static int TRANSLUCENCY_AMBIENT_ID = Shader.PropertyToID("_TranslucencyAmbient");
    private static int TRANSLUCENCY_SHADOW_ID = Shader.PropertyToID("_TranslucencyShadow");
    private static int TRANSLUCENCY_SHADOW_FADE_START_DISTANCE_ID = Shader.PropertyToID("_TranslucencyShadowFadeStartDistance");
    private static int TRANSLUCENCY_SHADOW_FADE_END_DISTANCE_ID = Shader.PropertyToID("_TranslucencyShadowFadeEndDistance");

    public override void OnAddedToWorld()
    {
        tuning = Resources.Load<TranslucencyTuning>(nameof(TranslucencyTuning));
    }

    public static void setValuesOnStartup()
    {
        setValues(Resources.Load<TranslucencyTuning>(nameof(TranslucencyTuning)));
    }

    private static void setValues(TranslucencyTuning tuning)
    {
        Shader.SetGlobalFloat(TRANSLUCENCY_NORMAL_DISTORTION_ID, tuning.normalDistortion);
        Shader.SetGlobalFloat(TRANSLUCENCY_SCATTERING_FALLOFF_ID, tuning.scatteringFalloff);
        Shader.SetGlobalFloat(TRANSLUCENCY_DIRECT_ID, tuning.direct);
        Shader.SetGlobalFloat(TRANSLUCENCY_AMBIENT_ID, tuning.ambient);
        Shader.SetGlobalFloat(TRANSLUCENCY_SHADOW_ID, tuning.shadow);
        // With a shadow distance of 150 and the default offsets of 10, fade start and fade end are
        // both 160.
        Shader.SetGlobalFloat(TRANSLUCENCY_SHADOW_FADE_START_DISTANCE_ID, QualitySettings.shadowDistance + tuning.shadowFadeStartOffset);
        Shader.SetGlobalFloat(TRANSLUCENCY_SHADOW_FADE_END_DISTANCE_ID, QualitySettings.shadowDistance + tuning.shadowFadeEndOffset);
    }

    [EventHandler]
    void handle(OnLateUpdate update)
    {
        // Set the values in late update to allow them to be updated in the editor without restarting the game.
        setValues(tuning);
    }

    public override void DrawEditor(EditorGUI gui)
    {
        // Edits made through this view take effect on the next late update, because the values are
        // pushed every frame.
        gui.Object(tuning);
    }
}
