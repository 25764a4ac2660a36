/*
 * Runs the intro sequence and the queued voice-line dialogue UI as a scene singleton.
 * playGameStartAction starts a coroutine that prepares and plays the intro video, types out
 * running text, and fades the overlay. It then queues an intro voice line. Update pulls due voice
 * lines off the queue into the dialogue frame and advances that frame every frame. Each dialogue
 * entry fades in, plays its audio, scrolls its text, waits or is skipped, fades out, and waits for
 * the audio to end before the next entry. The static queries report video and dialogue state to
 * other systems.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RENMETIX;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

#nullable disable
public class NarrativeManager : MonoBehaviour
{
  public RawImage uiImage_fullScreenOverlay;
  public CanvasGroup canvasGroup_fullScreenOverlay;
  public UIText uiText_runningText;
  public VideoPlayer uiVideo_videoPlayer;
  public CanvasGroup canvasGroup_dialogueFrame;
  public CanvasGroup canvasGroup_dialogueFrameContent;
  public CanvasGroup canvasGroup_dialogueFrameText;
  public Image uiImage_dialogueFrame_icon;
  public UIText uiText_dialogueFrame_header;
  public UIText uiText_dialogueFrame_text;
  public ScrollRect uiScrollView_diaglogueContent;
  public UIText uiText_skipKeybind;
  public UIText uiText_skipIntroKeybind;
  public static NarrativeManager singleton;
  /// <summary>
  /// Holds the intro coroutine so a second start can stop it; the coroutine clears it when it
  /// finishes.
  /// </summary>
  private Coroutine currentAction;
  private string currentRunningText = "";
  private int currentRunningTextPrintedCharacters;
  private float currentRunningTextSecondsPerCharacter;
  /// <summary>
  /// Leftover time toward the next character; it keeps its remainder between characters.
  /// </summary>
  private float currentRunningTextTimer;
  /// <summary>
  /// FIFO of voice lines with their earliest start time; Update only ever looks at the head.
  /// </summary>
  private List<NarrativeManager.QueuedVoiceLine> list_queuedVoiceLines = new List<NarrativeManager.QueuedVoiceLine>();
  private bool fullscreenVideoIsPlaying;
  private bool videoErrorDetected;
  /// <summary>
  /// Only 0 and 1 are ever set here; anything other than 0 means a dialogue is on screen.
  /// </summary>
  private int dialogueState;
  /// <summary>
  /// Audio length plus 0.5 s; the entry stays up until dialogueTimePassed reaches this.
  /// </summary>
  private float dialogueTimeTarget;
  private float dialogueTimePassed;
  private float dialogueScrollDuration;
  private float dialogueScrollStartTime;
  private bool dialogueIsScrolling;
  private bool dialoguePlayedVoiceLine;
  private VoiceLineTemplate lastPlayedVoiceLineTemplate;
  /// <summary>
  /// Index into lastPlayedVoiceLineTemplate.dialogueEntries of the entry on screen.
  /// </summary>
  private int currentDialogueEntryIdx;

  public static bool isFullScreenVideoPlaying()
  {
    // The object cast makes this a plain reference check, so it is true once a singleton was
    // assigned, even if the Unity object was later destroyed.
    return !((object) NarrativeManager.singleton == null) && NarrativeManager.singleton.fullscreenVideoIsPlaying;
  }

  public static bool isVoiceLinePlaying()
  {
    return !((object) NarrativeManager.singleton == null) && NarrativeManager.singleton.isDialogueActive();
  }

  private void Awake()
  {
    NarrativeManager.singleton = this;
    this.canvasGroup_fullScreenOverlay.gameObject.SetActive(false);
    this.uiImage_fullScreenOverlay.gameObject.SetActive(false);
    this.canvasGroup_fullScreenOverlay.alpha = 0.0f;
    this.uiText_runningText.setText("");
    this.uiText_runningText.gameObject.SetActive(false);
    this.uiVideo_videoPlayer.gameObject.SetActive(false);
    // Sets videoErrorDetected so the intro wait loops stop instead of waiting forever for a broken
    // video.
    this.uiVideo_videoPlayer.errorReceived += new VideoPlayer.ErrorEventHandler(this.handleVideoError);
    this.canvasGroup_dialogueFrame.gameObject.SetActive(false);
    this.canvasGroup_dialogueFrame.alpha = 0.0f;
  }

  private void Update()
  {
    if (GameRoot.ExitToMainMenuCalled)
      return;
    if (this.dialogueState == 0)
    {
      // Only the head is checked, so a later line with an earlier start time still waits behind
      // it.
      if (this.list_queuedVoiceLines.Count <= 0 || (double) this.list_queuedVoiceLines[0].startTime > (double) Time.time)
        return;
      NarrativeManager.QueuedVoiceLine queuedVoiceLine = NarrativeManager.singleton.list_queuedVoiceLines[0];
      NarrativeManager.startDialogueDisplay(queuedVoiceLine.vlt);
      this.list_queuedVoiceLines.RemoveAt(0);
    }
    else
      this.handleDialogueDisplay();
  }

  public void playGameStartAction(bool skipIntroTutorial)
  {
    // Starting a second intro stops the first coroutine mid-way; its overlay state is left as it
    // was.
    if (this.currentAction != null)
    {
      Debug.LogError("NarrativeManager.playGameStartAction: PLAYING ACTION WHILE OTHER ACTION STILL ACTIVE!");
      this.StopCoroutine(this.currentAction);
      this.currentAction = null;
    }
    // In debug mode no intro runs and no intro voice line is queued.
    if (GameRoot.IsDebugMode)
      return;
    this.currentAction = this.StartCoroutine(this.GameStartCoroutine(skipIntroTutorial));
  }

  /// <summary>
  /// GetButton reports the held state, so skipping requires holding the key, not a press.
  /// </summary>
  private bool isSkipButtonDown() => GlobalStateManager.getRewiredPlayer0().GetButton("Escape");

  private IEnumerator GameStartCoroutine(bool skipIntroTutorial)
  {
    this.uiText_skipIntroKeybind.setText(PoMgr._po("INTRO_VIDEO_SKIP", "Hold {0} to skip...", new object[] { GameRoot.getHotkeyStringFromAction("Escape") }));
    // Shared by all three wait phases and never reset on release, so hold time adds up across the
    // intro until it passes 1 s.
    float skipButtonTimer = 0.0f;
    this.fullscreenVideoIsPlaying = true;
    this.uiImage_fullScreenOverlay.gameObject.SetActive(true);
    this.canvasGroup_fullScreenOverlay.gameObject.SetActive(true);
    this.canvasGroup_fullScreenOverlay.alpha = 1f;
    this.prepareForRunningText();
    this.uiVideo_videoPlayer.gameObject.SetActive(true);
    this.uiVideo_videoPlayer.targetCamera = GameRoot.getMainCamera();
    this.uiVideo_videoPlayer.Prepare();
    yield return (object) null;
    // Waits until the player is prepared or the error handler has fired.
    while (!this.uiVideo_videoPlayer.isPrepared && !this.videoErrorDetected)
      yield return (object) new WaitForEndOfFrame();
    // On error the overlay stays up without video texture, and the running text still plays.
    if (!this.videoErrorDetected)
    {
      this.uiImage_fullScreenOverlay.texture = this.uiVideo_videoPlayer.texture;
      this.uiVideo_videoPlayer.Play();
      this.uiImage_fullScreenOverlay.color = Color.white;
    }
    yield return (object) null;
    float timePassed = 0.0f;
    bool skipThrough = false;
    // A one-second pause before the text starts, cut short by a skip.
    while ((double) timePassed < 1.0 && !skipThrough)
    {
      if (this.isSkipButtonDown())
      {
        skipButtonTimer += Time.deltaTime;
        if ((double) skipButtonTimer > 1.0)
          skipThrough = true;
      }
      timePassed += Time.deltaTime;
      yield return (object) null;
    }
    // Spreads the whole text over 8.5 s; see startRunningText for the per-character rate.
    this.startRunningText(PoMgr._po("INTRO_TEXT", "Launching drop pod... OK.\nScan for potential landing area... OK.\nInitiate planetary landing.......... OK.\nPrepare robot... OK!"), 8.5f);
    while (!this.playRunningText() && !skipThrough)
    {
      if (this.isSkipButtonDown())
      {
        skipButtonTimer += Time.deltaTime;
        if ((double) skipButtonTimer > 1.0)
          skipThrough = true;
      }
      yield return (object) null;
    }
    // Skipping pauses the player, which makes isPlaying false and ends this loop on the next
    // check.
    while (this.uiVideo_videoPlayer.isPlaying && !this.videoErrorDetected)
    {
      if (this.isSkipButtonDown())
      {
        skipButtonTimer += Time.deltaTime;
        if ((double) skipButtonTimer > 1.0)
          skipThrough = true;
      }
      if (skipThrough)
        this.uiVideo_videoPlayer.Pause();
      yield return (object) null;
    }
    this.cleanupRunningText();
    // Fades at 2 per second, so from full alpha this takes about 0.5 s.
    while ((double) this.canvasGroup_fullScreenOverlay.alpha > 0.0)
    {
      this.canvasGroup_fullScreenOverlay.alpha = Mathf.Clamp01(this.canvasGroup_fullScreenOverlay.alpha - Time.deltaTime * 2f);
      yield return (object) null;
    }
    this.fullscreenVideoIsPlaying = false;
    this.canvasGroup_fullScreenOverlay.alpha = 0.0f;
    // Queued after the fade, so the dialogue starts only once the overlay has cleared.
    if (!skipIntroTutorial)
      NarrativeManager.queueNarrativeVoiceLine("_intro_0");
    else
      NarrativeManager.queueNarrativeVoiceLine("_intro_skip");
    this.uiImage_fullScreenOverlay.gameObject.SetActive(false);
    // Only a skipped (paused) video is stopped explicitly; a finished one just has its object
    // disabled.
    if (this.uiVideo_videoPlayer.isPaused && !this.uiVideo_videoPlayer.isPlaying)
      this.uiVideo_videoPlayer.Stop();
    this.uiVideo_videoPlayer.gameObject.SetActive(false);
    this.canvasGroup_fullScreenOverlay.gameObject.SetActive(false);
    NarrativeManager.singleton.currentAction = null;
  }

  private void prepareForRunningText()
  {
    this.uiText_runningText.setText("_");
    this.uiText_runningText.gameObject.SetActive(true);
  }

  private void startRunningText(string text, float maxTimeForAllCharacters)
  {
    NarrativeManager.singleton.currentRunningText = text;
    NarrativeManager.singleton.currentRunningTextPrintedCharacters = 0;
    // For example, 100 characters over 8.5 s gives 0.085 s per character. Blank text gives 0,
    // which prints one character per frame.
    NarrativeManager.singleton.currentRunningTextSecondsPerCharacter = !string.IsNullOrWhiteSpace(text) ? maxTimeForAllCharacters / (float) text.Length : 0.0f;
  }

  private bool playRunningText()
  {
    // At most one character is added per call, so a rate faster than the frame rate is capped at
    // one character per frame.
    if ((double) this.currentRunningTextTimer >= (double) this.currentRunningTextSecondsPerCharacter)
    {
      ++this.currentRunningTextPrintedCharacters;
      this.uiText_runningText.setText(this.currentRunningText.Substring(0, this.currentRunningTextPrintedCharacters) + "_");
      this.currentRunningTextTimer -= this.currentRunningTextSecondsPerCharacter;
    }
    this.currentRunningTextTimer += Time.deltaTime;
    // True once every character is shown, which ends the coroutine's typing loop.
    return this.currentRunningTextPrintedCharacters >= this.currentRunningText.Length;
  }

  private void cleanupRunningText()
  {
    if (!(bool) this.uiText_runningText)
      return;
    this.uiText_runningText.gameObject.SetActive(false);
  }

  public static void queueNarrativeVoiceLine(string voiceLineTemplateIdentifier)
  {
    VoiceLineTemplate voiceLineTemplate = ItemTemplateManager.getVoiceLineTemplate(voiceLineTemplateIdentifier);
    if (voiceLineTemplate == null)
    {
      Debug.LogError("NarrativeManager.queueNarrativeVoiceLine: invalid vlt identifier:" + voiceLineTemplateIdentifier);
    }
    else
    {
      // A template already waiting in the queue is not queued again; one currently on screen can
      // be.
      foreach (NarrativeManager.QueuedVoiceLine queuedVoiceLine in NarrativeManager.singleton.list_queuedVoiceLines)
      {
        if (queuedVoiceLine.vlt == voiceLineTemplate)
          return;
      }
      NarrativeManager.QueuedVoiceLine queuedVoiceLine1 = new NarrativeManager.QueuedVoiceLine();
      queuedVoiceLine1.vlt = voiceLineTemplate;
      // The delay is shortened by 0.75 s and floored at 0: a delay of 2.0 starts 1.25 s from now,
      // and 0.5 starts at once.
      queuedVoiceLine1.startTime = Time.time + Mathf.Max(voiceLineTemplate.postTriggerDelay - 0.75f, 0.0f);
      NarrativeManager.singleton.list_queuedVoiceLines.Add(queuedVoiceLine1);
    }
  }

  private static void startDialogueDisplay(VoiceLineTemplate vlt)
  {
    NarrativeManager.singleton.uiText_skipKeybind.setText(PoMgr._po("INFO_SKIP_DIALOGUE", "Press {0} to skip...", new object[] { GameRoot.getHotkeyStringFromAction("Skip Dialogue") }));
    NarrativeManager.singleton.canvasGroup_dialogueFrame.gameObject.SetActive(false);
    // Restarts the outer frame from transparent so handleDialogueDisplay fades it in for the first
    // entry.
    NarrativeManager.singleton.canvasGroup_dialogueFrame.alpha = 0.0f;
    NarrativeManager.singleton.currentDialogueEntryIdx = 0;
    // Nonzero makes Update call handleDialogueDisplay instead of pulling more lines from the
    // queue.
    NarrativeManager.singleton.dialogueState = 1;
    NarrativeManager._setUIData(vlt, NarrativeManager.singleton.currentDialogueEntryIdx);
    NarrativeManager.singleton.canvasGroup_dialogueFrame.gameObject.SetActive(true);
  }

  private static void _setUIData(VoiceLineTemplate vlt, int entryIdx)
  {
    VoiceLineTemplate.DialogueEntry dialogueEntry = vlt.dialogueEntries[entryIdx];
    NarrativeManager.singleton.uiImage_dialogueFrame_icon.material = dialogueEntry.character.portraitMaterial;
    NarrativeManager.singleton.uiImage_dialogueFrame_icon.sprite = dialogueEntry.character.portraitSprite;
    NarrativeManager.singleton.uiText_dialogueFrame_header.setText(dialogueEntry.text_header);
    NarrativeManager.singleton.uiText_dialogueFrame_text.setText(dialogueEntry.text_content);
    // Zero is the signal handleDialogueDisplay uses to run the fade-in step for this entry.
    NarrativeManager.singleton.dialogueTimePassed = 0.0f;
    AudioClip dialogueEntry1 = vlt.dialogueEntries[entryIdx].getAudioClipForCurrentLanguage();
    // A 10 s clip gives a 10.5 s display time and a scroll of max(1, 10 - 6) = 4 s. A 3 s clip
    // still scrolls over 1 s.
    NarrativeManager.singleton.dialogueTimeTarget = dialogueEntry1.length + 0.5f;
    NarrativeManager.singleton.dialogueScrollDuration = Mathf.Max(1f, dialogueEntry1.length - 6f);
    NarrativeManager.singleton.uiScrollView_diaglogueContent.verticalNormalizedPosition = 1f;
    NarrativeManager.singleton.dialogueIsScrolling = true;
    // Scrolling begins 4 s from now; before that the lerp fraction is negative and Mathf.Lerp
    // clamps it, so the view stays at the top.
    NarrativeManager.singleton.dialogueScrollStartTime = Time.time + 4f;
    NarrativeManager.singleton.dialoguePlayedVoiceLine = false;
    NarrativeManager.singleton.lastPlayedVoiceLineTemplate = vlt;
  }

  private bool handleDialogueDisplay()
  {
    // The return value is ignored by Update; all paths except this one return false.
    if (this.dialogueState == 0)
      return true;
    CanvasGroup canvasGroup1 = this.canvasGroup_dialogueFrame;
    // The first entry fades the whole frame. Later entries fade only the text when character and
    // header match the previous entry, otherwise the whole content.
    if (this.currentDialogueEntryIdx != 0)
    {
      if (this.lastPlayedVoiceLineTemplate.dialogueEntries[this.currentDialogueEntryIdx].character == this.lastPlayedVoiceLineTemplate.dialogueEntries[this.currentDialogueEntryIdx - 1].character && this.lastPlayedVoiceLineTemplate.dialogueEntries[this.currentDialogueEntryIdx].text_header == this.lastPlayedVoiceLineTemplate.dialogueEntries[this.currentDialogueEntryIdx - 1].text_header)
        canvasGroup1 = this.canvasGroup_dialogueFrameText;
      else
        canvasGroup1 = this.canvasGroup_dialogueFrameContent;
    }
    // Fade speed per second: 1.5 for the first entry (about 0.67 s), 2 for later ones (0.5 s).
    float num1 = this.currentDialogueEntryIdx == 0 ? 1.5f : 2f;
    // The fade-in runs only before any display time has passed and before the voice clip starts,
    // so audio begins after the fade ends.
    if (Mathf.Approximately(this.dialogueTimePassed, 0.0f) && (double) canvasGroup1.alpha < 1.0)
    {
      canvasGroup1.alpha = Mathf.Min(canvasGroup1.alpha + Time.deltaTime * num1, 1f);
      return false;
    }
    // The flag keeps the clip from being restarted on later frames.
    if (!this.dialoguePlayedVoiceLine)
    {
      AudioManager.playVoiceLine(this.lastPlayedVoiceLineTemplate.dialogueEntries[this.currentDialogueEntryIdx].getAudioClipForCurrentLanguage());
      this.dialoguePlayedVoiceLine = true;
    }
    if ((double) this.dialogueTimePassed < (double) this.dialogueTimeTarget)
    {
      if (this.dialogueIsScrolling)
      {
        // Fraction of the scroll done since its start time; the scroll ends once it reaches 1.
        float num2 = (Time.time - this.dialogueScrollStartTime) / this.dialogueScrollDuration;
        this.uiScrollView_diaglogueContent.verticalNormalizedPosition = Mathf.Lerp(1f, 0.0f, num2);
        if ((double) num2 >= 1.0)
          this.dialogueIsScrolling = false;
      }
      // A skip jumps straight to the fade-out and cuts the audio so the next entry need not wait
      // for it.
      if (GlobalStateManager.getRewiredPlayer0().GetButtonUp("Skip Dialogue"))
      {
        this.dialogueTimePassed = this.dialogueTimeTarget;
        this.dialogueIsScrolling = false;
        AudioManager.stopVoiceLine();
      }
      this.dialogueTimePassed += Time.deltaTime;
      return false;
    }
    CanvasGroup canvasGroup2 = this.canvasGroup_dialogueFrame;
    // True when another entry follows the current one.
    bool flag = this.lastPlayedVoiceLineTemplate.dialogueEntries.Length - 1 > this.currentDialogueEntryIdx;
    if (flag)
    {
      // Uses the same comparison as the fade-in, on the current and next entry, so the group faded
      // out here is the one faded back in.
      if (this.lastPlayedVoiceLineTemplate.dialogueEntries[this.currentDialogueEntryIdx].character == this.lastPlayedVoiceLineTemplate.dialogueEntries[this.currentDialogueEntryIdx + 1].character && this.lastPlayedVoiceLineTemplate.dialogueEntries[this.currentDialogueEntryIdx].text_header == this.lastPlayedVoiceLineTemplate.dialogueEntries[this.currentDialogueEntryIdx + 1].text_header)
        canvasGroup2 = this.canvasGroup_dialogueFrameText;
      else
        canvasGroup2 = this.canvasGroup_dialogueFrameContent;
    }
    float num3 = flag ? 2f : 1.5f;
    if ((double) canvasGroup2.alpha > 0.0)
    {
      canvasGroup2.alpha = Mathf.Max(canvasGroup2.alpha - Time.deltaTime * num3, 0.0f);
      return false;
    }
    // After the fade, the next entry waits for the voice clip to finish, even though the display
    // time has passed.
    if (!AudioManager.isVoiceLinePlaying())
    {
      ++this.currentDialogueEntryIdx;
      if (this.lastPlayedVoiceLineTemplate.dialogueEntries.Length > this.currentDialogueEntryIdx)
      {
        // _setUIData resets dialogueTimePassed to 0, which triggers the next entry's fade-in.
        NarrativeManager._setUIData(this.lastPlayedVoiceLineTemplate, this.currentDialogueEntryIdx);
        return false;
      }
      this.canvasGroup_dialogueFrame.gameObject.SetActive(false);
      // Back to idle, so Update can start the next queued line.
      this.dialogueState = 0;
    }
    return false;
  }

  private bool isDialogueActive() => this.dialogueState != 0;

  private void handleVideoError(VideoPlayer v, string errorMsg)
  {
    this.videoErrorDetected = true;
    Debug.LogError("HandleVideoError: " + errorMsg);
  }

  /// <summary>
  /// Pairs a template with the earliest Time.time at which Update may display it.
  /// </summary>
  private struct QueuedVoiceLine
  {
    public float startTime;
    public VoiceLineTemplate vlt;
  }
}
