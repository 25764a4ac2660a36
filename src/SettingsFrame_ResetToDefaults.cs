/*
 * Shows a single-instance confirmation dialog for restoring default settings. Confirming resets
 * the stored settings, applies them and closes the settings frame without the unsaved-changes
 * prompt; cancelling closes only this dialog.
 */
using UnityEngine;

public class SettingsFrame_ResetToDefaults : UIFrame
{
	private static SettingsFrame_ResetToDefaults singleton;

	public static void showFrame()
	{
		if (!(singleton != null))
		{
			singleton = Object.Instantiate(ResourceDB.ui_settingsFrame_resetToDefaults, GlobalStateManager.getDefaultUICanvasTransform(true).transform, worldPositionStays: false).GetComponent<SettingsFrame_ResetToDefaults>();
			singleton.transform.SetAsLastSibling();
			if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game)
			{
				GlobalStateManager.addCursorRequirement();
			}
		}
	}

	public static void hideFrame()
	{
		if (!(singleton == null))
		{
			UnityEngine.Object.Destroy(singleton.gameObject);
			singleton = null;
			if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game)
			{
				GlobalStateManager.removeCursorRequirement();
			}
		}
	}

	public void onClick_reset()
	{
		GlobalStateManager.resetSettingsToDefault();
		SettingsFrame._applyChangedSettigns();
		// SettingsFrame.hideFrame also closes this dialog, so the hideFrame call that follows
		// finds no instance and does nothing.
		SettingsFrame.hideFrame(true);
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
