/*
 * Modal frame around the selected screen panel. Showing it activates the object, adds a cursor
 * requirement and plays a sound, and hiding undoes each step and clears the selection. OnEnable
 * and OnDisable register and deregister it with GlobalStateManager as escape-closeable.
 */
using UnityEngine;

public class ScreenPanelFrame : MonoBehaviour, IEscapeCloseable
{
    public void OnEnable()
    {
        iec_registerFrameOpening();
    }

    public void OnDisable()
    {
        iec_registerFrameClosing();
    }

    /// <summary>
    /// Show the frame
    /// </summary>
    public void showFrame()
    {
        gameObject.SetActive(true);
        GlobalStateManager.addCursorRequirement();
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_openScreenPanelFrame);
    }

    /// <summary>
    /// Hide the frame
    /// </summary>
    public void hideFrame()
    {
        // Deactivating first matters, because UnselectCurrentScreenPanel calls hideFrame only
        // while the frame is active, so it does not loop back into here.
        gameObject.SetActive(false);
        ScreenPanelSelector.UnselectCurrentScreenPanel();
        GlobalStateManager.removeCursorRequirement();
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_closeScreenPanelFrame);
    }

    public void iec_registerFrameOpening()
    {
        GlobalStateManager.registerEscapeCloseable(this);
    }

    public void iec_registerFrameClosing()
    {
        GlobalStateManager.deRegisterEscapeCloseable(this);
    }

    public void iec_triggerFrameClose()
    {
        hideFrame();
    }
}
