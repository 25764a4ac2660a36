/*
 * Drop target in the inventory: a left click or a drag ending on it calls
 * DragManager.dropItemPointerUp, and hovering shows a tooltip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryDropButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IDropHandler {
    /// <summary>
    /// Its minHeight is set by CharacterInventoryFrame.applyStyle to the preset button height.
    /// </summary>
    public LayoutElement layoutElement;

    private bool tooltipVisible = false;

    public void OnPointerClick(PointerEventData eventData) {
        switch (eventData.button) {
            case PointerEventData.InputButton.Left:
                DragManager.dropItemPointerUp();
                break;
        }
    }

    public void OnDrop(PointerEventData eventData) {
        DragManager.dropItemPointerUp();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        TooltipFrame.displaySingleText(PoMgr._po("INVENTORY_DROP_ITEM", "Drag item here to drop it on the ground."));
        tooltipVisible = true;
    }

    public void OnPointerExit(PointerEventData eventData) {
        TooltipFrame.hideTooltip();
        tooltipVisible = false;
    }

    /// <summary>
    /// Hides a tooltip that this button opened if the button is disabled while the pointer is over
    /// it.
    /// </summary>
    private void OnDisable() {
        if (tooltipVisible) {
            TooltipFrame.hideTooltip();
            tooltipVisible = false;
        }
    }
}
