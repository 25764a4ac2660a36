/*
 * Crafting row group asset whose recipe list starts empty on load, is registered with
 * ItemTemplateManager, and is filled by CraftingRecipe.onLoad. It therefore has to load before the
 * recipes do.
 */
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCraftingRecipeRowGroup", menuName = "FOUNDRY/CraftingRecipeRowGroup")]
public class CraftingRecipeRowGroup : FoundryTemplate {
	public const string idHash_prefix = "crrg_";
	public int sortingOrder;
	public string identifier_category;
	[System.NonSerialized] public List<CraftingRecipe> list_recipes = new List<CraftingRecipe>();
	[System.NonSerialized] public CraftingRecipeCategory craftingCategory;

	public void onLoad() {
		list_recipes.Clear();
		ItemTemplateManager.registerCraftingRecipeRowGroup(this);
	}
	/// <summary>
	/// Uses the "crrg_" prefix, matching the hash CraftingRecipe.onLoad looks up.
	/// </summary>
	public static ulong generateStringHash(string identifier) {
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
}
