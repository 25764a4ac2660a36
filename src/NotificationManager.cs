/*
 * Shows queued notifications one at a time in a container, fading a shared canvas group in and
 * out. Static queueNotification adds entries through the singleton set in Awake. Update waits out
 * the head entry's delay, instantiates a NotificationObject for it and dequeues it, then fades it
 * in, counts its visible time, fades it out and destroys it before the next one starts. While the
 * info database frame is active, neither the delay countdown nor the visible timer advances, and
 * that frame can read the active notification's linked page and ask it to fade out.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationManager : MonoBehaviour
{
    public GameObject notificationContainer;
    public UIText uiText_viewNotification;

    public CanvasGroup parentCanvasGroup;

    /// <summary>
    /// Pending notification; timeBeforePopUp is counted down in place while the entry is at the
    /// head of the queue.
    /// </summary>
    public class QueuedNotificationData
    {
        public string header = "";
        public string content = "";
        public Sprite icon;
        public InfoDatabaseTemplate relatedInfoDbPage;
        public float notificationTimer = 0f;
        public float timeBeforePopUp = 0f;

        public QueuedNotificationData(float timeBeforePopUp, string header, string content, Sprite icon, InfoDatabaseTemplate relatedInfoDbPage, float notificationTimer)
        {
            this.timeBeforePopUp = timeBeforePopUp;
            this.header = header;
            this.content = content;
            this.icon = icon;
            this.relatedInfoDbPage = relatedInfoDbPage;
            this.notificationTimer = notificationTimer;
        }

    }

    Queue<QueuedNotificationData> queue_notifications = new Queue<QueuedNotificationData>();

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static methods go through it, so
    /// queueNotification needs an instance to exist.
    /// </summary>
    static NotificationManager singleton;

    /// <summary>
    /// Alpha changes by deltaTime / 0.75 per frame, so a full fade from 0 to 1 takes 0.75 seconds.
    /// </summary>
    const float fadeTimeSec = 0.75f;

    /// <summary>
    /// Visible time of the active notification, copied from its queue entry when it is shown.
    /// </summary>
    private float perNotificationTimer = 10f;

    private NotificationObject activeNotification;
    private float currentlyActiveNotificationTimer = 0f;

    bool fadeOut = false;
    /// <summary>
    /// Set alongside fadeOut when the info database opening pops the notification, and reset once
    /// the notification is destroyed.
    /// </summary>
    bool fadeOutIsConsumed = false;

    private void Awake()
    {
        singleton = this;
        // The group starts transparent so the first notification fades in from 0.
        parentCanvasGroup.alpha = 0f;
    }

    public static void queueNotification(string header, string content, Sprite icon, InfoDatabaseTemplate relatedInfoDbPage, float notificationTimer, float delayTimer)
    {
        singleton.queue_notifications.Enqueue(new QueuedNotificationData(delayTimer, header, content, icon, relatedInfoDbPage, notificationTimer));
    }

    /// <summary>
    /// Makes the notification sound play once per notification, on its first fade-in frame.
    /// </summary>
    private bool isFirstFadeIn = true;
    private void Update()
    {
        if(activeNotification != null)
        {
            // Fade-in runs until alpha is approximately 1, and the visible timer starts only after
            // that.
            if (!fadeOut && !Mathf.Approximately(parentCanvasGroup.alpha, 1f))
            {
                float currAlpha2 = parentCanvasGroup.alpha;
                currAlpha2 += Time.deltaTime / fadeTimeSec;
                currAlpha2 = Mathf.Clamp01(currAlpha2);
                parentCanvasGroup.alpha = currAlpha2;
                if (isFirstFadeIn)
                {
                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_notification);
                    isFirstFadeIn = false;
                }
            }
            else
            {
                if (fadeOut)
                {
                    if (!Mathf.Approximately(parentCanvasGroup.alpha, 0f))
                    {
                        float currAlpha = parentCanvasGroup.alpha;
                        currAlpha -= Time.deltaTime / fadeTimeSec;
                        currAlpha = Mathf.Clamp01(currAlpha);
                        parentCanvasGroup.alpha = currAlpha;
                    }
                    else
                    {
                        // Once the group is transparent, the notification is destroyed and all
                        // per-notification state is reset so the queue can advance on the next
                        // frame.
                        Destroy(activeNotification.gameObject);
                        activeNotification = null;
                        fadeOut = false;
                        fadeOutIsConsumed = false;
                        currentlyActiveNotificationTimer = 0f;
                        isFirstFadeIn = true;
                    }
                }
                else
                {
                    // Returning here while the info database is open keeps the notification from
                    // expiring unseen.
                    if (InfoDatabaseFrame.isActive())
                    {
                        return;
                    }
                    currentlyActiveNotificationTimer += Time.deltaTime;
                    // With a 10 second timer, fade-out starts on the first frame the accumulated
                    // time exceeds 10.
                    if (currentlyActiveNotificationTimer > perNotificationTimer)
                    {
                        fadeOut = true;
                    }
                }
            }
        }
        else
        {
            if (queue_notifications.Count == 0)
            {
                return; // nothing left to do
            }
            if (InfoDatabaseFrame.isActive())
            {
                return;
            }
            var queueHead = queue_notifications.Peek();
            // The countdown is clamped at 0, so it reaches Approximately zero and the notification
            // pops up on the following frame.
            if (!Mathf.Approximately(queueHead.timeBeforePopUp, 0f))
            {
                queueHead.timeBeforePopUp -= Time.deltaTime;
                queueHead.timeBeforePopUp = Mathf.Max(queueHead.timeBeforePopUp, 0f);
                return;
            }
            var obj = GameObject.Instantiate(ResourceDB.ui_notificationObject, singleton.notificationContainer.transform, false).GetComponent<NotificationObject>();
            obj.init(queueHead.header, queueHead.content, queueHead.icon, queueHead.relatedInfoDbPage);
            singleton.activeNotification = obj;
            singleton.perNotificationTimer = queueHead.notificationTimer; // we need to capture it at this state of the queue head, so that we can dequeue directly.
            singleton.currentlyActiveNotificationTimer = 0f;
            // The entry is dequeued only after its data has been copied into the new object and
            // the timer fields.
            queue_notifications.Dequeue();
        }
    }

    /// <summary>
    /// Returns the active notification's linked page, or null when there is no manager or no active
    /// notification.
    /// </summary>
    public static InfoDatabaseTemplate getOverrideTemplateForInfoDbOpen()
    {
        if(singleton == null)
        {
            return null;
        }
        if(singleton.activeNotification == null)
        {
            return null;
        }
        return singleton.activeNotification.relatedInfoDbPage;
    }

    /// <summary>
    /// Starts fading the active notification out when the info database opens; does nothing without
    /// one.
    /// </summary>
    public static void popNotificationFromInfoDbOpen()
    {
        if(singleton == null)
        {
            return;
        }
        if (singleton.activeNotification == null)
        {
            return;
        }
        if (!singleton.fadeOut)
        {
            singleton.fadeOut = true;
        }
        singleton.fadeOutIsConsumed = true;
    }


    public static void refreshInfoText()
    {
        if(singleton == null)
        {
            Debug.LogError("NotificationManager.refreshInfoText: singleton null.");
            return;
        }
        // The hint embeds the current hotkey for the info database action, so call this again when
        // key bindings change.
        singleton.uiText_viewNotification.setText(PoMgr._po("NOTIFICATION_OPEN_INFO_DATABASE", "[{0}] Open info database page.", GameRoot.getHotkeyStringFromAction("Toggle Info Database")));
    }

    private void OnDestroy()
    {
        singleton = null;
    }
}
