/*
 * Adds an image to the item slot whose fill amount shows progress; setProgressBar writes the given
 * value straight into that fill.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class ScreenPanel_ItemSlotWithProgressBar : ScreenPanel_ItemSlot
{
    public Image uiImage_progressBar;
    
    /// <summary>
    /// progress bar related.
    /// </summary>
    public void setProgressBar(float percentage)
    {
        uiImage_progressBar.fillAmount = percentage;
    }
}
