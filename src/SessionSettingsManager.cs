/*
 * Builds the table of session setting values from templates and a savegame, then hands it to
 * native code and the template manager. Init must run first: it replaces the singleton, fills in
 * defaults, lets saved values overwrite them, registers every resulting pair with the native
 * library and finally calls applySessionSettings. The getters read that same dictionary, so they
 * depend on Init having run.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class SessionSettingsManager
{
	/// <summary>
	/// Null until Init runs; each Init call swaps in a fresh instance, discarding earlier values.
	/// </summary>
	public static SessionSettingsManager singleton;

	/// <summary>
	/// The values of an on/off session setting such as creative mode, stored as 0 and 1.
	/// </summary>
	public enum EditMode
	{
		Disabled,
		Enabled
	}

	/// <summary>
	/// Maps a setting id to its value; resource settings are keyed by the derived frequency and
	/// richness hashes rather than by the resource id itself.
	/// </summary>
	public Dictionary<ulong, long> dict_sessionSettings = new Dictionary<ulong, long>();
	public static void Init(CubeSavegame savegame)
	{
		singleton = new SessionSettingsManager();
		var allTerrainTemplates = ItemTemplateManager.getAllTerrainTemplates();
		var allOreTemplates = ItemTemplateManager.getOreVeinTemplateDictionary();
		var allReservoirTemplates = ItemTemplateManager.getAllReservoirTemplates();

		var allSessionSettingsTemplates = ItemTemplateManager.getAllSessionSettingsTemplates();
		// Resource-type templates expand into two entries per resource, each defaulting to 100;
		// the ContainsKey checks keep Add from throwing when two templates of the same type cover
		// the same resources.
		foreach (var template in allSessionSettingsTemplates.Values) {
			if (template.type == SessionSettingsTemplate.SessionSettingsType.OrePatches) {
				foreach (var item in allTerrainTemplates) {
					if (item.Value.flags.HasFlagNonAlloc(TerrainBlockType.TerrainTypeFlags.Ore)) {
						if (!singleton.dict_sessionSettings.ContainsKey(getIdForResourceFrequency(item.Value.id))) {
							singleton.dict_sessionSettings.Add(getIdForResourceFrequency(item.Value.id), 100);
						}
						if (!singleton.dict_sessionSettings.ContainsKey(getIdForResourceRichness(item.Value.id))) {
							singleton.dict_sessionSettings.Add(getIdForResourceRichness(item.Value.id), 100);
						}
					}
				}
			} else if (template.type == SessionSettingsTemplate.SessionSettingsType.OreVeins) {
				foreach (var item in allOreTemplates) {
					if (!singleton.dict_sessionSettings.ContainsKey(getIdForResourceFrequency(item.Value.id))) {
						singleton.dict_sessionSettings.Add(getIdForResourceFrequency(item.Value.id), 100);
					}
					if (!singleton.dict_sessionSettings.ContainsKey(getIdForResourceRichness(item.Value.id))) {
						singleton.dict_sessionSettings.Add(getIdForResourceRichness(item.Value.id), 100);
					}
				}
			} else if (template.type == SessionSettingsTemplate.SessionSettingsType.Reservoirs) {
				foreach (var item in allReservoirTemplates) {
					if (!singleton.dict_sessionSettings.ContainsKey(getIdForResourceFrequency(item.Value.id))) {
						singleton.dict_sessionSettings.Add(getIdForResourceFrequency(item.Value.id), 100);
					}
					if (!singleton.dict_sessionSettings.ContainsKey(getIdForResourceRichness(item.Value.id))) {
						singleton.dict_sessionSettings.Add(getIdForResourceRichness(item.Value.id), 100);
					}
				}
			} else {
				if (!singleton.dict_sessionSettings.ContainsKey(template.id)) {
					singleton.dict_sessionSettings.Add(template.id, template.getDefaultValue_long());
				}
			}
		}

		// Saved values overwrite defaults and may also add keys that no template produced, so the
		// dictionary can end up larger than the set of defaults.
		foreach (var kvp in savegame.sessionSettings) {
			singleton.dict_sessionSettings[kvp.Key] = kvp.Value;
		}

		// Registration runs after the merge so native code receives the final values rather than
		// the defaults.
		foreach (var kvp in singleton.dict_sessionSettings) {
			registerNativeCB_sessionSettingOption(kvp.Key, kvp.Value);
		}

		ItemTemplateManager.applySessionSettings();
	}

	public static Dictionary<ulong, long> getSessionSettings()
	{
		return singleton.dict_sessionSettings;
	}

	public static long getSessionSettingForId(ulong id)
	{
		if (singleton.dict_sessionSettings.TryGetValue(id, out var val)) {
			return val;
		}

		// A missing id logs a warning and yields 0 rather than throwing.
		Debug.LogWarning("getSessionSettingForId called for " + id + ", but value doesn't exist.");
		return 0;
	}

	public static ulong getIdForResourceFrequency(ulong id)
	{
		// The id is formatted as a decimal string before hashing, so resource id 42 becomes the
		// hash of "42_frequency".
		return GameRoot.generateStringHash64(id + "_frequency");
	}

	public static ulong getIdForResourceRichness(ulong id)
	{
		return GameRoot.generateStringHash64(id + "_richness");
	}

	[DllImport("FoundryNative", EntryPoint = "registerNativeCB_sessionSettingOption")]
	private static extern void registerNativeCB_sessionSettingOption(ulong id, long value);
}
