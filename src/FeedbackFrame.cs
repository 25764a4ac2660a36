/*
 * Collects player feedback with a screenshot, a smiley rating, an optional savegame and a user
 * name, and submits it. OnEnable keeps the frame invisible while showFeedbackFrame waits for the
 * end of the frame, captures the screen and then reveals it. The send button validates the input,
 * swaps to the progress view and runs sendFeedback. If a savegame is requested, sendFeedback asks
 * GameRoot to create one and polls until registerSavegameByteArray delivers the bytes, then
 * uploads. OnDisable stores the user name, releases the cursor requirement and destroys the
 * screenshot sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FeedbackFrame : UIFrame
{
    private const int FEEDBACK_TEXT_MIN_LENGTH = 0;
    /// <summary>
    /// Also applied as the input field's characterLimit in OnEnable. With a minimum of zero, empty
    /// text passes the length check.
    /// </summary>
    private const int FEEDBACK_TEXT_MAX_LENGTH = 5_000;

    private static FeedbackFrame singleton;

    public UIInputField inputField_feedbackText;
    public Image uiImage_screenshot;
    
    public GameObject uiAttachSaveGamePrompt;
    public UIToggle uiToggle_attachSavegame;

    public FeedbackSmiley feedbackSmiley_default;

    public GameObject container_feedback;
    public GameObject container_feedbackSendOperation;
    public UIText uiText_sendingState;

    public UIButton uiButton_finished;

    public UIInputField inputField_userName;

    private FeedbackSmiley currentlySelectedSmiley;
    private Coroutine sendFeedbackCoroutine;

    /// <summary>
    /// Set by registerSavegameByteArray. sendFeedback polls it after requesting a feedback
    /// savegame.
    /// </summary>
    private byte[] savegameByteArray;

    void Start()
    {
        inputField_userName.tmp_inputField.text = ReportUtility.getReportUserName();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Zero alpha keeps the frame out of the screenshot taken at the end of this frame.
        // showFeedbackFrame restores it afterwards.
        GetComponent<CanvasGroup>().alpha = 0.0f;

        container_feedback.SetActive(true);
        container_feedbackSendOperation.SetActive(false);

        inputField_feedbackText.tmp_inputField.characterLimit = FEEDBACK_TEXT_MAX_LENGTH;

        currentlySelectedSmiley = feedbackSmiley_default;
        currentlySelectedSmiley.select();

        uiButton_finished.gameObject.SetActive(false);

        // The attach-savegame option is offered only once a game is initialized. sendFeedback
        // checks the same flag.
        uiAttachSaveGamePrompt.SetActive(GameRoot.IsGameInitDone);

        StartCoroutine(showFeedbackFrame());
    }

    public override void OnDisable()
    {
        base.OnDisable();

        string newReportUserName = inputField_userName.tmp_inputField.text;
        if (!string.IsNullOrEmpty(newReportUserName))
        {
            ReportUtility.updateReportUserName(newReportUserName);
        }

        // Cleanup
        GlobalStateManager.removeCursorRequirement();
        // Each opening creates a new sprite in showFeedbackFrame, so it is destroyed here.
        if (uiImage_screenshot.sprite != null)
        {
            Destroy(uiImage_screenshot.sprite);
        }
    }

    public static void showFrame(Transform parent)
    {
        // Unlike the other frames, a second call while the frame is open does nothing.
        if (singleton == null)
        {
            singleton = Instantiate(ResourceDB.ui_feedbackFrame, parent).GetComponent<FeedbackFrame>();
        }
    }

    private IEnumerator showFeedbackFrame()
    {
        // ScreenCapture.CaptureScreenshotAsTexture needs rendering to be finished, hence the wait
        // for the end of the frame.
        yield return new WaitForEndOfFrame();

        Texture2D tex = ScreenCapture.CaptureScreenshotAsTexture();
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        uiImage_screenshot.sprite = sprite;

        if (GameRoot.IsGameInitDone)
        {
            GlobalStateManager.addCursorRequirement();
        }

        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);
        GetComponent<CanvasGroup>().alpha = 1.0f;
    }

    public static void hideFrame()
    {
        if (singleton == null)
        {
            return;
        }

        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);
        Destroy(singleton.gameObject);
        singleton = null;
    }

    public static void selectSmileyCallback(FeedbackSmiley smiley)
    {
        // Called from FeedbackSmiley.OnPointerClick. Clicking the current selection changes
        // nothing.
        if (singleton.currentlySelectedSmiley == smiley)
        {
            return;
        }

        if (singleton.currentlySelectedSmiley != null)
        {
            singleton.currentlySelectedSmiley.deselect();
        }

        smiley.select();
        singleton.currentlySelectedSmiley = smiley;
    }

    private IEnumerator sendFeedback()
    {
        uiText_sendingState.setText(PoMgr._po("FEEDBACK_PREPARING_TRANSFER", "Preparing feedback transfer..."));
        yield return null; // Wait for the next frame so the text actually gets changed.

        // This needs to be done here, in case the user does not deselect the text box and does NOT change the name
        string newReportUserName = inputField_userName.tmp_inputField.text;
        if (!string.IsNullOrEmpty(newReportUserName))
        {
            ReportUtility.updateReportUserName(newReportUserName);
        }

        // Encode texture 
        byte[] img_byteArray = uiImage_screenshot.sprite.texture.EncodeToJPG(70);

        uiText_sendingState.setText(PoMgr._po("FEEDBACK_PREPARING_SAVEGAME", "Preparing savegame..."));
        yield return null; // Wait for the next frame so the text actually gets changed.

        // Is  a game running and the player wants to attach a savegame?
        if (GameRoot.IsGameInitDone && uiToggle_attachSavegame.toggle.isOn)
        {
            // Prepare data
            GameRoot.queryCreateSavegame("", GameRoot.QueuedSavegameCreation.SavegameType.Feedback, 0, true, false, false);

            // Wait until the savegame data is appended to the feedback
            while (savegameByteArray == null)
            {
                // The coroutine stays here until registerSavegameByteArray assigns the field.
                yield return null; 
            }
        }

        uiText_sendingState.setText(PoMgr._po("FEEDBACK_PREPARING_UPLOAD", "Prepare upload..."));
        yield return null;

        // Non-null here because the send handler returns early without a selection.
        int smileyType = currentlySelectedSmiley.type;
        try
        {
            ReportUtility.submitReport(inputField_feedbackText.tmp_inputField.text, smileyType, ReportUtility.ReportType.Feedback, img_byteArray, savegameByteArray);
        }
        catch (Exception e)
        {
            ReportUploader.logReportSuccessOrFailure(String.Format("Error submitting feedback:\n {0}", e));
            Debug.LogWarning(String.Format("Error submitting feedback:\n {0}", e));
        }
        
        // Reached whether or not submitReport threw, because the catch only logs.
        uiText_sendingState.setText(PoMgr._po("FEEDBACK_SENT", "Feedback successfully sent."));
        uiButton_finished.gameObject.SetActive(true);

        // Clearing the handle lets the close button work again. Because the finished button is now
        // active, close hides the frame directly.
        sendFeedbackCoroutine = null;
    }

    public static void registerSavegameByteArray(byte[] byteArray, int dataSize)
    {
        if (singleton.savegameByteArray != null)
        {
            // Only warns; the new array still replaces the old one.
            Debug.LogWarning("registerSavegameByteArray: previous byte array still exists.");
        }
        singleton.savegameByteArray = byteArray;
    }

    #region UI Actions

    public void onClick_mainFrame_closeFrame()
    {
        // Closing is refused while the send coroutine runs.
        if (sendFeedbackCoroutine != null)
        {
            MessageBox.showBox("Please wait", "Cannot close feedback frame during submit.");
            return;
        }

        // Successful case
        if (uiButton_finished.gameObject.activeSelf)
        {
            hideFrame();
            return;
        }

        if (inputField_feedbackText.tmp_inputField.text.Length > 0)
        {
            // Non-empty text asks first. That dialog's "yes" calls hideFrame here.
            FeedbackAbortConfirmationFrame.showFrame();
        }
        else
        {
            hideFrame();
        }
    }
    public void onClick_finished()
    {
        hideFrame();
    }

    public void onClick_mainFrame_sendFeedback()
    {
        if (sendFeedbackCoroutine == null)
        {
            // For example, 5,001 characters fails against the 5,000 maximum, though the
            // characterLimit normally prevents typing that many.
            if (inputField_feedbackText.tmp_inputField.text.Length < FEEDBACK_TEXT_MIN_LENGTH || inputField_feedbackText.tmp_inputField.text.Length > FEEDBACK_TEXT_MAX_LENGTH)
            {
                MessageBox.showBox(
                    PoMgr._po("FEEDBACK_ERROR", "Error"),
                    PoMgr._po("FEEDBACK_INVALID_TEXT_LENGTH", "Text must be between {0} and {1} characters.", FEEDBACK_TEXT_MIN_LENGTH, FEEDBACK_TEXT_MAX_LENGTH)
                );
                return;
            }

            if (currentlySelectedSmiley == null)
            {
                return;
            }

            container_feedback.SetActive(false);
            container_feedbackSendOperation.SetActive(true);

            // The handle doubles as the "sending in progress" flag for the close and send
            // handlers.
            sendFeedbackCoroutine = StartCoroutine(sendFeedback());
        }
        else
        {
            Debug.LogWarning("onClick_mainFrame_sendFeedback: send feedback coroutine still active!");
        }
    }

    #endregion

    public override void iec_triggerFrameClose()
    {
        // The generic close follows the same rules as the close button.
        onClick_mainFrame_closeFrame();
    }
}
