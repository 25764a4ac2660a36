/*
 * Keeps its door's vicinity timer at one second while any collider stays inside the trigger.
 */
using UnityEngine;

public class DoorVicinityTrigger : MonoBehaviour
{
	public DoorGO parentDoor;

	private void OnTriggerStay(Collider other)
	{
		parentDoor.vicinityTimer = 1f;
	}
}
