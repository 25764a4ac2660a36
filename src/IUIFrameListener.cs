/*
 * Called when a UIFrame opens or closes, and receives that frame.
 */
using UnityEngine;

public interface IUIFrameListener
{
    void onUIFrameOpen(UIFrame frame);

    void onUIFrameClose(UIFrame frame);
}
