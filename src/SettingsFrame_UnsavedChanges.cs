/*
 * Shows a single-instance prompt when the settings frame is closed with pending edits, offering to
 * save, discard or go back. Save applies the settings first, which clears the pending flag so that
 * the following close goes through.
 */
using UnityEngine;

public class SettingsFrame_UnsavedChanges : UIFrame
{
	private static SettingsFrame_UnsavedChanges singleton;

	public static void showFrame()
	{
		if (!(singleton != null))
		{
			singleton = Object.Instantiate(ResourceDB.ui_settingsFrame_unsavedChanges, GlobalStateManager.getDefaultUICanvasTransform(true).transform, worldPositionStays: false).GetComponent<SettingsFrame_UnsavedChanges>();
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

	public void onClick_save()
	{
		SettingsFrame.triggerApplySettings();
		// triggerApplySettings has just cleared hasUnsavedChanges, so passing false here closes
		// the frame instead of reopening this prompt, and that close also destroys this dialog.
		SettingsFrame.hideFrame(false);
		hideFrame();
	}

	public void onClick_discard()
	{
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
