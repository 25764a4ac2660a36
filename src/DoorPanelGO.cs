/*
 * Drives a door control panel's visuals from the door's state. refreshPanel lights the main
 * indicator only when the open fraction is (approximately) 1, and lights the auto-open button only
 * when the state is 2. It then pushes both values through the property blocks and sets the lever
 * angle to the open fraction. Awake creates the blocks, so it must run before refreshPanel.
 */
using UnityEngine;

public class DoorPanelGO : MonoBehaviour {

    public InteractableLever interactableLever;
    public MeshRenderer meshRenderer_light;
    public MeshRenderer meshRenderer_buttonAutoOpen;

    MaterialPropertyBlock mbp_light;
    MaterialPropertyBlock mbp_btnAutoOpen;


    void Awake() {
        this.mbp_light = new MaterialPropertyBlock();
        this.mbp_btnAutoOpen = new MaterialPropertyBlock();
    }

    public void refreshPanel(int doorState, float doorOpenPercentage) {
        if (Mathf.Approximately(doorOpenPercentage, 1f)) {
            mbp_light.SetFloat(
                "_LightIntensity", 1f);
        } else {
            mbp_light.SetFloat(
                "_LightIntensity", 0f);
        }

        if (doorState == 2/*Open*/) {
            mbp_btnAutoOpen.SetFloat(
                "_LightIntensity", 1f);
        } else {
            mbp_btnAutoOpen.SetFloat(
                "_LightIntensity", 0f);
        }

        // Property blocks override the shader value per renderer without creating a separate
        // material instance for each panel.
        this.meshRenderer_light.SetPropertyBlock(this.mbp_light);
        this.meshRenderer_buttonAutoOpen.SetPropertyBlock(this.mbp_btnAutoOpen);
        this.interactableLever.setLeverState(doorOpenPercentage);
    }
}
