/*
 * Popup shown when the mod settings frame is closed with unsaved changes; it is created on show
 * and destroyed on hide, with at most one open at a time. Save applies every row and clears the
 * changed flag, so the following hideFrame(false) closes instead of reopening this prompt. Discard
 * closes with true to skip the check.
 */
using UnityEngine;

public class ModSettingsFrame_UnsavedChanges : UIFrame
{
    private static ModSettingsFrame_UnsavedChanges singleton;

    public static void showFrame()
    {
        if (singleton != null)
        {
            // Already open
            return;
        }

        singleton = Instantiate(ResourceDB.ui_modSettingsFrame_unsavedChanges, GlobalStateManager.getDefaultUICanvasTransform().transform, false).GetComponent<ModSettingsFrame_UnsavedChanges>();
        singleton.transform.SetAsLastSibling();
    }

    public static void hideFrame()
    {
        if (singleton == null)
        {
            return;
        }

        Destroy(singleton.gameObject);
        singleton = null;
    }

    public void onClick_save()
    {
        ModSettingsFrame.saveSettings();

        ModSettingsFrame.hideFrame(false);

        hideFrame();
    }

    public void onClick_discard()
    {
        // Hide and ignore unsaved changes
        ModSettingsFrame.hideFrame(true);

        hideFrame();
    }

    public void onClick_cancel()
    {
        // Only the prompt closes; the settings frame and its unsaved edits remain.
        hideFrame();
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }

}
