/*
 * Shows one item template's icon in creative mode; hovering shows its tooltip and a left click
 * queues a debug event that spawns that item for the client character.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CreativeModeEntry : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
    public Image uiImage_icon;
    public Image uiImage_highlight;

    [System.NonSerialized]
    public ItemTemplate relatedItemTemplate;

    /// <summary>
    /// Tracks whether this entry opened the tooltip, so OnDisable closes only a tooltip it showed.
    /// </summary>
    private bool tooltipVisible = false;

    public void initEntry(ItemTemplate it) {
        uiImage_icon.sprite = it.icon;
        relatedItemTemplate = it;
    }

    public void OnPointerEnter(PointerEventData eventData) {
        // The tooltip uses the template's full stack size as its count.
        TooltipFrame.displayItem(relatedItemTemplate, (int)relatedItemTemplate.stackSize);
        tooltipVisible = true;
        uiImage_highlight.enabled = true;
    }

    public void OnPointerExit(PointerEventData eventData) {
        TooltipFrame.hideTooltip();
        tooltipVisible = false;
        uiImage_highlight.enabled = false;
    }

    public void OnPointerClick(PointerEventData eventData) {
        switch (eventData.button) {
            case PointerEventData.InputButton.Left:
                Character client = GameRoot.getClientCharacter();
                // A click is ignored when there is no client character or the item's entitlement
                // is missing.
                if (client == null) { return; }
                if (relatedItemTemplate.isLockedByMissingEntitlement()) return;
                GameRoot.addLockstepEvent(new DebugItemSpawnEvent(client, relatedItemTemplate.id));
                break;
        }
    }

    /// <summary>
    /// Clears the highlight and the tooltip when the entry is disabled, for example when a search
    /// hides it while the pointer is over it.
    /// </summary>
    private void OnDisable() {
        uiImage_highlight.enabled = false;
        if (tooltipVisible) {
            TooltipFrame.hideTooltip();
            tooltipVisible = false;
        }
    }
}
