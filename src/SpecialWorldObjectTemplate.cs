/*
 * Describes a special world object that spawns at a set distance range, with a per-chunk chance,
 * in chosen biomes or in every biome. onLoad turns the chance string into a fixed-point value with
 * toFPM. onLoadPostprocess then resolves the buildable identifier and biome identifiers through
 * ItemTemplateManager into the hidden botId and biomeIds fields. Lookups that fail are logged, and
 * the affected ids stay at zero.
 */
using System;
using UnityEngine;
using RENMETIX;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewSpecialWorldObject", menuName = "FOUNDRY/SpecialWorldObject")]
public class SpecialWorldObjectTemplate : FoundryTemplate {
	public const string idHash_prefix = "swo_";
	public string name;
	public uint minSpawnRangeInMeter;
	public uint maxSpawnRangeInMeter;
	[DoNotLocalize]
	public string bot_identifier = "";
	[DoNotLocalize]
	public string[] biomesToSpawnIn_identifier;
	[DoNotLocalize]
	public string spawnChancePerChunkInPercent_str = "";
	public bool canSpawnOnLand = true;
	public bool canSpawnInWater = true;
	public bool canSpawnInEveryBiome = true;
	[HideInInspector]
	public UInt64 botId = 0;
	[HideInInspector]
	public UInt64[] biomeIds = null;
	[HideInInspector]
	public Int64 spawnChancePerChunkInPercent_fpm;

	public void onLoad() {
		spawnChancePerChunkInPercent_fpm = this.spawnChancePerChunkInPercent_str.toFPM();
	}
	
	public void onLoadPostprocess() {
		BuildableObjectTemplate botTemplate = ItemTemplateManager.getBuildableObjectTemplate(this.bot_identifier);
		// If the lookup fails, botId keeps its prior value, which is 0 unless something set it
		// earlier.
		if(botTemplate != null) {botId = botTemplate.id;}
		else {Debug.LogError(typeof(SpecialWorldObjectTemplate).Name + " " + this.identifier +  ": BuildableObjectTemplate not found: " + this.bot_identifier);}
		if(canSpawnInEveryBiome) {
			Dictionary<UInt64, BiomeTemplate> allBiomes = ItemTemplateManager.getAllBiomeTemplates();
			biomeIds = new UInt64[allBiomes.Count];
			// Keys are copied in the dictionary's enumeration order, so biomeIds holds one entry
			// for each loaded biome.
			UInt32 i = 0;
			foreach (var kvp in allBiomes) {
				biomeIds[i] = kvp.Key;
				i++;
			}
		} else {
			// A null or empty list only logs an error, and biomeIds stays null.
			if(this.biomesToSpawnIn_identifier != null && this.biomesToSpawnIn_identifier.Length > 0) {
				biomeIds = new UInt64[this.biomesToSpawnIn_identifier.Length];
				for(int i = 0; i < this.biomesToSpawnIn_identifier.Length; i++){
					BiomeTemplate biomeTemplate = ItemTemplateManager.getBiomeTemplateById(this.biomesToSpawnIn_identifier[i]);
					// An unknown identifier leaves its slot at 0, so the array keeps its full
					// length but can contain zero ids.
					if(biomeTemplate != null) {biomeIds[i] = biomeTemplate.id;}
					else {Debug.LogError(typeof(SpecialWorldObjectTemplate).Name + " " + this.identifier +  ": BiomeTemplate not found: " + this.biomesToSpawnIn_identifier[i]);}
				}
			} else {
				Debug.LogError(typeof(SpecialWorldObjectTemplate).Name + " " + this.identifier +  ": No Biome Templates set");
			}
		}
	}

	#region static and helper
	public static UInt64 generateStringHash(string identifier){
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
	/// <summary>
	/// True when the explicit biome list, not the every-biome shortcut, decides where the object
	/// spawns.
	/// </summary>
	private bool _isSpawnInCertainBiomes()
	{
		return !this.canSpawnInEveryBiome;
	}
	#endregion
}
