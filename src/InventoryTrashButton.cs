/*
 * A trash target that passes both left clicks and drops to DragManager's dump action. Holding
 * Modifier 3 dumps every stack of the item. Hover shows a tooltip naming that hotkey, and
 * OnDisable removes it if the button disappears under the cursor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryTrashButton : MonoBehaviour,
    IPointerClickHandler, 
    IPointerEnterHandler, 
    IPointerExitHandler,
    IDropHandler {
    [SerializeField] public LayoutElement layoutElement;

    bool tooltipVisible = false;


    public void OnPointerClick(PointerEventData eventData) {
        bool dumpAll = GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 3");
        // Only the left button dumps on click. A drop dumps whatever button ended the drag.
        if (eventData.button == PointerEventData.InputButton.Left) {
            DragManager.dumpItemPointerUp(dumpAll);
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        bool dumpAll = GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 3");
        DragManager.dumpItemPointerUp(dumpAll);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        TooltipFrame.displaySingleText(PoMgr._po("INVENTORY_TRASH", "Drag item here to destroy it. Hold {0} to destroy all stacks of that item.", GameRoot.getHotkeyStringFromAction("Modifier 3")));
        tooltipVisible = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipFrame.hideTooltip();
        tooltipVisible = false;
    }

    void OnDisable()
    {
        if (tooltipVisible)
        {
            TooltipFrame.hideTooltip();
            tooltipVisible = false;
        }
    }
}
