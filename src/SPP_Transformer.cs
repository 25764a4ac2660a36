/*
 * Shows a transformer's screen panel. After each successful poll it refreshes the generic panel
 * data, writes the maximum transmission rate once, and toggles the short-circuit message from the
 * polled flag. Both click handlers queue lockstep events keyed on this entity: one dismisses its
 * short circuit, the other restarts short-circuited transformers.
 */
using UnityEngine;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine.UI;
using static UnityEngine.UI.Image;

public class SPP_Transformer : ScreenPanelProfile_Native {
    public UIText uiText_data;
    public GameObject container_shortCircuitMessage;

    /// <summary>
    /// Set after the first write. The rate comes from the template, not from polling, so it is
    /// formatted only once.
    /// </summary>
    private bool _cache_staticRateSet = false;

    public override void updatePanel() {
        TransformerPollingUpdateData updateData = new TransformerPollingUpdateData();
        if(TransformerGO.transformerEntity_queryPollingData(relatedEntityId, ref updateData) == 0) {
            return;
        }

        refreshGenericScreenPanelData(updateData.genericData);

        //Actual transmission rate is computed dynamically, it will only fluctuate if lag occurs or if user adjusts game speed; it is thus intentionally not sent and displayed here.
        if(!_cache_staticRateSet) {
            string info = PoMgr._po("SPP_TRANSFORMER_MAX_TRANSMISSION_RATE", "MAX. TRANSMISSION RATE:\n{0}", new object[] { relatedBOT.transformer_transmissionRate_kjPerS_fpm.toKiloWatt(0, 1, 2, true) });
            uiText_data.setText(info);
            _cache_staticRateSet = true;
        }

        // Reapplied on every successful poll; a flag of 1 shows the message and any other value
        // hides it.
        container_shortCircuitMessage.SetActive(updateData.showShortCircuitMessage == 1);
    }

    public void onClick_sc_dismiss() {
        GameRoot.addLockstepEvent(new TransformerDismissShortCircuitEvent(relatedEntityId));
    }

    public void onClick_sc_restartAll() {
        GameRoot.addLockstepEvent(new EnergySystemManager.RestartShortCircuitedTransformersEvent(relatedEntityId));
    }
}
