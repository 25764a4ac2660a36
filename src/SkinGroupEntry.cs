/*
 * Drives one skin group button: init shows the group's preview sprite and name, hover toggles a
 * highlight, and a click forwards the group template to SkinSelectionFrame.onGroupButtonClickCB.
 * SkinSelectionFrame fills list_skinEntries with this group's skin buttons and calls
 * RefreshTintDisplay, which colors a swatch with the tint the client character uses for the
 * group's current skin.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

public class SkinGroupEntry : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Image uiImage_skinGroupIcon;
    public Image uiImage_highlighter;
    public Image uiImage_selectedMarker;
    public UIText uiText_skinGroupName;
    public Image img_skinColor;


    [NonSerialized]
    public SkinGroupTemplate relatedSkinGroupTemplate;
    /// <summary>
    /// Filled by SkinSelectionFrame.Init; the frame uses it to decide which skin buttons to show
    /// while this group is selected.
    /// </summary>
    [NonSerialized]
    public List<SkinEntry> list_skinEntries = new List<SkinEntry>();




    public void init(SkinGroupTemplate skinGroupTemplate)
    {
        relatedSkinGroupTemplate = skinGroupTemplate;
        uiImage_skinGroupIcon.sprite = skinGroupTemplate.img_skinGroupPreview;
        uiText_skinGroupName.setText(skinGroupTemplate.name);
        
        uiImage_highlighter.enabled = false;
        uiImage_selectedMarker.enabled = false;
    }
    public void RefreshTintDisplay()
    {
        img_skinColor.color = GetTintForSkinGroup(GameRoot.getClientCharacter(), relatedSkinGroupTemplate);
    }

    /// <summary>
    /// Looks up the character's skin for the group, then that skin's tint, and returns it fully
    /// opaque; magenta is returned when there is no character or the group reference is null or a
    /// destroyed Unity object.
    /// </summary>
    public static Color GetTintForSkinGroup(Character client_character, SkinGroupTemplate skin_group)
    {
        if (client_character != null && skin_group)
        {
            SkinTemplate skin_template = client_character.getSkinTemplateForSkinGroup(skin_group);
            Color tint_color = client_character.getColorTintForSkinTemplate(skin_template);

            tint_color.a = 1f;
            return tint_color;
        }
        return Color.magenta;
    }

    public void setSelectedState(bool newState)
    {
        if (newState)
        {
            uiImage_selectedMarker.enabled = true;
        }
        else
        {
            uiImage_selectedMarker.enabled = false;
        }
    }

    

    public void OnPointerEnter(PointerEventData eventData)
    {
        uiImage_highlighter.enabled = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        uiImage_highlighter.enabled = false;
    }

    public void OnDisable()
    {
        uiImage_highlighter.enabled = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SkinSelectionFrame.onGroupButtonClickCB(relatedSkinGroupTemplate);
    }
}
