/*
 * Debug panel checkbox that reports its id and state to DebugFrame when clicked; outside the
 * editor it disables itself if hideInBuild is set.
 */
using UnityEngine;

public class DebugToggle : MonoBehaviour {
    public int id;
    public UnityEngine.UI.Toggle uiToggle;
    public bool hideInBuild;

    private void Awake() {
        if (hideInBuild && !Application.isEditor) this.gameObject.SetActive(false);
    }

    public void setState(bool state) {
        uiToggle.isOn = state;
    }

    public void onClick_cb() {
        DebugFrame.debugToggleCB(id, uiToggle.isOn);
    }
}
