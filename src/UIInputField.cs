/*
 * Styles a TextMeshPro input field from the global UI preset and a FontAsset. The point size and
 * minimum height come from the preset. The font is chosen by weight with a fallback to the main
 * font, then applied through SetGlobalFontAsset. It also hooks end-of-edit so that finishing an
 * edit with Return or keypad Enter notifies GlobalStateManager and invokes returnEvent. At Awake
 * the placeholder may be replaced with a POT_texts string found by the hash of
 * potIdentifier_placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class UIInputField : MonoBehaviour
{
    [Header("Basics")]
    public FontAsset fontAssetSO;
    public TMP_InputField tmp_inputField;
    public TextMeshProUGUI tmp_placeholder;
    public UIText.FontWeight fontWeight = UIText.FontWeight.FW400;

    [Header("Advanced")]
    public LayoutElement layoutElement;
    /// <summary>
    /// When set, the rect's height is also forced to inputField_height and its width is kept.
    /// </summary>
    public bool setMinHeightAsHeight = false;
    public bool useStaticPOT_placeholder = false;
    public string potIdentifier_placeholder = "";
    public UnityEngine.Events.UnityEvent returnEvent;

    private bool endEditListenerAdded = false;

    void Awake()
    {
        applyStyle();

        if (useStaticPOT_placeholder)
        {
            tmp_placeholder.text = POT_texts.getString(GameRoot.generateStringHash64(potIdentifier_placeholder));
        }
    }

    public void applyStyle()
    {
        UIPresetTemplate uiPreset = GlobalStateManager.getUIPreset();

        tmp_inputField.pointSize = uiPreset.inputField_fontSize;
        layoutElement.minHeight = uiPreset.inputField_height;

        if (setMinHeightAsHeight)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, uiPreset.inputField_height);
        }

        // The listener is added only on the first call, so repeated restyles do not raise
        // returnEvent more than once per Enter.
        if (!endEditListenerAdded) tmp_inputField.onEndEdit.AddListener(delegate (string val)
        {
            // onEndEdit also fires when the field loses focus in other ways, so the key state is
            // checked to act only on Enter. GetKeyDown is true only in the frame the key went
            // down.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                GlobalStateManager.registerReturnKeyDownFromInputField();
                returnEvent.Invoke();
            }
        });
        endEditListenerAdded = true;

        TMP_FontAsset fontToApply = null;

        if (fontWeight == UIText.FontWeight.FW400)
        {
            fontToApply = fontAssetSO.getMainFont();
        }
        else if (fontAssetSO.getMainFont().fontWeightTable[(int)fontWeight].regularTypeface == null)
        {
            string overrideStr = fontAssetSO.overrideFont != null ? fontAssetSO.overrideFont.name : "none";
            Debug.LogWarning("UIInputField.applyStyle(): font weight " + fontWeight.ToString() + " used for font " + fontAssetSO.identifier + " (override: " + overrideStr + ") but does not exist, falling back to 400.");
            fontToApply = fontAssetSO.getMainFont();
        }
        else
        {
            // For example, FW300 reads fontWeightTable[3].
            fontToApply = fontAssetSO.getMainFont().fontWeightTable[(int)fontWeight].regularTypeface;
        }

        // SetGlobalFontAsset applies the font to the field's text component and to its
        // placeholder.
        tmp_inputField.SetGlobalFontAsset(fontToApply);
    }

    public bool _useStaticPOT_placeholder()
    {
        return useStaticPOT_placeholder;
    }
}
