/*
 * Renders a transport drone ship and its supply-crate drones. Each frame the ship reads two flag
 * bits from additionalData01. One bit eases its thrusters between full and flattened scale. The
 * other, on its false-to-true edge, asks native code for a delivery entity and sends each crate
 * drone toward a target taken from it. Each SupplyCrateDroneGO then flies on its own in
 * LateUpdate, hides itself on arrival and restarts from the ship's spawn point when it gets its
 * next target.
 */
using UnityEngine;

public class NativelyManagedTransportDroneShipGO : NativelyManagedGO {
    public Rigidbody shipModel;
    public Transform thrustersLeft, thrustersRight; // When docked, they turn off
    public SupplyCrateDroneGO[] supplyCrateDrones;
    public Transform spawnTransformOffset;

    /// <summary>
    /// Flattening Y to 0.001 leaves the thrusters nearly invisible; init applies it so a new ship
    /// starts with its thrusters off.
    /// </summary>
    Vector3 scaledOffVerticalThrusters = new Vector3(1f, 0.001f, 1f);

    const ushort          MANAGED_GO_RENDERING_FLAG_CS_DELIVERY_TRIGGER = 0x1;
    const ushort          MANAGED_GO_FLAG_IS_DOCKED = 0x2;
    ulong parentEntityId;
    bool _cache_deliveryCheck;
    public override void init(BuildingManager.ManagedGameObjectData data, int parentInstanceIdx, int idx, byte runningId) {
        thrustersLeft.localScale = scaledOffVerticalThrusters;
        thrustersRight.localScale = scaledOffVerticalThrusters;
        base.init(data, parentInstanceIdx, idx, runningId);
        ulong genericData01 = 0UL;
        // parentEntityId is kept for the delivery lookup in renderUpdate; a failure is only logged
        // and init carries on.
        if(!this.getAuxData(ref this.parentEntityId, ref genericData01)) {
            Debug.LogError("NativelyManagedTransportDroneShipGO.init: getAuxData failed!");

        }
        for(int i = 0; i < supplyCrateDrones.Length; i++) {
            supplyCrateDrones[i].Setup(this, i);
        }
    }
    public override void renderUpdate(BuildingManager.ManagedGameObjectData data) {

        bool isDocked = data.additionalData01.checkFlag(MANAGED_GO_FLAG_IS_DOCKED);

        // Per-frame lerp factor: at 60 fps deltaTime is about 0.0167, so each frame closes about
        // 5% of the gap to the target scale.
        float lerpSpeed = Time.deltaTime * 3.0f;
        thrustersLeft.localScale = Vector3.Lerp(thrustersLeft.localScale, (isDocked ? scaledOffVerticalThrusters : Vector3.one), lerpSpeed);
        thrustersRight.localScale = Vector3.Lerp(thrustersRight.localScale, (isDocked ? scaledOffVerticalThrusters : Vector3.one), lerpSpeed);

        bool deliveryCheck = data.additionalData01.checkFlag(MANAGED_GO_RENDERING_FLAG_CS_DELIVERY_TRIGGER);
        if(this._cache_deliveryCheck != deliveryCheck) {
            // Only the rising edge dispatches drones; when the flag drops back, only the cache is
            // updated, and a flag that stays set does nothing more.
            if(this._cache_deliveryCheck == false) { // one way trigger!
                // The bits above the low eight flag bits are passed as the lookup's second
                // argument.
                ulong entityId = TransportDronePortGO.transportDronePortEntity_getLastTargetEntityId(this.parentEntityId, data.additionalData01 >> 8);

                for(int i = 0; i < this.supplyCrateDrones.Length; i++) {
                    v3 target = new v3();
                    // Each drone asks for its own target; a drone whose request returns false is
                    // not dispatched and stays as it was.
                    if(ModularBuildingManagerFrame.modularEntityBase_getNextDroneTarget(entityId, ref target) == IOBool.iotrue) {
                        var targetUV3 = target.toUnityV3();
                        this.supplyCrateDrones[i].SetTarget(entityId, targetUV3);
                    }
                }
            }
            this._cache_deliveryCheck = deliveryCheck;
        }

        base.renderUpdate(data);
    }
}
public class SupplyCrateDroneGO : GenericConstructionDroneGO {
    protected NativelyManagedTransportDroneShipGO droneShipGO;

    static Vector3 _scaledOnVerticalThrusters = new Vector3(0.2f, 0.38f, 0.38f);
    static Vector3 _scaledOffVerticalThrusters = new Vector3(0.001f, 0.38f, 0.38f);
    protected override Vector3 scaledOnVerticalThrusters() {
        return _scaledOnVerticalThrusters;
    }
    protected override Vector3 scaledOffVerticalThrusters() {
        return _scaledOffVerticalThrusters;
    }

    public override void Setup(NativelyManagedGO owner, int index) {
        base.Setup(owner, index);

        // The cast throws if shipGO is not a transport drone ship.
        this.droneShipGO = (NativelyManagedTransportDroneShipGO)shipGO;
    }
    public override void SetTarget(ulong target_entity_id, Vector3 position) {
        // The drone starts from the ship's spawn point before the base class takes the target. It
        // is then reactivated, because SetTargetReached deactivated it.
        this.unsmoothMovementPosition = this.droneShipGO.spawnTransformOffset.position;
        this.transform.position = this.unsmoothMovementPosition;

        base.SetTarget(target_entity_id, position);

        this.gameObject.SetActive(true);
    }
    public void LateUpdate() {
        // While docked, the drone is pinned to the spawn point and currentPosition is reset with
        // it, so the SmoothDamp below starts from there once the drone is released.
        if(this.isDocked) {

            this.unsmoothMovementPosition = this.droneShipGO.spawnTransformOffset.position;
            this.transform.position = this.unsmoothMovementPosition;
            this.currentPosition = this.unsmoothMovementPosition; // prevent post release drifting
            this.lastStuckTick = Time.time;
        }

        // Movement waits until targetWaitTime runs out; until then isDocked keeps its value.
        if(targetWaitTime > 0f) {
            targetWaitTime -= Time.deltaTime;
            return;
        }
        this.isDocked = false;


        var target = this.targetPosition;
        float newTargetDistance = 0.025f;
        if(this.IsStuckCheck()) {
            this.Teleport(this.targetPosition);
        } else {
            this.MoveTowards(this.targetPosition, newTargetDistance, true, 0.0f);
        }

        this.HasReachedTarget(target, newTargetDistance);

        var onOff = this.targetReached == false;
        var lerpSpeed = Time.deltaTime * 2.0f;

        // The thrusters ease to the on scale while travelling, and to the off scale, with X
        // flattened, once the target is reached.
        this.thrusterTransform.localScale = Vector3.Lerp(this.thrusterTransform.localScale, onOff ? scaledOnVerticalThrusters() : scaledOffVerticalThrusters(), lerpSpeed);

        if(this.isDocked == false) {
            this.currentPosition = Vector3.SmoothDamp(this.currentPosition, this.unsmoothMovementPosition, ref movementVelocity, smoothMovementSpeed);
            this.transform.position = this.currentPosition;

        }
    }
    protected override void SetTargetReached(bool to, Vector3 target) {
        // Arrival hides the drone and resets it to its docked local pose. It stays hidden until
        // SetTarget activates it again, and Unity calls no LateUpdate on it in the meantime.
        this.lastStuckTick = Time.time;
        this.gameObject.SetActive(false);
        this.transform.SetLocalPositionAndRotation(localPositionOffset, localDockedRotation);
        this.isDocked = true;
        base.SetTargetReached(to, target);
    }
}
