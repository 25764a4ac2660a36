/*
 * Left Ctrl+Shift+Semicolon toggles a Dear ImGui overlay. Turning it on instantiates the DearImGui
 * prefab from Resources, hooks its Layout event and asks GlobalStateManager for a visible cursor
 * and an input-focus override; turning it off undoes these in reverse order and destroys the
 * object. Each layout draws one window with a filter box and the editors of the world's systems
 * that match the filter text.
 */
using System;
using ImGuiNET;
using ImGuiNET.Unity;
using UnityEngine;

public class DearImGuiBindingSystem : SystemManager.System
{
    private DearImGui imGui;
    private string filter = "";
    private bool isExpanded = true;
    /// <summary>
    /// One EditorGUI instance is reused for every system editor drawn each frame.
    /// </summary>
    private EditorGUI editorGUI = new EditorGUI_DearImGui();

    private void toggleImGui()
    {
        // Unity's bool conversion also treats a destroyed DearImGui object as absent, so this
        // branch recreates it in that case.
        if (!this.imGui)
        {
            var prefab = Resources.Load<DearImGui>("DearImGui");
            this.imGui = UnityEngine.Object.Instantiate(prefab);
            this.imGui._camera = Camera.main;
            this.imGui.enabled = true;
            this.imGui.Layout += this.onImGuiLayout;
            GlobalStateManager.addCursorRequirement();
            GlobalStateManager.setOverrideInputFieldFocus(true);
        }
        else
        {
            GlobalStateManager.setOverrideInputFieldFocus(false);
            GlobalStateManager.removeCursorRequirement();
            this.imGui.Layout -= this.onImGuiLayout;
            UnityEngine.Object.Destroy(this.imGui.gameObject);
            this.imGui = null;
        }
    }

    /// <summary>
    /// Closing the overlay here releases the cursor requirement and focus override that opening it
    /// took.
    /// </summary>
    public override void OnRemovedFromWorld()
    {
        if (this.imGui)
        {
            toggleImGui();
        }
    }

    void onImGuiLayout()
    {
        if (this.imGui)
        {
            var window = ImGuiWindowFlags.AlwaysVerticalScrollbar;
            window |= ImGuiWindowFlags.Modal;

            // A collapsed window returns false, so the filter and system editors are skipped; End
            // is called either way.
            if (!ImGui.Begin("SystemManager", ref this.isExpanded, window))
            {
                ImGui.End();
                return;
            }

            ImGui.Text("Filter:");
            ImGui.SameLine();
            // The 32 is the input buffer size, capping how much filter text can be typed.
            ImGui.InputText("", ref this.filter, 32);
            World.Systems.DrawEditors(this.filter, this.editorGUI);
            ImGui.End();
        }
    }

    [EventHandler]
    private void handle(OnLateUpdate _)
    {
        if (Input.GetKey(KeyCode.LeftControl) &&
            Input.GetKey(KeyCode.LeftShift) &&
            Input.GetKeyDown(KeyCode.Semicolon))
        {
            toggleImGui();
        }
    }
}
