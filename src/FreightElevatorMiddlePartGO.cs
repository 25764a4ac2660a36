/*
 * Tags a spawned shaft segment with the entity id of its elevator.
 */
using UnityEngine;

public class FreightElevatorMiddlePartGO : MonoBehaviour {
    public ulong elevatorEntityId;
}
