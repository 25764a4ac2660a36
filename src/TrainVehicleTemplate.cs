/*
 * Defines a train vehicle: the prefabs for its bogie, coupling and top part, its type, its length
 * and bogie layout in slots, and its top speed. onLoad resolves the track set by identifier and
 * then checks the settings. Bad bogie length and speed values are corrected in place, while a
 * missing track set or missing engine panel directions are only logged.
 */
using System;
using UnityEngine;
using RENMETIX;

[CreateAssetMenu(fileName = "NewTrainVehicleTemplate", menuName = "FOUNDRY/TrainVehicleTemplate")]
public class TrainVehicleTemplate : FoundryTemplate {
	public const string idHash_prefix = "tvt_";
	public string displayName;
	public string trackSetIdentifier = "";
	public bool[] controlStationDirectionIsFacingTowardsFront = new bool[]{};
	public GameObject prefab_bogie;
	public GameObject prefab_coupling;
	public GameObject prefab_topPart;
	public TrainVehicleType vehicleType;
	public enum TrainVehicleType : Int32 {
		Engine = 0,
		CargoWagon = 1,
		FluidWagen = 2
	}
	public long slotLength;
	public long bogieLengthInSlots;
	public long bogieDistanceToEnd;
	public long maxSpeedInSlotsPerTick;

	[NonSerialized] public ItemTemplate parentItemTemplate;
	[NonSerialized] public TrainTrackSetTemplate trackSet;

	public void onLoad() {
		this.trackSet = ItemTemplateManager.getTrainTrackSetTemplate(this.trackSetIdentifier);
		if(this.trackSet == null) {Debug.LogError("TrainVehicleTemplate " + identifier + " has invalid track-set-identifier: " + this.trackSetIdentifier);}
		// An even bogie length is raised to the next odd number, so 4 becomes 5, while odd values
		// pass unchanged.
		if(this.bogieLengthInSlots % 2 == 0) {Debug.LogWarning("TrainVehicle " + identifier + ", has even bogie-length, needs to be odd. Increasing by 1."); this.bogieLengthInSlots+=1;}
		// A zero or negative speed falls back to 300 slots per tick.
		if(this.maxSpeedInSlotsPerTick <= 0) {
			Debug.LogWarning("TrainVehicle " + identifier + " has invalid max speed of " + this.maxSpeedInSlotsPerTick + ", setting to 300."); 
			this.maxSpeedInSlotsPerTick = 300;
		}
		// Only engines need at least one control station direction, and wagons may leave the array
		// empty. A missing entry is logged but not repaired.
		if(this.vehicleType == TrainVehicleType.Engine && this.controlStationDirectionIsFacingTowardsFront.Length == 0) {
			Debug.LogError("TrainVehicle " + identifier + " has no screen panel directions set!");
		}
	}

	#region static and helper
	public static UInt64 generateStringHash(string identifier){
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
	#endregion
}
