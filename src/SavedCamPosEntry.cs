/*
 * A row for a saved camera position, known by its name hash. The load and delete buttons pass that
 * hash to CameraToolSaveLoadFrame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SavedCamPosEntry : MonoBehaviour {
	public UIText uiText_description;

	public ulong nameHash;

	public void init(ulong nameHash, string descriptionText) {
		this.nameHash = nameHash;
		uiText_description.setText(descriptionText);
	}

	public void onClick_load() {
		CameraToolSaveLoadFrame.loadEntryCB(nameHash);
	}

	public void onClick_delete() { 
		CameraToolSaveLoadFrame.deleteEntryCB(nameHash);
	}
}
