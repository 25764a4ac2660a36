/*
 * Tracks whether the character has one particular item template equipped, shown as a single 0/1
 * task step. validate asks CharacterManager and caches the answer in isDone. getPreString displays
 * that flag, overrideAsComplete forces it, and the savegame round-trip restores it.
 */
using UnityEngine;
using Newtonsoft.Json;
using static CubeSavegame.TaskSystemData;

public class TaskElement_ItemEquipped : TaskElement
{
    public ItemTemplate itemTemplate;
    public bool isDone;
    
    public TaskElement_ItemEquipped(int uniqueId, int priority, string description, string infoDbMessage, string infoDbMessageToUnlock, 
        string itemTemplateIdentifier)
        : base(uniqueId, priority, description, infoDbMessage, infoDbMessageToUnlock)
    {
        // A missing template is only logged, so itemTemplate stays null and is still passed to the
        // equipped check in validate.
        itemTemplate = ItemTemplateManager.getItemTemplate(itemTemplateIdentifier);
        if(itemTemplate == null)
            Debug.LogError("TaskElement_ItemEquipped: " + itemTemplateIdentifier + " not found!");
    }   

    public override bool validate()
    {
        isDone = CharacterManager.validateItemEquippedTask(itemTemplate);
        return isDone;
    }

    public override string getPreString()
    {
        return (isDone ? "1/1" : "0/1");
    }

    public override void overrideAsComplete()
    {
        isDone = true;
    }

    // Save & Load
    override protected void onSavegameInit(TaskData data)
    {
        TaskData_ItemEquipped taskData = (TaskData_ItemEquipped)data;
        isDone = taskData.isDone;        
    }

    public override TaskData toSavegame()
    {
        TaskData_ItemEquipped taskData = new TaskData_ItemEquipped();
        toSavegame(taskData);
        // The base toSavegame fills the shared task fields first; isDone is added afterwards and
        // read back by onSavegameInit.
        taskData.isDone = isDone;
        return taskData;
    }
}
