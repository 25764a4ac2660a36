/*
 * Describes one kind of placeable object as an editor-created asset: its footprint, simulation
 * mode, drag and snap behaviour, power, fluid, walkway and module data, plus a long run of
 * settings whose prefix names the object kind they serve. Strings and identifiers typed into the
 * inspector become runtime values in two passes. onLoad builds the prefab copies, parses numeric
 * strings with toFPM into long fields, registers drone prefabs and resolves the references it
 * needs. onLoadPostprocess then links other buildable object templates, terrain blocks, crafting
 * tags and element templates, and checks that a parent item template was attached. Both passes
 * mostly report bad asset data through Debug log calls and carry on with the next check;
 * NonSerialized fields hold only their derived results, and generateStringHash gives the prefixed
 * 64-bit id behind every buildable object id stored here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RENMETIX;
using C3.Profiling;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// The attribute adds an entry to the editor's create-asset menu, so instances of this class exist
/// as asset files. Serialized fields are filled from those files; NonSerialized fields start at
/// their initializers and are filled only by onLoad and onLoadPostprocess.
/// </summary>
[CreateAssetMenu(fileName = "NewBuildableObjectTemplate", menuName = "FOUNDRY/Buildable Object Template")]
public class BuildableObjectTemplate : FoundryTemplate
{
	[Serializable]
	public class DataCableVariant
	{
		public Mesh mesh;

		public Material material;

		public Quaternion rotation = Quaternion.identity;

		public Vector3 scale = Vector3.one;
	}

	[Serializable]
	public class TrainLoadingStationCompatibleTrackTemplate
	{
		[DoNotLocalize]
		public string ttt_identifier;

		/// <summary>
		/// Filled in onLoad by looking up ttt_identifier through
		/// ItemTemplateManager.getTrainTrackTemplate; it is not stored in the asset.
		/// </summary>
		[NonSerialized]
		public TrainTrackTemplate trackTemplate;

		/// <summary>
		/// One list per Y orientation, numbered 0 to 3 in the field names; each holds integer
		/// orientation-variant numbers for that orientation.
		/// </summary>
		public List<int> list_supportedOrientationVariantsByOrientationY0 = new List<int>();

		public List<int> list_supportedOrientationVariantsByOrientationY1 = new List<int>();

		public List<int> list_supportedOrientationVariantsByOrientationY2 = new List<int>();

		public List<int> list_supportedOrientationVariantsByOrientationY3 = new List<int>();
	}

	public enum AL_ProducerMachineType
	{
		Producer,
		Painter
	}

	[Serializable]
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	public struct AdditionalAABB3D
	{
		[FieldOffset(0)]
		public v3i size;

		[FieldOffset(12)]
		public v3i localOffset;
	}

	/// <summary>
	/// Stored in one signed byte. None is -1, so the real categories count up from 0.
	/// </summary>
	public enum AnalyticsTrackerId : sbyte
	{
		None = -1,
		DecorativeObject,
		TerrainBlock,
		BuildingBlock,
		WorldDecor,
		Infrastructure
	}

	/// <summary>
	/// GENERIC is -1, so POWER_CONSUMER is 0 and the rest follow in order. onLoad checks draw
	/// priority only for POWER_SOURCE.
	/// </summary>
	public enum BuildableObjectPowerSubType
	{
		GENERIC = -1,
		POWER_CONSUMER,
		POWER_SOURCE,
		TRANSFORMER,
		BATTERY
	}

	/// <summary>
	/// Members take implicit values from their position starting at 0, and the type field stores
	/// that integer in the asset. Inserting a member anywhere but the end would shift every later
	/// value and change the type saved in existing assets.
	/// </summary>
	public enum BuildableObjectType
	{
		DroneMiner,
		Producer,
		Loader,
		Storage,
		Conveyor,
		BuildingPart,
		Turbine,
		Battery,
		Generic,
		ShippingPad,
		PipeIntake,
		PipeOutput,
		Pipe,
		WorldDecorMineAble,
		SolarPanel,
		PipeLoader,
		Tank,
		PowerPole,
		Transformer,
		Light,
		LvgGenerator,
		ConveyorBalancer,
		ResearchLab,
		Pumpjack,
		BurnerGenerator,
		GenericSuperBuilding,
		TerrainBlock,
		Dynamite,
		MinecartDepot,
		MinecartTracks,
		FreightElevator,
		Door,
		ElevatorStation,
		ManagedGenericEntity,
		GeologicalScanner,
		BlastFurnace,
		ModularEntityModule,
		Walkway,
		Sign,
		ResourceConverter,
		ComponentBasedEntity,
		ConstructionDronePort,
		TrainLoadingStation,
		AL_Start,
		AL_Rail,
		AL_Producer,
		AL_EndConsumer,
		AL_Splitter,
		AL_Merger,
		BaseStation,
		Pump,
		AutoMiner,
		ResearchEntity,
		Escalator,
		AutoProducer,
		OreVeinMiner,
		FrackingTower,
		ModularFluidTank,
		Boiler,
		DroneTransport,
		Dissolver,
		RadioTower,
		ConstructionWarehouse,
		Greenhouse,
		TransportDronePort,
		SalesItemWarehouse,
		SalesCurrencyWarehouse,
		BuddyKennel,
		GenericModularBuilding,
		EmergencyBeacon,
		ScanningEntity,
		DataCable,
		DataProcessingEntity,
		DataSourceEntity,
		DataCompareEntity,
		DataMemoryEntity,
		NPP_Reactor,
		NPP_SteamGenerator
	}

	public enum CustomSnapMode
	{
		None,
		FreightElevator,
		MinecartTracks,
		Loaders,
		MinecartDepot,
		ModularBuildings,
		Walkways,
		VoxelCubes,
		Escalators,
		AssemblyLines
	}

	[Serializable]
	public struct DataSystemConnection
	{
		public Vector3Int localOffset;

		public PipeConnectorFlags connectorFlag;
	}

	/// <summary>
	/// Byte-sized axis choice used by the line and plane drag fields further down.
	/// </summary>
	public enum DragAxis : byte
	{
		X,
		Y,
		Z
	}

	public enum DragBuildType
	{
		None,
		XZ_Line,
		XZ_WallAndFloor,
		XZ_Slope,
		XYZ_Pipes,
		OrientationSlope,
		Y_Line,
		Line,
		Plane,
		DataCables
	}

	[Serializable]
	public struct DragMode
	{
		[Localize("Drag Mode")]
		public string name;

		public bool isDefault;
	}

	[Serializable]
	public struct FluidBoxData
	{
		public float capacity_l;

		public FluidBoxConnectionData[] connectors;

		[Serializable]
		public struct FluidBoxConnectionData
		{
			[DoNotLocalize]
			public string groupIdentifier;

			public Vector3Int localOffset;

			public PipeConnectorFlags connectorFlag;
		}
	}

	public enum FoundationConnectorType
	{
		xPos,
		xNeg,
		yPos,
		yNeg,
		zPos,
		zNeg
	}

	[Serializable]
	public struct GreenhouseInput
	{
		public bool isElemental;

		[DoNotLocalize]
		public string identifier;

		public uint amount;

		[NonSerialized]
		public ItemTemplate itemTemplate;

		[NonSerialized]
		public ElementTemplate elementTemplate;
	}

	[Serializable]
	public struct IOFluidBoxData
	{
		public enum IOFBTransferSpeedType : byte
		{
			AlwaysMax,
			CustomCB
		}

		public enum IOFBType : byte
		{
			Generic,
			FuelMgrInput,
			FuelMgrOutput
		}

		[Serializable]
		public struct IOFluidBoxConnectionData
		{
			[DoNotLocalize]
			public string groupIdentifier;

			public Vector3Int localOffset_origin;

			public Vector3Int localOffset_target;
		}

		public IOFBType type;

		public IOFBTransferSpeedType transferSpeedType;

		public bool isInput;

		public float capacity_l;

		public float transferRatePerSecond_l;

		[DoNotLocalize]
		public string fixedElementTemplateIdentifier;

		[NonSerialized]
		public ElementTemplate fixedElementTemplate;

		public IOFluidBoxConnectionData[] connectors;
	}

	[Serializable]
	public struct InteractionPointData
	{
		public v3i offset;

		public float rotationY;

		public v3i transitionOffset;

		public uint transitionTimerSeconds;
	}

	[Serializable]
	public struct IntraBuildingWalkwayData
	{
		[Serializable]
		public enum IntraBuildingWalkwayType
		{
			Platform,
			Stairs
		}

		/// <summary>
		/// Bit flags that can be combined, e.g. LocalXPos | LocalZNeg = 9, one bit per horizontal
		/// side.
		/// </summary>
		[Flags]
		public enum IntraBuildingWalkwayConnectionOverride
		{
			LocalXPos = 1,
			LocalXNeg = 2,
			LocalZPos = 4,
			LocalZNeg = 8
		}

		public IntraBuildingWalkwayType type;

		public v3i pos;

		public BuildingManager.BuildOrientation orientation;

		public IntraBuildingWalkwayConnectionOverride overrideFlags;
	}

	[Serializable]
	public struct ItemBufferUIRow
	{
		[Serializable]
		public struct ItemBufferUISlot
		{
			public enum ItemBufferUISlotType : byte
			{
				Generic,
				FuelMgr_Fuel,
				FuelMgr_Residual
			}

			public enum ItemBufferUIFlavorType : byte
			{
				None,
				Fuel,
				Residual,
				Input,
				Output
			}

			[Localize("Manage Inventory Frame > Slot Description")]
			public string description;

			public ItemBufferUISlotType type;

			public ItemBufferUIFlavorType flavorType;
		}

		[Localize("Manage Inventory Frame > Row Description")]
		public string header;

		public ItemBufferUISlot[] slots;
	}

	/// <summary>
	/// Explicit layout: localOffset at byte 0, intensity and type as single bytes at 13 and 14
	/// counting from 1, i.e. offsets 12 and 13, with Size forcing the struct to 16 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	[Serializable]
	public struct LightEmitter
	{
		[FieldOffset(0)]
		public v3i localOffset;

		[FieldOffset(12)]
		public byte lightIntensity;

		[FieldOffset(13)]
		public byte lightType;
	}

	[Serializable]
	public struct ModularBuildingConnectionNode
	{
		public ModularBuildingConnectionNodeData[] nodeData;

		public Vector3 attachmentPointPreviewPosition;
	}

	[Serializable]
	public struct ModularBuildingConnectionNodeData
	{
		[DoNotLocalize]
		public string bot_identifier;

		public OffsetAndOrientationData positionData;

		[HideInInspector]
		public ulong botId;
	}

	[Serializable]
	public struct ModularBuildingConveyorConnectionData
	{
		public Vector3Int conveyorPosition;

		public Vector3Int localConnectionPoint;

		public bool isInput;
	}

	[Serializable]
	public struct ModularBuildingModuleLimit
	{
		[DoNotLocalize]
		public string bot_identifier;

		public int minAmount;

		public int maxAmount;

		[HideInInspector]
		public ulong botId;

		[HideInInspector]
		public BuildableObjectTemplate bot;
	}

	public enum ModularBuildingType : byte
	{
		None,
		Base,
		Module
	}

	[Serializable]
	public struct ModularEntityItemCosts
	{
		[DoNotLocalize]
		public string itemTemplateIdentifier;

		public uint itemCost;

		[DoNotSerialize]
		[HideInInspector]
		public ItemTemplate itemTemplate;
	}

	[Serializable]
	public struct NppReactorInput
	{
		[DoNotLocalize]
		public string elementalTemplate_identifier;

		public uint consumptionPerTick;
	}

	[Serializable]
	public struct OffsetAndOrientationData
	{
		public Vector3Int offset;

		public BuildingManager.BuildOrientation orientation;
	}

	/// <summary>
	/// Six direction bits that combine, e.g. xPos | zNeg = 0x21 allows connections on both faces.
	/// </summary>
	[Flags]
	public enum PipeConnectorFlags
	{
		xPos = 1,
		xNeg = 2,
		yPos = 4,
		yNeg = 8,
		zPos = 0x10,
		zNeg = 0x20
	}

	/// <summary>
	/// Flags type, but onLoad logs an error unless poleGridType is zero or exactly one of these
	/// five values. poleGridConnectionMatrix uses the same type and is not checked that way.
	/// </summary>
	[Flags]
	public enum PoleGridTypes
	{
		PowerPole = 1,
		Transformer = 2,
		GenericPowerSource = 4,
		Battery = 8,
		GenericPowerConsumer = 0x10
	}

	public enum PowerComponentType
	{
		NONE,
		LEGACY,
		PCM
	}

	public enum ProducerRecipeType
	{
		Tags,
		Fixed
	}

	[Serializable]
	public struct ResourceConverterModuleSpeedBonus
	{
		[DoNotLocalize]
		public string bot_identifier;

		[HideInInspector]
		public BuildableObjectTemplate bot;

		[DoNotLocalize]
		public string speedBonus;

		[HideInInspector]
		public long speedBonus_fpm;

		public int numberOfIgnoredModules;
	}

	[Flags]
	public enum SimulationSleepFlags : byte
	{
		Enabled = 1,
		HasFoundation = 2,
		PerEntityState = 4,
		DataSystem = 8
	}

	public enum SimulationType
	{
		NoSimulation,
		Lockstep_AlwaysOn,
		Lockstep_Sleep
	}

	[Serializable]
	public struct SuperBuildingLevel
	{
		public SuperBuildingRequirement[] requirements;

		public GameObject prefab;

		public int constructionTimeSec;
	}

	[Serializable]
	public struct SuperBuildingRequirement
	{
		[DoNotLocalize]
		public string identifier;

		public uint amount;

		[HideInInspector]
		public ItemTemplate itemTemplate;
	}

	[Serializable]
	public struct WorldDecorMiningYield
	{
		[DoNotLocalize]
		public string it_identifier;

		public uint amount;

		[NonSerialized]
		public ItemTemplate itemTemplate;
	}

	[Serializable]
	public struct WorldDecorSpecialDrop
	{
		[DoNotLocalize]
		public string it_identifier;

		[NonSerialized]
		public ItemTemplate itemTemplate;

		public uint amount;

		[DoNotLocalize]
		public string dropChancePercentage_str;

		[NonSerialized]
		public long dropChancePercentage_fpm;
	}

	public static readonly uint MAX_ANALYTICS_COUNTER_CATEGORIES = 16u;

	public BuildableObjectType type;

	/// <summary>
	/// FormerlySerializedAs lets assets saved under the old field name still load into this one.
	/// When true, onLoad runs validateTerrainTileCollidersOnLoad on the warmed-up prefab.
	/// </summary>
	[FormerlySerializedAs("compareTerrainTileColliderWithSize")]
	public bool validateTerrainTileColliders = true;

	[DoNotLocalize]
	public const string idHash_prefix = "bot_";

	public SimulationType simulationType;

	public SimulationSleepFlags simulationSleepFlags;

	
	public bool simTypeSleep_initial;

	public bool isSuperBuilding;

	/// <summary>
	/// Cell extent of the main body. getOverallSize, the collider check and the drone miner nav
	/// area all start from it.
	/// </summary>
	public Vector3Int size;

	/// <summary>
	/// The only prefab stored in the asset; prefab and placeholderPrefab are both instantiated from
	/// it in onLoad.
	/// </summary>
	public GameObject prefabOnDisk;

	[NonSerialized]
	public GameObject prefab;

	[NonSerialized]
	public GameObject placeholderPrefab;

	public DragBuildType dragBuildType;

	
	public float dragModeOrientationSlope_planeAngle = 45f;

	
	/// <summary>
	/// Default rotation is 45 degrees about X, matching the 45-degree default of
	/// dragModeOrientationSlope_planeAngle.
	/// </summary>
	public Quaternion dragModeOrientationSlope_planeAngleQuaternion = Quaternion.Euler(45f, 0.0f, 0.0f);

	
	public int dragModeOrientationSlope_yOffsetPerInstance = 1;

	
	public bool dragModeOrientationSlope_allowSideways = true;

	
	public int dragModeOrientationSlope_yOrientationModifier;

	
	public DragAxis dragModeLine_dragAxis;

	
	public float dragModeLine_dragPlaneMultipler = 1f;

	
	public float dragModeLine_nonUnlockedYCorrection;

	
	public DragAxis dragModePlane_dragAxis01;

	
	public DragAxis dragModePlane_dragAxis02 = DragAxis.Y;

	
	/// <summary>
	/// Starts as an empty array, so code that iterates the modes finds none rather than null when
	/// an asset lists no modes.
	/// </summary>
	public DragMode[] dragModes = new DragMode[0];

	public CustomSnapMode customSnapMode;

	public bool skipForRunningIdxGeneration;

	public float demolitionTimeSec = 1f;

	public bool canBeDestroyedByDynamite = true;

	[DoNotLocalize]
	public string conversionGroup_str = "";

	
	public AudioClip audioClip_customBuildSound;

	
	public bool hasNameOverride;

	public bool isVisibleOnMap = true;

	public byte mapColorPriority = 50;

	[Localize("Alternative Name")]
	public string nameOverride = "";

	
	public bool canBeCopiedByTablet = true;

	public Color defaultObjectColor = Color.white;

	public AnalyticsTrackerId analyticsTrackerId = AnalyticsTrackerId.None;

	/// <summary>
	/// onLoad logs an error when an energy grid connection is set without this flag, and later
	/// clears hasEnergyGridConnection when this is false.
	/// </summary>
	public bool hasToBeOnFoundation = true;

	public int loaderLevel;

	public bool disableLoaders;

	[NonSerialized]
	public bool hasPipeLoaderSupport;

	
	public bool floorShouldOutlineBuilding = true;

	public FoundationConnectorType foundationConnection = FoundationConnectorType.yNeg;

	public v3i[] blockedLoaderPositions = new v3i[0];

	public bool rotationAllowed = true;

	public bool canBeRotatedAroundXAxis;

	/// <summary>
	/// Extra boxes beyond size. getOverallSize folds them into one bounding box, and the collider
	/// check expects one tile collider per box size.
	/// </summary>
	public AdditionalAABB3D[] additionalAABBs_input;

	
	/// <summary>
	/// Only read when isModularBuilding is true; Base and Module take different branches in
	/// onLoadPostprocess.
	/// </summary>
	public ModularBuildingType modularBuildingType = ModularBuildingType.Module;

	[Localize("Module Name")]
	public string modularBuildingModule_descriptionName = "";

	
	public uint modularBuildingModule_amountItemCost = 1u;

	[DoNotLocalize]
	public string modularBuildingModule_unlockedByResearchTemplateIdentifier = "";

	
	public Vector3Int modularBuildingLocalSearchAnchor = Vector3Int.zero;

	public ModularEntityItemCosts[] modularBuildingItemCost = new ModularEntityItemCosts[0];

	public ModularEntityItemCosts[] modularBuildingRubble = new ModularEntityItemCosts[0];

	public bool isModularBuilding;

	
	public ModularBuildingConnectionNode[] modularBuildingConnectionNodes;

	
	public ModularBuildingModuleLimit[] modularBuildingLimits;

	public bool modularBuilding_forceRequirePCM;

	public bool modularBuilding_hasNoEnabledState;

	/// <summary>
	/// With PCM, onLoad allows only one power source among energy grid, pole grid and the two fuel
	/// managers. onLoadPostprocess logs an error when a modular base uses PCM.
	/// </summary>
	public PowerComponentType powerComponentType;

	public BuildableObjectPowerSubType powerSubType;

	
	/// <summary>
	/// onLoad requires 0 to 8 inclusive for POWER_SOURCE templates that have an energy grid or pole
	/// grid connection.
	/// </summary>
	public int powerProducer_drawPriority;

	[DoNotLocalize]
	public string energyConsumptionKW_str = "";

	public bool spp_showToggleButton = true;

	public bool spp_showPowerButton = true;

	public bool spp_disablePowerCheck;

	
	public bool spp_disableGridCheck;

	
	public ScreenPanelProfile_Native.SPP_GridCheckType spp_gridCheckType;

	public bool hasEnergyGridConnection;

	
	public bool hasPoleGridConnection;

	
	/// <summary>
	/// Defaults to 5, so a Transformer asset must lower it to 1 or less or onLoad logs an error.
	/// </summary>
	public int poleGrid_maxConnections = 5;

	
	public int poleGrid_connectionRange;

	
	public Vector3Int poleGrid_connectorOffset;

	public int poleGrid_reservedConnections;

	
	public PoleGridTypes poleGridType;

	
	public PoleGridTypes poleGridConnectionMatrix;

	public bool hasFuelManagerSolid;

	public bool hasFuelManagerElemental;

	[DoNotLocalize]
	public string fme_lockedElementTemplateIdentifier = "";

	
	public ElementTemplate.ElementTemplateFuelFlags fme_fuelFlags;

	
	public bool hasLightSource;

	public LightEmitter[] lightEmitters = new LightEmitter[0];

	public ItemBufferUIRow[] itemBufferSlotMap = new ItemBufferUIRow[0];

	public bool spawnFlyingDebrisWhenExploding;

	public GameObject debrisWithExplosionForcePrefab;

	public bool hasRailings;

	
	public WalkwayMeshEntry walkway_mesh_noRailings;

	public WalkwayMeshEntry walkway_mesh_xPos;

	public WalkwayMeshEntry walkway_mesh_xNeg;

	public WalkwayMeshEntry walkway_mesh_zPos;

	public WalkwayMeshEntry walkway_mesh_zNeg;

	public WalkwayMeshEntry walkway_mesh_xPos_xNeg;

	public WalkwayMeshEntry walkway_mesh_z_Pos_zNeg;

	public WalkwayMeshEntry walkway_mesh_xPos_zPos;

	public WalkwayMeshEntry walkway_mesh_xPos_zNeg;

	public WalkwayMeshEntry walkway_mesh_xNeg_zPos;

	public WalkwayMeshEntry walkway_mesh_xNeg_zNeg;

	public WalkwayMeshEntry walkway_mesh_xPos_zNeg_xNeg;

	public WalkwayMeshEntry walkway_mesh_zPos_xPos_zNeg;

	public WalkwayMeshEntry walkway_mesh_xPos_zPos_xNeg;

	public WalkwayMeshEntry walkway_mesh_zPos_xNeg_zNeg;

	public WalkwayMeshEntry walkway_mesh_allRailings;

	public bool hasIntraBuildingWalkways;

	public IntraBuildingWalkwayData[] intraBuildingWalkwayData = new IntraBuildingWalkwayData[0];

	public bool hasAdjacentWalkwayOverrides;

	public IntraBuildingWalkwayData[] adjacentWalkwayOverridesPos = new IntraBuildingWalkwayData[0];

	
	[FormerlySerializedAs("modularBuildingHasConveyorConnectionManager")]
	public bool hasConveyorConnectionManager;

	[FormerlySerializedAs("modularBuildingConveyorConnectionData")]
	public ModularBuildingConveyorConnectionData[] ccm_connectionData = new ModularBuildingConveyorConnectionData[0];

	
	public bool hasStrutManager;

	public AdditionalAABB3D[] sm_strutPillars = new AdditionalAABB3D[0];

	[DoNotLocalize]
	public string sm_strutPillarBotIdentifier = "";

	
	public bool hasDataSystemManager;

	public DataSystemConnection[] dsm_connections = new DataSystemConnection[0];

	public bool hasFluidBoxManager;

	
	/// <summary>
	/// Consulted only together with the fluid box manager; fbm_ioFluidBoxes also decides
	/// fme_hasResidualSupport in onLoad.
	/// </summary>
	public bool fbm_sendUpdateEventsForRegularFluidBoxes;

	public FluidBoxData[] fbm_fluidBoxes = new FluidBoxData[0];

	public IOFluidBoxData[] fbm_ioFluidBoxes = new IOFluidBoxData[0];

	public int droneMiner_oreSearchRadius;

	public int droneMiner_itemCapacityPerDrone;

	/// <summary>
	/// onLoad clamps values above 8 down to 8 with a warning.
	/// </summary>
	public int droneMiner_droneCount;

	public Vector3Int droneMiner_dockPositionInside;

	public Vector3Int droneMiner_dockPositionOutside;

	public AudioClip droneMiner_audioClip_droneHover;

	public AudioClip droneMiner_audioClip_droneMining;

	[DoNotLocalize]
	public string droneMiner_miningSpeed_str = "";

	[DoNotLocalize]
	public string droneMiner_droneCharge_str = "";

	public List<Vector3Int> droneMiner_list_localBlocksAllowedToBeTraversed = new List<Vector3Int>();

	public GameObject droneMiner_dronePrefab;

	public float dissolver_elementalConsumptionPerSecond;

	[DoNotLocalize]
	public string dissolver_solidsPerSecond_str = "";

	public bool dissolver_isElemental;

	public bool droneTransport_isStartStation;

	public float droneTransport_travelSpeed_mPerSec;

	public float droneTransport_rotationSpeedDegreePerSec;

	[DoNotLocalize]
	public string droneTransport_energyConsumptionPerSecondFlightTime_kj_str = "";

	[DoNotLocalize]
	public string droneTransport_energyRechargeRatePerSecond_kj_str = "";

	public GameObject droneTransport_dronePrefab;

	public float droneTransport_droneYOffset;

	public byte droneTransport_type;

	public int loader_ticksPerAction;

	
	public Vector3Int loader_localBeltOffset = Vector3Int.zero;

	
	[DoNotLocalize]
	public string loader_idlePowerConsumption_kjPerS_str = "";

	public Mesh loader_meshDefault;

	public Mesh loader_meshParallel;

	public Mesh loader_meshStraight;

	public Material loader_material_default_impostor;

	public Material loader_material_default_impostor_orange;

	public GameObject loader_prefabOutputDummy;

	public GameObject loader_prefabAutoDummy;

	public bool loader_isFilter;

	[DoNotLocalize]
	public string pipeLoader_maxThroughputPerTickInLiter_str = "";

	public List<string> pipeLoader_allowedPipeGroupIdentifiers = new List<string>();

	public v3i pipeLoader_fluidBoxPositionOrigin_localOffset;

	public v3i pipeLoader_fluidBoxPositionTarget_localOffset;

	
	[DoNotLocalize]
	public string pipeLoader_idlePowerConsumption_kjPerS_str = "";

	public v3i pipeLoader_buildingPosition_localOffset;

	public uint storage_slotSize;

	public ProducerRecipeType producerRecipeType;

	public AudioClip producer_audioClip_active;

	[DoNotLocalize]
	public string producer_recipeType_fixed;

	public string[] producer_recipeType_tags;

	[DoNotLocalize]
	public string producer_recipeTimeModifier_str = "";

	public AudioClip autoProducer_audioClip_active;

	[DoNotLocalize]
	public string autoProducer_recipeTimeModifier_str = "";

	[DoNotLocalize]
	public string autoProducer_recipeType_tag = "";

	[FormerlySerializedAs("audioClip_customItemFinishSound")]
	public AudioClip producer_audioClip_customItemFinishSound;

	public bool conveyor_isSlope;

	public Material conveyor_material;

	public Material conveyor_material_inv;

	[DoNotLocalize]
	public string conveyor_slopePartner_str = "";

	
	/// <summary>
	/// Defaults to one slot per tick.
	/// </summary>
	public int conveyor_speed_slotsPerTick = 1;
	
	[DoNotLocalize]
	public string battery_capacityKJ_str = "";

	[DoNotLocalize]
	public string shippingPad_requiredChargeKJ_str = "";

	[DoNotLocalize]
	public string shippingPad_chargePerSecondKJ_str = "";

	
	[DoNotLocalize]
	public string transformer_transmissionRate_kjPerS_str = "";

	public AudioClip transformer_audioClip_active;

	[FormerlySerializedAs("biomassBurner_audioClip_active")]
	public AudioClip lvgGenerator_audioClip_active;

	[FormerlySerializedAs("biomassBurner_transmissionRate_kjPerS_str")]
	[DoNotLocalize]
	public string lvgGenerator_transmissionRate_kjPerS_str = "";

	[FormerlySerializedAs("biomassBurner_source_str")]
	[DoNotLocalize]
	public string lvgGenerator_lockedItemTemplate_identifier = "";

	[DoNotLocalize]
	public string lvgGenerator_efficiency_str = "";

	
	public Texture2D buildingPart_texture_albedo;

	public bool buildingPart_hasSideTextures;

	public Texture2D buildingPart_texture_side_albedo;

	public bool buildingPart_hasBottomTextures;

	public Texture2D buildingPart_texture_bottom_albedo;

	
	[DoNotLocalize]
	public string solarPanel_outputMax_str = "";

	[DoNotLocalize]
	public string solarPanel_outputMin_str = "";

	public GameObject voxelMeshCorner;

	public WorldDecorMiningYield[] worldDecor_miningYield = new WorldDecorMiningYield[0];

	public float worldDecor_miningTimeSec = 2f;

	public GameObject worldDecor_despawnPrefab;

	public Material worldDecor_drillMaterial;

	public WorldDecorSpecialDrop[] worldDecor_specialDrops = new WorldDecorSpecialDrop[0];

	public AudioClip worldDecor_audioClip_afterHarvesting;

	public bool worldDecor_isDebris;

	
	public bool worldDecor_canGrow;

	public Color worldDecor_scratchColor = Color.white;

	public int worldDecor_growTimeSec = 1800;

	public float worldDecor_growStartScale = 0.1f;

	[DoNotLocalize]
	public string worldDecor_plantSeedIdentifier = "";

	[DoNotLocalize]
	public string[] worldDecor_allowedGrowableTerrainBlocks = new string[0];

	/// <summary>
	/// Filled in onLoadPostprocess for growable world decor, same length and order as
	/// worldDecor_allowedGrowableTerrainBlocks; a slot stays null when its terrain block lookup
	/// fails.
	/// </summary>
	[NonSerialized]
	public TerrainBlockType[] worldDecor_allowedGrowableTerrainBlocks_templates = new TerrainBlockType[0];

	/// <summary>
	/// Holds the name of each terrain block template resolved above, without duplicates. It is only
	/// filled for growable world decor, and getallowedGrowableTerrainBlockNamesHashSet hands out
	/// this same instance.
	/// </summary>
	[NonSerialized]
	private HashSet<string> hs_allowedGrowableTerrainBlockNames = new HashSet<string>();

	public int shippingPad_inventorySlotCount;

	public int shippingPad_timeInSpaceSec;

	public bool pipe_hasVisualUpdate;

	public uint pipe_visualUpdateFluidBoxTemplateIdx;

	public bool solarPanel_rotatingPart;

	public bool superBuilding_refundOnDemolish;

	/// <summary>
	/// Each level's requirements are resolved to item templates in onLoad when isSuperBuilding is
	/// true.
	/// </summary>
	public BuildableObjectTemplate.SuperBuildingLevel[] superBuilding_levels;

	public int superBuilding_loaderIndicator_rotY;

	/// <summary>
	/// Each entry is resolved to a research template in onLoad, and that research gets this
	/// template as its buildingToUnlockTemplate.
	/// </summary>
	public string[] superBuilding_researchUnlocks_str = new string[0];

	[NonSerialized]
	public ResearchTemplate[] superBuilding_researchUnlocks = new ResearchTemplate[0];

	public Vector3Int[] superBuilding_allowedLoaderPositions = new Vector3Int[0];

	[DoNotLocalize]
	public string researchLab_sciencePack_str = "";

	/// <summary>
	/// Parallel to researchEntity_scienceItemsVisibilityResearch by index; onLoad logs an error
	/// when the two lengths differ.
	/// </summary>
	public string[] researchEntity_scienceItems = new string[0];

	public string[] researchEntity_scienceItemsVisibilityResearch = new string[0];

	[DoNotLocalize]
	public string researchEntity_powerDemand_kjPerSecond_data = "";

	public Vector3Int pumpjack_drillOffset;

	public int pumpjack_maxDrillDepth;

	[DoNotLocalize]
	public string pumpjack_amountPerSec_str = "";

	public AudioClip pumpjack_audioClip_active;

	[DoNotLocalize]
	public string burnerGenerator_powerGenertaionRate_kjPerS_str = "";

	[DoNotLocalize]
	public string burnerGenerator_efficiency_str = "";

	public Mesh mesh_powerPole;

	public Material material_powerPolePreview;

	[DoNotLocalize]
	public string terrainBlock_tbtIdentifier;

	public Vector3Int minecartDepot_connectionPoint;

	public BuildingManager.BuildOrientation minecartDepot_connectionSearchDirection;

	public uint minecartDepot_miningInventorySlots;

	public GameObject minecartDepot_railMinerPrefab;

	/// <summary>
	/// A value of 0 is replaced by 10 in onLoad, with an error logged.
	/// </summary>
	public uint minecartDepot_cartInterval_sec;

	[DoNotLocalize]
	public string minecartDepot_autobuildTrackTemplate_str = "";

	/// <summary>
	/// onLoad requires this to be a multiple of 4 for MinecartTracks; e.g. 12 passes while 10 logs
	/// an error.
	/// </summary>
	public int minecartTracks_slotLength;

	/// <summary>
	/// Created with length 2, and onLoad requires exactly two entries here and in the
	/// search-direction array for MinecartTracks templates.
	/// </summary>
	public Vector3Int[] minecartTracks_connectionPoints = new Vector3Int[2];

	public BuildingManager.BuildOrientation[] minecartTracks_connectionSearchDirection = new BuildingManager.BuildOrientation[2];

	public GameObject freightElevator_middlePartGOH1;

	public GameObject freightElevator_middlePartGOH2;

	public int freightContainer_speedPerTick;

	public long freightElevator_tierID;

	[DoNotLocalize]
	public string elevatorStation_structureBOT_str = "";

	public GameObject elevatorStation_cabinPrefab;

	public AudioClip elevatorStation_audioClip_cabinMoving;

	public AudioClip elevatorStation_audioClip_doorsOpening;

	public AudioClip elevatorStation_audioClip_doorsClosing;

	public AudioClip elevatorStation_audioClip_bell;

	public GameObject elevatorStation_closeOffGO_top;

	public GameObject elevatorStation_closeOffGO_bottom;

	
	public float door_secondsToOpen = 1f;

	public AudioClip door_audioClip_openClose_trigger;

	public AudioClip door_audioClip_openClose_loop;

	public AudioClip geologicalScanner_audioClip_active;

	[DoNotLocalize]
	public string blastFurnace_speedModifier = "";

	[DoNotLocalize]
	public string blastFurnace_outputMultiplier = "";

	[DoNotLocalize]
	public string blastFurnace_optimalRunningTemp = "";

	[DoNotLocalize]
	public string blastFurnace_minRunningTemp = "";

	[DoNotLocalize]
	public string blastFurnace_hotAirTemplateIdentifier = "";

	[DoNotLocalize]
	public string blastFurnace_towerModule_capacity = "";

	[DoNotLocalize]
	public string blastFurnace_towerModule_speedIncrease = "";

	[DoNotLocalize]
	public string blastFurnace_towerModuleBotIdentifier = "";

	[DoNotLocalize]
	public string blastFurnace_gasExhaustDrainModuleBotIdentifier = "";

	[DoNotLocalize]
	public string blastFurnace_towerModule_hotAirConsumptionPercentIncrease = "";

	[DoNotLocalize]
	public string blastFurnace_baseHotAirConsumptionPerTick = "";

	[DoNotLocalize]
	public string blastFurnace_maxHeatLossPerTick = "";

	[DoNotLocalize]
	public string blastFurnace_heatGainPerTick = "";

	[DoNotLocalize]
	public string blastFurnace_speedPercentageAtMinRunningTemp = "";

	public int blastFurnace_shutdownTimer_base_sec;

	public int blastFurnace_shutdownTimer_temp_sec;

	public bool resourceConverter_hasAdjacencyBonus;

	public byte resourceConverter_adjacencyBonusAxis;

	public AudioClip resourceConverter_audioClip_active;

	[DoNotLocalize]
	public string resourceConverter_powerConsumption_kjPerSec = "";

	/// <summary>
	/// Serialized recipe-style inputs; onLoadPostprocess converts each entry to an element template
	/// paired with its amount_str parsed by toFPM, but only when isModularBuilding is true.
	/// </summary>
	public CraftingRecipe.CraftingRecipeElementalInput[] resourceConverter_input_elemental = new CraftingRecipe.CraftingRecipeElementalInput[0];

	[NonSerialized]
	public KeyValuePair<ElementTemplate, long>[] resourceConverter_input_elemental_templates = new KeyValuePair<ElementTemplate, long>[0];

	public CraftingRecipe.CraftingRecipeElementalInput[] resourceConverter_output_elemental = new CraftingRecipe.CraftingRecipeElementalInput[0];

	[NonSerialized]
	public KeyValuePair<ElementTemplate, long>[] resourceConverter_output_elemental_templates = new KeyValuePair<ElementTemplate, long>[0];

	public ResourceConverterModuleSpeedBonus[] resourceConverter_speedBonusModules = new ResourceConverterModuleSpeedBonus[0];

	[FormerlySerializedAs("resourceConverter_speedIncreasePerAdjacentResourceConverter")]
	[DoNotLocalize]
	public string resourceConverter_powerDecreasePerAdjacentResourceConverter = "";

	public v3i frackingTower_drillOffset;

	[DoNotLocalize]
	public string frackingTower_towerModuleBOT_identifier = "";

	public uint frackingTower_maxDrillLength;

	public uint frackingTower_powerConsumptionPercentagePerOptionalTowerModule;

	public float frackingTower_fluidThroughputPerTowerPerSecond;

	public float modularFluidTank_baseFluidCapacity;

	public float modularFluidTank_fluidCapacityPerTower;

	[DoNotLocalize]
	public string modularFluidTank_towerModuleBOT_identifier = "";

	[DoNotLocalize]
	public string modularFluidTank_topModuleBOT_identifier = "";

	public int trainLoadingStation_itemType;

	public Vector3Int trainLoadingStation_trackSearchOffset01;

	public Vector3Int trainLoadingStation_trackSearchOffset02;

	public TrainLoadingStationCompatibleTrackTemplate[] trainLoadingStation_compatibleTrackTemplates = new TrainLoadingStationCompatibleTrackTemplate[0];

	/// <summary>
	/// onLoad compares this with the position point count of the first orientation variant in
	/// al_start_splineDataContainer and warns when they differ.
	/// </summary>
	public uint al_start_slotWidth;

	public uint al_start_speedInSlotsPerTick;

	public Vector3Int al_start_localOffset_outputOrigin;

	public Vector3Int al_start_localOffset_outputTarget;

	public SplineDataContainer al_start_splineDataContainer;

	[DoNotLocalize]
	public string alStart_requiredPowerPerAction_kj_str = "";

	public uint al_rail_slotWidth;

	public uint al_rail_speedInSlotsPerTick;

	public Vector3Int al_rail_localOffset_inputOrigin;

	public Vector3Int al_rail_localOffset_inputTarget;

	public Vector3Int al_rail_localOffset_outputOrigin;

	public Vector3Int al_rail_localOffset_outputTarget;

	public SplineDataContainer al_rail_splineDataContainer;

	public int al_rail_csm_outputOrientationModifier;

	public AL_ProducerMachineType al_producer_machineType;

	public uint al_producer_slotWidth_input;

	public uint al_producer_slotWidth_output;

	public uint al_producer_speedInSlotsPerTick;

	public Vector3Int al_producer_localOffset_inputOrigin;

	public Vector3Int al_producer_localOffset_inputTarget;

	public Vector3Int al_producer_localOffset_outputOrigin;

	public Vector3Int al_producer_localOffset_outputTarget;

	public SplineDataContainer al_producer_splineDataContainer_input;

	public SplineDataContainer al_producer_splineDataContainer_output;

	public uint al_endConsumer_itemCapacity;

	public uint al_endConsumer_slotWidth;

	public uint al_endConsumer_speedInSlotsPerTick;

	public Vector3Int al_endConsumer_localOffset_inputOrigin;

	public Vector3Int al_endConsumer_localOffset_inputTarget;

	public InteractionPointData[] al_endConsumer_interactionPoints = new InteractionPointData[0];

	public SplineDataContainer al_endConsumer_splineDataContainer;

	public uint al_merger_speedInSlotsPerTick;

	public uint al_merger_slotWidth_input01;

	public uint al_merger_slotWidth_input02;

	public uint al_merger_slotWidth_input03;

	public uint al_merger_slotWidth_input01_internal;

	public uint al_merger_slotWidth_input02_internal;

	public uint al_merger_slotWidth_input03_internal;

	public uint al_merger_slotWidth_output;

	public Vector3Int al_merger_localOffset_inputOrigin01;

	public Vector3Int al_merger_localOffset_inputTarget01;

	public Vector3Int al_merger_localOffset_inputOrigin02;

	public Vector3Int al_merger_localOffset_inputTarget02;

	public Vector3Int al_merger_localOffset_inputOrigin03;

	public Vector3Int al_merger_localOffset_inputTarget03;

	public Vector3Int al_merger_localOffset_outputOrigin;

	public Vector3Int al_merger_localOffset_outputTarget;

	public SplineDataContainer al_merger_splineDataContainer_input01;

	public SplineDataContainer al_merger_splineDataContainer_input02;

	public SplineDataContainer al_merger_splineDataContainer_input03;

	public SplineDataContainer al_merger_splineDataContainer_input01_internal;

	public SplineDataContainer al_merger_splineDataContainer_input02_internal;

	public SplineDataContainer al_merger_splineDataContainer_input03_internal;

	public SplineDataContainer al_merger_splineDataContainer_output;

	public uint al_splitter_speedInSlotsPerTick;

	public uint al_splitter_slotWidth_output01;

	public uint al_splitter_slotWidth_output02;

	public uint al_splitter_slotWidth_output03;

	public uint al_splitter_slotWidth_input;

	public Vector3Int al_splitter_localOffset_outputOrigin01;

	public Vector3Int al_splitter_localOffset_outputTarget01;

	public Vector3Int al_splitter_localOffset_outputOrigin02;

	public Vector3Int al_splitter_localOffset_outputTarget02;

	public Vector3Int al_splitter_localOffset_outputOrigin03;

	public Vector3Int al_splitter_localOffset_outputTarget03;

	public Vector3Int al_splitter_localOffset_inputOrigin;

	public Vector3Int al_splitter_localOffset_inputTarget;

	public SplineDataContainer al_splitter_splineDataContainer_output01;

	public SplineDataContainer al_splitter_splineDataContainer_output02;

	public SplineDataContainer al_splitter_splineDataContainer_output03;

	public SplineDataContainer al_splitter_splineDataContainer_input;

	public BuildingManager.BuildOrientation[] escalator_localForwardDirection;

	public EscalatorGO.EscalatorType escalator_type;

	public int escalator_tier;

	public v3i escalator_connectionForward_localOffset_origin;

	public v3i escalator_connectionForward_localOffset_target;

	public v3i escalator_connectionBackward_localOffset_origin;

	public v3i escalator_connectionBackward_localOffset_target;

	[DoNotLocalize]
	public string escalator_botGroup_straight = "";

	[DoNotLocalize]
	public string escalator_botGroup_slopeDown = "";

	[DoNotLocalize]
	public string escalator_botGroup_slopeUp = "";

	[DoNotLocalize]
	public string escalator_botGroup_curveLeft = "";

	[DoNotLocalize]
	public string escalator_botGroup_curveRight = "";

	public string[] baseStation_craftingRecipeIdentifier = new string[0];

	[NonSerialized]
	public CraftingRecipe[] baseStation_craftingRecipes = new CraftingRecipe[0];

	[DoNotLocalize]
	public string oreVeinMiner_ticksPerOre_str = "";

	public uint oreVeinMiner_railMinerSlotLength;

	public uint oreVeinMiner_railMinerDrillSlotPadding;

	public uint oreVeinMiner_railMinerMoveSpeedSlotsPerTick;

	public uint oreVeinMiner_minecartInventorySlotSize;

	public uint oreVeinMiner_minecartMoveSpeedSlotsPerTick;

	public uint oreVeinMiner_minecartSpawnOffset_toDepot;

	public uint oreVeinMiner_minecartSpawnOffset_toMiner;

	public uint oreVeinMiner_minecartDespawnDeadzone_toDepot;

	public uint oreVeinMiner_minecartDespawnDeadzone_toMiner;

	public float oreVeinMiner_minecartRenderingOffsetToDepot;

	public float oreVeinMiner_minecartRenderingOffsetToMiner;

	public uint oreVeinMiner_powerConsumptionBase_kjPerSec;

	public uint oreVeinMiner_powerConsumptionMining_kjPerSec;

	[DoNotLocalize]
	public string boiler_elementTemplateIdentifier_source;

	
	[DoNotLocalize]
	public string boiler_elementTemplateIdentifier_output;

	public float boiler_consumptionPerSecond;

	
	public float boiler_outputPerSecond;

	[DoNotLocalize]
	public string boiler_energyConsumption_kjPerS_str = "";

	public GameObject constructionDronePort_dronePrefab;

	public float constructionDronePort_droneYOffset;

	public float constructionDronePort_droneTravelHeight;

	public float constructionDronePort_droneTravelSpeed_mPerS;

	public float constructionDronePort_droneTravelRotation_degPerS;

	
	[DoNotLocalize]
	public string constructionDronePort_itemContributionPerSecond_str = "";

	[DoNotLocalize]
	public string constructionDronePort_energyBuffer_kj_str = "";

	[DoNotLocalize]
	public string constructionDronePort_energyConsumptionPerItem_kj_str = "";

	[DoNotLocalize]
	public string constructionDronePort_energyRechargeRate_kjPerS_str = "";

	public GameObject transportDronePort_transportDronePrefab;

	public uint transportDronePort_droneInventoryCapacity;

	public float transportDronePort_droneTravelHeight;

	public float transportDronePort_droneTravelSpeed_mPerS;

	public float transportDronePort_droneTravelRotation_degPerS;

	public v3i[] transportDronePort_dronePositions = new v3i[0];

	public uint constructionWarehouse_recyclingSpeedItemsPerSecond;

	public InteractionPointData[] constructionWarehouse_interactionPoints = new InteractionPointData[0];

	[DoNotLocalize]
	public string constructionWarehouse_powerDemandRecycling_kjPerS_str = "";

	/// <summary>
	/// Mixed item and element inputs; onLoadPostprocess partitions them by isElemental into the two
	/// NonSerialized arrays below, keeping their relative order.
	/// </summary>
	public GreenhouseInput[] greenhouse_arrayInputs;

	[NonSerialized]
	public KeyValuePair<ItemTemplate, uint>[] greenhouse_input_item_templates = new KeyValuePair<ItemTemplate, uint>[0];

	[NonSerialized]
	public KeyValuePair<ElementTemplate, uint>[] greenhouse_input_elemental_templates = new KeyValuePair<ElementTemplate, uint>[0];

	public uint greenhouse_doubleOutputPercentChance;

	public uint greenhouse_craftingTimeMs;

	public uint salesItemWarehouse_itemCapacity;

	public InteractionPointData[] salesItemWarehouse_interactionPoints = new InteractionPointData[0];

	public uint salesCurrencyWarehouse_itemCapacity;

	public InteractionPointData[] salesCurrencyWarehouse_interactionPoints = new InteractionPointData[0];

	public GameObject emergencyBeacon_dropPodPrefab;

	public GameObject emergencyBeacon_customDemolitionPrefab;

	[DoNotLocalize]
	public string emergencyBeacon_yieldItemTemplateIdentifier = "";

	[DoNotLocalize]
	public string buddyKennel_critterTemplateIdentifier = "";

	public v3i buddyKennel_critterPos_localOffset = v3i.zero;

	public uint scanningEntity_scanRange;

	public uint scanningEntity_secondsPerChunk;

	public uint scanningEntity_scanRangeAddPerModule;

	public uint scanningEntity_additionalScanSpeedPercentagePerModule;

	[DoNotLocalize]
	public string scanningEntity_speedModuleIdentifier = "";

	public uint scanningEntity_additionalPowerConsumptionPercentagePerOptionalModule;

	[DoNotLocalize]
	public string scanningEntity_distanceModuleIdentifier = "";

	public DataCableVariant[] dataCableEntity_variants = new DataCableVariant[0];

	public byte dataSourceEntity_mode;

	public byte dataSourceEntity_signalSlots = 5;

	public NppReactorInput[] nppReactor_arrayInputs;

	[NonSerialized]
	public KeyValuePair<ElementTemplate, uint>[] nppReactor_input_elemental_templates = new KeyValuePair<ElementTemplate, uint>[0];

	[DoNotLocalize]
	public string nppReactor_coolingLiquid_identifier;

	public uint nppReactor_coolingLiquidDemandPerTick;

	[DoNotLocalize]
	public string nppReactor_optionalCoolingLiquid_identifier;

	[DoNotLocalize]
	public string nppReactor_output_elementalTemplate_identifier;

	public uint nppReactor_outputPerTick;

	public uint nppReactor_targetTemperature;

	/// <summary>
	/// Has to be assigned from outside before onLoadPostprocess, which logs an error when it is
	/// still null.
	/// </summary>
	[NonSerialized]
	public ItemTemplate parentItemTemplate;

	/// <summary>
	/// Created in onLoad with the template identifier as its name.
	/// </summary>
	[NonSerialized]
	public ProfilerMarker profilerMarker;

	[NonSerialized]
	public long energyConsumptionKW_fpm;

	/// <summary>
	/// energyConsumptionKW_fpm divided by 60 with integer division, e.g. a parsed value of 6000
	/// gives 100 and anything below 60 gives 0.
	/// </summary>
	[NonSerialized]
	public long energyConsumption_kjPerTick_fpm;

	[NonSerialized]
	public CraftingRecipe producer_rt_fixed;

	/// <summary>
	/// Filled in onLoad with one hash per tag for Tags-type producers, in the same order as
	/// producer_recipeType_tags; stays empty when no tags are set.
	/// </summary>
	[NonSerialized]
	public ulong[] producer_rt_tags = new ulong[0];

	[NonSerialized]
	public long producer_recipeTimeModifier_fpm;

	[NonSerialized]
	public long autoProducer_recipeTimeModifier_fpm;

	[NonSerialized]
	public CraftingTag autoProducer_craftingTag;

	/// <summary>
	/// -1 until something assigns an index; nothing in this class changes it.
	/// </summary>
	[NonSerialized]
	public int producer_audioClipIdx_customItemFinishSound = -1;

	[NonSerialized]
	public long droneMiner_miningSpeed_fpm;

	[NonSerialized]
	public long droneMiner_droneCharge_fpm;

	[NonSerialized]
	public long loader_idlePowerConsumption_kjPerS;

	[NonSerialized]
	public long pipeLoader_maxThroughputPerTickInLiter_fpm;

	[NonSerialized]
	public long pipeLoader_idlePowerConsumption_kjPerS;

	[NonSerialized]
	public long battery_capacityKJ_fpm;

	[NonSerialized]
	public long shippingPad_requiredChargeKJ_fpm;

	[NonSerialized]
	public long shippingPad_chargePerSecondKJ_fpm;

	[NonSerialized]
	public long transformer_transmissionRate_kjPerS_fpm;

	[NonSerialized]
	public long solarPanel_outputMax_fpm;

	[NonSerialized]
	public long solarPanel_outputMin_fpm;

	[NonSerialized]
	public long lvgGenerator_transmissionRate_kjPerS_fpm;

	[NonSerialized]
	public ItemTemplate lvgGenerator_lockedItemTemplate;

	[NonSerialized]
	public long lvgGenerator_efficiency_fpm;

	[NonSerialized]
	public long burnerGenerator_efficiency_fpm;

	[NonSerialized]
	public ItemTemplate researchLab_sciencePackItemTemplate;

	[NonSerialized]
	public ResearchTemplate[] researchEntity_scienceItemsVisibilityResearchTemplates;

	[NonSerialized]
	public long researchEntity_powerDemand_kjPerSecond_fpm;

	[NonSerialized]
	public long pumpjack_amountPerSec_fpm;

	[NonSerialized]
	public long burnerGenerator_powerGenertaionRate_kjPerS_fpm;

	[NonSerialized]
	public ItemTemplate minecartDepot_autobuildTrackTemplate;

	[NonSerialized]
	public byte buildingPart_txArrayIdx_default;

	[NonSerialized]
	public byte buildingPart_txArrayIdx_side;

	[NonSerialized]
	public byte buildingPart_txArrayIdx_bottom;

	[NonSerialized]
	public BuildableObjectConversionGroup conversionGroup;

	[NonSerialized]
	public BuildableObjectTemplate conveyor_slopePartner;

	[NonSerialized]
	public TerrainBlockType terrainBlock_tbt;

	[NonSerialized]
	public BuildableObjectTemplate elevatorStation_structureBOT;

	[NonSerialized]
	public long modularBuildingPipeAllowedPipeMaxThroughputPerTickInLiter_fpm;

	[NonSerialized]
	public long blastFurnace_speedModifier_fpm;

	[NonSerialized]
	public long blastFurnace_outputMultiplier_fpm;

	[NonSerialized]
	public long blastFurnace_optimalRunningTemp_fpm;

	[NonSerialized]
	public long blastFurnace_minRunningTemp_fpm;

	[NonSerialized]
	public ElementTemplate blastFurnace_hotAirTemplate;

	[NonSerialized]
	public long blastFurnace_towerModule_capacity_fpm;

	[NonSerialized]
	public long blastFurnace_towerModule_speedIncrease_fpm;

	/// <summary>
	/// Hashed from blastFurnace_towerModuleBotIdentifier with generateStringHash in
	/// onLoadPostprocess, only for modular blast furnaces.
	/// </summary>
	[NonSerialized]
	public ulong blastFurnace_towerModuleBotId;

	[NonSerialized]
	public long blastFurnace_towerModule_hotAirConsumptionPercentIncrease_fpm;

	[NonSerialized]
	public long blastFurnace_baseHotAirConsumptionPerTick_fpm;

	[NonSerialized]
	public long blastFurnace_maxHeatLossPerTick_fpm;

	[NonSerialized]
	public long blastFurnace_heatGainPerTick_fpm;

	[NonSerialized]
	public long blastFurnace_speedPercentageAtMinRunningTemp_fpm;

	[NonSerialized]
	public ResearchTemplate modularBuildingModule_unlockedByResearchTemplate;

	[NonSerialized]
	public long resourceConverter_powerDecreasePerAdjacentResourceConverter_fpm;

	[NonSerialized]
	public long resourceConverter_powerConsumption_kjPerSec_fpm;

	[NonSerialized]
	public ulong frackingTower_towerModuleBOT_id;

	[NonSerialized]
	public long alStart_requiredPowerPerAction_kj_fpm;

	[NonSerialized]
	public ItemTemplate[] researchEntity_scienceItemTemplates;

	[NonSerialized]
	public long oreVeinMiner_ticksPerOre_fpm;

	[NonSerialized]
	public ulong modularFluidTank_towerModuleBOT_id;

	[NonSerialized]
	public ulong modularFluidTank_topModuleBOT_id;

	/// <summary>
	/// Hashed with ElementTemplate.generateStringHash, not this class's prefixed hash, so it
	/// compares against element template ids.
	/// </summary>
	[NonSerialized]
	public ulong boiler_elementTemplateId_source;

	[NonSerialized]
	public ulong boiler_elementTemplateId_output;

	[NonSerialized]
	public long boiler_energyConsumption_kjPerTick_fpm;

	[NonSerialized]
	public ElementTemplate fme_lockedTemplate;

	[NonSerialized]
	public bool fme_hasResidualSupport;

	[NonSerialized]
	public long dissolver_solidsPerSecond_fpm;

	[NonSerialized]
	public long constructionDronePort_itemContributionPerSecond_fpm;

	[NonSerialized]
	public long constructionDronePort_energyBuffer_kj_fpm;

	[NonSerialized]
	public long constructionDronePort_energyConsumptionPerItem_kj_fpm;

	[NonSerialized]
	public long constructionDronePort_energyRechargeRate_kjPerS_fpm;

	[NonSerialized]
	public long droneTransport_energyConsumptionPerSecondFlightTime_kj_fpm;

	[NonSerialized]
	public long droneTransport_energyRechargeRatePerSecond_kj_fpm;

	/// <summary>
	/// Set in onLoad from ItemTemplateManager.registerManagedGO, only for DroneTransport start
	/// stations that have a drone prefab.
	/// </summary>
	[NonSerialized]
	public int droneTransport_dronePrefabIdx;

	[NonSerialized]
	public int constructionDronePort_dronePrefabIdx;

	[NonSerialized]
	public int transportDronePort_transportDronePrefabIdx;

	[NonSerialized]
	public ulong worldDecor_plantSeedItemTemplateId;

	[NonSerialized]
	public long constructionWarehouse_powerDemandRecycling_kjPerS_fpm;

	[NonSerialized]
	public int emergencyBeacon_dropPodPrefabIdx;

	[NonSerialized]
	public DataCableConnectorLocator[] dataCableConnectorLocators = new DataCableConnectorLocator[0];

	[NonSerialized]
	public ElementTemplate nppReactor_coolingLiquidTemplate;

	[NonSerialized]
	public ElementTemplate nppReactor_optionalCoolingLiquidTemplate;

	[NonSerialized]
	public ElementTemplate nppReactor_outputLiquidTemplate;

	[NonSerialized]
	public VisualSM visualSM;

	/// <summary>
	/// These indices start at -1 and go back to -1 through resetRunningIdxValues; nothing in this
	/// class assigns other values.
	/// </summary>
	[NonSerialized]
	public int _runningTypeIdx_all = -1;

	[NonSerialized]
	public int _runningTypeIdx_energyProducer = -1;

	[NonSerialized]
	public int _runningTypeIdx_transformer = -1;

	/// <summary>
	/// Puts all three running indices back to -1 so they can be assigned again from scratch.
	/// </summary>
	public void resetRunningIdxValues()
	{
		_runningTypeIdx_all = -1;
		_runningTypeIdx_energyProducer = -1;
		_runningTypeIdx_transformer = -1;
	}

	/// <summary>
	/// First load pass for one template. The order matters: placeholderPrefab and prefab are
	/// created before anything touches prefab, the terrain collider check runs on the warmed copy,
	/// numeric strings are parsed before the checks that test them for zero, and localization loads
	/// last. Cross-template links that need other buildable objects, terrain blocks or crafting
	/// tags are left to onLoadPostprocess.
	/// </summary>
	public void onLoad()
	{
		profilerMarker = new ProfilerMarker(identifier);
		if (prefabOnDisk == null)
		{
			// Passing this as the context argument lets the editor highlight the offending asset
			// from the log entry.
			Debug.LogError("The field 'prefabOnDisk' has not been set for BuildableObjectTemplate '" + identifier + "'.", this);
		}

		// Gives the on-disk prefab's BuildableObjectGO a chance to validate itself against this
		// template before any copy is made.
		if (prefabOnDisk.TryGetComponent<BuildableObjectGO>(out var component))
		{
			component.validateOnGameStartup(this);
		}

		// The placeholder copy goes through its own pair of warmup calls, is deactivated and is
		// marked DontDestroyOnLoad so it outlives scene changes.
		placeholderPrefab = UnityEngine.Object.Instantiate(prefabOnDisk);
		AssetProcessorManager.OnWarmupPlaceholderPrefab(this, placeholderPrefab);
		AssetProcessorManager.OnWarmupPlaceholderPrefabPostProcess(this, placeholderPrefab);
		placeholderPrefab.gameObject.SetActive(value: false);
		UnityEngine.Object.DontDestroyOnLoad(placeholderPrefab);

		// Fills prefab; the canvas loop and the collider validation below read prefab and would
		// find it null without this call.
		warmupPrefab();
		
		// includeInactive: true also reaches components under inactive objects, so every screen
		// panel manager in the copy gets its canvases disabled.
		foreach (IHasScreenPanelManager componentsInChild in prefab.GetComponentsInChildren<IHasScreenPanelManager>(includeInactive: true))
		{
			componentsInChild.ScreenPanelManager.disableCanvases();
		}

		prefab.gameObject.SetActive(value: false);
		if (validateTerrainTileColliders)
		{
			validateTerrainTileCollidersOnLoad();
		}

		// Each string field is parsed once here with toFPM and stored in its long counterpart, so
		// later code reads the parsed numbers rather than the text.
		energyConsumptionKW_fpm = energyConsumptionKW_str.toFPM();
		energyConsumption_kjPerTick_fpm = energyConsumptionKW_fpm / 60;
		droneMiner_miningSpeed_fpm = droneMiner_miningSpeed_str.toFPM();
		droneMiner_droneCharge_fpm = droneMiner_droneCharge_str.toFPM();
		loader_idlePowerConsumption_kjPerS = loader_idlePowerConsumption_kjPerS_str.toFPM();
		pipeLoader_maxThroughputPerTickInLiter_fpm = pipeLoader_maxThroughputPerTickInLiter_str.toFPM();
		pipeLoader_idlePowerConsumption_kjPerS = pipeLoader_idlePowerConsumption_kjPerS_str.toFPM();
		battery_capacityKJ_fpm = battery_capacityKJ_str.toFPM();
		shippingPad_requiredChargeKJ_fpm = shippingPad_requiredChargeKJ_str.toFPM();
		shippingPad_chargePerSecondKJ_fpm = shippingPad_chargePerSecondKJ_str.toFPM();
		transformer_transmissionRate_kjPerS_fpm = transformer_transmissionRate_kjPerS_str.toFPM();
		solarPanel_outputMax_fpm = solarPanel_outputMax_str.toFPM();
		solarPanel_outputMin_fpm = solarPanel_outputMin_str.toFPM();
		lvgGenerator_transmissionRate_kjPerS_fpm = lvgGenerator_transmissionRate_kjPerS_str.toFPM();
		lvgGenerator_efficiency_fpm = lvgGenerator_efficiency_str.toFPM();
		burnerGenerator_efficiency_fpm = burnerGenerator_efficiency_str.toFPM();
		producer_recipeTimeModifier_fpm = producer_recipeTimeModifier_str.toFPM();
		autoProducer_recipeTimeModifier_fpm = autoProducer_recipeTimeModifier_str.toFPM();
		pumpjack_amountPerSec_fpm = pumpjack_amountPerSec_str.toFPM();
		burnerGenerator_powerGenertaionRate_kjPerS_fpm = burnerGenerator_powerGenertaionRate_kjPerS_str.toFPM();
		blastFurnace_speedModifier_fpm = blastFurnace_speedModifier.toFPM();
		blastFurnace_outputMultiplier_fpm = blastFurnace_outputMultiplier.toFPM();
		blastFurnace_optimalRunningTemp_fpm = blastFurnace_optimalRunningTemp.toFPM();
		blastFurnace_minRunningTemp_fpm = blastFurnace_minRunningTemp.toFPM();
		blastFurnace_towerModule_hotAirConsumptionPercentIncrease_fpm = blastFurnace_towerModule_hotAirConsumptionPercentIncrease.toFPM();
		blastFurnace_baseHotAirConsumptionPerTick_fpm = blastFurnace_baseHotAirConsumptionPerTick.toFPM();
		blastFurnace_maxHeatLossPerTick_fpm = blastFurnace_maxHeatLossPerTick.toFPM();
		blastFurnace_heatGainPerTick_fpm = blastFurnace_heatGainPerTick.toFPM();
		blastFurnace_speedPercentageAtMinRunningTemp_fpm = blastFurnace_speedPercentageAtMinRunningTemp.toFPM();
		blastFurnace_towerModule_capacity_fpm = blastFurnace_towerModule_capacity.toFPM();
		blastFurnace_towerModule_speedIncrease_fpm = blastFurnace_towerModule_speedIncrease.toFPM();
		resourceConverter_powerDecreasePerAdjacentResourceConverter_fpm = resourceConverter_powerDecreasePerAdjacentResourceConverter.toFPM();
		resourceConverter_powerConsumption_kjPerSec_fpm = resourceConverter_powerConsumption_kjPerSec.toFPM();
		// Module ids use this class's prefixed hash, so they match the ids other buildable object
		// templates get from generateStringHash.
		frackingTower_towerModuleBOT_id = generateStringHash(frackingTower_towerModuleBOT_identifier);
		oreVeinMiner_ticksPerOre_fpm = oreVeinMiner_ticksPerOre_str.toFPM();
		alStart_requiredPowerPerAction_kj_fpm = alStart_requiredPowerPerAction_kj_str.toFPM();
		researchEntity_powerDemand_kjPerSecond_fpm = researchEntity_powerDemand_kjPerSecond_data.toFPM();
		modularFluidTank_towerModuleBOT_id = generateStringHash(modularFluidTank_towerModuleBOT_identifier);
		modularFluidTank_topModuleBOT_id = generateStringHash(modularFluidTank_topModuleBOT_identifier);
		boiler_elementTemplateId_source = ElementTemplate.generateStringHash(boiler_elementTemplateIdentifier_source);
		boiler_elementTemplateId_output = ElementTemplate.generateStringHash(boiler_elementTemplateIdentifier_output);
		// The per-second string is parsed and then divided by 60 with integer division, the same
		// conversion used for energyConsumption_kjPerTick_fpm.
		boiler_energyConsumption_kjPerTick_fpm = boiler_energyConsumption_kjPerS_str.toFPM() / 60;
		dissolver_solidsPerSecond_fpm = dissolver_solidsPerSecond_str.toFPM();
		constructionDronePort_itemContributionPerSecond_fpm = constructionDronePort_itemContributionPerSecond_str.toFPM();
		constructionDronePort_energyBuffer_kj_fpm = constructionDronePort_energyBuffer_kj_str.toFPM();
		constructionDronePort_energyConsumptionPerItem_kj_fpm = constructionDronePort_energyConsumptionPerItem_kj_str.toFPM();
		constructionDronePort_energyRechargeRate_kjPerS_fpm = constructionDronePort_energyRechargeRate_kjPerS_str.toFPM();
		droneTransport_energyConsumptionPerSecondFlightTime_kj_fpm = droneTransport_energyConsumptionPerSecondFlightTime_kj_str.toFPM();
		droneTransport_energyRechargeRatePerSecond_kj_fpm = droneTransport_energyRechargeRatePerSecond_kj_str.toFPM();
		// A drone prefab is registered only for start stations; other DroneTransport templates
		// leave droneTransport_dronePrefabIdx at its default.
		if (type == BuildableObjectType.DroneTransport && droneTransport_isStartStation && droneTransport_dronePrefab != null)
		{
			droneTransport_dronePrefabIdx = ItemTemplateManager.registerManagedGO(droneTransport_dronePrefab);
		}

		if (type == BuildableObjectType.ConstructionDronePort && constructionDronePort_dronePrefab != null)
		{
			constructionDronePort_dronePrefabIdx = ItemTemplateManager.registerManagedGO(constructionDronePort_dronePrefab);
		}

		if (type == BuildableObjectType.TransportDronePort && transportDronePort_transportDronePrefab != null)
		{
			transportDronePort_transportDronePrefabIdx = ItemTemplateManager.registerManagedGO(transportDronePort_transportDronePrefab);
		}

		constructionWarehouse_powerDemandRecycling_kjPerS_fpm = constructionWarehouse_powerDemandRecycling_kjPerS_str.toFPM();
		if (type == BuildableObjectType.EmergencyBeacon && emergencyBeacon_dropPodPrefab != null)
		{
			emergencyBeacon_dropPodPrefabIdx = ItemTemplateManager.registerManagedGO(emergencyBeacon_dropPodPrefab);
		}

		// An empty string means no conversion group and skips the lookup entirely.
		if (conversionGroup_str != "")
		{
			conversionGroup = ItemTemplateManager.getConversionGroupById(conversionGroup_str);
			if (conversionGroup == null)
			{
				Debug.LogWarning("BuildableObjectTemplate: invalid conversion group \"" + conversionGroup_str + "\" for: \"" + identifier + "\"");
			}
		}

		// Reported here, but the clearing of hasEnergyGridConnection happens later, after the
		// power source count below has already included it.
		if (hasEnergyGridConnection && !hasToBeOnFoundation)
		{
			Debug.LogError(identifier + " has EGM but doesn't have the hasToBeOnFoundation bool set, which is a requirement!");
		}

		// Counts how many of the four power sources are enabled. For example, an energy grid
		// connection plus a solid fuel manager gives 2, which is an error when powerComponentType
		// is PCM.
		int num = 0;
		if (hasEnergyGridConnection)
		{
			num++;
		}

		if (hasPoleGridConnection)
		{
			num++;
		}

		if (hasFuelManagerSolid)
		{
			num++;
		}

		if (hasFuelManagerElemental)
		{
			num++;
		}

		if (num > 1 && powerComponentType == PowerComponentType.PCM)
		{
			Debug.LogError(identifier + " has multiple powersources while using a PCM, only 1 is allowed!");
		}

		// With a solid fuel manager and a non-empty slot map, at least one slot across all rows
		// must be typed FuelMgr_Fuel or FuelMgr_Residual, otherwise a warning is logged.
		if (hasFuelManagerSolid && itemBufferSlotMap.Length != 0)
		{
			int num2 = 0;
			ItemBufferUIRow[] array = itemBufferSlotMap;
			foreach (ItemBufferUIRow itemBufferUIRow in array)
			{
				foreach (ItemBufferUIRow.ItemBufferUISlot itemBufferUISlot in itemBufferUIRow.slots)
				{
					if (itemBufferUISlot.type == ItemBufferUIRow.ItemBufferUISlot.ItemBufferUISlotType.FuelMgr_Fuel || itemBufferUISlot.type == ItemBufferUIRow.ItemBufferUISlot.ItemBufferUISlotType.FuelMgr_Residual)
					{
						num2++;
					}
				}
			}

			if (num2 == 0)
			{
				Debug.LogWarning(identifier + " (bot) has item buffer map, but missing slots for the fuel manager, this seems wrong.");
			}
		}

		if (hasFuelManagerElemental)
		{
			// Reset first and set only when some io fluid box is a FuelMgrOutput, so the result
			// reflects the current fbm_ioFluidBoxes contents.
			fme_hasResidualSupport = false;
			for (int k = 0; k < fbm_ioFluidBoxes.Length; k++)
			{
				if (fbm_ioFluidBoxes[k].type == IOFluidBoxData.IOFBType.FuelMgrOutput)
				{
					fme_hasResidualSupport = true;
					break;
				}
			}
		}

		if (type == BuildableObjectType.Producer)
		{
			if (producerRecipeType == ProducerRecipeType.Tags)
			{
				if (producer_recipeType_tags.Length != 0)
				{
					producer_rt_tags = new ulong[producer_recipeType_tags.Length];
					for (int l = 0; l < producer_recipeType_tags.Length; l++)
					{
						// Tags are hashed with GameRoot.generateStringHash64 directly, without the
						// bot_ prefix that generateStringHash adds.
						producer_rt_tags[l] = GameRoot.generateStringHash64(producer_recipeType_tags[l]);
					}
				}
				else
				{
					Debug.LogError("BuildableObjectTemplate.onLoad (" + identifier + ") has producer type tag-whitelist but no tags set.");
				}
			}
			else if (producerRecipeType == ProducerRecipeType.Fixed)
			{
				// The fixed recipe is found by its CraftingRecipe hash; an unknown name leaves
				// producer_rt_fixed null and logs an error.
				producer_rt_fixed = ItemTemplateManager.getCraftingRecipeById(CraftingRecipe.generateStringHash(producer_recipeType_fixed));
				if (producer_rt_fixed == null)
				{
					Debug.LogError("producer_recipeType_fixed is unknown for item " + identifier);
				}
			}

			// Runs after the parse at the top of the method; a modifier that parses to 0 is
			// reported as missing or zero.
			if (producer_recipeTimeModifier_fpm == 0L)
			{
				Debug.LogError("producer Recipe Time Modifier is missing or zero " + identifier);
			}

			// Producers with the fluid box manager are limited to 8 io fluid boxes; a ninth entry
			// logs an error.
			if (hasFluidBoxManager && fbm_ioFluidBoxes.Length > 8)
			{
				Debug.LogError("producer " + identifier + " has more than 8 io fluid boxes, which is currently not supported.");
			}
		}

		if (type == BuildableObjectType.AutoProducer && autoProducer_recipeTimeModifier_fpm == 0L)
		{
			Debug.LogError("(AutoProducer) Recipe Time Modifier is missing or zero " + identifier);
		}

		if (type == BuildableObjectType.ResearchEntity)
		{
			if (researchEntity_scienceItems.Length != researchEntity_scienceItemsVisibilityResearch.Length)
			{
				Debug.LogError("ResearchEntity(" + identifier + "): mismatch in array length for science items and visibility criteria!");
			}

			// Item templates are looked up by identifier string, one per science item, keeping the
			// same index as researchEntity_scienceItems.
			researchEntity_scienceItemTemplates = new ItemTemplate[researchEntity_scienceItems.Length];
			for (int m = 0; m < researchEntity_scienceItems.Length; m++)
			{
				researchEntity_scienceItemTemplates[m] = ItemTemplateManager.getItemTemplate(researchEntity_scienceItems[m]);
				if (researchEntity_scienceItemTemplates[m] == null)
				{
					Debug.LogError("ResearchEntity(" + identifier + "): invalid item template: " + researchEntity_scienceItems[m]);
				}
			}

			// Sized from the science item count so visibility entries line up with science items
			// by index.
			researchEntity_scienceItemsVisibilityResearchTemplates = new ResearchTemplate[researchEntity_scienceItems.Length];
			for (int len = 0; len < researchEntity_scienceItemsVisibilityResearchTemplates.Length; len++)
			{
				// An empty visibility identifier means no visibility research for that item and
				// stores null without logging.
				if (researchEntity_scienceItemsVisibilityResearch[len] == "")
				{
					researchEntity_scienceItemsVisibilityResearchTemplates[len] = null;
					continue;
				}

				researchEntity_scienceItemsVisibilityResearchTemplates[len] = ItemTemplateManager.getResearchTemplateById(ResearchTemplate.generateStringHash(researchEntity_scienceItemsVisibilityResearch[len]));
				if (researchEntity_scienceItemsVisibilityResearchTemplates[len] == null)
				{
					Debug.LogError("ResearchEntity(" + identifier + "): invalid visibility research template: " + researchEntity_scienceItemsVisibilityResearch[len]);
				}
			}
		}

		// The locked fuel item is optional; an empty identifier skips the lookup and leaves
		// lvgGenerator_lockedItemTemplate null.
		if (type == BuildableObjectType.LvgGenerator && lvgGenerator_lockedItemTemplate_identifier != "")
		{
			lvgGenerator_lockedItemTemplate = ItemTemplateManager.getItemTemplate(lvgGenerator_lockedItemTemplate_identifier);
			if (lvgGenerator_lockedItemTemplate == null)
			{
				Debug.LogError("biomassBurner_source_str is unknown for item " + identifier);
			}
		}

		if (type == BuildableObjectType.WorldDecorMineAble)
		{
			for (int n = 0; n < worldDecor_specialDrops.Length; n++)
			{
				// Writing through the array index updates the struct element in place; a foreach
				// copy would discard these assignments.
				worldDecor_specialDrops[n].itemTemplate = ItemTemplateManager.getItemTemplate(worldDecor_specialDrops[n].it_identifier);
				if (worldDecor_specialDrops[n].itemTemplate == null)
				{
					Debug.LogError("worldDecor_specialDrops.identifier is unknown for item " + worldDecor_specialDrops[n].it_identifier);
				}

				worldDecor_specialDrops[n].dropChancePercentage_fpm = worldDecor_specialDrops[n].dropChancePercentage_str.toFPM();
			}

			// A null yield array is replaced with an empty one so the loop below and later readers
			// see zero yields rather than null.
			if (worldDecor_miningYield == null)
			{
				worldDecor_miningYield = new WorldDecorMiningYield[0];
			}

			for (int num3 = 0; num3 < worldDecor_miningYield.Length; num3++)
			{
				worldDecor_miningYield[num3].itemTemplate = ItemTemplateManager.getItemTemplate(worldDecor_miningYield[num3].it_identifier);
				if (worldDecor_miningYield[num3].itemTemplate == null)
				{
					Debug.LogError("world decor mining yield " + worldDecor_miningYield[num3].it_identifier + " is unknown for item " + identifier);
				}

				// amount is unsigned, so this catches exactly 0; such a yield is raised to 1 and a
				// warning is logged.
				if (worldDecor_miningYield[num3].amount <= 0)
				{
					worldDecor_miningYield[num3].amount = 1u;
					Debug.LogWarning("world decor mining yield amount is 0 for item " + identifier + "/" + worldDecor_miningYield[num3].it_identifier);
				}
			}

			if (worldDecor_drillMaterial == null)
			{
				Debug.LogWarning("BuildableObjectTemplate.onLoad: Missing drill material for world decor \"" + identifier + "\"!");
			}
		}

		if (type == BuildableObjectType.DroneMiner)
		{
			// For example a configured count of 12 becomes 8.
			if (droneMiner_droneCount > 8)
			{
				droneMiner_droneCount = 8;
				Debug.LogWarning("DroneMiners cannot have more than 8 drones. Set to 8. (" + identifier + ")");
			}

			// The nav area reaches the search radius beyond each side of the body. With radius 10
			// and size (3, 2, 3) it is (23, 22, 23).
			ResourceDB.registerDroneMinerNavAreaSize(new Vector3Int(droneMiner_oreSearchRadius * 2 + size.x, droneMiner_oreSearchRadius * 2 + size.y, droneMiner_oreSearchRadius * 2 + size.z));
		}

		if (type == BuildableObjectType.Transformer && poleGrid_maxConnections > 1)
		{
			Debug.LogError("Transformers must not have more than 1 possible connection.");
		}

		if (type == BuildableObjectType.ResearchLab)
		{
			// An empty string skips this lookup, so the null check below then reports the science
			// pack as not set; an unknown name logs both errors.
			if (researchLab_sciencePack_str != "")
			{
				researchLab_sciencePackItemTemplate = ItemTemplateManager.getItemTemplate(researchLab_sciencePack_str);
				if (researchLab_sciencePackItemTemplate == null)
				{
					Debug.LogError("researchLab_sciencePack_str is unknown for item " + identifier);
				}
			}

			if (researchLab_sciencePackItemTemplate == null)
			{
				Debug.LogError("researchLab_sciencePack is not set for item " + identifier);
			}
		}

		if (type == BuildableObjectType.MinecartDepot)
		{
			if (minecartDepot_cartInterval_sec <= 0)
			{
				minecartDepot_cartInterval_sec = 10u;
				Debug.LogError("minecartDepot_cartInterval_sec is <= 0 for item " + identifier + ", set to 10sec");
			}

			// Looked up by string without an emptiness check, so an empty identifier also ends in
			// the null error below.
			minecartDepot_autobuildTrackTemplate = ItemTemplateManager.getItemTemplate(minecartDepot_autobuildTrackTemplate_str);
			if (minecartDepot_autobuildTrackTemplate == null)
			{
				Debug.LogError("minecartDepot_autobuildTrackTemplate is null, identifier: " + minecartDepot_autobuildTrackTemplate_str);
			}
		}

		if (isSuperBuilding)
		{
			for (int num4 = 0; num4 < this.superBuilding_levels.Length; num4++)
			{
				// SuperBuildingLevel is a struct and this is a copy, but requirements is an array
				// shared with the original, so the itemTemplate writes below persist.
				BuildableObjectTemplate.SuperBuildingLevel superBuildingLevel = this.superBuilding_levels[num4];
				for (int num5 = 0; num5 < superBuildingLevel.requirements.Length; num5++)
				{
					superBuildingLevel.requirements[num5].itemTemplate = ItemTemplateManager.getItemTemplate(superBuildingLevel.requirements[num5].identifier);
					if (superBuildingLevel.requirements[num5].itemTemplate == null)
					{
						Debug.LogError("BuildableObjectTemplate.onLoad (" + identifier + ") invalid itemTemplate in requirements (superbuilding): " + superBuildingLevel.requirements[num5].identifier);
					}
				}
			}

			if (superBuilding_researchUnlocks_str.Length != 0)
			{
				superBuilding_researchUnlocks = new ResearchTemplate[superBuilding_researchUnlocks_str.Length];
				int num6 = 0;
				// The loop variable named identifier hides the inherited field inside this loop,
				// which is why the log messages use base.identifier for the template name.
				foreach (string identifier in this.superBuilding_researchUnlocks_str)
				{
					// The lookup result is stored in the array and kept in researchTemplate for
					// the checks below.
					ResearchTemplate researchTemplate = (this.superBuilding_researchUnlocks[num6] = ItemTemplateManager.getResearchTemplateById(ResearchTemplate.generateStringHash(identifier)));
					if (researchTemplate == null)
					{
						Debug.LogError("BuildableObjectTemplate.onLoad (" + base.identifier + ") invalid research template to unlock (superbuilding): " + identifier);
					}

					// A research may be unlocked by only one building. A second claimant logs an
					// error and then still overwrites buildingToUnlockTemplate with itself.
					if (researchTemplate != null && researchTemplate.buildingToUnlockTemplate != null)
					{
						Debug.LogError("BuildableObjectTemplate.onLoad (" + base.identifier + ") researchTemplate unlocked via two different buildings: " + identifier);
					}

					if (researchTemplate != null)
					{
						researchTemplate.buildingToUnlockTemplate = this;
					}

					num6++;
				}
			}
		}

		// Templates not placed on a foundation never keep an energy grid connection, whatever the
		// asset says.
		if (!hasToBeOnFoundation)
		{
			hasEnergyGridConnection = false;
		}

		if (type == BuildableObjectType.PowerPole)
		{
			if (mesh_powerPole == null)
			{
				Debug.LogError("BuildableObjectTemplate.onLoad (" + base.identifier + ") power pole mesh not set");
			}

			if (material_powerPolePreview == null)
			{
				Debug.LogError("BuildableObjectTemplate.onLoad (" + base.identifier + ") power pole preview material not set");
			}
		}

		if (type == BuildableObjectType.MinecartTracks)
		{
			if (minecartTracks_connectionPoints.Length != 2)
			{
				Debug.LogError("BuildableObjectTemplate.onLoad (" + base.identifier + ") minecart tracks must have exactly two connection points.");
			}

			if (minecartTracks_connectionSearchDirection.Length != 2)
			{
				Debug.LogError("BuildableObjectTemplate.onLoad (" + base.identifier + ") minecart tracks must have exactly two connection point search directions.");
			}

			if (minecartTracks_slotLength % 4 != 0)
			{
				// The message gives 4 as the track length in slots, so the slot length must be a
				// whole multiple of it.
				Debug.LogError("BuildableObjectTemplate.onLoad (" + base.identifier + ") minecart tracks slot length must be divisible by 4 (its length) without remainder.");
			}
		}

		if (type == BuildableObjectType.TrainLoadingStation)
		{
			TrainLoadingStationCompatibleTrackTemplate[] array = this.trainLoadingStation_compatibleTrackTemplates;
			foreach (TrainLoadingStationCompatibleTrackTemplate obj in array)
			{
				// Resolves each compatible track; an unknown identifier leaves trackTemplate null
				// without a log entry.
				obj.trackTemplate = ItemTemplateManager.getTrainTrackTemplate(obj.ttt_identifier);
			}
		}

		// Only the first orientation variant is compared; the other variants are not checked here.
		if (type == BuildableObjectType.AL_Start && al_start_slotWidth != al_start_splineDataContainer.orientationVariants[0].positionPoints.Length)
		{
			Debug.LogWarning("AL_Start: slot length mismatch for " + identifier);
		}

		if (type == BuildableObjectType.AL_Rail && al_rail_slotWidth != al_rail_splineDataContainer.orientationVariants[0].positionPoints.Length)
		{
			Debug.LogWarning("AL_Rail: slot length mismatch for " + identifier);
		}

		if (type == BuildableObjectType.AL_Producer)
		{
			if (al_producer_slotWidth_input != al_producer_splineDataContainer_input.orientationVariants[0].positionPoints.Length)
			{
				Debug.LogWarning("AL_Producer/input: slot length mismatch for " + identifier);
			}

			if (al_producer_slotWidth_output != al_producer_splineDataContainer_output.orientationVariants[0].positionPoints.Length)
			{
				Debug.LogWarning("AL_Producer/output: slot length mismatch for " + identifier);
			}
		}

		// A template may not both rotate around the X axis and require a foundation.
		if (canBeRotatedAroundXAxis && hasToBeOnFoundation)
		{
			Debug.LogError("NOT SUPPORTED!");
		}

		// Accepts 0 or a single one of the five flags. A combination such as PowerPole | Battery
		// (9) matches none of them and logs an error.
		if (poleGridType != 0 && poleGridType != PoleGridTypes.PowerPole && poleGridType != PoleGridTypes.Transformer && poleGridType != PoleGridTypes.GenericPowerSource && poleGridType != PoleGridTypes.Battery && poleGridType != PoleGridTypes.GenericPowerConsumer)
		{
			Debug.LogError("MULTIPLE POLE GRID TYPES SET FOR :" + identifier);
		}

		// A pole grid connection requires one pole grid type to be chosen.
		if (hasPoleGridConnection && poleGridType == 0)
		{
			Debug.LogError("MISSING POLE GRID TYPES SET FOR :" + identifier);
		}

		if (spawnFlyingDebrisWhenExploding && debrisWithExplosionForcePrefab == null)
		{
			Debug.LogError("MISSING DEBRISWITHEXPLOSIONFORCEPREFAB: " + identifier);
		}

		// The range 0 to 8 includes both ends; -1 or 9 logs an error.
		if (powerSubType == BuildableObjectPowerSubType.POWER_SOURCE && (hasEnergyGridConnection || hasPoleGridConnection) && (powerProducer_drawPriority < 0 || powerProducer_drawPriority > 8))
		{
			Debug.LogError("LVG/EGM Power Producers must have draw priority between (incl) 0-8: " + identifier);
		}

		// Runs last, after every derived field above has been set.
		PoMgr._loadLocalization(this);
	}

	/// <summary>
	/// Makes the working prefab copy with no parent, links its BuildableObjectGO back to this
	/// template, runs the regular warmup pair of AssetProcessorManager calls and keeps the copy
	/// alive across scene loads. onLoad depends on prefab being set once this returns.
	/// </summary>
	private void warmupPrefab()
	{
		prefab = F_GameObjectUtil.InstantiateDisabled(prefabOnDisk, null);
		if (prefab.TryGetComponent<BuildableObjectGO>(out var component))
		{
			component.template = this;
		}

		// Restores the on-disk name, so the copy's name matches prefabOnDisk whatever the
		// instantiation produced.
		prefab.name = prefabOnDisk.name;
		AssetProcessorManager.OnWarmupPrefab(this, prefab);
		AssetProcessorManager.OnWarmupPrefabPostProcess(this, prefab);

		UnityEngine.Object.DontDestroyOnLoad(prefab);
	}

	/// <summary>
	/// Second load pass. It looks up other buildable object templates, terrain block templates,
	/// crafting tags and element templates by identifier, so those must already be registered with
	/// ItemTemplateManager when it runs. It also writes back-references into some of the templates
	/// it finds, and requires parentItemTemplate to have been assigned by then.
	/// </summary>
	public void onLoadPostprocess()
	{
		if (hasFuelManagerElemental && fme_lockedElementTemplateIdentifier != "")
		{
			fme_lockedTemplate = ItemTemplateManager.getElementTemplate(fme_lockedElementTemplateIdentifier);
			if (fme_lockedTemplate == null)
			{
				Debug.LogError("BOT.onLoadPostprocess: fuel manager locked template invalid: " + fme_lockedElementTemplateIdentifier);
			}
		}

		if (type == BuildableObjectType.Conveyor)
		{
			// Every conveyor needs a slope partner template; an unknown or empty identifier logs
			// an error and leaves conveyor_slopePartner null.
			conveyor_slopePartner = ItemTemplateManager.getBuildableObjectTemplate(conveyor_slopePartner_str);
			if (conveyor_slopePartner == null)
			{
				Debug.LogError("BuildableObjectTemplate.onLoadPostProcess: conveyor_slopePartner(\"" + conveyor_slopePartner_str + "\") is invalid for \"" + identifier + "\"!");
			}
		}

		if (type == BuildableObjectType.TerrainBlock)
		{
			terrainBlock_tbt = ItemTemplateManager.getTerrainBlockTemplate(TerrainBlockType.generateStringHash(terrainBlock_tbtIdentifier));
			if (terrainBlock_tbt == null)
			{
				Debug.LogError("BuildableObjectTemplate.onLoadPostProcess: tbt (" + terrainBlock_tbtIdentifier + ") could not be loaded!");
			}
			else
			{
				// Links the terrain block back to this template, so each terrain block ends up
				// knowing which buildable object places it.
				terrainBlock_tbt.parentBOT = this;
			}
		}

		if (type == BuildableObjectType.ElevatorStation)
		{
			elevatorStation_structureBOT = ItemTemplateManager.getBuildableObjectTemplate(elevatorStation_structureBOT_str);
			if (elevatorStation_structureBOT == null)
			{
				Debug.LogError("BuildableObjectTemplate.onLoad (" + base.identifier + ") could not load BOT for elevator station.");
			}
		}

		if (type == BuildableObjectType.AutoProducer)
		{
			autoProducer_craftingTag = ItemTemplateManager.getCraftingTag(autoProducer_recipeType_tag);
			if (autoProducer_craftingTag == null)
			{
				Debug.LogError("BuildableObjectTemplate.onLoad (" + base.identifier + ") invalid autoProducer_recipeType_tag: " + autoProducer_recipeType_tag);
			}
		}

		if (type == BuildableObjectType.BaseStation)
		{
			// Sized to match the identifier array; entries whose recipe is unknown stay null after
			// the error is logged.
			baseStation_craftingRecipes = new CraftingRecipe[baseStation_craftingRecipeIdentifier.Length];
			for (int i = 0; i < baseStation_craftingRecipeIdentifier.Length; i++)
			{
				baseStation_craftingRecipes[i] = ItemTemplateManager.getCraftingRecipeById(CraftingRecipe.generateStringHash(baseStation_craftingRecipeIdentifier[i]));
				if (baseStation_craftingRecipes[i] == null)
				{
					Debug.LogError("BaseStation (" + identifier + "): invalid crafting recipe " + baseStation_craftingRecipeIdentifier[i]);
				}
			}
		}
		
		if (type == BuildableObjectType.Greenhouse && (greenhouse_arrayInputs != null)) {
			// The first pass only counts elemental inputs so both arrays can be sized exactly. For
			// example, 3 inputs with one elemental give an elemental array of length 1 and an item
			// array of length 2.
			uint m_elemCounter = 0;
			for (int i = 0; i < greenhouse_arrayInputs.Length; i++)
			{
				if (greenhouse_arrayInputs[i].isElemental)
				{
					m_elemCounter++;
				}
			}

			greenhouse_input_elemental_templates = new KeyValuePair<ElementTemplate, uint>[m_elemCounter];
			greenhouse_input_item_templates = new KeyValuePair<ItemTemplate, uint>[greenhouse_arrayInputs.Length - m_elemCounter];
			uint elementCounter = 0;
			uint itemCounter = 0;

			// The second pass fills both arrays with separate counters, keeping each group in its
			// original relative order.
			for (int m = 0; m < greenhouse_arrayInputs.Length; m++)
			{
				if (greenhouse_arrayInputs[m].isElemental)
				{
					greenhouse_input_elemental_templates[elementCounter] = new KeyValuePair<ElementTemplate, uint>(ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(greenhouse_arrayInputs[m].identifier)), greenhouse_arrayInputs[m].amount);
					if (greenhouse_input_elemental_templates[elementCounter].Key == null)
					{
						Debug.LogError("Crafting recipe error (" + name + "), input_elemental(" + m + "): " + greenhouse_arrayInputs[m].identifier);
					}

					elementCounter++;
				}
				else
				{
					// Item inputs are looked up by ItemTemplate hash here, unlike the string
					// lookups used for items elsewhere in this class.
					greenhouse_input_item_templates[itemCounter] = new KeyValuePair<ItemTemplate, uint>(ItemTemplateManager.getItemTemplate(ItemTemplate.generateStringHash(greenhouse_arrayInputs[m].identifier)), greenhouse_arrayInputs[m].amount);
					if (greenhouse_input_item_templates[itemCounter].Key == null)
					{
						Debug.LogError("Crafting recipe error (" + name + "), input_solid(" + m + "): " + greenhouse_arrayInputs[m].identifier);
					}

					itemCounter++;
				}
			}
		}

		// Everything in this block, including the resource converter, blast furnace and reactor
		// resolution further down, runs only when isModularBuilding is true.
		if (isModularBuilding)
		{
			if (modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Base)
			{
				if (modularBuildingLimits != null && modularBuildingLimits.Length != 0)
				{
					for (int i = 0; i < modularBuildingLimits.Length; i++)
					{
						// Each limit gets its id from the prefixed hash and then its template by
						// that id; an unknown id is not logged.
						modularBuildingLimits[i].botId = generateStringHash(modularBuildingLimits[i].bot_identifier);
						modularBuildingLimits[i].bot = ItemTemplateManager.getBuildableObjectTemplate(modularBuildingLimits[i].botId);
					}
				}

				if (powerComponentType == PowerComponentType.PCM)
				{
					Debug.LogError("PowerSourceManager not supported on modular entity base.");
				}
			}

			if (modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Module)
			{
				// The unlocking research is optional; an unknown identifier leaves the field null
				// without a log entry.
				if (modularBuildingModule_unlockedByResearchTemplateIdentifier != "")
				{
					modularBuildingModule_unlockedByResearchTemplate = ItemTemplateManager.getResearchTemplateById(ResearchTemplate.generateStringHash(modularBuildingModule_unlockedByResearchTemplateIdentifier));
				}

				if (modularBuildingItemCost.Length == 0)
				{
					Debug.LogError("modular entity module \"" + identifier + "\" has no costs, this isn't allowed!");
				}

				for (int i = 0; i < modularBuildingItemCost.Length; i++)
				{
					modularBuildingItemCost[i].itemTemplate = ItemTemplateManager.getItemTemplate(modularBuildingItemCost[i].itemTemplateIdentifier);
					if (modularBuildingItemCost[i].itemTemplate == null)
					{
						Debug.LogError("modular entity module \"" + identifier + "\" has invalid item cost: " + modularBuildingItemCost[i].itemTemplateIdentifier);
					}

					// Each cost item must carry the CONSTRUCTION_MATERIAL flag; an item that
					// exists without it logs its own error.
					if (modularBuildingItemCost[i].itemTemplate != null && !modularBuildingItemCost[i].itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.CONSTRUCTION_MATERIAL))
					{
						Debug.LogError("modular entity module \"" + identifier + "\" has invalid item cost: " + modularBuildingItemCost[i].itemTemplateIdentifier + " IS NOT MARKED AS CONSTRUCTION MATERIAL!");
					}
				}

				for (int i = 0; i < modularBuildingRubble.Length; i++)
				{
					modularBuildingRubble[i].itemTemplate = ItemTemplateManager.getItemTemplate(modularBuildingRubble[i].itemTemplateIdentifier);
					if (modularBuildingRubble[i].itemTemplate == null)
					{
						Debug.LogError("modular entity module \"" + identifier + "\" has invalid rubble: " + modularBuildingRubble[i].itemTemplateIdentifier);
					}
				}
			}

			if (modularBuildingConnectionNodes != null && modularBuildingConnectionNodes.Length != 0)
			{
				for (int i = 0; i < modularBuildingConnectionNodes.Length; i++)
				{
					if (modularBuildingConnectionNodes[i].nodeData != null && modularBuildingConnectionNodes[i].nodeData.Length != 0)
					{
						for (int j = 0; j < modularBuildingConnectionNodes[i].nodeData.Length; j++)
						{
							// Only the id is derived here; the node templates themselves are not
							// looked up.
							modularBuildingConnectionNodes[i].nodeData[j].botId = generateStringHash(modularBuildingConnectionNodes[i].nodeData[j].bot_identifier);
						}
					}
				}
			}

			if (type == BuildableObjectType.ResourceConverter)
			{
				for (int i = 0; i < resourceConverter_speedBonusModules.Length; i++)
				{
					// Module templates are looked up by string and each bonus string is parsed
					// with toFPM; unknown modules are not logged.
					resourceConverter_speedBonusModules[i].bot = ItemTemplateManager.getBuildableObjectTemplate(resourceConverter_speedBonusModules[i].bot_identifier);
					resourceConverter_speedBonusModules[i].speedBonus_fpm = resourceConverter_speedBonusModules[i].speedBonus.toFPM();
				}

				if (resourceConverter_input_elemental != null)
				{
					resourceConverter_input_elemental_templates = new KeyValuePair<ElementTemplate, long>[resourceConverter_input_elemental.Length];
					for (int m = 0; m < resourceConverter_input_elemental.Length; m++)
					{
						// Pairs each element template with its amount_str parsed by toFPM, keeping
						// the index of resourceConverter_input_elemental.
						resourceConverter_input_elemental_templates[m] = new KeyValuePair<ElementTemplate, long>(ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(resourceConverter_input_elemental[m].identifier)), resourceConverter_input_elemental[m].amount_str.toFPM());
						if (resourceConverter_input_elemental_templates[m].Key == null)
						{
							Debug.LogError("Crafting recipe error (" + name + "), input_elemental(" + m + "): " + resourceConverter_input_elemental[m].identifier);
						}
					}
				}

				if (resourceConverter_output_elemental != null)
				{
					resourceConverter_output_elemental_templates = new KeyValuePair<ElementTemplate, long>[resourceConverter_output_elemental.Length];
					for (int n = 0; n < resourceConverter_output_elemental.Length; n++)
					{
						resourceConverter_output_elemental_templates[n] = new KeyValuePair<ElementTemplate, long>(ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(resourceConverter_output_elemental[n].identifier)), resourceConverter_output_elemental[n].amount_str.toFPM());
						if (resourceConverter_output_elemental_templates[n].Key == null)
						{
							Debug.LogError("Crafting recipe error (" + name + "), output_elemental(" + n + "): " + resourceConverter_output_elemental[n].identifier);
						}
					}
				}
			}

			if (type == BuildableObjectType.BlastFurnace)
			{
				// The hot air element is found by ElementTemplate hash, while the tower module id
				// below uses this class's prefixed hash.
				blastFurnace_hotAirTemplate = ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(blastFurnace_hotAirTemplateIdentifier));
				if (blastFurnace_hotAirTemplate == null)
				{
					Debug.LogError("invalid blast furnace hot air template: " + blastFurnace_hotAirTemplateIdentifier + ", at bot:" + identifier);
				}

				blastFurnace_towerModuleBotId = generateStringHash(blastFurnace_towerModuleBotIdentifier);
			}

			if (type == BuildableObjectType.NPP_Reactor)
			{
				// All three reactor liquids are required, including the one named optional; any
				// unresolved one logs an error.
				nppReactor_coolingLiquidTemplate = ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(nppReactor_coolingLiquid_identifier));
				if (nppReactor_coolingLiquidTemplate == null)
				{
					Debug.LogError("invalid npp reactor cooling template: " + nppReactor_coolingLiquid_identifier + ", at bot:" + identifier);
				}

				nppReactor_optionalCoolingLiquidTemplate = ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(nppReactor_optionalCoolingLiquid_identifier));
				if (nppReactor_optionalCoolingLiquidTemplate == null)
				{
					Debug.LogError("invalid npp reactor optional cooling template: " + nppReactor_optionalCoolingLiquid_identifier + ", at bot:" + identifier);
				}

				nppReactor_outputLiquidTemplate = ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(nppReactor_output_elementalTemplate_identifier));
				if (nppReactor_outputLiquidTemplate == null)
				{
					Debug.LogError("invalid npp reactor output template: " + nppReactor_output_elementalTemplate_identifier + ", at bot:" + identifier);
				}

				if (nppReactor_arrayInputs != null)
				{
					nppReactor_input_elemental_templates = new KeyValuePair<ElementTemplate, uint>[nppReactor_arrayInputs.Length];
					// An unsigned index is used directly to index both arrays.
					for (uint k = 0u; k < nppReactor_arrayInputs.Length; k++)
					{
						nppReactor_input_elemental_templates[k] = new KeyValuePair<ElementTemplate, uint>(ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(nppReactor_arrayInputs[k].elementalTemplate_identifier)), nppReactor_arrayInputs[k].consumptionPerTick);
						if (nppReactor_input_elemental_templates[k].Key == null)
						{
							Debug.LogError("invalid npp reactor input (" + name + "), input_elemental(" + k + "): " + nppReactor_arrayInputs[k].elementalTemplate_identifier);
						}
					}
				}
			}
		}

		// Only WorldDecorMineAble templates with worldDecor_canGrow reach this block.
		if (_isWorldDecorGrowable())
		{
			if (worldDecor_allowedGrowableTerrainBlocks != null && worldDecor_allowedGrowableTerrainBlocks.Length != 0)
			{
				worldDecor_allowedGrowableTerrainBlocks_templates = new TerrainBlockType[worldDecor_allowedGrowableTerrainBlocks.Length];
				for (uint i = 0u; i < worldDecor_allowedGrowableTerrainBlocks.Length; i++)
				{
					TerrainBlockType terrainBlockTemplate = ItemTemplateManager.getTerrainBlockTemplate(worldDecor_allowedGrowableTerrainBlocks[i]);
					// An unknown terrain block leaves its slot in the templates array null and
					// moves on to the next one.
					if (terrainBlockTemplate == null)
					{
						Debug.LogError("Invalid TerrainBlockType: " + worldDecor_allowedGrowableTerrainBlocks[i] + " at BoT: " + identifier);
						continue;
					}

					worldDecor_allowedGrowableTerrainBlocks_templates[i] = terrainBlockTemplate;
					// Stores the resolved template's name, not the identifier string from the
					// asset, so a set lookup must use terrain block names.
					if (!hs_allowedGrowableTerrainBlockNames.Contains(terrainBlockTemplate.name))
					{
						hs_allowedGrowableTerrainBlockNames.Add(terrainBlockTemplate.name);
					}
				}
			}

			// A growable decor needs a seed item; its id is copied into
			// worldDecor_plantSeedItemTemplateId only when the lookup succeeds.
			ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(worldDecor_plantSeedIdentifier);
			if (itemTemplate == null)
			{
				Debug.LogError("Invalid plant seed ItemTemplate: " + worldDecor_plantSeedIdentifier + " at BoT: " + identifier);
			}
			else
			{
				worldDecor_plantSeedItemTemplateId = itemTemplate.id;
			}
		}

		if (hasFluidBoxManager)
		{
			for (int i = 0; i < fbm_ioFluidBoxes.Length; i++)
			{
				// Both null and empty identifiers mean the io fluid box accepts any element, so no
				// lookup is done.
				if (fbm_ioFluidBoxes[i].fixedElementTemplateIdentifier != null && fbm_ioFluidBoxes[i].fixedElementTemplateIdentifier != "")
				{
					fbm_ioFluidBoxes[i].fixedElementTemplate = ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(fbm_ioFluidBoxes[i].fixedElementTemplateIdentifier));
					if (fbm_ioFluidBoxes[i].fixedElementTemplate == null)
					{
						Debug.LogError("FBM: invalid fixed template for iofb: " + fbm_ioFluidBoxes[i].fixedElementTemplateIdentifier + " @ " + identifier);
					}
				}
			}

			// Every connector on both plain and io fluid boxes must have a non-empty group
			// identifier; each missing one logs an error.
			FluidBoxData[] array = fbm_fluidBoxes;
			for (int m = 0; m < array.Length; m++)
			{
				FluidBoxData.FluidBoxConnectionData[] connectors = array[m].connectors;
				for (int i = 0; i < connectors.Length; i++)
				{
					if (connectors[i].groupIdentifier == "")
					{
						Debug.LogError("FBM: missing group identifier for fluid box connection (" + identifier + ")!");
					}
				}
			}

			IOFluidBoxData[] array2 = fbm_ioFluidBoxes;
			for (int m = 0; m < array2.Length; m++)
			{
				IOFluidBoxData.IOFluidBoxConnectionData[] connectors2 = array2[m].connectors;
				for (int i = 0; i < connectors2.Length; i++)
				{
					if (connectors2[i].groupIdentifier == "")
					{
						Debug.LogError("FBM: missing group identifier for fluid box connection (" + identifier + ")!");
					}
				}
			}
		}

		// parentItemTemplate must be assigned between onLoad and this method; without it this
		// error is logged.
		if (parentItemTemplate == null)
		{
			Debug.LogError("BuildableObjectTemplate.postProcess: " + identifier + " has no parent item template, this will crash!", this);
		}
	}

	/// <summary>
	/// Checks that the prefab has a BoxCollider for each expected box size. The dictionary counts
	/// colliders found, always under the key size; the list holds size plus each additional box's
	/// size; each list entry whose size is a key decrements that count. Any count left non-zero is
	/// reported. For example, two tile colliders with one extra box the same size as the body give
	/// 2 − 2 = 0.
	/// </summary>
	private void validateTerrainTileCollidersOnLoad()
	{
		if (prefab != null)
		{
			bool flag = false;
			Dictionary<Vector3, int> dictionary = new Dictionary<Vector3, int>();
			// Full-size and terrain layers need the collider on the prefab root itself;
			// partial-size and world decor layers need it on direct children in the
			// TerrainTileCollider layer.
			if (prefab.layer == LayerMask.NameToLayer("BuildableObjectFullSize") || prefab.layer == LayerMask.NameToLayer("Terrain"))
			{
				if (prefab.gameObject.GetComponent<BoxCollider>() != null)
				{
					// size is a Vector3Int and converts implicitly to the Vector3 dictionary key.
					if (!dictionary.ContainsKey(size))
					{
						dictionary.Add(size, 1);
					}
					else
					{
						dictionary[size]++;
					}

					flag = true;
				}
			}
			else if (prefab.layer == LayerMask.NameToLayer("BuildableObjectPartialSize") || prefab.layer == LayerMask.NameToLayer("WorldDecor"))
			{
				for (int i = 0; i < prefab.transform.childCount; i++)
				{
					Transform child = prefab.transform.GetChild(i);
					if (child.gameObject.layer == LayerMask.NameToLayer("TerrainTileCollider") && child.gameObject.GetComponent<BoxCollider>() != null)
					{
						if (!dictionary.ContainsKey(size))
						{
							dictionary.Add(size, 1);
						}
						else
						{
							dictionary[size]++;
						}

						flag = true;
					}
				}
			}

			List<Vector3> list = new List<Vector3>();
			list.Add(new Vector3(size.x, size.y, size.z));
			// Extra boxes add their sizes; a size different from the body's has no matching key,
			// so it changes no count.
			if (additionalAABBs_input != null && additionalAABBs_input.Length != 0)
			{
				foreach (AdditionalAABB3D additionalAABB3D in this.additionalAABBs_input)
				{
					list.Add(additionalAABB3D.size.ToUnityV3());
				}
			}

			foreach (Vector3 key in list)
			{
				if (dictionary.ContainsKey(key))
				{
					dictionary[key]--;
				}
			}

			// These six freight elevator parts count as having a collider even when none was
			// found, though the count check below still applies to them.
			if (identifier.Equals("_base_freight_elevator_i_bottom") || identifier.Equals("_base_freight_elevator_ii_bottom") || identifier.Equals("_base_freight_elevator_iii_bottom") || identifier.Equals("_base_freight_elevator_i_top") || identifier.Equals("_base_freight_elevator_ii_top") || identifier.Equals("_base_freight_elevator_iii_top"))
			{
				flag = true;
			}

			if (!flag)
			{
				Debug.LogError("TerrainTileCollider not found! Identifier: " + identifier);
			}

			foreach (KeyValuePair<Vector3, int> item3 in dictionary)
			{
				if (item3.Value != 0)
				{
					Debug.LogError("TerrainTileCollider size (" + item3.Key.ToString() + ") not found in the associated prefab! BoT size (" + size.ToString() + ") Identifier: " + identifier);
				}
			}
		}
	}

	/// <summary>
	/// Bounding size over the body and every additional box, in cells. The minimum corner starts at
	/// zero and the maximum at size − 1, then each box widens them. For size (2, 3, 2) and one box
	/// at offset (−1, 0, 0) with size (1, 1, 1): min becomes (−1, 0, 0), max stays (1, 2, 1),
	/// result (3, 3, 2).
	/// </summary>
	public Vector3Int getOverallSize()
	{
		Vector3Int vector3Int = Vector3Int.zero;
		Vector3Int vector3Int2 = size - Vector3Int.one;
		AdditionalAABB3D[] array = additionalAABBs_input;
		for (int i = 0; i < array.Length; i++)
		{
			AdditionalAABB3D additionalAABB3D = array[i];
			vector3Int.x = Math.Min(vector3Int.x, additionalAABB3D.localOffset.x);
			vector3Int.y = Math.Min(vector3Int.y, additionalAABB3D.localOffset.y);
			vector3Int.z = Math.Min(vector3Int.z, additionalAABB3D.localOffset.z);
			vector3Int2.x = Math.Max(vector3Int2.x, additionalAABB3D.localOffset.x + (additionalAABB3D.size.x - 1));
			vector3Int2.y = Math.Max(vector3Int2.y, additionalAABB3D.localOffset.y + (additionalAABB3D.size.y - 1));
			vector3Int2.z = Math.Max(vector3Int2.z, additionalAABB3D.localOffset.z + (additionalAABB3D.size.z - 1));
		}

		// Adding one turns the inclusive corner distance back into a cell count.
		return vector3Int2 - vector3Int + Vector3Int.one;
	}

	
	/// <summary>
	/// Returns the template's own set, not a copy; changes a caller makes to it change the
	/// template. It is empty unless onLoadPostprocess resolved growable terrain blocks.
	/// </summary>
	public HashSet<string> getallowedGrowableTerrainBlockNamesHashSet()
	{
		return hs_allowedGrowableTerrainBlockNames;
	}

	private bool _hasToBeOnFoundation()
	{
		return hasToBeOnFoundation;
	}

	/// <summary>
	/// True only when the template is on a foundation and has the connection flag, matching the
	/// clearing that onLoad does.
	/// </summary>
	private bool _hasEnergyGridConnection()
	{
		return hasToBeOnFoundation && hasEnergyGridConnection;
	}

	private bool _hasLightSource()
	{
		return hasLightSource;
	}

	private bool _hasFME()
	{
		return hasFuelManagerElemental;
	}

	private bool _hasPoleGridConnection()
	{
		return hasPoleGridConnection;
	}

	private bool _isDroneMiner()
	{
		return type == BuildableObjectType.DroneMiner;
	}

	private bool _isDissolver()
	{
		return type == BuildableObjectType.Dissolver;
	}

	private bool _isLoader()
	{
		return type == BuildableObjectType.Loader;
	}

	private bool _isStorage()
	{
		return type == BuildableObjectType.Storage;
	}

	private bool _isDroneTransport()
	{
		return type == BuildableObjectType.DroneTransport;
	}

	private bool _isConveyor()
	{
		return type == BuildableObjectType.Conveyor;
	}

	private bool _isProducer()
	{
		return type == BuildableObjectType.Producer;
	}

	private bool _isAutoProducer()
	{
		return type == BuildableObjectType.AutoProducer;
	}

	/// <summary>
	/// Greenhouses count as producers here alongside Producer and AutoProducer.
	/// </summary>
	private bool _isAnyProducer()
	{
		return type == BuildableObjectType.Producer || type == BuildableObjectType.AutoProducer || type == BuildableObjectType.Greenhouse;
	}

	private bool _isLight()
	{
		return type == BuildableObjectType.Light;
	}

	/// <summary>
	/// Both recipe-type checks require type Producer, so an AutoProducer with either recipe type
	/// gives false.
	/// </summary>
	private bool _isProducerRecipeTypeFixed()
	{
		return _isProducer() && producerRecipeType == ProducerRecipeType.Fixed;
	}

	private bool _isProducerRecipeTypeTags()
	{
		return _isProducer() && producerRecipeType == ProducerRecipeType.Tags;
	}

	private bool _isBuildingPart()
	{
		return type == BuildableObjectType.BuildingPart;
	}

	private bool _isTurbine()
	{
		return type == BuildableObjectType.Turbine;
	}

	private bool _isBattery()
	{
		return type == BuildableObjectType.Battery;
	}

	private bool _isShippingPad()
	{
		return type == BuildableObjectType.ShippingPad;
	}

	private bool _isPipe()
	{
		return type == BuildableObjectType.Pipe;
	}

	private bool _isSolarPanel()
	{
		return type == BuildableObjectType.SolarPanel;
	}

	private bool _isTank()
	{
		return type == BuildableObjectType.Tank;
	}

	private bool _isPipeLoader()
	{
		return type == BuildableObjectType.PipeLoader;
	}

	private bool _isTransformer()
	{
		return type == BuildableObjectType.Transformer;
	}

	private bool _isLvgGenerator()
	{
		return type == BuildableObjectType.LvgGenerator;
	}

	private bool _isWorldDecor()
	{
		return type == BuildableObjectType.WorldDecorMineAble;
	}

	private bool _isPumpjack()
	{
		return type == BuildableObjectType.Pumpjack;
	}

	private bool _isConveyorBalancer()
	{
		return type == BuildableObjectType.ConveyorBalancer;
	}

	/// <summary>
	/// True for conveyors and conveyor balancers, false for every other type.
	/// </summary>
	private bool _hasBeltSpeed()
	{
		if (!_isConveyor())
		{
			return _isConveyorBalancer();
		}

		return true;
	}

	private bool _isSuperBuilding()
	{
		return isSuperBuilding;
	}

	private bool _isResearchLab()
	{
		return type == BuildableObjectType.ResearchLab;
	}

	private bool _isResearchEntity()
	{
		return type == BuildableObjectType.ResearchEntity;
	}

	/// <summary>
	/// Tests GenericSuperBuilding, not a type of its own.
	/// </summary>
	private bool _isResearchComplex()
	{
		return type == BuildableObjectType.GenericSuperBuilding;
	}

	private bool _isBurnerGenerator()
	{
		return type == BuildableObjectType.BurnerGenerator;
	}

	/// <summary>
	/// Only building parts report side or bottom textures; for other types the flag is ignored.
	/// </summary>
	private bool _hasSideTextures()
	{
		if (type == BuildableObjectType.BuildingPart)
		{
			return buildingPart_hasSideTextures;
		}

		return false;
	}

	private bool _hasBottomTextures()
	{
		if (type == BuildableObjectType.BuildingPart)
		{
			return buildingPart_hasBottomTextures;
		}

		return false;
	}

	private bool _isPowerPole()
	{
		return type == BuildableObjectType.PowerPole;
	}

	private bool _isTerrainBlock()
	{
		return type == BuildableObjectType.TerrainBlock;
	}

	private bool _isDynamite()
	{
		return type == BuildableObjectType.Dynamite;
	}

	private bool _isMinecartDepot()
	{
		return type == BuildableObjectType.MinecartDepot;
	}

	private bool _isMinecartTracks()
	{
		return type == BuildableObjectType.MinecartTracks;
	}

	private bool _spawnFlyingDebrisWhenExploding()
	{
		return spawnFlyingDebrisWhenExploding;
	}

	private bool _isFreightElevator()
	{
		return type == BuildableObjectType.FreightElevator;
	}

	private bool _isElevatorStation()
	{
		return type == BuildableObjectType.ElevatorStation;
	}

	/// <summary>
	/// Tests ManagedGenericEntity, not a type of its own.
	/// </summary>
	private bool _isElevatorStructure()
	{
		return type == BuildableObjectType.ManagedGenericEntity;
	}

	private bool _isDoor()
	{
		return type == BuildableObjectType.Door;
	}

	private bool _isGeologicalScanner()
	{
		return type == BuildableObjectType.GeologicalScanner;
	}

	private bool _isWalkway()
	{
		return type == BuildableObjectType.Walkway;
	}

	private bool _isBlastFurnace()
	{
		return type == BuildableObjectType.BlastFurnace;
	}

	private bool _isResourceConverter()
	{
		return type == BuildableObjectType.ResourceConverter;
	}

	/// <summary>
	/// The adjacency bonus flag counts only for resource converters.
	/// </summary>
	private bool _isResourceConverterWithAdjacencyBonus()
	{
		if (type == BuildableObjectType.ResourceConverter)
		{
			return resourceConverter_hasAdjacencyBonus;
		}

		return false;
	}

	private bool _isFrackingTower()
	{
		return type == BuildableObjectType.FrackingTower;
	}

	private bool _isModularFluidTank()
	{
		return type == BuildableObjectType.ModularFluidTank;
	}

	private bool _isModularBuilding()
	{
		return isModularBuilding;
	}

	/// <summary>
	/// Both module and base checks require isModularBuilding, so modularBuildingType alone, whose
	/// default is Module, decides nothing.
	/// </summary>
	private bool _isModularBuildingBase()
	{
		if (isModularBuilding)
		{
			return modularBuildingType == ModularBuildingType.Base;
		}

		return false;
	}

	private bool _isModularBuildingModule()
	{
		if (isModularBuilding)
		{
			return modularBuildingType == ModularBuildingType.Module;
		}

		return false;
	}

	/// <summary>
	/// Tests only the type field, unlike _isModularBuildingModule, which tests isModularBuilding
	/// together with modularBuildingType.
	/// </summary>
	private bool _isModularBuildingModule_General()
	{
		return type == BuildableObjectType.ModularEntityModule;
	}

	private bool _hasConveyorConnectionManager()
	{
		return hasConveyorConnectionManager;
	}

	private bool _hasStrutManager()
	{
		return hasStrutManager;
	}

	private bool _hasDataSystemManager()
	{
		return hasDataSystemManager;
	}

	private bool _hasFluidBoxManager()
	{
		return hasFluidBoxManager;
	}

	private bool _isSign()
	{
		return type == BuildableObjectType.Sign;
	}

	private bool _isAL_Start()
	{
		return type == BuildableObjectType.AL_Start;
	}

	private bool _isAL_Rail()
	{
		return type == BuildableObjectType.AL_Rail;
	}

	private bool _isAL_Producer()
	{
		return type == BuildableObjectType.AL_Producer;
	}

	private bool _isAL_EndConsumer()
	{
		return type == BuildableObjectType.AL_EndConsumer;
	}

	private bool _isAL_Merger()
	{
		return type == BuildableObjectType.AL_Merger;
	}

	private bool _isAL_Splitter()
	{
		return type == BuildableObjectType.AL_Splitter;
	}

	private bool _hasNameOverride()
	{
		return hasNameOverride;
	}

	private bool _isSimStateSleep()
	{
		return simulationType == SimulationType.Lockstep_Sleep;
	}

	/// <summary>
	/// The PerEntityState flag is read only when simulationType is Lockstep_Sleep.
	/// </summary>
	private bool _isSimStateSleepAndHasPerEntityState()
	{
		if (_isSimStateSleep())
		{
			return simulationSleepFlags.HasFlagNonAlloc(SimulationSleepFlags.PerEntityState);
		}

		return false;
	}

	private bool _isDragModeOrientationSlope()
	{
		return dragBuildType == DragBuildType.OrientationSlope;
	}

	private bool _isDragModeLine()
	{
		return dragBuildType == DragBuildType.Line;
	}

	/// <summary>
	/// True for Line drag mode when the object cannot be rotated around the X axis.
	/// </summary>
	private bool _isDragModeLineAndNonUnlockedOrientation()
	{
		if (_isDragModeLine())
		{
			return !canBeRotatedAroundXAxis;
		}

		return false;
	}

	private bool _isDragModePlane()
	{
		return dragBuildType == DragBuildType.Plane;
	}

	private bool _hasIntraBuildingWalkways()
	{
		return hasIntraBuildingWalkways;
	}

	private bool _hasAdjacentWalkwayOverrides()
	{
		return hasAdjacentWalkwayOverrides;
	}

	/// <summary>
	/// The inverse of spp_disableGridCheck: true when the grid check is not disabled.
	/// </summary>
	private bool _isSppGridCheckEnabled()
	{
		if(spp_disableGridCheck == false) {
            return true;
        }
        
		return false;
	}

	/// <summary>
	/// Growth counts only for WorldDecorMineAble templates; onLoadPostprocess uses this to decide
	/// whether to resolve terrain blocks and the seed.
	/// </summary>
	private bool _isWorldDecorGrowable()
	{
		if (type == BuildableObjectType.WorldDecorMineAble)
		{
			return worldDecor_canGrow;
		}

		return false;
	}

	private bool _isTrainLoadingStation()
	{
		return type == BuildableObjectType.TrainLoadingStation;
	}

	private bool _isEscalator()
	{
		return type == BuildableObjectType.Escalator;
	}

	private bool _isBaseStation()
	{
		return type == BuildableObjectType.BaseStation;
	}

	private bool _isOreVeinMiner()
	{
		return type == BuildableObjectType.OreVeinMiner;
	}

	private bool _isBoiler()
	{
		return type == BuildableObjectType.Boiler;
	}

	private bool _isConstructionDronePort()
	{
		return type == BuildableObjectType.ConstructionDronePort;
	}

	private bool _isTransportDronePort()
	{
		return type == BuildableObjectType.TransportDronePort;
	}

	private bool _isConstructionWarehouse()
	{
		return type == BuildableObjectType.ConstructionWarehouse;
	}

	private bool _isGreenhouse()
	{
		return type == BuildableObjectType.Greenhouse;
	}

	private bool _isEmergencyBeacon()
	{
		return type == BuildableObjectType.EmergencyBeacon;
	}

	private bool _isBuddyKennel()
	{
		return type == BuildableObjectType.BuddyKennel;
	}

	private bool _isScanningEntity()
	{
		return type == BuildableObjectType.ScanningEntity;
	}

	private bool _isSalesItemWarehouse()
	{
		return type == BuildableObjectType.SalesItemWarehouse;
	}

	private bool _issalesCurrencyWarehouse()
	{
		return type == BuildableObjectType.SalesCurrencyWarehouse;
	}

	private bool _isGenericModularBuilding()
	{
		return type == BuildableObjectType.GenericModularBuilding;
	}

	private bool _isDataCable()
	{
		return type == BuildableObjectType.DataCable;
	}

	private bool _isDataSourceEntity()
	{
		return type == BuildableObjectType.DataSourceEntity;
	}

	private bool _isNppReactor()
	{
		return type == BuildableObjectType.NPP_Reactor;
	}

	/// <summary>
	/// Hashes idHash_prefix plus the identifier with GameRoot.generateStringHash64. Every buildable
	/// object id stored in this class comes from here, so any id compared against them must be made
	/// the same way, not by hashing the bare identifier as the producer tags are.
	/// </summary>
	public static ulong generateStringHash(string identifier)
	{
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
}
