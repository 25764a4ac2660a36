/*
 * Debug button for one item template: it shows the icon and marks the item locked when a demo
 * build excludes it or an entitlement is missing. Hovering shows a tooltip matching that state,
 * and a left click queues a lockstep spawn event for the local character. setItemTemplate and
 * OnPointerClick apply the same lock test, so a locked button queues nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DebugItemSpawnButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
    public Image uiImage_icon;

    public Image uiImage_entryLockIcon;

    private ItemTemplate currentItemTemplate;

    /// <summary>
    /// Tracks whether this button opened the tooltip, so OnDisable only hides a tooltip it showed.
    /// </summary>
    private bool tooltipVisible;

    public void setItemTemplate(ItemTemplate itemTemplate) {
        uiImage_icon.sprite = itemTemplate.icon;
        currentItemTemplate = itemTemplate;

        if ((BuildInfo.isDemo && !itemTemplate.shouldIncludeInDemo()) || itemTemplate.isLockedByMissingEntitlement()) {
            uiImage_entryLockIcon.enabled = true;
        }
        else {
            uiImage_entryLockIcon.enabled = false;
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        // The demo exclusion is checked before the entitlement, so a template locked both ways
        // shows the demo text.
        if (BuildInfo.isDemo && !currentItemTemplate.shouldIncludeInDemo()) {
            TooltipFrame.displaySingleText(PoMgr._po("DEBUG_ITEM_SPAWN_LOCKED_IN_DEMO_VERSION_NO_NAME", "Locked in demo version."));
        }
        else if (currentItemTemplate.isLockedByMissingEntitlement()) {
            TooltipFrame.displaySingleText(PoMgr._po("DEBUG_ITEM_SPAWN_LOCKED_ENTITLEMENT_VERSION", "Locked, requires: \"{0}\"", currentItemTemplate.relatedEntitlement.title));
        }
        else {
            TooltipFrame.displayItem(currentItemTemplate, (int)currentItemTemplate.stackSize);
        }

        tooltipVisible = true;
    }
    public void OnPointerExit(PointerEventData eventData) {
        TooltipFrame.hideTooltip();
        tooltipVisible = false;
    }

    public void OnPointerClick(PointerEventData eventData) {
        if ((BuildInfo.isDemo && !currentItemTemplate.shouldIncludeInDemo()) || currentItemTemplate.isLockedByMissingEntitlement()) {
            return;
        }

        // Only the left button spawns, and without a client character nothing is queued.
        if (eventData.button == PointerEventData.InputButton.Left) {
            Character c = GameRoot.getClientCharacter();
            if (c == null) return;
            GameRoot.addLockstepEvent(new DebugItemSpawnEvent(c, currentItemTemplate.id));
        }
    }

    void OnDisable() {
        // Clears a tooltip this button showed when the button is hidden, for example by the search
        // filter in DebugFrame.
        if (tooltipVisible) {
            TooltipFrame.hideTooltip();
            tooltipVisible = false;
        }
    }
}
