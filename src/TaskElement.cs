/*
 * Abstract base for a task: constructing one inserts it into TaskSystem's priority-ordered list.
 * Subclasses supply the completion check, the progress text and a typed save record, while the
 * base restores and writes the shared id and completed flag.
 */
using UnityEngine;
public abstract class TaskElement {
	public int uniqueId;

	public int priority;

	public string description;

	public bool isCompleted;

	public abstract bool validate();

	public abstract string getPreString();

	public abstract void overrideAsComplete();

	public abstract CubeSavegame.TaskSystemData.TaskData toSavegame();

	protected abstract void onSavegameInit(CubeSavegame.TaskSystemData.TaskData data);

	public string infoDbMessage = "";

	public string infoDbMessageToUnlock = "";

	public TaskElement(int uniqueId, int priority, string description, string infoDbMessage, string infoDbMessageToUnlock) {
		this.uniqueId = uniqueId;
		this.priority = priority;
		this.description = description;
		this.infoDbMessage = infoDbMessage;
		this.infoDbMessageToUnlock = infoDbMessageToUnlock;
		TaskSystem._initTask(this);
	}

	public virtual void onTaskComplete() {
	}

	public void initFromSavegame(CubeSavegame.TaskSystemData.TaskData data) {
		isCompleted = data.isCompleted;
		onSavegameInit(data);
	}

	/// <summary>
	/// Subclasses call this from their public toSavegame to fill the shared fields of their own
	/// typed record.
	/// </summary>
	protected void toSavegame(CubeSavegame.TaskSystemData.TaskData data) {
		data.uniqueId = uniqueId;
		data.isCompleted = isCompleted;
	}
}
