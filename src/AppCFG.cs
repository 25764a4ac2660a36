using System;

/// <summary>
/// The application's start settings. GlobalStateManager fills the public static fields through
/// ConfigParser, first from app.cfg (one "key = value" per line) and then from the command line
/// ("-key value"; a flag without a value reads as true). A nullable field stays null when the key
/// is not given, so its caller keeps its own default. "-help" lists the keys.
/// </summary>
public class AppCFG
{
    // start
    public static bool help;
    public static bool batchmode;
    public static string savefile;
    public static ulong? mapseed;
    public static bool quickstartdbg;
    public static bool worldgentest;
    public static bool skip_splash_screens;
    public static int? default_chunk_view_distance;
    public static float? fog_start_distance;
    public static float? fog_end_distance;
    public static int? autosave_interval;

    // multiplayer
    public static bool is_host;
    public static bool is_lan_host;
    public static string connect_to;
    public static int? max_transfer_rate;
    public static bool slow_sim_while_players_join;

    // dedicated server
    public static string server_name;
    public static string server_password;
    public static string server_world_name;
    public static int? server_port;
    public static int? server_query_port;
    public static int? server_max_players;
    public static bool server_is_public;
    public static string server_persistent_data_override_folder;
    public static string steam_server_auth_token;
    public static bool pause_server_when_empty;
    public static bool reduce_server_cpu_usage_when_empty;

    // debugging
    public static bool verbose_desync_checks;
    public static bool low_performance_desync_checks;
    public static bool disable_occlusion_culling;
    public static bool enable_compute_rendering_profiling;
    public static bool enable_ore_vein_debugging;
    public static bool enable_ore_vein_debugging_empty_space;
    public static bool enable_ore_veins_everywhere;
    public static bool network_ghosts_enabled;
    public static bool network_ghosts_enable_local_debugging;
    public static bool unlock_all_scannables;
}
