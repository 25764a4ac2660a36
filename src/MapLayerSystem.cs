/*
 * Owns the map layers and each character's on or off choice for them. OnAddedToWorld registers the
 * built-in layers, and initMap passes them to MapFrame between the pre-init and post-init events.
 * When the game finishes loading, the local client's stored states, or each layer's default, are
 * applied. Toggles travel as lockstep events and are recorded per username hash, so every peer
 * builds the same table. Saving and loading copy that table into and out of versioned SaveData.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using MessagePack;
using UnityEngine;

public sealed class MapLayerSystem : SystemManager.System
{
	[MessagePackObject(false)]
	public class SaveData
	{
		/// <summary>
		/// On load, save data with any other version is ignored and the current table is left
		/// unchanged.
		/// </summary>
		public const int SAVE_DATA_VERSION = 2;

		[Key(0)]
		public int saveDataVersion = SAVE_DATA_VERSION;

		[Key(1)]
		public Dictionary<ulong, Dictionary<HashId, bool>> savedLayerStatesPerCharacter;
	}

	public Dictionary<HashId, MapLayer> mapLayers = new Dictionary<HashId, MapLayer>();
	/// <summary>
	/// The outer key is a username hash. The inner map holds only layers that were explicitly
	/// toggled; any other layer falls back to its enabledByDefault.
	/// </summary>
	public Dictionary<ulong, Dictionary<HashId, bool>> layerStatesPerCharacter = new Dictionary<ulong, Dictionary<HashId, bool>>();

	public override void OnAddedToWorld()
	{
		registerLayer(new MapLayer_ShaderConstant(
			(HashId)"grid"
			, PoMgr._po("MAP_LAYER_GRID", "Grid")
			, "_MapTile_EnableGrid"
		));
		registerLayer(new MapLayer_ScannableResource(
			(HashId)"ore_patches"
			, ScannableRegistrationSystem.RESOURCE_TYPE_ORE_PATCH
			, PoMgr._po("MAP_LAYER_ORE_PATCHES", "Ore Patches")
			, AssetManager.Resources.Load<MapOreMarker>("UI/Map/MapResourceMarker")
		));
		registerLayer(new MapLayer_ScannableResource(
			(HashId)"reservoirs"
			, ScannableRegistrationSystem.RESOURCE_TYPE_RESERVOIR
			, PoMgr._po("MAP_LAYER_RESERVOIRS", "Reservoirs")
			, AssetManager.Resources.Load<MapOreMarker>("UI/Map/MapResourceMarker")
		));
		registerLayer(new MapLayer_ScannableResource(
			(HashId)"ore_veins"
			, ScannableRegistrationSystem.RESOURCE_TYPE_ORE_VEIN
			, PoMgr._po("MAP_LAYER_ORE_VEINS", "Ore Veins")
			, AssetManager.Resources.Load<MapOreMarker>("UI/Map/MapResourceMarkerOreVein")
		));
		registerLayer(new MapLayer_ShaderConstant(
			(HashId)"unscanned_areas"
			, PoMgr._po("MAP_LAYER_UNSCANNED_AREAS", "Unscanned Areas")
			, "_MapTile_EnableScannedAreas"
		));
		registerLayer(new MapLayer_UnknownResources(
			(HashId)"unknown_resources"
			, PoMgr._po("MAP_LAYER_UNKNOWN_RESOURCES", "Unknown Resources")
			, "_MapTile_EnableUnknownResources"
			, AssetManager.Resources.Load<MapOreMarker>("UI/Map/MapUnknownResourceMarker")
		));
	}

	public void registerLayer(MapLayer layer)
	{
		// Uses indexer assignment, so registering a second layer with the same id replaces the
		// first.
		mapLayers[layer.id] = layer;
	}

	public void initMap()
	{
		World.Events.Trigger(new OnMapPreInit());

		MapFrame.Init(mapLayers);

		World.Events.Trigger(new OnMapPostInit());
	}

	[EventHandler]
	void handle(OnGameLoadCompleted evt)
	{
		// Only the local client's states are applied here; other characters' entries are kept so
		// they can be saved.
		if (layerStatesPerCharacter.TryGetValue(GameRoot.getClientUsernameHash(), out var layerStates))
		{
			foreach (KeyValuePair<HashId, MapLayer> pair in mapLayers)
			{
				if (layerStates.TryGetValue(pair.Key, out bool isEnabled))
				{
					MapFrame.toggleLayer(pair.Key, isEnabled, false);
				}
				else
				{
					MapFrame.toggleLayer(pair.Key, pair.Value.enabledByDefault, false);
				}
			}
		}
		else
		{
			foreach (KeyValuePair<HashId, MapLayer> pair in mapLayers)
			{
				MapFrame.toggleLayer(pair.Key, pair.Value.enabledByDefault, false);
			}
		}
	}

	public void serializeLayerToggle(HashId layerId, bool isEnabled)
	{
		GameRoot.addLockstepEvent(new SetMapLayerLockstepEvent {
			userName = GameRoot.getClientUsernameHash(),
			layerId = layerId,
			isEnabled = isEnabled,
		});
	}

	[EventHandler]
	void handle(OnSaveGame evt)
	{
		// Deep copy: the constructor copies the outer dictionary, and the loop then gives each
		// character its own copy of the inner dictionary, so later toggles do not change the saved
		// data.
		Dictionary<ulong, Dictionary<HashId, bool>> copy = new Dictionary<ulong, Dictionary<HashId, bool>>(layerStatesPerCharacter);
		foreach (KeyValuePair<ulong, Dictionary<HashId, bool>> pair in layerStatesPerCharacter)
		{
			copy[pair.Key] = new Dictionary<HashId, bool>(pair.Value);
		}

		evt.save.mapLayerSystemSaveData = new SaveData {
			savedLayerStatesPerCharacter = copy,
		};
	}

	[EventHandler]
	void handle(OnLoadGame evt)
	{
		SaveData saveData = evt.save.mapLayerSystemSaveData;
		if (saveData == null)
			return;

		if (saveData.saveDataVersion != SaveData.SAVE_DATA_VERSION)
			return;

		// Entries are merged into the existing table rather than replacing it, so characters
		// missing from the save keep their current states.
		foreach (KeyValuePair<ulong, Dictionary<HashId, bool>> pair in saveData.savedLayerStatesPerCharacter)
		{
			layerStatesPerCharacter[pair.Key] = new Dictionary<HashId, bool>(pair.Value);
		}
	}

	public void processSetMapLayerLockstepEvent(SetMapLayerLockstepEvent evt)
	{
		// Creates a user's inner dictionary on that user's first toggle.
		if (!layerStatesPerCharacter.TryGetValue(evt.userName, out var layerStates))
		{
			layerStates = new Dictionary<HashId, bool>();
			layerStatesPerCharacter[evt.userName] = layerStates;
		}

		layerStates[evt.layerId] = evt.isEnabled;
	}
}
