/*
 * Builds the main menu's system set. Inspector, ImGui, translucency, texture streaming and
 * dedicated-server test systems are added directly, followed by every system tagged by attribute
 * for the main menu or the editor.
 */
using UnityEngine;
using RENMETIX;
using RENMETIX.ModKit;

public class MainMenuSystemManager : SystemManagerBehaviour
{
    protected override void SetupSystemManager(SystemManager systemManager)
    {
        systemManager.Add(new AssetManagerInspectorSystem()); 
        systemManager.Add(new AssetProcessorManagerInspectorSystem());
        systemManager.Add(new ModManagerInspectorSystem());
        systemManager.Add(new DearImGuiBindingSystem());
        systemManager.Add(new TranslucencySystem());
        systemManager.Add(new MainMenuTextureStreamingSystem());
        systemManager.Add(new SteamDedicatedServerTestSystem());

        systemManager.AddSystemsWithAttribute<AddSystemToMainMenu>();
        systemManager.AddSystemsWithAttribute<AddSystemToEditor>();
    }
}
