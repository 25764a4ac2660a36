/*
 * Hosts the modal load screen as a static singleton and hands its frame mode to the world list,
 * which in turn fills the savegame list. showFrame replaces any open instance and, during a game,
 * adds a cursor requirement that hideFrame removes again, so the two calls stay paired. Hiding the
 * frame also closes any LoadGameDialog opened from it.
 */
using RENMETIX.ModKit;
using UnityEngine;

public class LoadGameFrame : UIFrame
{
    /// <summary>
    /// The frame modes of showFrame; ShowLoadGame is the one the main menu's load button uses.
    /// </summary>
    public enum LoadGameFrameState
    {
        ShowLoadGame = 1,
    }

    private static LoadGameFrame singleton;
    public LoadGameWorldContainer loadGameWorldContainer;
    public LoadGameContainer loadGameContainer;

    private void init(int frameMode) {
        this.loadGameWorldContainer.init(frameMode, this, this.loadGameContainer);
    }
    
    public static void showFrame(int frameMode) {
        if (LoadGameFrame.singleton != null) { LoadGameFrame.hideFrame(); }
        LoadGameFrame.singleton = GameObject.Instantiate<GameObject>(ResourceDB.ui_loadGameFrame, GlobalStateManager.getDefaultUICanvasTransform(true)).GetComponent<LoadGameFrame>();
        LoadGameFrame.singleton.transform.SetAsLastSibling();
        singleton.init(frameMode);
        if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game) {
            GlobalStateManager.addCursorRequirement();
        }
    }

    public static void hideFrame() {
        // A second call returns here, so one shown frame removes its cursor requirement at most
        // once.
        if (!LoadGameFrame.singleton) { return; }
        // The dialog is a separate singleton on the canvas, so it is closed first or it would
        // outlive the frame.
        LoadGameDialog.hideFrame();
        GameObject.Destroy(LoadGameFrame.singleton.gameObject);
        LoadGameFrame.singleton = null;
        if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game) {
            GlobalStateManager.removeCursorRequirement();
        }
    }

    public void onClick_close() {
        LoadGameFrame.hideFrame();
    }

    public override void iec_triggerFrameClose() {
        LoadGameFrame.hideFrame();
    }
    
    public override void applyStyle(bool isManualRefresh = false) {
        base.applyStyle(isManualRefresh);
        UIPresetTemplate uipresetTemplate = GlobalStateManager.getUIPreset();
    }

    public override bool IsModal() {
        return true;
    }
}
