/*
 * Styles a frame's title bar from the global UI preset. It pins the bar to the top edge at the
 * preset header height, colors it from the selected header style and sets the title font and
 * alignment. It then either shows the close button with the title sized around it, or hides the
 * button and insets the title on both sides. At Awake it may replace the title with a POT_texts
 * string found by the 64-bit hash of potIdentifier.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

[RequireComponent(typeof(Image))]
public class UIHeaderBar : MonoBehaviour
{
    public Image uiImage_background;
    public TextMeshProUGUI tmp_text;
    public RectTransform rectTransform;
    public Button uiButton_close;
    public LayoutElement layoutElement;

    public bool showCloseButton = true;

    public bool useStaticPOT = false;
    public string potIdentifier = "";

    /// <summary>
    /// Kept because applyStyle re-assigns the label from this field, so text written straight to
    /// tmp_text is replaced on the next restyle.
    /// </summary>
    public string title = "";

    /// <summary>
    /// Index into the preset's headerBarStyles, so it must be within that array's bounds.
    /// </summary>
    public int headerBarStyleIdx;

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
        title = text;
        tmp_text.text = text;
    }

    public void applyStyle()
    {
        UIPresetTemplate uiPreset = GlobalStateManager.getUIPreset();

        tmp_text.alignment = TextAlignmentOptions.Center;

        // The bar does not catch raycasts, so presses on it go to objects beneath it.
        this.uiImage_background.raycastTarget = false;

        rectTransform.anchorMin = new Vector2(0, 1);
        rectTransform.anchorMax = new Vector2(1, 1);
        // Both the LayoutElement minimum and the rect height are set, so the height holds both
        // under a layout group and with plain anchors.
        layoutElement.minHeight = uiPreset.headerBarHeight;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, uiPreset.headerBarHeight);

        uiImage_background.color = uiPreset.headerBarStyles[headerBarStyleIdx].backgroundColor;

        tmp_text.gameObject.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f); // Center-left

        tmp_text.text = title;
        tmp_text.fontSize = uiPreset.headerBarTitleFontSize;
        tmp_text.font = uiPreset.tmp_font_semibold;

        if (!uiImage_background.sprite)
        {
            uiImage_background.sprite = uiPreset.headerBarSprite;

            if (uiImage_background.sprite)
            {
                uiImage_background.type = uiPreset.headerBarSpriteImageType;
            }
        }

        if (showCloseButton)
        {
            uiButton_close.gameObject.SetActive(true);

            RectTransform buttonCloseRectT = uiButton_close.GetComponent<RectTransform>();
            // The button's width delta is set to its current rendered height; for example, a
            // button 30 tall gets sizeDelta (30, 0).
            buttonCloseRectT.sizeDelta = new Vector2(buttonCloseRectT.rect.size.y, 0);

            // The title's width delta is minus that height, which leaves room for the button; 30
            // gives (-30, 0) before setLeft(5) is applied.
            tmp_text.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2((buttonCloseRectT.rect.size.y * -1), 0); // Higher magnitude makes the text smaller overall

            tmp_text.gameObject.GetComponent<RectTransform>().setLeft(5);
        }
        else
        {
            uiButton_close.gameObject.SetActive(false);

            tmp_text.gameObject.GetComponent<RectTransform>().setLeft(5);
            tmp_text.gameObject.GetComponent<RectTransform>().setRight(5);
        }
    }

    public bool _useStaticPOT()
    {
        return useStaticPOT;
    }
}
