/*
 * MapLayer is the base for a map overlay that can be toggled and is keyed by a HashId; subclasses
 * override the enable, disable and tile show, hide and refresh hooks. SetMapLayerLockstepEvent
 * carries one user's layer toggle through lockstep and hands it to MapLayerSystem when processed.
 */
using RENMETIX;
using MessagePack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapLayer
{
	public HashId id;
	public string name;
	public bool isEnabled;
	public bool enabledByDefault = true;
	public int lastZoomMultiplier = 1;

	public MapLayer(HashId id, string name)
	{
		this.id = id;
		this.name = name;
	}

	public virtual void OnEnable()
	{
		isEnabled = true;
	}

	public virtual void OnDisable()
	{
		isEnabled = false;
	}

	public virtual void onShowTile(MapTile tile) {}

	public virtual void onHideTile(MapTile tile) {}

	public virtual void onRefreshTile(MapTile tile) {}

	/// <summary>
	/// Notifies subclasses only on an actual change. The value starts at 1, so a first call with 1
	/// triggers nothing.
	/// </summary>
	public void setZoomMultiplier(int multiplier) {
		if (multiplier != lastZoomMultiplier) {
			lastZoomMultiplier = multiplier;
			onZoomMultiplierChanged(multiplier);
		}
	}

	public virtual void onZoomMultiplierChanged(int multiplier) { }
}

[MessagePackObject(false)]
public class SetMapLayerLockstepEvent : GameRoot.LockstepEvent
{
	/// <summary>
	/// A hash of the client username, as filled in by MapLayerSystem.serializeLayerToggle.
	/// </summary>
	[Key(0)] public ulong userName;
	[Key(1)] public HashId layerId;
	[Key(2)] public bool  isEnabled;

	public override void processEvent()
	{
		GameRoot.World.Systems.Get<MapLayerSystem>().processSetMapLayerLockstepEvent(this);
	}
}
