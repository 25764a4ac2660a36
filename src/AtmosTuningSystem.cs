/*
 * Editor panel for atmosphere tuning. When added to the world it locates the scene's
 * AtmosSynchronization, then each draw shows its tuning asset, the current preset's name and an
 * editable cloud quality.
 */
using RENMETIX;
using CubeFactory;
using UnityEngine;

public class AtmosTuningSystem : SystemManager.System
{
    AtmosSynchronization atmos;

    public override void OnAddedToWorld()
    {
        atmos = UnityEngine.Object.FindObjectOfType<AtmosSynchronization>();
    }

    public override void DrawEditor(EditorGUI gui)
    {
        gui.Object(atmos.tuning);

        SettingsSaveData cur = GlobalStateManager.getSettingsData();
        gui.Text("Quality Name: " + atmos.tuning.qualitySettings[cur.cloud_quality].name);

        if ( gui.Int("Cloud Quality", ref cur.cloud_quality, null) )
        {
            // The edited index is clamped to 0–5 before the atmosphere is told to reapply
            // settings.
            cur.cloud_quality = Mathf.Min(Mathf.Max(cur.cloud_quality, 0), 5);
            atmos.OnSettingsChanged();
        }
    }

}
