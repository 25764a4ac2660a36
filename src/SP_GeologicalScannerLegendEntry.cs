/*
 * One legend row for a geological scanner layer. init copies the layer's id and shows its color
 * tag and name, and destroy removes the row's GameObject.
 */
using UnityEngine;
using TMPro;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine.UI;
using static UnityEngine.UI.Image;
using static GeologicalScannerGO;

public class SP_GeologicalScannerLegendEntry : MonoBehaviour {
    public Image uiImage_colorTag;
    public UIText uiText_layerName;

    [HideInInspector]
    public ulong tbtId;

    public void init(GeologicalScannerLayer layer) {
        this.tbtId = layer.tbtId;

        uiImage_colorTag.color = layer.color;
        uiText_layerName.setText(layer.name);
    }

    public void destroy() {
        Destroy(gameObject);
    }
}
