/// <summary>
/// Task complete once NarrativeSystem reports the stored trigger identifier's requirements met; it
/// keeps no progress of its own, so its progress text comes from the completed flag and its save
/// record carries only the base fields.
/// </summary>
public class TaskElement_NarrativeRequirement : TaskElement {
	private string narrativeTaskIdentifier;

	public TaskElement_NarrativeRequirement(int uniqueId, int priority, string description, string infoDbMessage, string infoDbMessageToUnlock, string narrativeTaskIdentifier) : base(uniqueId, priority, description, infoDbMessage, infoDbMessageToUnlock) {
		this.narrativeTaskIdentifier = narrativeTaskIdentifier;
	}

	public override bool validate() {
		return NarrativeSystem.validateTaskRequirements(narrativeTaskIdentifier);
	}

	public override void onTaskComplete() {
	}

	public override string getPreString() {
		if (isCompleted) {
			return "1/1";
		}
		return "0/1";
	}

	/// <summary>
	/// Nothing to force, since getPreString reads isCompleted, which the caller sets.
	/// </summary>
	public override void overrideAsComplete() {
	}

	protected override void onSavegameInit(CubeSavegame.TaskSystemData.TaskData data) {
	}

	public override CubeSavegame.TaskSystemData.TaskData toSavegame() {
		CubeSavegame.TaskSystemData.TaskData_NarrativeRequirement taskData_NarrativeRequirement = new CubeSavegame.TaskSystemData.TaskData_NarrativeRequirement();
		toSavegame(taskData_NarrativeRequirement);
		return taskData_NarrativeRequirement;
	}
}
