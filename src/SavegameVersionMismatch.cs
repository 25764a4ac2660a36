/*
 * Warns that a savegame's recorded version differs from the running one and lets the player cancel
 * or load anyway. The static showFrame keeps a single instance and remembers the savegame and
 * multiplayer flag so onclick_load can pass them on; every exit path destroys the frame and clears
 * the static reference.
 */
using UnityEngine;

public class SavegameVersionMismatch : UIFrame
{
	public UIText uiText_message;
	private static SavegameVersionMismatch singleton;
	private bool isMultiplayer;
	private CubeSavegame relatedSavegame;
	
	/// <summary>
	/// Any frame already open is destroyed first, so the stored savegame always belongs to the
	/// latest call.
	/// </summary>
	public static void showFrame(CubeSavegame savegame, bool isMultiplayer)
	{
		if (singleton != null)
		{
			singleton.hideFrame();
		}
		
		singleton = GameObject.Instantiate(ResourceDB.ui_savegameVersionMismatch, GlobalStateManager.getDefaultUICanvasTransform(true), false).GetComponent<SavegameVersionMismatch>();
		singleton.transform.SetAsLastSibling();
		singleton.relatedSavegame = savegame;
		singleton.isMultiplayer = isMultiplayer;
		
		string str = PoMgr._po("SAVE_VERSION_MISMATCH", "The savegame you are trying to load has been saved with a different version of the game ({0}.{1}.{2}).\nThe current game version is {3}.{4}.{5}. This may result in errors, game crashes or similar issues. Continue at your own risk.\n\n<b>Note:</b> We always try our best to ensure savegame compatibility, most of the times this should be possible without any problems." ,
			savegame.gameVersion_major, savegame.gameVersion_minor, savegame.gameVersion_revision,
			ResourceDB.resourceLinker.version_major, ResourceDB.resourceLinker.version_minor, ResourceDB.resourceLinker.version_revision);
		singleton.uiText_message.setText(str);
	}
	
	private void hideFrame()
	{
		Destroy(this.gameObject);
		singleton = null;
	}
	
	public void onclick_close()
	{
		hideFrame();
	}
	
	/// <summary>
	/// The frame and its static reference are cleared before the load starts.
	/// </summary>
	public void onclick_load()
	{
		hideFrame();
		GlobalStateManager._loadSavegameInternal(isMultiplayer, relatedSavegame);
	}
	
	public override void iec_triggerFrameClose()
	{
		hideFrame();
	}
}
