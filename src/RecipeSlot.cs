/*
 * Shows one crafting recipe as a clickable grid slot, in one of three modes set by the init method
 * used: personal crafting, producer task selection, or display only. For personal crafting,
 * refreshSlot reads the client character's craftable amounts and sets the icon tint, the count
 * text and isClickable. refreshMachineSuitability can instead block a producer recipe and replace
 * its tooltip with an error text. A click either queues a lockstep crafting or producer-task
 * event, or reports why the recipe is blocked. Hovering shows a tooltip and starts a delayed
 * coroutine that marks the recipe as seen, which exit, click and OnDisable cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/*
 * Used in the CraftingFrame to display all recipes
 * 
 * Can also be used as a default action button in the ConfigureAssemblerFrame to create new tasks
 */

public class RecipeSlot : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    /// <summary>
    /// initPersonalCrafting sets 0, initProducer sets 1 and initDisplayOnly sets 2; OnPointerClick
    /// and regenerateToolTip branch on this value, and refreshSlot only accepts 0.
    /// </summary>
    [HideInInspector] public int type = -1;      //-1 = uninitialized / 0 = personal crafting recipe / 1 = producer recipe

    public UnityEngine.UI.Image uiImage_recipeIcon;
    public UnityEngine.UI.Image uiImage_highlight;
    public UnityEngine.UI.Image uiImage_unseen;
    public UIText uiText_maxAmount;

    [HideInInspector] public CraftingRecipe recipe;

    /// <summary>
    /// Starts true and is cleared at the top of every refreshSlot call, so for personal crafting
    /// only the character branches of refreshSlot can turn it back on.
    /// </summary>
    private bool isClickable = true;
    //If this recipe is not clickable due to missing entitlements or other conditions, this message will override the standard tooltip
    private string errorMessageTooltipOverride = "";
    /// <summary>
    /// Read by applyStyle to pick the layout; initDisplayOnly leaves it unset, so applyStyle needs
    /// one of the other two init methods first.
    /// </summary>
    private UIInventorySlotGrid parentSlotGrid;

    /// <summary>
    /// Handle of the hover-delay coroutine, kept so exit, click and OnDisable can stop it before it
    /// marks the recipe as seen.
    /// </summary>
    private Coroutine markCraftingRecipeAsSeenCoroutine = null;

    //Stores if there's currently visible tooltip. This variable is needed to help cleanup the tooltip if this gameobject gets disabled in certain scenarios (entitlement purchases) where OnEndHover is not called by Unity
    private bool tooltipVisible = false;

    #region publicInitialization

    //for the ConfigureAssemblerFrame
    public void initProducer(CraftingRecipe recipe, UIInventorySlotGrid parentSlotGrid)
    {
        // The max amount text stays hidden here because refreshSlot, which fills it, only supports
        // the personal crafting type.
        type = 1;
        this.recipe = recipe;
        this.parentSlotGrid = parentSlotGrid;
        uiImage_recipeIcon.sprite = recipe.icon;
        uiText_maxAmount.gameObject.SetActive(false);
    }

    //for the crafting frame itself
    public void initPersonalCrafting(CraftingRecipe recipe, UIInventorySlotGrid parentSlotGrid)
    {
        type = 0;
        this.recipe = recipe;
        this.parentSlotGrid = parentSlotGrid;
        // refreshSlot runs after type and recipe are set, because it returns early when the recipe
        // is null or the type is not 0.
        refreshSlot();
        uiImage_recipeIcon.sprite = recipe.icon;
        uiText_maxAmount.gameObject.SetActive(true);

        applyStyle();
    }

    public void initDisplayOnly(CraftingRecipe recipe)
    {
        type = 2;
        this.recipe = recipe;
        uiImage_recipeIcon.sprite = recipe.icon;
    }
    #endregion

    #region interactionActions
    public void OnPointerDown(PointerEventData eventData)
    {
        // The sound plays and the recipe is marked as seen on press, even when the click that
        // follows is rejected.
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_startCraftingAction);
        markCraftingRecipeAsSeenOnClick();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!isClickable)
        {
            // With an override message the tooltip already explains the block, so the click does
            // nothing; without one, the recipe's crafting tag names are joined with " / ", so tags
            // A and B give "A / B".
            if (errorMessageTooltipOverride.Length == 0)
            {
                string message = "";
                {
                    bool firstElement = true;
                    foreach (ulong hash in recipe.tagHashes)
                    {
                        if (firstElement)
                        {
                            firstElement = false;
                        }
                        else
                        {
                            message = message + " / ";
                        }
                        message = message + ItemTemplateManager.getCraftingTagNameByTagHash(hash);
                    }
                }
                ErrorMessageSystem.showCharacterErrorMessage(1024, GameRoot.getClientCharacter(), recipe.name, message);
            }
            return;
        }
        // Right click with Modifier 1 held asks for 100, right click alone for 5, left click with
        // Modifier 1 for int.MaxValue, and a plain left click for 1.
        if (type == 0)
        {
            int craftingAmount = 1;
            if(GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 1") && eventData.button == PointerEventData.InputButton.Right)
            {
                craftingAmount = 100;
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                craftingAmount = 5;
            }
            else if (GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 1"))
            {
                craftingAmount = int.MaxValue;
            }
            // The entitlement check comes after the amount is chosen but before any event is
            // queued, so a locked recipe sends nothing.
            if (recipe.isLockedByMissingEntitlement())
            {
                return;
            }
            GameRoot.addLockstepEvent(new Character.CharacterCraftingEvent(GameRoot.getClientCharacter().usernameHash, recipe.id, craftingAmount));
        }
        else if (type == 1)
        {
            if (recipe.isLockedByMissingEntitlement())
            {
                return;
            }
            // Assigns the recipe to the producer whose frame is open, then closes that frame and
            // its tooltip; tooltipVisible is cleared so OnDisable does not hide the tooltip a
            // second time.
            GameRoot.addLockstepEvent(new ProducerSetTaskEvent(GameRoot.getClientCharacter().usernameHash, ConfigureAssemblerFrame.getCurrentProducerId(), recipe.id, false, default(ProducerDataSystemControls)));
            ConfigureAssemblerFrame.hideFrame();
            TooltipFrame.hideTooltip();
            tooltipVisible = false;
        }
        else if (type == 2)
        {

        }
        else
        {
            Debug.LogWarning("MISSING IMPLEMENTATION!");
        }
    }
    #endregion

    #region tooltipFunctions
    private void regenerateToolTip()
    {
        // An override message replaces the recipe tooltip, and in that case the highlight is not
        // switched on.
        if (errorMessageTooltipOverride.Length == 0)
        {
            uiImage_highlight.enabled = true;
            if (type == 0)
            {
                Character character = GameRoot.getClientCharacter();
                if (character == null)
                {
                    return;
                }
                TooltipFrame.displayCraftingRecipe(recipe, character, null);
                tooltipVisible = true;
            }
            else
            {
                // Every non-personal type, display-only included, shows the tooltip against the
                // producer currently open in the assembler frame.
                BuildableObjectTemplate parentBOT = ConfigureAssemblerFrame.getCurrentProducerBOT();
                if (parentBOT == null)
                {
                    Debug.LogWarning("RecipeSlot onPointerEnter: Producer BOT null");
                    return;
                }
                TooltipFrame.displayCraftingRecipe(recipe, null, parentBOT);
                tooltipVisible = true;
            }
        }
        else
        {
            TooltipFrame.displaySingleText(errorMessageTooltipOverride);
            tooltipVisible = true;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        regenerateToolTip();
        // The seen mark comes only after 0.75 seconds of hovering; leaving earlier stops the
        // coroutine in OnPointerExit.
        if (uiImage_unseen.enabled)
        {
            markCraftingRecipeAsSeenCoroutine = StartCoroutine(markCraftingRecipeAsSeenOnEnter(0.75f));
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (errorMessageTooltipOverride.Length == 0)
        {
            uiImage_highlight.enabled = false;
            TooltipFrame.hideTooltip();
            tooltipVisible = false;
        }
        else
        {
            TooltipFrame.hideTooltip();
            tooltipVisible = false;
        }

        if(markCraftingRecipeAsSeenCoroutine != null)
        {
            StopCoroutine(markCraftingRecipeAsSeenCoroutine);
            markCraftingRecipeAsSeenCoroutine = null;
        }
    }
    #endregion

    /// <summary>
    /// Marks the recipe as seen at once and stops any pending hover coroutine so it cannot mark it
    /// again; both frames then refresh their unseen indicators.
    /// </summary>
    private void markCraftingRecipeAsSeenOnClick()
    {
        Character clientCharacter = GameRoot.getClientCharacter();
        if (clientCharacter == null)
        {
            return;
        }

        //Kill endHover Coroutine
        if (uiImage_unseen.enabled)
        {
            if (markCraftingRecipeAsSeenCoroutine != null)
            {
                StopCoroutine(markCraftingRecipeAsSeenCoroutine);
                markCraftingRecipeAsSeenCoroutine = null;
            }

            clientCharacter.clientData.markCraftingRecipeAsSeen(recipe.id);
            this.uiImage_unseen.enabled = false;
            CraftingFrame.refreshUnseenIndicators();
            ConfigureAssemblerFrame.refreshUnseenIndicators();
        }
    }

    private System.Collections.IEnumerator markCraftingRecipeAsSeenOnEnter(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The wait can outlast the game session, so the coroutine ends if the game is exiting to
        // the main menu or no client character exists.
        if(GameRoot.ExitToMainMenuCalled)
        {
            yield break;
        }
        Character clientCharacter = GameRoot.getClientCharacter();
        if(clientCharacter == null)
        {
            yield break;
        }
        clientCharacter.clientData.markCraftingRecipeAsSeen(recipe.id);
        this.uiImage_unseen.enabled = false;
        CraftingFrame.refreshUnseenIndicators();
        ConfigureAssemblerFrame.refreshUnseenIndicators();
    }

    void OnDisable()
    {
        // Unity does not call OnPointerExit when the object is disabled while hovered, so the
        // tooltip, highlight and pending coroutine are cleaned up here.
        if (tooltipVisible)
        {
            TooltipFrame.hideTooltip();
            tooltipVisible = false;
        }
        if (this.uiImage_highlight.enabled)
        {
            this.uiImage_highlight.enabled = false;
        }
        if (markCraftingRecipeAsSeenCoroutine != null)
        {
            StopCoroutine(markCraftingRecipeAsSeenCoroutine);
            markCraftingRecipeAsSeenCoroutine = null;
        }
    }

    public void refreshSlot()    //updates the red/white marking
    {
        // Starts from not clickable so every early return below leaves the slot blocked.
        isClickable = false;
        if (recipe == null)
        {
            return;
        }
        if (type != 0)
        {
            Debug.LogError("ONLY SUPPORTED FOR CHARACTER!");
            return;
        }
        Character character = GameRoot.getClientCharacter();
        if(character == null)
        {
            return;
        }

        // A recipe without the "character" crafting tag shows "-", a tint with reduced green, and
        // a transparent highlight, and stays not clickable.
        if(!recipe.tagHashes._Contains(GameRoot.generateStringHash64("character")))
        {
            //This one can't be produced by a character at all
            this.uiText_maxAmount.setText("-");
            Color uiImageRecipeIconColor = new (1, 0.88235294117647058823529411764706f, 1);
            this.uiImage_recipeIcon.color = uiImageRecipeIconColor;
            Color uiImageHighlightColor = new (1, 1, 1, 0);
            this.uiImage_highlight.color = uiImageHighlightColor;
        }
        else if (character.maxAmountCraftable[recipe._runningTypeIdx_all] > 0)
        {
            //Standard case - This one is craftable
            this.uiText_maxAmount.setText(character.maxAmountCraftable[recipe._runningTypeIdx_all].ToString());
            Color uiImageRecipeIconColor = new (1, 1, 1);
            this.uiImage_recipeIcon.color = uiImageRecipeIconColor;
            Color uiImageHighlightColor = new (1, 1, 1, 30 / 255f);
            this.uiImage_highlight.color = uiImageHighlightColor;

            this.isClickable = true;
        }
        else
        {
            //This one is uncraftable due to missing Mass
            this.uiText_maxAmount.setText(character.maxAmountCraftable[recipe._runningTypeIdx_all].ToString());
            Color uiImageRecipeIconColor = new (1, 0.7058823529411764705882352941176f, 0.7058823529411764705882352941176f);
            this.uiImage_recipeIcon.color = uiImageRecipeIconColor;
            Color uiImageHighlightColor = new (1, 1, 1, 0);
            this.uiImage_highlight.color = uiImageHighlightColor;

            this.isClickable = true;
        }
        refreshUnseenIndicator(character);
    }

    public void refreshUnseenIndicator(Character character)
    {
        if(character == null)
        {
            return;
        }
        // Recipes flagged as never unseen always hide the marker; all others show it until the
        // recipe id is in the character's seen set.
        if(recipe.isNeverUnseenRecipe)              //Some recipes can never be shown as "Unseen"
        {
            this.uiImage_unseen.enabled = false;
        }
        else
        {
            this.uiImage_unseen.enabled = !character.clientData.hs_seenRecipes.Contains(recipe.id);
        }
    }

    public void refreshMachineSuitability(BuildableObjectTemplate parentBOT)
    {
        // Counts only the Generic IO fluid boxes of the producer, split into inputs and outputs,
        // and compares them to the recipe's elemental inputs and outputs; for example, 2 required
        // inputs against 1 generic input box blocks the recipe.
        if (recipe.input_elemental.Length > 0 || recipe.output_elemental.Length > 0)     //Could be standard crafting recipe which doesn't require additional Slots
        {
            uint inputSlots = 0;
            uint outputSlots = 0;
            if (parentBOT.hasFluidBoxManager)
            {
                foreach (BuildableObjectTemplate.IOFluidBoxData ioFluidBox in parentBOT.fbm_ioFluidBoxes)
                {
                    if (ioFluidBox.type == BuildableObjectTemplate.IOFluidBoxData.IOFBType.Generic)
                    {
                        if (ioFluidBox.isInput)
                        {
                            inputSlots++;
                        }
                        else
                        {
                            outputSlots++;
                        }
                    }
                }
            }

            // This method only ever blocks the slot; it does not restore isClickable or clear the
            // override message.
            if (recipe.input_elemental.Length > inputSlots || recipe.output_elemental.Length > outputSlots)
            {
                Color uiImageRecipeIconColor = new Color(1, 0.7058823529411764705882352941176f, 0.7058823529411764705882352941176f);
                this.uiImage_recipeIcon.color = uiImageRecipeIconColor;
                this.isClickable = false;
                errorMessageTooltipOverride = PoMgr._po("RECIPE_NOT_ENOUGH_INPUT_OUTPUT_SLOTS", "{0}: This machine has not enough pipe input or output slots to assign this recipe. Required inputs: {1}, Required outputs: {2}", recipe.name, recipe.input_elemental.Length, recipe.output_elemental.Length);
            }
        }
    }

    public void applyStyle()
    {
        UIPresetTemplate preset = GlobalStateManager.getUIPreset();
        // In the old layout, padding p gives icon and highlight a sizeDelta of (-2p, -2p), so
        // padding 4 gives (-8, -8); the count text is also resized and its font set.
        if(parentSlotGrid.useOldSystem)
        {
            uiImage_recipeIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(preset.inventory_slot_padding * -2, preset.inventory_slot_padding * -2);
            uiImage_highlight.GetComponent<RectTransform>().sizeDelta = new Vector2(preset.inventory_slot_padding * -2, preset.inventory_slot_padding * -2);

            RectTransform maxAmountRT = uiText_maxAmount.GetComponent<RectTransform>();
            if (maxAmountRT != null)
            {
                maxAmountRT.sizeDelta = new Vector2(preset.inventory_slot_text_padding_right * -1, 0);
            }
            uiText_maxAmount.tmp.fontSize = preset.inventory_slot_count_fontSize;
            return;
        }

        // In the newer layout only icon and highlight use the grid layout's iconPadding; the count
        // text keeps its size and font.
        UIPresetTemplate.ItemGridLayoutData gridLayout = preset.itemGridLayouts[parentSlotGrid.layoutIdx];
        uiImage_recipeIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(gridLayout.iconPadding * -2, gridLayout.iconPadding * -2);
        uiImage_highlight.GetComponent<RectTransform>().sizeDelta = new Vector2(gridLayout.iconPadding * -2, gridLayout.iconPadding * -2);
    }
}
