/*
 * Runs a notification queue of its own, separate from NotificationManager's, for research
 * completions, sky platform upgrades and generic messages. Each research completion enqueues one
 * main entry followed by one entry per unlocked item or effect, and the follow-up entries have
 * zero delay so they show back to back. Update shows one entry at a time: it waits out the head's
 * delay, instantiates a NotificationObject, initialises it from the research template or from the
 * stored header, content and icon, dequeues it, then fades it in, waits the entry's timer, fades
 * it out and destroys it. Unlike NotificationManager, the delay countdown here keeps running while
 * the info database is open; only the visible timer pauses.
 */
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;
using UnityEngine.UI;

public class NotificationManager_ResearchComplete : MonoBehaviour
{
    public GameObject notificationContainer;
    public CanvasGroup parentCanvasGroup;

    /// <summary>
    /// Queue entry in one of two forms: with rt set, the notification builds its research text from
    /// the template; with rt null, the header, content and icon fields are shown as given.
    /// </summary>
    public class QueuedResearchCompleteNotificationData
    {
        public float timeBeforePopUp = 0f;
        public float notificationTimer = 0f;

        public ResearchTemplate rt = null;

        public string header = "";
        public string content = "";
        public Sprite icon;

        public QueuedResearchCompleteNotificationData(ResearchTemplate rt, float timeBeforePopUp, float notificationTimer)
        {
            this.timeBeforePopUp = timeBeforePopUp;
            this.notificationTimer = notificationTimer;
            this.rt = rt;
        }

        public QueuedResearchCompleteNotificationData(float timeBeforePopUp, float notificationTimer, string header, string content, Sprite icon)
        {
            this.timeBeforePopUp = timeBeforePopUp;
            this.notificationTimer = notificationTimer;
            this.header = header;
            this.content = content;
            this.icon = icon;
        }
    }

    Queue<QueuedResearchCompleteNotificationData> queue_researchCompleteNotifications = new Queue<QueuedResearchCompleteNotificationData>();

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; every static queue method needs it set.
    /// </summary>
    static NotificationManager_ResearchComplete singleton;


    /// <summary>
    /// Alpha changes by deltaTime / 0.75 per frame, so each fade takes 0.75 seconds.
    /// </summary>
    const float fadeTimeSec = 0.75f;



    /// <summary>
    /// Visible time of the shown entry, copied from its queue entry when it is instantiated.
    /// </summary>
    private float perNotificationTimer = 10f;

    private NotificationObject activeNotification;
    private float currentlyActiveNotificationTimer = 0f;

    bool fadeOut = false;

    private void Awake()
    {
        singleton = this;
        parentCanvasGroup.alpha = 0f;
    }

    /// <summary>
    /// Enqueue order: the main research entry, then one entry per crafting unlock, then one per set
    /// flag in the order mining hardness, inventory size, crafting speed, drill speed and jetpack,
    /// then one per ore scanner unlock. Only the main entry gets delayTimer; follow-ups use
    /// notificationTimerSubEntries. A research with two recipe unlocks and the jetpack flag adds
    /// four entries, visible 10 + 5 + 5 + 5 seconds by default plus fades.
    /// </summary>
    public static void queueResearchCompleteNotification(ResearchTemplate rt, float notificationTimer = 10f, float notificationTimerSubEntries = 5f, float delayTimer = 0f)
    {
        singleton.queue_researchCompleteNotifications.Enqueue(new QueuedResearchCompleteNotificationData(rt, delayTimer, notificationTimer));
        // Each crafting unlock uses its recipe's own icon and name.
        foreach (var cr in rt.list_craftingUnlocks)
        {
            singleton.queue_researchCompleteNotifications.Enqueue(new QueuedResearchCompleteNotificationData(0f, notificationTimerSubEntries, PoMgr._po("NOTIFICATION_HEADER_RESEARCH_COMPLETE_CR", "New crafting recipe!"), PoMgr._po("NOTIFICATION_CONTENT_RESEARCH_COMPLETE_CR", "Unlocked: \"{0}\"", cr.name), cr.icon));
        }
        // Mining hardness uses a shared icon; the other flag entries below use the research's
        // icon.
        if(rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.MINING_HARDNESS))
        {
            singleton.queue_researchCompleteNotifications.Enqueue(new QueuedResearchCompleteNotificationData(0f, notificationTimerSubEntries, PoMgr._po("NOTIFICATION_HEADER_RESEARCH_COMPLETE_MINING_HARDNESS", "Mining Force increased!"), PoMgr._po("NOTIFICATION_CONTENT_RESEARCH_COMPLETE_MINING_HARDNESS", "Unlocked: Mining Force Level {0}", rt.miningHardness_unlockedLevel), ResourceDB.resourceLinker.icon_miningForceUnlock));
        }
        if(rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.INVENTORY_SIZE))
        {
            singleton.queue_researchCompleteNotifications.Enqueue(new QueuedResearchCompleteNotificationData(0f, notificationTimerSubEntries, PoMgr._po("NOTIFICATION_HEADER_RESEARCH_COMPLETE_INV_SIZE", "Inventory size increased!"), PoMgr._po("NOTIFICATION_CONTENT_RESEARCH_COMPLETE_INV_SIZE", "Unlocked: +{0} inventory slots", rt.inventorySize_additionalInventorySlots), rt.icon));
        }
        if(rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.CHARACTER_CRAFTING_SPEED))
        {
            // The speed value is a fixed-point field that toFPM formats with two decimals.
            singleton.queue_researchCompleteNotifications.Enqueue(new QueuedResearchCompleteNotificationData(0f, notificationTimerSubEntries, PoMgr._po("NOTIFICATION_HEADER_RESEARCH_COMPLETE_CRAFTING_SPEED", "Crafting speed increased!"), PoMgr._po("NOTIFICATION_CONTENT_RESEARCH_COMPLETE_CRAFTING_SPEED", "Unlocked: +{0}% Character crafting speed", rt.characterCraftingSpeed_additionalDecrementPercentage_fpm.toFPM(2)), rt.icon));
        }
        if(rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.MINING_DRILL_SPEED))
        {
            // The multiplier is scaled by 100 before formatting so the text shows it as a
            // percentage of the original mining time.
            singleton.queue_researchCompleteNotifications.Enqueue(new QueuedResearchCompleteNotificationData(0f, notificationTimerSubEntries, PoMgr._po("NOTIFICATION_HEADER_RESEARCH_COMPLETE_DRILL_SPEED", "Mining speed increased!"), PoMgr._po("NOTIFICATION_CONTENT_RESEARCH_COMPLETE_DRILL_SPEED", "Unlocked: Character mining time has been reduced to {0}% of original time.", (rt.miningDrillSpeed_miningTimeMultiplier_fpm * 100L).toFPM(2)), rt.icon));
        }
        if(rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.UNLOCKS_JETPACK))
        {
            singleton.queue_researchCompleteNotifications.Enqueue(new QueuedResearchCompleteNotificationData(0f, notificationTimerSubEntries, PoMgr._po("NOTIFICATION_HEADER_RESEARCH_COMPLETE_JETPACK", "Jetpack unlocked!"), PoMgr._po("NOTIFICATION_CONTENT_RESEARCH_COMPLETE_JETPACK", "Unlocked: Jetpack for all characters"), rt.icon));
        }
        // Each ore in the list gets its own entry, named after that ore.
        if(rt.list_oreScannerTbtUnlocks.Count > 0)
        {
            foreach(var ore in rt.list_oreScannerTbtUnlocks)
            {
                singleton.queue_researchCompleteNotifications.Enqueue(new QueuedResearchCompleteNotificationData(0f, notificationTimerSubEntries, PoMgr._po("NOTIFICATION_HEADER_RESEARCH_COMPLETE_ORE_SCANNER", "Ore Scanner Mode unlocked!"), PoMgr._po("NOTIFICATION_CONTENT_RESEARCH_COMPLETE_ORE_SCANNER", "Unlocked: {0} Ore Scanning", ore.name), rt.icon));
            }
        }
    }

    /// <summary>
    /// For endless upgrades the header appends the completed count through the "{0} ({1})" format,
    /// so a name with 3 completed upgrades gives "name (3)"; otherwise the header is just the name.
    /// </summary>
    public static void queueSkyPlatformUpgradeCompleteNotification(SkyPlatformUpgradeTemplate sput, int amountCompletedUpgrades, float notificationTimer = 10f, float delayTimer = 0f)
    {
        string cHeader = sput.name;
        if(sput.isEndless)
        {
            cHeader = PoMgr._po("NOTIFICATION_HEADER_SPUT_COMPLETE_ENDLESS", "{0} ({1})", sput.name, amountCompletedUpgrades);
        }
        singleton.queue_researchCompleteNotifications.Enqueue(new QueuedResearchCompleteNotificationData(delayTimer, notificationTimer, cHeader, PoMgr._po("NOTIFICATION_TXT_SPUT_COMPLETE", "Space station upgrade complete!"), sput.icon));
    }

    /// <summary>
    /// Queues free-form text as an entry with rt null.
    /// </summary>
    public static void queueGenericNotification(float delay, float timeVisible, string header, string msg, Sprite icon)
    {
        singleton.queue_researchCompleteNotifications.Enqueue(new QueuedResearchCompleteNotificationData(delay, timeVisible, header, msg, icon));
    }

    private void Update()
    {
        if(activeNotification != null)
        {
            // Fade-in runs until alpha is approximately 1, with no sound, before the visible timer
            // starts.
            if (!fadeOut && !Mathf.Approximately(parentCanvasGroup.alpha, 1f))
            {
                float currAlpha2 = parentCanvasGroup.alpha;
                currAlpha2 += Time.deltaTime / fadeTimeSec;
                currAlpha2 = Mathf.Clamp01(currAlpha2);
                parentCanvasGroup.alpha = currAlpha2;
            }
            else
            {
                if (fadeOut)
                {
                    if (!Mathf.Approximately(parentCanvasGroup.alpha, 0f))
                    {
                        float currAlpha2 = parentCanvasGroup.alpha;
                        currAlpha2 -= Time.deltaTime / fadeTimeSec;
                        currAlpha2 = Mathf.Clamp01(currAlpha2);
                        parentCanvasGroup.alpha = currAlpha2;
                    }
                    else
                    {
                        // Once transparent, the notification is destroyed and the state reset so
                        // the next queued entry can be shown.
                        Destroy(activeNotification.gameObject);
                        activeNotification = null;
                        fadeOut = false;
                        currentlyActiveNotificationTimer = 0f;
                    }
                }
                else
                {
                    // Only the visible timer pauses while the info database is open.
                    if (InfoDatabaseFrame.isActive())
                    {
                        return;
                    }
                    currentlyActiveNotificationTimer += Time.deltaTime;
                    if (currentlyActiveNotificationTimer > perNotificationTimer)
                    {
                        fadeOut = true;
                    }
                }
            }
        }
        else
        {
            if (queue_researchCompleteNotifications.Count == 0)
            {
                return; // nothing left to do
            }
            var queueHead = queue_researchCompleteNotifications.Peek();
            // The countdown is clamped at 0, so the entry pops up on the frame after the delay
            // runs out.
            if (!Mathf.Approximately(queueHead.timeBeforePopUp, 0f))
            {
                queueHead.timeBeforePopUp -= Time.deltaTime;
                queueHead.timeBeforePopUp = Mathf.Max(queueHead.timeBeforePopUp, 0f);
                return;
            }
            var obj = GameObject.Instantiate(ResourceDB.ui_notificationObject, singleton.notificationContainer.transform, false).GetComponent<NotificationObject>();
            // Picks the init overload by entry form: the template overload for research entries,
            // the text overload otherwise.
            if(queueHead.rt != null)
            {
                obj.init(queueHead.rt);
            }
            else
            {
                obj.init(queueHead.icon, queueHead.header, queueHead.content);
            }
            singleton.activeNotification = obj;
            singleton.perNotificationTimer = queueHead.notificationTimer; // we need to capture it at this state of the queue head, so that we can dequeue directly.
            singleton.currentlyActiveNotificationTimer = 0f;
            // The entry is dequeued only after the object and timers have taken its data.
            queue_researchCompleteNotifications.Dequeue();
        }
    }

    private void OnDestroy()
    {
        singleton = null;
    }
}
