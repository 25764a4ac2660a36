/*
 * Shows one task as a UI row: init stores the task and fills the label and checkmark, then Update
 * rewrites the label about every half second to pick up changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskEntry : MonoBehaviour {
	public Image uiImage_checkmarkBG;
	public Image uiImage_checkmark;
	public UIText uiText;
	public TaskElement relatedTask;

	private float timer_update;
	public void init(TaskElement task) {
		uiText.setText(task.getPreString() + " " + task.description);
		uiImage_checkmark.gameObject.SetActive(task.isCompleted);
		relatedTask = task;
	}

	public void markAsCompleted() {
		uiImage_checkmark.gameObject.SetActive(true);
		uiText.setText(relatedTask.getPreString() + " " + relatedTask.description);
	}
	
	// Update is called once per frame
	void Update() {
		timer_update += Time.deltaTime;
		// The label refreshes once more than 0.5 seconds have built up; the timer resets to zero
		// rather than subtracting, so leftover time is dropped.
		if (timer_update > 0.5f) {
			uiText.setText(relatedTask.getPreString() + " " + relatedTask.description);
			timer_update = 0f;
		}
	}
}
