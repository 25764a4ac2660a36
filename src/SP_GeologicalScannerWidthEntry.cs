using UnityEngine;
using TMPro;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine.UI;
using static UnityEngine.UI.Image;

/// <summary>
/// Horizontal position label on the geological scanner, showing an (x|z) pair.
/// </summary>
public class SP_GeologicalScannerWidthEntry : MonoBehaviour {
    public UIText uiText_width;
    public RectTransform rectTransform;

    public void init(int posX, int posZ) {
        uiText_width.setText("(" + posX.ToString() + "|" + posZ.ToString() + ")");
    }

    /// <summary>
    /// Indices 0, 1 and 2 centre the label on the left edge, middle and right edge of the
    /// container; other indices leave it unmoved.
    /// </summary>
    public void setAnchoredXPosition(int entryIdx, float attachtedContainerWidth) {
        //The GeologicalScannerGO includes 3 of these entries, always start left, equal distance, and start right. The idea is just to show the numbers for the chosen row of data.
        if(entryIdx == 0) {
            // E.g. an 80 wide label sits at -40, so its centre lines up with the left edge.
            rectTransform.anchoredPosition = new Vector3(-rectTransform.sizeDelta.x / 2f, 0, 0);
        } else if(entryIdx == 1) {
            rectTransform.anchoredPosition = new Vector3(attachtedContainerWidth / 2f - rectTransform.sizeDelta.x / 2f, 0, 0);
        } else if(entryIdx == 2) {
            rectTransform.anchoredPosition = new Vector3(attachtedContainerWidth - rectTransform.sizeDelta.x / 2f, 0, 0);
        }
    }

    public void destroy() {
        Destroy(gameObject);
    }
}
