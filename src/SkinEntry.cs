/*
 * Drives one entry in a skin list. initSkinEntry binds a SkinTemplate and shows its preview and
 * name. Pointer hover toggles a highlight image, and setSelectedState toggles the selection
 * marker. A click passes the skin and the client character's tint index to SkinSelectionFrame,
 * while RefreshTintDisplay colors a swatch with that character's tint.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class SkinEntry : MonoBehaviour,
    IPointerClickHandler,
    IPointerEnterHandler,
    IPointerExitHandler
{
    public Image img_skin;
    public Image img_highlighter;
    public Image img_selectedMarker;
    public UIText uiText_skinName;
    public Image img_skinColor;

    /// <summary>
    /// Set only by initSkinEntry, and read by the click and tint methods, so initSkinEntry must run
    /// before either.
    /// </summary>
    [NonSerialized] public SkinTemplate relatedSkinTemplate;

    public void initSkinEntry(SkinTemplate skinTemplate)
    {
        relatedSkinTemplate = skinTemplate;

        img_skin.sprite = skinTemplate.img_skinPreview;
        uiText_skinName.setText(skinTemplate.name);
        // Both overlays start hidden until hover or selection turns them on.
        img_highlighter.enabled = false;
        img_selectedMarker.enabled = false;
    }

    public void RefreshTintDisplay(SkinTemplate client_root_skin)
    {
        img_skinColor.color = GetTintForSkin(GameRoot.getClientCharacter(), client_root_skin);
    }

    public Color GetTintForSkin(Character client_character, SkinTemplate fallback_skin)
    {
        if (client_character != null)
        {
            Color tint = client_character.getColorTintForSkinTemplate(relatedSkinTemplate);
            // Alpha is forced to 1 so the swatch is fully opaque whatever alpha the stored tint
            // carries.
            tint.a = 1f;
            return tint;
        }

        // With no client character the swatch shows magenta.
        return Color.magenta;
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
        img_highlighter.enabled = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        img_highlighter.enabled = false;
    }

    public void OnDisable()
    {
        // Clears the hover highlight so a re-enabled entry does not come back still highlighted.
        img_highlighter.enabled = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Stays 0 when there is no client character, so the click still reports a tint index.
        uint color_tint_index = 0;

        Character client_character = GameRoot.getClientCharacter();
        if (client_character != null)
        {
            color_tint_index = client_character.getColorTintIndexForSkinTemplate(relatedSkinTemplate);
        }

        SkinSelectionFrame.onSkinButtonClickCB(relatedSkinTemplate, color_tint_index);
    }
}
