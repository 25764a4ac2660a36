/*
 * Builds the recipe slots for one crafting category and filters which are shown. init creates a
 * row entry per row group and a slot per recipe, set up for personal or producer crafting.
 * showTags hides slots that fail any gate and shows the rest when showAll is set or their tags
 * match. It refreshes the shown slots and hides rows left with no visible slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class CraftingCategoryContainer : MonoBehaviour
{
    [HideInInspector]
    public List<CraftingRecipeRowEntry> list_rows = new List<CraftingRecipeRowEntry>();
    [HideInInspector]
    public List<RecipeSlot> list_slots = new List<RecipeSlot>();

    CraftingRecipeCategory recipeCategory;

    public void init(CraftingRecipeCategory recipeCategory, bool isPersonal)
    {
        this.recipeCategory = recipeCategory;

        createRecipeRowEntries(gameObject, isPersonal);
    }

    public void showTags(ulong[] tagHashes, bool showAll = false, bool isMachinery = false, BuildableObjectTemplate machineBOT = null)
    {
        foreach (RecipeSlot recipeSlot in list_slots) {
            // Each gate hides the slot and skips it: demo-hidden recipes, unresearched or
            // narrative-hidden recipes outside debug mode, recipes hidden from the character frame
            // when not in machinery mode, and recipes locked by a missing entitlement.
            if (recipeSlot.recipe.hideInDemo == true && BuildInfo.isDemo == true) {
                recipeSlot.gameObject.SetActive(false);
                continue;
            }

            if (recipeSlot.recipe.isResearched() == false && GameRoot.IsDebugMode == false) {
                recipeSlot.gameObject.SetActive(false);
                continue;
            }

            if (NarrativeSystem.isCraftingRecipeHidden(recipeSlot.recipe)  && GameRoot.IsDebugMode == false) {
                recipeSlot.gameObject.SetActive(false);
                continue;
            }

            if(recipeSlot.recipe.isHiddenInCharacterCraftingFrame == true && isMachinery == false) {
                recipeSlot.gameObject.SetActive(false);
                continue;
            }

            if (recipeSlot.recipe.isLockedByMissingEntitlement() == true) {
                recipeSlot.gameObject.SetActive(false);
                continue;
            }

            // A slot matches when any of its tag hashes equals any given hash; recipe tags {3, 7}
            // with given tags {7} match. The inner break ends only the inner loop, so the outer
            // check stops the scan.
            bool showConstrained = showAll;
            if (showAll == false) {
                foreach (ulong tagHash1 in recipeSlot.recipe.tagHashes) {
                    foreach (ulong tagHash2 in tagHashes) {
                        if (tagHash1 == tagHash2) {
                            showConstrained = true;
                            break;
                        }
                    }

                    if (showConstrained == true) {
                        break;
                    }
                }
            }

            if (showConstrained == false) {
                recipeSlot.gameObject.SetActive(false);
                continue;
            } else {
                recipeSlot.gameObject.SetActive(true);
            }

            // Machinery mode checks suitability against machineBOT, while other modes refresh the
            // slot itself.
            if (isMachinery == false) {
                recipeSlot.refreshSlot();

            } else {
                recipeSlot.refreshMachineSuitability(machineBOT);
            }
        }

        // display none of the row groups that are empty
        foreach (CraftingRecipeRowEntry rowEntry in list_rows) {
            bool display = false;

            foreach (RecipeSlot recipeSlot in rowEntry.list_slots) {
                if (recipeSlot.gameObject.activeSelf == true) {
                    display = true;
                    break;
                }
            }

            rowEntry.gameObject.SetActive(display);
        }
    }

    void createRecipeRowEntries(GameObject container_category, bool isPersonal)
    {
        foreach (CraftingRecipeRowGroup recipeRowGroup in recipeCategory.list_rowGroups) {
            CraftingRecipeRowEntry entry = Instantiate(ResourceDB.ui_craftingRecipeRowEntry, container_category.transform, false).GetComponent<CraftingRecipeRowEntry>();
            entry.init(recipeRowGroup);
            list_rows.Add(entry);

            // Sorts the row group's recipe list in place before any slot is created, so slots
            // appear in sortingOrderWithinRowGroup order.
            entry.rowGroup.list_recipes.Sort((a, b) => { return a.sortingOrderWithinRowGroup.CompareTo(b.sortingOrderWithinRowGroup); });

            foreach (CraftingRecipe recipe in entry.rowGroup.list_recipes) {
                RecipeSlot recipeSlot = Instantiate(ResourceDB.ui_recipeSlot, entry.transform, false).GetComponent<RecipeSlot>();
                list_slots.Add(recipeSlot);
                entry.list_slots.Add(recipeSlot);

                // isPersonal decides whether each slot is set up for personal crafting or for a
                // producer.
                if (isPersonal == true) {
                    recipeSlot.initPersonalCrafting(recipe, entry.slotGrid);

                } else {
                    recipeSlot.initProducer(recipe, entry.slotGrid);
                }
            }
        }

    }
}
