/*
 * Refreshes a filter panel's button, icon and label. When the filter is fixed, the button is
 * disabled with a localized tooltip; otherwise it is re-enabled. A template id of zero shows the
 * "no filter" sprite tinted red. Any other id is looked up as an item template in mode 0 or an
 * element template in mode 1, then shown in white with its name. The text pad is optional and
 * skipped when null.
 */
using UnityEngine;

public class FilterControlPanel : MonoBehaviour {

    public SpriteRenderer spriteRenderer_icon;
    public Textpad textPad;
    public InteractableSingleButton interactableSingleButton;

    /// <summary>
    /// These values match the raw int mode that updatePanel compares against (0 and 1).
    /// </summary>
    public enum FilterControlPanelMode {
        Item = 0,
        Element = 1
    }

    public void updatePanel(int mode, ulong templateId, bool isFixed) {
        // Interactibility is set first, so it still updates even when a failed template lookup
        // below returns early.
        if (isFixed) {
            interactableSingleButton.disableInteractibility(
                PoMgr._po("FC_CANNOT_BE_CHANGED", "Cannot be changed."));
        } else {
            interactableSingleButton.enableInteractibility();
        }

        // Zero means no filter; it is tested before the mode, so a zero id never reaches the
        // template lookups.
        if (templateId == 0) {
            spriteRenderer_icon.sprite = ResourceDB.resourceLinker.sprite_noFilterSet256;
            spriteRenderer_icon.color = ResourceDB.resourceLinker.color_red;
            if (textPad != null) {
                textPad.setText(
                PoMgr._po(
                    "FC_NO_FILTER_SET", 
                    "No filter set."));
            }
        } else {
            if (mode == 0/*ItemTemplate*/) {
                ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(templateId);
                // On an unknown id the method logs and returns, leaving the previous icon and text
                // on screen.
                if (itemTemplate == null) {
                    Debug.LogError("FilterControlPanel.updatePanel: invalid itemTemplate!");
                    return;
                }
                spriteRenderer_icon.sprite = itemTemplate.icon_256;
                spriteRenderer_icon.color = Color.white;
                if (textPad != null) {
                    textPad.setText(itemTemplate.name);
                }
            } else if (mode == 1/*ElementTemplate*/) {
                ElementTemplate elementTemplate = ItemTemplateManager.getElementTemplate(templateId);
                if (elementTemplate == null) {
                    Debug.LogError("FilterControlPanel.updatePanel: invalid elementTemplate!");
                    return;
                }
                spriteRenderer_icon.sprite = elementTemplate.icon_256;
                spriteRenderer_icon.color = Color.white;
                if (textPad != null) {
                    textPad.setText(elementTemplate.name);
                }
            } else {
                Debug.LogError("MISSING IMPLEMENTATION!");
            }
        }
    }
}
