/*
 * Connects the scene object for a modular fluid tank's base to its native entity. It exposes its
 * screen-panel and modular-base managers through interface properties and sets the default visual
 * state machine during init. On each polling update it has the native side copy the entity's
 * current state into a private struct that persists between polls.
 */
using System.Runtime.InteropServices;
using UnityEngine;


public class ModularFluidTankBaseGO : BuildableObjectGO, IHasScreenPanelManager, IHasModularEntityBaseManager, IHasNativePollingUpdate
{
	public ScreenPanelManager _screenPanelManager;
	public ModularEntityBaseManager _modularEntityBaseManager;
	
	public ScreenPanelManager ScreenPanelManager  => _screenPanelManager;
	public ModularEntityBaseManager ModularEntityBaseManager  => _modularEntityBaseManager;

	// Private vars
	private ModularFluidTankPollingUpdateData queryData;

	/// <summary>
	/// The native function writes the entity's state into the struct passed by ref, so queryData
	/// keeps the last polled values until the next call.
	/// </summary>
	[DllImport("FoundryNative", EntryPoint = "modularFluidTankEntity_queryPollingData")]
	public static extern IOBool modularFluidTankEntity_queryPollingData(ulong entityId, ref ModularFluidTankPollingUpdateData data);



	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

		// This runs after base.init, so the default state is set only once the base class has
		// finished its own setup.
		VisualSMHelpers.SetDefaultSMIState(this);
	}


	public override VisualSM setupVisualSM(GameObject prefab)
    {
		return VisualSMHelpers.CreateDefaultSM(prefab, true);
	}

	/// <summary>
	/// Each call overwrites queryData in place with a fresh copy for relatedEntityId.
	/// </summary>
	public void nativePollingUpdate()
	{
		modularFluidTankEntity_queryPollingData(relatedEntityId, ref queryData);
	}
}
