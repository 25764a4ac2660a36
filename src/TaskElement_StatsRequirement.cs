/*
 * Checks a task step against counters kept by the native FoundryNative stat manager, choosing the
 * counter by statType. The counter is either a custom stat looked up by statId, or a per-item
 * count of producer-made, world-decor-dropped or player-made items keyed by the item template's
 * running index. validate compares that counter with requiredCount, and getPreString shows the
 * same counter capped at requiredCount as "count/required". ExternalMethod with statId 0 defers to
 * a conveyor-belt check in BuildingManager. Nothing beyond the base task data is saved; progress
 * is read live from the native counters on each call.
 */
using UnityEngine;
using Newtonsoft.Json;
using static CubeSavegame.TaskSystemData;

public class TaskElement_StatsRequirement : TaskElement
{
    private StatType statType;
    /// <summary>
    /// Hash passed to the custom stat counter; for ExternalMethod the value 0 is what selects the
    /// conveyor check.
    /// </summary>
    private ulong statId;
    private long requiredCount;
    /// <summary>
    /// Item template identifier, resolved again on every validate and getPreString call for the
    /// three item-counter types; Custom and ExternalMethod ignore it.
    /// </summary>
    private string relatedIdentifier = "";
    
    public TaskElement_StatsRequirement(int uniqueId, int priority, string description, string infoDbMessage, string infoDbMessageToUnlock, StatType statType, ulong statId, long requiredCount, string relatedIdentifier)
        : base(uniqueId, priority, description, infoDbMessage, infoDbMessageToUnlock)
    {
        this.statType = statType;
        this.statId = statId;
        this.requiredCount = requiredCount;
        this.relatedIdentifier = relatedIdentifier;
    }   

    /// <summary>
    /// Returns true once the selected counter reaches requiredCount. For example, 12 produced items
    /// against a requirement of 10 passes, and a requirement of 0 passes with a zero count.
    /// </summary>
    public override bool validate()
    {
        if(statType == StatType.Custom)
        {
            return (statManager_getStatCounter(statId) >= requiredCount);
        }
        else if(statType == StatType.ProducerCreatedItems)
        {
            ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(relatedIdentifier);
            if(itemTemplate == null)
                Debug.LogError("TaskElement_StatsRequirement.validate(1): invalid item template identifier " + relatedIdentifier);
            // The per-item counters are indexed by the template's _runningTypeIdx_all cast to
            // uint; the other two item branches use the same index.
            return (statManager_getProducerCreatedItemCounter((uint)itemTemplate._runningTypeIdx_all) >= requiredCount);
        }
        else if(statType == StatType.WorldDecorDrops)
        {
            ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(relatedIdentifier);
            if(itemTemplate == null)
                Debug.LogError("TaskElement_StatsRequirement.validate(2): invalid item template identifier " + relatedIdentifier);
            return (statManager_getWorldDecorDropCounter((uint)itemTemplate._runningTypeIdx_all) >= requiredCount);
        }
        else if(statType == StatType.PlayerCreatedItems)
        {
            ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(relatedIdentifier);
            if(itemTemplate == null)
                Debug.LogError("TaskElement_StatsRequirement.validate(3): invalid item template identifier " + relatedIdentifier);
            return (statManager_getPlayerCreatedItemCounter((uint)itemTemplate._runningTypeIdx_all) >= requiredCount);
        }
        else if(statType == StatType.ExternalMethod && statId == 0)
        {
            // special case to implement building the conveyor belt from scratch as a task
            return (BuildingManager.buildingManager_validateConveyorTask() == IOBool.iotrue);
        }
        else
        {
            Debug.LogError("MISSING IMPLEMENTATION!");
        }
        // Reached after logging for unknown stat types, and also by ExternalMethod with a nonzero
        // statId, which skips every branch, so validate returns false for them.
        return false;
    }

    /// <summary>
    /// Only the task with uniqueId 173 reacts here; every other task completion does nothing in
    /// this class.
    /// </summary>
    public override void onTaskComplete()
    {
        if(uniqueId == 173)
        {
            // we need to specal case this event so that once the player smelts 1 copper plate, 
            // we can make a call to make the narrative event show up
            NarrativeSystem.activateNarrativeTrigger("NARRATIVE_CR_SMELTER", false);
        }
    }

    /// <summary>
    /// Uses the same dispatch as validate, but clamps the count so the text never overshoots: 15
    /// made against 10 required shows "10/10".
    /// </summary>
    public override string getPreString()
    {
        if(statType == StatType.Custom)
        {
            long count = statManager_getStatCounter(statId);
            if(count > requiredCount)
                count = requiredCount;
            return string.Format("{0}/{1}", count, requiredCount);
        }
        else if(statType == StatType.ProducerCreatedItems)
        {
            ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(relatedIdentifier);
            if(itemTemplate == null)
                Debug.LogError("TaskElement_StatsRequirement.validate(1): invalid item template identifier " + relatedIdentifier);
            long count = statManager_getProducerCreatedItemCounter((uint)itemTemplate._runningTypeIdx_all);
            if(count > requiredCount)
                count = requiredCount;
            return string.Format("{0}/{1}", count, requiredCount);
        }
        else if(statType == StatType.WorldDecorDrops)
        {
            ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(relatedIdentifier);
            if(itemTemplate == null)
                Debug.LogError("TaskElement_StatsRequirement.validate(2): invalid item template identifier " + relatedIdentifier);
           long count = statManager_getWorldDecorDropCounter((uint)itemTemplate._runningTypeIdx_all);
            if(count > requiredCount)
                count = requiredCount;
            return string.Format("{0}/{1}", count, requiredCount);
        }
        else if(statType == StatType.PlayerCreatedItems)
        {
            ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(relatedIdentifier);
            if(itemTemplate == null)
                Debug.LogError("TaskElement_StatsRequirement.validate(3): invalid item template identifier " + relatedIdentifier);
            long count = statManager_getPlayerCreatedItemCounter((uint)itemTemplate._runningTypeIdx_all);
            if(count > requiredCount)
                count = requiredCount;
            return string.Format("{0}/{1}", count, requiredCount);
        }
        else if(statType == StatType.ExternalMethod)
        {
            // ExternalMethod reads the base isCompleted flag here for any statId, instead of
            // calling the conveyor check again.
            if(isCompleted)
                return "1/1";
            else
                return "0/1";
        }
        else
        {
            Debug.LogError("TaskElement_StatsRequirement.getPreString: missing implementation!");
        }
        // Unknown stat types log an error and display an empty string.
        return "";
    }

    /// <summary>
    /// Native counter queries; each returns a signed 64-bit count that is compared directly with
    /// requiredCount.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint = "statManager_getStatCounter")]
    public static extern long statManager_getStatCounter(ulong identifierHash);
    [System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint = "statManager_getProducerCreatedItemCounter")]
    public static extern long statManager_getProducerCreatedItemCounter(uint runningIdx);
    [System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint = "statManager_getWorldDecorDropCounter")]
    public static extern long statManager_getWorldDecorDropCounter(uint runningIdx);
    [System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint = "statManager_getPlayerCreatedItemCounter")]
    public static extern long statManager_getPlayerCreatedItemCounter(uint runningIdx);

    /// <summary>
    /// Left empty: validate and getPreString recompute from the native counters on every call, so
    /// there is no local flag to force.
    /// </summary>
    public override void overrideAsComplete()
    {
        
    }

    // Save & Load
    override protected void onSavegameInit(TaskData data)
    {
        
    }

    /// <summary>
    /// Only the base task fields are written into a TaskData_StatsRequirement, matching the empty
    /// onSavegameInit.
    /// </summary>
    public override TaskData toSavegame()
    {
        TaskData_StatsRequirement taskData = new TaskData_StatsRequirement();
        toSavegame(taskData);
        return taskData;
    }

    /// <summary>
    /// Byte-backed. validate and getPreString test these values, and any other value falls into
    /// their error branches.
    /// </summary>
    public enum StatType : byte
    {
        Custom = 0,
        ProducerCreatedItems = 1,
        WorldDecorDrops = 2,
        PlayerCreatedItems = 3,
        ExternalMethod = 4,
    }
}
