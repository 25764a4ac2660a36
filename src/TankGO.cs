/*
 * Tank buildable object that exposes its screen panel and fluid box managers. It also declares the
 * native query that fills TankPollingUpdateData for an entity.
 */
using System.Runtime.InteropServices;
using UnityEngine;


public class TankGO : BuildableObjectGO, IHasScreenPanelManager, IHasFluidBoxManager {
	public ScreenPanelManager _screenPanelManager;
	public FluidBoxManager _fluidBoxManager;

	[DllImport("FoundryNative", EntryPoint = "tankEntity_queryPollingData")]
	public static extern IOBool tankEntity_queryPollingData(ulong entityId, ref TankPollingUpdateData data);

	public ScreenPanelManager ScreenPanelManager {
		get => _screenPanelManager;
	}

	public FluidBoxManager FluidBoxManager {
		get => _fluidBoxManager;
	}

} //End of class TankGO
