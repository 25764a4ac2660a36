/*
 * Shows a native assembly-line start entity in Unity. In renderMode 1, init adds three arrow
 * sprites; every mode then gets the default visual state. Each nativePollingUpdate copies the
 * entity's native state into queryData by reference. Only when that query returns true does it
 * call machineUpdates, which does nothing here so subclasses can override it. When the object is
 * selected, gizmos mark the output origin cell in blue and the output target cell in red.
 */
using System.Runtime.InteropServices;
using CubeInterOp;
using UnityEngine;

public class AL_StartGO : AL_ObjectGO, IHasNativePollingUpdate, IHasScreenPanelManager, IHasConveyorConnectionManager
{
	public ScreenPanelManager _screenPanelManager;

	public ConveyorConnectionManager _conveyorConnectionManager;

	/// <summary>
	/// Filled by reference on each successful poll and kept between polls so machineUpdates
	/// overrides can read the latest values.
	/// </summary>
	protected AL_StartPollingUpdateData queryData;

	[DllImport("FoundryNative")]
	public static extern IOBool alStartEntity_queryPollingData(ulong entityId, ref AL_StartPollingUpdateData data);

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, UnityEngine.Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
		if (renderMode == 1)
		{
			// One large arrow sits at the centre and smaller ones sit 3 units either way along
			// local z; the negative z scales mirror the first two along z, while the third is
			// unmirrored.
			Transform obj = UnityEngine.Object.Instantiate(ResourceDB.sprite_arrow_xPos, base.transform, true).transform;
			obj.localPosition = new Vector3(0f, 1f, 0f);
			obj.localScale = new Vector3(3f, 3f, -3f);
			Transform obj2 = UnityEngine.Object.Instantiate(ResourceDB.sprite_arrow_xPos, base.transform, true).transform;
			obj2.localPosition = new Vector3(0f, 1f, -3f);
			obj2.localRotation = Quaternion.Euler(0f, 0f, 0f);
			obj2.localScale = new Vector3(1f, 1f, -1f);
			Transform obj3 = UnityEngine.Object.Instantiate(ResourceDB.sprite_arrow_xPos, base.transform, true).transform;
			obj3.localPosition = new Vector3(0f, 1f, 3f);
			obj3.localRotation = Quaternion.Euler(0f, 0f, 0f);
			obj3.localScale = new Vector3(1f, 1f, 1f);
		}
		VisualSMHelpers.SetDefaultSMIState(this);
	}

	public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

	public ConveyorConnectionManager ConveyorConnectionManager => _conveyorConnectionManager;

	public void nativePollingUpdate()
	{
		// A false result skips machineUpdates, so visuals keep their previous state for this poll.
		if (alStartEntity_queryPollingData(relatedEntityId, ref queryData) == IOBool.iofalse)
		{
			return;
		}
		machineUpdates();
	}

	protected virtual void machineUpdates()
	{
	}

	public override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		// Drawn only in play mode, for a bound entity and a loaded template; adding 0.5 on each
		// axis centres the unit cube so it spans from the returned position to one unit beyond it.
		if (Application.isPlaying && relatedEntityId != 0 && template != null)
		{
			Gizmos.color = UnityEngine.Color.blue;
			Gizmos.DrawCube((Vector3)BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_start_localOffset_outputOrigin, buildOrientation, base.transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
			Gizmos.color = UnityEngine.Color.red;
			Gizmos.DrawCube((Vector3)BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_start_localOffset_outputTarget, buildOrientation, base.transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
		}
	}
}
