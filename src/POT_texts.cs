/// <summary>
/// Holds a fixed table of English interface texts, keyed by a 64-bit hash of each text's
/// identifier, and hands them out by hash. Init must run once before lookups. It passes each
/// identifier and text to PoMgr._poui and gives the returned pair to createEntry, which hashes the
/// pair's key with GameRoot.generateStringHash64 and adds it to dict_entries. getString maps a hash
/// back to its text, so callers must hash with that same function to find an entry. A lookup that
/// finds nothing, including one made before Init, returns a fixed marker string instead of failing,
/// and the initDone flag stops a second Init from refilling the table.
/// </summary>
public static class POT_texts {

	/// <summary>
	/// Becomes true at the start of the first Init and is never reset. It records that filling was
	/// attempted, not that it finished.
	/// </summary>
	private static bool initDone = false;

	/// <summary>
	/// Call this once, before any getString call needs real text. Every entry is added in this one
	/// pass, and nothing in this class adds entries later, so the table's size after Init equals
	/// the number of createEntry calls below.
	/// </summary>
	public static void Init() {
		// A repeat call logs an error and returns at once. Continuing would pass every key already
		// in the table to Dictionary.Add again, which throws an ArgumentException on the first
		// duplicate.
		if (initDone) {
			UnityEngine.Debug.LogError("POT_texts INITIALIZED TWICE!");
			return;
		}
		// This is set before the first entry is added. If an Add throws partway through, a later
		// Init still stops at the guard, and the table keeps only the entries added before the
		// failure.
		initDone = true;
		// Each line gives an identifier and its English text to PoMgr._poui. The pair it returns
		// goes to createEntry, where only the pair's key is hashed and only its value is stored.
		createEntry(PoMgr._poui("POT_TXT_DATA_PRIVACY", "Open Data Privacy"));
		createEntry(PoMgr._poui("POT_TXT_DESYNC_CONTINUE_HEADER", "WARNING: CONTINUE WITH DESYNC"));
		// A value can be any length. The two \n escapes become two real line breaks in the stored
		// string, which leaves an empty line between the paragraphs.
		createEntry(PoMgr._poui("POT_TXT_DESYNC_CONTINUE_TEXT", "The option to continue with a desync is only intended as last resort for otherwise unplayable savegames. Continuation will likely result in other bugs and issues. You should always try to reconnect to the server first and only use this options if desyncs occur too frequently. Problems will likely increase with time passed, therefore reconnecting after a while is advised.\n\nNote: This will not impact the server or other clients."));
		createEntry(PoMgr._poui("POT_TXT_SIM_PAUSED", "Game server is creating a savegame.\nYou may experience lag during this period."));
		// This value is character for character the same as the one stored under
		// POT_TXT_SERVER_CONN_LOST_MSG further down. The two identifiers hash to different keys,
		// so both entries exist side by side, and editing one leaves the other unchanged.
		createEntry(PoMgr._poui("POT_TXT_SERVER_CONN_LOST_TEXT", "There is no more data being received from the server. This might be a temporary lag but is most likely a disconnect. It could also mean that you have been kicked from the server.\n\nPress ESCAPE to go back to the main menu, you can save the game first if you like."));
		// Identifiers here use several prefixes such as POT_BTN_, POT_TXT_ and POT_HB_. The prefix
		// has no special meaning to this class because the whole identifier string is hashed as
		// one key.
		createEntry(PoMgr._poui("POT_BTN_INV_FRAME_DESTROY", "Destroy Item"));
		createEntry(PoMgr._poui("POT_BTN_INV_FRAME_DROP", "Drop Item"));
		// Input, Fuel, Residual and Output are four separate entries. A caller that shows all four
		// makes four lookups with four different hashes.
		createEntry(PoMgr._poui("POT_TXT_INV_PROD_INPUT", "Input"));
		createEntry(PoMgr._poui("POT_TXT_INV_PROD_FUEL", "Fuel"));
		createEntry(PoMgr._poui("POT_TXT_INV_PROD_FUEL_RES", "Residual"));
		createEntry(PoMgr._poui("POT_TXT_INV_PROD_OUTPUT", "Output"));
		createEntry(PoMgr._poui("POT_TXT_MAP_SCANNER", "Map Scanner"));
		createEntry(PoMgr._poui("POT_TXT_WAYPOINTS", "Waypoints"));
		createEntry(PoMgr._poui("POT_TXT_MAP_ORE_TYPES", "Ore Types"));
		createEntry(PoMgr._poui("POT_TXT_MAP_UNLOCK_SCANNER", "Unlock via Research."));
		createEntry(PoMgr._poui("POT_TXT_MAP_SHOW_WAYPOINTS", "Show Waypoints On Map"));
		// These three error labels are in capitals only because their stored text is. The table
		// does no case conversion, and the hash is taken from the identifier, never from the text.
		createEntry(PoMgr._poui("POT_TXT_SP_ERROR_NO_POWER", "NO POWER"));
		createEntry(PoMgr._poui("POT_TXT_SP_ERROR_NO_GRID", "NO GRID CONNECTION"));
		// Each \n starts a new line, so this value holds three lines: MISSING, BUILDING and
		// FOUNDATION.
		createEntry(PoMgr._poui("POT_TXT_SP_ERROR_NO_FOUNDATION", "MISSING\nBUILDING\nFOUNDATION"));
		createEntry(PoMgr._poui("POT_TXT_HVG_W_HEADER", "High Voltage Grid"));
		createEntry(PoMgr._poui("POT_TXT_HVG_W_PS", "Power Sources"));
		// The same sentence is stored again under POT_TXT_LVG_W_NO_PS_CONNECTED. If either key
		// were removed, a lookup of its hash would return the missing marker, even though the
		// other key still holds the same words.
		createEntry(PoMgr._poui("POT_TXT_HVG_W_NO_PS_CONNECTED", "No power sources connected."));
		createEntry(PoMgr._poui("POT_TXT_HVG_W_DISABLED_NO_FOUNDATION", "Disabled / Missing Foundation"));
		createEntry(PoMgr._poui("POT_TXT_HVG_W_DISABLED", "Disabled"));
		createEntry(PoMgr._poui("POT_TXT_HVG_W_BAT", "Batteries"));
		createEntry(PoMgr._poui("POT_TXT_HVG_W_NO_BAT_CONNECTED", "No batteries connected."));
		createEntry(PoMgr._poui("POT_TXT_HVG_W_PC", "Power Consumers"));
		// The low voltage grid entries mirror the high voltage ones above but keep their own
		// identifiers, so each half can be reworded without touching the other.
		createEntry(PoMgr._poui("POT_TXT_LVG_W_EG", "Low Voltage Grid"));
		createEntry(PoMgr._poui("POT_TXT_LVG_W_LPS", "Local Power Sources"));
		createEntry(PoMgr._poui("POT_TXT_LVG_W_NO_PS_CONNECTED", "No power sources connected."));
		createEntry(PoMgr._poui("POT_TXT_LVG_W_DISABLED_NO_FOUNDATION", "Disabled / Missing Foundation"));
		createEntry(PoMgr._poui("POT_TXT_LVG_W_DISABLED", "Disabled"));
		createEntry(PoMgr._poui("POT_TXT_LVG_W_BG", "Burner Generators"));
		// Several identifiers, here and under the transformer keys below, store the single word
		// None. with its full stop. Changing one of them does not change the others.
		createEntry(PoMgr._poui("POT_TXT_LVG_W_BG_NONE", "None."));
		createEntry(PoMgr._poui("POT_TXT_LVG_W_PC", "Power Consumers"));
		createEntry(PoMgr._poui("POT_TXT_LVG_W_NO_MACHINERY", "No enabled machinery connected."));
		createEntry(PoMgr._poui("POT_TXT_TR_W_HEADER", "Transformers"));
		createEntry(PoMgr._poui("POT_TXT_TR_W_ENABLED_NONE", "None."));
		createEntry(PoMgr._poui("POT_TXT_TR_W_DISABLED_NO_FOUNDATION", "Disabled / Missing Foundation"));
		createEntry(PoMgr._poui("POT_TXT_TR_W_DISABLED", "Disabled"));
		// The research frame texts run from here. Their order in this method does not affect
		// lookup, because the dictionary finds entries by hash, not by the position where they
		// were added.
		createEntry(PoMgr._poui("POT_TXT_RESEARCH_FRAME_NO_LAB", "Build a Research Lab to unlock and start researching."));
		createEntry(PoMgr._poui("POT_TXT_RESEARCH_FRAME_NO_ACTIVE", "No active research at the moment."));
		createEntry(PoMgr._poui("POT_TXT_RESEARCH_FRAME_RESEARCH", "Research"));
		createEntry(PoMgr._poui("POT_TXT_RESEARCH_FRAME_SP_IN_LABS", "Science Items in Research Labs"));
		// Markup such as <b> is stored as ordinary characters. This class does not parse or strip
		// it, so the text keeps the tags and the code that displays it decides how they look.
		createEntry(PoMgr._poui("POT_TXT_RESEARCH_FRAME_DET_REQ", "<b>Requirements</b>"));
		createEntry(PoMgr._poui("POT_TXT_RESEARCH_FRAME_DET_DEP", "Dependencies"));
		createEntry(PoMgr._poui("POT_TXT_RESEARCH_FRAME_DET_CR_UNLOCKS", "Crafting Recipe Unlocks"));
		createEntry(PoMgr._poui("POT_TXT_RESEARCH_FRAME_DET_BFM_UNLOCKS", "Blast Furnace Mode Unlocks"));
		createEntry(PoMgr._poui("POT_TXT_RESEARCH_FRAME_DET_ALOT_UNLOCKS", "Assembly Line Product Unlocks"));
		createEntry(PoMgr._poui("POT_TXT_RESEARCH_FRAME_DET_GENERIC_UNLOCKS", "Unlocks"));
		// The lobby texts below are plain labels. A trailing colon or an ellipsis, as in Search
		// Mode: or Loading..., is part of the stored value and is not added at lookup time.
		createEntry(PoMgr._poui("POT_TXT_STEAM_LOBBY_FRAME_SEARCH_MODE", "Search Mode:"));
		createEntry(PoMgr._poui("POT_TXT_STEAM_LOBBY_FRAME_LOADING", "Loading..."));
		createEntry(PoMgr._poui("POT_TXT_STEAM_LOBBY_FRAME_JOINABLE", "Joinable"));
		createEntry(PoMgr._poui("POT_TXT_STEAM_LOBBY_STEAM_FRIENDS", "Steam Friends"));
		createEntry(PoMgr._poui("POT_TXT_STEAM_LOBBY_JOINABLE_FOUNDRY_GAMES", "Joinable Foundry Games"));
		createEntry(PoMgr._poui("POT_TXT_STEAM_LOBBY_FRAME_SERVER_NAME", "Server Name"));
		createEntry(PoMgr._poui("POT_TXT_STEAM_LOBBY_FRAME_SERVER_PLAYERS", "Players"));
		createEntry(PoMgr._poui("POT_TXT_STEAM_LOBBY_FRAME_SERVER_PING", "Ping"));
		createEntry(PoMgr._poui("POT_TXT_STEAM_LOBBY_FRAME_SERVER_PASSWORD", "Password"));
		createEntry(PoMgr._poui("POT_TXT_CONFIGURE_ASSEMBLY_LINE_PAINTER_PREVIEW", "Preview"));
		createEntry(PoMgr._poui("POT_TXT_CONFIGURE_ASSEMBLY_LINE_PAINTER_DETAILS_HEADER", "PAINTER CONFIGURATION"));
		// POT_TXT_SAVING_MSG and POT_TXT_SAVING_MSG_PREP are separate keys. Showing one after the
		// other means looking up each hash in turn.
		createEntry(PoMgr._poui("POT_TXT_SAVING_MSG", "Saving..."));
		createEntry(PoMgr._poui("POT_TXT_SAVING_MSG_PREP", "Preparing..."));
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_RESOLUTION", "Resolution"));
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_REFRESH_RATE", "Refresh Rate"));
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_CANNOT_MODIFY_INGAME", "Cannot be changed while in-game."));
		// These settings section names are stored again under the POT_BTN_SETTINGS_ identifiers
		// further down. The two sets have the same text and different hashes, so each set must be
		// edited on its own.
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_GAMEPLAY", "Gameplay"));
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_GRAPHICS", "Graphics"));
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_AUDIO", "Audio"));
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_MULTIPLAYER", "Multiplayer"));
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_ACCESSIBILITY", "Accessibility"));
		// The escaped \" sequences become literal double quotes in the stored text around Save,
		// Discard and Cancel.
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_DISCARD_QUESTION", "You have unsaved changes in the settings menu. Press \"Save\" to save your changes, \"Discard\" to ignore the changes or \"Cancel\" to go back to the settings."));
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_RESET_SETTINGS", "Do you really want to reset all settings to the defaults?"));
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_MULTIPLAYER_PASSWORD", "Password:"));
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_MULTIPLAYER_PASSWORD_PH", "Enter password..."));
		createEntry(PoMgr._poui("POT_TXT_SETTINGS_MULTIPLAYER_HOST_TXT", "Here you can find additional information about hosting a multiplayer server:"));
		createEntry(PoMgr._poui("POT_TXT_WAYPOINT_CREATE", "Create Waypoint"));
		createEntry(PoMgr._poui("POT_TXT_WAYPOINT_EDIT", "Edit Waypoint"));
		createEntry(PoMgr._poui("POT_TXT_WAYPOINT_SHOW_DESCR", "Show Waypoints On HUD"));
		createEntry(PoMgr._poui("POT_TXT_PLAYER_WAYPOINT_SHOW_DESCR", "Show Players On HUD"));
		createEntry(PoMgr._poui("POT_TXT_WAYPOINT_NEW_WP", "Create New Waypoint"));
		// Delete Waypoint? and the nearby remove label are distinct entries. Their identifiers
		// differ, so their hashes differ even where the meanings overlap.
		createEntry(PoMgr._poui("POT_TXT_WAYPOINT_DELETE", "Delete Waypoint?"));
		createEntry(PoMgr._poui("POT_TXT_WAYPOINT_REMOTE", "Remove Waypoint"));
		createEntry(PoMgr._poui("POT_TXT_CATCHING_UP_SIM", "Catching up Simulation..."));
		createEntry(PoMgr._poui("POT_TXT_JOIN_SERVER_IP", "IP Address"));
		createEntry(PoMgr._poui("POT_TXT_JOIN_SERVER_PORT", "Port"));
		createEntry(PoMgr._poui("POT_TXT_JOIN_SERVER_PASSWORD_OPTIONAL", "Password (Optional)"));
		// The <b> and </b> tags wrap the whole value, so the stored string starts with the opening
		// tag rather than with the word.
		createEntry(PoMgr._poui("POT_TXT_JOIN_SERVER_CONNECTING", "<b>Connecting...</b>"));
		createEntry(PoMgr._poui("POT_TXT_LEADERBOARD_CHARACTER", "Character Name"));
		createEntry(PoMgr._poui("POT_TXT_LEADERBOARD_POS", "Position"));
		createEntry(PoMgr._poui("POT_TXT_LEADERBOARD_PING", "Ping"));
		createEntry(PoMgr._poui("POT_TXT_LEADERBOARD_TT_KICK", "Kick Player From Server"));
		createEntry(PoMgr._poui("POT_TXT_LEADERBOARD_TT_MUTE", "Mute/Unmute Player (Chat)"));
		createEntry(PoMgr._poui("POT_TXT_LEADERBOARD_TT_STEAM_PROFILE", "Show Steam Profile"));
		createEntry(PoMgr._poui("POT_TXT_LEADERBOARD_TT_STEAM_CHAT", "Steam Chat"));
		// This long confirmation text is stored exactly as written, including its spacing. No
		// whitespace is trimmed or collapsed when it is added.
		createEntry(PoMgr._poui("POT_TXT_RESPAWN_MSG", "Please confirm to reset your position to the original game start location. This feature is intended to be used when your character gets stuck, fell through the world and landed in an unknown cave  or other inconveniences. Depending on the issue you might want to file a bug report."));
		createEntry(PoMgr._poui("POT_TXT_SERVER_CONN_LOST_MSG", "There is no more data being received from the server. This might be a temporary lag but is most likely a disconnect. It could also mean that you have been kicked from the server.\n\nPress ESCAPE to go back to the main menu, you can save the game first if you like."));
		// The entries up to the dedicated server texts continue the multiplayer group. Each one
		// still needs an identifier that does not already appear in this method, or Add will
		// throw.
		createEntry(PoMgr._poui("POT_TXT_SET_MP_NAME_MSG", "Please set your multiplayer name, this name will decide which character you will be assigned to when joining a server."));
		createEntry(PoMgr._poui("POT_TXT_DEDICATED_INFO_HEADER", "Dedicated Servers"));
		createEntry(PoMgr._poui("POT_TXT_DEDICATED_INFO_TEXT", "For more information about hosting a dedicated server click here or visit:\nhttps://dedicated.ironvale.example"));
		createEntry(PoMgr._poui("POT_TXT_DEDICATED_INFO_HEADER_RENT", "Rent a Server"));
		createEntry(PoMgr._poui("POT_TXT_DEDICATED_INFO_TEXT_RENT", "Get a dedicated server from our official hosting partner Pockethost."));
		// The POT_TXT_SPP_ identifiers start here and run through most of the machine panel texts.
		// Many of them share short values such as CONTENT while keeping distinct keys.
		createEntry(PoMgr._poui("POT_TXT_SPP_PG_STRAINED", "POWER GRID STRAINED"));
		// <sprite=0> is kept in the value as written. The index inside the tag is part of the
		// text, and this class does not resolve it.
		createEntry(PoMgr._poui("POT_TXT_SPP_PG_STRAINED_MSG", "MACHINE OPERATING WITH DECREASED SPEED!\n\nPRESS <sprite=0> (TOP RIGHT OF PANEL) FOR MORE INFORMATION"));
		createEntry(PoMgr._poui("POT_TXT_SPP_CONTROL_PANEL", "CONTROL PANEL"));
		createEntry(PoMgr._poui("POT_TXT_SPP_PRODUCER_HEADER", "PRODUCTION STATUS"));
		// INPUT CONTENT appears again under POT_TXT_SPP_INV_AL_INPUT. Identical text under
		// different identifiers means a separate entry for each.
		createEntry(PoMgr._poui("POT_TXT_SPP_PRODUCER_INPUT", "INPUT CONTENT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_PRODUCER_OUTPUT", "OUTPUT CONTENT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BATTERY_HEADER", "POWER GRID BATTERY DATA"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BATTERY_TXT_CHARGE_RATE", "CHARGE"));
		createEntry(PoMgr._poui("POT_TXT_SPP_AL_HEADER", "CONFIGURATION"));
		createEntry(PoMgr._poui("POT_TXT_INV_AL_INPUT", "Input"));
		createEntry(PoMgr._poui("POT_TXT_SPP_INV_AL_INPUT", "INPUT CONTENT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_INV_AL_INPUT_NONE", "NO INPUT REQUIRED."));
		createEntry(PoMgr._poui("POT_TXT_SPP_AL_POWER_CHARGE", "POWER CHARGE"));
		createEntry(PoMgr._poui("POT_SPP_PRODUCER_NO_RECIPE_SET_INFO", "Configure a crafting recipe by pressing the \"configure\" button on the right side of the panel."));
		createEntry(PoMgr._poui("POT_TXT_SPP_BURNER_HEADER", "BURNER STATUS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BURNER_INFO", "Usage advice: It is recommended to use automatable fuel sources, for instance Ignium ore from drone miners."));
		createEntry(PoMgr._poui("POT_TXT_SPP_COMBUSTION_HEADER", "GENERATOR STATUS"));
		// POT_TXT_SPP_DRONE_MINER_CONTENT, POT_TXT_SPP_PUMPJACK_CONTENT and several other keys
		// below all store CONTENT. Each gets its own 64-bit hash key, so the table holds one copy
		// of the word per identifier.
		createEntry(PoMgr._poui("POT_TXT_SPP_DRONE_MINER_CONTENT", "CONTENT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_DRONE_MINER_HEADER", "DRONE STATUS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_DRONE_MINER_MSG_FULL", "MACHINE INVENTORY FULL!"));
		createEntry(PoMgr._poui("POT_TXT_SPP_DRONE_MINER_MSG_NO_ORE", "NO MORE ORE IN RANGE!"));
		createEntry(PoMgr._poui("POT_TXT_SPP_PUMPJACK_HEADER", "DRILL STATUS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_PUMPJACK_CONTENT", "CONTENT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_LAB_HEADER", "LAB STATUS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_LAB_HEADER_CONTENT", "CONTENT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_SOLAR_HEADER", "SOLAR PANEL STATUS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_TANK_HEADER", "TANK STATUS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_TRANSFORMER_HEADER", "TRANSFORMER STATUS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_TRANSFORMER_INFO_MSG", "Press \"grid stats\" button on the top right for detailed energy grid information."));
		createEntry(PoMgr._poui("POT_TXT_SPP_GEOLOGICAL_SCANNER_HEADER", "SCAN RESULT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_GEOLOGICAL_SCANNER_HEIGHT", "HEIGHT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_FRACKING_TOWER_STATUS", "BUILDING STATUS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_FRACKING_TOWER_CONTENT", "CONTENT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_FRACKING_TOWER_FRACKING", "FRACKING STATUS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_FRACKING_TOWER_CONTENT_INFO", "Connect a module with a pipe connection first."));
		createEntry(PoMgr._poui("POT_TXT_SPP_MODULAR_FLUID_TANK_HEADER", "STORAGE TANK"));
		createEntry(PoMgr._poui("POT_TXT_SPP_MODULAR_FLUID_TANK_CONTENT", "CONTENT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_STRUT_MGR_BTN_OPEN", "MANAGE STRUTS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_STRUT_MGR_HEADER", "STRUT MANAGEMENT"));
		// Long help texts like this are single values with no line breaks. Any wrapping happens
		// wherever the string is displayed, not here.
		createEntry(PoMgr._poui("POT_TXT_SPP_STRUT_MGR_DESCR", "Here you can manage the struts of this building. Struts will always extend until they hit any blocking object. Here you can remove all currently existing struts and pause the auto-build - this allows you to make changes to the world below without getting disturbed by auto-building struts. Once you're done you can resume auto-build mode and the building's struts will reappear."));
		createEntry(PoMgr._poui("POT_TXT_SPP_STRUT_MGR_BTN_REMOVE", "Remove all struts and pause auto-build"));
		createEntry(PoMgr._poui("POT_TXT_SPP_STRUT_MGR_BTN_RESUME", "Resume strut auto-build"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BOILER_HEADER", "BOILER STATUS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BOILER_CONTENT_HEADER", "INPUT/OUTPUT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_DISSOLVER_HEADER", "STATUS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_DISSOLVER_INVENTORY_HEADER", "CONTENT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_DRONE_TRANSPORT_HEADER", "CARGO SHIP STATION"));
		createEntry(PoMgr._poui("POT_TXT_SPP_DRONE_TRANSPORT_INFO_PICK_UP", "Pick-up stations can only be loaded while the ship is docked."));
		// The \n\n pair splits this value into two paragraphs inside one entry, so a single lookup
		// returns both.
		createEntry(PoMgr._poui("POT_TXT_SPP_DRONE_TRANSPORT_INFO_DROP_OFF", "Drop-Off stations can only be unloaded by using loaders.\n\nDrop-Off stations cannot be shut down."));
		createEntry(PoMgr._poui("POT_TXT_SPP_DRONE_TRANSPORT_BTN_SET_DESTINATION", "SET DESTINATION"));
		createEntry(PoMgr._poui("POT_TXT_SPP_DRONE_TRANSPORT_BTN_SET_NAME", "SET NAME"));
		createEntry(PoMgr._poui("POT_TXT_SPP_DRONE_TRANSPORT_INFO_TEXT_INCOMING_DRONES", "Preview of incoming ship cargo becomes available once it is on route to this station."));
		createEntry(PoMgr._poui("POT_TXT_SPP_AL_SPLITTER_HEADER", "SPLITTER PRIORITIES"));
		createEntry(PoMgr._poui("POT_TXT_SPP_AL_SPLITTER_INPUT", "INPUT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_AL_MERGER_HEADER", "MERGER PRIORITIES"));
		createEntry(PoMgr._poui("POT_TXT_SPP_AL_MERGER_OUTPUT", "OUTPUT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BASE_STATION_BTN_INSERT", "INSERT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BASE_STATION_BTN_TAKE", "TAKE"));
		createEntry(PoMgr._poui("POT_TXT_TTF_CRAFTING_INPUT", "Ingredients"));
		createEntry(PoMgr._poui("POT_TXT_TTF_CRAFTING_OUTPUT", "Products"));
		createEntry(PoMgr._poui("POT_TXT_TTF_CRAFTING_RES_UNLOCKS", "Research Unlocks"));
		// The markup in this value is stored without any check that its tags match, like every
		// other value in this table.
		createEntry(PoMgr._poui("POT_TXT_TTF_CRAFTING_ITEM_MODES", "Modes <size=12>(hold RMB)</font>"));
		createEntry(PoMgr._poui("POT_TXT_TTF_MODULAR_BUILDING", "Modular Building"));
		createEntry(PoMgr._poui("POT_TXT_TTF_MODULAR_BUILDING_TXT", "Once placed, use the Modular Building Planner Handheld to configure."));
		createEntry(PoMgr._poui("POT_TXT_TTF_CRAFTING_EFFICIENCY", "Efficiency"));
		createEntry(PoMgr._poui("POT_TXT_TTF_CRAFTING_ALLOWED_IN", "Made in:"));
		createEntry(PoMgr._poui("POT_TXT_TTF_SUPER_BUILDING_COSTS", "Total Construction Costs"));
		createEntry(PoMgr._poui("POT_TXT_TTF_RESEARCH_UNLOCKS", "Recipe Unlocks"));
		createEntry(PoMgr._poui("POT_TXT_TTF_HVG", "High Voltage Grid"));
		createEntry(PoMgr._poui("POT_TXT_TTF_LVG", "Low Voltage Grid"));
		createEntry(PoMgr._poui("POT_TXT_TTF_RF", "Requires Foundation"));
		createEntry(PoMgr._poui("POT_TXT_TTF_BR", "Blast Resistant"));
		createEntry(PoMgr._poui("POT_TXT_TTF_EQUIPABLE", "Equippable"));
		createEntry(PoMgr._poui("POT_TXT_TTF_HAS_DCS", "Data System Support"));
		// Early\nAccess holds two words on two lines in one value. Callers get the line break as
		// part of the string.
		createEntry(PoMgr._poui("POT_TXT_WATERMARK_EARLY_ACCESS", "Early\nAccess"));
		createEntry(PoMgr._poui("POT_TXT_LANG_FRAME_MSG", "FOUNDRY's original language is English and we provide community-based game translations. We are very grateful that our awesome community helps making the game available in other languages, but that also means there might be semi-optimal or even missing translations. In case of a missing translation the text will default to English.\n\n<b>Please report problems to our Discord server (link at the bottom left on the main menu).</b>"));
		createEntry(PoMgr._poui("POT_TXT_LANG_RESTART_REQUIRED", "<b>Important:</b> Changing the language requires to restart the game."));
		createEntry(PoMgr._poui("POT_TXT_LANG_COMMUNITY_TRANSLATION", "This is a Community-Translation, it has been translated by our community and has not been reviewed by the developer.\nPlease report any inappropriate content to our Discord or forum."));
		createEntry(PoMgr._poui("POT_TXT_TT_BROWSE_DEDICATED_SERVERS", "Browse Dedicated Servers"));
		createEntry(PoMgr._poui("POT_TXT_CUSTOM_SAVES", "Savegames"));
		createEntry(PoMgr._poui("POT_TXT_HIDE_AUTOSAVES", "Hide Autosaves"));
		createEntry(PoMgr._poui("POT_TXT_SAVE_TO_CLOUD", "Save to Cloud"));
		createEntry(PoMgr._poui("POT_TXT_MC_DEPOT_FRAME_RAIL_MINER", "Rail Miner"));
		createEntry(PoMgr._poui("POT_TXT_MC_DEPOT_FRAME_RAIL_TRACKS", "Rail Tracks"));
		createEntry(PoMgr._poui("POT_TXT_MC_DEPOT_FRAME_MINING_INVENTORY", "Mining Inventory"));
		createEntry(PoMgr._poui("POT_TXT_ELEVATOR_FLOOR_NAME", "Floor Name"));
		createEntry(PoMgr._poui("POT_TXT_ELEVATOR_FLOOR_HEIGHT", "Height"));
		createEntry(PoMgr._poui("POT_TXT_SPP_RM_DEPOT_STATUS", "Mining Status"));
		createEntry(PoMgr._poui("POT_TXT_SPP_RM_DEPOT_INVENTORY", "Inventory"));
		createEntry(PoMgr._poui("POT_TXT_SPP_OVM_DEPOT_STATUS", "Mining Status"));
		createEntry(PoMgr._poui("POT_TXT_SPP_OVM_DEPOT_STATS", "Stats"));
		createEntry(PoMgr._poui("POT_TXT_SPP_OVM_DEPOT_CORE_MINING", "Core Mining"));
		createEntry(PoMgr._poui("POT_TXT_SPP_OVM_DEPOT_INVENTORY", "Inventory"));
		createEntry(PoMgr._poui("POT_TXT_PGF_HEADER_GENERATION", "Power Generation"));
		createEntry(PoMgr._poui("POT_TXT_PGF_HEADER_SATISFACTION", "Power Satisfaction"));
		// The rounding rules in this sentence are text only. Nothing in this class formats or
		// rounds numbers.
		createEntry(PoMgr._poui("POT_TXT_PGF_ROUNDING_PRECISION", "Technical Notes: Rounding precision for kW is 0 digits, for MW 1 digit and for GW 2 digits. 1 Watt is 1 Joule per second."));
		createEntry(PoMgr._poui("POT_TXT_SPP_TRANSFORMER_SC_HEADER", "TRANSFORMER SHORT CIRCUIT"));
		// Paragraph breaks (\n\n) and escaped quotes both stay in this one long value. It is
		// returned whole by a single getString call.
		createEntry(PoMgr._poui("POT_TXT_SPP_TRANSFORMER_SC_TEXT", "Transformer short-circuited and is now disabled due to it's underlying low voltage grid (LVG) being connected to multiple different high voltage grids (HVG). All enabled transformers of the same LVG must be connected to the same HVG.\n\nDetach transformers of unwanted HVG. \"Restart all\" button allows for quick restart  of all short - circuited transformers, you may also dismiss the message and restart the transformers manually.\n\nNote: This message will be shown until dismissed - even if the underlying issue is solved - to make you aware of why this transformer is disabled."));
		// A leading !\n puts the exclamation mark on a line of its own, followed by two more lines
		// from the next two \n escapes.
		createEntry(PoMgr._poui("POT_TXT_BELT_ERROR_INDICATOR", "!\nINVALID\nCONNECTION"));
		createEntry(PoMgr._poui("POT_TXT_BELT_INDICATOR", "BELT"));
		createEntry(PoMgr._poui("POT_TXT_BUILDING_INDICATOR", "BUILDING"));
		createEntry(PoMgr._poui("POT_TXT_LOADER_INDICATOR", "LOADER"));
		createEntry(PoMgr._poui("POT_TXT_PANEL_INDICATOR", "PANEL"));
		createEntry(PoMgr._poui("POT_TXT_SIGN_FRONT_INDICATOR", "FRONT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_MODULE_OVERVIEW", "Module Overview"));
		// Bracketed words such as [current] and [min] are literal characters. This class does not
		// put any values into them.
		createEntry(PoMgr._poui("POT_TXT_SPP_MODULE_LEGEND", "Explanation:\n[current] / ([min],[max])"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_TEMP_HEADER", "TEMPERATURE"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_CONTENT_HEADER", "CONTENT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_HOPPER_HEADER", "HOPPER CONTENT (INPUT)"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_OUTPUT_HEADER", "OUTPUT CONTENT"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_EXTRA_PANEL_DISABLED", "Blast furnace not activated."));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_SHUTDOWN_HEADER", "Shutdown initiated"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_SHUTDOWN_HEADER_TIMER", "Time until shutdown complete"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_SHUTDOWN_HEADER_SLAG", "Slag left in blast furnace"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_SHUTDOWN_INFO_TXT", "Shutdown procedure in progress. Please wait...\nSlag needs to be pumped out of the blast furnace.\n\nShutdown will be completed once timer has finished and slag has been fully removed."));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_SHUTDOWN_INFO_WARNING_HEADER", "Shutdown Information"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_STATS_OVERVIEW", "Stats Overview"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_SHUTTING_DOWN_OVERLAY", "Shutting down..."));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_OPERATING_MODE", "Operating Mode"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_TOGGLE_INFO_BTN_HEADER", "Toggle information"));
		// The two button captions split over two lines with \n. The legend text stored under
		// POT_TXT_SPP_BF_BTN_TOGGLE_LEGEND refers to these buttons but is a separate entry.
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_BTN_MODULE_OV", "Module\nOverview"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_BTN_STATS_OV", "Stats\nOverview"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_BTN_TOGGLE_LEGEND", "Buttons above toggle information on left side of screen panel."));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_OPERATING_STATS", "Operating Stats"));
		createEntry(PoMgr._poui("POT_TXT_SPP_BF_OP_MODE_SELECT", "Operating Mode Select"));
		createEntry(PoMgr._poui("POT_TXT_SPP_RC_OPERATING_STATE", "Operating State"));
		createEntry(PoMgr._poui("POT_TXT_SPP_RC_UTILIZATION", "Utilization"));
		createEntry(PoMgr._poui("POT_TXT_SPP_RC_STATS", "Stats"));
		createEntry(PoMgr._poui("POT_TXT_SPP_RC_ADJACENCY_BONUS", "ADJACENCY BONUS"));
		createEntry(PoMgr._poui("POT_TXT_SPP_RC_ADJACENCY_BONUS_CLOSE", "CLOSE FRAME"));
		createEntry(PoMgr._poui("POT_TXT_SPP_RT_OPERATING_STATE", "Operating State"));
		createEntry(PoMgr._poui("POT_TXT_SPP_RT_PWR_SATISFACTION", "Power Satisfaction"));
		// The 50% in this text is only wording. No threshold is checked or enforced by this class.
		createEntry(PoMgr._poui("POT_TXT_SPP_RT_PWR_SATISFACTION_INFO", "The radio tower can operate on a strained grid, but it needs at least 50% power satisfaction."));
		createEntry(PoMgr._poui("POT_TXT_SPP_RT_OPEN_FRAME", "Open Communications"));
		createEntry(PoMgr._poui("POT_TXT_SPP_CWH_HEADER_CONTENT", "Warehouse Content"));
		createEntry(PoMgr._poui("POT_TXT_SPP_CWH_HEADER_MATERIALS", "Construction Materials"));
		createEntry(PoMgr._poui("POT_TXT_SPP_CWH_HEADER_RUBBLE", "Construction Rubble"));
		createEntry(PoMgr._poui("POT_TXT_SPP_CWH_HEADER_RECYCLING", "Recycling Progress"));
		createEntry(PoMgr._poui("POT_TXT_SPP_CWH_RECYCLING_TXT", "Warehouse automatically recycles rubble into new construction material."));
		createEntry(PoMgr._poui("POT_TXT_SPP_CWH_BTN_DESTROY_CONTENT", "Destroy\ncontent"));
		createEntry(PoMgr._poui("POT_TXT_SPP_CWH_HEADER_DESTROY_CONTENT", "Destroy content?"));
		// Each \n\n- sequence begins a new bullet paragraph inside one value. Escaped quotes
		// around Empty warehouse become literal quotes.
		createEntry(PoMgr._poui("POT_TXT_SPP_CWH_TXT_DESTROY_CONTENT", "Do you really want to destroy all construction material and construction rubble? Instead of destroying consider the following:\n\n- Use the \"Empty warehouse\" feature to order your transport ships to move all content to the nearest available warehouse. Transport ships ignore warehouse limits and will always be able to move your items.\n\n- Warehouse Construction material can be removed from the warehouse by conveyor belts. You can move it to a different warehouse by belt, but there has to be enough space at the receiving warehouse."));
		createEntry(PoMgr._poui("POT_TXT_SPP_CDP_HEADER_STATUS", "Status"));
		createEntry(PoMgr._poui("POT_TXT_SPP_CDP_HEADER_CS", "Construction Site"));
		createEntry(PoMgr._poui("POT_TXT_SPP_CDP_HEADER_SHIP", "Construction Ship"));
		createEntry(PoMgr._poui("POT_TXT_SPP_CDP_NO_PATH_TEXT", "Construction ship port take off path is blocked.\n\nThere must not be any building or other blocking object between the construction ship port and the sky."));
		createEntry(PoMgr._poui("POT_TXT_SPP_TDP_HEADER_STATUS_DRONES", "Drone Status"));
		createEntry(PoMgr._poui("POT_TXT_SPP_TDP_HEADER_STATUS_PORT", "Drone Port Status"));
		createEntry(PoMgr._poui("POT_TXT_SPP_SIWH_HEADER", "Warehouse Content"));
		// The two not-configured messages differ only in their middle clause. They are stored
		// under SIWH and SCWH identifiers that hash to different keys.
		createEntry(PoMgr._poui("POT_TXT_SPP_SIWH_STATUS_NOT_CONFIGURED", "Warehouse is not configured, please select which object to sell by pressing the \"Configure\" button on the right."));
		createEntry(PoMgr._poui("POT_TXT_SPP_SCWH_STATUS_NOT_CONFIGURED", "Warehouse is not configured, please select which materials to deliver from the space station by pressing the \"Configure\" button on the right."));
		createEntry(PoMgr._poui("POT_TXT_SPP_SIWH_BTN_CONFIGURE", "Configure"));
		createEntry(PoMgr._poui("POT_TXT_SPP_SCANNING_ENTITY_HEADER", "Long Range Scanner"));
		createEntry(PoMgr._poui("POT_TXT_SPP_SCANNING_ENTITY_HEADER_STATUS", "Scan Status"));
		createEntry(PoMgr._poui("POT_TXT_FEEDBACK_FRAME_INCLUDE_SAVEGAME", "Include Savegame"));
		createEntry(PoMgr._poui("POT_TXT_SSTF_HEADER", "Formatting Options"));
		// This value holds colour markup as examples. It is stored like any other text, and how it
		// appears is up to the code that shows it.
		createEntry(PoMgr._poui("POT_TXT_SSTF_INFO_1", "Colors:\n<color=red>text</color>\n<color=#ff0000>text</color>"));
		createEntry(PoMgr._poui("POT_TXT_SSTF_INFO_2", "Bold text: <b>text</b>\nItalic text: <i>text</i>\nUnderlined text: <u>text</u>"));
		createEntry(PoMgr._poui("POT_TXT_SSTF_TEXT_SIZE_HEADER", "Text Size"));
		createEntry(PoMgr._poui("POT_TXT_SSTF_TEXT_SIZE_CB", "Auto-Text-Size"));
		createEntry(PoMgr._poui("POT_TXT_SSTF_TEXT_SIZE_INFO", "Text size will be automatically chosen between min and max depending on content length. Use same number for both values to force certain text size."));
		// The key here lacks the TXT segment that most neighbouring keys have. Only the exact
		// identifier string matters, because that is what gets hashed.
		createEntry(PoMgr._poui("POT_EMPLOYEE_OF_THE_MONTH", "Employee of the month"));
		createEntry(PoMgr._poui("POT_TXT_SPP_RC_FUEL", "Solid Fuel"));
		createEntry(PoMgr._poui("POT_SPP_RESEARCH_ENTITY_HEADER", "Overview"));
		createEntry(PoMgr._poui("POT_TXT_FEEDBACK_SMILEY_HEADER", "How do you feel about this game?"));
		createEntry(PoMgr._poui("POT_TXT_FEEDBACK_SCR_TXT", "This screenshot will be sent with your feedback:"));
		createEntry(PoMgr._poui("POT_TXT_FEEDBACK_WHO_ARE_YOU", "Who are you?"));
		createEntry(PoMgr._poui("POT_TXT_FEEDBACK_MSG_TXT", "(Optional) We would love to receive some written context:"));
		// Markup for underline and a link tag is kept exactly as written. The table does not check
		// or change anything inside the tag attributes.
		createEntry(PoMgr._poui("POT_TXT_FEEDBACK_MSG_PRIVACY_DISCLAIMER", "By sending feedback you agree to share with Ironvale Interactive any personal data contained in the contents of your feedback and log files to help us solve your issue. All personal information sent will be handled as per our <u><link=\"https://www.ironvale.example/legal.html\">Privacy Policy</link></u>."));
		createEntry(PoMgr._poui("POT_TXT_FEEDBACK_INCLUDE_SAVEGAME", "Include savegame? Very important in case of bugs or crashes."));
		createEntry(PoMgr._poui("POT_TXT_FEEDBACK_HEADER", "Thank you!"));
		createEntry(PoMgr._poui("POT_TXT_FEEDBACK_TEXT", "Your feedback is very important for the development of FOUNDRY and our team is very grateful for every report. One of the main reasons for Early Access is to get feedback from the community. We will always consider your input to shape a great game together."));
		createEntry(PoMgr._poui("POT_TXT_JETPACK_ACTIVE", "JETPACK ACTIVE"));
		createEntry(PoMgr._poui("POT_TXT_JETPACK_LOW_FUEL", "!!! LOW FUEL !!!"));
		createEntry(PoMgr._poui("POT_TXT_SKIN_FRAME_CATEGORY_HEADER", "Category"));
		createEntry(PoMgr._poui("POT_TXT_SKIN_FRAME_SKIN_HEADER", "Model"));
		createEntry(PoMgr._poui("POT_TXT_SKIN_FRAME_COLOR_VARIANT_HEADER", "Color Variants"));
		createEntry(PoMgr._poui("POT_TXT_SKIN_FRAME_PREVIEW_HEADER", "Preview"));
		createEntry(PoMgr._poui("POT_TXT_EXPERIMENTAL_WARNING_TXT", "You are using the \"Experimental Branch\" version of FOUNDRY. The experimental version is a preview version of the game, mainly intended for testing. You should expect bugs, issues and crashes.\n\nWe do update our experimental version regularly for the convenience of our testers but be aware that there could be game - breaking bugs and that you should play on \"Stable Branch\" if you are looking for the best game experience.\n\nThe stable version of FOUNDRY can be downloaded from itch.io or via the itch launcher."));
		// Colour, underline, bold and link tags nest inside one value. The stored string keeps
		// every tag in order, so the closing tags must stay balanced in the text itself.
		createEntry(PoMgr._poui("POT_TXT_PATCH_NOTES_WARNING_TXT_USABILITY_PATCH", "Usability patch now live! We polished the controls and improved many comfort features. See our blog post for details: <color=#0099ff><u><b><link=\"https://www.ironvale.example/post/dev-blog-23\">Link</link></b></u></color>\n\n<b>Due to changed behavior your controls have been reset to the new default control scheme, you can take a look at the keybinds menu.</b>"));
		createEntry(PoMgr._poui("POT_TXT_CQ_INV_FULL", "Inventory full!"));
		createEntry(PoMgr._poui("POT_TXT_TABLET_HEADER_DEMOLITION_REGULAR", "Demolition Mode"));
		createEntry(PoMgr._poui("POT_TXT_TABLET_HEADER_DEMOLITION_BULK", "Bulk Demolition"));
		createEntry(PoMgr._poui("POT_TXT_TABLET_HEADER_ANALYZER", "Current Target"));
		createEntry(PoMgr._poui("POT_TXT_IA_ITEM_MODE_KEYBIND", "Hold RMB"));
		createEntry(PoMgr._poui("POT_TXT_IA_ROT_Y", "Rotate (Y-Axis)"));
		createEntry(PoMgr._poui("POT_TXT_IA_ROT_X", "Rotate (X-Axis)"));
		createEntry(PoMgr._poui("POT_TXT_IA_ROT_Z", "Rotate (Z-Axis)"));
		createEntry(PoMgr._poui("POT_TXT_IA_DESELECT", "Deselect"));
		// The sky platform texts are grouped by their POT_TXT_SPF_ prefix. Grouping is purely a
		// naming habit and does not change how entries are stored.
		createEntry(PoMgr._poui("POT_TXT_SPF_NO_CONN_HEADER", "No Connection"));
		createEntry(PoMgr._poui("POT_TXT_SPF_NO_CONN_TXT", "Could not establish radio connection to the sky platform. You need an enabled radio tower with sufficient power supplied to be able to connect to the platform."));
		createEntry(PoMgr._poui("POT_TXT_SPF_HDR_BTN_UPGRADES", "Upgrades"));
		createEntry(PoMgr._poui("POT_TXT_SPF_HDR_BTN_SALES", "Sales"));
		createEntry(PoMgr._poui("POT_TXT_SPF_HDR_BTN_VIZ", "Station View"));
		createEntry(PoMgr._poui("POT_TXT_SPF_HDR_CPROGRESS", "Construction Progress:"));
		createEntry(PoMgr._poui("POT_TXT_SPF_BTN_STOP_UPGRADE", "Stop Upgrade"));
		createEntry(PoMgr._poui("POT_TXT_SPF_NO_UPGRADE_SELECTED_INFO", "Select any upgrade for more details."));
		createEntry(PoMgr._poui("POT_TXT_SPF_NEXT_SHIP_HDR_CUR", "Next Trade Ship Arrival"));
		createEntry(PoMgr._poui("POT_TXT_SPF_SALES_HDR_CUR", "Currency Storage"));
		createEntry(PoMgr._poui("POT_TXT_SPF_SALES_HDR_ITEMS", "Sales Storage"));
		createEntry(PoMgr._poui("POT_TXT_SPF_SALES_HDR_STATS", "Statistics"));
		createEntry(PoMgr._poui("POT_TXT_SPF_SALES_HDR_PROFITS", "Profits"));
		createEntry(PoMgr._poui("POT_TXT_SPF_SALES_HDR_SALES", "Sales"));
		createEntry(PoMgr._poui("POT_TXT_TABLET_WARNING_HEADER", "Warning!"));
		createEntry(PoMgr._poui("POT_TXT_TABLET_DCS_MEM_I", "Input:"));
		createEntry(PoMgr._poui("POT_TXT_TABLET_DCS_MEM_O", "Output:"));
		createEntry(PoMgr._poui("POT_TXT_TABLET_DCS_MEM_R", "Reset:"));
		// Most product names in values are plain text. The hash comes from the identifier, so
		// renaming the text never changes the key.
		createEntry(PoMgr._poui("POT_TXT_PDX_ACCOUNT", "Paradox Account"));
		createEntry(PoMgr._poui("POT_TXT_MLF_INSTRUCTIONS", "Drag mods to change loading order"));
		createEntry(PoMgr._poui("POT_TXT_MLF_COMPACT", "Compact"));
		// Confirm and Cancel are quoted with escaped \" inside the message. Those quote characters
		// are part of the returned value.
		createEntry(PoMgr._poui("POT_TXT_MLCF_MISSING_MODS_MESSAGE", "You have missing or disabled mods. Loading this savegame may cause a crash. Press \"Confirm\" to continue loading or \"Cancel\" to go back to the menu."));
		createEntry(PoMgr._poui("POT_TXT_MSF_REQUIRES_RESTART", "Requires restarting the game"));
		createEntry(PoMgr._poui("POT_TXT_TABLET_DS_PROC_CONDITION_DISABLED", "Condition: Disabled."));
		createEntry(PoMgr._poui("POT_TXT_TABLET_DS_PROC_CONDITION_ENABLED", "Condition:"));
		createEntry(PoMgr._poui("POT_TXT_DS_DSSF_CONFIG_TYPE_HEADER", "Configuration Type"));
		createEntry(PoMgr._poui("POT_TXT_DS_DSSF_CONFIG_BTN_SIGNAL", "Signal"));
		createEntry(PoMgr._poui("POT_TXT_DS_DSSF_CONFIG_BTN_CONST", "Constant"));
		createEntry(PoMgr._poui("POT_TXT_DS_DSSF_CONFIG_INFO_TXT", "Use a dynamic signal to read from or write to a data network. Alternatively you can select a constant number, which is generally used for static comparisons or operations."));
		createEntry(PoMgr._poui("POT_TXT_DS_DSSF_HEADER_SIGNAL", "Signal"));
		createEntry(PoMgr._poui("POT_TXT_DS_DSSF_HEADER_CONST", "Constant"));
		createEntry(PoMgr._poui("POT_TXT_DS_DSSF_HEADER_SIGNAL_VALUE", "Signal Value"));
		createEntry(PoMgr._poui("POT_TXT_DS_DSSF_BTN_SUBCAT_ITEMS", "Items"));
		createEntry(PoMgr._poui("POT_TXT_DS_DSSF_BTN_SUBCAT_ELEMENTS", "Liquids & Gases"));
		createEntry(PoMgr._poui("POT_TXT_DS_DSSF_BTN_SUBCAT_CUSTOM", "Custom"));
		createEntry(PoMgr._poui("POT_TXT_DS_SEARCH_PH", "Search for signal..."));
		createEntry(PoMgr._poui("POT_TXT_DS_CONST_PH", "Enter a number..."));
		createEntry(PoMgr._poui("POT_TXT_DS_BTN_SET", "Set"));
		createEntry(PoMgr._poui("POT_TXT_DS_BTN_UNSET", "Unset"));
		// The limits of -2000000000 and +2000000000 appear only as text. This class does not
		// validate any number against them.
		createEntry(PoMgr._poui("POT_TXT_DS_VALID_RANGE_INFO_TXT", "Valid number range: -2000000000 to +2000000000."));
		// This value repeats the range sentence from POT_TXT_DS_VALID_RANGE_INFO_TXT after its own
		// first paragraph. The two are stored separately, so changing the range wording means
		// editing both.
		createEntry(PoMgr._poui("POT_TXT_DS_SOURCE_SEL_INFO_TXT", "First select a signal, then enter the desired value and press the \"Set\" button to confirm.\n\nValid number range: -2000000000 to +2000000000, zero is treated as no signal and will not be broadcast."));
		createEntry(PoMgr._poui("POT_TXT_DS_HEADER_CONDITION", "Enable based on condition"));
		createEntry(PoMgr._poui("POT_TXT_DS_HEADER_INPUT_OPERATION", "Input & Data Operation"));
		createEntry(PoMgr._poui("POT_TXT_DS_HEADER_OUTPUT", "Output"));
		createEntry(PoMgr._poui("POT_TXT_DS_HEADER_INPUT", "Input"));
		createEntry(PoMgr._poui("POT_TXT_DS_HEADER_RESET_SIGNAL", "Reset Signal"));
		createEntry(PoMgr._poui("POT_TXT_DS_BTN_TOGGLE", "Toggle"));
		createEntry(PoMgr._poui("POT_TXT_DS_LOADER_HEADER_PULSE", "Pulse moved items"));
		createEntry(PoMgr._poui("POT_TXT_DS_LOADER_TXT_PULSE", "Will pulse every moved item as signal once."));
		createEntry(PoMgr._poui("POT_TXT_DS_LOADER_HEADER_SET_FILTER", "Set filter based on data signal"));
		createEntry(PoMgr._poui("POT_TXT_DS_LOADER_TXT_SET_FILTER", "Will use the signal with the highest value as filter, only looks for signals that represent items."));
		createEntry(PoMgr._poui("POT_TXT_DS_COMPARE_TXT_OUTPUT_TYPE", "First slot indicates the desired output signal. The dropdown let's you decide the output type, \"Constant\" means you can select a constant value for the output signal, while \"Input\" means it will read the selected output signal from the input network and use its value as output."));
		createEntry(PoMgr._poui("POT_TXT_DS_STORAGE_TXT", "Storage buildings will automatically broadcast their content to the connected data cable network."));
		// The memory cell behaviour described here is only text. The table just stores the
		// sentence and returns it on request.
		createEntry(PoMgr._poui("POT_TXT_DS_MEM_TXT", "Memory cells read the input signal from the input network and store the last set (non-zero) value. The stored value is then constantly broadcast on the output network."));
		createEntry(PoMgr._poui("POT_TXT_DS_MEM_RESET_TXT", "Whenever the reset signal is set (not zero) on the input network, it will reset the stored value to zero."));
		createEntry(PoMgr._poui("POT_TXT_DS_TANK_TXT", "Tanks will automatically broadcast their content to the connected data cable network. Data cable systems only work with full numbers, therefore fractions of tank contents will be cut off."));
		createEntry(PoMgr._poui("POT_TXT_DS_DOOR_HEADER_OVERRIDE", "Override State (Open/Close)"));
		createEntry(PoMgr._poui("POT_TXT_DS_BATTERY_HEADER_OUTPUT", "Output: Charge Percentage"));
		// The range 0-100 and the advice about additive signals are part of the stored wording
		// only. No value here is computed.
		createEntry(PoMgr._poui("POT_TXT_DS_BATTERY_INFO_TXT", "Batteries send the charge percentage (as 0-100) of all combined batteries of the connected power grid to an output signal of choice.\n\nNote: Signals are additive, so only a single battery should be connected per data network, otherwise the output values will be summed up."));
		createEntry(PoMgr._poui("POT_TXT_DS_TRANSFORMER_HEADER_HVG", "Broadcast HVG Satisfaction"));
		createEntry(PoMgr._poui("POT_TXT_DS_TRANSFORMER_HEADER_LVG", "Broadcast LVG Satisfaction"));
		createEntry(PoMgr._poui("POT_TXT_DS_TRANSFORMER_TXT_HVG", "Broadcast the satisfaction percentage (0-100) of the connected high power grid. Beware that signals are additive, you should only enabled this on a single transformer per data network."));
		createEntry(PoMgr._poui("POT_TXT_DS_TRANSFORMER_TXT_LVG", "Broadcast the satisfaction percentage (0-100) of the connected low voltage power grid. Beware that signals are additive, you should only enabled this on a single transformer per data network."));
		// There is a double space before (l/min) in this value, and it is kept because nothing
		// trims or normalises stored text.
		createEntry(PoMgr._poui("POT_TXT_DS_PUMPJACK_HEADER_OUTPUT", "Broadcast current output rate  (l/min)"));
		createEntry(PoMgr._poui("POT_TXT_DS_PUMPJACK_TXT_OUTPUT", "Will output the current l/min rate as the signal of the liquid produced. Note: This will be zero if the connected pipes are full."));
		createEntry(PoMgr._poui("POT_TXT_DS_SOLAR_HEADER_OUTPUT", "Broadcast Solar Angle"));
		createEntry(PoMgr._poui("POT_TXT_DS_SOLAR_TXT_OUTPUT", "Broadcast the solar angle in degree (0-359), useful for time of day based logic. Beware that signals are additive, you should only enable this on one solar panel per data network."));
		createEntry(PoMgr._poui("POT_TXT_DS_OVM_HEADER_OUTPUT", "Broadcast current output rate  (items/min)"));
		// POT_TXT_DS_OVM_TXT_OUTPUT and POT_TXT_DS_DM_TXT_OUTPUT on the next lines hold identical
		// text. They stay two entries because the keys are hashes of the two different
		// identifiers.
		createEntry(PoMgr._poui("POT_TXT_DS_OVM_TXT_OUTPUT", "Will output the current items/min rate as the signal of the item mined. Note: Signals are additive, enabling this on multiple machines will sum up the amount."));
		createEntry(PoMgr._poui("POT_TXT_DS_DM_HEADER_OUTPUT", "Broadcast current output rate  (items/min)"));
		createEntry(PoMgr._poui("POT_TXT_DS_DM_TXT_OUTPUT", "Will output the current items/min rate as the signal of the item mined. Note: Signals are additive, enabling this on multiple machines will sum up the amount."));
		createEntry(PoMgr._poui("POT_TXT_DS_CONV_HEADER_OUTPUT", "Pulse passing items"));
		createEntry(PoMgr._poui("POT_TXT_DS_CONV_TXT_OUTPUT", "Will send a signal of the passing item with the value 1 once per item that enters the belt."));
		createEntry(PoMgr._poui("POT_TXT_DS_PROD_HEADER_OUTPUT", "Pulse produced goods"));
		createEntry(PoMgr._poui("POT_TXT_DS_PROD_TXT_OUTPUT", "Will pulse a signal of each produced item with the amount of items made as value."));
		// The POT_HB_ identifiers start here. Their values are short titles, stored the same way
		// as every other entry.
		createEntry(PoMgr._poui("POT_HB_DEBUG_FRAME", "Debug Frame"));
		createEntry(PoMgr._poui("POT_HB_TASK_FRAME", "Tasks"));
		createEntry(PoMgr._poui("POT_HB_INVENTORY_CHARACTER_FRAME", "Inventory"));
		createEntry(PoMgr._poui("POT_HB_INVENTORY_STORAGE_FRAME", "Storage"));
		createEntry(PoMgr._poui("POT_HB_INVENTORY_MC_DEPOT_FRAME", "Mining Depot"));
		createEntry(PoMgr._poui("POT_HB_INVENTORY_CRAFTING_FRAME", "Crafting"));
		createEntry(PoMgr._poui("POT_HB_INVENTORY_CREATIVE_MODE_FRAME", "Creative Mode"));
		createEntry(PoMgr._poui("POT_HB_ITEM_FILTER_FRAME", "Select Filter"));
		createEntry(PoMgr._poui("POT_HB_MAP_FRAME", "Map"));
		createEntry(PoMgr._poui("POT_HB_PGF_FRAME", "Power Grid Information"));
		createEntry(PoMgr._poui("POT_HB_RESEARCH_FRAME", "Research"));
		createEntry(PoMgr._poui("POT_HB_SAVEGAME_FRAME", "Save game"));
		createEntry(PoMgr._poui("POT_HB_LOADGAME_FRAME", "Load game"));
		// Titles that contain a product name are still just values. Nothing in the lookup depends
		// on the words in the text.
		createEntry(PoMgr._poui("POT_HB_PARADOX_LOGIN_FRAME", "Paradox Login"));
		createEntry(PoMgr._poui("POT_HB_VERSION_MISMATCH", "Version Mismatch"));
		createEntry(PoMgr._poui("POT_HB_SETTINGS_FRAME", "Settings"));
		createEntry(PoMgr._poui("POT_HB_DISCARD_SETTINGS_FRAME", "Discard Unsaved Changes?"));
		createEntry(PoMgr._poui("POT_HB_RESET_SETTINGS_FRAME", "Reset settings to default?"));
		createEntry(PoMgr._poui("POT_HB_CONFIGURE_ASSEMBLER", "Configure Assembler"));
		createEntry(PoMgr._poui("POT_HB_CWIV", "Construction Warehouse Inventory"));
		createEntry(PoMgr._poui("POT_HB_CTF", "Color Selection"));
		createEntry(PoMgr._poui("POT_HB_DATA_SYSTEM_CONFIGURE", "Configure Data System"));
		createEntry(PoMgr._poui("POT_HB_DATA_SIGNAL_SELECTION", "Signal Selection"));
		createEntry(PoMgr._poui("POT_HB_CONFIGURE_ASSEMBLY_LINE_PRODUCER", "Configure Assembly Line"));
		createEntry(PoMgr._poui("POT_HB_CONFIGURE_ASSEMBLY_LINE_PAINTER", "Configure Assembly Line Painter"));
		createEntry(PoMgr._poui("POT_HB_JOIN_SERVER", "Join Server"));
		createEntry(PoMgr._poui("POT_HB_JOIN_MULTIPLAYER_GAME", "Join Multiplayer Game"));
		createEntry(PoMgr._poui("POT_HB_KEY_BINDINGS", "Key Bindings"));
		createEntry(PoMgr._poui("POT_HB_CRAFTING_RECIPE_OVERVIEW", "Crafting Recipe Overview"));
		createEntry(PoMgr._poui("POT_HB_ESCAPE_MENU", "Menu"));
		createEntry(PoMgr._poui("POT_HB_HOST_SERVER_FRAME", "Host Server"));
		createEntry(PoMgr._poui("POT_HB_LEADERBOARD_FRAME", "Online Characters"));
		// A question mark at the end, as in Respawn?, is part of the stored value. Callers should
		// not add their own.
		createEntry(PoMgr._poui("POT_HB_RESPAWN_FRAME", "Respawn?"));
		createEntry(PoMgr._poui("POT_HB_SERVER_CONN_LOST", "Server Connection Lost"));
		createEntry(PoMgr._poui("POT_HB_SET_MP_NAME", "Set Multiplayer Name"));
		createEntry(PoMgr._poui("POT_HB_NEW_GAME", "New Game"));
		createEntry(PoMgr._poui("POT_HB_CONSTRUCTION_INVENTORY", "Construction Inventory"));
		createEntry(PoMgr._poui("POT_HB_NEW_TECH_UNLOCKED", "New Technologies Unlocked"));
		createEntry(PoMgr._poui("POT_HB_INFO_DB_FRAME", "Information Database"));
		createEntry(PoMgr._poui("POT_HB_INFO_SKIN_SELECTION_FRAME", "Character Customization"));
		createEntry(PoMgr._poui("POT_HB_INFO_SKY_PLATFORM_FRAME", "Space Station"));
		createEntry(PoMgr._poui("POT_HB_LANGUAGE_FRAME", "Language Settings"));
		createEntry(PoMgr._poui("POT_HB_ELEVATOR_CONFIG_FRAME", "Elevator Configuration"));
		createEntry(PoMgr._poui("POT_HB_SIGN_SET_TEXT_FRAME", "Configure Sign"));
		createEntry(PoMgr._poui("POT_HB_FEEDBACK_FRAME", "Feedback"));
		createEntry(PoMgr._poui("POT_HB_MBMF", "Modular Building Configuration"));
		createEntry(PoMgr._poui("POT_HB_SIWHCF", "Sales Item Configuration"));
		// These two keys use the POT_DT_ prefix rather than POT_HB_ while sitting among header
		// titles. A caller must hash the exact identifier written here to find them.
		createEntry(PoMgr._poui("POT_DT_SET_NAME_HEADER_BAR", "Set Cargo Station Name"));
		createEntry(PoMgr._poui("POT_DT_SET_DESTINATION_HEADER_BAR", "Set Destination Name"));
		createEntry(PoMgr._poui("POT_HB_DT_LOAD_CONDITION_FRAME", "Configure Take-Off Condition"));
		createEntry(PoMgr._poui("POT_HB_MODLIST_FRAME", "Mod List"));
		createEntry(PoMgr._poui("POT_HB_MODLIST_COMPARISON_FRAME", "Mod List Comparison"));
		createEntry(PoMgr._poui("POT_HB_MISSING_MODS_FRAME", "Continue With Missing Mods?"));
		createEntry(PoMgr._poui("POT_HB_MOD_SETTINGS_FRAME", "Mod Settings"));
		// C3-BB is written out as text in the value. It is not looked up or substituted at run
		// time.
		createEntry(PoMgr._poui("POT_TXT_BTN_TT_SUMMON_C3BB", "Summon C3-BB"));
		createEntry(PoMgr._poui("POT_TXT_EXPERIMENTAL_WARNING_HEADER", "Experimental Version"));
		createEntry(PoMgr._poui("POT_TXT_PATCH_NOTES_WARNING_HEADER", "Patch Notes"));
		createEntry(PoMgr._poui("POT_TXT_DEMO_VERSION_HEADER", "Demo Version"));
		createEntry(PoMgr._poui("POT_SICF_SALES_ITEM", "Sales Item"));
		createEntry(PoMgr._poui("POT_SICF_BTN_UNSET", "Unset"));
		createEntry(PoMgr._poui("POT_DT_LOAD_CONDITION_FRAME_LC_INVENTORY", "Inventory Fill Percentage"));
		createEntry(PoMgr._poui("POT_DT_LOAD_CONDITION_FRAME_LC_TIME_PASSED", "Time Passed"));
		createEntry(PoMgr._poui("POT_DT_LOAD_CONDITION_FRAME_COMP_EXPL", "Only applicable if both conditions are enabled."));
		createEntry(PoMgr._poui("POT_DT_LOAD_CONDITION_FRAME_COMP_AND", "AND"));
		createEntry(PoMgr._poui("POT_DT_LOAD_CONDITION_FRAME_COMP_OR", "OR"));
		createEntry(PoMgr._poui("POT_DT_LOAD_CONDITION_FRAME_SECONDS", "Seconds:"));
		// Each \n- begins a new note line in this single value, giving a header line followed by
		// three dash-led lines.
		createEntry(PoMgr._poui("POT_DT_LOAD_CONDITION_FRAME_NOTES", "Notes:\n- One condition always has to be enabled.\n- If both conditions are enabled you can decide if just one (\"or\") or both (\"and\") should be required for take-off.\n- Cargo ships will never take off while their inventory is empty."));
		// The POT_MBMF_ identifiers follow. Their values are stored in capitals where written that
		// way, since no case change is applied.
		createEntry(PoMgr._poui("POT_MBMF_HEADER_CONFIG", "MODULE CONFIGURATION"));
		createEntry(PoMgr._poui("POT_MBMF_HEADER_STATE", "BUILDING STATE"));
		createEntry(PoMgr._poui("POT_MBMF_HEADER_PROPERTIES", "BUILDING PROPERTIES"));
		createEntry(PoMgr._poui("POT_MBMF_HEADER_CS_OVERVIEW", "CONSTRUCTION OVERVIEW"));
		createEntry(PoMgr._poui("POT_MBMF_BTN_START", "Start Construction"));
		createEntry(PoMgr._poui("POT_MBMF_BTN_STOP", "Stop Construction"));
		createEntry(PoMgr._poui("POT_MBMF_BTN_RESET", "Reset Configuration"));
		createEntry(PoMgr._poui("POT_MBMF_BTN_DISMANTLE", "Dismantle Building"));
		createEntry(PoMgr._poui("POT_MBMF_CANNOT_EDIT", "Cannot edit while under construction."));
		// The value ends in four full stops exactly as written. The table stores what it is given.
		createEntry(PoMgr._poui("POT_MBMF_SAVING", "Saving configuration...."));
		createEntry(PoMgr._poui("POT_MBMF_DISMANTLE_HEADER", "Dismantle Building?"));
		createEntry(PoMgr._poui("POT_MBMF_DISMANTLE_BTN", "Dismantle"));
		createEntry(PoMgr._poui("POT_MBMF_DISMANTLE_TEXT", "This will remove all modules and reset the base to its initial state. Afterwards you can demolish the remaining construction site by hand to fully remove the building."));
		// Placeholder texts like this one end in an ellipsis that is part of the value.
		createEntry(PoMgr._poui("POT_INPUT_PH_CHATBOX", "Enter chat message..."));
		createEntry(PoMgr._poui("POT_HH_TABLET_NO_TARGET", "Point at terrain, vegetation or structure."));
		createEntry(PoMgr._poui("POT_TT_STORAGE_FRAME_LOCK", "Set amount of locked slots. Only affects machinery (loader), players may still put items into locked slots."));
		createEntry(PoMgr._poui("POT_INPUT_PH_SAVEGAME_NAME", "Enter new savegame name..."));
		createEntry(PoMgr._poui("POT_INPUT_PH_ENTER_TEXT", "Enter text..."));
		createEntry(PoMgr._poui("POT_INPUT_PH_PDX_EMAIL", "Enter Paradox email..."));
		createEntry(PoMgr._poui("POT_INPUT_PH_PDX_PASSWORD", "Enter Paradox password..."));
		createEntry(PoMgr._poui("POT_CQ_TT_INVENTORY_FULL", "Inventory full, cannot insert crafted items."));
		// The volume labels all carry (Percent) in their text. The text is the only place that
		// unit appears in this class.
		createEntry(PoMgr._poui("POT_SETTING_VOL_MASTER", "Master Volume (Percent)"));
		createEntry(PoMgr._poui("POT_SETTING_VOL_MUSIC", "Music Volume (Percent)"));
		createEntry(PoMgr._poui("POT_SETTING_VOL_SFX", "SFX Volume (Percent)"));
		createEntry(PoMgr._poui("POT_SETTING_VOL_SFX_FOOTSTEP", "SFX Footstep Volume (Percent)"));
		createEntry(PoMgr._poui("POT_SETTING_VOL_UI_SFX", "UI SFX Volume (Percent)"));
		createEntry(PoMgr._poui("POT_SETTING_VOL_VOICE", "Voice Line Volume (Percent)"));
		createEntry(PoMgr._poui("POT_SETTING_VOL_TTS", "Text-To-Speech Volume (Percent)"));
		createEntry(PoMgr._poui("POT_SETTING_TTS", "Activate Text-To-Speech (only supports English)"));
		createEntry(PoMgr._poui("POT_SETTING_STT", "Activate Speech-To-Text (only supports English)"));
		createEntry(PoMgr._poui("POT_SETTING_STT_DEVICE", "Microphone used for Speech-To-Text"));
		// SP/MP in this value is literal text. Only the identifier decides which hash the entry is
		// stored under.
		createEntry(PoMgr._poui("POT_SETTING_AS_INTERVAL", "Autosave Interval (SP/MP Host)"));
		createEntry(PoMgr._poui("POT_SETTING_AMOUNT_HK_BAR", "Amount of Hotkey Bars"));
		// Default key: TAB is part of the tooltip text. If the key binding changes elsewhere, this
		// value stays the same unless it is edited here.
		createEntry(PoMgr._poui("POT_SETTING_AMOUNT_HK_BAR_TT", "You can cycle (default key: TAB) between a set amount of hotkey bars. Limiting this count to the amount of bars you really need increases usability comfort as you don't have to cycle over empty unused hotkey bars."));
		createEntry(PoMgr._poui("POT_SETTING_TB_SHATTERING", "Terrain Block Shattering"));
		createEntry(PoMgr._poui("POT_SETTING_TB_SHATTERING_TT", "Converts destroyed terrain blocks into physics-based shattered pieces that will slowly despawn. Low performance impact, option mostly exists for personal preference if you think this effect blocks your vision for to long."));
		createEntry(PoMgr._poui("POT_SETTING_TB_SHATTERING_SPEED", "Terrain Block Shattering Speed"));
		createEntry(PoMgr._poui("POT_SETTING_TB_SHATTERING_SPEED_TT", "Adjust the time the shattered terrain block pieces take to despawn."));
		createEntry(PoMgr._poui("POT_SETTING_LOADER_AUTO_SNAP", "Loader Auto-Snap"));
		createEntry(PoMgr._poui("POT_SETTING_LOADER_AUTO_SNAP_TT", "Lets Loaders and Pipe Loaders automatically snap correctly to machines that support them."));
		createEntry(PoMgr._poui("POT_SETTING_DESYNC_DBG", "Desync Debugging"));
		// The same closing sentence about the host's settings appears in POT_SETTING_DESYNC_DBG_TT
		// and the two advanced tooltips below it. Each is a separate value.
		createEntry(PoMgr._poui("POT_SETTING_DESYNC_DBG_TT", "Enables detailed desync debugging information (multiplayer only). Impact on performance is minor but noticeable.\n\nFor multiplayer sessions the settings of the host will be used."));
		createEntry(PoMgr._poui("POT_SETTING_ADVANCED_LOGGING", "Advanced Logging (High Performance Impact!)"));
		createEntry(PoMgr._poui("POT_SETTING_ADVANCED_LOGGING_TT", "Enable this to get additional debug information for multiplayer-desyncs. This will help us developers to find the issue. Will reduce your FPS, do not use without reason.\n\nFor multiplayer sessions the settings of the host will be used."));
		// The misspelled DESNYC segment is part of these two identifiers. A caller must hash that
		// exact spelling, because the correctly spelled form would produce a different 64-bit key
		// and miss.
		createEntry(PoMgr._poui("POT_SETTING_VERBOSE_DESNYC_CHECKS", "Verbose Desync Checks (High Performance Impact!)"));
		createEntry(PoMgr._poui("POT_SETTING_VERBOSE_DESNYC_CHECKS_TT", "Mostly a debug tool for finding desync-problems in multiplayer. Will reduce your FPS, do not use without reason.\n\nFor multiplayer sessions the settings of the host will be used."));
		createEntry(PoMgr._poui("POT_SETTING_WINDOW_MODE", "Window Mode"));
		createEntry(PoMgr._poui("POT_SETTING_VSYNC", "VSync"));
		createEntry(PoMgr._poui("POT_SETTING_VSYNC_TT", "Disable if using G-Sync / FreeSync / Adaptive-Sync monitor."));
		createEntry(PoMgr._poui("POT_SETTING_FRAME_CAP", "Frame Rate Limit"));
		createEntry(PoMgr._poui("POT_SETTING_TERRAIN_RENDER_DIST", "Terrain Render Distance"));
		createEntry(PoMgr._poui("POT_SETTING_VEG_RENDER_DIST", "Vegetation Render Distance"));
		createEntry(PoMgr._poui("POT_SETTING_CONVEYOR_ITEM_RENDER_DIST", "Conveyor Item Render Distance"));
		createEntry(PoMgr._poui("POT_SETTING_CONVEYOR_ITEM_RENDER_DIST_TT", "Recommended setting is 300m. Unlikely that items can be seen any further because of their small size."));
		createEntry(PoMgr._poui("POT_SETTING_SHADOWS", "Shadows"));
		createEntry(PoMgr._poui("POT_SETTING_SHADOWS_TT", "Hard shadows already look significantly worse, try lowering the other shadow setting first."));
		createEntry(PoMgr._poui("POT_SETTING_SHADOW_QUALITY", "Shadow Quality"));
		createEntry(PoMgr._poui("POT_SETTING_SHADOW_RESOLUTION", "Shadow Resolution"));
		createEntry(PoMgr._poui("POT_SETTING_SHADOW_DISTANCE", "Shadow Distance"));
		createEntry(PoMgr._poui("POT_SETTING_VEG_SHADOWS", "Vegetation Shadows"));
		createEntry(PoMgr._poui("POT_SETTING_VEG_SHADOWS_TT", "Enables vegetation shadows. Scales with vegetation render distance."));
		createEntry(PoMgr._poui("POT_SETTING_TEXTURE_QUALITY", "Texture Quality"));
		createEntry(PoMgr._poui("POT_SETTING_TEXTURE_QUALITY_TT", "Our textures are mostly small, tuning texture size down will most likely not increase your FPS, just free video memory, which should not be an issue for most graphic cards."));
		createEntry(PoMgr._poui("POT_SETTING_SOFT_PARTICLES", "Soft Particles"));
		createEntry(PoMgr._poui("POT_SETTING_SOFT_PARTICLES_TT", "Very low gpu-impact, should rarely be disabled."));
		createEntry(PoMgr._poui("POT_SETTING_AUDIO_SPEAKER_MODE", "Audio Speaker Mode"));
		// The speaker mode labels from ASM_1 to ASM_PRO are separate entries whose numbers match
		// the channel counts in their text, for example ASM_51 holds 5.1 (6 Channels).
		createEntry(PoMgr._poui("POT_SETTING_ASM_1", "Mono (1 Channel)"));
		createEntry(PoMgr._poui("POT_SETTING_ASM_2", "Stereo (2 Channels)"));
		createEntry(PoMgr._poui("POT_SETTING_ASM_4", "Quad (4 Channels)"));
		createEntry(PoMgr._poui("POT_SETTING_ASM_5", "Surround (5 Channels)"));
		createEntry(PoMgr._poui("POT_SETTING_ASM_51", "5.1 (6 Channels)"));
		createEntry(PoMgr._poui("POT_SETTING_ASM_71", "7.1 (8 Channel)"));
		createEntry(PoMgr._poui("POT_SETTING_ASM_PRO", "Prologic (Stereo to 5.1)"));
		createEntry(PoMgr._poui("POT_SETTING_MP_NAME", "Multiplayer Name"));
		createEntry(PoMgr._poui("POT_SETTING_MP_NAME_TT", "This name will determine the character you will be assigned to in multiplayer games. Changing this will cause you to start with a different character when joining a multiplayer game."));
		createEntry(PoMgr._poui("POT_SETTING_MP_PORT", "Server Port (Host)"));
		// POT_SETTING_AUTOSAVE_INTERVAL_OFF and POT_SETTING_OFF further down both store Off. Each
		// is still its own key.
		createEntry(PoMgr._poui("POT_SETTING_AUTOSAVE_INTERVAL_OFF", "Off"));
		// The number in each identifier matches the minutes in its text, for example
		// POT_SETTING_AUTOSAVE_INTERVAL_15 holds 15 Minutes. Nothing in this class links these
		// labels to actual interval values.
		createEntry(PoMgr._poui("POT_SETTING_AUTOSAVE_INTERVAL_1", "1 Minute"));
		createEntry(PoMgr._poui("POT_SETTING_AUTOSAVE_INTERVAL_2", "2 Minutes"));
		createEntry(PoMgr._poui("POT_SETTING_AUTOSAVE_INTERVAL_5", "5 Minutes"));
		createEntry(PoMgr._poui("POT_SETTING_AUTOSAVE_INTERVAL_15", "15 Minutes"));
		createEntry(PoMgr._poui("POT_SETTING_AUTOSAVE_INTERVAL_30", "30 Minutes"));
		createEntry(PoMgr._poui("POT_SETTING_AUTOSAVE_INTERVAL_60", "60 Minutes"));
		createEntry(PoMgr._poui("POT_SETTING_ON", "On"));
		createEntry(PoMgr._poui("POT_SETTING_OFF", "Off"));
		// The colour vision filter names are stored as proper nouns. None is repeated here under a
		// different identifier from the critter task None further down.
		createEntry(PoMgr._poui("POT_SETTING_CDV_FILTER_NONE", "None"));
		createEntry(PoMgr._poui("POT_SETTING_CDV_FILTER_PROTANOPIA", "Protanopia"));
		createEntry(PoMgr._poui("POT_SETTING_CDV_FILTER_PROTANOMALY", "Protanomaly"));
		createEntry(PoMgr._poui("POT_SETTING_CDV_FILTER_DEUTERANOPIA", "Deuteranopia"));
		createEntry(PoMgr._poui("POT_SETTING_CDV_FILTER_DEUTERANOMALY", "Deuteranomaly"));
		createEntry(PoMgr._poui("POT_SETTING_CDV_FILTER_TRITANOPIA", "Tritanopia"));
		createEntry(PoMgr._poui("POT_SETTING_CDV_FILTER_TRITANOMALY", "Tritanomaly"));
		createEntry(PoMgr._poui("POT_SETTING_CDV_FILTER_ACHROMATOPSIA", "Achromatopsia"));
		createEntry(PoMgr._poui("POT_SETTING_CDV_FILTER_ACHROMATOMALY", "Achromatomaly"));
		// Default, Fast and Very Fast are labels only. Their order here has no effect on any
		// option order, because the dictionary does not keep insertion order for lookup.
		createEntry(PoMgr._poui("POT_SETTING_TB_SHATTERING_SPEED_DEFAULT", "Default"));
		createEntry(PoMgr._poui("POT_SETTING_TB_SHATTERING_SPEED_FAST", "Fast"));
		createEntry(PoMgr._poui("POT_SETTING_TB_SHATTERING_SPEED_VERY_FAST", "Very Fast"));
		createEntry(PoMgr._poui("POT_SETTING_WINDOW_MODE_FULL", "Fullscreen Window"));
		createEntry(PoMgr._poui("POT_SETTING_WINDOW_MODE_WINDOWED", "Windowed"));
		createEntry(PoMgr._poui("POT_SETTING_FRAME_CAP_UNLIMITED", "Unlimited"));
		// Each frame cap key holds the number from its identifier followed by FPS, for example
		// POT_SETTING_FRAME_CAP_144 holds 144 FPS. POT_SETTING_FRAME_CAP_UNLIMITED, just above,
		// has no number.
		createEntry(PoMgr._poui("POT_SETTING_FRAME_CAP_30", "30 FPS"));
		createEntry(PoMgr._poui("POT_SETTING_FRAME_CAP_60", "60 FPS"));
		createEntry(PoMgr._poui("POT_SETTING_FRAME_CAP_75", "75 FPS"));
		createEntry(PoMgr._poui("POT_SETTING_FRAME_CAP_100", "100 FPS"));
		createEntry(PoMgr._poui("POT_SETTING_FRAME_CAP_120", "120 FPS"));
		createEntry(PoMgr._poui("POT_SETTING_FRAME_CAP_144", "144 FPS"));
		createEntry(PoMgr._poui("POT_SETTING_FRAME_CAP_240", "240 FPS"));
		createEntry(PoMgr._poui("POT_SETTING_SHADOWS_HARD_ONLY", "Hard Shadows Only"));
		createEntry(PoMgr._poui("POT_SETTING_SHADOWS_ALL", "All"));
		// The generic quality words from Very Low to Insane are shared values under single keys.
		// Any screen that shows them looks up the same hashes.
		createEntry(PoMgr._poui("POT_SETTING_VERY_LOW", "Very Low"));
		createEntry(PoMgr._poui("POT_SETTING_LOW", "Low"));
		createEntry(PoMgr._poui("POT_SETTING_MEDIUM", "Medium"));
		createEntry(PoMgr._poui("POT_SETTING_HIGH", "High"));
		createEntry(PoMgr._poui("POT_SETTING_FAR", "Far"));
		createEntry(PoMgr._poui("POT_SETTING_VERY_FAR", "Very Far"));
		createEntry(PoMgr._poui("POT_SETTING_INSANE", "Insane"));
		// Each shadow distance key holds its number of metres, for example
		// POT_SETTING_SHADOW_DIST_275 holds 275 Meters.
		createEntry(PoMgr._poui("POT_SETTING_SHADOW_DIST_40", "40 Meters"));
		createEntry(PoMgr._poui("POT_SETTING_SHADOW_DIST_80", "80 Meters"));
		createEntry(PoMgr._poui("POT_SETTING_SHADOW_DIST_120", "120 Meters"));
		createEntry(PoMgr._poui("POT_SETTING_SHADOW_DIST_150", "150 Meters"));
		createEntry(PoMgr._poui("POT_SETTING_SHADOW_DIST_200", "200 Meters"));
		createEntry(PoMgr._poui("POT_SETTING_SHADOW_DIST_275", "275 Meters"));
		createEntry(PoMgr._poui("POT_SETTING_CAMERA_MOVEMENT_SS", "Screen Shake"));
		createEntry(PoMgr._poui("POT_SETTING_CAMERA_MOVEMENT_HB", "Head Bobbing"));
		createEntry(PoMgr._poui("POT_SETTING_ENABLE_CHAT", "Allow Chat (Multiplayer)"));
		createEntry(PoMgr._poui("POT_SETTING_TERRAIN_QUALITY", "Terrain Quality"));
		createEntry(PoMgr._poui("POT_SETTING_TERRAIN_QUALITY_TT", "Detail level of the terrain. Medium effect on graphics performance."));
		createEntry(PoMgr._poui("POT_SETTING_MODEL_QUALITY", "Model Quality"));
		createEntry(PoMgr._poui("POT_SETTING_MODEL_QUALITY_TT", "Detail level of the models. Medium effect on graphics performance."));
		createEntry(PoMgr._poui("POT_SETTING_CLOUD_QUALITY", "Cloud Quality (High Performance Impact!)"));
		createEntry(PoMgr._poui("POT_SETTING_CLOUD_QUALITY_TT", "Quality of rendered clouds, higher settings require a powerful graphics card."));
		createEntry(PoMgr._poui("POT_SETTING_CAMERA_MOVEMENT_HB_TT", "Camera bobbing up and down while walking."));
		createEntry(PoMgr._poui("POT_SETTING_ENABLE_CHAT_TT", "If you disable chat in multiplayer you will never see any messages from other players."));
		createEntry(PoMgr._poui("POT_SETTING_INVERT_MOUSE_X", "Invert Mouse X"));
		createEntry(PoMgr._poui("POT_SETTING_INVERT_MOUSE_X_TT", "Inverts horizontal mouse controls for looking around in first person."));
		createEntry(PoMgr._poui("POT_SETTING_INVERT_MOUSE_Y", "Invert Mouse Y"));
		createEntry(PoMgr._poui("POT_SETTING_INVERT_MOUSE_Y_TT", "Inverts vertical mouse controls for looking around in first person."));
		createEntry(PoMgr._poui("POT_SETTING_UCPCWT", "Allow Copy & Paste Settings Without Tablet"));
		createEntry(PoMgr._poui("POT_SETTING_UCPCWT_TT", "If you set this to on, you may use copy and paste machine settings without the need of the tablet being equipped."));
		// The item render distance labels follow the same pattern, from 100 to 1000 metres. The
		// 300 Meters entry matches the value recommended in the conveyor tooltip above.
		createEntry(PoMgr._poui("POT_SETTING_ITEM_RENDER_DIST_100", "100 Meters"));
		createEntry(PoMgr._poui("POT_SETTING_ITEM_RENDER_DIST_200", "200 Meters"));
		createEntry(PoMgr._poui("POT_SETTING_ITEM_RENDER_DIST_300", "300 Meters"));
		createEntry(PoMgr._poui("POT_SETTING_ITEM_RENDER_DIST_400", "400 Meters"));
		createEntry(PoMgr._poui("POT_SETTING_ITEM_RENDER_DIST_500", "500 Meters"));
		createEntry(PoMgr._poui("POT_SETTING_ITEM_RENDER_DIST_750", "750 Meters"));
		createEntry(PoMgr._poui("POT_SETTING_ITEM_RENDER_DIST_1000", "1000 Meters"));
		// Full, half and quarter resolution are three separate keys. Adding a new texture size
		// would need one more createEntry line with an identifier not used elsewhere in this
		// method.
		createEntry(PoMgr._poui("POT_SETTING_TEX_RES_FULL", "Full Resolution"));
		createEntry(PoMgr._poui("POT_SETTING_TEX_RES_HALF", "Half Resolution"));
		createEntry(PoMgr._poui("POT_SETTING_TEX_RES_QUARTER", "Quarter Resolution"));
		createEntry(PoMgr._poui("POT_SETTING_WORLD_DECOR_SHATTERING", "World Decor Shattering"));
		createEntry(PoMgr._poui("POT_SETTING_WORLD_DECOR_SHATTERING_TT", "Disables shattering of trees and other non-terrain world-objects when mined. Has minor impact on CPU, only disable this if you experience stuttering during the shattering process - greatly reduces immersion and game feel!"));
		createEntry(PoMgr._poui("POT_SETTING_FP_MOUSE_SENSE", "First Person Mouse Look Sensitivity"));
		createEntry(PoMgr._poui("POT_SETTING_CAMERA_FIELD_OF_VIEW", "Camera Field Of View"));
		createEntry(PoMgr._poui("POT_WAYPOINT_PH_ENTER_DESCR", "Enter description..."));
		// Single-letter values such as X, Y and Z get their own keys like any longer text. A short
		// value is stored no differently from a long one.
		createEntry(PoMgr._poui("POT_COORDINATE_X", "X"));
		createEntry(PoMgr._poui("POT_COORDINATE_Y", "Y"));
		createEntry(PoMgr._poui("POT_COORDINATE_Z", "Z"));
		createEntry(PoMgr._poui("POT_INPUT_PH_MAP_SEED", "Map Seed"));
		createEntry(PoMgr._poui("POT_MAP_SEED_TT", "The map seed is what acts as the base for the world generation - every number creates a completely different world."));
		createEntry(PoMgr._poui("POT_WORLD_NAME", "World Name"));
		createEntry(PoMgr._poui("POT_WORLD_NAME_TT", "This acts as a name for your savegame. It is not visible in the game itself, feel free to pick whatever you like."));
		createEntry(PoMgr._poui("POT_INPUT_PH_ENTER_MP_NAME", "Enter multiplayer name..."));
		createEntry(PoMgr._poui("POT_INPUT_PH_SEARCH", "Search..."));
		createEntry(PoMgr._poui("POT_PH_ELEVATOR_STATION_ENTRY_NAME", "Enter floor name..."));
		createEntry(PoMgr._poui("POT_PH_ELEVATOR_STATION_ENTRY_HEIGHT", "Enter height..."));
		// The four compass letters are separate entries. A caller that draws all four looks up
		// four hashes.
		createEntry(PoMgr._poui("POT_COMPASS_TXT_N", "N"));
		createEntry(PoMgr._poui("POT_COMPASS_TXT_W", "W"));
		createEntry(PoMgr._poui("POT_COMPASS_TXT_E", "E"));
		createEntry(PoMgr._poui("POT_COMPASS_TXT_S", "S"));
		createEntry(PoMgr._poui("POT_CRITTER_QUEST_NEW", "New Tasks"));
		createEntry(PoMgr._poui("POT_CRITTER_QUEST_ACTIVE", "Active Tasks"));
		createEntry(PoMgr._poui("POT_CRITTER_PET", "Pet"));
		createEntry(PoMgr._poui("POT_CRITTER_PICK_UP", "Pick Up"));
		createEntry(PoMgr._poui("POT_CRITTER_QUEST_NONE", "None"));
		// POT_INTERACT_PIPE_LOADER_WHEEL and POT_INTERACT_LOADER_TT both hold Toggle In/Out under
		// different identifiers.
		createEntry(PoMgr._poui("POT_INTERACT_PIPE_LOADER_WHEEL", "Toggle In/Out"));
		createEntry(PoMgr._poui("POT_INTERACT_PIPE_LOADER_BUTTON_FILTER", "Set Filter"));
		createEntry(PoMgr._poui("POT_INTERACT_PIPE_LOADER_BUTTON_FILTER_TT", "Set filtered element"));
		createEntry(PoMgr._poui("POT_INTERACT_CHEST_OPEN_TT", "Open Crate"));
		createEntry(PoMgr._poui("POT_INTERACT_CONTAINER_OPEN_TT", "Open Container"));
		createEntry(PoMgr._poui("POT_INTERACT_LOADER_TT", "Toggle In/Out"));
		createEntry(PoMgr._poui("POT_INTERACT_LOADER_TT_FILTER", "Set Filter Item"));
		createEntry(PoMgr._poui("POT_INTERACT_LOGISTIC_CONTAINER_OPEN_TT", "Open Container"));
		createEntry(PoMgr._poui("POT_BALANCER_INPUT_LEVER", "Toggle Input-Priority"));
		createEntry(PoMgr._poui("POT_BALANCER_OUTPUT_LEVER", "Toggle Output-Priority"));
		createEntry(PoMgr._poui("POT_DYNAMITE_PICK_UP_TT", "Pick up"));
		createEntry(PoMgr._poui("POT_INTERACT_SIGN_SET_TEXT_TT", "Set Text"));
		createEntry(PoMgr._poui("POT_INTERACT_SKIN_SYSTEM", "Customize Character"));
		createEntry(PoMgr._poui("POT_TXT_EMERGENCY_BEACON_TT_BTN", "Send emergency signal"));
		// The tooltip entries from here to the door buttons each hold a short phrase. They are
		// stored the same way as headers and buttons.
		createEntry(PoMgr._poui("POT_TOOLTIP_TOGGLE_RESEARCH_LIST", "Toggle Research List"));
		createEntry(PoMgr._poui("POT_TOOLTIP_SHOW_ALL_RESEARCH", "Show All Research"));
		createEntry(PoMgr._poui("POT_TOOLTIP_TOGGLE_WAYPOINTS_LIST", "Toggle Waypoints List"));
		createEntry(PoMgr._poui("POT_TOOLTIP_TOGGLE_MAP_SCANNER", "Toggle Map Scanner"));
		createEntry(PoMgr._poui("POT_TOOLTIP_BTN_WHERE_ORE", "Resource Information"));
		createEntry(PoMgr._poui("POT_TOOLTIP_TOGGLE_MAP_WINDOW", "Toggle Map Window"));
		createEntry(PoMgr._poui("POT_TOOLTIP_TOGGLE_TABLET", "Toggle Tablet"));
		createEntry(PoMgr._poui("POT_TOOLTIP_TOGGLE_FLASHLIGHT", "Toggle Flashlight"));
		createEntry(PoMgr._poui("POT_TOOLTIP_TOGGLE_DEMOLITION", "Toggle Demolition Mode"));
		createEntry(PoMgr._poui("POT_TOOLTIP_TOGGLE_RESEARCH_WINDOW", "Toggle Research Window"));
		createEntry(PoMgr._poui("POT_TOOLTIP_TOGGLE_CRAFTING_WINDOW", "Toggle Crafting Window"));
		createEntry(PoMgr._poui("POT_TOOLTIP_TOGGLE_CREATIVE_WINDOW", "Toggle Creative Mode Window"));
		createEntry(PoMgr._poui("POT_TOOLTIP_TOGGLE_INVENTORY_WINDOW", "Toggle Inventory Window"));
		createEntry(PoMgr._poui("POT_TOOLTIP_TOGGLE_INFO_DB_WINDOW", "Toggle Information Database"));
		createEntry(PoMgr._poui("POT_BTN_DOOR_AUTO_OPEN", "Toggle Auto-Open"));
		createEntry(PoMgr._poui("POT_BTN_DOOR_AUTO_CLOSE", "Toggle Auto-Close"));
		createEntry(PoMgr._poui("POT_BTN_DOOR_TOGGLE", "Door Handle"));
		createEntry(PoMgr._poui("POT_TT_CALL_ELEVATOR", "Call Elevator"));
		createEntry(PoMgr._poui("POT_INPUT_ENTER_SIGN_TEXT", "Enter sign text..."));
		createEntry(PoMgr._poui("POT_INPUT_ENTER_FONT_SIZE", "Enter font size..."));
		createEntry(PoMgr._poui("POT_INPUT_WHO_ARE_YOU", "Enter your name..."));
		createEntry(PoMgr._poui("POT_INPUT_ENTER_FEEDBACK_TEXT", "Enter feedback text..."));
		createEntry(PoMgr._poui("POT_BTN_RESET_SETTINGS", "Reset to default"));
		createEntry(PoMgr._poui("POT_BTN_RESET_SETTINGS_INGAME_TT", "Only possible while in main menu."));
		createEntry(PoMgr._poui("POT_SETTING_UI_SCALE", "UI Scale"));
		createEntry(PoMgr._poui("POT_SETTING_UI_SCALE_TT", "Experimental feature: Currently only affects a few frames."));
		// The UI scale keys end in the percentage shown in their text, for example
		// POT_SETTINGS_UI_SCALE_125 holds 125%. Their identifiers use SETTINGS with an S, unlike
		// the POT_SETTING_UI_SCALE key above them.
		createEntry(PoMgr._poui("POT_SETTINGS_UI_SCALE_75", "75%"));
		createEntry(PoMgr._poui("POT_SETTINGS_UI_SCALE_100", "100%"));
		createEntry(PoMgr._poui("POT_SETTINGS_UI_SCALE_125", "125%"));
		createEntry(PoMgr._poui("POT_SETTINGS_UI_SCALE_150", "150%"));
		createEntry(PoMgr._poui("POT_SETTINGS_UI_SCALE_175", "175%"));
		createEntry(PoMgr._poui("POT_SETTINGS_UI_SCALE_200", "200%"));
		createEntry(PoMgr._poui("POT_SETTINGS_INFO_AUTO_CLIMB_TITLE", "Toggle Auto-Climb"));
		// The quotes around Toggle auto-climb are escaped, so they appear as literal double quotes
		// in the stored text.
		createEntry(PoMgr._poui("POT_SETTINGS_INFO_AUTO_CLIMB_DESCR", "The \"Toggle auto-climb\" hotkey can be enabled in the key bindings page."));
		createEntry(PoMgr._poui("POT_DESELECT_TT", "Deselect current object."));
		createEntry(PoMgr._poui("POT_TT_ELEVATOR_HATCH", "Emergency Exit"));
		// POT_TXT_CWH_HEADER_MATERIALS repeats the text of POT_TXT_SPP_CWH_HEADER_MATERIALS
		// without the SPP segment. Both exist as entries.
		createEntry(PoMgr._poui("POT_TXT_CWH_HEADER_MATERIALS", "Construction Materials"));
		createEntry(PoMgr._poui("POT_TXT_CWH_HEADER_RUBBLE", "Construction Rubble"));
		createEntry(PoMgr._poui("POT_TXT_CWH_INV_TAKE", "Take"));
		createEntry(PoMgr._poui("POT_TXT_CWH_INV_INSERT", "Insert"));
		createEntry(PoMgr._poui("POT_TXT_CWH_INV_PH_INPUT_MODIFIER", "Items..."));
		createEntry(PoMgr._poui("POT_TXT_CTF_HEADER_PRESET", "Preset Colors"));
		createEntry(PoMgr._poui("POT_TXT_CTF_HEADER_CUSTOM", "Custom Colors"));
		createEntry(PoMgr._poui("POT_TXT_CTF_DESCR_TITLE", "Name:"));
		createEntry(PoMgr._poui("POT_TXT_CTF_DESCR_HEX", "Color Code:"));
		createEntry(PoMgr._poui("POT_TXT_CTF_DESCR_HUE", "Hue:"));
		createEntry(PoMgr._poui("POT_TXT_CTF_DESCR_SAT", "Saturation:"));
		createEntry(PoMgr._poui("POT_TXT_CTF_DESCR_BRIGHT", "Brightness:"));
		createEntry(PoMgr._poui("POT_TXT_CTF_PH_TITLE", "Enter name..."));
		createEntry(PoMgr._poui("POT_TXT_CTF_PH_HEX", "Enter hex..."));
		createEntry(PoMgr._poui("POT_TXT_LOAD_FRAME_HEADER_WORLDS", "Worlds"));
		createEntry(PoMgr._poui("POT_TXT_STT_UNSUPPORTED_DEVICE", "Unsupported Audio Device"));
		// POT_BTN_OK and POT_BTN_SAVE_OK both hold OK, and the same holds for the Confirm and
		// Close pairs. Each is a separate entry because the key is the hashed identifier, never
		// the text.
		createEntry(PoMgr._poui("POT_BTN_OK", "OK"));
		createEntry(PoMgr._poui("POT_BTN_CANCEL", "Cancel"));
		createEntry(PoMgr._poui("POT_BTN_CONFIRM", "Confirm"));
		createEntry(PoMgr._poui("POT_BTN_APPLY", "Apply"));
		createEntry(PoMgr._poui("POT_BTN_YES", "Yes"));
		createEntry(PoMgr._poui("POT_BTN_NO", "No"));
		createEntry(PoMgr._poui("POT_BTN_DISCARD", "Discard"));
		createEntry(PoMgr._poui("POT_BTN_SAVE_GENERIC", "Save"));
		createEntry(PoMgr._poui("POT_BTN_CLOSE", "Close"));
		createEntry(PoMgr._poui("POT_BTN_SELECT", "Select"));
		createEntry(PoMgr._poui("POT_BTN_SAVE_OK", "OK"));
		createEntry(PoMgr._poui("POT_BTN_SAVE_CONFIRM", "Confirm"));
		createEntry(PoMgr._poui("POT_BTN_SAVE_CLOSE", "Close"));
		createEntry(PoMgr._poui("POT_BTN_DESYNC_TRY_CONTINUE", "Try Continue"));
		// The yes and no choices for continuing with a desync are written in capitals in their
		// values. The shorter Try Continue label above them is a separate entry.
		createEntry(PoMgr._poui("POT_BTN_DESYNC_TRY_CONTINUE_YES", "CONTINUE WITH DESYNC"));
		createEntry(PoMgr._poui("POT_BTN_DESYNC_TRY_CONTINUE_NO", "BACK TO PREVIOUS MENU"));
		createEntry(PoMgr._poui("POT_BTN_DEBUG_FRAME_ADVANCE_TIME", "Advance Time by 1H"));
		createEntry(PoMgr._poui("POT_BTN_TASK_FRAME_SHOW_INFO", "Show additional information"));
		createEntry(PoMgr._poui("POT_BTN_DESTROY_ITEM_CONFIRMATION", "Destroy"));
		createEntry(PoMgr._poui("POT_BTN_INV_FRAME_SORT", "Auto-Sort"));
		// POT_BTN_INV_FRAME_SORT_SPRITE is the same label as the one above with a <sprite=1> tag
		// in front. The table keeps both forms, so callers choose by identifier.
		createEntry(PoMgr._poui("POT_BTN_INV_FRAME_SORT_SPRITE", "<sprite=1> Auto-Sort"));
		createEntry(PoMgr._poui("POT_BTN_INV_SPLIT_STACK_ABORT", "Abort"));
		createEntry(PoMgr._poui("POT_BTN_INV_SPLIT_STACK_SPLIT", "Split"));
		createEntry(PoMgr._poui("POT_BTN_ITEM_FILTER_SOLID", "Solid Items"));
		createEntry(PoMgr._poui("POT_BTN_ITEM_FILTER_ELEMENTAL", "Liquids & Gases"));
		createEntry(PoMgr._poui("POT_BTN_RES_FRAME_START", "Start Research"));
		createEntry(PoMgr._poui("POT_BTN_RES_FRAME_PAUSE", "Pause Current Research"));
		createEntry(PoMgr._poui("POT_BTN_RES_FRAME_PAUSE_TT", "Pause Research"));
		createEntry(PoMgr._poui("POT_BTN_RES_FRAME_ALREADY_RESEARCHED", "Already Researched"));
		createEntry(PoMgr._poui("POT_TXT_RES_FRAME_NO_SELECTED_RESEARCH", "No Selected Research"));
		// Load and Load Latest are distinct keys. A caller must pick the identifier, because
		// nothing here maps one to the other.
		createEntry(PoMgr._poui("POT_BTN_LOAD_SAVEGAME", "Load"));
		createEntry(PoMgr._poui("POT_BTN_LOAD_WORLD", "Load Latest"));
		createEntry(PoMgr._poui("POT_BTN_SAVE_SAVEGAME", "Save"));
		createEntry(PoMgr._poui("POT_BTN_LOAD_ANYWAY", "Load Anyway"));
		createEntry(PoMgr._poui("POT_BTN_OPEN_SAVE_FOLDER", "Open Savegame Folder"));
		createEntry(PoMgr._poui("POT_BTN_OPEN_CLOUD_SAVE_FOLDER", "Open Cloud Savegame Folder"));
		createEntry(PoMgr._poui("POT_BTN_SETTINGS_GAMEPLAY", "Gameplay"));
		createEntry(PoMgr._poui("POT_BTN_SETTINGS_GRAPHICS", "Graphics"));
		createEntry(PoMgr._poui("POT_BTN_SETTINGS_AUDIO", "Audio"));
		createEntry(PoMgr._poui("POT_BTN_SETTINGS_MULTIPLAYER", "Multiplayer"));
		createEntry(PoMgr._poui("POT_BTN_SETTINGS_ACCESSIBILITY", "Accessibility"));
		createEntry(PoMgr._poui("POT_BTN_WAYPOINT_FROM_POSITION", "From Current Position"));
		createEntry(PoMgr._poui("POT_BTN_WAYPOINT_FROM_COORDINATES", "From Coordinates"));
		createEntry(PoMgr._poui("POT_BTN_JOIN_SERVER_CONNECT", "Connect"));
		createEntry(PoMgr._poui("POT_BTN_JOIN_SERVER_CONNECT_ABORT", "Abort"));
		createEntry(PoMgr._poui("POT_BTN_REFRESH_SERVERS", "Refresh"));
		createEntry(PoMgr._poui("POT_BTN_ESC_MENU_SAVE", "Save Game"));
		createEntry(PoMgr._poui("POT_BTN_ESC_MENU_LOAD", "Load Game"));
		createEntry(PoMgr._poui("POT_BTN_ESC_MENU_KEYBINDINGS", "Key Bindings"));
		createEntry(PoMgr._poui("POT_BTN_ESC_MENU_INFO_DB", "Information Database"));
		createEntry(PoMgr._poui("POT_BTN_ESC_MENU_SETTINGS", "Settings"));
		createEntry(PoMgr._poui("POT_BTN_ESC_MENU_RESPAWN", "RESPAWN"));
		// The F9 in this label is fixed text. It does not change if the key binding changes.
		createEntry(PoMgr._poui("POT_BTN_ESC_MENU_FEEDBACK", "Give Feedback (F9)"));
		createEntry(PoMgr._poui("POT_BTN_ESC_MENU_EXIT_MM", "Exit to Main Menu"));
		createEntry(PoMgr._poui("POT_BTN_ESC_MENU_EXIT_APP", "Exit to Desktop"));
		createEntry(PoMgr._poui("POT_BTN_RANDOM", "Random"));
		createEntry(PoMgr._poui("POT_BTN_HOST_SERVER_START_NEW", "Start New Game"));
		createEntry(PoMgr._poui("POT_BTN_HOST_SERVER_LOAD_EXISTING", "Load Existing Game"));
		createEntry(PoMgr._poui("POT_BTN_HOST_SERVER_HOST_NEW", "Host New Game"));
		createEntry(PoMgr._poui("POT_BTN_START_GAME", "Start Game"));
		createEntry(PoMgr._poui("POT_BTN_HOST_SERVER_TOGGLE_ADVANCED_OPTIONS", "Toggle Advanced Options"));
		createEntry(PoMgr._poui("POT_TXT_HOST_SERVER_NETWORK_MODE", "Network Hosting Mode"));
		// The <font-weight=600> markup and the escaped quotes around LAN are stored exactly as
		// written in this single value.
		createEntry(PoMgr._poui("POT_TXT_HOST_SERVER_LAN_INFO", "<font-weight=600>Information about LAN Hosting:</font-weight>\nIf server mode \"LAN\" is selected the game will not be hosted through Steam's online services and connection will most likely only be possible if you configure your firewall and router properly to allow an IP-based direct-connection. Other players will not be able to join through the Steam friend list."));
		createEntry(PoMgr._poui("POT_BTN_GOT_IT", "Got it!"));
		createEntry(PoMgr._poui("POT_BTN_SPP_AL_CONFIGURE", "CONFIGURE"));
		createEntry(PoMgr._poui("POT_BTN_SPP_AL_PRODUCER_RESET", "RESET CONFIGURATION"));
		createEntry(PoMgr._poui("POT_BTN_SPP_AL_PRODUCER_SHOW_DETAILS", "SHOW DETAILS"));
		createEntry(PoMgr._poui("POT_BTN_SPP_AL_PRODUCER_CLOSE_DETAILS", "CLOSE FRAME"));
		// \n splits these panel button captions over two lines within each value.
		createEntry(PoMgr._poui("POT_BTN_SPP_MANAGE_INVENTORY_2LINES", "MANAGE\nINVENTORY"));
		createEntry(PoMgr._poui("POT_BTN_SPP_LAB_OPEN_UI", "RESEARCH\nINTERFACE"));
		createEntry(PoMgr._poui("POT_BTN_SPP_ELEVATOR_OPEN_CONFIG_FRAME", "OPEN CONFIG FRAME"));
		createEntry(PoMgr._poui("POT_BTN_SPP_ELEVATOR_CANCEL_CONSTRUCTION", "CANCEL CONSTRUCTION"));
		createEntry(PoMgr._poui("POT_BTN_ELEVATOR_CONFIG_ADD_STATION", "Add Station"));
		createEntry(PoMgr._poui("POT_BTN_TRANSFORMER_SC_DISMISS", "DISMISS MESSAGE"));
		createEntry(PoMgr._poui("POT_BTN_TRANSFORMER_SC_RESTART_ALL", "RESTART ALL LVG TRANSFORMERS"));
		createEntry(PoMgr._poui("POT_BTN_SP_GRID_STATS", "GRID STATS"));
		createEntry(PoMgr._poui("POT_BTN_FEEDBACK_FRAME_SEND", "Send Feedback"));
		createEntry(PoMgr._poui("POT_BTN_PDX_LOGIN", "Login"));
		createEntry(PoMgr._poui("POT_CREDITS_FRAME_HEADER", "CREDITS"));
		createEntry(PoMgr._poui("POT_BTN_MLF_BROWSE", "Browse..."));
		createEntry(PoMgr._poui("POT_BTN_MLCF_SELECT_ALL", "Select All"));
		createEntry(PoMgr._poui("POT_BTN_MLCF_DESELECT_ALL", "Deselect All"));
		createEntry(PoMgr._poui("POT_BTN_MLCF_SKIP", "Skip"));
		// Adding a text means adding one createEntry line to this method. An identifier already
		// used above, or one whose 64-bit hash equals an existing key, makes Dictionary.Add throw,
		// and every line after it is then skipped.
		createEntry(PoMgr._poui("POT_BTN_MLCF_SUBSCRIBE", "Subscribe"));
	}

	/// <summary>
	/// Maps the 64-bit hash of each identifier to its text. Because only hashes are kept, getString
	/// callers must pass a hash, and two identifiers with equal hashes cannot both be stored. The
	/// readonly reference never changes, and Init fills its contents.
	/// </summary>
	private static readonly System.Collections.Generic.Dictionary<ulong, string> dict_entries = new();

	/// <summary>
	/// Hashes the pair's key with GameRoot.generateStringHash64 and stores the pair's value under
	/// that hash. Using Add rather than the indexer means a repeated hash throws, instead of
	/// quietly replacing the earlier text.
	/// </summary>
	private static void createEntry(System.Collections.Generic.KeyValuePair<string, string> kvp) {
		dict_entries.Add(GameRoot.generateStringHash64(kvp.Key), kvp.Value);
	}

	/// <summary>
	/// Expects a hash made by the same GameRoot.generateStringHash64 that createEntry uses. Any
	/// other hash, or any call made before Init has added the entry, misses.
	/// </summary>
	public static string getString(ulong id) {
		// TryGetValue finds the text in one lookup and avoids the KeyNotFoundException that the
		// dictionary indexer would throw when the hash is missing.
		if (dict_entries.TryGetValue(id, out string value)) {
			return value;
		}
		// A miss returns this fixed marker string instead of null or an exception. Callers always
		// get a string they can use.
		return "[missing pot entry, texts]";
	}

}
