/*
 * GameRoot is the scene's singleton MonoBehaviour. It holds the UI, pool and camera references,
 * the lockstep timing and day/night constants, and the index tables for terrain, liquids, building
 * parts and templates. It also declares the P/Invoke entry points into the native simulation
 * library. Awake stores the instance in the static singleton, prepares the UI and resources, and
 * hands the rest of the startup to the InitializeGameRoot coroutine. Most static accessors read
 * straight through singleton, so they need Awake to have run first. Native code calls back into
 * the managed static methods marked MonoPInvokeCallback, for example to play a registered audio
 * clip by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using Rewired;
using System.Runtime.InteropServices;
using AOT;
using System.Runtime.ConstrainedExecution;
using PDX;
using MessagePack;
using Unity.Collections;
using UnityEngine.Profiling;
using static ExtensionMethods;

public partial class GameRoot : MonoBehaviour
{
	/// <summary>
	/// The simulation runs at 60 fixed ticks per second; the interval constants below are all
	/// derived from this rate.
	/// </summary>
	public const int LOCKSTEP_TICKS_PER_SECOND = 60;
	/// <summary>
	/// Integer form of the tick interval: 1000 / 60 = 16.67, truncated to 16 ms.
	/// </summary>
	public const int LOCKSTEP_INTERVAL_MS_INT = 16;
	/// <summary>
	/// Unrounded interval as a float, about 16.667 ms, for use where the truncation in the int form
	/// would add up over time.
	/// </summary>
	public const float LOCKSTEP_INTERVAL_MS_FLOAT = 1000.0f / LOCKSTEP_TICKS_PER_SECOND;
	/// <summary>
	/// The same interval as a long with the _fpm suffix, the form also used by dayPercentage_fpm
	/// and sunAngle_fpm, which are handed to native code.
	/// </summary>
	public const long LOCKSTEP_INTERVAL_MS_FPM = 166666L;
	private const int LOCKSTEP_CLIENT_TICK_BUFFER_MS = 300;
	/// <summary>
	/// The 300 ms client buffer expressed as whole ticks: 300 / 16.667 = 18, and the int cast
	/// truncates any fraction.
	/// </summary>
	private const int LOCKSTEP_CLIENT_TICK_BUFFER_COUNT = (int)(LOCKSTEP_CLIENT_TICK_BUFFER_MS / LOCKSTEP_INTERVAL_MS_FLOAT);

	/// <summary>
	/// Indexes passed to unmanagedSpinlock_acquire and unmanagedSpinlock_release, matching the 0,
	/// 1, 2 noted on those imports; each acquire needs a release with the same index.
	/// </summary>
	public const uint SEMAPHORE_IDX_ITEM_RENDER_CALCULATIONS = 0u;
	public const uint SEMAPHORE_IDX_JOB_MANAGER = 1u;
	public const uint SEMAPHORE_IDX_MAIN_THREAD = 2u;
	public const int BUILDING_PART_ARRAY_IDX_START = 128;

	/// <summary>
	/// Starts as None and is exposed read-only through the static SubState.
	/// </summary>
	private GameSubState subState = GameSubState.None;
	private Beryl.BerylGameServer berylServer;

	/// <summary>
	/// The setter is private, so only GameRoot code can replace the world instance.
	/// </summary>
	public static RENMETIX.World World { get; private set; }

	/// <summary>
	/// Reads through singleton without a null check, so it throws if used before Awake has assigned
	/// the instance.
	/// </summary>
	public static GameSubState SubState { get { return singleton.subState; } }

	public Beryl.BerylGameServer GameServer { get { return berylServer; } }

	public Camera mainCamera;

	[HideInInspector] public Camera activeCamera;  //this camera is used in the construction mode

	public GameObject serverConnectionLostFrame;
	public ScreenPanelRaycaster screenPanelRaycaster;

	public GameObjectPool audioSourceObjectPool;
	public GameObjectPool assemblyLineColliderGoObjectPool;
	public GameObjectPool goObjectPool_sppItemSlot_doubleText;
	public GameObjectPool goObjectPool_sppItemSlot_singleText;
	public GameObjectPool goObjectPool_sppItemSlot_noText;
	public GameObjectPool goObjectPool_sppItemSlot_singleTextWithProgressBar;
	public GameObjectPool goObjectPool_sppItemElementalSlot_doubleText;
	public GameObjectPool goObjectPool_storagePanelEntry;

	public DesyncOverlay desyncFrame;
	public GameObject blockUIRaycastPanel;             //this is used to block all UI Raycasts
	public GameObject serverSimulationPausedFrame;
	public HandheldGameObject prefab_handheldTablet;
	public AudioSource audioSource_backgroundMusic;
	public GameObject blockScratchRendererContainer;
	public PostProcessVolume postProcessingVolume;
	public SkyboxManager skyboxManager;

	public GameObject uiRootGameObject;
	public UIText uiText_demolitionMode;
	public UIText uiText_freeMode;
	public TMPro.TextMeshProUGUI tmp_debugText;
	public UIText uiText_infoText;
	public UIText uiText_highVisibilityInfoText;
	public GameObject uiCanvas_default;
	public GameObject uiCanvas_alwaysOnTop;
	public GameObject uiCanvas_waypoints;
	public GameObject uiCanvas_scanIndicators;
	public GameObject worldWaypointsContainer;
	public GameObject playerWaypointsContainer;
	public Canvas uiCanvas_escapeMenu;
	public Canvas uiCanvas_map;
	public Canvas uiCanvas_powerGridFrame;
	public UIText uiText_hotkeysBottomRight;
	public UIText uiText_hotkey_inventory;
	public UIText uiText_hotkey_crafting;
	public UIText uiText_hotkey_research;
	public UIText uiText_hotkey_map;
	public UIText uiText_hotkey_tablet;
	public UIText uiText_hotkey_light;
	public UIText uiText_hotkey_demolitionMode;
	public UIText uiText_hotkey_infoDB;
	public GameObject gameObject_infoDbUnreadBG;
	public UIText uiText_unreadInfoDbCount;
	public UIText uiText_cameraToolEnabled;
	public Canvas uiCanvas_hotkeyBar;
	public Canvas uiCanvas_compass;
	public Canvas uiCanvas_misc;
	public Canvas uiCanvas_waypoint;
	public CanvasGroup uiCanvasGroup_waypoint;
	public Canvas uiCanvas_chat;
	public Canvas uiCanvas_critterInteraction;
	public Canvas uiCanvas_topRight;
	public Canvas uiCanvas_modularBuildingManagerFrame;
	public Canvas uiCanvas_skyPlatformFrame;
	public ResearchPanelFrame researchPanelFrame;
	public GameObject uiFullScreenBlackOut;
	public RawImage rawImg_rotationDisplay;
	public GameObject canvasGO_rotationDisplay;
	public NativeCraftingQueue nativeCraftingQueue;
	public ItemActionBar itemActionBar;

	public CanvasGroup uiCanvasGroup_Root;
	public JetPackHUD uiJetpackHUD;
	public WaterMark watermarkTopLeft;
	public LoadingScreen loadingScreen;
	public TMPro.TextMeshProUGUI tmp_version;
	GameObject quantumConsole_rect;
	bool consoleHasCursorRequirement = false;

	public ulong sessionSettingsId_creativeMode;

	/// <summary>
	/// These session values are kept as fields here; the native side receives mapSeed as the first
	/// argument of initializeNativePlugin.
	/// </summary>
	ulong mapSeed;
	int worldIdentifier;
	bool skipTutorial;
	/// <summary>
	/// Autosave ids start at 1.
	/// </summary>
	int nextAutosaveId = 1;
	System.Threading.Thread autosaveThread;
	public WorldLayer[] worldLayers;

	RenderCharacter clientRenderCharacter;
	bool hasClientRenderCharacter;
	Character clientCharacter;

	// handheld related stuff
	HandheldGameObject handheldTabletBaseGO;
	HandheldTabletHH handheldTabletGO;
	bool gameObject_handheldTablet_visibilityTargetState = false;

	// lockstep stuff
	float lockstep_timePassed; // For now, we're storing this on the C# side, to not hassle to sync it up with native and serialize it into the savegames and stuff.
	LockstepEventContainer hostOnly_nextTickEventContainer; // Only used by host when retrieving the tick from native and has to broadcast all involved events.
	/// <summary>
	/// The host numbers ticks from 1 upward.
	/// </summary>
	ulong hostOnly_nextLockstepTickId = 1;
	ulong lastProcessedLockstepTickId;
	const int MAX_LOCKSTEP_EVENT_HISTORY = 25;

	// daynight stuff
	ulong timeInTicks;
	/// <summary>
	/// The _fpm suffix marks these as long values in the same form setSunAngleInNativeLib accepts.
	/// </summary>
	long dayPercentage_fpm;
	long sunAngle_fpm;

	// playtime stuff
	ulong playedTime_totalSeconds;

	/// <summary>
	/// One in-game day lasts 1800 real seconds, so TIME_SYSTEM_TICKS_PER_DAY is 1800 * 60 = 108000
	/// lockstep ticks.
	/// </summary>
	public const ulong TIME_SYSTEM_24H_IN_REAL_SECONDS = 1800;
	// 1 in-game day == 30 irl minutes
	public const ulong TIME_SYSTEM_TICKS_PER_DAY = TIME_SYSTEM_24H_IN_REAL_SECONDS * LOCKSTEP_TICKS_PER_SECOND;

	public const int MINING_EFFICIENCY_UPGRADE_PER_RESEARCH_LEVEL_PERCENT = 10;

	ulong currentHandheld_templateIdx;
	HandheldGameObject currentHandheld_gameObject;

	bool isMultiplayerEnabled;
	bool isDebugMode;
	bool _gameInitDone = false;

	/// <summary>
	/// Each member is a distinct bit, so several tools can be recorded in one int; NONE is 0 and
	/// never matches a mask test.
	/// </summary>
	[Flags]
	public enum eUsedDebugToolsFlags {
		NONE						= 0,
		CHANGE_PLACEMENT_GRID_SIZE	= 1 << 0,
		USED_DEBUG_ITEMS			= 1 << 1,
		CONSOLE_CMD_EXECUTED		= 1 << 2,
		ItemSpawn					= 1 << 3,
		AdvancedDayNightCycle		= 1 << 4,
		SpawnedBenchmarkFactory		= 1 << 5
	}
	/// <summary>
	/// Holds eUsedDebugToolsFlags bits as a plain int; setUsedDebugToolsFlag sets them and onError
	/// reports them.
	/// </summary>
	int usedDebugToolsFlags = 0; // eUsedDebugToolsFlags

	/// <summary>
	/// One entry per processed lockstep event, recording the tick it ran on and the event's runtime
	/// type; onError prints them as "tick: TypeName".
	/// </summary>
	public class LockstepDebugHistoryEntry {
		public ulong tick;
		public Type type;
	}

	/// <summary>
	/// ORs the bit in, so setting the same flag twice leaves the value unchanged; the call does
	/// nothing while no GameRoot exists.
	/// </summary>
	public static void setUsedDebugToolsFlag(eUsedDebugToolsFlags flag) {
		if (singleton != null) {
			singleton.usedDebugToolsFlags |= (int)flag;
		}
	}

	public static WorldLayer[] getWorldLayers() { return singleton.worldLayers; }

	public static ulong LastProcessedLockstepTickId { get { return singleton.lastProcessedLockstepTickId; } }

	/// <summary>
	/// Unlike IsMultiplayerEnabled, this and the debug-mode and desync accessors below do not check
	/// singleton for null.
	/// </summary>
	public static bool IsHostMode { get { return singleton.isHostMode; } }
	/// <summary>
	/// Returns false when no GameRoot exists, so it can be queried before the scene is set up.
	/// </summary>
	public static bool IsMultiplayerEnabled { get { return singleton != null && singleton.isMultiplayerEnabled; } }
	public static bool IsDebugMode { get { return singleton.isDebugMode; } }
	/// <summary>
	/// True only for a multiplayer client that is not the host: host in multiplayer gives false,
	/// client in multiplayer gives true, and single player gives false.
	/// </summary>
	public static bool UseVisualInventory { get { return !IsHostMode && IsMultiplayerEnabled; } }
	/// <summary>
	/// These three flags come from sessionDesyncSettings.
	/// </summary>
	public static bool UseDesyncDebugging { get { return singleton.sessionDesyncSettings.useDesyncDebugging; } }
	public static bool UseVerboseDesyncChecks { get { return singleton.sessionDesyncSettings.useVerboseDesyncChecks; } }
	public static bool UseLowPerformanceDesyncDebugChecks { get { return singleton.sessionDesyncSettings.useLowPerformanceDesyncDebugChecks; } }
	public static System.DateTime LastTimeSavegameCompleted { get => singleton.lastTimeSavegameCompleted; }

	DragHelperGO dragHelperGO;
	DragHelperGO dragHelperGO_bulkDemolish;
	RaycastHit[] hitResults_interactableObjects;

	long dayPercentageWhenDayNightCycleDisabled = 0;

	int finished30MinBlocks = 0;

	InteractableObject pendingInteractableObjectHighlight;
	bool debugCommandsEnabled;

	public static int Finished30MinBlocks { get => singleton.finished30MinBlocks; }

	/// <summary>
	/// False both before any GameRoot exists and until _gameInitDone is set.
	/// </summary>
	public static bool IsGameInitDone { get { return singleton != null && singleton._gameInitDone; } }
	public static bool IsDayNightCycleEnabled { get { return singleton == null || singleton.isDayNightCycleVisualsEnabled; } } // Fallback to true, to allow daynight lookups during world setup etc.

	public static void registerInfoDbTemplateForEquipmentModeChange(InfoDatabaseTemplate template) {
		singleton.list_infoDbPagesUnlockedByEquipmentModeChange.Add(template);
	}

	/// <summary>
	/// Returns the field's own HashSet instance, so changes a caller makes affect GameRoot's set as
	/// well.
	/// </summary>
	public static HashSet<ulong> getGloballyUnlockedInfoDbPageHashSet() {
		return singleton.hs_globallyUnlockedInfoDbPages;
	}

	#region indexing
	public static LookupTable TerrainIdxLookupTable { get { return singleton.terrainIdxLookupTable; } }
	/// <summary>
	/// Counts slots, not entries: with highestExistingKey 4 this returns 5, even if some keys below
	/// 4 are unused.
	/// </summary>
	public static int TerrainCount { get { return singleton.terrainIdxLookupTable.highestExistingKey + 1; } }

	public static LookupTable LiquidIdxLookupTable { get { return singleton.liquidIdxLookupTable; } }
	public static int LiquidCount { get { return singleton.liquidIdxLookupTable.highestExistingKey + 1; } }

	public static LookupTable BuildingPartIdxLookupTable { get { return singleton.buildingPartIdxLookupTable; } }
	/// <summary>
	/// Computed the same way as TerrainCount, as the highest key plus one.
	/// </summary>
	public static int BuildingPartCount { get { return singleton.buildingPartIdxLookupTable.highestExistingKey + 1; } }

	public static RunningIdxTable<ItemTemplate> RunningIdxTable_itemTemplates_all { get { return singleton.runningIdxTable_itemTemplates_all; } }
	public static RunningIdxTable<BuildableObjectTemplate> RunningIdxTable_buildableObjects_all { get { return singleton.runningIdxTable_buildableObjects_all; } }
	public static RunningIdxTable<BuildableObjectTemplate> RunningIdxTable_buildableObjects_energyProducer { get { return singleton.runningIdxTable_buildableObjects_energyProducer; } }
	public static RunningIdxTable<BuildableObjectTemplate> RunningIdxTable_buildableObjects_transformer { get { return singleton.runningIdxTable_buildableObjects_transformer; } }
	public static RunningIdxTable<ElementTemplate> RunningIdxTable_elementTemplates_all { get { return singleton.runningIdxTable_elementTemplates_all; } }
	public static RunningIdxTable<CraftingRecipe> RunningIdxTable_craftingRecipes_all { get { return singleton.runningIdxTable_craftingRecipes_all; } }
	public static RunningIdxTable<CraftingTag> RunningIdxTable_craftingTags_all { get { return singleton.runningIdxTable_craftingTags_all; } }
	public static RunningIdxTable<IDataSignal> RunningIdxTable_dataSignals_all { get { return singleton.runningIdxTable_dataSignals_all; } }

	/// <summary>
	/// Upper limits on the number of entries for each lookup table and running-index table above.
	/// </summary>
	public const int MAX_TERRAIN_COUNT						= 127;
	public const int MAX_LIQUID_COUNT						= 256;
	public const int MAX_BUILDING_PART_COUNT				= 256;
	public const int RUNNING_IDX_MAX_COUNT_ITEM_TEMPLATE_ALL		= 512;
	public const int RUNNING_IDX_MAX_COUNT_BOT_ALL					= 512;
	public const int RUNNING_IDX_MAX_COUNT_BOT_ENERGY_PRODUCER		= 32;
	public const int RUNNING_IDX_MAX_COUNT_BOT_TRANSFORMER			= 16;
	public const int RUNNING_IDX_MAX_COUNT_ELEMENT_TEMPLATE_ALL		= 512;
	public const int RUNNING_IDX_MAX_COUNT_CRAFTING_RECIPE_ALL		= 1024;
	public const int RUNNING_IDX_MAX_COUNT_CRAFTING_TAG_ALL			= 512;
	public const int RUNNING_IDX_MAX_COUNT_DATA_SIGNAL				= 512;
	#endregion

	int audioClipArrayCount = 0; // not the actual size of the internal c# array, but the amount of "real" entries.

	bool debugTextEnabled = false;
	int debugTextMode = 0;

	bool exitToMainMenuCalled;
	bool radialMenuVisible;
	float timeSinceLastAutoSave;
	float pingDistributionTimer;

	const float DRAG_TIMER_THRESHOLD = 0.15f;
	bool dragModeWaitingForTimer;
	bool dragModeActive;
	float dragModeActiveTimer;
	BuildableObjectTemplate dragMode_lastBot;
	int dragPipeMode;

	bool oneTimeCharacterChecksDone;
	bool flashLightNotificationHasBeenSent;
	BuildableObjectGO conveyorPickUpTarget;
	ulong assemblyLineObjectPickUpTargetId;
	float conveyorPickUpTargetTimer;
	float assemblyLineObjectPickUpTargetTimer;
	bool blockBuildUntilMouse0Up;
	float pickupItemFromBeltTimer;
	float timer_passedGameTime;
	float telemetry_fpsAvg_deltaTime;
	int bulkDemolitionState;
	int bulkDemolish_dragWallLock;
	float mpBuildModeLastSynced;
	float timer_telemetryRegularUpdate;
	PowerLineGO powerLinePreview;
	NativeArray<Vector3> powerlineRenderPointQueryArray;

	/// <summary>
	/// Starts as true; timer_noLockstepData is kept alongside it.
	/// </summary>
	private bool _hasLockstepDataAvailable = true;
	private float timer_noLockstepData = 0.0f;

	/// <summary>
	/// The client-side desync state starts cleared: no hash, not desynced, not ignoring desyncs.
	/// </summary>
	private ulong _localDesyncHash = 0;
	private bool clientOnly_lockstepHasDesynced = false;
	private bool clientOnly_ignoreDesyncs = false;
	DesyncDebugData currentDesyncDebugData = null;

	int radialMenuBlockCount;
	int uiInfoTextFrameCounter;
	HighlighterBoxSystem highlighterBoxSystem;
	bool exitGameQueued;
	GameExitDestination exitGameDestination;
	bool exitSavegameCreationStateAtNextFrame;
	bool exitCatchupAtNextFrame;
	bool exitGameCleanupNextFrame;

	/// <summary>
	/// Sets the frame cap and version label, hides the status overlays, applies UI scale and
	/// initializes resources, then shows the loading screen and starts the InitializeGameRoot
	/// coroutine for the remaining setup.
	/// </summary>
	private void Awake() {

		// Assigned first so that the static accessors and registration methods called later in
		// Awake can reach this instance.
		singleton = this;
		// Stores the hash of the creative-mode session setting key, computed by
		// SessionSettingsTemplate.generateStringHash.
		sessionSettingsId_creativeMode = SessionSettingsTemplate.generateStringHash("_base_creative_mode");

		// The frame cap is taken from the saved settings.
		Application.targetFrameRate = GlobalStateManager.getSettingsData().frameCap;
		// Builds the version label from the major, minor and revision numbers plus the app
		// revision, joined with dots.
		tmp_version.text = ResourceDB.resourceLinker.version_major + "." + ResourceDB.resourceLinker.version_minor + "." + ResourceDB.resourceLinker.version_revision + "." + AppVersion.GetRevision();

		tmp_debugText.gameObject.SetActive(false);
		uiText_infoText.setText("");
		uiText_highVisibilityInfoText.setText("");
		desyncFrame.gameObject.SetActive(false);
		blockUIRaycastPanel.SetActive(false);
		serverSimulationPausedFrame.SetActive(false);
		uiFullScreenBlackOut.SetActive(false);
		setUnreadInfoDbMessageCounter(0);

		// Only scalers in ConstantPixelSize mode are collected, and this happens before
		// applyUIScale runs so that it has the list to work on.
		foreach (CanvasScaler canvasScaler in uiRootGameObject.GetComponentsInChildren<CanvasScaler>()) {
			if (canvasScaler.uiScaleMode == CanvasScaler.ScaleMode.ConstantPixelSize) {
				list_canvasScalersAffectedByUiScale.Add(canvasScaler);
			}
		}
		applyUIScale();

		ResourceDB.InitOnGameSceneEntry();// this is placed here because some of the resources needs the native lib to be initialized, 
										  //and for that we dont know the scene load order. It's easier to init here since it has to wait for the native plugin
		dragModeWorkingData.init();

		// Makes a square image 20% of the screen width on each side; on a 1920-wide display that
		// is 384 x 384.
		rawImg_rotationDisplay.rectTransform.sizeDelta = new Vector2(Screen.currentResolution.width * 0.2f, Screen.currentResolution.width * 0.2f);
		canvasGO_rotationDisplay.transform.position = Vector3.zero;
		rawImg_rotationDisplay.rectTransform.position += new Vector3(canvasGO_rotationDisplay.transform.position.x, 0, 0);

		loadingScreen.gameObject.SetActive(true);
		loadingScreen.init(19, PoMgr._po("GAME_ROOT_INIT_BASIC_COMPONENTS", "Initialize basic components..."));
		// Setup after this point runs inside the coroutine, spread over later frames rather than
		// within Awake.
		StartCoroutine(InitializeGameRoot());

		// Subscribes onError so that the diagnostics below are logged whenever ErrorReporter
		// raises an error.
		ErrorReporter.onError += onError;
	}

	/// <summary>
	/// Logs the recent lockstep event history and the debug tools used in this session, to give
	/// context for a reported error.
	/// </summary>
	private void onError() {
		// Count is read before the loop so the header shows how many entries the queue held.
		string lockstepHistoryLog = string.Format("Last {0} processed lockstep events:\n\nTick, Event:", processedLockstepEventHistory.Count);
		// Dequeue empties the history as it is printed, so a second error logs an empty history
		// until new events are recorded.
		while (processedLockstepEventHistory.Count > 0) {
			LockstepDebugHistoryEntry entry = processedLockstepEventHistory.Dequeue();
			lockstepHistoryLog += string.Format("\n{0}: {1}", entry.tick, entry.type.Name);
		}

		string debugToolsLog = "\nUsed Debug Tools: ";
		if (usedDebugToolsFlags == 0) {
			debugToolsLog += "None";
		} else {
			bool isFirstFlag = true;
			// Walks every enum value and appends the names of set bits joined by "|". For example,
			// flags 5 (bits 0 and 2) produce "CHANGE_PLACEMENT_GRID_SIZE|CONSOLE_CMD_EXECUTED".
			// NONE is skipped because masking with 0 is always 0.
			foreach (eUsedDebugToolsFlags flag in typeof(eUsedDebugToolsFlags).GetEnumValues()) {
				if ((usedDebugToolsFlags & (int)flag) != 0) {
					if (!isFirstFlag) {
						debugToolsLog += "|";
					}
					isFirstFlag = false;
					debugToolsLog += flag.ToString();
				}
			}
		}

		Debug.Log(debugToolsLog);
		Debug.Log(lockstepHistoryLog);
	}

	/// <summary>
	/// Hands out indexes in registration order, 0 for the first clip, 1 for the second, and so on;
	/// native code later passes the index back to nativePlayAudioClipAtPosition.
	/// </summary>
	public static int registerAudioClipForNativeAccess(AudioClip ac) {
		// Returns 0 without registering anything when no GameRoot exists.
		if (singleton == null) {
			return 0;
		}
		// When every slot of audioClipArray is taken, the clip is not stored; the method logs an
		// error and returns 0.
		if (singleton.audioClipArrayCount >= singleton.audioClipArray.Length) {
			Debug.LogError("registerAudioClipForNativeAccess: max amount of audio clips registered.");
			return 0;
		}
		int newIdx = singleton.audioClipArrayCount;
		singleton.audioClipArray[newIdx] = ac;
		singleton.audioClipArrayCount++;
		return newIdx;
	}

	/// <summary>
	/// The attribute marks this static method as callable from native code, which AOT compilation
	/// needs for reverse P/Invoke through the _nativePlayAudioClipAtPosition delegate type.
	/// </summary>
	[MonoPInvokeCallback(typeof(_nativePlayAudioClipAtPosition))]
	public static void nativePlayAudioClipAtPosition(int audioClipIdx, v3 pos) {
		// Indexes at or above the registered count have no clip stored, so they are logged and
		// ignored.
		if (audioClipIdx >= singleton.audioClipArrayCount) {
			Debug.LogError("nativePlayAudioClipAtPosition: invalid idx: " + audioClipIdx);
			return;
		}
		// Converts the native v3 to a Unity Vector3 before passing it on to AudioManager.
		AudioManager.playSoundEffectAtPosition(singleton.audioClipArray[audioClipIdx], pos.toUnityV3(), 1f, 15f);
	}

	#region Callbacks from native code

	/// <summary>
	/// These delegate types fix the signatures that native code uses to call the matching managed
	/// methods.
	/// </summary>
	public delegate void _nativePlayAudioClipAtPosition(int audioClipIdx, v3 pos);
	public delegate void _pushChunkGenerationForBenchmarkTests(ulong cidx);

	#endregion

	#region exported static methods

	/// <summary>
	/// Native code calls this during benchmark tests. It builds a CreateChunkAsyncEvent for the
	/// given chunk index and processes it at once, on the calling thread.
	/// </summary>
	[MonoPInvokeCallback(typeof(_pushChunkGenerationForBenchmarkTests))]
	public static void pushChunkGenerationForBenchmarkTests(ulong cidx) {
		new CreateChunkAsyncEvent(cidx).processEvent();
	}

	/// <summary>
	/// Returns the square of i, so 3 gives 9.
	/// </summary>
	public static int cs_inc(int i) {
		return i * i;
	}

	#endregion

	#region native stuff

	/// <summary>
	/// Exported by the native library that the other DllImport declarations in this class bind to.
	/// </summary>
	[DllImport("FoundryNative")] public static extern uint getCompilerVersion();

	// initializeNativePlugin
	[DllImport("FoundryNative")] private static extern void initializeNativePlugin(ulong mapSeed, IOBool isMultiplayer, IOBool isHostMode, IOBool useDesyncDebugging, IOBool useVerboseDesyncChecks, IOBool useLowPerformanceDesyncDebugChecks, IOBool useVisualInventories, IOBool isDebugMode, long libVersion_major, long libVersion_minor, long libVersion_revision, long libVersion_cl, int jobQueueThreadCount, IOBool shouldLimitNumberOfErrorsLogged, IOBool isEditor, IOBool isDedicatedServer, IOBool isDemo);

	// cleanupNativePlugin
	[DllImport("FoundryNative")] private static extern void cleanupNativePlugin();

	[DllImport("FoundryNative")] private static extern IOBool isNativePluginBuiltInRelease();

	// chunks_registerTerrainType
	[DllImport("FoundryNative")] private static extern void chunks_registerTerrainType(byte byteIdx, byte texIdx_default, byte texIdx_side, byte texIdx_bottom, byte mapColor_r, byte mapColor_g, byte mapColor_b, uint flags, uint decorFlags, IOBool hasEdgeMask, IOBool hasTrim);

	// chunks_createVoxelMesher
	[DllImport("FoundryNative")] private static extern unsafe int chunks_createVoxelMesher(int* terrainToMesh, int terrainToMeshCount, int uniqueMeshCount, int lodCount, byte priority);

	// chunks_addVoxelMeshToMesher
	[DllImport("FoundryNative")] private static extern unsafe void chunks_addVoxelMeshToMesher(int voxelMesherId, int meshId, int lod, Vector3* positions, Vector3* normals, int* triangles, int vertexCount, int triangleCount);

	// chunks_setTerrainTypeVoxelMesher
	[DllImport("FoundryNative")] private static extern void chunks_setTerrainTypeVoxelMesher(int terrainIdx, int voxelMesherId);

	// validateVoxelMeshers
	[DllImport("FoundryNative")] public static extern void validateVoxelMeshers();

	// chunks_registerOreType
	[DllImport("FoundryNative")] private static extern void chunks_registerOreType(ulong id, uint byteIdx, uint minHeight, uint maxHeight, int oreSpawnFlags, uint minSizeX, uint minSizeY, uint minSizeZ, uint maxSizeX, uint maxSizeY, uint maxSizeZ, uint sizeRng, uint averageYield, long yieldVariety_fpm, uint depthIncreasePerTile, uint chancePerChunk_ground, uint chancePerChunk_surface);

	// chunks_registerFixedOrePatchData
	[DllImport("FoundryNative")] private static extern void chunks_registerFixedOrePatchData(ulong id, int startChunkPosX, int startChunkPosZ, int endChunkPosX, int endChunkPosZ, int startLocationYModifier, int miningHardnessSpawnLayer);

	// chunks_registerReservoirType
	[DllImport("FoundryNative")] private static extern void chunks_registerReservoirType(ulong id, ulong elementId, long maxContent, byte terrainByteIdx, long minContent, uint minHeight, uint maxHeight, uint minSizeX, uint minSizeY, uint minSizeZ, uint maxSizeX, uint maxSizeY, uint maxSizeZ, long contentIncreasePerTile, uint oreSpawnFlags, uint chancePerChunk_ground, uint chancePerChunk_surface, int oreStartChunkX, int oreStartChunkZ);

	// chunks_registerBuildingPartType
	[DllImport("FoundryNative")] private static extern void chunks_registerBuildingPartType(ulong buildableObjectTemplateId, byte byteIdx, byte texIdx_default, byte texIdx_side, byte texIdx_bottom);

	// chunks_createVoxelTiler
	[DllImport("FoundryNative")] private static extern unsafe void chunks_createVoxelTiler(byte byteIdx, int* textureMapping, uint textureMappingCount);

	// decompressZSTD_getRequiredBufferSize
	[DllImport("FoundryNative")] public static extern ulong decompressZSTD_getRequiredBufferSize(byte[] data, ulong dataSize);

	// decompressZSTD
	[DllImport("FoundryNative")] public static extern IOBool decompressZSTD(byte[] data, ulong dataSize, byte[] zstdBuffer, ulong zstdBufferSize, ref uint errorCodeOut, ref ulong decompressedDataSizeOut);

	// chunks_registerMapColorPriority
	[DllImport("FoundryNative")] public static extern void chunks_registerMapColorPriority(byte priority, byte a, byte r, byte g, byte b);

	// unmanagedSpinlock_acquire
	[DllImport("FoundryNative")] public static extern void unmanagedSpinlock_acquire(uint idx);// 0, 1, 2

	// unmanagedSpinlock_release
	[DllImport("FoundryNative")] public static extern void unmanagedSpinlock_release(uint idx);// 0, 1, 2

	// savegameManager_prepareSavegame
	[DllImport("FoundryNative")] public static extern void savegameManager_prepareSavegame();

	// savegameManager_populateSavegame
	[DllImport("FoundryNative")] public static extern IOBool savegameManager_populateSavegame();

	// savegameManager_finalizeSavegame
	[DllImport("FoundryNative")] public static extern uint savegameManager_finalizeSavegame(); // count of uncompressed bytes needed

	// savegameManager_populateByteData
	[DllImport("FoundryNative")] public static extern void savegameManager_populateByteData(byte[] data, uint size);

	// savegameManager_loadData
	[DllImport("FoundryNative")] public static extern void savegameManager_loadData(byte[] data, uint size, uint savegameVersion_major, uint savegameVersion_minor, uint savegameVersion_revision, int savegameVersion_cl, IOBool isGlobalRawDateCompressed);

	// savegameManager_serializeInPlace
	[DllImport("FoundryNative")] public static extern ulong savegameManager_serializeInPlace(byte[] data, ulong dataLength); // data serialized into data array directly. Needs size given to it. Returns total size of data, which can be larger than dataLength if the function was run before with the same data.

	// lockstepTickUpdate_eventLevelActions
	[DllImport("FoundryNative")] public static extern void lockstepTickUpdate_eventLevelActions(ulong tickId, ref ulong hashOut);

	// lockstep_tickUpdate
	[DllImport("FoundryNative")] public static extern void lockstep_tickUpdate(ulong tickId, ref ulong hashOut);

	/// <summary>
	/// These populate calls fill the DesyncDebugData hash objects passed in, covering general,
	/// logistics, sky platform and character state.
	/// </summary>
	[DllImport("FoundryNative")] public static extern void lockstepSimulation_populateHashData(DesyncDebugData.NativeHashData out_generalHashData);

	[DllImport("FoundryNative")] public static extern void lockstepSimulation_populateLogisticsSystemHashData(DesyncDebugData.NativeLogisticsSystemHashData out_logisticsSystemHashData);

	[DllImport("FoundryNative")] public static extern void lockstepSimulation_populateSkyPlatformSystemHashData(DesyncDebugData.NativeSkyPlatformSystemHashData out_skyPlatformSystemHashData);

	[DllImport("FoundryNative")] public static extern void lockstepSimulation_populateCharacterHashData(DesyncDebugData.NativeCharacterHashData out_characterHashData);

	/// <summary>
	/// Builds the desync debug text on the native side and returns an int; the getter below then
	/// copies that text into a caller-supplied buffer.
	/// </summary>
	[DllImport("FoundryNative")] public static extern int lockstepSimulation_generateDesyncDebugString();

	/// <summary>
	/// The buffer is a raw pointer, so the caller has to keep it fixed in memory for the whole
	/// call, with bufferLength bytes available to write into.
	/// </summary>
	[DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe void lockstepSimulation_getDesyncDebugString(byte* buffer, int bufferLength);

	[DllImport("FoundryNative")] public static extern void nativeRenderUpdate();

	/// <summary>
	/// EntryPoint binds this managed name to the native setSunAngle export, and the angle is passed
	/// in the same _fpm form as the sunAngle_fpm field.
	/// </summary>
	[DllImport("FoundryNative", EntryPoint = "setSunAngle")] public static extern void setSunAngleInNativeLib(long sunAngle_fpm);

	// registerInteropString
	[DllImport("FoundryNative")] public static extern uint registerInteropString(byte[] str, uint strLength);

	// waitUntilAllChunksForInitialStartup
	[DllImport("FoundryNative")] public static extern IOBool waitUntilAllChunksForInitialStartup(int amountOfChunksRequired);

	#region belt upgrade stuff
	// buildingManager_conveyorSystemUpgradeHandler
	[DllImport("FoundryNative")] public static extern void buildingManager_conveyorSystemUpgradeHandler(
		ulong lookTargetEntityId, int mode, ulong selectedItem_buildableObjectTemplateId,
		ref byte out_hasItemForInitialReplace, ref int out_straightCount, ref int out_slopeCount, ref int out_missingStraights, ref int out_missingSlopes, ref byte out_hasEnoughItems);

	// buildingManager_escalatorSystemUpgradeHandler
	[DllImport("FoundryNative")] public static extern void buildingManager_escalatorSystemUpgradeHandler(
		ulong lookTargetEntityId, int mode, ulong selectedItem_buildableObjectTemplateId,
		ref byte out_hasItemForInitialReplace, ref int out_itemCount, ref int out_missingItems, ref byte out_hasEnoughItems);
	#endregion

	#region debug stuff
	// _dbg_createBenchmarkFactory
	[DllImport("FoundryNative")] public static extern void _dbg_createBenchmarkFactory(int subfactoryId, int amountX, int amountY, int amountZ);

	// _dbg_createResourceDistributionMap
	[DllImport("FoundryNative")] public static extern void _dbg_createResourceDistributionMap(int amountX, int amountZ, int miningLayerHardness, IOBool showOreVeins, IOBool showOrePatches, IOBool generateDecor);

	// _dbg_profileCraftingCheck
	[DllImport("FoundryNative")] public static extern uint _dbg_profileCraftingCheck(uint amountToExecute);

	// registerNativeCB_dbgPushChunkGenerationForBenchmarkTests
	[DllImport("FoundryNative")] public static extern void registerNativeCB_dbgPushChunkGenerationForBenchmarkTests(_pushChunkGenerationForBenchmarkTests cb_dbgPushChunkGenerationForBenchmarkTests);
	#endregion

	#endregion native stuff
}
