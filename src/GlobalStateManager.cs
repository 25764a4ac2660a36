using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Beryl;
using RENMETIX;
using RENMETIX.ModKit;
using C3.Profiling;
using MessagePack;
using MessagePack.Resolvers;
using MessagePack.Unity;
using MessagePack.Unity.Extension;
using Rewired;
using Rewired.Integration.UnityUI;
using Rewired.UI.ControlMapper;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Game;

using Random = UnityEngine.Random;

public class GlobalStateManager : MonoBehaviour
{
    public static GlobalStateManager singleton = null; //singleton for easy world and playercharacter access

    private bool initDone;
    private string appSessionId = "";

    public static string beltDebugPath = "C:\\Users\\Admin\\Desktop\\CVDBG.txt";

    public enum GameState
    {
        Init,
        MainMenu,
        Game,
        WorldGenTest
    }

    private string dedicatedServerWorldPath = "";

    private int defaultChunkViewDistance = 6;
    private int defaultChunkLoadDistance = 8;

    public UIText uiText_progress;
    public Canvas progressCanvas;
    public UnityEngine.UI.Image uiImage_initBackgroundWidescreen;
    public Rewired.InputManager inputManager;
    public ControlMapper controlMapper;
    public Rewired.Player rewiredPlayer0;
    public Canvas controlMapperCanvas;
    public EventSystem eventSystem;
    public RewiredStandaloneInputModule rewiredInputModule;
    public GameObject genericStartupErrorMessage;
    private string mainMenu_message = "";

    private SettingsSaveData settingsSaveData;

    private GameState currentState;
    private GameSceneLoadData gameSceneLoadData;

    public SplashScreenManager splashScreenManager;

    public const string FOUNDRY_ASSET_BUNDLE_NAME = "foundry_main_bundle";
    public const string FOUNDRY_ASSET_BUNDLE_FOLDER = "AssetBundles/";

    private int cursorRequirements;
    private int cursorRequirementsSoft;
    private int blockClicksForFrameCount;
    private bool escapeBlockedBecauseOfControlMapper;

    public static string targetServerPassword = "";

    public Beryl.BerylGameClient berylClient = new BerylGameClient();

    private Dictionary<ulong, UIPresetTemplate> dict_uiPresets = new Dictionary<ulong, UIPresetTemplate>();

    private LinkedList<IEscapeCloseable> list_escapeCloseables = new LinkedList<IEscapeCloseable>();
    private LinkedList<IUIFrameListener> list_uiFrameListners = new LinkedList<IUIFrameListener>();

    private Dictionary<ulong, LanguageTemplate> dict_languages = new Dictionary<ulong, LanguageTemplate>();

    public List<ISettingsListener> onSettingsChangedCallbackListeners = new List<ISettingsListener>();
    public List<IGameStateListener> onGameStateChangedCallbackListeners = new List<IGameStateListener>();

    private List<VersionRange> list_safeVersionRanges = new List<VersionRange>();
    private List<VersionRange> list_brokenSavegameBarriers = new List<VersionRange>();

    private class VersionRange
    {
        public int major0;
        public int minor0;
        public int revision0;
        public int major1;
        public int minor1;
        public int revision1;

        public VersionRange(int major0, int minor0, int revision0, int major1, int minor1, int revision1)
        {
            this.major0 = major0;
            this.minor0 = minor0;
            this.revision0 = revision0;
            this.major1 = major1;
            this.minor1 = minor1;
            this.revision1 = revision1;
        }
    }

    //serialization / messages
    public static MessagePackSerializerOptions msgp_options_fast; // fast (non-compressed serialization)
    public static MessagePackSerializerOptions msgp_options_compact; // compact and compressed
    public static MessagePackSerializerOptions msgp_options_save_game; // uncompressed and compatible savegame

    public static bool showResetKeybindsWarning = false;
    public static bool hasInternetConnection = false;

    [DllImport("FoundryNative", EntryPoint = "registerNativeDebugCallback")]
    public static extern void registerNativeDebugCallback(_nativeDebugCallback cb_debugLog);

    public delegate void _nativeDebugCallback(IntPtr strPtr, int type);

    [DllImport("FoundryNative", EntryPoint = "registerNativeCB_invokeStaticMethod")]
    public static extern void registerNativeCB_invokeStaticMethod(_nativeStaticMethodCallback cb_invokeStaticMethod);

    public delegate void _nativeStaticMethodCallback(uint type);

    [DllImport("FoundryNative", EntryPoint = "registerNativeCB_drawGizmo")]
    public static extern void registerNativeCB_drawGizmo(_nativeDrawGizmosCallback cb_drawGizmo);

    public delegate void _nativeDrawGizmosCallback(
        float r,
        float g,
        float b,
        float a,
        uint type,
        Vector3 v3a,
        Vector3 v3b,
        float f1
    );

    [DllImport("FoundryNative", EntryPoint = "registerNativeCB_playAudioClipAtPosition")]
    public static extern void registerNativeCB_playAudioClipAtPosition(GameRoot._nativePlayAudioClipAtPosition cb_playAudioClipAtPosition);

    public static bool useSteamUserAPI() {
        return !GlobalStateManager.isDedicatedServer;
    }
    
    //Mod API or prefabs have no access to AppCFG, that's why this convenient access to the application sessionId is needed.
    public static string getAppSessionId() {
        return GlobalStateManager.singleton.appSessionId;
    }

    public static string setDedicatedServerWorldPath(string dedicatedServerWorldPath) {
        return GlobalStateManager.singleton.dedicatedServerWorldPath = dedicatedServerWorldPath;
    }

    public static string getDedicatedServerWorldPath() {
        return GlobalStateManager.singleton.dedicatedServerWorldPath;
    }

    public static int DefaultChunkViewDistance {
        get {
            return GlobalStateManager.singleton.defaultChunkViewDistance;
        }
        set {
            GlobalStateManager.singleton.defaultChunkViewDistance = value;
        }
    }

    public static int DefaultChunkLoadDistance {
        get {
            return GlobalStateManager.singleton.defaultChunkLoadDistance;
        }
        set {
            GlobalStateManager.singleton.defaultChunkLoadDistance = value;
        }
    }

    private IHttpClient m_HttpClient;
    public IHttpClient GetHttpClient() { return m_HttpClient; }

    public static void registerOnSettingsChangedListener(ISettingsListener listener)
    {
        singleton.onSettingsChangedCallbackListeners.Add(listener);
    }

    public static void registerOnGameStateChangedListener(IGameStateListener listener)
    {
        singleton.onGameStateChangedCallbackListeners.Add(listener);
    }

    public static void unregisterOnSettingsChangedListener(ISettingsListener listener)
    {
        if (singleton)
        {
            singleton.onSettingsChangedCallbackListeners.Remove(listener);
        }
    }

    public static void unregisterOnGameStateChangedListener(IGameStateListener listener)
    {
        if (singleton)
        {
            singleton.onGameStateChangedCallbackListeners.Remove(listener);
        }
    }

    private HttpWebRequest connectionCheckRequest;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void OnRuntimeMethodLoad()
    {
        Analytics.enabled = false;
        Analytics.deviceStatsEnabled = false;
        Analytics.limitUserTracking = true;
        Analytics.initializeOnStartup = false;
        UnityEngine.Analytics.PerformanceReporting.enabled = false;
    }

    private void startConnectionCheck() {
        try
        {
            this.connectionCheckRequest = (HttpWebRequest)WebRequest.Create("http://cdp.cloud.unity3d.com/");
            this.connectionCheckRequest.Timeout = 2000;
            this.connectionCheckRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
        }
        catch
        {
            this.connectionCheckRequest = null;
        }
    }

    private void endConnectionCheck() {
        
        if (this.connectionCheckRequest != null)
        {
            try
            {
                HttpWebResponse response = (HttpWebResponse)this.connectionCheckRequest.GetResponse();

                hasInternetConnection = (int)response.StatusCode == 200 || (int)response.StatusCode == 404;

                if (hasInternetConnection)
                {
                    Debug.Log("Connection check successful!");
                }
                else
                {
                    Debug.Log("Connection check failed!");
                }
     
                response.Close();
            }
            catch
            {
                this.connectionCheckRequest = null;
                hasInternetConnection = false;
            }
        }
    }

    [AOT.MonoPInvokeCallback(typeof(GlobalStateManager._nativeDebugCallback))]
    public static unsafe void nativeDebugCallback(IntPtr strPtr, int type) {

        string msg = Marshal.PtrToStringAnsi(strPtr);
        
        if(type == 0) {
            Debug.Log("[native] " + msg);
            return;
        } else if(type == 1) {
            Debug.LogWarning("[native] " + msg);
            return;
        } else if (type == 2) {
            Debug.LogError("[native] " + msg);
            return;
        }

        //support for inside native debugging forwarding
        if(type >= 1000) {
            type -= 1000;

            DesyncDebugData desyncDbgData = GameRoot.getCurrentDesyncDebugData();

            if(desyncDbgData == null) {
				Debug.LogWarning("nativeDebugCallback: desync debug data is null, msg: " + msg);
				return; //can't do anything about that
			}
                
            if(type == 0) 
                desyncDbgData.manualDbgStr += "energySystem_tickUpdate_postPowerConsumption: " + msg;
        }

    }
    
    #if !UNITY_EDITOR && UNITY_STANDALONE_LINUX
    [DllImport("libc")] private static unsafe extern int prctl(int option, byte* string_ptr_arg2, ulong arg3, ulong arg4, ulong arg5);
    #endif

    [AOT.MonoPInvokeCallback(typeof(GlobalStateManager._nativeStaticMethodCallback))]
    public static unsafe void nativeStaticMethodCallback(uint id) {
        switch(id) {
        case 0:
            Debug.LogError("invalid nativeStaticMethodCallback call");
            break;
        case 1:
            Debug.LogError("invalid nativeStaticMethodCallback call");
            break;
        case 2:
            Debug.LogError("invalid nativeStaticMethodCallback call");
            break;
        case 3:
            Debug.LogError("invalid nativeStaticMethodCallback call");
            break;
        case 4: //InfoMessageSystem.addDroppedItemInfoMessage();
			InfoMessageSystem.addDroppedItemInfoMessage();
            break;
        case 5: //ResearchFrameManager.hideFrame();
			ResearchFrameManager.hideFrame();
            break;
        default:
            Debug.LogError("nativeStaticMethodCallback: unhandled id: " + id);
            break;
        }
    }

    [AOT.MonoPInvokeCallback(typeof(GlobalStateManager._nativeDrawGizmosCallback))]
    public static unsafe void nativeDrawGizmos(
        float r,
        float g,
        float b,
        float a,
        uint type,
        Vector3 v3a,
        Vector3 v3b,
        float f1
    ) {
        Gizmos.color = new Color(r, g, b, a);

        switch(type) {
        case 0: Gizmos.DrawCube(v3a, v3b);          break;
        case 1: Gizmos.DrawLine(v3a, v3b);          break;
        case 2: Gizmos.DrawSphere(v3a, f1);         break;
        case 3: Gizmos.DrawWireCube(v3a, v3b);      break;
        case 4: Gizmos.DrawWireSphere(v3a, f1);     break;
        }
    }

    private void Awake()
    {
        Debug.Log("Time until GlobalStateManager.Awake(): " + String.Format("{0}s", Time.realtimeSinceStartup / 1000));
        Application.targetFrameRate = 60;

        //So widescreen monitors get a better start menu resolution
        if((float)Screen.width / (float)Screen.height > 2 && uiImage_initBackgroundWidescreen != null)
            uiImage_initBackgroundWidescreen.color = Color.white;

        //Init app.cfg
        if (!tryInitAppCFG() && AppCFG.help) {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            return;
        }
        
        if(AppCFG.batchmode) {
            GlobalStateManager.isDedicatedServer = true;
            AudioListener.volume = 0;
        }

        #if !UNITY_EDITOR && UNITY_STANDALONE_LINUX
        {
            //Set process name to `Foundry` for `killall Foundry` to work
            string prc_name = "Foundry";
            unsafe {
                fixed(byte *ptr = Encoding.ASCII.GetBytes(prc_name)) {
                    prctl(15, ptr, 0, 0, 0);
                }
            }
        }
        #endif

        if(GlobalStateManager.isDedicatedServer && !Application.isEditor) {
            Application.logMessageReceived += onDedicatedServerLogMessageReceived;

            try {
                dedicatedServerLogFileLocation =
                    System.Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\LocalLow\\" +
                    Application.companyName + "\\" + Application.productName + "\\Player.log"
                ;
                
                if(!string.IsNullOrWhiteSpace(AppCFG.server_persistent_data_override_folder)) {
                    Directory.CreateDirectory(AppCFG.server_persistent_data_override_folder);

                    dedicatedServerLogFileLocation =
                        AppCFG.server_persistent_data_override_folder + Path.DirectorySeparatorChar + "Player.log"
                    ;
                }

                dedicatedServerLogFile = new StreamWriter(
                    File.Open(
                        dedicatedServerLogFileLocation,
                        FileMode.Create,
                        FileAccess.Write, FileShare.Read
                    )
                );
            } catch(Exception e) {
                Debug.LogWarning(String.Format("Could not create dedicated server log file: {0}", e));
            }
        }

        ExternalModDetector.DetectMods();

        Debug.Log("ErrorReporter.init()");
        ErrorReporter.init();

        checkIfDllExists();

        #region Check Floating Point Control Bits
        UInt32 fpcb = 0;
        Int32 result = ControlFP.ControlFP_S(ref fpcb, 0, 0);
        Debug.Log("Floating Point Control Bits: " + ControlFP.TranslateControlBitsToString(fpcb));
        if (result != 0)
            Debug.LogWarning(String.Format("Error attempting to read floating point control bits: errorcode={0}", result));
        #endregion

        AssemblyProcessorManager.Init();
        EditorGUIBindings.createBindings();

        // Write game branch and build number to log
        string gamebranch = "Stable";
        if (BuildInfo.isExperimental)
            gamebranch = "Experimental";
        if (BuildInfo.isDemo)
            gamebranch += "(IsDemo)";

        Debug.Log("Foundry CL:" + AppVersion.GetRevisionString() + " (" + AppVersion.GetConfiguration() + ")");
        Debug.Log("Configuration: " + gamebranch);
        Debug.Log("Platform: " + AppVersion.GetPlatform());

        unsafe
        {
            NativeProfiler.registerNativeCB_nativeProfilerBegin(NativeProfiler.nativeProfilerBegin);
            NativeProfiler.registerNativeCB_nativeProfilerEnd(NativeProfiler.nativeProfilerEnd);
        }
        registerNativeDebugCallback(GlobalStateManager.nativeDebugCallback);
        registerNativeCB_invokeStaticMethod(GlobalStateManager.nativeStaticMethodCallback);
        registerNativeCB_drawGizmo(GlobalStateManager.nativeDrawGizmos);
        registerNativeCB_playAudioClipAtPosition(GameRoot.nativePlayAudioClipAtPosition);

        // Set the culture to en-US so that Unity parses floating point numbers as US-based.
        var culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        System.Threading.Thread.CurrentThread.CurrentUICulture = culture;

        String sysInfo = "System Info:" +
            "\n  Device: " + SystemInfo.deviceModel +
            "\n  Operating System: " + SystemInfo.operatingSystem +
            "\n  Battery Status: " + SystemInfo.batteryStatus +
            "\n  System Language: " + Application.systemLanguage +
            "\n  Processor: " +
            "\n    Type: " + SystemInfo.processorType +
            "\n    Cores: " + SystemInfo.processorCount +
            "\n    Frequency: " + SystemInfo.processorFrequency +
            "\n    Memory: " + SystemInfo.systemMemorySize +
            "\n  Graphics:" +
            "\n    Device: " + SystemInfo.graphicsDeviceName +
            "\n    Id: " + SystemInfo.graphicsDeviceID +
            "\n    Vendor: " + SystemInfo.graphicsDeviceVendor +
            "\n    Version: " + SystemInfo.graphicsDeviceVersion +
            "\n    Memory: " + SystemInfo.graphicsMemorySize +
            "\n    Resolution: " + Screen.width + "x" + Screen.height +
            "\n    Multithreaded: " + SystemInfo.graphicsMultiThreaded +
            "\n    Shader Level: " + SystemInfo.graphicsShaderLevel +
            "\n    Rendering Thread Mode: " + SystemInfo.renderingThreadingMode +
            "\n    Supports Async GPU Readback: " + SystemInfo.supportsAsyncGPUReadback +
            "\n    Supports Compute Shaders: " + SystemInfo.supportsComputeShaders +
            "\n    Supports Graphics Fences: " + SystemInfo.supportsGraphicsFence +
            "\n    Supports 3D Textures: " + SystemInfo.supports3DTextures +
            "\n    Compute Sub Group Size: " + SystemInfo.computeSubGroupSize +
            "\n    Max Compute Work Group Size: " + SystemInfo.maxComputeWorkGroupSize +
            "\n    Max Compute Work Group SizeX: " + SystemInfo.maxComputeWorkGroupSizeX +
            "\n    Max Compute Work Group SizeY: " + SystemInfo.maxComputeWorkGroupSizeY +
            "\n    Max Compute Work Group SizeZ: " + SystemInfo.maxComputeWorkGroupSizeZ
            ;

        string supportsBasicTexturesCopy = ((SystemInfo.copyTextureSupport & CopyTextureSupport.Basic) != 0) ? "True" : "False";
        string supportsFrom3DTexturesCopy = ((SystemInfo.copyTextureSupport & CopyTextureSupport.Copy3D) != 0) ? "True" : "False";
        string supportsDifferentTexturesCopy = ((SystemInfo.copyTextureSupport & CopyTextureSupport.DifferentTypes) != 0) ? "True" : "False";
        string supportsTextureToRenderTextureCopy = ((SystemInfo.copyTextureSupport & CopyTextureSupport.TextureToRT) != 0) ? "True" : "False";
        string supportsRenderTextureToTextureCopy = ((SystemInfo.copyTextureSupport & CopyTextureSupport.RTToTexture) != 0) ? "True" : "False";

        sysInfo +=
            "\n    Texture Copy Support:" +
            "\n        Basic Textures: " + supportsBasicTexturesCopy +
            "\n        3D Textures: " + supportsFrom3DTexturesCopy +
            "\n        Between Different Texture Types: " + supportsDifferentTexturesCopy +
            "\n        Texture to RT: " + supportsTextureToRenderTextureCopy +
            "\n        RT to Texture: " + supportsRenderTextureToTextureCopy
            ;

        Debug.Log(sysInfo);
        // safe version ranges
        list_safeVersionRanges.Add(new VersionRange(0, 2, 0, 0, 2, 1));
        list_safeVersionRanges.Add(new VersionRange(0, 2, 1, 0, 2, 2));
        list_safeVersionRanges.Add(new VersionRange(0, 4, 0, 0, 4, 1));
        list_safeVersionRanges.Add(new VersionRange(0, 4, 1, 0, 4, 2));
        list_safeVersionRanges.Add(new VersionRange(0, 4, 0, 0, 4, 2));

        //broken generations
        list_brokenSavegameBarriers.Add(new VersionRange(0, 3, 99, 0, 4, 0));

        //Messages
        #region Messages
        StaticCompositeResolver.Instance.Register(GeneratedResolver.Instance, UnityResolver.Instance, UnityBlitWithPrimitiveArrayResolver.Instance, StandardResolver.Instance);
        msgp_options_fast = MessagePackSerializerOptions.Standard.WithResolver(StaticCompositeResolver.Instance).WithCompression(MessagePackCompression.Lz4BlockArray);
        msgp_options_compact = MessagePackSerializerOptions.Standard.WithResolver(StaticCompositeResolver.Instance).WithCompression(MessagePackCompression.Lz4BlockArray);
        msgp_options_save_game = MessagePackSerializerOptions.Standard.WithResolver(StaticCompositeResolver.Instance);

        //dummy init for performance reasons
        MessagePackSerializer.Deserialize<GameRoot.LockstepEventContainer>(MessagePackSerializer.Serialize(new GameRoot.LockstepEventContainer(), msgp_options_fast), msgp_options_fast);

        #endregion

        DontDestroyOnLoad(this.gameObject);
        DontDestroyOnLoad(this.progressCanvas);

        //Application settings
        Application.runInBackground = true;

        //Make this rendering script accessible to other scripts through a static variable called "singleton"
        singleton = this;

        controlMapper.onScreenClosed += onControlMapperWindowClose;

        if (!doComputeShaderWarning()) {
            return;
        }

        appSessionId = Guid.NewGuid().ToString();
        FoundryParadoxWrapper.sendStartGame(System.Environment.GetCommandLineArgs());

        StartCoroutine(InitializeGlobalStateManager());
    }

    private bool doComputeShaderWarning() {
        //Warn user if system doesn't support computer shaders. 
        if(!SystemInfo.supportsComputeShaders) {
            genericStartupErrorMessage.gameObject.SetActive(true);
            genericStartupErrorMessage.GetComponentInChildren<Text>().text = "Foundry requires a graphics card with compute shader support.";
            return false;
        }

        return true;
    }

    private void checkIfDllExists() {

        string nativeDLLPath = Path.Combine("Plugins", "x86_64", "FoundryNative.dll");

        if(!File.Exists(Path.Combine(Application.dataPath, nativeDLLPath))) {
            genericStartupErrorMessage.gameObject.SetActive(true);
            genericStartupErrorMessage.GetComponentInChildren<Text>().text =
                "Missing file: " + nativeDLLPath + "\n\n" +
                "This is sometimes an issue with antivirus software deleting FoundryNative.dll."
            ;
            throw new System.Exception("Missing file: " + Path.Combine(Application.dataPath, nativeDLLPath));
        }
    }

    void onControlMapperWindowClose() {
        if (currentState == GameState.Game) {
            GameRoot.controlMapperClosedCallback();
        }
    }

    private IEnumerator InitializeGlobalStateManager()
    {
        #if !UNITY_EDITOR
            ReportUtility.initialize();
        #endif

        startConnectionCheck(); //needs to be checked before platform initialization

        parseLobbyId();

        DebugInput.initialize();

        yield return null;
        yield return null;

        //This fixes a problem where UnityEngine.Debug.developerConsoleVisible doesn't get reset after a Hot Reload by clearing the console after the first frame on vanilla unity.
        if(Debug.developerConsoleVisible)
            Debug.ClearDeveloperConsole();

        yield return null;

        rewiredPlayer0 = Rewired.ReInput.players.GetPlayer(0);

        Debug.Log("Loading platform...");
        yield return null;
        DistributionPlatform.Initialize();

        if (useSteamUserAPI() && SteamManager.SteamAPIFailedToInitialize)
        {
            genericStartupErrorMessage.gameObject.SetActive(true);
            genericStartupErrorMessage.GetComponentInChildren<Text>().text = "ERROR: Foundry is having trouble communicating with the Steam Client.";
            yield break;
        }

        AppVersion.onDistributionPlatformInitialized();

        GlobalStaticCache.Initialize();

        HighlightRenderer.Init();
        Shader.SetGlobalTexture("_GlobalWearNoiseTexture", ResourceDB.resourceLinker.globalWearTexture);

        Debug.Log("Loading languages...");
        yield return null;

        //Load templates
        LanguageTemplate[] templates = Resources.LoadAll<LanguageTemplate>("Data/LanguageTemplates");

        foreach (LanguageTemplate language in templates)
        {
            Debug.Log("Loading language: " + language.identifier);
            language.initId();
            language.onLoad();
            dict_languages.Add(language.id, language);
        }

        if (!isDedicatedServer)
            ResourceDB.InitScreenResolutionData();

        Debug.Log("Loading save manager...");
        yield return null;
        SaveManager.InitOnApplicationStart();

        // check for settings file
        Debug.Log("Loading settings file...");
        yield return null;

        bool settingsDataWasRecreated = false;

        singleton.settingsSaveData = SaveManager.readSettingsData();
        if (singleton.settingsSaveData == null)
        {
            // invalid settings file, create blank instead
            singleton.settingsSaveData = new SettingsSaveData();
            Debug.LogWarning("Reading settings data from file was not possible - recreating blank settings data.");
            settingsDataWasRecreated = true;
        }

        Debug.Log("Validating settings...");
        yield return null;

        singleton.settingsSaveData.autoConfigurePlatformSettings(settingsDataWasRecreated);

        if (singleton.settingsSaveData.gameVersion_changelist > 0 && singleton.settingsSaveData.gameVersion_changelist < 14674 && BuildInfo.kRevision > 14674) {
            GlobalStateManager.showResetKeybindsWarning = true;
            settingsDataWasRecreated = true;
        }

        //validate all settings and correct invalid ones
        singleton.settingsSaveData.validateAndCorrect();

        if (settingsDataWasRecreated)
        {
            SaveManager.writeSettingsData(GlobalStateManager.getSettingsData());
        }
        writeDefaultSettingsIfMissing();

        if (!Application.isEditor) {
            AssetManager.onAssetBundleAssetsPreLoad += (assetBundleAssets) => {
                AudioManager.fixAssetBundleAudioMixerReferences(audioManager.audioMixer, assetBundleAssets);
            };
            AssetManager.preloadAssetBundle(
                Path.Combine(
                    Application.streamingAssetsPath,
                    FOUNDRY_ASSET_BUNDLE_FOLDER,
                    FOUNDRY_ASSET_BUNDLE_NAME
                ),
                false,
                "_base"
            );
        }

        Debug.Log("Initialize language manager...");
        yield return null;

        PoMgr.Init();

        //After our localization has initialized we can get UIText values
        UIText[] allUITextElements = UnityEngine.Object.FindObjectsOfType<UIText>(true);
        foreach(var uiText in allUITextElements)
        {
            uiText.applyStyle();
        }

        ReportUtility.setupLocalizedDefaultUserName();

        yield return null;

        //Spin up splash screen
        Debug.Log("Running Splash Screen...");
        splashScreenManager.preStartInit();

        //poll to see if splash screen has finished.
        while (!splashScreenManager.frameUpdate())
        {
            yield return null;
        }

        //Splash screen called destroy(this) but just to be safe we do it again here
        Destroy(splashScreenManager.gameObject);
        splashScreenManager = null;

        uiText_progress.setText(PoMgr._po("GLOBAL_STATE_DOWNLOADING_MODS", "Downloading mods..."));
        yield return null;

        yield return WorkshopModManager.gatherWorkshopMods();

        uiText_progress.setText(PoMgr._po("GLOBAL_STATE_LOADING_MODS", "Loading mods..."));
        yield return null;

        yield return ModManager.loadMods("Mods");

        uiText_progress.setText(PoMgr._po("GLOBAL_STATE_INITIALIZING_ASSET_MANAGER", "Initializing asset manager..."));
        yield return null;

        AssetManager.initialize();

        //Finalize assetbundle loading
        yield return AssetManager.finalizeAssetBundleLoading();

        uiText_progress.setText(PoMgr._po("GLOBAL_STATE_INITIALIZE_ASSET_PROCESSORS", "Initializing asset processors..."));
        yield return null;

        initializeAssetProcessors();

        endConnectionCheck();

        yield return null;

        EntitlementManager.InitOnApplicationStart();

        //load stuff
        uiText_progress.setText(PoMgr._po("GLOBAL_STATE_LOADING_UI_PRESETS", "Loading UI presets..."));
        yield return null;

        //UI Presets
        foreach (UIPresetTemplate uiPreset in AssetManager.getAllAssetsOfType<UIPresetTemplate>().Values)
        {
            uiPreset.onLoad();
            dict_uiPresets.Add(uiPreset.id, uiPreset);
        }
        activeUIPreset = dict_uiPresets[UIPresetTemplate.generateStringHash(PlayerPrefs.GetString("uipreset"))];

        uiText_progress.setText(PoMgr._po("GLOBAL_STATE_LOADING_RESOURCE_DATABASE", "Loading resource database..."));
        yield return null;

        //ResourceDB
        ResourceDB.InitOnApplicationStart();

        uiText_progress.setText(PoMgr._po("GLOBAL_STATE_INIT_HELPER_SYSTEMS", "Initializing helper systems..."));
        yield return null;
        controlMapperCanvas.sortingOrder = 9000;

        Cursor.SetCursor(ResourceDB.texture_cursorDefault, Vector2.zero, CursorMode.Auto);

        m_HttpClient = gameObject.AddComponent<CoroutineHttpClient>();
        Beryl.PlatformConnection.NetworkingSystemGlobalInitialization();

        //ObjectPoolManager
        ObjectPoolManager.InitOnApplicationStart();

        yield return null;

        ErrorMessages.initSimpleErrorMessages();

        yield return null;

        //AsyncQueueManager
        AsyncQueueManager.InitOnApplicationStart();

        yield return null;

        //AudioManager
        audioManager.Init();

        uiText_progress.setText(PoMgr._po("GLOBAL_STATE_INIT_NATIVE_WRAPPER", "Initializing native wrapper..."));
        yield return null;
        NativeWrapper.templateManager_initialize_appStart();

        uiText_progress.setText(PoMgr._po("GLOBAL_STATE_INIT_ITEM_TEMPLATE_MANAGER", "Initializing item template manager..."));
        yield return null;

        yield return ItemTemplateManager.InitOnApplicationStart();

        uiText_progress.setText(PoMgr._po("GLOBAL_STATE_APPLY_GRAPHICS_SETTINGS", "Applying graphics settings..."));
        yield return null;
        applyGraphicsSettings();

        uiText_progress.setText(PoMgr._po("GLOBAL_STATE_LOADING_MAIN_MENU", "Loading Main Menu..."));
        yield return null;

        berylClient.initialize(client_clientConnectCB, client_clientConnectionErrorCB, client_log);

        yield return null;

        // To force sane states
        applyAudioSettings();
        applyAudioSettings();

        AudioSettings.OnAudioConfigurationChanged += OnAudioConfigurationChanged;

        yield return null;

        if (!Directory.Exists(SaveManager.getFolderPathSavegames()))
        {
            Directory.CreateDirectory(SaveManager.getFolderPathSavegames());
        }

        if (!Directory.Exists(SaveManager.getFolderPathSavegamesCloud()))
        {
            Directory.CreateDirectory(SaveManager.getFolderPathSavegamesCloud());
        }

        initDone = true;

        float fadeTimeMultiplier = 1f;

        ScreenFader.StartFade(uiText_progress.gameObject, 0.2f * fadeTimeMultiplier, 0.25f * fadeTimeMultiplier, false, () => {
            ScreenFader.StartFade(progressCanvas.gameObject, 0.0f, 0.25f * fadeTimeMultiplier, false, () => {
                Destroy(progressCanvas.gameObject);
            });
        });

        setState(GameState.MainMenu);
    }

    private static void parseLobbyId() {
        
        string[] cmdLine = System.Environment.GetCommandLineArgs();

        for(int argIndex = 0; argIndex < cmdLine.Length; ++argIndex) {

            string arg = cmdLine[argIndex];

            switch(arg) {
                case "+connect_lobby": {
                    if(argIndex + 1 >= cmdLine.Length) continue;

                    string input = cmdLine[argIndex + 1];

                    if(ulong.TryParse(input, out ulong parsedValue) && parsedValue > 0) {
                        Debug.Log("Option Set: +connect_lobby " + input);
                        LobbyManager.SetExternalLobbyFromOutsideGame(parsedValue);
                        argIndex += 1;
                    }
                } break;

                case "+connect": {
                    if(argIndex + 1 >= cmdLine.Length) continue;

                    string input = cmdLine[argIndex + 1];

                    string[] ipPortSplit = input.Split(':');

                    if (ipPortSplit.Length == 2 && ushort.TryParse(ipPortSplit[1], out ushort port) && port > 0) { 
                        string parsedIp = ipPortSplit[0];
                        Debug.Log("Option Set: +connect " + input);
                        LobbyManager.SetExternalServerFromOutsideGame(new Beryl.SteamPlatformEndPoint(parsedIp, port));
                        argIndex += 1;
                    } else {
                        Debug.LogWarning("Invalid option format set: +connect " + input);
                    }
                } break;

                case "+password": {
                    if(argIndex + 1 >= cmdLine.Length) continue;

                    string input = cmdLine[argIndex + 1];

                    Debug.Log("Option Set: +password");

                    targetServerPassword = input;
                    argIndex += 1;
                } break;

                default: break;
            }
        }
    }

    private void initializeAssetProcessors() {
        AssetProcessorManager.AddProcessor<ComponentStripperProcessor>(new ComponentStripperProcessor());
        AssetProcessorManager.AddProcessor<SplineComputerProcessor>(new SplineComputerProcessor());
        AssetProcessorManager.AddProcessor<WindowMergingProcessor>(new WindowMergingProcessor());
        if (!isDedicatedServer) {
            AssetProcessorManager.AddProcessor<MaterialLocAssetProcessor>(new MaterialLocAssetProcessor());
        }
        AssetProcessorManager.AddProcessor<DataCableConnectorLocatorProcessor>(new DataCableConnectorLocatorProcessor());
        AssetProcessorManager.AddProcessor<VoxelMesherProcessor>(new VoxelMesherProcessor());
        AssetProcessorManager.AddProcessor<VoxelTilerProcessor>(new VoxelTilerProcessor("Data/World/TerrainBlockTypes/Textures/FactoryTiles/Generated"));
        AssetProcessorManager.AddProcessor<AL_ProducerProcessor>(new AL_ProducerProcessor());
        AssetProcessorManager.AddProcessor<TextureStreamingProcessor>(new TextureStreamingProcessor());
        AssetProcessorManager.AddProcessor<LoaderAssetProcessor>(new LoaderAssetProcessor());
        AssetProcessorManager.AddProcessor<VisualSMProcessor>(new VisualSMProcessor());
        AssetProcessorManager.AddProcessor<DeleteAfterPrefabWarmupProcessor>(new DeleteAfterPrefabWarmupProcessor());
        AssetProcessorManager.AddProcessorsWithAttribute<AddProcessorToManager>();
    }

    private class Markers {
        public static readonly ProfilerMarker berylClientRenderUpdate = new ProfilerMarker("berylClientRenderUpdate");

        public static readonly ProfilerMarker modPluginsUpdate = new ProfilerMarker("modPluginsUpdate");

        public static readonly ProfilerMarker modPluginsLateUpdate = new ProfilerMarker("modPluginsLateUpdate");

        public static readonly ProfilerMarker modPluginsFixedUpdate = new ProfilerMarker("modPluginsFixedUpdate");
    }

    void Update()
    {
        if (!initDone)
            return;


        using (var _ = Markers.berylClientRenderUpdate.Auto()) {
            berylClient.renderUpdate();
        }

        if (blockClicksForFrameCount > 0)
            blockClicksForFrameCount--;

        if (escapeBlockedBecauseOfControlMapper && singleton.controlMapperCanvas && !singleton.controlMapperCanvas.gameObject.activeSelf)
        {
            escapeBlockedBecauseOfControlMapper = false;
        }

        if (rewiredPlayer0.GetButtonUp("Escape"))
        {
            bool continueEscapeProcess = true;

            bool toggleControlMapper = false;
            
            if (GlobalStateManager.singleton.escapeBlockedBecauseOfControlMapper)
            {
                continueEscapeProcess = false;
                toggleControlMapper = true;
            }

            if(currentState == GameState.Game && !GameRoot.IsGameInitDone) {
                continueEscapeProcess = false;
            }

            //prevent player from somehow skipping an NPC interaction by pressing ESC
            if(continueEscapeProcess && currentState == GameState.Game && NarrativeManager.isFullScreenVideoPlaying())
            {
                continueEscapeProcess = false;
            }

            if (continueEscapeProcess)
            {
                if (list_escapeCloseables.Count > 0)
                {
                    list_escapeCloseables.Last.Value.iec_triggerFrameClose();
                }
                else if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game && !GameRoot.tryConsumeEscapeForGameMechanics())
                {
                    EscapeMenu.showFrame();
                }
            }

            if (toggleControlMapper && controlMapper) {
                controlMapper.Toggle();
            }

        }

        //Take a high resolution screenshot when holding F12 + Right Shift. Also hold Left Shift for the alternate screenshot mode.
        if(Input.GetKey(KeyCode.F12) && Input.GetKey(KeyCode.RightShift)) {
            Utility.ScreenshotHelper.CapturePromotionalScreenshot((Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.RightShift)) ? 4 : 2);
        }

        // allow platform to do per-frame work
        DistributionPlatform.Instance.RenderUpdate();
    }

    private void LateUpdate() {
        blockReturnThisFrame = false;

        //enforce developer console not visible
        if(Debug.developerConsoleVisible) {
            Debug.developerConsoleVisible = false;
        }

        AssetProcessorManager.LateUpdate();

        flushDedicatedServerLogFile();
    }

    void OnDestroy() {
        //Shutdown asset processor manager
        AssetProcessorManager.Shutdown();

        ModManager.shutdown();

        AsyncQueueManager.StopOnApplicationEnd();

        DistributionPlatform.Shutdown();
    }

    public static void startNewGame(bool isMultiplayer, ulong mapSeed, string worldName, int worldIdentifier, bool isDebug, Dictionary<ulong, long> dict_sessionSettings = null)
    {
        CubeSavegame newGame = new CubeSavegame();
        newGame.isFirstGameStart = true;
        newGame.mapSpeed = (long)mapSeed;
        newGame.worldName = worldName;
        newGame.worldIdentifier = worldIdentifier;
        //start map time at 10 o'clock in the morning (60 * 60 * 10)
        newGame.timeInTicks = 60 * 60 * 10;
        newGame.isDebug = isDebug;
        newGame.gameVersion_major = ResourceDB.resourceLinker.version_major;
        newGame.gameVersion_minor = ResourceDB.resourceLinker.version_minor;
        newGame.gameVersion_revision = ResourceDB.resourceLinker.version_revision;
        newGame.gameVersion_cl = AppVersion.GetRevision();

        if (dict_sessionSettings != null)
        {
            foreach (KeyValuePair<ulong,long> kvp in dict_sessionSettings)
            {
                newGame.sessionSettings.Add(kvp.Key, kvp.Value);
            }

            if (dict_sessionSettings.TryGetValue(SessionSettingsTemplate.generateStringHash("_base_skip_intro_tasks"), out long skipTutorialValue) &&
                skipTutorialValue == 1)
            {
                newGame.skipTutorial = true;
            }
        }

        if (dict_sessionSettings != null && dict_sessionSettings.TryGetValue(SessionSettingsTemplate.generateStringHash("_base_creative_mode"), out long creative))
            FoundryParadoxWrapper.sendNewGameOptions(creative);

        setDataForNextGameSceneLoad(
            /* isHost */                        true,
            /* isMultiplayer */                 isMultiplayer,
            /* characterToControl */            DistributionPlatform.Instance.GetUserName(),
            /* assumedLoginPos */               Vector3.zero,
            /* savegame */                      newGame,
            /* useDesyncDebugging */            GlobalStateManager.getSettingsData().desyncDebugging == 1,
            /* useVerboseDesyncChecks */        GlobalStateManager.getSettingsData().verboseDesyncChecks == 1,
            /* useLowPerformanceDesyncChecks */ GlobalStateManager.getSettingsData().lpdbg == 1
        );

        setState(GameState.Game);
    }

    public static void loadSaveGame(bool isMultiplayer, string savegameName, bool isCloudsave = false)
    {
        CubeSavegame savegame = new CubeSavegame();
        if (!SaveManager.loadSaveGame(ref savegame, savegameName, isCloudsave))
        {
            MessageBox.showBox(PoMgr._po("GLOBAL_STATE_ERROR", "Error"), PoMgr._po("GLOBAL_STATE_UNABLE_TO_LOAD_SAVEGAME", "Could not load savegame, most likely caused by an outdated savegame version."));
            return;
        }

        bool isBrokenSavegame = false;

        long versionPackedToCheck = 0;
        versionPackedToCheck += ResourceDB.resourceLinker.version_major * 1000000;
        versionPackedToCheck += ResourceDB.resourceLinker.version_minor * 1000;
        versionPackedToCheck += ResourceDB.resourceLinker.version_revision;

        long versionPackedOfSavenameLoad = 0;
        versionPackedOfSavenameLoad += savegame.gameVersion_major * 1000000;
        versionPackedOfSavenameLoad += savegame.gameVersion_minor * 1000;
        versionPackedOfSavenameLoad += savegame.gameVersion_revision;

        foreach (VersionRange versionRangeToCheck in singleton.list_brokenSavegameBarriers)
        {
            long versionPackedFrom = 0;
            versionPackedFrom += versionRangeToCheck.major0 * 1000000;
            versionPackedFrom += versionRangeToCheck.minor0 * 1000;
            versionPackedFrom += versionRangeToCheck.revision0;

            long versionPackedTo = 0;
            versionPackedTo += versionRangeToCheck.major1 * 1000000;
            versionPackedTo += versionRangeToCheck.minor1 * 1000;
            versionPackedTo += versionRangeToCheck.revision1;

            if (versionPackedOfSavenameLoad <= versionPackedFrom && versionPackedToCheck >= versionPackedTo)
            {
                isBrokenSavegame = true;
                break;
            }
        }

        if(savegame.gameVersion_cl > 0 && savegame.gameVersion_cl < ResourceDB.resourceLinker.lastSupportedCLToLoad) {
            isBrokenSavegame = true;
        }

        if (isBrokenSavegame)
        {
            string gameVersion_savegame = savegame.gameVersion_major + "." + savegame.gameVersion_minor + "." + savegame.gameVersion_revision + "/" + savegame.gameVersion_cl;
            string gameVersion_current = ResourceDB.resourceLinker.version_major + "." + ResourceDB.resourceLinker.version_minor + "." + ResourceDB.resourceLinker.version_revision + "/" + ResourceDB.resourceLinker.lastSupportedCLToLoad;
            MessageBox.showBox(PoMgr._po("GLOBAL_STATE_SAVEGAMES_INCOMPATIBLE", "Savegames incompatible!"), PoMgr._po("GLOBAL_STATE_SAVEGAME_VERSION_MISMATCH", "This savegame (version {0}) is incompatible to the current game version ({1}).", new object[] { gameVersion_savegame, gameVersion_current }));
            return;
        }
        else if (savegame.gameVersion_major != ResourceDB.resourceLinker.version_major || savegame.gameVersion_minor != ResourceDB.resourceLinker.version_minor || savegame.gameVersion_revision != ResourceDB.resourceLinker.version_revision)
        {
            bool foundSafeVerRangeMatch = false;
            foreach (VersionRange vr in singleton.list_safeVersionRanges)
            {
                bool thisVersionFitsTheRange = false;
                bool targetVersionFitsTheRange = false;

                if (vr.major0 <= ResourceDB.resourceLinker.version_major && vr.major1 >= ResourceDB.resourceLinker.version_major &&
                    vr.minor0 <= ResourceDB.resourceLinker.version_minor && vr.minor1 >= ResourceDB.resourceLinker.version_minor &&
                    vr.revision0 <= ResourceDB.resourceLinker.version_revision && vr.revision1 >= ResourceDB.resourceLinker.version_revision)
                {
                    thisVersionFitsTheRange = true;
                }

                if (vr.major0 <= savegame.gameVersion_major && vr.major1 >= savegame.gameVersion_major &&
                    vr.minor0 <= savegame.gameVersion_minor && vr.minor1 >= savegame.gameVersion_minor &&
                    vr.revision0 <= savegame.gameVersion_revision && vr.revision1 >= savegame.gameVersion_revision)
                {
                    targetVersionFitsTheRange = true;
                }

                if (thisVersionFitsTheRange)
                {
                    if (targetVersionFitsTheRange)
                    {
                        foundSafeVerRangeMatch = true;
                        break;
                    }
                }
            }

            if (!foundSafeVerRangeMatch)
            {
                SavegameVersionMismatch.showFrame(savegame, isMultiplayer);
                return;
            }
        }
        
        _loadSavegameInternal(isMultiplayer, savegame);
    }

    public static void _loadSavegameInternal(bool isMultiplayer, CubeSavegame savegame) {
         setDataForNextGameSceneLoad(
            /* isHost */ true,
            /* isMultiplayer */ isMultiplayer,
            /* characterToControl */ DistributionPlatform.Instance.GetUserName(),
            /* assumedLoginPos */ Vector3.zero,
            /* savegame */ savegame,
            /* useDesyncDebugging */ getSettingsData().desyncDebugging == 1,
            /* useVerboseDesyncChecks */ getSettingsData().verboseDesyncChecks == 1,
            /* useLowPerformanceDesyncChecks */ getSettingsData().lpdbg == 1
        );

        if(getCurrentGameState() == GameState.Game) {
            GameRoot.triggerGameExit(GameExitDestination.LoadGame);
        } else {
            AudioManager.prepareAudioManagerForStateExit();
            setState(GameState.Game);
        }
    }

    public class GameSceneLoadData
    {
        public bool isHost = true;
        public bool isMultiplayer = true;
        public string characterNameToControl = "";
        public CubeSavegame savegame;
        public Vector3 assumedLoginPos = Vector3.zero;
        public bool useDesyncDebugging;
        public bool useVerboseDesyncChecks;
        public bool useLowPerformanceDesyncChecks;
    }

    public static void setDataForNextGameSceneLoad(bool isHost, bool isMultiplayer, string characterToControl, Vector3 assumedLoginPos, CubeSavegame savegame, bool useDesyncDebugging, bool useVerboseDesyncChecks, bool useLowPerformanceDesyncChecks)
    {
        GameSceneLoadData data = new GameSceneLoadData();
        data.isHost = isHost;
        data.isMultiplayer = isMultiplayer;
        data.characterNameToControl = characterToControl;
        data.assumedLoginPos = assumedLoginPos;
        data.savegame = savegame;
        data.useDesyncDebugging = useDesyncDebugging || AppCFG.verbose_desync_checks || AppCFG.low_performance_desync_checks;
        data.useVerboseDesyncChecks = useVerboseDesyncChecks || AppCFG.verbose_desync_checks;
        data.useLowPerformanceDesyncChecks = useLowPerformanceDesyncChecks || AppCFG.low_performance_desync_checks;
        singleton.gameSceneLoadData = data;
    }

    public static LinkedList<GameRoot.LockstepEventContainer> getTickContainerList()
    {
        return singleton.berylClient.getTickContainerList();
    }

    public static GameSceneLoadData getAndClearDataForNextGameSceneLoad()
    {
        GameSceneLoadData data = singleton.gameSceneLoadData;
        singleton.gameSceneLoadData = null;
        return data;
    }

    public static void setState(GameState newState)
    {
        singleton.currentState = newState;

        CursorManager cm = CursorManager.singleton;
        cm.visible = true;
        cm.lockState = CursorLockMode.None;
        singleton.cursorRequirements = 0;

        if (newState == GameState.MainMenu)
        {
            SceneManager.LoadScene("MainMenuScene");
        }
        else if(newState == GameState.Game)
        {
            cm.visible = false;
            cm.lockState = CursorLockMode.Locked;
            singleton.cursorRequirements = 0;
            singleton.cursorRequirementsSoft = 0;
            singleton.blockClicksForFrameCount = 0;

            SceneManager.LoadScene("GameScene");
        }
        else if (newState == GameState.WorldGenTest) {
            cm.visible = false;
            cm.lockState = CursorLockMode.Locked;

            SceneManager.LoadScene("WorldGenTest");
        }
        else
        {
            Debug.LogError("GlobalStateMananger: New state not handled.");
        }
    }

    public static GameState getCurrentGameState()
    {
        return singleton.currentState;
    }

    public static void setMainMenuMessage(string msg)
    {
        singleton.mainMenu_message = msg;
    }

    public static string getMainMenuMessage()
    {
        string msg = singleton.mainMenu_message;
        singleton.mainMenu_message = "";
        return msg;
    }

    private static bool blockReturnThisFrame = false;

    public static void registerReturnKeyDownFromInputField()
    {
        blockReturnThisFrame = true;
    }

    public static bool isReturnKeyBlocked()
    {
        return blockReturnThisFrame;
    }

    public static bool checkIfCursorIsRequired(bool ignoreSoft = false)
    {
        if (ignoreSoft)
        {
            if (singleton.cursorRequirements > 0 || singleton.blockClicksForFrameCount > 0)
            {
                return true;
            }
        }
        else if (singleton.cursorRequirements > 0 || singleton.cursorRequirementsSoft > 0 || singleton.blockClicksForFrameCount > 0)
        {
            return true;
        }

        return false;
    }

    public static void addCursorRequirement()
    {
        if (singleton.cursorRequirements == 0 && singleton.cursorRequirementsSoft == 0)
        {
            CursorManager.singleton.visible = true;
            CursorManager.singleton.lockState = CursorLockMode.None;
        }

        singleton.cursorRequirements++;
    }

    public static void removeCursorRequirement()
    {
        if(singleton.cursorRequirements == 0)
        {
            return;
        }

        singleton.cursorRequirements--;

        if (singleton.cursorRequirements == 0 && singleton.cursorRequirementsSoft == 0)
        {
            CursorManager.singleton.visible = false;
            CursorManager.singleton.lockState = CursorLockMode.Locked;
            singleton.blockClicksForFrameCount = 2;
        }
    }

    public static void addCursorRequirementSoft()
    {
        if (singleton.cursorRequirements == 0 && singleton.cursorRequirementsSoft == 0)
        {
            CursorManager.singleton.visible = true;
            CursorManager.singleton.lockState = CursorLockMode.None;
        }

        singleton.cursorRequirementsSoft++;
    }

    public static void removeCursorRequirementSoft()
    {
        if (singleton.cursorRequirementsSoft == 0)
        {
            return;
        }

        singleton.cursorRequirementsSoft--;

        if (singleton.cursorRequirements == 0 && singleton.cursorRequirementsSoft == 0)
        {
            CursorManager.singleton.visible = false;
            CursorManager.singleton.lockState = CursorLockMode.Locked;
        }
    }

    public static bool isCursorOverUIElement()
    {
        if(EventSystem.current.IsPointerOverGameObject())
        {
            return true;
        }

        return false;
    }

    public static bool validateLanguageIdentifier(string identifier)
    {
        return singleton.dict_languages.ContainsKey(LanguageTemplate.generateStringHash(identifier));
    }

    public static Dictionary<ulong, LanguageTemplate> getLanguageDictionary()
    {
        return singleton.dict_languages;
    }

    public static void createPopupErrorMessage(string errorText, PopupErrorMessage.PopupErrorMessageType messageType)
    {
        GameObject obj = UnityEngine.Object.Instantiate(ResourceDB.ui_popupErrorMessage, singleton.uiCanvas_alwaysOnTop.transform, false);
        PopupErrorMessage pem = obj.GetComponent<PopupErrorMessage>();
        Vector3 position = CursorManager.mousePosition + new Vector3(0, 10, 0);
        pem.init(errorText, messageType, position);
    }

    public static void toggleControlMapper()
    {
        singleton.controlMapper.Toggle();
        singleton.escapeBlockedBecauseOfControlMapper = true;
    }

    public static Rewired.Player getRewiredPlayer0()
    {
        return singleton.rewiredPlayer0;
    }

    public static Transform getDefaultUICanvasTransform(bool alwaysOnTop = false)
    {
        if (alwaysOnTop && singleton.uiCanvas_alwaysOnTop != null)
        {
            return singleton.uiCanvas_alwaysOnTop.transform;
        }
        return singleton.uiCanvas_default.transform;
    }
    private GameObject uiCanvas_default;
    private GameObject uiCanvas_alwaysOnTop;
    public static void setDefaultUICanvas(GameObject uiCanvas_default, GameObject uiCanvas_alwaysOnTop = null)
    {
        singleton.uiCanvas_default = uiCanvas_default;
        singleton.uiCanvas_alwaysOnTop = uiCanvas_alwaysOnTop;
    }

    //For other scripts using OnDestroy()
    public static bool isInitialized()
    {
        if (singleton == null)
        {
            return false;
        }
        return true;
    }

    public AudioManager audioManager;

    private UIPresetTemplate activeUIPreset;
    public static UIPresetTemplate getUIPreset()
    {
        return singleton.activeUIPreset;
    }

    //-1 - don't care
    //0 - no
    //1 - yes
    public static bool checkForKeyboardModifier(int lctrl, int lalt)
    {
        bool getL = getRewiredPlayer0().GetButton("Modifier 3");
        bool getA = getRewiredPlayer0().GetButton("Modifier 2");

        if ((lctrl == 0 && getL != false) || (lctrl == 1 && getL == false))
            return false;

        if ((lalt == 0 && getA != false) || (lalt == 1 && getA == false))
            return false;

        return true;
    }

    public enum KeyboardModifier
    {
        NONE = 0,
        SHIFT = 1,
        SHIFT_HELD = 2,
    }

    //NONE: no modifier may be held, SHIFT: shift may be held or not, SHIFT_HELD: shift must be held; ctrl and alt must be up
    public static bool checkForKeyboardModifier(KeyboardModifier modifier = KeyboardModifier.NONE)
    {
        bool getS = getRewiredPlayer0().GetButton("Modifier 1");
        if ((modifier == KeyboardModifier.NONE && getS) || (modifier == KeyboardModifier.SHIFT_HELD && !getS))
            return false;

        return checkForKeyboardModifier(0, 0);
    }

    public static bool getUIActionUp()
    {
        bool last_useController = CursorManager.singleton.WasLastUsedController();

        bool input1 = getRewiredPlayer0().GetButtonUp("Action");
        bool input2 = Input.GetMouseButtonUp(0);

        if(!last_useController) return input2;

        return input1;
    }

    public static bool getUIActionDown()
    {
        bool last_useController = CursorManager.singleton.WasLastUsedController();

        bool input1 = getRewiredPlayer0().GetButtonDown("Action");
        bool input2 = Input.GetMouseButtonDown(0);

        if(!last_useController) return input2;

        return input1;
    }

    public static bool getUIAlternateActionUp()
    {
        bool last_useController = CursorManager.singleton.WasLastUsedController();

        bool input1 = getRewiredPlayer0().GetButtonUp("Alternate Action");
        bool input2 = Input.GetMouseButtonUp(1);

        if(!last_useController) return input2;

        return input1;
    }

    public static bool getUIAlternateActionDown()
    {
        bool last_useController = CursorManager.singleton.WasLastUsedController();

        bool input1 = getRewiredPlayer0().GetButtonDown("Alternate Action");
        bool input2 = Input.GetMouseButtonDown(1);

        if(!last_useController) return input2;

        return input1;
    }

    public static void client_clientConnectCB()
    {
        Debug.Log("[CLIENT/CON/CB] Connected to server!");

        ConnectToServerFrame.connectionEstablishedCallback("Requesting mod list.");

        singleton.berylClient.sendModDataRequest();
    }

    public static void client_modDataReceived(List<ModDataSerialization.ModData> modDataList, Dictionary<ulong, string> modSettingValues)
    {
        ConnectToServerFrame.connectionModDataCallback(modDataList, modSettingValues);
    }

    public static void client_sendJoinRequest()
    {
        ConnectToServerFrame.connectionEstablishedCallback("Sending join request.");

        ulong steamUserId = 0;
        string parodoxUserId = "";

        steamUserId = DistributionPlatform.Instance.LocalUser.ToInt64();

        try
        {
            parodoxUserId = ParadoxWrapper.getUserId();
        }
        catch(System.Exception e)
        {
            Debug.LogError("client_clientConnectCB: could not get pdx id: " + e.ToString());
        }

        singleton.berylClient.sendJoinRequest(
            DistributionPlatform.Instance.GetUserName(),
            targetServerPassword,
            steamUserId,
            parodoxUserId
        );
    }

    public static void client_clientConnectionErrorCB(string message, int errorCode)
    {
        if (errorCode != 0)
        {
            ConnectToServerFrame.connectionErrorCallback(message, errorCode);
        }
    }

    public static void client_log(string msg)
    {
        Debug.Log("[CLIENT/LOG] " + msg);
    }

    public static void tryJoinServer(string ip, uint port)
    {
        singleton.berylClient.forceConnectionReset(0, "default connection reset before new connection.");
        singleton.berylClient.setConnectionTarget(ip, port, ip + ":" + port.ToString(), false);
        singleton.berylClient.resetBeforeNewConnection();
        singleton.berylClient.tryConnectOnce(null);
    }

    public static void tryJoinLobby(PlatformEndPoint lobby_ep)
    {
        singleton.berylClient.forceConnectionReset(0, "default connection reset before new connection.");
        singleton.berylClient.resetBeforeNewConnection();
        singleton.berylClient.tryConnectLobbyOnce(lobby_ep);
    }

    public static void tryJoinEndPoint(PlatformEndPoint end_point)
    {
        singleton.berylClient.forceConnectionReset(0, "default connection reset before new connection.");
        singleton.berylClient.resetBeforeNewConnection();
        singleton.berylClient.connectToServer(end_point);
    }

    private static bool isInputFieldFocusedOverriden = false;
    public static void setOverrideInputFieldFocus(bool newIsInputFieldFocusedOverriden)
    {
        isInputFieldFocusedOverriden = newIsInputFieldFocusedOverriden;
    }

    public static bool IsInputFieldFocused()
    {
        if (GlobalStateManager.isInputFieldFocusedOverriden)
        {
            return true;
        }

        GameObject obj = EventSystem.current.currentSelectedGameObject;

        if (obj == null)
        {
            return false;
        }

        Component component;

        component = obj.GetComponent<InputField>();
        if (component != null)
        {
            return ((InputField)component).isFocused;
        }

        component = obj.GetComponent<TMP_InputField>();
        if (component != null)
        {
            return ((TMP_InputField)component).isFocused;
        }

        return false;
    }

    public static void startDLCTelemetryCoroutine()
    {
        if (singleton == null)
            return;
        GlobalStateManager.singleton.StartCoroutine(EntitlementManager.sendDLCTelemetryEvent());
    }

    // called each time to create preferences that should have a default value (that are not in SettingsSaveData)
    private static void writeDefaultSettingsIfMissing()
    {
        if (!PlayerPrefs.HasKey("uipreset")) {
            PlayerPrefs.SetString("uipreset", "_base_fhd");
        }

        if(!PlayerPrefs.HasKey("autosave_last_id")) {
            PlayerPrefs.SetInt("autosave_last_id", 0);
        }
    }

    public static int getAutosaveInterval() {
        if (AppCFG.autosave_interval != null) {
            return Math.Max (AppCFG.autosave_interval.Value, 0);
        }
        return singleton.settingsSaveData.autoSaveInterval;
    }

    public static SettingsSaveData getSettingsData()
    {
        return singleton.settingsSaveData;
    }

    public static void resetSettingsToDefault()
    {
        if (singleton == null)
        {
            return;
        }

        SettingsSaveData defaultSettings = singleton.settingsSaveData.getResetToDefaultSettings();
        defaultSettings.autoConfigurePlatformSettings(true);
        defaultSettings.validateAndCorrect();
        singleton.settingsSaveData = defaultSettings;
        SaveManager.writeSettingsData(defaultSettings);
    }

    public static void applyGraphicsSettings()
    {
        SettingsSaveData s = getSettingsData();

        s.validateAndCorrect();

        QualitySettings.vSyncCount = s.vsyncCount;

        if(getCurrentGameState() == GameState.Game) {
            Application.targetFrameRate = s.frameCap;
        }

        QualitySettings.shadows = (ShadowQuality)s.shadows;
        QualitySettings.shadowCascades = s.shadowCascades;
        QualitySettings.shadowResolution = (ShadowResolution)s.shadowResolution;

        float overrideShadowDistance = 0f;
        if (CameraTool.getCameraToolShadowDistanceOverride(ref overrideShadowDistance))
            QualitySettings.shadowDistance = overrideShadowDistance;
        else
            QualitySettings.shadowDistance = s.shadowDistance;
        onShadowDistanceUpdate();
        if(!isDedicatedServer) {
            QualitySettings.masterTextureLimit = s.textureQuality;
        } else {
            QualitySettings.masterTextureLimit = 5;
        }

        QualitySettings.softParticles = (s.softParticles == 1);

        if(!isDedicatedServer) {
            Screen.SetResolution(s.resolution_width, s.resolution_height,
                (FullScreenMode)s.windowMode,
                ResourceDB.list_refreshRates[ResourceDB.list_refreshRates.Count - 1]
            );
        }

        foreach (ISettingsListener sl in singleton.onSettingsChangedCallbackListeners)
        {
            sl.OnSettingsChanged();
        }

        Debug.Log("Applied graphic settings!" + " res: " + s.resolution_width + "x" + s.resolution_height +
                  ", w: " + s.windowMode + ", vsync:" + s.vsyncCount + ", shadows:" + s.shadows +
                  ", shadowCascades:" + s.shadowCascades +  ", shadowResolution:" + s.shadowResolution + ", shadowDistance:" + s.shadowDistance +
                  ", textureQuality:" + s.textureQuality + ", softParticles:" + s.softParticles +
                  ", frameCap:" + s.frameCap);
    }

    public static void onShadowDistanceUpdate()
    {
    }

    public static void applyAudioSettings()
    {
        SettingsSaveData s = getSettingsData();

        s.validateAndCorrect();

        Debug.Log("Applying audio settings, master:" + s.audio_master + ", music: " + s.audio_music + ", sfx: " + s.audio_sfx + ", sfx_foostep: " + s.audio_sfx_footstep + ", ui: " + s.audio_ui + ", voice: " + s.audio_voice + ", tts: " + s.audio_tts + ", tts_enabled: " + s.enable_tts + ", asm: " + s.audioSpeakerMode);

        AudioManager.setMasterVolume(Mathf.Clamp(Mathf.Log10(s.audio_master / 100f) * 20, -80f, 20f));
        AudioManager.setMusicVolume(Mathf.Clamp(Mathf.Log10(s.audio_music / 100f) * 20, -80f, 20f));
        AudioManager.setSfxVolume(Mathf.Clamp(Mathf.Log10(s.audio_sfx / 100f) * 20, -80f, 20f));
        AudioManager.setSfxFoostepVolume(Mathf.Clamp(Mathf.Log10(s.audio_sfx_footstep / 100f) * 20, -80f, 20f));
        AudioManager.setUIVolume(Mathf.Clamp(Mathf.Log10(s.audio_ui / 100f) * 20, -80f, 20f));
        AudioManager.setVoiceLineVolume(Mathf.Clamp(Mathf.Log10(s.audio_voice / 100f) * 20, -80f, 20f));
        AudioManager.setTTSVolume(Mathf.Clamp(Mathf.Log10(s.audio_tts / 100f) * 20, -80f, 20f));
        AudioManager.setTTSEnabled(s.enable_tts == 1);

        AudioConfiguration config = AudioSettings.GetConfiguration();
        if ((int)config.speakerMode != s.audioSpeakerMode)
        {
            config.speakerMode = (AudioSpeakerMode)s.audioSpeakerMode;
            if (!AudioSettings.Reset(config))
            {
                AudioConfiguration supportedConfig = AudioSettings.GetConfiguration();
                s.audioSpeakerMode = (int)supportedConfig.speakerMode;
                // set settings to as close as possible to supported speaker mode
                s.validateAndCorrect();
                Debug.LogWarning("Could not set audio speaker mode because of missing driver support. Applied closest possible: " + (int)supportedConfig.speakerMode);
            }
        }
    }

    private static void OnAudioConfigurationChanged(bool deviceWasChanged)
    {
        if (deviceWasChanged) {
            Debug.Log("Audio device was changed.");
            // In some cases, volumes unity is "wrong" - this sets them to the correct one
            applyAudioSettings();
        }
    }    

    public static void registerEscapeCloseable(IEscapeCloseable iec)
    {
        singleton.list_escapeCloseables.AddLast(iec);
    }

    public static void deRegisterEscapeCloseable(IEscapeCloseable iec)
    {
        singleton.list_escapeCloseables.Remove(iec);
    }

    public static void emitUIFrameOpenEvent(UIFrame frame)
    {
        foreach (IUIFrameListener iul in singleton.list_uiFrameListners)
        {
            iul.onUIFrameOpen(frame);
        }
    }

    public static void emitUIFrameCloseEvent(UIFrame frame)
    {
        foreach (IUIFrameListener iul in singleton.list_uiFrameListners)
        {
            iul.onUIFrameClose(frame);
        }
    }

    public static void registerUIFrameListener(IUIFrameListener framelistener)
    {
        singleton.list_uiFrameListners.AddLast(framelistener);
    }

    public static void deRegisterUIFrameListener(IUIFrameListener framelistener)
    {
        singleton.list_uiFrameListners.Remove(framelistener);
    }

    private bool tryInitAppCFG() {
        string validAppCfgName = null;

        if(File.Exists("App.cfg")) {
            validAppCfgName = "App.cfg";
        } else if(File.Exists("app.cfg")) { // for Linux/Mac
            validAppCfgName = "app.cfg";
        }
        
        if (validAppCfgName != null) {
            Debug.Log("Loading " + validAppCfgName);

            var appConfig = new List<string>(File.ReadAllLines(validAppCfgName));
            appConfig.RemoveAll(x => x.StartsWith("//"));
            appConfig.RemoveAll(x => x.StartsWith("--"));
            appConfig.RemoveAll(x => x.StartsWith("#"));

            if(!tryParseAppCFGCommandArgs(appConfig.ToArray(), false)) {
                return false;
            }
        }

        Debug.Log("Parsing Command Line.");
        if(!tryParseAppCFGCommandArgs(Environment.GetCommandLineArgs(), true)) {
            return false;
        }

        //special case only usable in the launcher
        if(Environment.GetCommandLineArgs().Contains("--continuelastsave")) {
            string loadAsFile = PlayerPrefs.GetString("resumeSaveFile", "");

            if(!string.IsNullOrEmpty(loadAsFile)) {
                AppCFG.savefile = loadAsFile;
                GlobalStateManager.hasRunAutoStartOnce = false;
            }
        }

        //special case only usable to the launcher
        if(PlayerPrefs.HasKey("GAME_LAUNCHER_COMMAND_LINE")) {
            Debug.Log("Parsing LaunchGameFromEditor command line.");
            string[] args = PlayerPrefs.GetString("GAME_LAUNCHER_COMMAND_LINE").Split('|');
            PlayerPrefs.DeleteKey("GAME_LAUNCHER_COMMAND_LINE");
            PlayerPrefs.Save();

            if(!tryParseAppCFGCommandArgs(args, false)) {
                return false;
            }
        }

        if(AppCFG.help) {
            ConfigParser.Log("\n" + ConfigParser.getHelpText<AppCFG>());
            return false;
        }

        return true;
    }

    private static bool tryParseAppCFGCommandArgs(string[] args, bool ignoreInvalidArguments) {
        if(!ConfigParser.tryParse<AppCFG>(args, ignoreInvalidArguments, null)) {
            ConfigParser.LogError("Error parsing command line.");
            ConfigParser.Log("Use -help for a list of available commands.");
            return false;
        }

        return true;
    }

    public static bool hasRunAutoStartOnce = false;
    public static bool isWorldGenTestEnabled = false;

    public static bool isLANServer = false;

    public static bool isDedicatedServer = false;

    public void genericStatupMessageQuit() {
        Application.Quit();
    }

    private static StreamWriter dedicatedServerLogFile;
    private static string dedicatedServerLogFileLocation;

    public static void flushDedicatedServerLogFile() {
        if(dedicatedServerLogFile != null) {
            dedicatedServerLogFile.Flush();
        }
    }

    public static string getDedicatedServerLogFileLocation() {
        return dedicatedServerLogFileLocation;
    }

    public void onDedicatedServerLogMessageReceived(string message, string stacktrace, LogType type) {
        if(dedicatedServerLogFile != null) {
            dedicatedServerLogFile.WriteLine(message);
        }
    }
}
