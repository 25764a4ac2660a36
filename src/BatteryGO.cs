/*
 * A battery view exposing a screen panel. It starts in the default visual state and builds its
 * visual state machine with the default helper.
 */
using System.Runtime.InteropServices;
using CubeInterOp;
using UnityEngine;

public class BatteryGO : BuildableObjectGO, IHasScreenPanelManager
{
	public ScreenPanelManager _screenPanelManager;

	[DllImport("FoundryNative")]
	public static extern IOBool batteryEntity_queryPollingData(ulong entityId, ref BatteryPollingUpdateData data);

	public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, UnityEngine.Color color)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, color);
		VisualSMHelpers.SetDefaultSMIState(this);
	}

	public override VisualSM setupVisualSM(GameObject prefab)
	{
		// The false argument is passed as is to the default state machine builder.
		return VisualSMHelpers.CreateDefaultSM(prefab, false);
	}
}
