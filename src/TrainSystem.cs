/*
 * Declares native entry points for building and demolishing tracks, placing, appending and
 * decoupling vehicles, and setting train speed. It also defines a lockstep event that carries a
 * desired-speed request. The MonoBehaviour holds no state, and callers use its static externs
 * directly. When the event is processed, it forwards its three serialized fields to the native
 * speed setter.
 */
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;
using UnityEngine.Serialization;

public class TrainSystem : MonoBehaviour
{
    [DllImport("FoundryNative")]
    public static extern void trainSystemManager_constructTracks(ulong trainTrackTemplateId, v3i anchorPos, uint orientationY);

    [DllImport("FoundryNative")]
    public static extern void trainSystemManager_tryDemolishTracks(ulong characterHash, ulong trackEntityId);

    [DllImport("FoundryNative")]
    public static extern void trainSystemManager_tryDemolishVehicle(ulong characterHash, ulong vehicleEntityId);

    [DllImport("FoundryNative")]
    public static extern void trainSystemManager_placeTrackVehicle(ulong trainVehicleTemplateId, ulong trackEntityId, IOBool invertRotation);

    [DllImport("FoundryNative")]
    public static extern void trainSystem_setDesiredTrainSpeed(ulong id, long speedInSlotsPerTick, IOBool controlsPointTowardsVehicleFront);

    [DllImport("FoundryNative")]
    public static extern void trainSystemManager_appendTrackVehicleToTrain(ulong trackVehicleTemplateId, ulong vehicleId, IOBool isVehicleFront, IOBool invertRotation);

    [DllImport("FoundryNative")]
    public static extern void trainSystemManager_tryDecoupleTrain(ulong vehicleEntityId, uint couplingIdx);

    /// <summary>
    /// Keys 0 to 2 fix the serialized layout of this event, so its fields must keep them.
    /// </summary>
    [MessagePackObject]
    public class SetTrainDesiredSpeed : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong vehicleEntityId;
        [Key(1)]
        public long desiredSpeedInSlotsPerTick;
        [Key(2)]
        public bool controlsAreFacingTowardsFrontOfVehicle;

        public SetTrainDesiredSpeed(ulong vehicleEntityId, long desiredSpeedInSlotsPerTick, bool controlsAreFacingTowardsFrontOfVehicle)
        {
            this.vehicleEntityId = vehicleEntityId;
            this.desiredSpeedInSlotsPerTick = desiredSpeedInSlotsPerTick;
            this.controlsAreFacingTowardsFrontOfVehicle = controlsAreFacingTowardsFrontOfVehicle;
        }

        public override void processEvent()
        {
            // The bool is turned into the IOBool value that the native signature expects.
            TrainSystem.trainSystem_setDesiredTrainSpeed(vehicleEntityId, desiredSpeedInSlotsPerTick, controlsAreFacingTowardsFrontOfVehicle ? IOBool.iotrue : IOBool.iofalse);
        }
    }

}
