/*
 * Drives one color swatch in the skin selection frame. initEntry stores the skin template, the
 * variation and its array index and resets the visuals. Hovering shows the variation name in a
 * tooltip and a highlight, and a click passes the stored index to
 * SkinSelectionFrame.onColorVariantClickCB.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class SkinColorVariationEntry : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Image img_color;
    public Image img_highlighter;
    public Image img_selectedMarker;

    public Image img_icon;

    [NonSerialized]
    public SkinTemplate relatedSkinTemplate;
    [NonSerialized]
    public SkinColorVariation relatedColorVariation;
    [NonSerialized]
    public uint relatedColorVariationArrayIdx;


    public void initEntry(SkinTemplate skinTemplate, SkinColorVariation colorVariation, uint arrayIdx)
    {
        relatedSkinTemplate = skinTemplate;
        relatedColorVariation = colorVariation;
        relatedColorVariationArrayIdx = arrayIdx;

        // The icon only appears for variations flagged as reference, read from the template's
        // array at the given index.
        img_icon.enabled = (skinTemplate.array_skinColorVariations[arrayIdx].isReference);
        Color white = colorVariation.color;
        // Alpha is forced to 1 so the swatch is always opaque, whatever alpha the variation color
        // carries.
        white.a = 1;
        img_color.color = white;
        img_highlighter.enabled = false;
        img_selectedMarker.enabled = false;
    }

    public void setSelectedState(bool newState)
    {
        if (newState)
        {
            img_selectedMarker.enabled = true;
        }
        else
        {
            img_selectedMarker.enabled = false;
        }
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        TooltipFrame.displaySingleText(relatedColorVariation.name);
        img_highlighter.enabled = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipFrame.hideTooltip();
        img_highlighter.enabled = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SkinSelectionFrame.onColorVariantClickCB(relatedColorVariationArrayIdx);
    }

    /// <summary>
    /// Clears the tooltip and highlight set in OnPointerEnter so they do not stay shown when the
    /// entry is disabled while under the pointer.
    /// </summary>
    public void OnDisable()
    {
        TooltipFrame.hideTooltip();
        img_highlighter.enabled = false;
    }

    public void destroy()
    {
        GameObject.Destroy(gameObject);
    }
}
