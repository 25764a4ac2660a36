using System;
using UnityEngine;
using RENMETIX;

[CreateAssetMenu(fileName = "NewSkyPlatformUpgradeTemplate", menuName = "FOUNDRY/SkyPlatformUpgradeTemplate")]
public class SkyPlatformUpgradeTemplate : FoundryTemplate {
	public const string idHash_prefix = "sput_";
	[Localize("SkyPlatformUpgradeTemplate")]
	public string name;
	[Multiline, Localize("SkyPlatformUpgradeTemplate")]
	public string description;
	public int sortOrderASC = 0; //in Order of acquirement
	public SkyPlatformUpgradeTemplateFlags flags;
	public bool isEndless = false;
	public uint powerRequirement_mw = 0;
	public uint powerIncrease_mw = 0;
	public uint constructionDroneIncrease = 0;

	#region generated on load. Do not edit in Inspector
	[NonSerialized]
	public SkyPlatformCategoryTemplate relatedCategoryTemplate = null;
	[DoNotLocalize]
	public string category_identifier = "";
	[DoNotLocalize]
	public string icon_identifier = "";
	[NonSerialized]
	public Sprite icon = null;
	[DoNotLocalize]
	public string narrativeTrigger = "";
	public string[] requirements_array = new string[0];
		[NonSerialized]
		public SkyPlatformUpgradeTemplate[] requirements = new SkyPlatformUpgradeTemplate[0];
	public string[] research_requirements_array = new string[0];
		[NonSerialized]
		public ResearchTemplate[] research_requirements = new ResearchTemplate[0];
	public UpgradeCostData[] cost_array = new UpgradeCostData[0];
	[Serializable] public class UpgradeCostData {
		public uint amount;
		[NonSerialized]
		public ItemTemplate itemTemplate = null;
		[DoNotLocalize]
		public string identifier = "";
	}
	public PrefabVizObject[] prefabVizObjects = new PrefabVizObject[0];
	[Serializable] public class PrefabVizObject {
		public int amountCompleteRequired;
		public int prefabPriority;
		public GameObject stationPrefab;
		public Vector3 stationPrefab_offset = Vector3.zero;
		public Vector3 stationPrefab_orientation = Vector3.zero;
		[NonSerialized]
		public UInt64 prefabIdentifierHash = 0;
		[DoNotLocalize]
		public string prefabIdentifier = "";
	}
	#endregion



	public void onLoad() {
		if(this.icon_identifier != "" && !ResourceDB.validateIconIdentifier(this.icon_identifier)) { Debug.LogWarning("Invalid icon identifier at " + typeof(SkyPlatformUpgradeTemplate).Name + " \"" + this.name + "\", icon: " + this.icon_identifier); }
		this.icon = ResourceDB.getIcon(this.icon_identifier);
		this.relatedCategoryTemplate = ItemTemplateManager.getSkyPlatformCategoryTemplate(this.category_identifier);
		if(relatedCategoryTemplate == null) { Debug.LogError(typeof(SkyPlatformUpgradeTemplate).Name + ": invalid category:" + this.category_identifier); }
		relatedCategoryTemplate.list_templatesSorted.Add(this);

		if(this.cost_array.Length <= 0) { Debug.LogError(typeof(SkyPlatformUpgradeTemplate).Name +": costs cannot be empty:" + identifier); }

		foreach(var pviz in prefabVizObjects) { pviz.prefabIdentifierHash = GameRoot.generateStringHash64(pviz.prefabIdentifier); }
		PoMgr._loadLocalization(this);
	}

	public void onLoadPostprocess() {
		{
			int idx = 0;
			requirements = new SkyPlatformUpgradeTemplate[requirements_array.Length];
			foreach(var rx in requirements_array) {
				var upgradeTemplate = ItemTemplateManager.getSkyPlatformUpgradeTemplate(rx);
				if(upgradeTemplate == null) { Debug.LogError(typeof(SkyPlatformUpgradeTemplate).Name + ": invalid requirement:" + rx); }
				requirements[idx] = upgradeTemplate;
				idx++;
			}
		}
		foreach(var cx in cost_array) {
			cx.itemTemplate = ItemTemplateManager.getItemTemplate(cx.identifier);
			if(cx.itemTemplate == null) { Debug.LogError(typeof(SkyPlatformUpgradeTemplate).Name + ": invalid cost: " + cx.identifier); }
		}
		{
			int idx = 0;
			research_requirements = new ResearchTemplate[research_requirements_array.Length];
			foreach(var rx in research_requirements_array) {
				var researchTemplate = ItemTemplateManager.getResearchTemplateById(rx);
				if(researchTemplate == null) { Debug.LogError(typeof(SkyPlatformUpgradeTemplate).Name + ": invalid research requirement:" + rx); }
				research_requirements[idx] = researchTemplate;
				idx++;
			}
		}
	}

	#region static and helper
	public static UInt64 generateStringHash(string identifier){
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
	public bool _isPowerIncrease() {
		return this.flags.HasFlagNonAlloc(SkyPlatformUpgradeTemplateFlags.POWER_INCREASE);
	}
	public bool _isDroneIncrease() {
		return this.flags.HasFlagNonAlloc(SkyPlatformUpgradeTemplateFlags.CONSTRUCTION_DRONE_INCREASE);
	}
	#endregion
	[Flags]
	public enum SkyPlatformUpgradeTemplateFlags : uint {
		UNLOCKS_SALES_SYSTEM = 1 << 0,
		POWER_INCREASE = 1 << 1,
		CONSTRUCTION_DRONE_INCREASE = 1 << 2,
		STORAGE_LEVEL_INCREASE = 1 << 3
	}
}
