/*
 * A data component on a spawned elevator indicator. init stores the anchor position, build
 * orientation, elevator tier and which end spawned it.
 */
using UnityEngine;

public class FreightElevatorIndicator : MonoBehaviour {

    [HideInInspector]
    public Vector3Int relatedWorldPos;
    [HideInInspector]
    public BuildingManager.BuildOrientation relatedBuildOrientation;
    [HideInInspector]
    public long elevatorTierId;
    [HideInInspector]
    public bool originalIsBottom;



    public void init(Vector3Int worldPos, BuildingManager.BuildOrientation buildOrientation,
        long elevatorTierId, bool originalIsBottom) {

        relatedWorldPos = worldPos;
        relatedBuildOrientation = buildOrientation;
        this.elevatorTierId = elevatorTierId;
        this.originalIsBottom = originalIsBottom;
    }
}
