/*
 * Wraps one SDK context behind static methods that share a single static instance. startup creates
 * the context once, logs in with a session token read from the command-line arguments, and falls
 * back to the account Startup call if that login fails. On success it loads the profile display
 * name and the inventory entitlements, then marks startup done and sends a hardware telemetry
 * event. login and logout dereference the instance directly, so startup must have assigned it
 * first. Telemetry events are built fluently through createNewEvent and sent through the same
 * context, optionally merged with a shared base payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PDX.SDK.Contracts;
using PDX.SDK.Contracts.Configuration;
using PDX.SDK.Contracts.Credential;
using PDX.SDK.Contracts.Enums;
using PDX.SDK.Contracts.Service.Account.Result;
using PDX.SDK.Contracts.Service.Inventory.Result;
using PDX.SDK.Contracts.Service.Profile.Result;
using PDX.SDK.Contracts.Service.Telemetry;
using PDX.SDK.Contracts.Service.Telemetry.Models;
using Steamworks;
using UnityEngine;
using Context = PDX.SDK.Context;
using SystemInfo = UnityEngine.Device.SystemInfo;
using Screen = UnityEngine.Device.Screen;

public class ParadoxWrapper
{
    /// <summary>
    /// Holds the session token and user id parsed from the arguments, with value equality over both
    /// fields and the exact runtime type.
    /// </summary>
    class ParadoxLogin : IEquatable<ParadoxLogin?>
    {
        public string sessionToken;
        public string userId;

        /// <summary>
        /// Equals and GetHashCode both include this, so an instance only equals another of the same
        /// runtime type.
        /// </summary>
        protected virtual Type EqualityContract => typeof(ParadoxLogin);

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("ParadoxLogin");
            stringBuilder.Append(" { ");
            // PrintMembers always returns true, so a space precedes the brace, e.g. "ParadoxLogin
            // { sessionToken = abc, userId = 42 }".
            if (PrintMembers(stringBuilder))
                stringBuilder.Append(" ");
            stringBuilder.Append("}");
            return stringBuilder.ToString();
        }

        protected virtual bool PrintMembers(StringBuilder builder)
        {
            builder.Append("sessionToken");
            builder.Append(" = ");
            builder.Append((object)sessionToken);
            builder.Append(", ");
            builder.Append("userId");
            builder.Append(" = ");
            builder.Append((object)userId);
            return true;
        }

        public override int GetHashCode()
        {
            // Combines the type and then each field by repeated multiply-and-add, in the same
            // order Equals compares them, so equal instances hash alike.
            return (EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(sessionToken)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(userId);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ParadoxLogin);
        }

        public virtual bool Equals(ParadoxLogin? other)
        {
            // A null argument gives false; two null strings in the same field count as equal.
            return (object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(sessionToken, other.sessionToken) && EqualityComparer<string>.Default.Equals(userId, other.userId);
        }
    }

    /// <summary>
    /// Built only through createNewEvent, since the constructor is protected internal; chain the
    /// with-methods, then call sendEvent.
    /// </summary>
    public class ParadoxTelemetryEvent
    {
        private Dictionary<string, object> telemetryPayload = new Dictionary<string, object>();
        private string telemetryEventName;
        private TelemetryBaseData? telemetryBaseData;

        protected internal ParadoxTelemetryEvent(string telemetryEventName)
        {
            this.telemetryEventName = telemetryEventName;
        }

        public ParadoxTelemetryEvent withTelemetryBase(TelemetryBaseData telemetryBaseData)
        {
            this.telemetryBaseData = telemetryBaseData;
            return this;
        }

        public ParadoxTelemetryEvent withTelemetryData(string telemetryKey, object telemetryData)
        {
            // TryAdd keeps the first value for a key, so a later call with the same key is ignored
            // without error.
            _ = telemetryPayload.TryAdd(telemetryKey, telemetryData);
            return this;
        }

        /// <summary>
        /// Being async void, callers cannot await the send or catch its exceptions; if the context
        /// is not ready the event is dropped after a log line.
        /// </summary>
        public async void sendEvent()
        {
            Dictionary<string, object>? payload;
            if (ParadoxWrapper.singleton?.context == null)
            {
                UnityEngine.Debug.Log("Warning: Telemetry Context is not initialized");
                return;
            }
            else if (telemetryBaseData != null)
            {
                // Base fields come first; ToDictionary throws if a custom key repeats one of the
                // five base keys, e.g. "modded".
                payload = telemetryBaseData.toPayload().Concat(telemetryPayload).ToDictionary(pair => pair.Key, pair => pair.Value);
            }
            else
            {
                telemetryBaseData = new TelemetryBaseData();
                // Without base data, only the custom entries are sent.
                payload = telemetryPayload;
            }
            List<JsonEventBuilder> events = new JsonBuilder().AddEvent(telemetryEventName).SetPayload(payload).Build();
            // The null check above guarantees the instance and its context exist here.
            await ParadoxWrapper.singleton.context.Telemetry.Send(events);
        }
    }

    public class TelemetryBaseData : IEquatable<TelemetryBaseData?>
    {
        public string playthroughId;
        public bool modded;
        public string changelist;
        public string timeElapsed;
        public bool multiplayer;

        protected virtual Type EqualityContract => typeof(TelemetryBaseData);
        /// <summary>
        /// Builds a new dictionary on each call with five fixed snake_case keys; null string fields
        /// are stored as null values.
        /// </summary>
        public Dictionary<string, object> toPayload()
        {
            var payload = new Dictionary<string, object>();
            payload.Add("playthrough_id", playthroughId);
            payload.Add("modded", modded);
            payload.Add("changelist", changelist);
            payload.Add("time_elapsed", timeElapsed);
            payload.Add("multiplayer", multiplayer);
            return payload;
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("TelemetryBaseData");
            stringBuilder.Append(" { ");
            if (PrintMembers(stringBuilder))
                stringBuilder.Append(" ");
            stringBuilder.Append("}");
            return stringBuilder.ToString();
        }

        protected virtual bool PrintMembers(StringBuilder builder)
        {
            builder.Append("playthroughId");
            builder.Append(" = ");
            builder.Append((object)playthroughId);
            builder.Append(", ");
            builder.Append("modded");
            builder.Append(" = ");
            builder.Append(modded.ToString());
            builder.Append(", ");
            builder.Append("changelist");
            builder.Append(" = ");
            builder.Append((object)changelist);
            builder.Append(", ");
            builder.Append("timeElapsed");
            builder.Append(" = ");
            builder.Append((object)timeElapsed);
            builder.Append(", ");
            builder.Append("multiplayer");
            builder.Append(" = ");
            builder.Append(multiplayer.ToString());
            return true;
        }

        public static bool operator !=(TelemetryBaseData r1, TelemetryBaseData r2)
        {
            return !(r1 == r2);
        }

        public static bool operator ==(TelemetryBaseData r1, TelemetryBaseData r2)
        {
            // Reference equality covers the case where both are null; a null r1 with a non-null r2
            // gives false, otherwise Equals decides.
            return (object)r1 == r2 || (object)r1 != null && r1.Equals(r2);
        }

        public override int GetHashCode()
        {
            // Same multiply-and-add scheme as Equals, over all five fields in declaration order.
            return ((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(playthroughId)) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(modded)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(changelist)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(timeElapsed)) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(multiplayer);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TelemetryBaseData);
        }

        public virtual bool Equals(TelemetryBaseData? other)
        {
            return (object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(playthroughId, other.playthroughId) && EqualityComparer<bool>.Default.Equals(modded, other.modded) && EqualityComparer<string>.Default.Equals(changelist, other.changelist) && EqualityComparer<string>.Default.Equals(timeElapsed, other.timeElapsed) && EqualityComparer<bool>.Default.Equals(multiplayer, other.multiplayer);
        }
    }

    /// <summary>
    /// Matched as case-sensitive substrings of the processor type; the first match in array order
    /// wins.
    /// </summary>
    private readonly string[] available_cpu_vendors = {"Intel", "AMD", "ARM"};

    /// <summary>
    /// Assigned only by startup; later startup calls reuse the existing instance and its context.
    /// </summary>
    static ParadoxWrapper? singleton;

    IContext context;
    string displayName;
    bool startupDone;
    bool loggedIn;
    ParadoxLogin paradoxLogin;
    /// <summary>
    /// Only the values are exposed by getEntitlements; null means not yet loaded or cleared by
    /// logout.
    /// </summary>
    Dictionary<string, string> paradox_entitlements;
    /// <summary>
    /// Both callbacks are overwritten on every startup call.
    /// </summary>
    Action? cb_entitlementRefreshOnLogin;
    Action? cb_entitlementRefreshOnLogout;

    public static string getParadoxUsername()
    {
        // The pattern needs a non-null instance and a non-empty name; a missing instance, a null
        // name or "" all return "".
        if (singleton?.displayName is { Length: > 0 })
            return singleton.displayName;
        return "";
    }

    public static bool isStartupDone()
    {
        return singleton != null && singleton.startupDone;
    }

    public static bool isLoggedIn()
    {
        return singleton != null && singleton.loggedIn;
    }

    public static List<string> getEntitlements()
    {
        var entitlements = new List<string>();
        // Returns a new list on every call, and an empty one when the instance or entitlements are
        // null.
        if (singleton is { paradox_entitlements: not null })
        {
            entitlements.AddRange(singleton.paradox_entitlements.Select(paradoxEntitlement => paradoxEntitlement.Value));
        }
        return entitlements;
    }

    /// <summary>
    /// Runs in order: context creation, callback storage, token login, fallback Startup,
    /// startupDone, hardware event; callers can only poll isStartupDone.
    /// </summary>
    public static async void startup(string[] cliArguments, Action? cb_entitlementRefreshOnLogin, Action? cb_entitlementRefreshOnLogout)
    {
        // A Steam failure is only logged; startup carries on.
        if(!SteamManager.Initialized)
            Debug.Log("[PDX] Could not initialize SteamAPI.");
        if(singleton == null)
        {
            // DiskIORoot is set only on a dedicated server with a non-empty override folder, e.g.
            // "/data" gives "/data/Paradox"; otherwise it is null.
            var instance = new ParadoxWrapper()
            {
                context = await Context.Create(PDX.SDK.Contracts.Enums.Platform.Steam, "foundry", new Config()
                {
                    GameVersion = AppVersion.GetRevisionString(),
                    Ecosystem = PDX.SDK.Contracts.Enums.Ecosystem.PARADOX,
                    UserIdType = "steam",
                    TelemetryDebugEnabled = false,
                    SkipLegalChecksAndEnableTelemetry = true,
                    Environment = PDX.SDK.Contracts.Enums.BackendEnvironment.DEVELOP,
                    DiskIORoot = GlobalStateManager.isDedicatedServer && !string.IsNullOrEmpty(AppCFG.server_persistent_data_override_folder) ?
                        System.IO.Path.Combine(AppCFG.server_persistent_data_override_folder, "Paradox") : null
                })
            };
            singleton = instance;
        }
        // Stored before login so that loadProfileAndInventory can invoke the login refresh
        // callback.
        singleton.cb_entitlementRefreshOnLogin = cb_entitlementRefreshOnLogin;
        singleton.cb_entitlementRefreshOnLogout = cb_entitlementRefreshOnLogout;
        
        // Replaced on each call; with no token argument, sessionToken stays null.
        singleton.paradoxLogin = initParadoxLogin(cliArguments);
        LoginResult loginStatus = await singleton.context.Account.Login(new SessionToken(singleton.paradoxLogin.sessionToken));
        if (loginStatus.Success)
        {
            singleton.paradoxLogin.userId = loginStatus.UserId;
            singleton.loggedIn = true;
            // Not awaited, so startupDone and the hardware event can happen before the profile and
            // inventory arrive.
            loadProfileAndInventory();
        }
        else
        {
            Debug.Log("[PDX] Automatic Login failed -> fallback to Startup.");
            StartupResult startupResult = await singleton.context.Account.Startup();
            if (startupResult.Success)
            {
                singleton.paradoxLogin.userId = loginStatus.UserId;
                singleton.loggedIn = true;

                loadProfileAndInventory();
            }
            else
            {
                Debug.Log("[PDX] Startup failed -> User not logged in.");
            }
        }
        // Set once the login attempts finish, whether or not either succeeded.
        singleton.startupDone = true;
        
        singleton.sendHardwareEvent();
    }

    /// <summary>
    /// Fetches the inventory only after the profile succeeds; callback runs after the inventory
    /// attempt whatever its result, but never when the profile fails.
    /// </summary>
    static async void loadProfileAndInventory(Action? callback = null)
    {
        GetProfileResult profileResult = await singleton.context.Profile.Get();
        if (profileResult.Success)
        {
            singleton.displayName = profileResult.Social.DisplayName;

            InventoryItemsResult inventoryResult = await singleton.context.Inventory.GetInventoryItems();
            if (inventoryResult.Success)
            {
                singleton.paradox_entitlements = inventoryResult.InventoryItems;
                // The login refresh callback fires only when the inventory loaded.
                singleton.cb_entitlementRefreshOnLogin?.Invoke();
            }
            else
            {
                Debug.Log("[PDX] Inventory could not be loaded.");
            }
            callback?.Invoke();
        }
        else
        {
            Debug.Log("[PDX] Profile could not be loaded.");
        }
    }

    public static Task<PDX.SDK.Contracts.Result> shutdown()
    {
        // The null-conditional gives a null Task when startup never created the instance.
        return singleton?.context.Shutdown();
    }

    /// <summary>
    /// loginSuccess is handed to loadProfileAndInventory, so it runs only after the profile has
    /// loaded, not directly on login success.
    /// </summary>
    public static async void login(string email, string password, Action loginSuccess, Action loginFailed)
    {
        LoginResult loginStatus = await singleton.context.Account.Login(new EmailAndPasswordCredential(email, password));
        if (loginStatus.Success)
        {
            singleton.paradoxLogin.userId = loginStatus.UserId;
            singleton.loggedIn = true;

            loadProfileAndInventory(loginSuccess);
        }
        else
        {
            loginFailed();
        }
    }

    public static async void logout(Action loggedOut)
    {
        // Clears name, entitlements and the login flag only after the logout call completes; the
        // context and parsed login data are kept.
        await singleton.context.Account.Logout();
        singleton.displayName = null;
        singleton.paradox_entitlements = null;
        singleton.loggedIn = false;
        // The logout refresh callback runs before the caller's loggedOut.
        singleton.cb_entitlementRefreshOnLogout?.Invoke();
        loggedOut();
    }

    /// <summary>
    /// Sends without base data, so only these eight keys go out; e.g. a processor type containing
    /// "AMD" gives cpu_vendor "AMD", no match gives "Other".
    /// </summary>
    void sendHardwareEvent()
    {
        createNewEvent("hardware")
        .withTelemetryData("os_version", SystemInfo.operatingSystem)
        .withTelemetryData("resolution", $"{Screen.currentResolution.width}x{Screen.currentResolution.height}")
        .withTelemetryData("cpu_vendor", available_cpu_vendors.FirstOrDefault(vendor =>
                        SystemInfo.processorType.Contains(vendor)) ?? "Other")
        .withTelemetryData("cpu_model", SystemInfo.processorType)
        .withTelemetryData("gpu_vendor", SystemInfo.graphicsDeviceVendor)
        .withTelemetryData("gpu_model", SystemInfo.graphicsDeviceName)
        .withTelemetryData("cpu_logical_cores", SystemInfo.processorCount)
        .withTelemetryData("total_ram", SystemInfo.systemMemorySize).sendEvent();
    }
    
    /// <summary>
    /// Does not touch the instance, so an event can be built before startup, though sendEvent drops
    /// it until the context exists.
    /// </summary>
    public static ParadoxTelemetryEvent createNewEvent(string telemetryEventName)
    {        
        var foundryEvent = new ParadoxTelemetryEvent(telemetryEventName);
        
        return foundryEvent;
    }

    /// <summary>
    /// Returns the Steam ID as a decimal string, or "" when Steam is not initialized; unrelated to
    /// the user id stored at login.
    /// </summary>
    public static string getUserId()
    {
        string userId = "";
        if (SteamManager.Initialized)
        {
            var steamId = SteamUser.GetSteamID();
            userId = steamId.m_SteamID.ToString();
        }

        return userId;
    }

    /// <summary>
    /// Matches arguments by substring, so "--pdx-launcher-session-token" counts; the next argument
    /// is taken as the value and skipped by i++. A marker in last position is ignored, and a
    /// repeated marker overwrites the earlier value.
    /// </summary>
    static ParadoxLogin initParadoxLogin(string[] cliArgs)
    {
        ParadoxLogin paradoxLogin = new ParadoxLogin();
        for (int i = 0; i < cliArgs.Length; i++)
        {
            if (cliArgs[i].Contains("pdx-launcher-session-token"))
            {
                if (i + 1 < cliArgs.Length)
                {
                    paradoxLogin.sessionToken = cliArgs[i + 1];
                    i++;
                }
            }
            else if (cliArgs[i].Contains("paradox-account-userid"))
            {
                if (i + 1 < cliArgs.Length)
                {
                    paradoxLogin.userId = cliArgs[i + 1];
                    i++;
                }
            }
        }
        return paradoxLogin;
    }
}
