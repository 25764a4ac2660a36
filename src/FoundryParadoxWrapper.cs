/*
 * Exposes the game's Paradox SDK use as static methods. Account, entitlement and lifecycle calls
 * forward unchanged to ParadoxWrapper. Each send method builds one named telemetry event through
 * the same chain: createNewEvent, withTelemetryBase, one or more withTelemetryData calls, then
 * sendEvent. Every event carries a fresh base block from createTelemetryBaseData, so the
 * playthrough id, mod state, revision, played time and multiplayer flag reflect the moment of
 * sending. sendStartGame starts the SDK and hands it EntitlementManager's inventory-loaded and
 * logout handlers.
 */
using System.Collections.Generic;
using System.Linq;
using ModKit = RENMETIX.ModKit;

public class FoundryParadoxWrapper
{
    /// <summary>
    /// Row of the regular_update list; the Preserve attribute keeps Unity's code stripping from
    /// removing the fields.
    /// </summary>
    private record RegularEventData
    {
        [UnityEngine.Scripting.Preserve]
        public int tracking_id;
        [UnityEngine.Scripting.Preserve]
        public int tracking_value;
    }
    /// <summary>
    /// Row of the dlc event list, pairing an entitlement name with the ownership value
    /// EntitlementManager reports for it.
    /// </summary>
    private record DLCEventData
    {
        [UnityEngine.Scripting.Preserve]
        public string name;
        [UnityEngine.Scripting.Preserve]
        public string source;
    }

    public static string getParadoxUsername()
    {
        return ParadoxWrapper.getParadoxUsername();
    }

    public static bool isStartupDone()
    {
        return ParadoxWrapper.isStartupDone();
    }

    public static bool isLoggedIn()
    {
        return ParadoxWrapper.isLoggedIn();
    }

    public static List<string> getEntitlements()
    {
        return ParadoxWrapper.getEntitlements();
    }

    public static void login(string email, string password, System.Action loginSuccess, System.Action loginFailed)
    {
        ParadoxWrapper.login(email, password, loginSuccess, loginFailed);
    }

    public static void logout(System.Action loggedOut)
    {
        ParadoxWrapper.logout(loggedOut);
    }

    public static void sendStartGame(string[] cliArgs)
    {
        // Starts the SDK with the command-line arguments; the two callbacks let EntitlementManager
        // react when the SDK reports a loaded inventory or an account logout.
        ParadoxWrapper.startup(cliArgs, EntitlementManager.onParadoxInventoryLoadComplete, EntitlementManager.onParadoxAccountLogOut);
    }

    /// <summary>
    /// Returns the SDK's shutdown task so the caller can await its result before quitting.
    /// </summary>
    public static System.Threading.Tasks.Task<PDX.SDK.Contracts.Result> sendExitGame()
    {
        return ParadoxWrapper.shutdown();
    }

    public static void sendNewGameOptions(long gamemode)
    {
        // Only mode 1 is reported as creative; 0, 2 or any other value is sent as standard.
        ParadoxWrapper
            .createNewEvent("new_game_options")
                .withTelemetryBase(createTelemetryBaseData())
                .withTelemetryData("game_mode", gamemode == 1 ? "creative" : "standard")
            .sendEvent();
    }

    public static void sendPlaysessionStart(bool isLoad)
    {
        ParadoxWrapper
            .createNewEvent("playsession_start")
                .withTelemetryBase(createTelemetryBaseData())
                .withTelemetryData("load_type", isLoad ? "load" : "new")
            .sendEvent();
    }

    public static void sendTechResearched(string techName, int level)
    {
        ParadoxWrapper
            .createNewEvent("tech_researched")
                .withTelemetryBase(createTelemetryBaseData())
                .withTelemetryData("tech_name", techName)
                .withTelemetryData("level", level)
            .sendEvent();
    }

    public static void sendRegularUpdate(long buildingsBuilt, long foundationsBuilt, long chunksExplored, long frameRate, int[] trackingIdArray)
    {
        // Each array slot becomes one row whose id is its position, e.g. {5, 12} gives (0, 5) and
        // (1, 12); an empty array sends an empty list.
        List<RegularEventData> additionalTrackingData = new List<int>(trackingIdArray).Select((value, index) => new RegularEventData() { tracking_id = index, tracking_value = value }).ToList();
        ParadoxWrapper
            .createNewEvent("regular_update")
                .withTelemetryBase(createTelemetryBaseData())
                .withTelemetryData("buildings_built", buildingsBuilt)
                .withTelemetryData("foundations_built", foundationsBuilt)
                .withTelemetryData("chunks_explored", chunksExplored)
                .withTelemetryData("additional_tracking_data", additionalTrackingData)
                .withTelemetryData("frame_rate", frameRate)
            .sendEvent();
    }

    public static void sendMultiplayerJoin(int numberOfPlayers)
    {
        ParadoxWrapper
            .createNewEvent("mp_join")
                .withTelemetryBase(createTelemetryBaseData())
                .withTelemetryData("number_of_players", numberOfPlayers)
            .sendEvent();
    }

    public static void sendMilestoneAchieved(string milestone)
    {
        ParadoxWrapper
            .createNewEvent("milestone")
                .withTelemetryBase(createTelemetryBaseData())
                .withTelemetryData("milestone_name", milestone)
            .sendEvent();
    }

    public static void sendDLCEvent()
    {
        // One row per entitlement pair, with the key as name and the value as source.
        List<DLCEventData> dlcWithOwnership = new List<KeyValuePair<string, string>>(EntitlementManager.getEntitlementNamesWithOwnership()).Select(entitlement => new DLCEventData() { name = entitlement.Key, source = entitlement.Value }).ToList();
        ParadoxWrapper
            .createNewEvent("dlc")
                .withTelemetryBase(createTelemetryBaseData())
                .withTelemetryData("dlc_with_ownership", dlcWithOwnership)
            .sendEvent();
    }

    public static void sendMod()
    {
        List<string> mods = new List<string>();
        bool externalModsActive = ExternalModDetector.isUsingMods;
        // With no mod list the event still goes out, with an empty mods_active list; external mods
        // are reported separately from the detector flag.
        if (ModKit.ModManager.getAllMods() != null)
        {
            mods.AddRange(ModKit.ModManager.getAllMods().Select(mod => mod.modInfo.displayName));
        }
        ParadoxWrapper
            .createNewEvent("mod")
                .withTelemetryBase(createTelemetryBaseData())
                .withTelemetryData("mods_active", mods)
                .withTelemetryData("external_mods_active", externalModsActive)
            .sendEvent();
    }

    private static ParadoxWrapper.TelemetryBaseData createTelemetryBaseData()
    {
        // modded is true if external mods were detected or the mod manager attempted to load any
        // mod; played seconds pass through the duration-format extension before sending.
        return new ParadoxWrapper.TelemetryBaseData()
        {
            playthroughId = GameRoot.getPlaythroughId(),
            modded = ExternalModDetector.isUsingMods || ModKit.ModManager.hasAttemptedToLoadAnyMods(),
            changelist = AppVersion.GetRevisionString(),
            timeElapsed = GameRoot.getPlayedTimeInSeconds().secondsToDurationHHMMSS(),
            multiplayer = GameRoot.IsMultiplayerEnabled
        };
    }
}
