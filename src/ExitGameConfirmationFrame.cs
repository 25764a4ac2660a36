/*
 * Shows a single confirmation dialog before leaving the running game, either to the main menu or
 * to the desktop. showFrame replaces any open instance, stores the mode, sets the matching message
 * and adds a cursor requirement. hideFrame destroys the instance and removes that requirement, so
 * each show is paired with exactly one release. "Yes" hands the chosen destination to
 * GameRoot.triggerGameExit without hiding the frame, while "No" and the generic close only hide
 * it.
 */
using UnityEngine;

public class ExitGameConfirmationFrame : UIFrame
{
    /// <summary>
    /// The modes of showFrame.
    /// </summary>
    public enum ConfirmationType
    {
        /// <summary>
        /// Values match the integer mode that showFrame stores and onClick_yes checks.
        /// </summary>
        MenuToMainMenu = 0,
        MenuToDesktop = 1,
    }

    private static ExitGameConfirmationFrame singleton;

    public UIText uiText_message;
    
    // mode -1: unset, mode 0: return to main menu, mode 1: Exit Game
    private int mode = -1;

    public static void showFrame(int mode)
    {
        if (singleton != null)
        {
            // Hiding first destroys the old instance and releases its cursor requirement before
            // the new instance adds one.
            hideFrame();
        }

        singleton = Instantiate(ResourceDB.ui_exitGameConfirmationFrame, GlobalStateManager.getDefaultUICanvasTransform()).GetComponent<ExitGameConfirmationFrame>();
        // Moving it to the last sibling draws it above the other children of the canvas.
        singleton.transform.SetAsLastSibling();
        singleton.mode = mode;

        if (mode == 0)
        {
            singleton.uiText_message.setText(PoMgr._po("EXIT_TO_MAIN_MENU_CONFIRMATION", "Are you sure you want to exit to the main menu? Unsaved progress will be lost."));
        }
        else if (mode == 1)
        {
            singleton.uiText_message.setText(PoMgr._po("EXIT_GAME_CONFIRMATION", "Are you sure you want to quit the game? Unsaved progress will be lost."));
        }
        else
        {
            Debug.LogError("MISSING IMPLEMENTATION!");
        }
        
        // Added for every mode, including the unknown-mode branch.
        GlobalStateManager.addCursorRequirement();
    }

    public static void hideFrame()
    {
        // The guard makes repeated hides no-ops, so the cursor requirement is never released twice
        // for one show.
        if (singleton == null)
        {
            return;
        }

        Destroy(singleton.gameObject);
        singleton = null;

        GlobalStateManager.removeCursorRequirement();
    }

    public void onClick_yes()
    {
        if (mode == 0)
        {
            GameRoot.triggerGameExit(GameExitDestination.MainMenu);
            return;
        }

        if (mode == 1)
        {
            GameRoot.triggerGameExit(GameExitDestination.Desktop);
            return;
        }

        Debug.LogError("MISSING IMPLEMENTATION!");
    }

    public void onClick_no()
    {
        hideFrame();
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }
}
