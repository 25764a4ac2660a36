/*
 * Lists the player's current tasks as entries and shows whether any of them carries detailed
 * information. The instance registers itself as the singleton in Awake and clears it in OnDestroy.
 * Init and both callbacks go through that singleton, so they need the frame to exist. A finished
 * priority group rebuilds the whole list, while a single finished task only marks its own entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskFrame : MonoBehaviour
{
    // SINGLETON
    static TaskFrame singleton;

    public GameObject container_taskEntries;
    public UIText uiText_detailsMsg;

    public GameObject infoBox_detailedInformation;
    List<TaskEntry> list_taskEntries = new List<TaskEntry>();

    public static void Init()
    {
        singleton.refreshFrame();
    }

    private void Awake()
    {
        singleton = this;
    }

    public static void refreshHotkeyText()
    {
        // Unlike the other static calls, this one returns quietly when no frame exists.
        if (singleton == null)
        {
            return;
        }
        singleton.uiText_detailsMsg.setText(PoMgr._po("TASK_FRAME_DETAILED_INFORMATION", "Press {0} for detailed information.", GameRoot.getHotkeyStringFromAction("Toggle Advanced Task Info Frame")));
    }

    private void refreshFrame()
    {
        // Old entries are destroyed first, so a rebuild never duplicates rows.
        foreach (TaskEntry entry in list_taskEntries)
        {
            Destroy(entry.gameObject);
        }
        list_taskEntries.Clear();

        TaskElement[] currentTasks = TaskSystem.getCurrentTasks();

        // With no task array, the frame hides itself.
        if (currentTasks == null)
        {
            gameObject.SetActive(false);
            return;
        }

        for (int i = 0; i < currentTasks.Length; i++)
        {
            TaskEntry entry = Instantiate(ResourceDB.ui_taskEntry, container_taskEntries.transform, false).GetComponent<TaskEntry>();
            entry.init(currentTasks[i]);
            list_taskEntries.Add(entry);
        }

        // Check for detailed info
        bool detailedInfoAvailable = false;
        foreach (TaskElement item in currentTasks)
        {
            // One task with a non-empty info message is enough to show the hint box.
            if (item.infoDbMessage.Length > 0) { detailedInfoAvailable = true; break; }
        }
        infoBox_detailedInformation.SetActive(detailedInfoAvailable);

        // Keeps the hotkey hint after the newly created entries in child order.
        uiText_detailsMsg.transform.SetAsLastSibling();
    }

    public static void taskCompleted_callback(int uniqueTaskId)
    {
        foreach (TaskEntry entry in singleton.list_taskEntries)
        {
            // Every entry with a matching id is marked, not just the first.
            if (entry.relatedTask.uniqueId == uniqueTaskId)
            {
                entry.markAsCompleted();
            }
        }
    }

    public static void priorityGroupCompleted_callback()
    {
        singleton.refreshFrame();
    }

    private void OnDestroy()
    {
        singleton = null;
    }

    public void onClick_showAdvancedTaskInfoFrame()
    {
        TaskSystem.toggleRelatedInfoDatabaseMessage();
    }
}
