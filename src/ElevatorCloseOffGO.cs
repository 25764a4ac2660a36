/*
 * Marks an end of an elevator shaft. init binds its optional emergency-exit interactable to the
 * segment and remembers the cabin. getRelatedStation resolves the stored station id through that
 * cabin's linked stations and returns null when none matches.
 */
using System;
using UnityEngine;

public class ElevatorCloseOffGO : MonoBehaviour
{
	public void init(ulong relatedElevatorSegmentId, ElevatorCabinGO relatedCabinGO)
	{
		if (this.interactableObject_emergyExit != null)
		{
			this.interactableObject_emergyExit.init(relatedElevatorSegmentId, 0UL, 0UL);
		}
		this.relatedCabinGO = relatedCabinGO;
	}

	public void setRelatedStationId(ulong relatedStationId)
	{
		this.relatedStationId = relatedStationId;
	}

	public ElevatorStationGO getRelatedStation()
	{
		return this.relatedCabinGO.getElevatorStationGOByStationId(this.relatedStationId);
	}

	public InteractableObject interactableObject_emergyExit;

	[NonSerialized]
	public ulong relatedStationId;

	[NonSerialized]
	public ElevatorCabinGO relatedCabinGO;
}
