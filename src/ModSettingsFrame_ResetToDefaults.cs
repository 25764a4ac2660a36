/*
 * Confirmation popup for resetting mod settings. The instance exists only while it is shown:
 * showFrame creates it unless one is already open, and hideFrame destroys it and clears the
 * reference, so opening it again makes a new one. Confirming resets through ModSettingsFrame,
 * which rebuilds its rows, before this popup closes.
 */
using UnityEngine;

public class ModSettingsFrame_ResetToDefaults : UIFrame
{
    private static ModSettingsFrame_ResetToDefaults singleton;

    public static void showFrame()
    {
        if (singleton != null)
        {
            // Already open
            return;
        }

        singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_modSettingsFrame_resetToDefaults, GlobalStateManager.getDefaultUICanvasTransform().transform, false).GetComponent<ModSettingsFrame_ResetToDefaults>();
        singleton.transform.SetAsLastSibling();
    }

    public static void hideFrame()
    {
        if (singleton == null)
        {
            return;
        }

        UnityEngine.Object.Destroy(singleton.gameObject);
        singleton = null;

        if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game)
        {
            // In the game state, closing the popup also calls removeCursorRequirement.
            GlobalStateManager.removeCursorRequirement();
        }
    }

    public void onClick_reset()
    {
        ModSettingsFrame.resetSettingsToDefault();
        hideFrame();
    }

    public void onClick_cancel()
    {
        hideFrame();
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }

}
