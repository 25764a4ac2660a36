/*
 * Reports its toggle's isOn value to the DSF_Base given in init, which must run before any change.
 */
using UnityEngine;

public class DSF_UI_Checkmark : MonoBehaviour {
    public UIToggle uiToggle;
    private DSF_Base parent;

    public void init(DSF_Base parent) {
        this.parent = parent;
    }

    public void onValueChanged() {
        parent.onCheckmarkChange(this, uiToggle.toggle.isOn);
    }
}
