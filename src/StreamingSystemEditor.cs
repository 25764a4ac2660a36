/*
 * Shows the streaming system's editor panel by forwarding to StreamingSystem.drawEditor.
 */
using RENMETIX;
using UnityEngine;

public class StreamingSystemEditor : SystemManager.System
{
    public override void DrawEditor(EditorGUI gui)
    {
        StreamingSystem.drawEditor(gui);
    }
}
