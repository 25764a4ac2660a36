/*
 * Debug-editor panel that switches every active AudioSource on or off at once and can show how
 * many there are.
 */
using RENMETIX;
using UnityEngine;

public class AudioCullingSystem : SystemManager.System
{
    bool enableAudioSources = true;
    bool showCount = false;
    
    public override void DrawEditor(EditorGUI gui)
    {
        // Only sources that exist when the checkbox reports a change are switched; ones created
        // later keep their own state.
        if (gui.Checkbox("Enable Audio Sources:", ref enableAudioSources))
        {
            foreach (var audioSource in Object.FindObjectsOfType<AudioSource>())
            {
                audioSource.enabled = enableAudioSources;
            }
        }

        gui.Checkbox("Show Count:", ref showCount);
        // The count is re-queried with a scene-wide search on every editor draw while shown.
        if (showCount)
        {
                gui.Text($"Audio Source Count:{Object.FindObjectsOfType<AudioSource>().Length}");
        }
    }
}
