/*
 * Sizes a GridLayoutGroup's square cells and spacing from the global UI preset. It uses either the
 * preset's inventory slot settings (useOldSystem) or the ItemGridLayoutData entry at layoutIdx.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInventorySlotGrid : MonoBehaviour
{
    public GridLayoutGroup gridLayoutGroup;

    public bool useOldSystem = true;
    public int layoutIdx;

    void Awake()
    {
        applyStyle();
    }

    public void applyStyle()
    {
        UIPresetTemplate uiPreset = GlobalStateManager.getUIPreset();

        if (useOldSystem)
        {
            gridLayoutGroup.spacing = new Vector2(uiPreset.inventory_slot_spacing, uiPreset.inventory_slot_spacing);
            gridLayoutGroup.cellSize = new Vector2(uiPreset.getInventorySlotSize(), uiPreset.getInventorySlotSize());
        }
        else
        {
            // layoutIdx must be a valid index into itemGridLayouts, and it is read only in this
            // branch.
            UIPresetTemplate.ItemGridLayoutData gridLayout = uiPreset.itemGridLayouts[layoutIdx];
            gridLayoutGroup.spacing = new Vector2(gridLayout.gridSpacing, gridLayout.gridSpacing);
            gridLayoutGroup.cellSize = new Vector2(gridLayout.getGridCellSize(), gridLayout.getGridCellSize());
        }
    }

    /// <summary>
    /// Returns true only when useOldSystem is off, which is the only case in which layoutIdx is
    /// read.
    /// </summary>
    private bool _showLayoutIdxSelection()
    {
        return !useOldSystem;
    }
}
