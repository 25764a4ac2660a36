/*
 * Task complete once BuildingManager's check for one building template and amount passes; that
 * check also writes the current count into amountProgress by reference. The count is shown as
 * "progress/amount" and saved in a building-specific record, and completing three particular ids
 * also fires a narrative trigger.
 */
using UnityEngine;
public class TaskElement_BuildingRequirement : TaskElement {
	public BuildableObjectTemplate buildableObjectTemplate;

	public int amount;

	public int amountProgress;

	public TaskElement_BuildingRequirement(int uniqueId, int priority, string description, string infoDbMessage, string infoDbMessageToUnlock, string buildableObjectTemplateIdentifier, int amount) : base(uniqueId, priority, description, infoDbMessage, infoDbMessageToUnlock) {
		buildableObjectTemplate = ItemTemplateManager.getBuildableObjectTemplate(buildableObjectTemplateIdentifier);
		// The base constructor has already registered the task, so a missing template is only
		// logged and the task stays listed with a null template.
		if (buildableObjectTemplate == null) {
			Debug.LogError("TaskElement_BuildingRequirement: " + buildableObjectTemplateIdentifier + " not found!");
		}
		this.amount = amount;
	}

	public override void onTaskComplete() {
		if (uniqueId == 136) {
			NarrativeSystem.activateNarrativeTrigger("NARRATIVE_CR_DRONE_MINER", false);
		}
		if (uniqueId == 161) {
			NarrativeSystem.activateNarrativeTrigger("NARRATIVE_CR_BIOMASS_BURNER", false);
		}
		if (uniqueId == 178) {
			NarrativeSystem.activateNarrativeTrigger("NARRATIVE_CR_CONVEYORS", false);
		}
	}

	public override bool validate() {
		return BuildingManager.validateBuildingRequirementTask(buildableObjectTemplate, amount, ref amountProgress);
	}

	public override string getPreString() {
		return $"{amountProgress}/{amount}";
	}

	public override void overrideAsComplete() {
		// Makes the display read full, e.g. "30/30", when tasks are force-completed; isCompleted
		// is set by the caller.
		amountProgress = amount;
	}

	protected override void onSavegameInit(CubeSavegame.TaskSystemData.TaskData data) {
		// The cast throws if the saved record for this id is of another type.
		CubeSavegame.TaskSystemData.TaskData_BuildingRequirement taskData_BuildingRequirement = (CubeSavegame.TaskSystemData.TaskData_BuildingRequirement)data;
		amountProgress = taskData_BuildingRequirement.amountProgress;
	}

	public override CubeSavegame.TaskSystemData.TaskData toSavegame() {
		CubeSavegame.TaskSystemData.TaskData_BuildingRequirement taskData_BuildingRequirement = new CubeSavegame.TaskSystemData.TaskData_BuildingRequirement();
		toSavegame(taskData_BuildingRequirement);
		taskData_BuildingRequirement.amountProgress = amountProgress;
		return taskData_BuildingRequirement;
	}
}
