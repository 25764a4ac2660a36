/*
 * Holds one row of recipe slots: its slot grid, the slot list and the row group set by init.
 */
using System.Collections.Generic;
using UnityEngine;

public class CraftingRecipeRowEntry : MonoBehaviour {
    public UIInventorySlotGrid slotGrid;

    [HideInInspector]
    public CraftingRecipeRowGroup rowGroup;

    [HideInInspector]
    public List<RecipeSlot> list_slots = new List<RecipeSlot>();

    public void init(CraftingRecipeRowGroup rg) {
        rowGroup = rg;
    } 
}
