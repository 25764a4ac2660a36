/*
 * Draws the asset manager's contents in the editor panel, but only after AssetManager.initialize
 * has completed.
 */
using UnityEngine;

namespace RENMETIX
{
    public class AssetManagerInspectorSystem : SystemManager.System
    {
        public override void DrawEditor(EditorGUI gui)
        {
            if (AssetManager.isInitialized() == true)
            {
                AssetManager.drawEditor(gui);
            }
        }
    }
}
