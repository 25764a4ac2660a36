/*
 * Defines the MessagePack layout of a savegame: the root CubeSavegame holds version numbers, world
 * timing, per-chunk and per-character records, and nested data for research, tasks, narrative,
 * camera tools and other systems. Every type is marked MessagePackObject(false), so each object is
 * written as an array indexed by its Key numbers and read back by position; the keys fix the
 * layout, not the order of declaration. The abstract task and ghost-camera records go through
 * Union attributes, whose integer tag picks the concrete subclass when reading. Field initializers
 * give a newly constructed save its empty collections and defaults.
 */
using MessagePack;
using System.Collections.Generic;
using UnityEngine;
using RENMETIX;

/// <summary>
/// Integer keys make each member's Key number its array position. Renumbering or reusing a key
/// makes previously written saves decode into the wrong fields. Unused numbers, such as 11, 12 and
/// 15 here, are written as nil placeholders.
/// </summary>
[MessagePackObject(false)] public class CubeSavegame
{
	/// <summary>
	/// The parameterless constructor runs the field initializers, so a new instance starts with
	/// empty collections and the defaults shown below.
	/// </summary>
	public CubeSavegame()
	{
	}

	/// <summary>
	/// Eight tables, each mapping a ulong to an int, one per category named in the field; all start
	/// empty.
	/// </summary>
	[MessagePackObject(false)] public class RunningIdxTableData
	{
		[Key(0)] public Dictionary<ulong, int> dict_runningIdxTable_buildableObjects_all = new Dictionary<ulong, int>();
		[Key(1)] public Dictionary<ulong, int> dict_runningIdxTable_buildableObjects_energyProducer = new Dictionary<ulong, int>();
		[Key(2)] public Dictionary<ulong, int> dict_runningIdxTable_buildableObjects_transformer = new Dictionary<ulong, int>();
		[Key(3)] public Dictionary<ulong, int> dict_runningIdxTable_itemTemplates_all = new Dictionary<ulong, int>();
		[Key(4)] public Dictionary<ulong, int> dict_runningIdxTable_elementTemplates_all = new Dictionary<ulong, int>();
		[Key(5)] public Dictionary<ulong, int> dict_runningIdxTable_craftingRecipes_all = new Dictionary<ulong, int>();
		[Key(6)] public Dictionary<ulong, int> dict_runningIdxTable_craftingTags_all = new Dictionary<ulong, int>();
		[Key(7)] public Dictionary<ulong, int> dict_runningIdxTable_dataSignals_all = new Dictionary<ulong, int>();
	}
	[MessagePackObject(false)] public class CharacterManagerData
	{
		[Key(0)] public long characterCraftingSpeed_additionalDecrementPercentage_fpm;
	}
	[MessagePackObject(false)] public class MixedGeneralData
	{
		[Key(0)] public int droneMiner_pathfindingCallsPerFrame;
		[Key(1)] public bool isDayNightCycleActive = true;
		[Key(2)] public long dayPercentageWhenDayNightCycleDisabled;
		/// <summary>
		/// Allocated with 128 entries on construction, but deserializing replaces the array with
		/// whatever length was stored, so readers should check Length rather than assume 128.
		/// </summary>
		[Key(3)] public bool[] debugModeState = new bool[128];
	}
	/// <summary>
	/// Root-level join data. Inside CharacterData this name is shadowed by the empty nested
	/// CharacterData.ServerJoinData.
	/// </summary>
	[MessagePackObject(false)] public class ServerJoinData
	{
		[Key(0)] public List<long> list_charactersInWorld = new List<long>();
		[Key(1)] public ulong lastCompletedTickId;
	}
	/// <summary>
	/// isGlobalRawDataCompressed describes only globalRawData; chunkData has no matching flag.
	/// </summary>
	[MessagePackObject(false)] public class LibData
	{
		[Key(0)] public byte[] chunkData;
		[Key(1)] public byte[] globalRawData;
		[Key(2)] public bool isGlobalRawDataCompressed;
	}

	/// <summary>
	/// Keys jump from 2 to 9, so positions 3 through 8 are written as nil.
	/// </summary>
	[MessagePackObject(false)] public class ChunkData
	{
		[Key(0)] public long id;
		[Key(1)] public int x;
		[Key(2)] public int z;
		[Key(9)] public List<DynamiteEntityData> list_dynamites = new List<DynamiteEntityData>();
	}
	[MessagePackObject(false)] public class DynamiteEntityData
	{
		[Key(0)] public ulong id;
		[Key(1)] public ulong relatedCharacterHash;
		[Key(2)] public ulong relatedItemTemplateId;
		/// <summary>
		/// positionAfterLanding_fpm holds three long components and rotation four floats, at least
		/// for newly created entries.
		/// </summary>
		[Key(3)] public long[] positionAfterLanding_fpm = new long[3];
		[Key(4)] public float[] rotation = new float[4];
		[Key(5)] public ulong chunkId;
	}

	/// <summary>
	/// One entry per character in the root list_characters, holding that character's position,
	/// inventory link, crafting queue, hotkeys, tool settings and unlock lists.
	/// </summary>
	[MessagePackObject(false)] public class CharacterData
	{
		/// <summary>
		/// Qualified to the nested empty class, which serializes as an empty array.
		/// </summary>
		[Key(0)] public CharacterData.ServerJoinData serverJoinData = new CharacterData.ServerJoinData();
		[Key(1)] public string username = "";
		[Key(2)] public long usernameHash;
		[Key(3)] public float[] pos = new float[3];
		[Key(4)] public float rotY;
		[Key(5)] public long inventoryEntityId;
		[Key(6)] public List<CharacterData.CraftingActionData> list_craftingQueue = new List<CharacterData.CraftingActionData>();
		[Key(7)] public bool spotlightEnabled;
		/// <summary>
		/// Sized 100 on creation; the selected bar is stored separately in hotkeyBar_currentBarIdx
		/// at key 23.
		/// </summary>
		[Key(10)] public long[] hotkeyBar_slots = new long[100];
		[Key(11)] public Dictionary<long, int> dict_itemModes = new Dictionary<long, int>();
		[Key(14)] public int tabletMode;
		[Key(15)] public bool handheld_mouseDown;
		[Key(16)] public bool miningHitState;
		[Key(17)] public float[] miningHitPoint = new float[3];
		[Key(18)] public float[] miningHitNormal = new float[3];
		[Key(19)] public long miningTargetId;
		[Key(20)] public int miningTargetType;
		[Key(21)] public CharacterWaypointData waypointManagerData = new CharacterWaypointData();
		[Key(23)] public uint hotkeyBar_currentBarIdx;
		[Key(24)] public bool toggleSprint;
		[Key(25)] public List<ulong> list_unlockedInfoDbMessages = new List<ulong>();
		[Key(27)] public ulong inventoryId;
		[Key(28)] public Dictionary<ulong, int> dict_dragModes = new Dictionary<ulong, int>();
		/// <summary>
		/// New characters start with autoClimbMode 1 rather than 0.
		/// </summary>
		[Key(29)] public int autoClimbMode = 1;
		[Key(30)] public ulong equippedItemTemplateId;
		[Key(31)] public int equipmentMode;
		[Key(32)] public List<ulong> list_readInfoDbPages = new List<ulong>();
		[Key(33)] public float preConsumedFuel_kj;
		[Key(34)] public bool isJetpackActive;
		[Key(35)] public List<ulong> list_seenRecipes = new List<ulong>();
		[Key(36)] public Dictionary<ulong, ulong> dict_selectedSkinPerSkinGroup = new Dictionary<ulong, ulong>();
		[Key(37)] public Dictionary<ulong, uint> dict_selectedSkinColorPerSkin = new Dictionary<ulong, uint>();
		[Key(38)] public HashSet<ulong> set_mutedCharacters = new HashSet<ulong>();
		[Key(39)] public ulong lastSetPlatformId;
		/// <summary>
		/// Serializing UnityEngine.Color here and Vector3 in the ghost cameras needs formatters for
		/// those Unity types in the resolver in use.
		/// </summary>
		[Key(40)] public Color lastSetColorToolColor = Color.white;
		[Key(41)] public List<CharacterData.ColorEntry> list_customColors = new List<CharacterData.ColorEntry>();
		[Key(42)] public int colorSystemIdGenerator;
		[Key(43)] public CharacterData.CameraToolData cameraToolData = new CharacterData.CameraToolData();
		/// <summary>
		/// A struct, so the List indexer returns a copy; changing a field of an element read from
		/// list_customColors has no effect until the element is written back.
		/// </summary>
		[MessagePackObject(false)] public struct ColorEntry
		{
			[Key(0)] public int id;
			[Key(1)] public string title;
			[Key(2)] public float r;
			[Key(3)] public float g;
			[Key(4)] public float b;

			public ColorEntry(int id, string title, float r, float g, float b)
			{
				this.id = id;
				this.title = title;
				this.r = r;
				this.g = g;
				this.b = b;
			}
		}
		[MessagePackObject(false)] public class ServerJoinData
		{
		}
		/// <summary>
		/// Key 6 is declared before keys 3 to 5; only the Key numbers matter for the layout.
		/// timeLeftMs and timeOverallMs hold the remaining and overall times for the whole action.
		/// </summary>
		[MessagePackObject(false)] public class CraftingActionData
		{
			[Key(0)] public long id;
			[Key(1)] public long recipeId;
			[Key(2)] public int amount;
			[Key(6)] public List<CraftingActionData.SubCraftingActionData> list_subcraftingData = new List<CraftingActionData.SubCraftingActionData>();
			[Key(3)] public int timeLeftMs;
			[Key(4)] public int timeOverallMs;
			[Key(5)] public bool inventoryFull;
			[Key(7)] public byte[] inputItemSetData;
			/// <summary>
			/// One sub-step of a crafting action, with its own recipe, amount and timing.
			/// timeOverallPerRecipeMs is kept per recipe, and timeLeftForCurrentMs counts down the
			/// current one.
			/// </summary>
			[MessagePackObject(false)] public class SubCraftingActionData
			{
				[Key(0)] public int type;
				[Key(1)] public long recipeId;
				[Key(2)] public int amount;
				[Key(3)] public int timeOverallPerRecipeMs;
				[Key(4)] public int timeLeftForCurrentMs;
				[Key(5)] public bool hasStarted;
				[Key(6)] public bool inventoryFull;
			}
		}
		[MessagePackObject(false)] public class CharacterWaypointData
		{
			[Key(0)] public bool displayWaypointsAtHud = true;
			[Key(1)] public List<CharacterData.WaypointData> list_waypoints = new List<CharacterData.WaypointData>();
			[Key(2)] public bool displayWaypointsAtMap = true;
		}
		[MessagePackObject(false)] public class WaypointData
		{
			[Key(0)] public long id;
			[Key(1)] public int[] waypointPosition = new int[3];
			[Key(2)] public string waypointDescription;
			[Key(3)] public bool isVisible;
			[Key(4)] public string colorHexCode;
		}
		[MessagePackObject(false)] public class CameraToolData
		{
			[Key(0)] public bool showUI = true;
			[Key(1)] public bool showCharacters = true;
			[Key(2)] public bool showWaterMark = true;
			/// <summary>
			/// New saves store -1 for both distances. The root CamToolData uses the same -1
			/// defaults for its fog and shadow fields.
			/// </summary>
			[Key(3)] public float lastSetFogDistance = -1.0f;
			[Key(4)] public float lastSetShadowDistance = -1.0f;
			/// <summary>
			/// No initializer, so this is null until assigned or loaded.
			/// </summary>
			[Key(5)] public Character.ClientData.CameraToolData.CameraSettingsData[] cameraSettingsData;
			[Key(6)]public Dictionary<ulong, Character.ClientData.CameraToolData.SavedCameraPos> dict_savedCamPositions = new Dictionary<ulong, Character.ClientData.CameraToolData.SavedCameraPos>();
		}
	}
	[MessagePackObject(false)] public class ResearchData
	{
		[Key(0)] public List<long> list_researchedTechnology = new List<long>();
		[Key(1)] public long currentlyResearchingTemplateId;
		[Key(3)] public Dictionary<long, int> dict_endlessResearchLevels = new Dictionary<long, int>();
		[Key(4)] public bool researchSystemIsUnlocked;
		[Key(5)] public int unlockedMiningHardnessLevel;
		[Key(6)] public ulong nextResearchIdToSkipForTutorial;
	}
	[MessagePackObject(false)] public class TaskSystemData
	{
		/// <summary>
		/// A new save starts at -10000.
		/// </summary>
		[Key(0)] public int lastCompletedPriority = -10000;
		[Key(1)] public List<TaskSystemData.TaskData> list_taskData = new List<TaskSystemData.TaskData>();
		/// <summary>
		/// The union tag decides which subclass is created on read. Tags follow these attributes,
		/// not declaration order: 2 is TaskData_ResearchRequirement and 3 is
		/// TaskData_SuperBuildingRequirement. Any new subclass needs an unused tag, and existing
		/// tags must stay fixed.
		/// </summary>
		[Union(0, typeof(TaskSystemData.TaskData_ItemRequirement))]
		[Union(1, typeof(TaskSystemData.TaskData_BuildingRequirement))]
		[Union(2, typeof(TaskSystemData.TaskData_ResearchRequirement))]
		[Union(3, typeof(TaskSystemData.TaskData_SuperBuildingRequirement))]
		[Union(4, typeof(TaskSystemData.TaskData_ItemEquipped))]
		[Union(5, typeof(TaskSystemData.TaskData_NarrativeRequirement))]
		[Union(6, typeof(TaskSystemData.TaskData_StatsRequirement))]
		[MessagePackObject(false)] public abstract class TaskData
		{
			/// <summary>
			/// Base keys 0 and 1 are shared by every subclass, which is why each subclass field
			/// starts at key 2. New subclass fields must avoid 0 and 1.
			/// </summary>
			[Key(0)] public int uniqueId;
			[Key(1)] public bool isCompleted;
		}
		[MessagePackObject(false)] public class TaskData_ItemRequirement : TaskSystemData.TaskData
		{
			[Key(2)] public int amountProgress;
		}
		[MessagePackObject(false)] public class TaskData_BuildingRequirement : TaskSystemData.TaskData
		{
			[Key(2)] public int amountProgress;
		}
		[MessagePackObject(false)] public class TaskData_SuperBuildingRequirement : TaskSystemData.TaskData
		{
			[Key(2)] public int amountProgress;
		}
		[MessagePackObject(false)] public class TaskData_ResearchRequirement : TaskSystemData.TaskData
		{
		}
		[MessagePackObject(false)] public class TaskData_NarrativeRequirement : TaskSystemData.TaskData
		{
		}
		[MessagePackObject(false)] public class TaskData_ItemEquipped : TaskSystemData.TaskData
		{
			/// <summary>
			/// TaskData_ItemEquipped keeps its own isDone at key 2, next to the inherited
			/// isCompleted.
			/// </summary>
			[Key(2)] public bool isDone;
		}
		[MessagePackObject(false)] public class TaskData_StatsRequirement : TaskSystemData.TaskData
		{
		}
	}
	[MessagePackObject(false)] public class InfoDatabaseData
	{
		[Key(0)] public List<ulong> list_globallyUnlockedMessages = new List<ulong>();
	}
	[MessagePackObject(false)] public class NarrativeData
	{
		/// <summary>
		/// Maps a ulong to a string.
		/// </summary>
		[Key(0)] public Dictionary<ulong, string> dict_activatedTriggers = new Dictionary<ulong, string>();
		[Key(1)] public QuestSystemData questSystemData = new QuestSystemData();
		[MessagePackObject(false)] public class QuestSystemData
		{
			[Key(0)] public List<ulong> list_availableQuests = new List<ulong>();
			[Key(1)] public List<ulong> list_unavailableQuests = new List<ulong>();
			[Key(2)] public List<ulong> list_acceptedQuests = new List<ulong>();
			[Key(3)] public List<ulong> list_completedQuests = new List<ulong>();
			[Key(4)] public List<ulong> list_openMilestoneQuests = new List<ulong>();
			[Key(5)] public List<ulong> list_completedMilestoneQuests = new List<ulong>();
			/// <summary>
			/// A HashSet, so adding an id twice keeps a single entry. The other quest collections
			/// are lists and can hold duplicates.
			/// </summary>
			[Key(6)] public HashSet<ulong> hs_acceptedQuestsComplete = new HashSet<ulong>();
		}
	}
	[MessagePackObject(false)] public class CamToolData
	{
		[Key(0)] public bool uiVisible = true;
		[Key(1)] public bool charactersVisible = true;
		[Key(2)] public bool charactersIdleAnim = true;
		/// <summary>
		/// Holds abstract GhostCameraBase elements, so each one is written with its union tag from
		/// GhostCameraBase.
		/// </summary>
		[Key(4)] public List<GhostCameraBase> list_savedGhostCameraPositions = new List<GhostCameraBase>();
		[Key(5)] public float cameraFogDistance = -1f;
		[Key(6)] public bool waterMarkVisible = true;
		[Key(7)] public float shadowDistance = -1;
	}
	/// <summary>
	/// Tags 0 to 2 select Default, Circle and POI.
	/// </summary>
	[Union(0, typeof(GhostCameraDefault))]
	[Union(1, typeof(GhostCameraCircle))]
	[Union(2, typeof(GhostCameraPOI))]
	[MessagePackObject(false)] public abstract class GhostCameraBase
	{
		[Key(0)] public string name;
		/// <summary>
		/// camType is an ordinary stored int, separate from the union tag that picks the subclass.
		/// </summary>
		[Key(1)] public int camType;
		[Key(2)] public float camSpeed;
		[Key(3)] public float camSpeedAdjustInterval;
		[Key(4)] public float mouseXSensitivity;
		[Key(5)] public float mouseYSensitivity;
		[Key(6)] public bool charactersVisible;
		[Key(7)] public bool autoSpeedUp;
		[Key(8)] public bool autoSpeedDown;
		[Key(9)] public bool autoSpeedLeft;
		[Key(10)] public bool autoSpeedRight;
		[Key(11)] public bool autoSpeedFwd;
		[Key(12)] public bool autoSpeedBwd;
	}
	[MessagePackObject(false)] public class GhostCameraDefault : GhostCameraBase
	{
		/// <summary>
		/// The base has no position, so each subclass declares its own fields from key 13 up.
		/// </summary>
		[Key(13)] public Vector3 pos;
		[Key(14)] public float[] orientationTopLevel;
		[Key(15)] public float[] orientationSubLevel;
	}
	[MessagePackObject(false)] public class GhostCameraCircle : GhostCameraBase
	{
		/// <summary>
		/// GhostCameraCircle and GhostCameraPOI have identical fields; only their union tag tells
		/// them apart in the data.
		/// </summary>
		[Key(13)] public Vector3 pos;
		[Key(14)] public float[] rot;
		[Key(15)] public float[] poiMarkerPos;
		[Key(16)] public bool poiVisible;
	}
	[MessagePackObject(false)] public class GhostCameraPOI : GhostCameraBase
	{
		[Key(13)] public Vector3 pos;
		[Key(14)] public float[] rot;
		[Key(15)] public float[] poiMarkerPos;
		[Key(16)] public bool poiVisible;
	}

	/// <summary>
	/// Major, minor and revision are written here. gameVersion_cl is stored separately at key 32.
	/// </summary>
	[Key(0)] public int gameVersion_major;
	[Key(1)] public int gameVersion_minor;
	[Key(2)] public int gameVersion_revision;

	[Key(3)] public bool isFirstGameStart;
	[Key(4)] public bool isDebug;
	[Key(5)] public long mapSpeed;
	[Key(14)] public long timeInTicks;
	[Key(18)] public long dayPercentage_fpm;
	[Key(22)] public long sunAngle_fpm;
	[Key(24)] public ulong savegameOwnerHash;

	[Key(6)] public List<ChunkData> list_chunks = new List<ChunkData>();
	[Key(7)] public List<CharacterData> list_characters = new List<CharacterData>();
	[Key(8)] public ServerJoinData serverJoinData = new ServerJoinData();
	/// <summary>
	/// 256 long slots on a new save; a loaded array keeps its stored length.
	/// </summary>
	[Key(9)] public long[] entityIdGen = new long[256];
	[Key(10)] public NarrativeData narrativeData = new NarrativeData();
	[Key(13)] public ResearchData researchData = new ResearchData();
	/// <summary>
	/// Starts with 127 entries, while buildingPartIdxLookupTable and liquidIdxLookupTable start
	/// with 256.
	/// </summary>
	[Key(16)] public long[] terrainIdxLookupTable = new long[127];
	[Key(17)] public long[] buildingPartIdxLookupTable = new long[256];
	[Key(19)] public LibData libData = new LibData();
	[Key(20)] public TaskSystemData taskSystemData = new TaskSystemData();
	[Key(23)] public MixedGeneralData mixedGeneralData = new MixedGeneralData();
	[Key(25)] public CamToolData camToolData = new CamToolData();

	[Key(26)] public ulong playedTime_totalSeconds;

	/// <summary>
	/// The field name keeps its own spelling, cubeAnalythicsData.
	/// </summary>
	[Key(27)] public CubeAnalyticsData cubeAnalythicsData = new CubeAnalyticsData();
	[Key(28)] public int finished30MinBlocks;
	[Key(29)] public RunningIdxTableData runningIdxTableData = new RunningIdxTableData();
	[Key(30)] public CharacterManagerData characterManagerData = new CharacterManagerData();
	[Key(31)] public InfoDatabaseData infoDatabaseData = new InfoDatabaseData();
	[Key(32)] public int gameVersion_cl;
	/// <summary>
	/// No initializer, so this is null on a new instance. The same holds for systemSaveData, the
	/// other system SaveData fields, worldName and playthroughId.
	/// </summary>
	[Key(33)] public LiquidSystemSaveData liquidSystemSaveData;
	[Key(34)] public int usedDebugToolsFlags;

	[Key(36)] public long[] liquidIdxLookupTable = new long[256];
	[Key(37)] public byte[] systemSaveData;

	/// <summary>
	/// Raw byte sections keyed by HashId. hashIdStrings maps ulong values to strings.
	/// </summary>
	[Key(38)] public Dictionary<HashId, byte[]> serializedSections = new Dictionary<HashId, byte[]>();
	[Key(39)] public Dictionary<ulong, string> hashIdStrings = new Dictionary<ulong, string>();

	[Key(41)] public ScannedChunkTrackingSystem.SaveData scanningSystemSaveData;
	[Key(42)] public MapLayerSystem.SaveData mapLayerSystemSaveData;
	/// <summary>
	/// A newly constructed save is marked as requiring the ore patch fixup and as not having had it
	/// applied.
	/// </summary>
	[Key(43)] public bool doesSaveRequireOrePatchFixup = true;
	[Key(44)] public bool hasOrePatchFixupBeenApplied = false;
	[Key(45)] public ChunkCellDebugSystem.SaveData chunkCellDebugSystemSaveData;
	/// <summary>
	/// Stored independently of serverJoinData.lastCompletedTickId at key 8.
	/// </summary>
	[Key(47)] public ulong lastProcessedTickId;
	/// <summary>
	/// Session settings are stored as ulong keys mapped to long values.
	/// </summary>
	[Key(48)] public Dictionary<ulong, long> sessionSettings = new Dictionary<ulong, long>();

	[Key(49)] public string worldName;
	[Key(50)] public int worldIdentifier;
	[Key(51)] public string playthroughId;
	[Key(52)] public int nextAutosaveId;
	[Key(53)] public OreVeinSpawningSystem.SaveData oreVeinSpawningSystemSaveData;
	[Key(54)] public bool skipTutorial;
	[Key(55)] public TintableObjectPatchingSystem.SaveData tintableObjectPatchingSystemSaveData;
}
