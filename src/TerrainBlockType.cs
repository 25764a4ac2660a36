using System;
using UnityEngine;
using RENMETIX;

/// <summary>
/// One terrain block kind: look, mining, ore spawning and yields. onLoad builds materials and
/// checks heights; onLoadPostprocess resolves item identifiers to templates.
/// </summary>
[CreateAssetMenu(fileName = "NewTerrainBlockType", menuName = "FOUNDRY/TerrainBlockType")]
public class TerrainBlockType : FoundryTemplate {
	public const string idHash_prefix = "tbt_";
	[Localize("Terrain Block Type")]
	public string name;
	public TerrainTypeFlags flags;
	public Color shatterColor;
	public Color scanColor;
	public float movementSpeedModifier = 1f;
	public float miningTimeInSec = 1f; // Mining specification. Time in seconds that it takes to mine down this terrain block type at 1x of the player's mining abilities. Higher values mean slower mining, lower values mean faster mining.
	public bool destructible;
	
	public Color mapColor = Color.magenta;
	public bool hasTrim = true;
	public bool useTextureTiling = true;
	public bool useLayerNoise = true;
	[DoNotLocalize]
	public string yieldItemOnDig;
	public int requiredMiningHardnessLevel;
	public MovementSoundPack movementSoundPack;
	public DecorFlags decorFlags;
	public GameObject voxelMeshCorner;
	public bool geologicalScanner_showOnScan;
	public bool unlockedForOreScannerByDefault;
	//Ore-specific
	[DoNotLocalize]
	public string ore_yield_id;
	public int maxHeight;
	public int minHeight;
	[DoNotLocalize]
	public string yieldVarietyPercent_str = "";
	public uint oreSpawn_chancePerChunk_ground; // chance per chunk to spawn at least 1 tile of this ore (underground)
	public uint oreSpawn_chancePerChunk_surface; // chance per chunk to spawn at least 1 tile of this ore (on surface)
	public OreSpawnFlags oreSpawnFlags;
	public WorldDecorSpawnInfo[] surfaceOre_worldDecor = new WorldDecorSpawnInfo[0];
	//ore-vein specific
	public Vector3Int minSize;
	public Vector3Int maxSize;
	public int sizeRng;
	public int averageYield;
	public int depthIncreasePerTile;
	public FixedOrePatchData[] fixedOrePatchDataArray = new FixedOrePatchData[0];//Optional, you can place static ore vein core instances by hardcoding them in a mod like prefabs.
	//RMD-specific, instead of digging terrain away, you pick up (by clicking or driving over)
	[DoNotLocalize]
	public string rmd_miningYield = "";
	public int rmd_ticksPerItem;
	public int rmd_totalYield;

	//Ore-vein mineable
	[DoNotLocalize]
	public string oreVeinMineable_yieldItem_identifier;
	public int oreVeinMineable_averageYield = 0;
	public int oreVeinMineable_yieldVariety = 0;
	//Textures
	public Texture2D texture_abledo;
	[Tooltip("Blend smoothness along with the height map affects how this material blends with other terrain materials.")]
	public float blendSmoothness = 0.5f; // Blend smoothness (default 0.5) along with the height map affects how this material blends with other terrain materials.
	public Texture2D texture_metalHeightSmoothHeight;
	public bool hasSideTextures;
	public Texture2D texture_side_abledo;
	public Texture2D texture_side_metalSmoothHeight;
	public Texture2D texture_side_mask;
	public Texture2D texture_side_mask_metalSmoothHeight;
	public bool hasBottomTextures;
	public Texture2D texture_bottom_abledo;
	public Texture2D texture_bottom_metalSmoothHeight;

	//These guys are filled and generated on game-load at TerrainBlockType.onLoad.
	[NonSerialized] public Int64 yieldVarietyPercent_fpm = 0;
	[NonSerialized] public ItemTemplate yieldItemOnDig_template = null;
	[NonSerialized] public Material miningMaterialThirdPerson;
	[NonSerialized] public Material miningMaterialFirstPerson;
	[NonSerialized] public MaterialPropertyBlock mpb_shatterCube;
	[NonSerialized] public ItemTemplate rmd_miningYieldTemplate = null;
	[NonSerialized] public HashId scanUnlockId;

	public void onLoad() {
		// The percent text becomes a fixed-point value once, at load.
		this.yieldVarietyPercent_fpm = this.yieldVarietyPercent_str.toFPM();
		// One property block per type, holding shatterColor under the shared color shader
		// property.
		mpb_shatterCube = new MaterialPropertyBlock();
		mpb_shatterCube.SetColor(GlobalStaticCache.s_ShaderProperty_Color, this.shatterColor);

		//even light mining needs mining materials. Mining reveals hidden underlying layers. Otherwise we'd be wasting resources...
		this.miningMaterialThirdPerson = new Material(Shader.Find("Standard")); //3rd person mining is an incremental shatter of the cube itself. The outside cube is regenerated during mining frenzy.
		this.miningMaterialThirdPerson.SetFloat("_Smoothness", 0f);
		miningMaterialThirdPerson.SetTexture("_MainTex", this.texture_abledo);
		this.miningMaterialFirstPerson = new Material(ResourceDB.resourceLinker.firstPersonDepthShader); //1st person mining is a blob, showing all underlying layers at the same time
		this.miningMaterialFirstPerson.SetFloat("_Smoothness", 0f);
		miningMaterialFirstPerson.SetTexture("_MainTex", this.texture_abledo);

		if(rmd_miningYieldTemplate != null && rmd_ticksPerItem <= 0) {
			this.rmd_ticksPerItem = 1800; //30seconds, for a yield of 50 would take 25 minutes in total
			Debug.Log(typeof(TerrainBlockType).Name+".onLoad: rmd_miningTime_sec invalid, set to 30seconds.");
		}
		if(rmd_miningYieldTemplate != null && rmd_totalYield <= 0) {
			this.rmd_totalYield = 10; //10x 1800t (30 seconds) = 300 seconds = 5 minutes
			Debug.Log(typeof(TerrainBlockType).Name+".onLoad("+identifier+"): rmd_totalYield invalid, set to 10.");
		}
		// The scan unlock key comes from the template identifier, so renaming the identifier
		// changes the key.
		scanUnlockId = new HashId(this.identifier);

		// An ore needs maxHeight at least minHeight + 1. For example, min 10 and max 10 logs an
		// error, but loading goes on.
		if(_isOre() && (this.maxHeight - this.minHeight) < 1) {
			Debug.LogError("Terrain Block Type: invalid min/max height values! Identifier: " + this.identifier);
		}

		PoMgr._loadLocalization(this);
	}

	public void onLoadPostprocess() {
		// An empty yieldItemOnDig means no dig yield, and the template stays null.
		if(yieldItemOnDig != "") {
			yieldItemOnDig_template = ItemTemplateManager.getItemTemplate(ItemTemplate.generateStringHash(yieldItemOnDig));
			if(yieldItemOnDig_template == null) {Debug.LogError("TerrainBlockType (" + this.identifier + "): yieldItemOnDig invalid (" + this.yieldItemOnDig + ")");}
		}
		// Only Ore-flagged types resolve ore_yield_id. If that fails, it only logs and
		// ore_yield_template stays null.
		if(_isOre()) {
			this.ore_yield_template = ItemTemplateManager.getItemTemplate(ItemTemplate.generateStringHash(ore_yield_id));
			if(this.ore_yield_template == null) {Debug.LogError("TerrainBlockType ("+ this.identifier +"): ore_yield_id invalid (" + this.ore_yield_id + ")");}
		}
		if(_isOreVeinMineable()) {
			this.oreVeinMineable_yieldItem_template = ItemTemplateManager.getItemTemplate(ItemTemplate.generateStringHash(this.oreVeinMineable_yieldItem_identifier));
			if(this.oreVeinMineable_yieldItem_template == null) {Debug.LogError("TerrainBlockType ("+ this.identifier +"): oreVeinMineable_yieldItem_identifier invalid (" + this.oreVeinMineable_yieldItem_identifier + ")");}
			// A destructible ore vein mineable is only reported; destructible is not changed.
			if(this.destructible) {Debug.LogError("TerrainBlockType ("+ this.identifier +"): destructible is true, but this is not supported for ore vein mineables.");}
		}
		
		//RMD-specific, instead of digging terrain away, you pick up (by clicking or driving over)
		if(rmd_miningYield != "") {
			this.rmd_miningYieldTemplate = ItemTemplateManager.getItemTemplate(ItemTemplate.generateStringHash(rmd_miningYield));
			// An unresolved RMD yield leaves rmd_miningYieldTemplate null and keeps the tick and
			// total values from the asset.
			if(this.rmd_miningYieldTemplate == null) {Debug.LogWarning("TerrainBlockType ("+ this.identifier +"): rmd_miningYield invalid, " + this.rmd_miningYield); return;}
		} else {
			// With no RMD yield set, the asset's tick and total values are always replaced by
			// these defaults.
			this.rmd_ticksPerItem = 90; //1.5 seconds, for a yield of 50 would take 75 seconds in total
			this.rmd_totalYield = 50; //50 items per rough mineral deposit
		}
	}

	#region wave 4
	/// <summary>
	/// Bit flags that may be combined. Each helper below tests a single bit.
	/// </summary>
	[Flags]
	public enum TerrainTypeFlags : Int32 {
		Ore = 1 << 0,
		Reservoir = 1 << 1,
		OreVeinMineable = 1 << 2, // Mineable ore vein, which is mineable with a mining rig. Still has a rendered appearance and instanced cores.
		OreVeinExterior = 1 << 3, // Ore vein exterior, which is not mineable, and has no special rendered appearance.
		OreVeinCore = 1 << 4, // Ore vein core, which is not mineable, and has no special rendered appearance.
	}
	[Flags]
	public enum DecorFlags : Int32 { //this is not to be confused with the maplegend-entries of the same scope.
		Organic = 1 << 0, // Organic decor, grass, bushes, trees, etc.
		Anorganic = 1 << 1, // Anorganic decor, rocks, etc.
		Ore = 1 << 2 // Ore decor, mining veins, etc.
	}
	[Flags]
	public enum OreSpawnFlags : Int32 {
		Ground = 1 << 0, // Ore spawning on the ground. 
		Surface = 1 << 1, //Ore spawning on the surface (breaks surface and looks like a hill)
		StartLocation = 1 << 2 //Start location; has no effect on random-ore spawning
	}
	#endregion

	#region static and helper
	public static UInt64 generateStringHash(string identifier){
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
	private bool _isOre() { return this.flags.HasFlagNonAlloc(TerrainTypeFlags.Ore); }
	private bool _isOreVeinMineable() { return this.flags.HasFlagNonAlloc(TerrainTypeFlags.OreVeinMineable); }
	private bool _isOreVeinCore() { return this.flags.HasFlagNonAlloc(TerrainTypeFlags.OreVeinCore); }
	/// <summary>
	/// A start location ore needs both the Ore type flag and the StartLocation spawn flag.
	/// </summary>
	private bool _isStartLocationOre() { return (this.flags.HasFlagNonAlloc(TerrainTypeFlags.Ore) && this.oreSpawnFlags.HasFlagNonAlloc(OreSpawnFlags.StartLocation)); }
	private bool _hasSideTextures() { return hasSideTextures; }
	private bool _hasBottomTextures() { return hasBottomTextures; }
	private bool _isDestructible() { return this.destructible; }
	/// <summary>
	/// Both settings are percentages, and 100 leaves the values unchanged. Frequency divides the
	/// spawn chances, so it must be above zero. Richness multiplies the yields. Example: chance 40
	/// at frequency 200 gives 20. averageYield 80 at richness 150 gives 120. Casts truncate, so
	/// chance 50 at frequency 300 gives 16.
	/// </summary>
	public void onSessionSettingsApply(Int64 frequencySetting, Int64 richnessSetting) {
		if(this.flags.HasFlagNonAlloc(TerrainTypeFlags.Ore)) {
			this.oreSpawn_chancePerChunk_ground_withModifier = (uint)((float)this.oreSpawn_chancePerChunk_ground / ((float)frequencySetting / 100f));
			this.oreSpawn_chancePerChunk_surface_withModifier = (uint)((float)this.oreSpawn_chancePerChunk_surface / ((float)frequencySetting / 100f));
			this.averageYield_withModifier = (int)((float)this.averageYield * ((float)richnessSetting / 100f));
			this.depthIncreasePerTile_withModifier = (int)((float)this.depthIncreasePerTile * ((float)richnessSetting / 100f));
		}
		// Ore and OreVeinMineable are checked separately, so a type with both flags gets both sets
		// of modified values.
		if(this.flags.HasFlagNonAlloc(TerrainTypeFlags.OreVeinMineable)) {
			this.oreVeinMineable_averageYield_withModifier = (int)((float)this.oreVeinMineable_averageYield * ((float)richnessSetting / 100f));
			this.oreVeinMineable_yieldVariety_withModifier = (int)((float)this.oreVeinMineable_yieldVariety * ((float)richnessSetting / 100f));
		}
	}
	#endregion

	#region Generated on Load
	/// <summary>
	/// These are filled by onSessionSettingsApply, not by onLoad. Types without the matching flag
	/// keep 0.
	/// </summary>
	[NonSerialized] public UInt32 oreSpawn_chancePerChunk_ground_withModifier;
	[NonSerialized] public UInt32 oreSpawn_chancePerChunk_surface_withModifier;
	[NonSerialized] public int averageYield_withModifier;
	[NonSerialized] public int depthIncreasePerTile_withModifier;
	[NonSerialized] public int oreVeinMineable_averageYield_withModifier;
	[NonSerialized] public int oreVeinMineable_yieldVariety_withModifier;
	[NonSerialized] public ResearchTemplate researchTemplateToUnlock = null;
	[NonSerialized] public ItemTemplate ore_yield_template = null;
	[NonSerialized] public BuildableObjectTemplate parentBOT = null;
	/// <summary>
	/// A byte limits each texture array index to 0–255.
	/// </summary>
	[NonSerialized] public byte txArrayIdx_default;
	[NonSerialized] public byte txArrayIdx_default_msh;
	[NonSerialized] public byte txArrayIdx_side;
	[NonSerialized] public byte txArrayIdx_side_msh;
	[NonSerialized] public byte txArrayIdx_sideEdgeMask;
	[NonSerialized] public byte txArrayIdx_sideEdgeMask_msh;
	[NonSerialized] public byte txArrayIdx_bottom;
	[NonSerialized] public byte txArrayIdx_bottom_msh;
	[NonSerialized] public ItemTemplate oreVeinMineable_yieldItem_template = null;
	#endregion

	/// <summary>
	/// A fixed ore patch given as a start and end chunk on X and Z.
	/// </summary>
	[Serializable] public struct FixedOrePatchData {
		public int ore_startChunkX;
		public int ore_startChunkZ;
		public int ore_endChunkX;
		public int ore_endChunkZ;
		public int ore_startLocationYModifier;//Used for start location ores. The higher, the deeper the ore patch will be.
		public int ore_miningHardnessSpawnLayer;//0=always, 1=only after miningHardness1 is reached, etc...
	}
}
