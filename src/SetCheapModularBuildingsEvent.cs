/*
 * Lockstep event that sets the native cheap-modular-buildings state from its flag, then refreshes
 * the debug frame's button states to match.
 */
using MessagePack;

[MessagePackObject(false)]
public class SetCheapModularBuildingsEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public bool newState;


	public SetCheapModularBuildingsEvent(bool newState)
	{
		this.newState = newState;
	}

	public override void processEvent()
	{
		BuildingManager.buildingManager_setCheapModularBuildingsState(newState ? IOBool.iotrue : IOBool.iofalse);
		DebugFrame.triggerRefreshButtonStates();
	}
}
