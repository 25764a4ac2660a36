/*
 * Task complete once ResearchSystem's check for one research template passes. The template is
 * found by hashing the identifier string and looking up that hash; the task shows no progress text
 * and saves only the base fields.
 */
using UnityEngine;
public class TaskElement_ResearchRequirement : TaskElement {
	public ResearchTemplate researchTemplate;

	public TaskElement_ResearchRequirement(int uniqueId, int priority, string description, string infoDbMessage, string infoDbMessageToUnlock, string researchTemplateIdentifier) : base(uniqueId, priority, description, infoDbMessage, infoDbMessageToUnlock) {
		researchTemplate = ItemTemplateManager.getResearchTemplateById(ResearchTemplate.generateStringHash(researchTemplateIdentifier));
		// Registration already happened in the base constructor, so an unknown identifier is only
		// logged and the template stays null.
		if (researchTemplate == null) {
			Debug.LogError("TaskElement_ResearchRequirement: " + researchTemplateIdentifier + "not found!");
		}
	}

	public override bool validate() {
		return ResearchSystem.validateResearchRequirementTask(researchTemplate);
	}

	public override string getPreString() {
		return "";
	}

	public override void overrideAsComplete() {
	}

	protected override void onSavegameInit(CubeSavegame.TaskSystemData.TaskData data) {
	}

	public override CubeSavegame.TaskSystemData.TaskData toSavegame() {
		CubeSavegame.TaskSystemData.TaskData_ResearchRequirement taskData_ResearchRequirement = new CubeSavegame.TaskSystemData.TaskData_ResearchRequirement();
		toSavegame(taskData_ResearchRequirement);
		return taskData_ResearchRequirement;
	}
}
