/*
 * Draws one world row on the load screen and switches the savegame list to that world when
 * clicked. init shows the part of the world folder name before the first underscore and a subtitle
 * with the newest save's name and time. Hover and selection are two independent flags that
 * refreshBgColor combines into one of four colors. The container sets selection through
 * setSelectedState, and a click asks the container to reselect and the LoadGameContainer to reload
 * with this world.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoadGameWorldEntry : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
{      
    private int frameMode;
    private LoadGameFrame relatedLoadGameFrame;
    private LoadGameWorldContainer loadGameWorldContainer;
    private LoadGameContainer loadGameContainer;

    public UIText uiText_worldName;
    public UIText uiText_details;
    public Image uiImage_background;
    public Color color_default;
    public Color color_mouseover;
    public Color color_selected;
    public Color color_mouseover_selected;
    
    private bool isSelected;
    private bool isMouseover;
    private WorldSave worldSave;

    public void init(int frameMode, WorldSave worldSave, LoadGameFrame relatedLoadGameFrame, LoadGameContainer loadGameContainer, LoadGameWorldContainer loadGameWorldContainer)
    {
        this.frameMode = frameMode;
        this.worldSave = worldSave;
        this.relatedLoadGameFrame = relatedLoadGameFrame;
        this.loadGameContainer = loadGameContainer;
        this.loadGameWorldContainer = loadGameWorldContainer;
        // Split returns at least one element, so index 0 exists even without an underscore; e.g.
        // "Valley_123" shows "Valley", and "Valley" shows itself.
        this.uiText_worldName.setText(worldSave.worldName.Split('_')[0] ?? "");

        // Get the default thread culture, falling back to the current culture
        CultureInfo currentCulture = CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.CurrentCulture;
        
        string timeString = currentCulture.DateTimeFormat.LongTimePattern.Contains("tt") ? "hh:mm tt" : "HH:mm";
        string pattern = currentCulture.DateTimeFormat.ShortDatePattern + " - " + timeString;
        
        // Sorting again is needed because merged cloud saves are appended after local ones; with
        // no saves the subtitle keeps its prefab text.
        WorldSave.WorldSaveEntry firstSave = worldSave.saves.OrderByDescending(save => save.lastWriteTime).FirstOrDefault();
        if (firstSave != null)
        {
            this.uiText_details.setText(PoMgr._po("POT_SAVE_WORLD_SUBTEXT", "Last: {0} ({1})", firstSave.savegameName, firstSave.lastWriteTime.ToString(pattern, currentCulture)));
        }

        refreshBgColor();
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        this.isMouseover = true;
        refreshBgColor();
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        isMouseover = false;
        refreshBgColor();
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        // Selection goes through the container so every other row is cleared before this one is
        // highlighted.
        loadGameWorldContainer.selectGameWorldContainer(worldSave.worldName);
        loadGameContainer.init(frameMode, worldSave, relatedLoadGameFrame);
    }
    
    private void refreshBgColor() {
        if (this.isMouseover)
        {
            // A hovered row that is also selected gets its own color rather than either the plain
            // hover or the plain selected color.
            uiImage_background.color = this.isSelected ? color_mouseover_selected : color_mouseover;
        }
        else {
            uiImage_background.color = this.isSelected ? color_selected : color_default;
        }
    }
    
    public void setSelectedState(bool newState)
    {
        this.isSelected = newState;
        refreshBgColor();
    }
}
