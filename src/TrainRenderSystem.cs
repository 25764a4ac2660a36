/*
 * Tracks spawned train vehicles by id and spawns, despawns or updates them from generic poll
 * events. vehicleVisibilityEventCB creates a TrainVehicleGO from a template or destroys a tracked
 * one. vehicleCouplingStateRefreshEventCB looks a vehicle up through getTrainVehicleById and
 * recolors its two couplings.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrainRenderSystem
{
	Dictionary<ulong, TrainVehicleGO> dict_trainVehicles = new();

	public static TrainRenderSystem singleton;

	public static void Init()
	{
		singleton = new();
	}

	public static void Destroy()
	{
		singleton = null;
	}

	public void vehicleVisibilityEventCB(PollEventData_GenericEvent evt)
	{
		// Only bit 0 of data01 decides the branch: 3 spawns and 2 despawns. data02 carries the
		// vehicle id and data03 the template id.
		if ((evt.data01 & 1) == 1) //visible = true -> spawn
		{
			var trainVehicleTemplate = ItemTemplateManager.getTrainVehicleTemplate(evt.data03);
			if (trainVehicleTemplate == null) {
				Debug.LogWarning("TrainRenderSystem.vehicleVisibilityEventCB: vehicleTemplate is null! " + evt.data03);
				return;
			}

			var tvgo = new TrainVehicleGO();
			tvgo.init(evt.data02, trainVehicleTemplate);

			// Dictionary.Add throws if a vehicle with this id is already tracked.
			dict_trainVehicles.Add(tvgo.id, tvgo);
			Debug.Log("spawned vehicle (" + tvgo.id + ")!");
		} else //visibility = false -> despawn
		{
			if (!dict_trainVehicles.TryGetValue(evt.data02, out TrainVehicleGO vehicleGO)) {
				Debug.LogWarning("TrainRenderSystem.vehicleVisibilityEventCB: couldn't find vehicle " + evt.data02);
				return;
			}

			dict_trainVehicles.Remove(vehicleGO.id);
			vehicleGO.destroy();
		}
	}

	public void vehicleCouplingStateRefreshEventCB(PollEventData_GenericEvent evt) {
		var vehicle = getTrainVehicleById(evt.data01);
		if (vehicle == null) {
			Debug.LogWarning("vehicleCouplingStateRefreshEventCB: could not get vehicle with id " + evt.data01);
			return;
		}
		// data02 and data03 equal to 1 mean coupling 0 and coupling 1 are coupled; any other value
		// shows them uncoupled.
		vehicle.couplingsGO[0].setCouplingState(evt.data02 == 1);
		vehicle.couplingsGO[1].setCouplingState(evt.data03 == 1);
	}

	public void visibilityEventCB(ulong trainId, bool visilityState)
	{

	}

	/// <summary>
	/// Needs Init to have run; returns null for untracked ids.
	/// </summary>
	public static TrainVehicleGO getTrainVehicleById(ulong vehicleId) {
		if (!singleton.dict_trainVehicles.TryGetValue(vehicleId, out TrainVehicleGO vehicleGO)) {
			return null;
		}
		return vehicleGO;
	}
}
