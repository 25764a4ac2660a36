/*
 * Wraps a TextMeshProUGUI label with preset-driven styling. At Awake it picks the font from a
 * FontAsset by weight, falling back to the main font with a warning when that weight's typeface is
 * missing. When the current language template disables justification, it replaces justified
 * alignment with left alignment. It can also load its text from POT_texts by the hash of
 * potIdentifier. The setters change the label's text, color, auto-sizing and raycast target
 * directly.
 */
using UnityEngine;

using TMPro;

public class UIText : MonoBehaviour
{
    [Header("Basics")]
    public TextMeshProUGUI tmp;
    public FontAsset fontAssetSO;
    public FontWeight fontWeight = FontWeight.FW400;

    /// <summary>1 = Thin, 2 = Extra Light, 3 = Light, 4 = Regular, 5 = Medium, 6 = Semibold, 7 = Bold, 8 = Heavy, 9 = Black</summary>
    public enum FontWeight
    {
        /// <summary>
        /// The integer values are used directly as fontWeightTable indices in applyStyle, so FW100
        /// reads slot 1 and FW900 reads slot 9.
        /// </summary>
        FW100 = 1,
        FW200 = 2,
        FW300 = 3,
        FW400 = 4,
        FW500 = 5,
        FW600 = 6,
        FW700 = 7,
        FW800 = 8,
        FW900 = 9
    }

    /// <summary>
    /// Not read anywhere in this class; font selection uses fontAssetSO.
    /// </summary>
    [Header("DEPRECATED")]
    public LegacyFontAsset fontAsset;

    public enum LegacyFontAsset
    {
        Iosevka,
        SourceCode,
        OpenSans,
        OpenSansOutline
    }

    [Header("Advanced")]
    public bool useStaticPOT = false;
    public string potIdentifier = "";

    void Awake()
    {
        applyStyle();

        if (useStaticPOT)
        {
            setText(POT_texts.getString(GameRoot.generateStringHash64(potIdentifier)));
        }
    }

    public void setText(string text)
    {
        // Assigns only when the string differs, so repeated calls with the same text leave the
        // component untouched.
        if (text != tmp.text)
        {
            tmp.text = text;
        }
    }

    public void setTextColor(Color color)
    {
        tmp.color = color;
    }

    public void setAutoSize(bool state, int min, int max)
    {
        tmp.enableAutoSizing = state;
        tmp.fontSizeMin = min;
        tmp.fontSizeMax = max;
    }

    public void setRaycastTarget(bool state)
    {
        tmp.raycastTarget = state;
    }

    public virtual void applyStyle()
    {
        UIPresetTemplate uiPreset = GlobalStateManager.getUIPreset();

        TMP_FontAsset fontToApply = null;

        // Fetched once and reused for the weight lookup and for both fallbacks.
        TMP_FontAsset mainFont = fontAssetSO.getMainFont();

        if (fontWeight == FontWeight.FW400)
        {
            fontToApply = mainFont;
        }
        else if (mainFont.fontWeightTable[(int)fontWeight].regularTypeface == null) // The typeface doesn't exist.
        {
            string overrideStr = fontAssetSO.overrideFont != null ? fontAssetSO.overrideFont.name : "none";
            Debug.LogWarning("UIText.applyStyle(): font weight " + fontWeight.ToString() + " used for font " + fontAssetSO.identifier + " (override: " + overrideStr + ") but does not exist, falling back to 400.");
            fontToApply = mainFont;
        }
        else
        {
            fontToApply = mainFont.fontWeightTable[(int)fontWeight].regularTypeface;
        }

        tmp.font = fontToApply;

        // Only justified alignments are changed, and only for languages whose template disables
        // justification. The justified bits are cleared and the left-alignment bits are OR-ed in.
        if (tmp.alignment.HasFlag(TextAlignmentOptions.Justified)) // Is Justified
        {
            if (PoMgr.getCurrentLanguageTemplate().disableJustifiedText)
            {
                TextAlignmentOptions newAlignment = tmp.alignment;
                newAlignment &= ~TextAlignmentOptions.Justified; // Removes Justified flag
                newAlignment |= TextAlignmentOptions.Left; // Sets to left align
                tmp.alignment = newAlignment;
            }
        }
    }

    public bool _useStaticPOT()
    {
        return useStaticPOT;
    }
}
