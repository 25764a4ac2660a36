/*
 * Shows one unlock line, which is a crafting recipe, a blast furnace mode, an assembly line object
 * or generic text, and opens a matching tooltip on hover. Each init overload stores its source in
 * its own field.
 */
using System;
using RENMETIX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResearchRecipeUnlockEntry : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	public void init(CraftingRecipe craftingRecipe)
	{
		this.craftingRecipe = craftingRecipe;
		this.image_icon.sprite = craftingRecipe.icon;
		this.uiText_recipeName.setText(craftingRecipe.name);
	}

	public void init(BlastFurnaceModeTemplate blastFurnaceModeTemplate)
	{
		this.blastFurnaceModeTemplate = blastFurnaceModeTemplate;
		this.image_icon.sprite = blastFurnaceModeTemplate.icon;
		this.uiText_recipeName.setText(blastFurnaceModeTemplate.name);
	}

	public void init(AssemblyLineObjectTemplate alot)
	{
		this.alot = alot;
		this.image_icon.sprite = alot.icon;
		this.uiText_recipeName.setText(alot.name);
	}

	public void initGeneric(string text, Sprite icon, string genericTooltipText)
	{
		this.image_icon.sprite = icon;
		this.uiText_recipeName.setText(text);
		this.genericTooltipText = genericTooltipText;
	}

	public void destroy()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// The first set source wins, in this order: crafting recipe, then blast furnace mode, then
		// assembly line object, then generic text if it is not empty.
		if (this.craftingRecipe != null)
		{
			TooltipFrame.displayCraftingRecipe(this.craftingRecipe, null, null, true);
		}
		else if (this.blastFurnaceModeTemplate != null)
		{
			TooltipFrame.displaySingleText(this.blastFurnaceModeTemplate.name);
		}
		else if (this.alot != null)
		{
			TooltipFrame.displaySingleText(this.alot.name);
		}
		else if (this.genericTooltipText.Length > 0)
		{
			TooltipFrame.displaySingleText(this.genericTooltipText);
		}
		// Set even when nothing was shown, so exit or disable still sends a hide.
		this.tooltipVisible = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (this.tooltipVisible)
		{
			TooltipFrame.hideTooltip(-1);
			this.tooltipVisible = false;
		}
	}

	/// <summary>
	/// Closes the tooltip if the line is disabled mid-hover, since no exit event follows.
	/// </summary>
	private void OnDisable()
	{
		if (this.tooltipVisible)
		{
			TooltipFrame.hideTooltip(-1);
			this.tooltipVisible = false;
		}
	}

	public Image image_icon;

	public UIText uiText_recipeName;

	public UIRaycastTooltip rcTooltip;

	/// <summary>
	/// Starts empty, so the Length check sees 0 on lines not set up through initGeneric.
	/// </summary>
	private string genericTooltipText = "";

	private CraftingRecipe craftingRecipe;

	private BlastFurnaceModeTemplate blastFurnaceModeTemplate;

	private AssemblyLineObjectTemplate alot;

	private bool tooltipVisible;
}
