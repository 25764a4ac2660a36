/*
 * Drives the screen panel of a construction warehouse and defines the two lockstep events its
 * buttons send. Each updatePanel call polls the native entity by relatedEntityId and returns early
 * when that query fails. It then sets the progress bar on every poll, rebuilds the per-template
 * material and rubble counts at most once per second, and redraws status text and button states
 * only when the reserved-area or empty-mode byte changes. The destroy and empty buttons do not
 * change the warehouse directly; they queue events. Each event's processEvent later checks that
 * the sending character exists before passing both ids to a native function.
 */
using System.Runtime.InteropServices;
using MessagePack;

public class SPP_ConstructionWarehouse : ScreenPanelProfile_Native
{
    public UIText uiText_content_material;
    public UIText uiText_content_rubble;
    public UIText uiText_status;
    public UIText uiText_recyclingInfo;
    public UnityEngine.UI.Image uiImage_recyclingProgress;

    public UnityEngine.UI.Button uiButton_manageInventory;
    public UnityEngine.UI.Button uiButton_destroyContent;
    public UnityEngine.UI.Button uiButton_emptyWH;

    public UIText uiText_emptyWH_header;
    public UIText uiText_emptyWH_subtext;

    public UnityEngine.GameObject uiContainer_destroyContentSubFrame;

    /// <summary>
    /// Game time of the last count rebuild; starting at 0 means the first rebuild happens once
    /// Time.time passes 1 second.
    /// </summary>
    float lastUpdatedItemCounts = 0f;
    bool _cache_hasSetRecyclingText = false;

    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);
        // The confirmation sub-frame starts hidden; onClick_destroyContent shows it and both
        // answers hide it again.
        uiContainer_destroyContentSubFrame.SetActive(false);
    }
    public override void updatePanel()
    {
        ConstructionWarehousePollingUpdateData pollingData = new ConstructionWarehousePollingUpdateData();
        if (ConstructionWarehouseGO.constructionWarehouseEntity_queryPollingData(relatedEntityId, ref pollingData) == IOBool.iofalse)
        {
            return;
        }

        refreshGenericScreenPanelData(pollingData.genericData);

        if (!_cache_hasSetRecyclingText)
        {
            uiText_recyclingInfo.setText(PoMgr._po("SPP_CWH_RECYCLING_INFO", "{0} items / second", relatedBOT.constructionWarehouse_recyclingSpeedItemsPerSecond));
            _cache_hasSetRecyclingText = false;
        }
        uiImage_recyclingProgress.fillAmount = pollingData.uiProgress;

        // Throttle: with lastUpdatedItemCounts at 10.0, a poll at 10.5 skips the rebuild and one
        // at 11.2 rebuilds, because 11.0 < 11.2.
        if (lastUpdatedItemCounts + 1f < UnityEngine.Time.time)
        {
            // Each template adds one line prefixed with a newline, so the text opens with an empty
            // line followed by one name count/max line per template.
            string cString = "";
            foreach (var kvp in ItemTemplateManager.getAllConstructionMaterialItemTemplates())
            {
                ItemTemplate itemTemplate = kvp.Value;
                int itemCount = 0;
                int itemMaxCount = 0;
                // The fourth argument is iotrue for material templates here and iofalse for rubble
                // below; results come back through the ref parameters, which stay 0 if the call
                // leaves them untouched.
                ConstructionWarehouseGO.constructionWarehouseEntity_queryItemData(relatedEntityId, itemTemplate.id, IOBool.iotrue, ref itemCount, ref itemMaxCount);
                cString += "\n" + PoMgr._po("SPP_CWH_ITEM_DATA", "{0}: {1}/{2}", itemTemplate.name, itemCount, itemMaxCount);
            }

            uiText_content_material.setText(cString);

            cString = "";
            foreach (var kvp in ItemTemplateManager.getAllConstructionRubbleItemTemplates())
            {
                ItemTemplate itemTemplate = kvp.Value;
                int itemCount = 0;
                int itemMaxCount = 0;
                ConstructionWarehouseGO.constructionWarehouseEntity_queryItemData(relatedEntityId, itemTemplate.id, IOBool.iofalse, ref itemCount, ref itemMaxCount);
                cString += "\n" + PoMgr._po("SPP_CWH_ITEM_DATA", "{0}: {1}/{2}", itemTemplate.name, itemCount, itemMaxCount);
            }

            uiText_content_rubble.setText(cString);

            lastUpdatedItemCounts = UnityEngine.Time.time;
        }

        // Both caches start at 255, so the first poll writes status and buttons unless both polled
        // bytes are also 255; after that, text is rewritten only when either flag changes.
        if (_cache_hasReservedArea != pollingData.hasReservedArea || _cache_isInEmptyMode != pollingData.isInEmptyMode)
        {
            if (pollingData.hasReservedArea == 1)
            {
                if (pollingData.isInEmptyMode == 0)
                {
                    uiText_status.setText(PoMgr._po("SPP_WH_STATUS_OPERATIONAL", "Warehouse is operational."));
                    uiText_emptyWH_header.setText(PoMgr._po("SPP_WH_EMPTY_BTN_HDR_EMPTY", "Empty Warehouse"));
                    uiText_emptyWH_subtext.setText(PoMgr._po("SPP_WH_EMPTY_BTN_TXT_SHIPPING", "Ship content to nearest warehouse"));
                }
                else
                {
                    uiText_status.setText(PoMgr._po("SPP_WH_STATUS_EMPTYING", "Warehouse is being emptied by transport ships and is not available for construction pick-ups. Rubble recycling is paused during this state."));
                    uiText_emptyWH_header.setText(PoMgr._po("SPP_WH_EMPTY_BTN_HDR_NOT_EMPTYING", "Cancel Empty Warehouse"));
                    uiText_emptyWH_subtext.setText(PoMgr._po("SPP_WH_EMPTY_BTN_TXT_NOT_EMPTYING", "Content is shipped to the nearest warehouse"));
                }

                uiButton_manageInventory.interactable = true;
                uiButton_destroyContent.interactable = true;
                uiButton_emptyWH.interactable = true;
            }
            else
            {
                // Without a reserved area all three buttons are disabled, and the empty-button
                // header and subtext keep whatever was last written to them.
                uiText_status.setText(PoMgr._po("SPP_WH_STATUS_RA_BLOCKED", "Take off and landing paths above warehouse are blocked. The area up to the sky needs to be fully empty before the warehouse becomes operational."));
                uiButton_manageInventory.interactable = false;
                uiButton_destroyContent.interactable = false;
                uiButton_emptyWH.interactable = false;
            }

            // Caches are updated only inside this branch, after the UI has been brought in line
            // with the polled state.
            _cache_hasReservedArea = pollingData.hasReservedArea;
            _cache_isInEmptyMode = pollingData.isInEmptyMode;
        }
    }

    public void onClick_manageInventory()
    {
        ConstructionWarehouseInventoryFrame.showFrame(relatedEntityId);
    }
    public void onClick_destroyContent()
    {
        uiContainer_destroyContentSubFrame.SetActive(true);
    }
    public void onClick_destroyContent_yes()
    {
        // The destroy is queued as a lockstep event carrying the client character's username hash
        // rather than applied here; the sub-frame closes right after queuing.
        GameRoot.addLockstepEvent(new ConstructionWarehouseDestroyContentEvent(relatedEntityId, GameRoot.getClientCharacter().usernameHash));
        uiContainer_destroyContentSubFrame.SetActive(false);
    }
    public void onClick_destroyContent_no()
    {
        uiContainer_destroyContentSubFrame.SetActive(false);
    }
    public void onClick_emptyWH()
    {
        // Queues the toggle without confirmation; the panel shows the new mode only when a later
        // poll reports a changed isInEmptyMode.
        GameRoot.addLockstepEvent(new ConstructionWarehouseToggleEmptyEvent(relatedEntityId, GameRoot.getClientCharacter().usernameHash));
    }

    byte _cache_hasReservedArea = 255;
    byte _cache_isInEmptyMode = 255;
}
[MessagePackObject(false)]
public class ConstructionWarehouseDestroyContentEvent : GameRoot.LockstepEvent
{
    /// <summary>
    /// Native handler called from processEvent with the event's entity id and character hash.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void constructionWarehouseEntity_processDestroyContentEvent(ulong entityId, ulong characterHash);
    /// <summary>
    /// MessagePack keys 0 and 1 fix the serialized positions of entityId and characterHash.
    /// </summary>
    [Key(0)]
    public ulong entityId;
    [Key(1)]
    public ulong characterHash;

    public ConstructionWarehouseDestroyContentEvent(ulong entityId, ulong characterHash)
    {
        this.entityId = entityId;
        this.characterHash = characterHash;
    }
    public override void processEvent()
    {
        // If the hash matches no known character, the event is logged and dropped without calling
        // the native handler.
        if (CharacterManager.getByUsernameHash(characterHash) == null)
        {
            UnityEngine.Debug.LogWarning("ConstructionWarehouseDestroyContentEvent: missing character hash \"" + characterHash + "\"");
            return;
        }
        constructionWarehouseEntity_processDestroyContentEvent(entityId, characterHash);
    }

}
[MessagePackObject(false)]
public class ConstructionWarehouseToggleEmptyEvent : GameRoot.LockstepEvent
{
    [DllImport("FoundryNative")]
    public static extern void constructionWarehouseEntity_processToggleEmptyEvent(ulong entityId, ulong characterHash);
    /// <summary>
    /// Same key layout as the destroy event: entityId at key 0, characterHash at key 1.
    /// </summary>
    [Key(0)]
    public ulong entityId;
    [Key(1)]
    public ulong characterHash;

    public ConstructionWarehouseToggleEmptyEvent(ulong entityId, ulong characterHash)
    {
        this.entityId = entityId;
        this.characterHash = characterHash;
    }
    public override void processEvent()
    {
        // Same guard as the destroy event: an unknown character hash logs a warning and skips the
        // native toggle.
        if (CharacterManager.getByUsernameHash(characterHash) == null)
        {
            UnityEngine.Debug.LogWarning("ConstructionWarehouseToggleEmptyEvent: missing character hash \"" + characterHash + "\"");
            return;
        }
        constructionWarehouseEntity_processToggleEmptyEvent(entityId, characterHash);
    }

}
