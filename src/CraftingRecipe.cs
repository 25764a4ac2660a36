/*
 * Defines a crafting recipe asset whose serialized identifiers and number strings are turned into
 * runtime references when it loads. onLoad must come first: it resolves item and element templates
 * through ItemTemplateManager, hashes the tags and registers the recipe. It also adds the recipe
 * to its category's and row group's recipe lists. onLoadPostprocess depends on the tagHashes built
 * there and scans every buildable object template to collect the machines that may run the recipe.
 * onLoad_CRNGraph resolves the same arrays from caller-supplied dictionaries instead.
 * getItemsPerMinute and the inspector helper turn amounts and timeMs into per-minute rates.
 */
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCraftingRecipe", menuName = "FOUNDRY/CraftingRecipe")]
public class CraftingRecipe : FoundryTemplate {
	/// <summary>
	/// Upper bound checked by validate_ArraySize and validate_ElementalArraySize; an array of 9
	/// entries fails, 8 passes.
	/// </summary>
	public const int MAX_CRAFTING_ITEM_COUNT = 8;
	[DoNotLocalize] public const string idHash_prefix = "cr_";
	[DoNotLocalize] public string entitlementIdentifier = "";
	public bool hideInDemo = false;
	[Localize("Crafting Recipe")] public string name;
	[DoNotLocalize] public string icon_identifier;
	[DoNotLocalize] public string category_identifier;
	[DoNotLocalize] public string rowGroup_identifier;
	public bool isHiddenInCharacterCraftingFrame = false;
	public bool isHiddenByNarrativeTrigger = false;
	[DoNotLocalize] public string narrativeTrigger = "";
	public bool isNeverUnseenRecipe = false;
	/// <summary>
	/// Serialized item entries; onLoad resolves them into the input and output arrays below, so
	/// edits here take effect only after a reload.
	/// </summary>
	public CraftingRecipeItemInput[] input_data;
	public CraftingRecipeItemInput[] output_data;
	public CraftingRecipeElementalInput[] inputElemental_data;
	public CraftingRecipeElementalInput[] outputElemental_data;
	/// <summary>
	/// Per-craft duration in milliseconds; rates divide by timeMs / 1000.0, so 4000 means one craft
	/// every 4 seconds.
	/// </summary>
	public int sortingOrderWithinRowGroup;
	public int timeMs;
	[DoNotLocalize] public string[] tags;
	[DoNotLocalize] public string relatedItemTemplateIdentifier = "";
	/// <summary>
	/// Default priority is 1000 when the asset does not set one.
	/// </summary>
	public int recipePriority = 1000;
	[Localize("Crafting Recipe / Info Tooltip"), Multiline] public string extraInfoTooltipText = "";
	public bool forceShowOutputsAtTooltips = false;

	[System.Serializable]
	public class CraftingRecipeItemInput {
		[DoNotLocalize] public string identifier;
		public int amount;
		/// <summary>
		/// Parsed with toFPM into a fixed-point value where 10000 stands for 1.0; the default "1"
		/// yields a full 10000, meaning the output always appears.
		/// </summary>
		[DoNotLocalize] public string percentage_str = "1";
	}
	
	/// <summary>
	/// Resolved form of one item entry. percentage_fpm uses the same fixed-point scale, so 5000 is
	/// half; inputs are always built with 10000.
	/// </summary>
	public struct CraftingRecipeIO {
		public CraftingRecipeIO(ItemTemplate itemTemplate, uint amount, long percentage_fpm) {
			this.itemTemplate = itemTemplate;
			this.amount = amount;
			this.percentage_fpm = percentage_fpm;
		}
		public ItemTemplate itemTemplate;
		public uint amount;
		public long percentage_fpm;
	}

	[System.Serializable]
	public struct CraftingRecipeElementalInput {
		[DoNotLocalize] public string identifier;
		/// <summary>
		/// Kept as a string and parsed with toFPM, so fractional element amounts survive as
		/// fixed-point longs.
		/// </summary>
		[DoNotLocalize] public string amount_str;
	}

	[System.NonSerialized] public Sprite icon;
	[System.NonSerialized] public CraftingRecipeCategory category;
	[System.NonSerialized] public CraftingRecipeRowGroup rowGroup;
	[System.NonSerialized] public CraftingRecipeIO[] input;
	[System.NonSerialized] public CraftingRecipeIO[] output;
	/// <summary>
	/// Pairs each resolved element template with its fixed-point amount; stays unassigned by onLoad
	/// when inputElemental_data is null.
	/// </summary>
	[System.NonSerialized] public KeyValuePair<ElementTemplate, long>[] input_elemental;
	[System.NonSerialized] public KeyValuePair<ElementTemplate, long>[] output_elemental;
	/// <summary>
	/// Filled only by onLoadPostprocess and sorted by name there.
	/// </summary>
	[System.NonSerialized] public List<BuildableObjectTemplate> list_allowedProducers = new List<BuildableObjectTemplate>();
	/// <summary>
	/// -1 is the reset value restored by resetRunningIdxValues.
	/// </summary>
	[System.NonSerialized] public int _runningTypeIdx_all = -1;
	[System.NonSerialized] public ResearchTemplate relatedResearchTemplate;
	[System.NonSerialized] public ulong[] tagHashes;
	[System.NonSerialized] public ItemTemplate relatedItemTemplate;
	[System.NonSerialized] public ulong narrativeTriggerHash;
	[System.NonSerialized] public Entitlement relatedEntitlement;

	public void resetRunningIdxValues() {
		_runningTypeIdx_all = -1;
	}

	public void onLoad() {
		// Warns only for a non-empty identifier that fails validation, but the icon is fetched in
		// every case.
		if (icon_identifier != "" && !ResourceDB.validateIconIdentifier(icon_identifier)) {
			Debug.LogWarning("Invalid icon identifier at craftingRecipe \"" + name + "\", icon: " + icon_identifier);
		}
		icon = ResourceDB.getIcon(icon_identifier);

		// Cleared on every load, so isResearched treats the recipe as researched until something
		// assigns a template.
		relatedResearchTemplate = null;
		if (isHiddenByNarrativeTrigger) {
			if (narrativeTrigger == "")
				Debug.LogError("Crafting recipe " + name + " has hideUntilNarrativeTrigger bool set, but is missing the trigger identifier!");
			// The hash is computed even when the trigger string is empty, after the error is
			// logged.
			narrativeTriggerHash = GameRoot.generateStringHash64(narrativeTrigger);
		}
		// A recipe with no tags gets no new tagHashes array, and onLoadPostprocess iterates that
		// array to match producers.
		if (tags.Length != 0) {
			tagHashes = new ulong[tags.Length];
			for (int i = 0; i < tags.Length; ++i)
				tagHashes[i] = GameRoot.generateStringHash64(tags[i]);
		} else {
			Debug.LogError("Crafting recipe error (" + name + "), no tags set!");
		}

		input = new CraftingRecipeIO[input_data.Length];
		for (int i = 0, i_n = input_data.Length; i < i_n; ++i) {
			// Inputs are always consumed in full, hence the fixed 10000 share instead of a parsed
			// percentage.
			input[i] = new CraftingRecipeIO(
				ItemTemplateManager.getItemTemplate(input_data[i].identifier),
				(uint)input_data[i].amount,
				10000
			);
			if (input[i].itemTemplate == null)
				Debug.LogError("Crafting recipe error (" + name + "), input(" + i + "): " + input_data[i].identifier);
		}
		output = new CraftingRecipeIO[output_data.Length];
		bool hasNonFullPercentageOutput = false;
		for (int i = 0, i_n = output_data.Length; i < i_n; ++i) {
			output[i] = new CraftingRecipeIO(
				ItemTemplateManager.getItemTemplate(output_data[i].identifier),
				(uint)output_data[i].amount,
				output_data[i].percentage_str.toFPM()
			);
			if (output[i].itemTemplate == null)
				Debug.LogError("Crafting recipe error (" + name + "), output(" + i + "): " + output_data[i].identifier);
			// Any share below 0 or above 10000 is reset to 10000, a guaranteed output.
			if (output[i].percentage_fpm < 0 || output[i].percentage_fpm > 10000) {
				output[i].percentage_fpm = 10000;
				Debug.LogError("Crafting recipe error (" + name + "), invalid output percentage: " + output[i].percentage_fpm);
			}
			if (output[i].percentage_fpm != 10000)
				hasNonFullPercentageOutput = true;
		}
		// Recipes with a chance-based output may not carry the "character" tag; each such tag logs
		// one error.
		if (hasNonFullPercentageOutput) {
			foreach (var tag in tags) {
				if (tag == "character") {
					Debug.LogError("Crafting recipe error (" + name + "): not allowed to have a percentage based recipe be handcraft-able!");
				}
			}
		}

		if (inputElemental_data != null) {
			input_elemental = new KeyValuePair<ElementTemplate, long>[inputElemental_data.Length];
			for (int i = 0, i_n = inputElemental_data.Length; i < i_n; ++i) {
				input_elemental[i] = new KeyValuePair<ElementTemplate, long>(
					ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(inputElemental_data[i].identifier)),
					inputElemental_data[i].amount_str.toFPM()
				);
				if (input_elemental[i].Key == null)
					Debug.LogError("Crafting recipe error (" + name + "), input_elemental(" + i + "): " + inputElemental_data[i].identifier);
			}
		}
		if (outputElemental_data != null) {
			output_elemental = new KeyValuePair<ElementTemplate, long>[outputElemental_data.Length];
			for (int i = 0, i_n = outputElemental_data.Length; i < i_n; ++i) {
				output_elemental[i] = new KeyValuePair<ElementTemplate, long>(
					ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(outputElemental_data[i].identifier)),
					outputElemental_data[i].amount_str.toFPM()
				);
				if (output_elemental[i].Key == null)
					Debug.LogError("Crafting recipe error (" + name + "), output_elemental(" + i + "): " + outputElemental_data[i].identifier);
			}
		}
		// An empty identifier leaves relatedItemTemplate untouched.
		if (relatedItemTemplateIdentifier.Length > 0)
			relatedItemTemplate = ItemTemplateManager.getItemTemplate(relatedItemTemplateIdentifier);

		// Register this recipe
		ItemTemplateManager.registerCraftingRecipe(this);
		// Recipes hidden from the character crafting frame skip category and row group
		// registration, so category and rowGroup stay unset for them.
		if (!isHiddenInCharacterCraftingFrame) {
			#region category & rowGroup
			// Fetch the correct category of this recipe
			CraftingRecipeCategory c = ItemTemplateManager.getCraftingRecipeCategoryById(CraftingRecipeCategory.generateStringHash(category_identifier));
			if(c == null) {
				Debug.LogWarning("Crafting recipe warning (" + name + "), category \"" + category_identifier + "\" not found. Added to general category.");
				// Falls back to the category hashed from "_base_general" and records the recipe in
				// its list.
				category = ItemTemplateManager.getCraftingRecipeCategoryById(CraftingRecipeCategory.generateStringHash("_base_general"));
				category.list_recipes.Add(this);
			}
			else {
				c.list_recipes.Add(this);
				category = c;
			}

			// Fetch the correct row group
			CraftingRecipeRowGroup rg = ItemTemplateManager.getCraftingRecipeRowGroupById(CraftingRecipeRowGroup.generateStringHash(rowGroup_identifier));
			if (rg == null) {
				Debug.LogWarning("Crafting recipe warning (" + name + "), row group \"" + rowGroup_identifier + "\" not found. Added to general category.");
				// Uses the category chosen just above, so category resolution has to run before
				// row group resolution; the recipe goes into the list of the row group named by
				// that category's identifier_defaultRowGroup.
				ItemTemplateManager.getCraftingRecipeRowGroupById(CraftingRecipeRowGroup.generateStringHash(category.identifier_defaultRowGroup)).list_recipes.Add(this);
			}
			else {
				rg.list_recipes.Add(this);
				rowGroup = rg;
			}
			#endregion
		}

		if(entitlementIdentifier != "") {
			relatedEntitlement = EntitlementManager.getEntitlement(entitlementIdentifier);
			if(relatedEntitlement == null)
				Debug.LogError("Invalid entitlement identifier in CraftingRecipe: " + entitlementIdentifier);
		}

		// Localization runs last, after all lookups and registration have finished.
		PoMgr._loadLocalization(this);
	}

	/// <summary>
	/// Needs tagHashes from onLoad and reads every buildable object template, so it has to run
	/// after both are loaded.
	/// </summary>
	public void onLoadPostprocess() {
		foreach (var btDict in ItemTemplateManager.getAllBuildableObjectTemplates().Values) {
			if (btDict.type == BuildableObjectTemplate.BuildableObjectType.Producer) {
				bool found = false;
				// A producer with a fixed recipe matches only that recipe; tag matching is tried
				// only when no fixed recipe is set.
				if (btDict.producer_rt_fixed == this) {
					found = true;
				} else if (btDict.producer_rt_fixed == null) {
					foreach (var bt_c in btDict.producer_rt_tags) {
						foreach (var cr_c in tagHashes) {
							// A match needs one tag hash shared between the producer and this
							// recipe; for example, producer tags {A, B} and recipe tags {B} match.
							if (bt_c == cr_c) {
								found = true;
								break;
							}
						}
					}
				}
				if (found)
					list_allowedProducers.Add(btDict);
			} else if(btDict.type == BuildableObjectTemplate.BuildableObjectType.AutoProducer) {
				// An auto-producer matches when its crafting tag id is among the recipe tags, and
				// the recipe is validated before it is added.
				if(tagHashes._Contains(btDict.autoProducer_craftingTag.id)) {
					validateForAutoProducer();
					list_allowedProducers.Add(btDict);
				}
			}

		}
		// Ordinal name order gives a stable list whatever order the template dictionary yields.
		list_allowedProducers.Sort((BuildableObjectTemplate s1, BuildableObjectTemplate s2) => string.Compare(s1.name, s2.name, System.StringComparison.Ordinal));
	}

	// Returns true if has defined entitlement and it's locked.
	public bool isLockedByMissingEntitlement() {
		// relatedEntitlement is only looked up by onLoad when entitlementIdentifier is non-empty,
		// so recipes without one are never locked.
		if (relatedEntitlement == null) return false;
		return !relatedEntitlement.IsUnlocked();
	}

	/// <summary>
	/// Logs errors only and does not change state; input must already be resolved by onLoad.
	/// </summary>
	public void validateForAutoProducer() {
		if(input_elemental.Length != 0)
			Debug.LogError("Crafting recipe error (" + name + "), cannot be used in AutoProducer and have any elemental inputs.");

		// go through all inputs and check if any item has this recipe as auto producible, this isn't allowed to happen
		Dictionary<CraftingTag, CraftingRecipe> tagToRecipe = new Dictionary<CraftingTag, CraftingRecipe>();
		// Maps each crafting tag to the recipe that the input items list for it; a tag that maps
		// to two different recipes across inputs logs the mismatch.
		foreach(var input in input) {
			foreach (var action in input.itemTemplate.autoProducerRecipes) {
				CraftingRecipe r;
				if (!tagToRecipe.TryGetValue(action.craftingTag, out r))
					tagToRecipe.Add(action.craftingTag, action.craftingRecipe);
				else if(r != action.craftingRecipe)
					Debug.LogError("Crafting recipe error (" + name + "), auto producer configuration mismatch!");
			}
		}
	}

	// CRN GRAPH
	public void onLoad_CRNGraph(Dictionary<ulong, ItemTemplate> dict_itemTemplates, Dictionary<ulong, ElementTemplate> dict_elementTemplates) {
		// Sets id from the "cr_"-prefixed hash, since this path does not go through the manager
		// registration.
		id = generateStringHash(identifier);
		input = new CraftingRecipeIO[input_data.Length];
		for (int i = 0, i_n = input_data.Length; i < i_n; ++i) {
			input[i] = new CraftingRecipeIO(
				dict_itemTemplates[GameRoot.generateStringHash64("it_" + input_data[i].identifier)],
				(uint)input_data[i].amount,
				10000
			);
			if (input[i].itemTemplate == null)
				Debug.LogError("Crafting recipe error (" + name + "), input(" + i + "): " + input_data[i].identifier);
		}
		output = new CraftingRecipeIO[output_data.Length];
		for (int i = 0, i_n = output_data.Length; i < i_n; ++i) {
			output[i] = new CraftingRecipeIO(
				dict_itemTemplates[GameRoot.generateStringHash64("it_" + output_data[i].identifier)],
				(uint)output_data[i].amount,
				output_data[i].percentage_str.toFPM()
			);
			if (output[i].itemTemplate == null)
				Debug.LogError("Crafting recipe error (" + name + "), output(" + i + "): " + output_data[i].identifier);
		}
		if (inputElemental_data != null) {
			input_elemental = new KeyValuePair<ElementTemplate, long>[inputElemental_data.Length];
			for (int i = 0, i_n = inputElemental_data.Length; i < i_n; ++i) {
				input_elemental[i] = new KeyValuePair<ElementTemplate, long>(
					dict_elementTemplates[ElementTemplate.generateStringHash(inputElemental_data[i].identifier)],
					inputElemental_data[i].amount_str.toFPM()
				);
				if (input_elemental[i].Key == null)
					Debug.LogError("Crafting recipe error (" + name + "), input_elemental(" + i + "): " + inputElemental_data[i].identifier);
			}
		} else input_elemental = null;
		if (outputElemental_data != null) {
			output_elemental = new KeyValuePair<ElementTemplate, long>[outputElemental_data.Length];
			for (int i = 0, i_n = outputElemental_data.Length; i < i_n; ++i) {
				output_elemental[i] = new KeyValuePair<ElementTemplate, long>(
					dict_elementTemplates[ElementTemplate.generateStringHash(outputElemental_data[i].identifier)],
					outputElemental_data[i].amount_str.toFPM()
				);
				if (output_elemental[i].Key == null)
					Debug.LogError("Crafting recipe error (" + name + "), output_elemental(" + i + "): " + outputElemental_data[i].identifier);
			}
		} else output_elemental = null;
	}

	/// <summary>
	/// Returns the rate per minute, rounded to 2 decimals, for one entry at a machine; machines
	/// other than Producer and AutoProducer give 0 with an error.
	/// </summary>
	public double getItemsPerMinute(int idx, bool isInput, bool isElemental, BuildableObjectTemplate bot) {
		if (bot.type != BuildableObjectTemplate.BuildableObjectType.Producer && bot.type != BuildableObjectTemplate.BuildableObjectType.AutoProducer) {
			Debug.LogError("CraftingRecipe.getItemsPerMinute is called for invalid machine.");
			return 0;
		}
		// Each machine type has its own fixed-point speed factor; 10000 leaves the rate unchanged
		// and 15000 multiplies it by 1.5.
		var recipeTimeModifier_fpm = bot.type == BuildableObjectTemplate.BuildableObjectType.Producer ? bot.producer_recipeTimeModifier_fpm : bot.autoProducer_recipeTimeModifier_fpm;
		if (isInput) {
			if (isElemental)
				return System.Math.Round(input_elemental[idx].Value / 10000.0 / (timeMs / 1000.0) * (recipeTimeModifier_fpm / 10000.0) * 60, 2);
			else
				return System.Math.Round(input[idx].amount / (timeMs / 1000.0) * (recipeTimeModifier_fpm / 10000.0) * 60, 2);
		} else {
			if (isElemental)
				return System.Math.Round(output_elemental[idx].Value / 10000.0 / (timeMs / 1000.0) * (recipeTimeModifier_fpm / 10000.0) * 60, 2);
			else
				return System.Math.Round((output[idx].amount * (output[idx].percentage_fpm / 10000.0)) / (timeMs / 1000.0) * (recipeTimeModifier_fpm / 10000.0) * 60, 2);
		}
	}
	/// <summary>
	/// Prefixes "cr_" before hashing, keeping recipe hashes apart from other template kinds that
	/// hash the same identifier.
	/// </summary>
	public static ulong generateStringHash(string identifier) {
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}

	// POST CUSTOM INSPECTOR

	public bool _hideUntilNarrativeTrigger() {
		return isHiddenByNarrativeTrigger;
	}

	// field arrays
	public bool validate_ArraySize(CraftingRecipeItemInput[] array) {
		// Lengths up to MAX_CRAFTING_ITEM_COUNT are accepted.
		if (array.Length > MAX_CRAFTING_ITEM_COUNT) {
			return false;
		}
		return true;
	}

	public bool validate_ElementalArraySize(CraftingRecipeElementalInput[] array) {
		if (array.Length > MAX_CRAFTING_ITEM_COUNT) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// True when at least one elemental output is configured.
	/// </summary>
	public bool _anyElementalOutputs() => outputElemental_data.Length != 0;

	public bool isResearched() {
		// Debug mode reports every recipe as researched.
		if (GameRoot.IsDebugMode) return true;
		if (relatedResearchTemplate == null) return true;
		// relatedResearchTemplate is only used for learned/hidden, so no need to check runningIdx.
		return relatedResearchTemplate.isResearched(-1);
	}

	/// <summary>
	/// Read-only summary text produced by _onValueChanged_IO.
	/// </summary>
	[TextArea(20, 25), DoNotLocalize] public string _infoBox = "";
	/// <summary>
	/// Builds the summary from the serialized data arrays instead of the resolved ones, so it works
	/// before onLoad has run; three blocks are written, for speed factors 1, 1.5 and 2.
	/// </summary>
	public void _onValueChanged_IO() {
		string s = "";
		s += addForSpeed(this, 1);
		s += addForSpeed(this, 1.5f);
		s += addForSpeed(this, 2);
		_infoBox = s;

		string addForSpeed(CraftingRecipe cr, float speedModifier) {
			string s = $"===[SPEED {speedModifier}]==============\n[INPUT]\n";
			// This is crafts per minute; timeMs is clamped to at least 1 to avoid dividing by
			// zero. timeMs 4000 at speed 2 gives 60 / 2 = 30.
			var itemsPerMin = 60.0f / (Mathf.Max(1, cr.timeMs) / speedModifier / 1000.0f);
			// Fixed-point copy of the craft rate so element amounts can be multiplied with
			// fpm_mul_r.
			var itemsPerMin_fpm = (long)(itemsPerMin * 10000.0f);

			foreach (var input in cr.input_data)
				s += $"{input.amount * itemsPerMin}/m {input.identifier}\n";
			foreach (var input in cr.inputElemental_data)
				s += $"{FixedPointMath.fpm_mul_r(input.amount_str.toFPM(), itemsPerMin_fpm).toFPM(0)}/m {input.identifier}\n";
			
			s += $"[OUTPUT]\n";
			foreach (var output in cr.output_data)
				s += $"{output.amount * itemsPerMin}/m {output.identifier}\n";
			foreach (var output in cr.outputElemental_data)
				s += $"{FixedPointMath.fpm_mul_r(output.amount_str.toFPM(), itemsPerMin_fpm).toFPM(0)}/m {output.identifier}\n";
			return s;
		}
	}
}
