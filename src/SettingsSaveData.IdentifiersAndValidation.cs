/*
 * Holds the player's settings record and gives string-keyed access to it, plus repair of bad
 * values. The constructor stamps a new record with a generated player name, the highest resolution
 * and the current build version. The get/set pairs map identifier strings onto fields, and unknown
 * identifiers are logged and fall back. autoConfigurePlatformSettings lowers some graphics
 * settings on first launch or for records from older builds. validateAndCorrect resets
 * out-of-range values and migrates older records, then overwrites gameVersion_changelist with the
 * current build, so autoConfigurePlatformSettings only sees the saved build if it runs before
 * that.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class SettingsSaveData
{
	/// <summary>
	/// Field initializers run before this body, so the 1024x768 resolution and the empty mp_name
	/// defaults are replaced here. The version stamp makes a fresh record match the running build,
	/// so validateAndCorrect runs no migration on it.
	/// </summary>
	public SettingsSaveData()
	{
		this.mp_name = SettingsSaveData.getDefaultPlayerName();
		ResourceDB.getHighestResolution(out this.resolution_width, out this.resolution_height);
		this.gameVersion_major = ResourceDB.resourceLinker.version_major;
		this.gameVersion_minor = ResourceDB.resourceLinker.version_minor;
		this.gameVersion_revision = ResourceDB.resourceLinker.version_revision;
		this.gameVersion_changelist = BuildInfo.kRevision;
	}

	public static string getDefaultPlayerName()
	{
		// The name is "Player_" plus the first 8 characters of the hash's string form. The hash
		// input is the OS user name, falling back to the machine name and then to "default" when
		// the earlier value is null.
		return "Player_" + GameRoot.generateStringHash64(Environment.UserName ?? Environment.MachineName ?? "default").ToString().Substring(0, 8);
	}

	/// <summary>
	/// Several identifiers differ from the field they read: "conveyor_item_render_distance" reads
	/// itemRenderDistance, "mp_server_port" reads host_port and "ui_scale" reads uiScale. Keep
	/// these cases in step with setIntValueForIdentifier, which lists the same identifiers.
	/// Resolution and version fields have no identifier here.
	/// </summary>
	public int getIntValueForIdentifier(string identifier)
	{
		switch (identifier)
		{
		case "vsync":
			return this.vsyncCount;
		case "shadows":
			return this.shadows;
		case "shadow_cascades":
			return this.shadowCascades;
		case "shadow_resolution":
			return this.shadowResolution;
		case "shadow_distance":
			return this.shadowDistance;
		case "texture_quality":
			return this.textureQuality;
		case "soft_particles":
			return this.softParticles;
		case "window_mode":
			return this.windowMode;
		case "terrain_render_distance":
			return this.terrainRenderDistance;
		case "vegetation_render_distance":
			return this.vegetationRenderDistance;
		case "conveyor_item_render_distance":
			return this.itemRenderDistance;
		case "autosave":
			return this.autoSaveInterval;
		case "audio_speaker_mode":
			return this.audioSpeakerMode;
		case "audio_master_volume":
			return this.audio_master;
		case "audio_music_volume":
			return this.audio_music;
		case "audio_sfx_volume":
			return this.audio_sfx;
		case "audio_sfx_footstep_volume":
			return this.audio_sfx_footstep;
		case "audio_sfx_ui_volume":
			return this.audio_ui;
		case "audio_voice_volume":
			return this.audio_voice;
		case "audio_tts_volume":
			return this.audio_tts;
		case "terrain_block_shattering":
			return this.terrain_block_shattering;
		case "terrain_block_shattering_speed":
			return this.terrain_block_shattering_speed;
		case "mp_server_port":
			return this.host_port;
		case "lpdbg":
			return this.lpdbg;
		case "verboseDesyncChecks":
			return this.verboseDesyncChecks;
		case "vegetation_shadows":
			return this.vegetation_shadows;
		case "enabledHotkeyBars":
			return this.enabledHotkeyBars;
		case "desyncDebugging":
			return this.desyncDebugging;
		case "frameCap":
			return this.frameCap;
		case "world_decor_shattering":
			return this.world_decor_shattering;
		case "auto_climb":
			return this.auto_climb;
		case "camera_movement_screenshake":
			return this.camera_movement_screenshake;
		case "camera_movement_head_bob":
			return this.camera_movement_head_bob;
		case "cloud_quality":
			return this.cloud_quality;
		case "hide_autosaves":
			return this.hide_autosaves;
		case "invert_mouse_x":
			return this.invert_mouse_x;
		case "invert_mouse_y":
			return this.invert_mouse_y;
		case "look_sense":
			return this.look_sense;
		case "horizontal_field_of_view":
			return this.horizontal_field_of_view;
		case "loader_auto_snap":
			return this.loader_auto_snap;
		case "ui_scale":
			return this.uiScale;
		case "enableCopyPastSettingsWithoutTablet":
			return this.enableCopyPastSettingsWithoutTablet;
		case "enableChat":
			return this.enableChat;
		case "terrainQuality":
			return this.terrainQuality;
		case "modelQuality":
			return this.modelQuality;
		case "enable_tts":
			return this.enable_tts;
		case "stt_device":
			return this.stt_device;
		case "enable_stt":
			return this.enable_stt;
		default:
			// An unknown identifier yields -1. -1 is also an accepted frameCap value, so a
			// "frameCap" result of -1 alone doesn't show whether the lookup failed.
			Debug.LogError("SettingsSaveData.getIntValueForIdentifier: INVALID IDENTIFIER: " + identifier);
			return -1;
		}
	}

	public string getStringValueForIdentifier(string identifier)
	{
		// Only mp_name and language are string settings. Any other identifier logs an error and
		// returns the literal "ERROR" rather than null.
		if (identifier == "mp_name")
		{
			return this.mp_name;
		}
		if (!(identifier == "language"))
		{
			Debug.LogError("SettingsSaveData.getStringValueForIdentifier: INVALID IDENTIFIER: " + identifier);
			return "ERROR";
		}
		return this.language;
	}

	public void setIntValueForIdentifier(string identifier, int value)
	{
		// Values are stored with no range check, so an out-of-range value stays in place until
		// validateAndCorrect next runs. Unknown identifiers are logged and ignored.
		switch (identifier)
		{
		case "vsync":
			this.vsyncCount = value;
			return;
		case "shadows":
			this.shadows = value;
			return;
		case "shadow_cascades":
			this.shadowCascades = value;
			return;
		case "shadow_resolution":
			this.shadowResolution = value;
			return;
		case "shadow_distance":
			this.shadowDistance = value;
			return;
		case "texture_quality":
			this.textureQuality = value;
			return;
		case "soft_particles":
			this.softParticles = value;
			return;
		case "window_mode":
			this.windowMode = value;
			return;
		case "terrain_render_distance":
			this.terrainRenderDistance = value;
			return;
		case "vegetation_render_distance":
			this.vegetationRenderDistance = value;
			return;
		case "conveyor_item_render_distance":
			this.itemRenderDistance = value;
			return;
		case "autosave":
			this.autoSaveInterval = value;
			return;
		case "audio_speaker_mode":
			this.audioSpeakerMode = value;
			return;
		case "audio_master_volume":
			this.audio_master = value;
			return;
		case "audio_music_volume":
			this.audio_music = value;
			return;
		case "audio_sfx_volume":
			this.audio_sfx = value;
			return;
		case "audio_sfx_footstep_volume":
			this.audio_sfx_footstep = value;
			return;
		case "audio_sfx_ui_volume":
			this.audio_ui = value;
			return;
		case "audio_voice_volume":
			this.audio_voice = value;
			return;
		case "audio_tts_volume":
			this.audio_tts = value;
			return;
		case "terrain_block_shattering":
			this.terrain_block_shattering = value;
			return;
		case "terrain_block_shattering_speed":
			this.terrain_block_shattering_speed = value;
			return;
		case "mp_server_port":
			this.host_port = value;
			return;
		case "lpdbg":
			this.lpdbg = value;
			return;
		case "verboseDesyncChecks":
			this.verboseDesyncChecks = value;
			return;
		case "vegetation_shadows":
			this.vegetation_shadows = value;
			return;
		case "enabledHotkeyBars":
			this.enabledHotkeyBars = value;
			return;
		case "desyncDebugging":
			this.desyncDebugging = value;
			return;
		case "frameCap":
			this.frameCap = value;
			return;
		case "world_decor_shattering":
			this.world_decor_shattering = value;
			return;
		case "auto_climb":
			this.auto_climb = value;
			return;
		case "camera_movement_screenshake":
			this.camera_movement_screenshake = value;
			return;
		case "camera_movement_head_bob":
			this.camera_movement_head_bob = value;
			return;
		case "cloud_quality":
			this.cloud_quality = value;
			return;
		case "hide_autosaves":
			this.hide_autosaves = value;
			return;
		case "invert_mouse_x":
			this.invert_mouse_x = value;
			return;
		case "invert_mouse_y":
			this.invert_mouse_y = value;
			return;
		case "look_sense":
			this.look_sense = value;
			return;
		case "horizontal_field_of_view":
			this.horizontal_field_of_view = value;
			return;
		case "loader_auto_snap":
			this.loader_auto_snap = value;
			return;
		case "ui_scale":
			this.uiScale = value;
			return;
		case "enableCopyPastSettingsWithoutTablet":
			this.enableCopyPastSettingsWithoutTablet = value;
			return;
		case "enableChat":
			this.enableChat = value;
			return;
		case "modelQuality":
			this.modelQuality = value;
			return;
		case "terrainQuality":
			this.terrainQuality = value;
			return;
		case "enable_tts":
			this.enable_tts = value;
			return;
		case "stt_device":
			this.stt_device = value;
			return;
		case "enable_stt":
			this.enable_stt = value;
			return;
		default:
			Debug.LogError("SettingsSaveData.setIntValueForIdentifier: INVALID IDENTIFIER: " + identifier);
			return;
		}
	}

	public void setStringValueForIdentifier(string identifier, string value)
	{
		// The value is stored as given, null included. validateAndCorrect later replaces a null,
		// empty or over-64-character mp_name and any language it doesn't accept.
		if (identifier == "mp_name")
		{
			this.mp_name = value;
			return;
		}
		if (!(identifier == "language"))
		{
			Debug.LogError("SettingsSaveData.setStringValueForIdentifier: INVALID IDENTIFIER: " + identifier);
			return;
		}
		this.language = value;
	}

	public void autoConfigurePlatformSettings(bool isFirstTimeLaunchingApplication)
	{
		// Reads the saved changelist, so this must happen before validateAndCorrect replaces it
		// with BuildInfo.kRevision. For example, a saved 13000 sets flag and 13812 doesn't. A
		// value of -1 is excluded.
		bool flag = this.gameVersion_changelist <= 13811 && this.gameVersion_changelist != -1;
		// The | operator binds tighter than &&, so this reads IsSteamDeck() &&
		// (isFirstTimeLaunchingApplication | flag). On any other machine the block is skipped
		// whatever the launch state.
		if (AppVersion.IsSteamDeck() && isFirstTimeLaunchingApplication | flag)
		{
			Debug.Log("Autoconfiguring steam deck settings");
			this.cloud_quality = 1;
			this.shadowDistance = 80;
			this.shadowCascades = 2;
			this.shadowResolution = 1;
			this.vegetationRenderDistance = 1;
			this.terrainRenderDistance = 3;
			this.vsyncCount = 0;
			this.terrainQuality = 0;
			this.modelQuality = 0;
		}
		// This check applies on every platform under the same first-launch-or-old-record
		// condition. SystemInfo.graphicsMemorySize (megabytes) must be strictly between 256 and
		// 3584. For example, 2048 sets textureQuality to 1, while 256 or 4096 leave it unchanged.
		if (isFirstTimeLaunchingApplication | flag && SystemInfo.graphicsMemorySize > 256 && SystemInfo.graphicsMemorySize < 3584)
		{
			Debug.Log(string.Format("Settings texture quality to {0}", 1));
			this.textureQuality = 1;
		}
	}

	/// <summary>
	/// Each checked field outside its accepted set or range is logged and reset to a fallback. The
	/// fallback doesn't always equal the field initializer: an invalid shadowCascades becomes 2
	/// although a new record starts at 4, and an invalid auto_climb becomes 0 though it starts at
	/// 1.
	/// </summary>
	public void validateAndCorrect()
	{
		if (this.vsyncCount != 0 && this.vsyncCount != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid vsync value (" + this.vsyncCount.ToString() + ")");
			this.vsyncCount = 0;
		}
		if (this.shadows < 0 || this.shadows > 2)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid shadows value (" + this.shadows.ToString() + ")");
			this.shadows = 2;
		}
		// Only 0, 2 and 4 are accepted; for example, 3 is reset to 2.
		if (this.shadowCascades != 0 && this.shadowCascades != 2 && this.shadowCascades != 4)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid shadowCascades value (" + this.shadowCascades.ToString() + ")");
			this.shadowCascades = 2;
		}
		if (this.shadowResolution < 0 || this.shadowResolution > 3)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid shadowResolution value (" + this.shadowResolution.ToString() + ")");
			this.shadowResolution = 2;
		}
		// Only the six listed distances pass; for example, 100 isn't listed and becomes 275.
		if (this.shadowDistance != 40 && this.shadowDistance != 80 && this.shadowDistance != 120 && this.shadowDistance != 150 && this.shadowDistance != 200 && this.shadowDistance != 275)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid shadowDistance value (" + this.shadowDistance.ToString() + ")");
			this.shadowDistance = 275;
		}
		if (this.textureQuality < 0 || this.textureQuality > 2)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid textureQuality value (" + this.textureQuality.ToString() + ")");
			this.textureQuality = 0;
		}
		if (this.softParticles != 0 && this.softParticles != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid softParticles value (" + this.softParticles.ToString() + ")");
			this.softParticles = 1;
		}
		// Only 1 and 3 are accepted; for example, 2 becomes 1.
		if (this.windowMode != 1 && this.windowMode != 3)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid windowMode value (" + this.windowMode.ToString() + ")");
			this.windowMode = 1;
		}
		// The upper bound comes from getMaxTerrainRenderDistance, which returns 4, the same value
		// used as the fallback.
		if (this.terrainRenderDistance < 0 || this.terrainRenderDistance > SettingsSaveData.getMaxTerrainRenderDistance())
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid terrainRenderDistance value (" + this.terrainRenderDistance.ToString() + ")");
			this.terrainRenderDistance = 4;
		}
		if (this.vegetationRenderDistance < 0 || this.vegetationRenderDistance > 5)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid vegetationRenderDistance value (" + this.vegetationRenderDistance.ToString() + ")");
			this.vegetationRenderDistance = 2;
		}
		// Only the seven listed distances pass; for example, 250 becomes 300.
		if (this.itemRenderDistance != 100 && this.itemRenderDistance != 200 && this.itemRenderDistance != 300 && this.itemRenderDistance != 400 && this.itemRenderDistance != 500 && this.itemRenderDistance != 750 && this.itemRenderDistance != 1000)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid itemRenderDistance value (" + this.itemRenderDistance.ToString() + ")");
			this.itemRenderDistance = 300;
		}
		// 0 is in the accepted set alongside the listed intervals; any other value, such as 600,
		// becomes 300.
		if (this.autoSaveInterval != 0 && this.autoSaveInterval != 60 && this.autoSaveInterval != 120 && this.autoSaveInterval != 300 && this.autoSaveInterval != 900 && this.autoSaveInterval != 1800 && this.autoSaveInterval != 3600)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid autoSaveInterval value (" + this.autoSaveInterval.ToString() + ")");
			this.autoSaveInterval = 300;
		}
		// Accepts 1 through 7 inclusive; 0 or 8 become 2.
		if (this.audioSpeakerMode < 1 || this.audioSpeakerMode > 7)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid audioSpeakerMode value (" + this.audioSpeakerMode.ToString() + ")");
			this.audioSpeakerMode = 2;
		}
		// A missing, empty or over-long name is regenerated. The 64-character trim keeps the
		// replacement within the same limit this check enforces.
		if (this.mp_name == null || this.mp_name.Length == 0 || this.mp_name.Length > 64)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid mp_name value (" + ((this.mp_name == null) ? "null" : this.mp_name) + ")");
			this.mp_name = SettingsSaveData.getDefaultPlayerName();
			this.mp_name = this.mp_name.Substring(0, Math.Min(this.mp_name.Length, 64));
		}
		// Volume checks accept 0 through 200 inclusive. Music falls back to DEFAULT_MUSIC_VOLUME
		// and the other volumes to 100.
		if (this.audio_master < 0 || this.audio_master > 200)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid audio_master value (" + this.audio_master.ToString() + ")");
			this.audio_master = 100;
		}
		if (this.audio_music < 0 || this.audio_music > 200)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid audio_music value (" + this.audio_music.ToString() + ")");
			this.audio_music = DEFAULT_MUSIC_VOLUME;
		}
		if (this.audio_sfx < 0 || this.audio_sfx > 200)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid audio_sfx value (" + this.audio_sfx.ToString() + ")");
			this.audio_sfx = 100;
		}
		if (this.audio_sfx_footstep < 0 || this.audio_sfx_footstep > 200)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid audio_sfx_footstep value (" + this.audio_sfx_footstep.ToString() + ")");
			this.audio_sfx_footstep = 100;
		}
		if (this.audio_ui < 0 || this.audio_ui > 200)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid audio_ui value (" + this.audio_ui.ToString() + ")");
			this.audio_ui = 100;
		}
		if (this.audio_voice < 0 || this.audio_voice > 200)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid audio_voice value (" + this.audio_voice.ToString() + ")");
			this.audio_voice = 100;
		}
		if (this.audio_tts < 0 || this.audio_tts > 200)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid audio_tts value (" + this.audio_tts.ToString() + ")");
			this.audio_tts = 100;
		}
		// Whether a size is valid is decided by ResourceDB.isResolutionValid. An invalid size is
		// replaced by the highest resolution, as in the constructor.
		if (!ResourceDB.isResolutionValid(this.resolution_width, this.resolution_height))
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid resolution value (" + this.resolution_width.ToString() + "x" + this.resolution_height.ToString() + ")");
			ResourceDB.getHighestResolution(out this.resolution_width, out this.resolution_height);
		}
		// The migration steps below compare the saved version before the stamp at the end makes
		// the record current, so later calls skip this block. The stamp must stay last, or the
		// migrations would compare the new version against itself.
		if (this.gameVersion_major != ResourceDB.resourceLinker.version_major || this.gameVersion_minor != ResourceDB.resourceLinker.version_minor || this.gameVersion_revision != ResourceDB.resourceLinker.version_revision || this.gameVersion_changelist != BuildInfo.kRevision)
		{
			Debug.Log(string.Concat(new string[]
			{
				"SettingsSaveData.validateAndCorrect: different game version(",
				this.gameVersion_major.ToString(),
				".",
				this.gameVersion_minor.ToString(),
				".",
				this.gameVersion_revision.ToString(),
				".",
				this.gameVersion_changelist.ToString(),
				"), setting new values."
			}));
			// A saved 0.2.0 or 0.2.1 record has world decor shattering turned on.
			if (this.gameVersion_major == 0 && this.gameVersion_minor == 2 && (this.gameVersion_revision == 0 || this.gameVersion_revision == 1))
			{
				this.world_decor_shattering = 1;
			}
			// Any 0.x record below 0.3 gets these four settings reset. The checks are independent,
			// so a 0.2.0 record also passes through the 0.2 step above and the 0.4 step below.
			if (this.gameVersion_major == 0 && this.gameVersion_minor < 3)
			{
				this.camera_movement_screenshake = 1;
				this.camera_movement_head_bob = 1;
				this.look_sense = 20;
				this.loader_auto_snap = 1;
			}
			if (this.gameVersion_major == 0 && this.gameVersion_minor < 4)
			{
				this.cloud_quality = 2;
			}
			// Only a record with changelist 0 and music volume exactly 10 moves to
			// DEFAULT_MUSIC_VOLUME (20); any other music volume is kept.
			if (this.gameVersion_changelist == 0 && 10 == this.audio_music)
			{
				this.audio_music = DEFAULT_MUSIC_VOLUME;
			}
			this.gameVersion_major = ResourceDB.resourceLinker.version_major;
			this.gameVersion_minor = ResourceDB.resourceLinker.version_minor;
			this.gameVersion_revision = ResourceDB.resourceLinker.version_revision;
			this.gameVersion_changelist = BuildInfo.kRevision;
		}
		// Checks from here on also cover values the migration above just wrote.
		if (this.terrain_block_shattering != 0 && this.terrain_block_shattering != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid terrain_block_shattering value (" + this.terrain_block_shattering.ToString() + ")");
			this.terrain_block_shattering = 1;
		}
		if (this.terrain_block_shattering_speed != 0 && this.terrain_block_shattering_speed != 1 && this.terrain_block_shattering_speed != 2)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid terrain_block_shattering_speed value (" + this.terrain_block_shattering_speed.ToString() + ")");
			this.terrain_block_shattering_speed = 0;
		}
		// Accepts the full 0 to 65535 port range; anything else becomes 3724.
		if (this.host_port < 0 || this.host_port > 65535)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid host_port value (" + this.host_port.ToString() + ")");
			this.host_port = 3724;
		}
		if (this.lpdbg != 0 && this.lpdbg != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid lpdbg value (" + this.lpdbg.ToString() + ")");
			this.lpdbg = 0;
		}
		if (this.verboseDesyncChecks != 0 && this.verboseDesyncChecks != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid verboseDesyncChecks value (" + this.verboseDesyncChecks.ToString() + ")");
			this.verboseDesyncChecks = 0;
		}
		if (this.vegetation_shadows != 0 && this.vegetation_shadows != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid vegetation_shadows value (" + this.vegetation_shadows.ToString() + ")");
			this.vegetation_shadows = 1;
		}
		// Accepts 1 through 10 hotkey bars; 0 or 11 become 3.
		if (this.enabledHotkeyBars < 1 || this.enabledHotkeyBars > 10)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid enabledHotkeyBars value (" + this.enabledHotkeyBars.ToString() + ")");
			this.enabledHotkeyBars = 3;
		}
		if (this.desyncDebugging != 0 && this.desyncDebugging != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid desyncDebugging value (" + this.desyncDebugging.ToString() + ")");
			this.desyncDebugging = 1;
		}
		// -1 is accepted alongside the listed rates; any other value, such as 90, becomes 60.
		if (this.frameCap != -1 && this.frameCap != 30 && this.frameCap != 60 && this.frameCap != 75 && this.frameCap != 100 && this.frameCap != 120 && this.frameCap != 144 && this.frameCap != 240)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid frameCap value (" + this.frameCap.ToString() + ")");
			this.frameCap = 60;
		}
		// GlobalStateManager.validateLanguageIdentifier decides which language identifiers are
		// accepted; a rejected one becomes "_base_en".
		if (!GlobalStateManager.validateLanguageIdentifier(this.language))
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid language value (" + this.language + ")");
			this.language = "_base_en";
		}
		if (this.world_decor_shattering != 0 && this.world_decor_shattering != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid world_decor_shattering value (" + this.world_decor_shattering.ToString() + ")");
			this.world_decor_shattering = 1;
		}
		if (this.auto_climb != 0 && this.auto_climb != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid auto_climb value (" + this.auto_climb.ToString() + ")");
			this.auto_climb = 0;
		}
		if (this.camera_movement_screenshake != 0 && this.camera_movement_screenshake != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid camera_movement_screenshake value (" + this.camera_movement_screenshake.ToString() + ")");
			this.camera_movement_screenshake = 1;
		}
		if (this.camera_movement_head_bob != 0 && this.camera_movement_head_bob != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid camera_movement_head_bob value (" + this.camera_movement_head_bob.ToString() + ")");
			this.camera_movement_head_bob = 1;
		}
		if (this.cloud_quality < 0 || this.cloud_quality > 4)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid cloud_quality value (" + this.cloud_quality.ToString() + ")");
			this.cloud_quality = 2;
		}
		if (this.hide_autosaves != 0 && this.hide_autosaves != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid hide_autosaves value (" + this.hide_autosaves.ToString() + ")");
			this.hide_autosaves = 0;
		}
		if (this.invert_mouse_x != 0 && this.invert_mouse_x != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid invert_mouse_x value (" + this.invert_mouse_x.ToString() + ")");
			this.invert_mouse_x = 0;
		}
		if (this.invert_mouse_y != 0 && this.invert_mouse_y != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid invert_mouse_y value (" + this.invert_mouse_y.ToString() + ")");
			this.invert_mouse_y = 0;
		}
		// Sensitivity accepts 1 through 100; 0 becomes 20, the same value the 0.3 migration
		// writes.
		if (this.look_sense < 1 || this.look_sense > 100)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid look_sense value (" + this.look_sense.ToString() + ")");
			this.look_sense = 20;
		}
		// The field of view accepts 75 through 140 inclusive; 70 or 150 become 90.
		if (this.horizontal_field_of_view < 75 || this.horizontal_field_of_view > 140)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid horizontal_field_of_view value (" + this.horizontal_field_of_view.ToString() + ")");
			this.horizontal_field_of_view = 90;
		}
		if (this.loader_auto_snap != 0 && this.loader_auto_snap != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid loader_auto_snap value (" + this.loader_auto_snap.ToString() + ")");
			this.loader_auto_snap = 1;
		}
		// Only steps of 25 from 75 to 200 pass; for example, 110 becomes 100.
		if (this.uiScale != 75 && this.uiScale != 100 && this.uiScale != 125 && this.uiScale != 150 && this.uiScale != 175 && this.uiScale != 200)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid uiScale value (" + this.uiScale.ToString() + ")");
			this.uiScale = 100;
		}
		if (this.enableCopyPastSettingsWithoutTablet != 0 && this.enableCopyPastSettingsWithoutTablet != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid enableCopyPastSettingsWithoutTablet value (" + this.enableCopyPastSettingsWithoutTablet.ToString() + ")");
			this.enableCopyPastSettingsWithoutTablet = 0;
		}
		if (this.enableChat != 0 && this.enableChat != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid enableChat value (" + this.enableChat.ToString() + ")");
			this.enableChat = 1;
		}
		// Model and terrain quality accept only 0 or 1 and fall back to 1.
		if (this.modelQuality < 0 || this.modelQuality > 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid modelQuality value (" + this.modelQuality.ToString() + ")");
			this.modelQuality = 1;
		}
		if (this.terrainQuality < 0 || this.terrainQuality > 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid terrainQuality value (" + this.terrainQuality.ToString() + ")");
			this.terrainQuality = 1;
		}
		if (this.enable_tts != 0 && this.enable_tts != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid enable_tts value (" + this.enable_tts.ToString() + ")");
			this.enable_tts = 0;
		}
		// The index must fall within Microphone.devices. With an empty device list every value
		// fails, so stt_device ends at 0 even though no device exists.
		if (this.stt_device < 0 || this.stt_device >= Microphone.devices.Length)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid stt_device value (" + this.stt_device.ToString() + ")");
			this.stt_device = 0;
		}
		if (this.enable_stt != 0 && this.enable_stt != 1)
		{
			Debug.Log("SettingsSaveData.validateAndCorrect: invalid enable_stt value (" + this.enable_stt.ToString() + ")");
			this.enable_stt = 0;
		}
	}
}
