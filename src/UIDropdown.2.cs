/*
 * Sets the font of a TextMeshPro dropdown once at Awake, applying the same font to the visible
 * label and to the template item text. Weight 400 uses the FontAsset's main font directly. Any
 * other weight looks up the typeface in the main font's weight table at the enum's integer value,
 * and falls back to the main font with a warning when that slot is empty.
 */
using UnityEngine;

using TMPro;

public class UIDropdown : MonoBehaviour
{
    [Header("Basics")]
    public FontAsset fontAssetSO;
    public TMP_Dropdown tmp_dropdown;
    public TextMeshProUGUI tmp_label;
    public UIText.FontWeight fontWeight = UIText.FontWeight.FW400;

    [Header("Advanced")]
    public TextMeshProUGUI tmp_templateText;

    void Awake()
    {
        applyStyle();
    }

    public void applyStyle()
    {
        TMP_FontAsset fontToApply = null;
        
        if (fontWeight == UIText.FontWeight.FW400)
        {
            fontToApply = fontAssetSO.getMainFont();
        }
        else if (fontAssetSO.getMainFont().fontWeightTable[(int)fontWeight].regularTypeface == null)
        {
            string overrideStr = fontAssetSO.overrideFont != null ? fontAssetSO.overrideFont.name : "none";
            Debug.LogWarning("UIDropdown.applyStyle(): font weight " + fontWeight.ToString() + " used for font " + fontAssetSO.identifier + " (override: " + overrideStr + ") but does not exist, falling back to 400.");
            fontToApply = fontAssetSO.getMainFont();
        }
        else
        {
            // For example, FW700 has value 7, so this reads fontWeightTable[7].
            fontToApply = fontAssetSO.getMainFont().fontWeightTable[(int)fontWeight].regularTypeface;
        }

        tmp_label.font = fontToApply;
        tmp_templateText.font = fontToApply;
    }
}
