/*
 * Shows and changes the three input priorities of a merger entity on a screen panel. Each
 * updatePanel call polls native data for relatedEntityId, refreshes the generic panel data, then
 * rewrites an input's label only when its polled priority byte differs from the cached one. The
 * three button handlers each queue a lockstep toggle event carrying the local character's username
 * hash, the entity id and the input index 0, 1 or 2.
 */
using CubeInterOp;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SPP_AL_Merger : ScreenPanelProfile_Native
{
    public UIText uiText_input01;
    public UIText uiText_input02;
    public UIText uiText_input03;

    /// <summary>
    /// The caches start at byte.MaxValue, so the first poll that reports any other value writes the
    /// label.
    /// </summary>
    private byte _cache_input01 = byte.MaxValue;
    private byte _cache_input02 = byte.MaxValue;
    private byte _cache_input03 = byte.MaxValue;
    
    public override void updatePanel()
    {
        AL_MergerUpdateData ud = new AL_MergerUpdateData();
        // A zero result means no data was returned; the panel keeps whatever it showed before.
        if (AL_MergerGO.alMergerEntity_queryPollingData(this.relatedEntityId, ref ud) == 0)
        {
            return;
        }
        
        refreshGenericScreenPanelData(ud.genericData);

        if (_cache_input01 != ud.priorityIdx_input01)
        {
            uiText_input01.setText(_getPriorityName(ud.priorityIdx_input01));
            _cache_input01 = ud.priorityIdx_input01;
        }
        
        if (_cache_input02 != ud.priorityIdx_input02)
        {
            uiText_input02.setText(_getPriorityName(ud.priorityIdx_input02));
            _cache_input02 = ud.priorityIdx_input02;
        }
        
        if (_cache_input03 != ud.priorityIdx_input03)
        {
            uiText_input03.setText(_getPriorityName(ud.priorityIdx_input03));
            _cache_input03 = ud.priorityIdx_input03;
        }
    }
    
    private string _getPriorityName(byte idx) {
        // Indices 0, 1 and 2 map to localized Low, Medium and High; any other byte shows "---".
        switch (idx) {
            case 0:
                return PoMgr._po("SPP_MERGER_LOW_PRIORITY", "Low");
                
            case 1:
                return PoMgr._po("SPP_MERGER_MEDIUM_PRIORITY", "Medium");
                
            case 2:
                return PoMgr._po("SPP_MERGER_HIGH_PRIORITY", "High");

            default:
                return "---";
        }
    }

    public void onButtonClick01()
    {
        GameRoot.addLockstepEvent(new AL_MergerTogglePriorityEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, 0));
    }
    
    public void onButtonClick02()
    {
        GameRoot.addLockstepEvent(new AL_MergerTogglePriorityEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, 1));
    }
    
    public void onButtonClick03()
    {
        GameRoot.addLockstepEvent(new AL_MergerTogglePriorityEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, 2));
    }
    
}
