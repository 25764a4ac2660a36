/*
 * Runs the chat window: a text input box, a list of up to 100 message rows (newest first), and a
 * fade-out timer that hides the window after a period of inactivity. Messages from other players,
 * or any message when no client character exists, are also queued for text-to-speech, and
 * FixedUpdate plays that queue. Pressing return either runs the host-only /kick command or sends
 * the text as a lockstep chat event, then hides the box. The static methods all go through the one
 * instance set in Awake, so they need the frame to exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Rewired;

public class ChatFrame : MonoBehaviour, IEscapeCloseable
{
    const int MAX_MESSAGES = 100;

    public RectTransform rectTransform;
    public ScrollRect scrollRect;
    public UIInputField uiInput_chatMessage;
    public GameObject container_messages;

    private static ChatFrame singleton;
    /// <summary>
    /// Newest message sits at First and oldest at Last, so trimming past MAX_MESSAGES removes the
    /// oldest row.
    /// </summary>
    private LinkedList<UIText> list_chatMessages = new LinkedList<UIText>();

    public CanvasGroup canvasGroup;
    /// <summary>
    /// 0 means idle (nothing scheduled), 1 means holding fully visible until fadeTimer runs out,
    /// and 2 means fading alpha over 2 seconds.
    /// </summary>
    private int fadeOutState;
    private float fadeTimer;

    void Awake()
    {
        ChatFrame.singleton = this;

        this.applyStyle();

        TextToSpeechSystem.init();

        this.uiInput_chatMessage.gameObject.SetActive(false);
        // The frame starts invisible and only appears once the box opens or a message arrives.
        this.canvasGroup.alpha = 0f;
    }

    public static void showMessageBox()
    {
        singleton.uiInput_chatMessage.gameObject.SetActive(true);
        singleton.uiInput_chatMessage.tmp_inputField.ActivateInputField();

        singleton.canvasGroup.alpha = 1f;
        // Cancels any pending fade while the user types.
        singleton.fadeOutState = 0;

        singleton.iec_registerFrameOpening();
    }

    public static void hideMessageBox()
    {
        singleton.uiInput_chatMessage.gameObject.SetActive(false);
        singleton.uiInput_chatMessage.tmp_inputField.text = "";

        singleton.fadeOutState = 1;
        // After closing the box the frame stays visible for 8 seconds before fading.
        singleton.fadeTimer = 8f;

        singleton.iec_registerFrameClosing();
    }

    public static bool isMessageBoxVisible()
    {
        return singleton.uiInput_chatMessage.gameObject.activeSelf;
    }

    public static string getMessage()
    {
        return singleton.uiInput_chatMessage.tmp_inputField.text;
    }

    /// <summary>
    /// A characterHash of 0 is used for local system messages such as the kick results, so they are
    /// still read aloud when a client character exists.
    /// </summary>
    public static void addMessage(string message, ulong characterHash)
    {
        UIText newText = GameObject.Instantiate(ResourceDB.ui_chatMessage, singleton.container_messages.transform).GetComponent<UIText>();
        newText.setText(message);

        singleton.list_chatMessages.AddFirst(newText);
        if(singleton.list_chatMessages.Count > MAX_MESSAGES)
        {
            GameObject.Destroy(singleton.list_chatMessages.Last.Value.gameObject);
            singleton.list_chatMessages.RemoveLast();
        }

        Character clientCharacter = GameRoot.getClientCharacter();
        if (clientCharacter != null && clientCharacter.usernameHash != characterHash)
        {
            // Speaks only the text after the last "</b>" plus one more character. For "<b>Ann</b>
            // hi" the tag is at index 6, so speech starts at index 11 and says "hi". Without the
            // tag LastIndexOf gives -1, so the first four characters are skipped.
            int closingTagIndex = message.LastIndexOf("</b>", System.StringComparison.Ordinal) + 5;
            int lengthOfTTSString = message.Length - closingTagIndex;
            string textToQueue = message.Substring(closingTagIndex, lengthOfTTSString);

            TextToSpeechSystem.queueText(textToQueue);
        }
        else if(clientCharacter == null)
        {
            int closingTagIndex = message.LastIndexOf("</b>", System.StringComparison.Ordinal) + 5;
            int lengthOfTTSString = message.Length - closingTagIndex;
            string textToQueue = message.Substring(closingTagIndex, lengthOfTTSString);

            TextToSpeechSystem.queueText(textToQueue);
        }

        // fade in chat frame
        singleton.fadeOutState = 1;
        // A new message keeps the frame fully visible for 12 seconds before the 2-second fade.
        singleton.fadeTimer = 12f;
        singleton.canvasGroup.alpha = 1f;

        // Waits until the end of the frame so the new row is laid out before scrolling; 0 is the
        // bottom of the scroll view.
        singleton.StartCoroutine(singleton.ScrollToBottom());
    }

    IEnumerator ScrollToBottom()
    {
        yield return new WaitForEndOfFrame();
        this.scrollRect.verticalNormalizedPosition = 0f;
    }

    /// <summary>
    /// Without a client character the box stays open and nothing is sent.
    /// </summary>
    public void onReturnCB ()
    {
        Character clientCharacter = GameRoot.getClientCharacter();
        if (clientCharacter == null)
            return;

        string message = getMessage();
        if(message.Length > 0)
        {
            bool executedCommand = false;

            if(message.StartsWith("/kick "))
            {
                // kick command
                if(GameRoot.IsMultiplayerEnabled && GameRoot.IsHostMode)
                {
                    string playerName = message.Substring("/kick ".Length);
                    // The name is hashed the same way as usernames, so it must match the player's
                    // name exactly.
                    ulong targetPlayerHash = GameRoot.generateStringHash64(playerName);
                    if(clientCharacter.usernameHash == targetPlayerHash)
                    {
                        addMessage(PoMgr._po("CHAT_CMD_KICK_YOURSELF", "You cannot kick yourself."), 0UL);
                    }
                    else
                    {
                        Character c = CharacterManager.getByUsernameHash(targetPlayerHash);
                        if(c != null)
                        {
                            // uint.MaxValue marks a character that is known but has no connected
                            // client id.
                            if(c.ServerOnly_currentClientId != uint.MaxValue)
                            {
                                GameRoot.server_kickClientId(c.ServerOnly_currentClientId);
                                addMessage(PoMgr._po("CHAT_CMD_KICK_OK", "Kicked player {0} from server.", playerName), 0UL);
                            }
                            else
                            {
                                addMessage(PoMgr._po("CHAT_CMD_KICK_NOT_CONNECTED", "Player {0} is not connected.", playerName), 0UL);
                            }
                        }
                        else
                        {
                            addMessage(PoMgr._po("CHAT_CMD_KICK_NO_USR", "No user with name \"{0}\" found.", playerName), 0UL);
                        }
                    }
                }
                else
                {
                    addMessage(PoMgr._po("CHAT_CMD_KICK_NO_HOST_OR_MP", "You need to be in a multiplayer game and be the host to kick someone."), 0UL);
                }

                executedCommand = true;
            }

            if (!executedCommand)
            {
                // Anything that is not a command goes out as a lockstep event rather than being
                // added locally; the last argument is true when the enableChat setting is 0.
                GameRoot.addLockstepEvent(new GameRoot.ChatMessageEvent(clientCharacter.usernameHash, message, 0UL, GlobalStateManager.getSettingsData().enableChat == 0));
            }
        }

        // The box closes after every return press, including an empty one.
        hideMessageBox();
    }

    private void Update()
    {
        // Example: after hideMessageBox the state holds for 8 seconds, then switches to 2 with a
        // 2-second timer, and alpha falls from 1 to 0 as the timer runs down.
        if(this.fadeOutState == 1)
        {
            this.fadeTimer -= Time.deltaTime;
            if(this.fadeTimer < 0f)
            {
                this.fadeOutState++;
                this.fadeTimer = 2f;
            }
        }
        else if(this.fadeOutState == 2)
        {
            this.fadeTimer -= Time.deltaTime;
            if(this.fadeTimer < 0f)
            {
                this.fadeOutState = 0;
                this.canvasGroup.alpha = 0f;
            }
            else
            {
                this.canvasGroup.alpha = Mathf.Clamp01(this.fadeTimer / 2f);
            }
        }
        else if(this.fadeOutState != 0)
        {
            Debug.LogWarning("Chat fadeOutState: " + this.fadeOutState);
        }
    }

    void FixedUpdate()
    {
        // Text-to-speech is advanced at the fixed-update rate instead of the render rate.
        TextToSpeechSystem.playNext();
    }

    void OnDestroy()
    {
        TextToSpeechSystem.shutdown();
        // Clearing the static reference means later static calls fail with a null reference
        // instead of touching a destroyed object.
        singleton = null;
    }

    public void applyStyle()
    {
        UIPresetTemplate preset = GlobalStateManager.getUIPreset();
        // Position and size come from the current UI preset, so applyStyle can be called again
        // after the preset changes.
        this.rectTransform.setLeft(preset.chat_frameOffsetXPx);
        this.rectTransform.setBottom(preset.chat_frameOffsetYPx);
        this.rectTransform.sizeDelta = new Vector2(preset.chat_frameWidthPx, preset.chat_frameHeightPx);
    }

    public void iec_registerFrameOpening()
    {
        GlobalStateManager.registerEscapeCloseable(this);
    }

    public void iec_registerFrameClosing()
    {
        GlobalStateManager.deRegisterEscapeCloseable(this);
    }

    public void iec_triggerFrameClose()
    {
        hideMessageBox();
    }
}
