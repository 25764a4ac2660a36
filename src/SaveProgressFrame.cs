/*
 * Shows one save-progress popup at a time: showFrame replaces any open one and resets the bar to
 * empty, updateProgressBar fills it while it is open, and hideFrame removes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveProgressFrame : UIFrame
{
	private static SaveProgressFrame singleton;
	public UIText uiText_header;
	public UIText uiText_msg;
	public Image uiImage_progressBar;
	
	public static void showFrame(string savegameName)
	{
		if (singleton != null)
		{
			SaveProgressFrame.hideFrame();
		}

		singleton = GameObject.Instantiate(ResourceDB.ui_saveProgressFrame, GlobalStateManager.getDefaultUICanvasTransform(true), false).GetComponent<SaveProgressFrame>();
		singleton.transform.SetAsLastSibling();
		singleton.uiText_header.setText(PoMgr._po("SAVE_CREATING_SAVEGAME", "Creating savegame \"{0}\"...", savegameName));
		singleton.uiImage_progressBar.fillAmount = 0f;
	}
	
	/// <summary>
	/// Does nothing when no frame is shown, so callers need not check first.
	/// </summary>
	public static void updateProgressBar(string str, float fillAmount)
	{
		if (singleton != null)
		{
			singleton.uiImage_progressBar.fillAmount = fillAmount;
			singleton.uiText_msg.setText(str);
		}
	}
	
	public static void hideFrame()
	{
		GameObject.Destroy(singleton.gameObject);
		singleton = null;
	}
	
	/// <summary>
	/// Left empty, so a generic close request does not dismiss the frame; only hideFrame removes
	/// it.
	/// </summary>
	public override void iec_triggerFrameClose()
	{
		
	}
}
