/*
 * Lockstep event that sets the native auto-research state from its flag, then refreshes the debug
 * frame's button states.
 */
using MessagePack;

[MessagePackObject(false)]
public class SetAutoResearchEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public bool newState;


	public SetAutoResearchEvent(bool newState)
	{
		this.newState = newState;
	}

	public override void processEvent()
	{
		BuildingManager.buildingManager_setAutoResearchState(newState ? IOBool.iotrue : IOBool.iofalse);
		DebugFrame.triggerRefreshButtonStates();
	}
}
