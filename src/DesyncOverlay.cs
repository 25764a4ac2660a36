/*
 * Overlay shown when the client's game state no longer matches the server's. Awake fills in the
 * localized header, message and column labels. showFrame and hideFrame switch visibility and keep
 * the cursor requirement balanced, and the continue button opens a confirmation subframe whose
 * confirm calls GameRoot.tryContinueWithDesync.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DesyncOverlay : MonoBehaviour {
    public UnityEngine.UI.Image uiImage_bg;
    public UIText uiText_header;
    public UIText uiText_msg;
    public UIText uiText_subText;
    public TMP_InputField tmp_inputField_local;
    public TMP_InputField tmp_inputField_server;

    public GameObject subFrame_continue;

    void Awake() {
        uiText_header.setText(PoMgr._po("GAME_STATE_DESYNCED", "Game State has desynced!"));

        string txt = PoMgr._po("GAME_STATE_DESYNCED_TEXT_LINE_A", "Your client state went out of sync with the server state. This is most likely a bug, if you are using mods they too could be the issue.") + "\n\n";
        txt += PoMgr._po("GAME_STATE_DESYNCED_TEXT_LINE_B", "We are sorry for the inconvenience, you can press ESCAPE and exit the game (you can save it first if you like). Try reconnecting to the server. If this continues to occur you should consider filing a bug report AND providing the savegame plus the two texts (left/ right) below, so that we can debug and fix the issue.");
        uiText_msg.setText(txt);

        uiText_subText.setText(PoMgr._po("GAME_STATE_DESYNCED_INFORMATION_LABELS", "LOCAL | SERVER"));
    }

    public void showFrame() {
        // Returning when already shown stops a second cursor requirement from being added;
        // hideFrame has the matching guard.
        if (this.gameObject.activeSelf) return;

        // The confirmation subframe is closed on each show, so a new desync starts from the main
        // message.
        subFrame_continue.SetActive(false);
        this.gameObject.SetActive(true);
        GlobalStateManager.addCursorRequirement();
    }

    public void hideFrame() {
        if (!this.gameObject.activeSelf) return;

        this.gameObject.SetActive(false);
        GlobalStateManager.removeCursorRequirement();
    }

    public void onClick_continue() {
        // Continuing needs a second click on confirm; abort just hides this subframe again.
        subFrame_continue.SetActive(true);
    }

    public void onClick_continue_confirm() {
        GameRoot.tryContinueWithDesync();
    }

    public void onClick_continue_abort() {
        subFrame_continue.SetActive(false);
    }
}
