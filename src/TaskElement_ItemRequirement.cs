/*
 * Task complete once CharacterManager's check for one item template and amount passes, with the
 * current count written back into amountProgress by reference. It shows "progress/amount" and
 * saves an item-specific record.
 */
using UnityEngine;
public class TaskElement_ItemRequirement : TaskElement {
	public ItemTemplate itemTemplate;

	public int amount;

	public int amountProgress;

	public TaskElement_ItemRequirement(int uniqueId, int priority, string description, string infoDbMessage, string infoDbMessageToUnlock, string itemTemplateIdentifier, int amount) : base(uniqueId, priority, description, infoDbMessage, infoDbMessageToUnlock) {
		itemTemplate = ItemTemplateManager.getItemTemplate(itemTemplateIdentifier);
		// The base constructor has already registered the task, so a missing template is only
		// logged.
		if (itemTemplate == null) {
			Debug.LogError("TaskElement_ItemRequirement: " + itemTemplateIdentifier + " not found!");
		}
		this.amount = amount;
	}

	public override bool validate() {
		return CharacterManager.validateItemRequirementTask(itemTemplate, amount, ref amountProgress);
	}

	public override string getPreString() {
		return $"{amountProgress}/{amount}";
	}

	public override void overrideAsComplete() {
		// Only the counter is set; the caller sets isCompleted.
		amountProgress = amount;
	}

	protected override void onSavegameInit(CubeSavegame.TaskSystemData.TaskData data) {
		// The cast throws if the saved record for this id is not an item-requirement record.
		CubeSavegame.TaskSystemData.TaskData_ItemRequirement taskData_ItemRequirement = (CubeSavegame.TaskSystemData.TaskData_ItemRequirement)data;
		amountProgress = taskData_ItemRequirement.amountProgress;
	}

	public override CubeSavegame.TaskSystemData.TaskData toSavegame() {
		CubeSavegame.TaskSystemData.TaskData_ItemRequirement taskData_ItemRequirement = new CubeSavegame.TaskSystemData.TaskData_ItemRequirement();
		toSavegame(taskData_ItemRequirement);
		taskData_ItemRequirement.amountProgress = amountProgress;
		return taskData_ItemRequirement;
	}
}
