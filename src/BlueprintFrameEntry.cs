/*
 * One selectable line in a frame container: its arrow marks the highlight, and invoking it shows
 * the container for containerToInvoke and, if flagged, also moves the held tool into that state.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlueprintFrameEntry : MonoBehaviour
{

    public Image uiImage_arrow;
    public BlueprintToolHH.BlueprintToolState containerToInvoke;
    public bool handheldStateCallback;

    public void showArrow()
    {
        //banner orange
        this.uiImage_arrow.color = new Color(1, 0x80 / (float)0xFF, 0, 1);
    }

    /// <summary>
    /// Only alpha changes, so the arrow stays in place while invisible.
    /// </summary>
    public void hideArrow()
    {
        //banner orange
        this.uiImage_arrow.color = new Color(1, 0x80 / (float)0xFF, 0, 0);
    }

    public void invokeContainer()
    {
        BlueprintToolFrame.showContainer(containerToInvoke);

        if (handheldStateCallback)
        {
            BlueprintToolFrame.handheldStateCallback(containerToInvoke);
        }
    }

}
