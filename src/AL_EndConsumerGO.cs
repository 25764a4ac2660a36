/*
 * Mirrors one native end-consumer entity in the scene. Each native polling tick copies the
 * entity's state into a cached struct. In play mode, selecting the object draws its input origin
 * and input target cells as gizmos.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class AL_EndConsumerGO : AL_ObjectGO, IHasScreenPanelManager, IHasNativePollingUpdate
{
	// DLL IMPORTS //

	[DllImport("FoundryNative", EntryPoint = "alEndConsumer_queryPollingData")]
	public static extern IOBool alEndConsumer_queryPollingData(ulong entityId, ref AL_EndConsumerPollingUpdateData data);

	// FIELDS //
	public ScreenPanelManager _screenPanelManager;

	/// <summary>
	/// Holds the latest state for this entity, filled in place by the native query on each poll.
	/// </summary>
	private AL_EndConsumerPollingUpdateData queryData;

	// PROPERTIES //

	public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

	// METHODS //

	public void nativePollingUpdate()
	{
		alEndConsumer_queryPollingData(relatedEntityId, ref queryData);
	}

	public override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		// Gizmos need a live native entity and its template; outside play mode, or with entity id
		// 0, only the base gizmos are drawn.
		if (!Application.isPlaying || relatedEntityId == 0L || template == null)
		{
			return;
		}
		Gizmos.color = Color.blue;
		// Offsets resolve to integer cell corners, so adding half a unit centres each unit cube on
		// its cell. Blue marks the input origin and red the input target.
		Gizmos.DrawCube(BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_endConsumer_localOffset_inputOrigin, buildOrientation, base.transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
		Gizmos.color = Color.red;
		Gizmos.DrawCube(BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_endConsumer_localOffset_inputTarget, buildOrientation, base.transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
	}
}
