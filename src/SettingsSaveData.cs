/*
 * Declares the MessagePack-serialized settings record. With integer Key attributes, MessagePack
 * stores members by key position, so a field's key must not be changed or reused once records are
 * saved. The field initializers give the defaults a new record starts from.
 */
using MessagePack;
using UnityEngine;

[MessagePackObject(false)]
public partial class SettingsSaveData
{
	/// <summary>
	/// A new record runs the constructor, which supplies the generated name, highest resolution and
	/// current version stamp. Language, player name, version fields and hide_autosaves are then
	/// copied over. Every other setting, resolution included, returns to its default.
	/// </summary>
	public SettingsSaveData getResetToDefaultSettings()
	{
		return new SettingsSaveData
		{
			language = this.language,
			mp_name = this.mp_name,
			gameVersion_major = this.gameVersion_major,
			gameVersion_minor = this.gameVersion_minor,
			gameVersion_revision = this.gameVersion_revision,
			gameVersion_changelist = this.gameVersion_changelist,
			hide_autosaves = this.hide_autosaves
		};
	}

	/// <summary>
	/// Upper bound for terrainRenderDistance in validateAndCorrect; the field's default of 4 equals
	/// it.
	/// </summary>
	public static int getMaxTerrainRenderDistance()
	{
		return 4;
	}

	/// <summary>
	/// Shared by the audio_music initializer, its validation fallback and the version migration, so
	/// changing it moves all three.
	/// </summary>
	private const int DEFAULT_MUSIC_VOLUME = 20;

	[Key(0)]
	public int vsyncCount;

	[Key(1)]
	public int shadows = 2;

	/// <summary>
	/// Starts at 4, though validateAndCorrect resets an invalid value to 2.
	/// </summary>
	[Key(2)]
	public int shadowCascades = 4;

	[Key(3)]
	public int shadowResolution = 2;

	[Key(4)]
	public int shadowDistance = 275;

	[Key(5)]
	public int textureQuality;

	[Key(6)]
	public int softParticles = 1;

	[Key(7)]
	public int windowMode = 1;

	[Key(8)]
	public int terrainRenderDistance = 4;

	[Key(9)]
	public int vegetationRenderDistance = 2;

	[Key(10)]
	public int itemRenderDistance = 300;

	[Key(11)]
	public int autoSaveInterval = 300;

	[Key(12)]
	public int audioSpeakerMode = 2;

	[Key(13)]
	public string mp_name = "";

	[Key(14)]
	public int audio_master = 100;

	[Key(15)]
	public int audio_music = DEFAULT_MUSIC_VOLUME;

	[Key(16)]
	public int audio_sfx = 100;

	[Key(17)]
	public int audio_ui = 100;

	/// <summary>
	/// Replaced by the constructor with ResourceDB's highest resolution.
	/// </summary>
	[Key(18)]
	public int resolution_width = 1024;

	[Key(19)]
	public int resolution_height = 768;

	[Key(20)]
	public int gameVersion_major;

	[Key(21)]
	public int gameVersion_minor;

	[Key(22)]
	public int gameVersion_revision;

	[Key(23)]
	public int terrain_block_shattering = 1;

	[Key(24)]
	public int terrain_block_shattering_speed;

	[Key(25)]
	public int host_port = 3724;

	[Key(26)]
	public int lpdbg;

	[Key(27)]
	public int verboseDesyncChecks;

	[Key(28)]
	public int vegetation_shadows = 1;

	[Key(29)]
	public int enabledHotkeyBars = 3;

	[Key(30)]
	public int desyncDebugging = 1;

	[Key(31)]
	public int frameCap = 60;

	[Key(32)]
	public string language = "_base_en";

	[Key(33)]
	public int world_decor_shattering = 1;

	[Key(34)]
	public int auto_climb = 1;

	[Key(35)]
	public int camera_movement_screenshake = 1;

	[Key(36)]
	public int camera_movement_head_bob = 1;

	[Key(37)]
	public int hide_autosaves;

	[Key(38)]
	public int invert_mouse_x;

	[Key(39)]
	public int invert_mouse_y;

	[Key(40)]
	public int look_sense = 20;

	[Key(41)]
	public int loader_auto_snap = 1;

	[Key(42)]
	public int cloud_quality = 2;

	[Key(43)]
	public int uiScale = 100;

	[Key(44)]
	public int horizontal_field_of_view = 90;

	[Key(45)]
	public int gameVersion_changelist;

	[Key(46)]
	public int enableCopyPastSettingsWithoutTablet;

	[Key(47)]
	public int audio_voice = 100;

	[Key(48)]
	public int enableChat = 1;

	[Key(49)]
	public int modelQuality = 1;

	[Key(50)]
	public int terrainQuality = 1;

	[Key(51)]
	public int audio_tts = 100;

	[Key(52)]
	public int enable_tts;

	[Key(53)]
	public int stt_device;

	[Key(54)]
	public int enable_stt;

	[Key(55)]
	public int audio_sfx_footstep = 100;
}
