/*
 * Refreshes a tank's screen panel on each poll. It queries the entity's polling data and updates
 * the shared generic panel data. It then redraws the content name, amount text, content icon and
 * fill bar, but only when the content element or the amount differs from the last drawn values.
 * The two cache fields hold those last drawn values, so unchanged polls skip all text formatting.
 */
using UnityEngine;
using UnityEngine.UI;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using System;

public class SPP_Tank : ScreenPanelProfile_Native {
    public Image uiImage_progressBar;
    public UIText uiText_data;
    public Image uiImage_content;

    /// <summary>
    /// Starts at values that differ from the empty marker 65535 and from any non-negative amount,
    /// so the first successful poll redraws even for an empty tank.
    /// </summary>
    private uint _cache_content_elementId = UInt32.MaxValue;
    private float _cache_content_l_fpm = -25f;


    public override void updatePanel() {
        TankPollingUpdateData updateData = new TankPollingUpdateData();
        // A result of 0 means no data came back, and the panel keeps whatever it last showed.
        if(TankGO.tankEntity_queryPollingData(relatedEntityId, ref updateData) == 0) {
            return;
        }
        
        refreshGenericScreenPanelData(updateData.genericData);

        if(_cache_content_elementId != updateData.content_elementIdx || !Mathf.Approximately(_cache_content_l_fpm, updateData.content_l)) {
            ElementTemplate relatedElementTemplate = null;
            // 65535 marks an empty tank, and the template then stays null. That null selects the
            // empty label here and the empty-tank icon below.
            if(updateData.content_elementIdx != 65535) {
                relatedElementTemplate = GameRoot.RunningIdxTable_elementTemplates_all.getDataByRunningIdx(updateData.content_elementIdx);
            }

            string info = PoMgr._po("SPP_TANK_CONTENT", "CONTENT: {0}", new object[] { updateData.content_elementIdx == UInt16.MaxValue ? PoMgr._po("SPP_TANK_CONTENT_EMPTY", "Empty") : relatedElementTemplate.name }) + "\n";
            info += PoMgr._po("SPP_TANK_AMOUNT", "AMOUNT: {0} / {1}", new object[] { updateData.content_l.toLiter(2, 1, 0, true), relatedBOT.fbm_fluidBoxes[0].capacity_l.toLiter(2, 1, 0, true) });

            uiText_data.setText(info);

            // The icon is swapped only when the element changes, not when only the amount does.
            if(_cache_content_elementId != updateData.content_elementIdx) {
                if(relatedElementTemplate == null) {
                    uiImage_content.sprite = ResourceDB.resourceLinker.icon_tankEmpty;
                } else {
                    uiImage_content.sprite = relatedElementTemplate.icon_256;
                }
            }

            // The fill is the amount over the capacity of the first fluid box, clamped to 0..1;
            // e.g. 750 l in a 1000 l box gives 0.75.
            uiImage_progressBar.fillAmount = Mathf.Clamp01(updateData.content_l / relatedBOT.fbm_fluidBoxes[0].capacity_l);

            _cache_content_elementId = updateData.content_elementIdx;
            _cache_content_l_fpm = updateData.content_l;
        }
    }
}
