/*
 * Crafting category asset that loads its icon and acts as the shared list that recipes add
 * themselves to. onLoad empties its recipe and row group lists before registering with
 * ItemTemplateManager. CraftingRecipe.onLoad then appends to list_recipes, so category loading has
 * to come before recipe loading or those entries are cleared away.
 */
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCraftingCategory", menuName = "FOUNDRY/CraftingCategory")]
public class CraftingRecipeCategory : FoundryTemplate {
	[DoNotLocalize] public const string idHash_prefix = "crc_";
	[Localize("Crafting Category")] public string name;
	[DoNotLocalize] public string icon_identifier;
	/// <summary>
	/// Read by CraftingRecipe.onLoad to choose a row group when a recipe's own row group is not
	/// found.
	/// </summary>
	[DoNotLocalize] public string identifier_defaultRowGroup = "";
	[System.NonSerialized] public Sprite icon;
	[System.NonSerialized] public List<CraftingRecipe> list_recipes = new List<CraftingRecipe>();
	[System.NonSerialized] public List<CraftingRecipeRowGroup> list_rowGroups = new List<CraftingRecipeRowGroup>();
	[System.NonSerialized] public CraftingRecipeRowGroup defaultRowGroup;

	public void onLoad() {
		icon = ResourceDB.getIcon(icon_identifier);
		// Clearing keeps a repeated load from duplicating recipes in the list.
		list_recipes.Clear();
		list_rowGroups.Clear();
		ItemTemplateManager.registerCraftingCategory(this);
		PoMgr._loadLocalization(this);
	}
	/// <summary>
	/// Uses the "crc_" prefix, so category lookups by id must hash through this method.
	/// </summary>
	public static ulong generateStringHash(string identifier) {
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
}
