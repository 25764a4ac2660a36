/*
 * Holds the open/close state shared by all door kinds. refreshDoorPanelGOs stores the door state
 * set from outside and updates the panels. Subclasses call base_Update each frame, which moves
 * doorOpenPercentage toward open or closed, refreshes the panels and calls their setDoorPosition.
 * DoorVicinityTrigger keeps vicinityTimer topped up.
 */
using UnityEngine;

public abstract class DoorGO : BuildableObjectGO, IHasInteractableObjectManager, IHasColorManager
{
	public DoorPanelGO[] doorPanelGOs;

	public AudioSource audioSource;

	public InteractableObjectManager _interactableObjectManager;

	public ColorManager _colorManager;

	protected float doorOpenPercentage;

	[HideInInspector]
	public float vicinityTimer;

	/// <summary>
	/// Starts at int.MaxValue, which matches no branch in base_Update, so the door stays still
	/// until refreshDoorPanelGOs sets a state.
	/// </summary>
	protected int doorState = int.MaxValue;

	protected bool currentDoorStateOpening;

	protected bool lastDoorStateSfxPlayed;

	public InteractableObjectManager InteractableObjectManager => _interactableObjectManager;

	public ColorManager ColorManager => _colorManager;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
	}

	protected void base_Update(int doorState)
	{
		if (renderMode != 10)
		{
			return;
		}
		if (vicinityTimer > 0f)
		{
			vicinityTimer -= Time.deltaTime;
		}
		// State 2 follows the vicinity timer: it opens while the timer is positive and closes once
		// it runs out. State 0 forces closing and state 1 forces opening.
		if (doorState == 2)
		{
			if (vicinityTimer <= 0f && doorOpenPercentage > 0f)
			{
				update_closeDoor(doorState);
			}
			else if (vicinityTimer > 0f && doorOpenPercentage < 1f)
			{
				update_openDoor(doorState);
			}
		}
		else if (doorState == 0 && doorOpenPercentage > 0f)
		{
			update_closeDoor(doorState);
		}
		else if (doorState == 1 && doorOpenPercentage < 1f)
		{
			update_openDoor(doorState);
		}
	}

	private void update_openDoor(int doorState)
	{
		// The fraction moves by frame time divided by door_secondsToOpen and is then clamped to
		// 0..1. For example, with 2 seconds at 60 frames per second it moves about 0.0083 per
		// frame.
		doorOpenPercentage += Time.deltaTime / template.door_secondsToOpen;
		doorOpenPercentage = Mathf.Clamp01(doorOpenPercentage);
		foreach (DoorPanelGO doorPanelGO in doorPanelGOs)
		{
			doorPanelGO.refreshPanel(doorState, doorOpenPercentage);
		}
		setDoorPosition(doorOpenPercentage);
		currentDoorStateOpening = true;
	}

	private void update_closeDoor(int doorState)
	{
		// When closing, the panels see the fraction from before this frame's step.
		foreach (DoorPanelGO doorPanelGO in doorPanelGOs)
		{
			doorPanelGO.refreshPanel(doorState, doorOpenPercentage);
		}
		doorOpenPercentage -= Time.deltaTime / template.door_secondsToOpen;
		doorOpenPercentage = Mathf.Clamp01(doorOpenPercentage);
		setDoorPosition(doorOpenPercentage);
		currentDoorStateOpening = false;
	}

	public void refreshDoorPanelGOs(int doorState)
	{
		this.doorState = doorState;
		foreach (DoorPanelGO doorPanelGO in doorPanelGOs)
		{
			doorPanelGO.refreshPanel(doorState, doorOpenPercentage);
		}
	}

	public abstract void setDoorPosition(float openPercentage);
}
