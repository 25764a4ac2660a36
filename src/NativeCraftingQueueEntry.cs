/*
 * Displays one entry of a crafting queue: a recipe icon, a progress fill and an amount label, plus
 * a second set of widgets for a sub-crafting recipe on the entry at queue index 0. setData is
 * called repeatedly with the current state, and it reloads icons and label text only when the
 * recipe id or amount differs from the cached value, while progress fills are written on every
 * call. Clicking the entry sends a cancel lockstep event for the action id passed to the most
 * recent setData call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NativeCraftingQueueEntry : MonoBehaviour, IPointerClickHandler
{
    public Image uiImage_recipe;
    public Image uiImage_progress;
    public UIText uiText_amount;

    public Image uiImage_subCraftingRecipe;
    public Image uiImage_subCraftingProgress;
    public UIText uiText_subCraftingAmount;



    /// <summary>
    /// Action id from the last setData call, which clicks cancel; an entry clicked before any
    /// setData call sends 0.
    /// </summary>
    private ulong lastSetActionId = 0;

    /// <summary>
    /// Sub-crafting widgets start hidden, and only setData with queueIdx 0 and a nonzero sub-recipe
    /// id shows them.
    /// </summary>
    private void Awake()
    {
        uiImage_subCraftingRecipe.enabled = false;
        uiImage_subCraftingProgress.enabled = false;
        uiText_subCraftingAmount.setText("");
    }


    /// <summary>
    /// Caches start at MaxValue so the first setData call differs from them and fills in the icon
    /// and text.
    /// </summary>
    private ulong _cache_recipeId = ulong.MaxValue;
    private uint _cache_amount = uint.MaxValue;
    private ulong _cache_subCraftingRecipeId = ulong.MaxValue;
    private uint _cache_subCraftingAmount = uint.MaxValue;
    public void setData(int queueIdx, ulong actionId, ulong craftingRecipeId, uint amount, float progress, ulong subCraftingRecipeId, uint subCraftingAmount, float subCraftingProgress)
    {
        lastSetActionId = actionId;

        if (_cache_recipeId != craftingRecipeId)
        {
            CraftingRecipe cr = ItemTemplateManager.getCraftingRecipeById(craftingRecipeId);
            uiImage_recipe.sprite = cr.icon;
            _cache_recipeId = craftingRecipeId;
        }
        uiImage_progress.fillAmount = progress;
        if (_cache_amount != amount)
        {
            // An amount of 0 or 1 shows an empty label; an amount of 3 shows "3".
            if (amount > 1)
            {
                uiText_amount.setText(amount.ToString());
            }
            else
            {
                uiText_amount.setText("");
            }
            _cache_amount = amount;
        }

        // Only the head of the queue updates the sub-crafting widgets, and other indices leave
        // them as they are.
        if (queueIdx == 0)
        {
            if (_cache_subCraftingRecipeId != subCraftingRecipeId)
            {   
                // A sub-recipe id of 0 means there is no sub-crafting, so both sub widgets are
                // hidden.
                if (subCraftingRecipeId != 0ul)
                {
                    CraftingRecipe cr = ItemTemplateManager.getCraftingRecipeById(subCraftingRecipeId);
                    uiImage_subCraftingRecipe.sprite = cr.icon;
                    uiImage_subCraftingRecipe.enabled = true;
                    uiImage_subCraftingProgress.enabled = true;
                }
                else
                {
                    uiImage_subCraftingRecipe.enabled = false;
                    uiImage_subCraftingProgress.enabled = false;
                }
                _cache_subCraftingRecipeId = subCraftingRecipeId;
            }
            if (subCraftingRecipeId != 0ul)
            {
                uiImage_subCraftingProgress.fillAmount = subCraftingProgress;
            }
            if (_cache_subCraftingAmount != subCraftingAmount)
            {
                if (subCraftingAmount > 1)
                {
                    uiText_subCraftingAmount.setText(subCraftingAmount.ToString());
                }
                else
                {
                    uiText_subCraftingAmount.setText("");
                }
                _cache_subCraftingAmount = subCraftingAmount;
            }

        }
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        // A left click cancels a count of 1, and a right click passes the largest int as the
        // count.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            GameRoot.addLockstepEvent(new Character.CharacterCraftingCancelEvent(GameRoot.getClientCharacter().usernameHash, lastSetActionId, 1));
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            GameRoot.addLockstepEvent(new Character.CharacterCraftingCancelEvent(GameRoot.getClientCharacter().usernameHash, lastSetActionId, int.MaxValue));
        }
    }
}
