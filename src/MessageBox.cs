/*
 * Shows a modal message box with a title and text and reports how it was closed. showBox creates
 * the box under the default UI canvas. close is reached through the OK button with true or through
 * a frame close with false; it runs the optional callback and destroys the box.
 */
using System;
using UnityEngine;

public class MessageBox : UIFrame
{
    public UIText uiText_message;


    Action<bool> callback;



    public static void showBox( string title, string message )
    {
        showBox( title, message, null );
    }

    /// <summary>
    /// In the Game state a cursor requirement is added here, and close removes it under the same
    /// Game-state check.
    /// </summary>
    public static void showBox( string title, string message, Action<bool> callback )
    {
        // NOTE: This will be rendered on top of IngameHud so remove the cursor if it is active
        if( GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game )
            GlobalStateManager.addCursorRequirement();

        MessageBox messageBox = Instantiate( ResourceDB.ui_messagebox, GlobalStateManager.getDefaultUICanvasTransform( true ), false ).GetComponent<MessageBox>();
        messageBox.uiText_message.setText( message );
        messageBox.uiHeaderBar.setText( title );
        messageBox.callback = callback;
    }



    public void close( bool ok )
    {
        if( GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game )
            GlobalStateManager.removeCursorRequirement();

        // The callback runs before Destroy and is null for boxes opened through the two-argument
        // showBox.
        callback?.Invoke( ok );

        Destroy( gameObject );
    }



    public void onClick_ok()
    {
        close( true );
    }

    public override void iec_triggerFrameClose()
    {
        close( false );
    }

    public override bool IsModal()
    {
        return true;
    }
}
