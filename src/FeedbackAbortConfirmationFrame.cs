/*
 * Shows a single confirmation over the feedback frame before its text is discarded. "Yes" closes
 * both the feedback frame and this dialog, while "No" and the generic close only close this
 * dialog.
 */
using UnityEngine;

public class FeedbackAbortConfirmationFrame : UIFrame
{
    private static FeedbackAbortConfirmationFrame singleton;

    public UIText uiText_message;

    public static void showFrame()
    {
        if (singleton != null)
        {
            // Any earlier instance is destroyed so only one dialog exists.
            hideFrame();
        }

        singleton = Instantiate(ResourceDB.ui_feedbackAbortConfirmationFrame, GlobalStateManager.getDefaultUICanvasTransform()).GetComponent<FeedbackAbortConfirmationFrame>();
        singleton.transform.SetAsLastSibling();
        singleton.uiText_message.setText(PoMgr._po("FEEDBACK_ABORT_CONFIRMATION", "Are you sure you want to close the feedback frame? Your written text will be reset."));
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

    public void onClick_yes()
    {
        // The feedback frame goes first, then this dialog.
        FeedbackFrame.hideFrame();
        hideFrame();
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
