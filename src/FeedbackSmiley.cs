/*
 * Displays one rating smiley in the feedback frame. A click forwards to
 * FeedbackFrame.selectSmileyCallback, which deselects the previous smiley and calls select here.
 * Hover tints only the icon, and only while unselected, so pointer exit never undoes a selection's
 * colors. FeedbackFrame reads the type as the submitted rating.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FeedbackSmiley : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public int type;
    public Color color_default = Color.white;
    public Color color_highlighted = Color.white;

    public Image uiImage_smiley;
    public Image uiImage_smileyBG;

    private bool currentlySelected;

    void Awake()
    {
        uiImage_smiley.color = color_default;
        // The background starts fully transparent, the same state as deselect.
        uiImage_smileyBG.color = new Color(1.0f, 1.0f, 1.0f, 0.00f);
    }

    public void deselect()
    {
        currentlySelected = false;

        uiImage_smiley.color = color_default;

        uiImage_smileyBG.color = new Color(1.0f, 1.0f, 1.0f, 0.00f);
    }

    public void select()
    {
        currentlySelected = true;

        uiImage_smiley.color = color_highlighted;

        // The background takes the highlight color at a low fixed alpha.
        uiImage_smileyBG.color = new Color(color_highlighted.r, color_highlighted.g, color_highlighted.b, 0.0627451f);
    }

    #region IPointerClickHandler implementation

    public void OnPointerClick(PointerEventData eventData)
    {
        FeedbackFrame.selectSmileyCallback(this);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (currentlySelected)
        {
            return;
        }

        uiImage_smiley.color = color_highlighted;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (currentlySelected)
        {
            return;
        }

        uiImage_smiley.color = color_default;
    }

    #endregion
}
