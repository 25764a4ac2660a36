/*
 * A blast furnace mode button. setTemplate stores the owning panel and mode template and shows the
 * mode's name, and a click hands that template back to the panel's callback, so setTemplate must
 * run first.
 */
using UnityEngine;
using TMPro;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine.UI;
using static UnityEngine.UI.Image;

public class SP_BlastFurnace_ModeButton : MonoBehaviour {
    public UIText uiText_buttonText;

    private SPP_BlastFurnace_Main baseSPP;
    [HideInInspector]
    public BlastFurnaceModeTemplate relatedModeTemplate;

    public void setTemplate(SPP_BlastFurnace_Main baseSPP, BlastFurnaceModeTemplate relatedModeTemplate) {
        this.baseSPP = baseSPP;

        this.relatedModeTemplate = relatedModeTemplate;
        uiText_buttonText.setText(relatedModeTemplate.name);
    }

    public void onClick_modeSelect() {
        baseSPP.modeButtonClickCallback(relatedModeTemplate);
    }
}
