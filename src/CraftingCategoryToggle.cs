/*
 * Lights an "unseen" marker on a crafting category button when the category holds a recipe the
 * player could craft but has not yet looked at. `init` binds the toggle to a category, a toggle
 * group and a container, and shows the category icon. Hovering shows the category name as a
 * tooltip. `tooltipVisible` links the pointer handlers to `OnDisable`, so a tooltip this toggle
 * opened is hidden if the toggle is disabled while the pointer is over it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class CraftingCategoryToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public UIToggle uiToggle;

	public UnityEngine.UI.Image uiImage_unseen;

	[HideInInspector]
	public CraftingRecipeCategory relatedCategory;
	[HideInInspector]
	public CraftingCategoryContainer relatedContainer;

	private bool tooltipVisible;


	public void init( CraftingRecipeCategory relatedCategory, UnityEngine.UI.ToggleGroup toggleGroup, CraftingCategoryContainer relatedContainer ) {
		this.relatedCategory = relatedCategory;
		this.relatedContainer = relatedContainer;
		this.uiToggle.toggle.group = toggleGroup;
		// Starts unselected, so joining the group does not select this category.
		this.uiToggle.toggle.isOn = false;
		this.uiToggle.uiImage_icon.sprite = relatedCategory.icon;
	}


	public void OnPointerEnter( PointerEventData eventData ) {
		TooltipFrame.displaySingleText( this.relatedCategory.name );
		this.tooltipVisible = true;
	}


	public void OnPointerExit( PointerEventData eventData ) {
		TooltipFrame.hideTooltip();
		this.tooltipVisible = false;
	}

	/// <summary>
	/// Hides the tooltip only if this toggle opened it, so disabling it does not close a tooltip
	/// shown by another element.
	/// </summary>
	private void OnDisable() {
		if ( this.tooltipVisible ) {
			TooltipFrame.hideTooltip();
			this.tooltipVisible = false;
		}
	}


	/// <summary>
	/// When `bot` is non-null, only recipes sharing at least one tag hash with
	/// `bot.producer_rt_tags` count; when it is null, every recipe passes that test. The indicator
	/// is left unchanged if the category, its recipe list, the image or the client character is
	/// missing.
	/// </summary>
	public void refreshUnseenIndicator( BuildableObjectTemplate bot ) {
		if ( relatedCategory != null && relatedCategory.list_recipes != null && uiImage_unseen != null ) {
			var playerDB = GameRoot.getClientCharacter();
			if ( playerDB == null )
				return;

			bool unseenRecipes = relatedCategory.list_recipes.FindAll(
				recipe => {
					bool hasSharedTag = true;
					if ( bot != null ) {
						hasSharedTag = recipe.tagHashes.Intersect( bot.producer_rt_tags ).Any();
					}

					bool hideInCurrentBuild = recipe.hideInDemo && BuildInfo.isDemo;

					return hasSharedTag && recipe.isResearched() && !NarrativeSystem.isCraftingRecipeHidden( recipe ) && !hideInCurrentBuild && !recipe.isLockedByMissingEntitlement();
				}
			).Any( recipe => !playerDB.clientData.hs_seenRecipes.Contains( recipe.id ) );
			uiImage_unseen.enabled = unseenRecipes;
		}
	}
}
