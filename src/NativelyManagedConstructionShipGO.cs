/*
 * Turns native flag bits into a ShipState for the ship's drones and drives the ship's thrusters.
 * renderUpdate decodes additionalData01 only when it changes. On leaving the home state,
 * onStateUpdate fetches the port's construction target and asks native code for each drone's
 * target point, then pushes the new state to every drone. The left and right thrusters grow
 * whenever the docked flag is clear.
 */
using UnityEngine;

public class NativelyManagedConstructionShipGO : NativelyManagedGO
{
    public enum ShipState : byte
    {
        DronesShouldBeHome = 0,
        DronesShouldIdleAtTarget = 1,
        DronesShouldWorkAtTarget = 1
    }

    private const ushort MANAGED_GO_FLAG_HAS_TARGET = 1;
    private const ushort MANAGED_GO_FLAG_IS_AT_TARGET = 2;
    private const ushort MANAGED_GO_FLAG_CONSTRUCTING = 4;
    private const ushort MANAGED_GO_FLAG_IS_DOCKED = 8;
    public Transform shipModel;
    public ConstructionDroneGO[] drones = new ConstructionDroneGO[0];
    private ulong parentEntityId;
    /// <summary>
    /// Starts at MaxValue so the flags are decoded on the first frame unless the incoming value is
    /// 0xFFFF.
    /// </summary>
    private ushort _cache_additionalData01 = ushort.MaxValue;
    private ulong lastTargetEntityId;
    private ShipState currentState;
    public ShipState CurrentShipState => currentState;

    public Transform thrustersLeft;
    public Transform thrustersRight;
    private Vector3 scaledOffVerticalThrusters = new Vector3(1f, 0.001f, 1f);
    private bool isDocked = true;

    public override void init(BuildingManager.ManagedGameObjectData data, int parentInstanceIdx, int idx, byte runningId)
    {
        base.init(data, parentInstanceIdx, idx, runningId);

        ulong auxData = 0uL;
        if (!getAuxData(ref parentEntityId, ref auxData))
        {
            Debug.LogError("NativelyManagedConstructionShipGO.init: getAuxData failed!");
        }
        for (int i = 0; i < drones.Length; i++)
        {
            // The index passed here sets each drone's launch stagger.
            drones[i].Setup(this, i);
        }
        thrustersLeft.localScale = scaledOffVerticalThrusters;
        thrustersRight.localScale = scaledOffVerticalThrusters;
    }

    public override void renderUpdate(BuildingManager.ManagedGameObjectData data)
    {
        if (_cache_additionalData01 != data.additionalData01)
        {
            bool hasTarget = data.additionalData01.checkFlag(MANAGED_GO_FLAG_HAS_TARGET);
            bool isAtTarget = data.additionalData01.checkFlag(MANAGED_GO_FLAG_IS_AT_TARGET);
            bool isConstructing = data.additionalData01.checkFlag(MANAGED_GO_FLAG_CONSTRUCTING);
            isDocked = data.additionalData01.checkFlag(MANAGED_GO_FLAG_IS_DOCKED);
            // Drones stay home unless both the has-target and at-target flags are set.
            ShipState newState = ShipState.DronesShouldBeHome;
            if (hasTarget)
            {
                if (isAtTarget)
                {
                    if (isConstructing)
                    {
                        newState = ShipState.DronesShouldWorkAtTarget;
                    }
                    else
                    {
                        newState = ShipState.DronesShouldWorkAtTarget;
                    }
                }
            }
            onStateUpdate(newState);
            _cache_additionalData01 = data.additionalData01;
        }
        float t = Time.deltaTime * 3f;
        thrustersLeft.localScale = Vector3.Lerp(thrustersLeft.localScale, isDocked ? scaledOffVerticalThrusters : Vector3.one, t);
        thrustersRight.localScale = Vector3.Lerp(thrustersRight.localScale, isDocked ? scaledOffVerticalThrusters : Vector3.one, t);
        base.renderUpdate(data);
    }

    public override void cleanUp()
    {
        base.cleanUp();
    }

    private void onStateUpdate(ShipState newState)
    {
        if (newState == currentState)
        {
            return;
        }
        // Targets are fetched only when moving out of the home state; while already out, drones
        // keep their current targets.
        if (newState != 0 && currentState == ShipState.DronesShouldBeHome)
        {
            lastTargetEntityId = ConstructionDronePortGO.constructionDronePortEntity_queryConstructionTargetEntityId(parentEntityId);
            for (int i = 0; i < drones.Length; i++)
            {
                v3 next_target = v3.zero;
                // Each drone asks for its own next target point. A drone that gets none keeps
                // whatever target it had before.
                if (ModularBuildingManagerFrame.modularEntityBase_getNextDroneTarget(lastTargetEntityId, ref next_target) == IOBool.iotrue)
                {
                    drones[i].SetTarget(lastTargetEntityId, next_target.toUnityV3());
                }
            }
        }
        for (int j = 0; j < drones.Length; j++)
        {
            // Targets are assigned before the state, so a drone's SetState sees its new target.
            drones[j].SetState(newState);
        }
        currentState = newState;
    }
}
