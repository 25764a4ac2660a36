/*
 * Shows a temporary progress bar while the game catches up on pending ticks. showFrame creates a
 * fresh instance on top of the canvas and records the starting tick count. updateTicksLeft turns
 * the remaining count into a fill fraction, and hideFrame destroys the instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CatchUpProgressFrame : UIFrame
{
    private static CatchUpProgressFrame singleton;

    public UIText uiText_msg;
    public Image uiImage_progressBar;

    private int initialTicksToCatchUp;

    public static void showFrame(int ticksToCatchUp)
    {
        // A repeated show destroys the previous instance first, so only one exists at a time.
        if (CatchUpProgressFrame.singleton != null)
            hideFrame();

        CatchUpProgressFrame.singleton = GameObject.Instantiate(ResourceDB.ui_catchUpProgressFrame, GlobalStateManager.getDefaultUICanvasTransform(true), false).GetComponent<CatchUpProgressFrame>();
        // Made the last sibling so it draws above the other UI on that canvas.
        CatchUpProgressFrame.singleton.transform.SetAsLastSibling();
        CatchUpProgressFrame.singleton.initialTicksToCatchUp = ticksToCatchUp;
        CatchUpProgressFrame.singleton.uiText_msg.setText(PoMgr._po("CATCHUP_TICKS", "Ticks to catch up: {0}", ticksToCatchUp));

        CatchUpProgressFrame.singleton.uiImage_background.fillAmount = 0f;
    }

    public static void updateTicksLeft(int ticksToCatchUp)
    {
        if(CatchUpProgressFrame.singleton != null)
        {
            // Fill is the share already done: for 200 initial ticks and 50 left, (200-50)/200 =
            // 0.75. If more ticks are left than at the start, Max clamps the fill to 0.
            CatchUpProgressFrame.singleton.uiImage_progressBar.fillAmount = (float)Mathf.Max(CatchUpProgressFrame.singleton.initialTicksToCatchUp - ticksToCatchUp, 0) / CatchUpProgressFrame.singleton.initialTicksToCatchUp;
            CatchUpProgressFrame.singleton.uiText_msg.setText(PoMgr._po("CATCHUP_TICKS", "Ticks to catch up: {0}", ticksToCatchUp));
        }
    }

    /// <summary>
    /// Requires a live instance; it is not null-checked.
    /// </summary>
    public static void hideFrame()
    {
        GameObject.Destroy(CatchUpProgressFrame.singleton.gameObject);
        CatchUpProgressFrame.singleton = null;
    }

    /// <summary>
    /// Left empty so the escape key cannot close the catch-up progress display.
    /// </summary>
    public override void iec_triggerFrameClose()
    {

    }
}
