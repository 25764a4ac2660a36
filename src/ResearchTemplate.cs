/*
 * Defines a research node: the items it costs and how many, its icon, flag-driven effects such as
 * map scanning or speed bonuses, an optional entitlement, and the templates it unlocks. Loading
 * runs in two passes. First, onLoad resets the runtime lists, builds the input cost table and
 * resolves references that depend on flags. Then onLoadPostprocess resolves dependencies and
 * unlock lists by hashed identifier and links the unlocked templates back to this research. onLoad
 * must run first, because onLoadPostprocess adds to lists that onLoad creates. The _is helpers
 * each check one flag and decide which optional fields get read.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewResearchTemplate", menuName = "FOUNDRY/ResearchTemplate")]
public class ResearchTemplate : FoundryTemplate
{
	/// <summary>
	/// Flags combine as bits. For example, 0x1 | 0x4 = 0x5 makes one research scan ores and raise
	/// inventory size. If ENDLESS_RESEARCH and MANUAL_ENDLESS_RESEARCH are both set,
	/// onLoadPostprocess logs an error.
	/// </summary>
	[Flags]
	public enum ResearchTemplateFlags
	{
		MAP_SCANNER_ORE = 0x1,
		MAP_SCANNER_RESERVOIR = 0x2,
		INVENTORY_SIZE = 0x4,
		ENDLESS_RESEARCH = 0x8,
		MINING_DRILL_SPEED = 0x10,
		CHARACTER_CRAFTING_SPEED = 0x20,
		UNLOCKS_JETPACK = 0x40,
		MINING_HARDNESS = 0x80,
		HIDE_IN_NON_DEMO_BUILD = 0x100,
		JETPACK_SPEED = 0x200,
		MANUAL_ENDLESS_RESEARCH = 0x400
	}

	[Serializable]
	public struct ResearchTemplateItemInput
	{
		[DoNotLocalize]
		public string identifier;

		public int amount;
	}

	[DoNotLocalize]
	public const string idHash_prefix = "rt_";

	[Localize("Research Template Name", "originalName")]
	public string name;

	[DoNotLocalize]
	public string icon_identifier;

	public ResearchTemplateFlags flags;

	public bool isInternal;

	[Multiline]
	[Localize("Research Template Description")]
	public string description;

	[DoNotLocalize]
	public string researchContext;

	[DoNotLocalize]
	public string entitlementIdentifier = "";

	[Multiline]
	[Localize("Research Template Custom Unlock Condition")]
	public string internalResearchUnlockDescription = "";

	/// <summary>
	/// Serialized cost list. onLoad turns it into the input dictionary, keyed by item id.
	/// </summary>
	public ResearchTemplateItemInput[] input_data;

	[DoNotLocalize]
	public string mapScanner_ore_identifier;

	[DoNotLocalize]
	public string mapScanner_reservoir_identifier;

	public int inventorySize_additionalInventorySlots;

	public int endlessResearch_amountOfManualEndlessResearches;

	[DoNotLocalize]
	public string manualEndlessResearchTemplate_str = "";

	public uint secondsPerScienceItem = 30u;

	/// <summary>
	/// The dependency, blast furnace mode and assembly line lists are hashed with each type's
	/// generateStringHash, which adds the type's prefix. For example, a dependency "basics" is
	/// looked up by the hash of "rt_basics".
	/// </summary>
	public List<string> list_researchDependencies_str = new List<string>();

	public List<string> list_craftingUnlocks_str = new List<string>();

	public List<string> list_blastFurnaceModes_str = new List<string>();

	public List<string> list_alots_str = new List<string>();

	public List<string> list_oreScannerUnlocks_str = new List<string>();

	/// <summary>
	/// Read only when the matching flag is set. onLoad converts each string with toFPM into the
	/// _fpm field below.
	/// </summary>
	[DoNotLocalize]
	public string characterCraftingSpeed_additionalDecrementPercentage_str;

	[DoNotLocalize]
	public string miningDrillSpeed_miningTimeMultiplier_str;

	public int miningHardness_unlockedLevel;

	[DoNotLocalize]
	public string jetpackSpeed_speedIncreasmentPercent_str;

	[NonSerialized]
	public Sprite icon;

	[NonSerialized]
	public List<ResearchTemplate> list_researchDependencies;

	[NonSerialized]
	public Dictionary<ulong, int> input;

	[NonSerialized]
	public List<CraftingRecipe> list_craftingUnlocks;

	[NonSerialized]
	public List<BlastFurnaceModeTemplate> list_blastFurnaceModeUnlocks;

	[NonSerialized]
	public List<AssemblyLineObjectTemplate> list_alotUnlocks;

	[NonSerialized]
	public List<TerrainBlockType> list_oreScannerTbtUnlocks;

	/// <summary>
	/// -1 means no input item has been counted yet. onLoad resets it to -1 before it scans the
	/// inputs.
	/// </summary>
	[NonSerialized]
	public int highestSciencePackSortingOrder = -1;

	[NonSerialized]
	public TerrainBlockType mapScanner_oreTemplate;

	[NonSerialized]
	public ReservoirTemplate mapScanner_reservoirTemplate;

	[NonSerialized]
	public BuildableObjectTemplate buildingToUnlockTemplate;

	[NonSerialized]
	public ResearchTemplate manualEndlessResearchTemplate;

	[NonSerialized]
	public List<InfoDatabaseTemplate> list_infoDbUnlocks = new List<InfoDatabaseTemplate>();

	[NonSerialized]
	public long characterCraftingSpeed_additionalDecrementPercentage_fpm;

	[NonSerialized]
	public long miningDrillSpeed_miningTimeMultiplier_fpm;

	[NonSerialized]
	public long jetpackSpeed_speedIncreasmentPercent_fpm;

	[NonSerialized]
	public int researchTreeSortKey = -1;

	[NonSerialized]
	public Entitlement relatedEntitlement;

	[NonSerialized]
	[DoNotLocalize]
	public string originalName;

	public void onLoad()
	{
		// An empty icon_identifier skips validation, and an invalid one only logs a warning.
		// getIcon is called in both cases.
		if (icon_identifier != "" && !ResourceDB.validateIconIdentifier(icon_identifier))
		{
			Debug.LogWarning("Invalid icon identifier at researchTemplate \"" + name + "\", icon: " + icon_identifier);
		}
		icon = ResourceDB.getIcon(icon_identifier);
		// These lists are created again on every onLoad, so a repeated load starts from empty
		// lists before onLoadPostprocess adds to them.
		list_researchDependencies = new List<ResearchTemplate>();
		list_blastFurnaceModeUnlocks = new List<BlastFurnaceModeTemplate>();
		list_alotUnlocks = new List<AssemblyLineObjectTemplate>();
		list_oreScannerTbtUnlocks = new List<TerrainBlockType>();
		list_craftingUnlocks = new List<CraftingRecipe>();
		buildingToUnlockTemplate = null;
		highestSciencePackSortingOrder = -1;
		input = new Dictionary<ulong, int>();
		// Builds the cost table and tracks the highest science pack sorting order. Inputs with
		// orders 2, 5 and 3 leave 5, and no inputs leave -1.
		for (int i = 0; i < input_data.Length; i++)
		{
			ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(input_data[i].identifier);
			if (itemTemplate == null)
			{
				Debug.LogError("Research template error (" + name + "), input(" + i + "): " + input_data[i].identifier);
			}
			// Dictionary.Add throws on a repeated key, so listing the same item twice in
			// input_data stops the load with an exception.
			input.Add(itemTemplate.id, input_data[i].amount);
			if (itemTemplate.sciencePack_researchFrameSortingOrder > highestSciencePackSortingOrder)
			{
				highestSciencePackSortingOrder = itemTemplate.sciencePack_researchFrameSortingOrder;
			}
		}
		// Links both ways: the scanned terrain block or reservoir records this research as the one
		// that unlocks it.
		if (_isMapScannerOre())
		{
			mapScanner_oreTemplate = ItemTemplateManager.getTerrainBlockTemplate(TerrainBlockType.generateStringHash(mapScanner_ore_identifier));
			if (mapScanner_oreTemplate == null)
			{
				Debug.LogError("ResearchTemplate.onLoad: invalid map scanner (ore) template: " + mapScanner_ore_identifier);
			}
			mapScanner_oreTemplate.researchTemplateToUnlock = this;
		}
		if (_isMapScannerReservoir())
		{
			mapScanner_reservoirTemplate = ItemTemplateManager.getReservoirTemplate(ReservoirTemplate.generateStringHash(mapScanner_reservoir_identifier));
			if (mapScanner_reservoirTemplate == null)
			{
				Debug.LogError("ResearchTemplate.onLoad: invalid map scanner (reservoir) template: " + mapScanner_reservoir_identifier);
			}
			mapScanner_reservoirTemplate.researchTemplateToUnlock = this;
		}
		// Each speed string is parsed only if its flag is set. If the flag is not set, its _fpm
		// field is left unchanged.
		if (_isCharacterCraftingSpeed())
		{
			characterCraftingSpeed_additionalDecrementPercentage_fpm = characterCraftingSpeed_additionalDecrementPercentage_str.toFPM();
		}
		if (_isMiningDrillSpeed())
		{
			miningDrillSpeed_miningTimeMultiplier_fpm = miningDrillSpeed_miningTimeMultiplier_str.toFPM();
		}
		if (_isJetpackSpeed())
		{
			jetpackSpeed_speedIncreasmentPercent_fpm = jetpackSpeed_speedIncreasmentPercent_str.toFPM();
		}
		// An empty entitlementIdentifier means relatedEntitlement is not looked up.
		// isLockedByMissingEntitlement then reports false while it is null.
		if (entitlementIdentifier != "")
		{
			relatedEntitlement = EntitlementManager.getEntitlement(entitlementIdentifier);
			if ((UnityEngine.Object)relatedEntitlement == (UnityEngine.Object)null)
			{
				Debug.LogError((object)("Invalid entitlement identifier in SkinTemplate: " + entitlementIdentifier));
			}
		}
		PoMgr._loadLocalization(this);
	}

	public void onLoadPostprocess()
	{
		// Unknown dependencies are logged and skipped, so this list can end up shorter than
		// list_researchDependencies_str.
		foreach (string item in list_researchDependencies_str)
		{
			ResearchTemplate researchTemplateById = ItemTemplateManager.getResearchTemplateById(generateStringHash(item));
			if (researchTemplateById == null)
			{
				Debug.LogError("ResearchTemplate.onLoadPostProcess: Dependency \"" + item + "\" does not exist and will be skipped. Related research template: " + identifier);
			}
			else
			{
				list_researchDependencies.Add(researchTemplateById);
			}
		}
		foreach (string item2 in list_blastFurnaceModes_str)
		{
			BlastFurnaceModeTemplate blastFurnaceModeTemplate = ItemTemplateManager.getBlastFurnaceModeTemplate(BlastFurnaceModeTemplate.generateStringHash(item2));
			if (blastFurnaceModeTemplate == null)
			{
				Debug.LogError("ResearchTemplate.onLoadPostProcess: blastFurnaceModeTemplate \"" + item2 + "\" does not exist and will be skipped. Related research template: " + identifier);
				continue;
			}
			// Each blast furnace mode or assembly line template that is found gets linked back to
			// this research before it joins the unlock list.
			blastFurnaceModeTemplate.crosslinkWithResearchTemplate(this);
			list_blastFurnaceModeUnlocks.Add(blastFurnaceModeTemplate);
		}
		foreach (string item3 in list_alots_str)
		{
			AssemblyLineObjectTemplate assemblyLineObjectTemplate = ItemTemplateManager.getAssemblyLineObjectTemplate(AssemblyLineObjectTemplate.generateStringHash(item3));
			if (assemblyLineObjectTemplate == null)
			{
				Debug.LogError("ResearchTemplate.onLoadPostProcess: alot \"" + item3 + "\" does not exist and will be skipped. Related research template: " + identifier);
				continue;
			}
			assemblyLineObjectTemplate.crosslinkWithResearchTemplate(this);
			list_alotUnlocks.Add(assemblyLineObjectTemplate);
		}
		foreach (string item4 in list_oreScannerUnlocks_str)
		{
			// Ore scanner unlocks are looked up by their raw string, not by a prefixed hash like
			// the lists above.
			TerrainBlockType terrainBlockTemplate = ItemTemplateManager.getTerrainBlockTemplate(item4);
			if (terrainBlockTemplate == null)
			{
				Debug.LogError("ResearchTemplate.onLoadPostProcess: tbt (ore scanner unlock) \"" + item4 + "\" does not exist and will be skipped. Related research template: " + identifier);
			}
			else
			{
				list_oreScannerTbtUnlocks.Add(terrainBlockTemplate);
			}
		}
		// A manual endless research points at another research by identifier. If ENDLESS_RESEARCH
		// is also set, an error is logged, but the lookup still runs.
		if (_isManualEndlessResearch())
		{
			if (_isEndlessResearch())
			{
				Debug.LogError("Research (" + identifier + ") is both endless and manual endless research unlock - not allowed!");
			}
			manualEndlessResearchTemplate = ItemTemplateManager.getResearchTemplateById(generateStringHash(manualEndlessResearchTemplate_str));
			if (manualEndlessResearchTemplate == null)
			{
				Debug.LogError("ResearchTemplate.onLoadPostProcess: manualEndlessResearchTemplate is unknown: " + manualEndlessResearchTemplate_str + " @ " + identifier);
			}
		}
	}

	public static ulong generateStringHash(string identifier)
	{
		return GameRoot.generateStringHash64("rt_" + identifier);
	}

	/// <summary>
	/// Passes the question to ResearchSystem, handing over the default -1 unchanged.
	/// </summary>
	public bool isResearched(int endlessResearchLevel = -1)
	{
		return ResearchSystem.isFinished(this, endlessResearchLevel);
	}

	/// <summary>
	/// Returns false when no entitlement is linked. Otherwise it returns true while the entitlement
	/// reports that it is not unlocked.
	/// </summary>
	public bool isLockedByMissingEntitlement()
	{
		// Compared as UnityEngine.Object, so Unity's overloaded equality decides whether it counts
		// as null.
		if ((UnityEngine.Object)relatedEntitlement == (UnityEngine.Object)null)
		{
			return false;
		}
		return !relatedEntitlement.IsUnlocked();
	}

	/// <summary>
	/// Each of these helpers passes one ResearchTemplateFlags value to HasFlagNonAlloc on flags.
	/// </summary>
	private bool _isMapScannerOre()
	{
		return flags.HasFlagNonAlloc(ResearchTemplateFlags.MAP_SCANNER_ORE);
	}

	private bool _isMapScannerReservoir()
	{
		return flags.HasFlagNonAlloc(ResearchTemplateFlags.MAP_SCANNER_RESERVOIR);
	}

	private bool _isInventorySize()
	{
		return flags.HasFlagNonAlloc(ResearchTemplateFlags.INVENTORY_SIZE);
	}

	public bool _isEndlessResearch()
	{
		return flags.HasFlagNonAlloc(ResearchTemplateFlags.ENDLESS_RESEARCH);
	}

	public bool _isMiningDrillSpeed()
	{
		return flags.HasFlagNonAlloc(ResearchTemplateFlags.MINING_DRILL_SPEED);
	}

	public bool _isManualEndlessResearch()
	{
		return flags.HasFlagNonAlloc(ResearchTemplateFlags.MANUAL_ENDLESS_RESEARCH);
	}

	private bool _isCharacterCraftingSpeed()
	{
		return flags.HasFlagNonAlloc(ResearchTemplateFlags.CHARACTER_CRAFTING_SPEED);
	}

	private bool _isMiningHardness()
	{
		return flags.HasFlagNonAlloc(ResearchTemplateFlags.MINING_HARDNESS);
	}

	private bool _isJetpackSpeed()
	{
		return flags.HasFlagNonAlloc(ResearchTemplateFlags.JETPACK_SPEED);
	}
}
