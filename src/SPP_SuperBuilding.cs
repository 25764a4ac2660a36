/*
 * Drives the screen panel of a super building under construction. When state, level, remaining
 * time or inventory hash changes, each poll rewrites the requirement text and the two buttons.
 * States 0 and 1 list delivered against required items for the next level, states 2 and 3 show the
 * remaining construction time, and state 4 shows a max-level message once and then stops updating.
 * The click handlers queue lockstep events for construction and quick insert, or toggle the
 * inventory frame.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class SPP_SuperBuilding : ScreenPanelProfile_Native
{
    public UIText uiText_requirements;
    public UIText uiText_constructionButton;

    public GameObject constructionButton;
    public GameObject manageInventoryButton;

    /// <summary>
    /// Native entry point that reads how many of one item template the building inventory holds; it
    /// takes the entity pointer from the polled data, not the entity id.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void superBuildingEntity_tryGetInventoryEntry(ulong superBuildingPtr, ulong itemTemplateId, ref uint amountOut);

    /// <summary>
    /// All caches start at their maximum so the first poll rebuilds the text and the buttons.
    /// </summary>
    private int _cache_currentState = int.MaxValue;
    private int _cache_level = int.MaxValue;
    private long _cache_constructionTimeRemainingMs_fpm = long.MaxValue;
    private ulong _cache_inventoryHash = ulong.MaxValue;

    public override void updatePanel()
    {
        ////////////////////////
        ////GET POLLING DATA///
        //////////////////////
        SuperBuildingConstructionUpdateData data = new SuperBuildingConstructionUpdateData();
        // A failed query skips the poll and leaves the panel unchanged.
        if (SuperBuildingConstructionSiteGO.superBuildingEntity_queryConstructionPollingData(relatedEntityId, ref data) == IOBool.iofalse) return;

        ////////////////////////////////////////////////////////////
        ////PANEL BUTTONS: REFRESH DATA WITH GENERIC SCREEN PANEL///
        //////////////////////////////////////////////////////////
        refreshGenericScreenPanelData(data.genericData);

        //////////////////////
        ////CHECK: STATE ///
        ////////////////////
        if(data.currentState == 4 && _cache_currentState != data.currentState)
        {
            // State 4 is handled once: the message is set, the construction button hidden and the
            // state cached, after which the next line returns on every poll.
            uiText_requirements.setText(PoMgr._po("SPP_SUPER_BUILDING_MAX_LEVEL_REACHED", "MAX LEVEL\nREACHED"));
            constructionButton.SetActive(false);
            _cache_currentState = data.currentState;
            return;
        }
        if (data.currentState == 4) return;

        if (_cache_currentState != data.currentState
            || _cache_level != data.level
            || _cache_constructionTimeRemainingMs_fpm != data.constructionTimeRemainingMs_fpm
            || _cache_inventoryHash != data.inventoryHash)
        {
            string str = "";
            if (data.currentState == 0 || data.currentState == 1)
            {
                manageInventoryButton.SetActive(true);
                // Requirements are read from the next level's entry, index level + 1.
                BuildableObjectTemplate.SuperBuildingRequirement[] arr = relatedBOT.superBuilding_levels[data.level + 1].requirements;
                for (int i = 0; i < arr.Length; i++)
                {
                    ItemTemplate itemTemplate = arr[i].itemTemplate;

                    uint itemTemplateInventoryAmount = 0;
                    // The amount starts at 0 and is passed by reference to the native call, then
                    // shown as delivered/required, for example 40/100 after the item name.
                    superBuildingEntity_tryGetInventoryEntry(data.entityPtr, itemTemplate.id, ref itemTemplateInventoryAmount);

                    str += itemTemplate.name + ": " + itemTemplateInventoryAmount.ToString() + "/" + arr[i].amount.ToString() + "\n";
                }

                if (data.currentState == 1)
                {
                    //state of finished inventory
                    constructionButton.SetActive(true);

                    // If the next level has zero construction time there is no timed phase, so the
                    // button reads FINISH instead of START.
                    if(relatedBOT.superBuilding_levels[data.level + 1].constructionTimeSec != 0)
                    {
                        uiText_constructionButton.setText(PoMgr._po("SPP_SUPER_BUILDING_START_CONSTRUCTION", "START CONSTRUCTION"));
                    }
                    else
                    {
                        uiText_constructionButton.setText(PoMgr._po("SPP_SUPER_BUILDING_FINISH_CONSTRUCTION", "FINISH CONSTRUCTION"));
                    }
                }
                else
                {
                    //just an item requirement list, no button needed
                    constructionButton.SetActive(false);
                }
            }
            else if (data.currentState == 2 || data.currentState == 3)
            {
                //state of under construction
                int sec = Mathf.RoundToInt(data.constructionTimeRemainingMs_fpm / 10000 / 1000);
                // The remaining time is divided by 10000 and then by 1000 in integer arithmetic,
                // which truncates to whole seconds: 754320000 gives 75432, then 75, shown as 1min
                // 15sec.
                str += PoMgr._po("SPP_SUPER_BUILDING_REMAINING_TIME", "Remaining construction time: {0}min {1}sec", 
                    (sec / 60), (sec % 60));

                if (data.currentState == 2)
                {
                    //is in delay
                    constructionButton.SetActive(false);
                }
                else if(data.currentState == 3)
                {
                    //is ready
                    constructionButton.SetActive(true);
                    // In state 3 the timer has run out, so the same button is shown to finish
                    // construction.
                    uiText_constructionButton.setText(PoMgr._po("SPP_SUPER_BUILDING_FINISH_CONSTRUCTION", "FINISH CONSTRUCTION"));
                }

                // The inventory button is hidden while building.
                manageInventoryButton.SetActive(false);
            }

            // For states outside 0 to 3 the text is cleared, and the buttons keep their previous
            // visibility.
            uiText_requirements.setText(str);
            _cache_currentState = data.currentState;
            _cache_level = data.level;
            _cache_constructionTimeRemainingMs_fpm = data.constructionTimeRemainingMs_fpm;
            _cache_inventoryHash = data.inventoryHash;
        }
        
    }

    public void onClick_manageInventory()
    {
        // Toggles the inventory frame for this entity, passing its template along.
        SuperBuildingManageInventoryFrame.toggleFrame(relatedEntityId, relatedBOT);
    }

    public void onClick_construction()
    {
        // One event type serves both the START and FINISH labels; it carries the entity id and the
        // local player's username hash.
        GameRoot.addLockstepEvent(new SuperBuildingStartOrFinishConstructionEvent(relatedEntityId, GameRoot.getClientCharacter().usernameHash));
    }

    public void onClick_quickInsert()
    {
        // Queues a quick-insert lockstep event for this entity with the local player's username
        // hash.
        GameRoot.addLockstepEvent(new SuperBuildingQuickInsertEvent(relatedEntityId, GameRoot.getClientCharacter().usernameHash));
    }
}
