/*
 * Pairs a button with its label. On Awake, unless disableAutoTextPadding is set, it insets the
 * label rect on all four sides by 5% of the button's shorter side.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ScreenPanel_TextButton : MonoBehaviour
{
    public Button buttonComponent;

    public UIText textComponent;

    public RectTransform buttonRectTransform;

    public RectTransform textRectTransform;

    public bool disableAutoTextPadding = false;

    private void Awake()
    {
        if (!disableAutoTextPadding)
        {
            // For example, a 200×60 button gives a padding of 3. The button's rect must already be
            // sized by Awake.
            float padding = Mathf.Min(buttonRectTransform.rect.size.x, buttonRectTransform.rect.size.y) * 0.05f;
            textRectTransform.setLeft(padding);
            textRectTransform.setRight(padding);
            textRectTransform.setTop(padding);
            textRectTransform.setBottom(padding);
        }
    }
}
