/*
 * One height label on the geological scanner. init stores and shows the world height,
 * setAnchoredYPosition places it, and destroy removes it.
 */
using UnityEngine;
using TMPro;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine.UI;
using static UnityEngine.UI.Image;
using static GeologicalScannerGO;

public class SP_GeologicalScannerHeightEntry : MonoBehaviour {
    public UIText uiText_height;
    public RectTransform rectTransform;

    [HideInInspector]
    public int worldPos;

    public void init(int worldPos) {
        this.worldPos = worldPos;

        uiText_height.setText(worldPos.ToString());
    }

    public void setAnchoredYPosition(float posY) {
        // Subtracting half the label height centers it on posY; e.g. posY 100 with a 20-tall label
        // anchors at 90.
        rectTransform.anchoredPosition = new Vector3(0, posY - rectTransform.sizeDelta.y / 2f, 0);
    }

    public void destroy() {
        Destroy(gameObject);
    }
}
