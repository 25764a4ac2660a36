/*
 * Single UI frame for interacting with one critter at a time. showFrame fills it from a critter
 * template, and Update keeps it alive while the player stays near where it opened. While open, it
 * periodically sends an interaction event and rebuilds the quest lists when the quest system's
 * update counter changes. _refreshUI polls native critter info and the voice line state, and
 * re-applies the button text and interactability only when a cached state byte changes. The chat,
 * pet and pick-up buttons each queue a lockstep event and close the frame. Every method assumes
 * Init has already created the singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class CritterInteractionFrame : MonoBehaviour, IEscapeCloseable
{
	/// <summary>
	/// Created once by Init; most static methods dereference it without a null check.
	/// </summary>
	public static CritterInteractionFrame singleton;

	public GameObject container_availableQuests_element;

	public GameObject container_activeQuests_element;

	public GameObject container_availableQuests;

	public GameObject container_activeQuests;

	public UIButton uiButton_chat;

	public UIButton uiButton_pet;

	public UIButton uiButton_pickUp;

	public UIText uiText_button_chat;

	public UIText uiText_header;

	public GameObject go_noneEntry_new;

	public GameObject go_noneEntry_active;

	public GameObject container_questObjectiveContainer;

	/// <summary>
	/// Critter whose frame is open; showFrame compares against it to toggle the frame closed on a
	/// second request.
	/// </summary>
	private ulong lastSetCritterId;

	private CritterTemplate lastSetCritterTemplate;

	/// <summary>
	/// Player position when the frame opened; Update closes the frame once the player moves more
	/// than 3 units away.
	/// </summary>
	private Vector3 frameOpenPosition = Vector3.zero;

	/// <summary>
	/// Set when the chat state is 2 (disabled); combined with buttonState to decide whether the
	/// chat button is clickable.
	/// </summary>
	private bool critterDoesntTalkAnymore;

	private List<AvailableQuestEntry> list_availableQuestEntries = new List<AvailableQuestEntry>();

	private List<AvailableQuestEntry> list_activeQuestEntries = new List<AvailableQuestEntry>();

	/// <summary>
	/// False while a voice line plays; newly created quest entries copy it so they match the other
	/// buttons.
	/// </summary>
	private bool buttonState = true;

	private List<QuestObjectiveEntry> list_questObjectiveEntries = new List<QuestObjectiveEntry>();

	private Vector3 localScale = Vector3.one;

	private QuestTemplate questTrackerTemplate;

	private QuestTemplate questTrackerTemplate_active;

	/// <summary>
	/// Starts at int.MaxValue and is resynced in showFrame, so Update rebuilds the quest lists only
	/// after a real counter change.
	/// </summary>
	private int _cache_uiUpdateCounterQuestManager = int.MaxValue;

	/// <summary>
	/// 255 is never produced by _refreshUI, so it forces the next call to apply the chat text;
	/// showFrame resets it for this reason.
	/// </summary>
	private byte _cache_chatState = 255;

	private byte _cache_isDialoguePlaying = 255;

	/// <summary>
	/// Seconds since the last interaction event; showFrame sets it to 500 so the first Update sends
	/// one immediately.
	/// </summary>
	private float frameOpenTimer;

	[DllImport("FoundryNative")]
	public static extern void critterManager_getCritterInfo(ulong critterEntityId, ulong tickId, ref ulong out_chatDisabledUntilTickId, ref IOBool out_isNextChatAngry, ref ulong out_chatMessageActiveUntilTickId);

	public static void Init()
	{
		singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_critterInteractionFrame, GameRoot.getCritterInteractionCanvas().transform).GetComponent<CritterInteractionFrame>();
		singleton.gameObject.SetActive(value: false);
	}

	public static bool isActive()
	{
		return singleton.gameObject.activeSelf;
	}

	/// <summary>
	/// Returns true only when the frame exists, is visible, and is showing the template whose
	/// identifier is "_base_buddy_bot".
	/// </summary>
	public static bool isActiveForC3BB()
	{
		if (singleton == null)
		{
			return false;
		}
		if (!isActive())
		{
			return false;
		}
		if (singleton.lastSetCritterTemplate == null)
		{
			return false;
		}
		if (singleton.lastSetCritterTemplate.identifier != "_base_buddy_bot")
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Requesting the critter that is already shown closes the frame; a different critter closes it
	/// and then reopens it, which keeps the cursor requirement count balanced.
	/// </summary>
	public static void showFrame(ulong critterId, CritterTemplate critterTemplate)
	{
		if (singleton.gameObject.activeSelf)
		{
			if (singleton.lastSetCritterId == critterId)
			{
				hideFrame();
				return;
			}
			hideFrame();
		}
		// Clears any quest tracker from the previous critter; setQuestTrackerState can set it
		// again while the frame is open.
		singleton.questTrackerTemplate = null;
		singleton.container_questObjectiveContainer.SetActive(value: false);
		singleton.gameObject.SetActive(value: true);
		// Paired with removeCursorRequirement in hideFrame, which only runs when the frame was
		// active.
		GlobalStateManager.addCursorRequirement();
		Character clientCharacter = GameRoot.getClientCharacter();
		if (clientCharacter != null && clientCharacter.renderCharacter != null)
		{
			singleton.frameOpenPosition = clientCharacter.renderCharacter.transform.position;
		}
		singleton.lastSetCritterId = critterId;
		singleton.lastSetCritterTemplate = critterTemplate;
		singleton.uiText_header.setText(critterTemplate.name);
		singleton.frameOpenTimer = 500f;
		// The chat button appears only if the template has at least one normal chat line;
		// CritterChatEvent indexes that list.
		singleton.uiButton_chat.gameObject.SetActive(critterTemplate.chat_vlt_identifier.Length != 0);
		singleton.uiButton_pickUp.gameObject.SetActive(critterTemplate.canBePickedUp);
		// Only Generic critters show quest lists; for other types the entry lists keep whatever
		// they last held.
		if (critterTemplate.critterType == CritterTemplate.CritterType.Generic)
		{
			singleton.container_activeQuests_element.SetActive(value: true);
			singleton.container_availableQuests_element.SetActive(value: true);
			singleton.refreshAvailableQuests();
			singleton.refreshActiveQuests();
		}
		else
		{
			singleton.container_activeQuests_element.SetActive(value: false);
			singleton.container_availableQuests_element.SetActive(value: false);
		}
		// Syncs the cached counter so Update does not rebuild the lists that were just built.
		singleton._cache_uiUpdateCounterQuestManager = NarrativeSystem.getQuestSystem().getUiUpdateCounter();
		singleton._cache_chatState = byte.MaxValue;
		singleton._refreshUI();
	}

	/// <summary>
	/// The scale animation runs over the curve's last key time. Each end of frame, elapsed time is
	/// clamped to 0..1 of that length and used to evaluate the curve. The loop exits after the
	/// elapsed time passes the length, so the last frame applied uses the curve's end value.
	/// </summary>
	private IEnumerator ScaleAnimation(AnimationCurve curve)
	{
		float showAnimationLength = curve.keys[curve.length - 1].time;
		float t = 0f;
		float startTime = Time.time;
		// The initial scale comes from the scaleInCurvePreview curve at time 0, not from the curve
		// passed in.
		base.transform.localScale = localScale * ResourceDB.resourceLinker.scaleInCurvePreview.Evaluate(0f);
		do
		{
			yield return new WaitForEndOfFrame();
			t = Time.time - startTime;
			float num = Mathf.Clamp01(t / showAnimationLength);
			float num2 = curve.Evaluate(num);
			base.transform.localScale = localScale * num2;
		}
		while (t <= showAnimationLength);
	}

	/// <summary>
	/// Destroys the existing entries and creates one per available quest, so the list always
	/// mirrors the quest system. The "none" placeholder shows only when the quest system has no
	/// available quests.
	/// </summary>
	private void refreshAvailableQuests()
	{
		foreach (AvailableQuestEntry list_availableQuestEntry in singleton.list_availableQuestEntries)
		{
			UnityEngine.Object.Destroy(list_availableQuestEntry.gameObject);
		}
		singleton.list_availableQuestEntries.Clear();
		foreach (QuestTemplate value in NarrativeSystem.getQuestSystem().getAvailableQuests().Values)
		{
			AvailableQuestEntry component = UnityEngine.Object.Instantiate(ResourceDB.ui_availableQuestEntry, singleton.container_availableQuests.transform, worldPositionStays: false).GetComponent<AvailableQuestEntry>();
			component.init(value, AvailableQuestEntry.Type.New);
			singleton.list_availableQuestEntries.Add(component);
			component.uiButton.interactable = buttonState;
		}
		go_noneEntry_new.SetActive(list_availableQuestEntries.Count == 0);
	}

	/// <summary>
	/// Same rebuild as refreshAvailableQuests, for active quests and their own container and
	/// placeholder.
	/// </summary>
	private void refreshActiveQuests()
	{
		foreach (AvailableQuestEntry list_activeQuestEntry in singleton.list_activeQuestEntries)
		{
			UnityEngine.Object.Destroy(list_activeQuestEntry.gameObject);
		}
		singleton.list_activeQuestEntries.Clear();
		foreach (QuestTemplate value in NarrativeSystem.getQuestSystem().getActiveQuests().Values)
		{
			AvailableQuestEntry component = UnityEngine.Object.Instantiate(ResourceDB.ui_availableQuestEntry, singleton.container_activeQuests.transform, worldPositionStays: false).GetComponent<AvailableQuestEntry>();
			component.init(value, AvailableQuestEntry.Type.Active);
			singleton.list_activeQuestEntries.Add(component);
			component.uiButton.interactable = buttonState;
		}
		go_noneEntry_active.SetActive(list_activeQuestEntries.Count == 0);
	}

	public static void hideFrame()
	{
		if (singleton.gameObject.activeSelf)
		{
			singleton.gameObject.SetActive(value: false);
			GlobalStateManager.removeCursorRequirement();
		}
	}

	/// <summary>
	/// Stops early without a render character, so the distance check, interaction events and UI
	/// refresh all pause until one exists.
	/// </summary>
	private void Update()
	{
		Character clientCharacter = GameRoot.getClientCharacter();
		if (clientCharacter == null || clientCharacter.renderCharacter == null)
		{
			return;
		}
		if (Vector3.Distance(frameOpenPosition, clientCharacter.renderCharacter.transform.position) > 3f)
		{
			hideFrame();
			return;
		}
		// Every time more than 0.5 s has passed, the frame queues a type 0 interaction with a
		// timer of 120 for the open critter.
		if (frameOpenTimer > 0.5f)
		{
			GameRoot.addLockstepEvent(new CritterInteractionEvent(clientCharacter.usernameHash, lastSetCritterId, 120, 0));
			frameOpenTimer = 0f;
		}
		frameOpenTimer += Time.deltaTime;
		if (lastSetCritterTemplate.critterType == CritterTemplate.CritterType.Generic)
		{
			int uiUpdateCounter = NarrativeSystem.getQuestSystem().getUiUpdateCounter();
			if (_cache_uiUpdateCounterQuestManager != uiUpdateCounter)
			{
				refreshAvailableQuests();
				refreshActiveQuests();
				_cache_uiUpdateCounterQuestManager = uiUpdateCounter;
			}
		}
		_refreshUI();
	}

	/// <summary>
	/// Chat state priority is 2 (disabled) over 3 (still talking) over 1 (next chat angry) over 0
	/// (normal). For example, a critter that is both still talking and disabled shows the disabled
	/// text.
	/// </summary>
	private void _refreshUI()
	{
		ulong out_chatDisabledUntilTickId = 0uL;
		IOBool out_isNextChatAngry = IOBool.iofalse;
		ulong out_chatMessageActiveUntilTickId = 0uL;
		critterManager_getCritterInfo(lastSetCritterId, GameRoot.LastProcessedLockstepTickId, ref out_chatDisabledUntilTickId, ref out_isNextChatAngry, ref out_chatMessageActiveUntilTickId);
		byte b = 0;
		if (GameRoot.LastProcessedLockstepTickId < out_chatDisabledUntilTickId)
		{
			b = 2;
		}
		else if (GameRoot.LastProcessedLockstepTickId < out_chatMessageActiveUntilTickId)
		{
			b = 3;
		}
		else if (out_isNextChatAngry == IOBool.iotrue)
		{
			b = 1;
		}
		// Text and the chat button are touched only when the state changes, not on every frame.
		if (_cache_chatState != b)
		{
			switch (b)
			{
			case 0:
				uiText_button_chat.setText(PoMgr._po("CRITTER_INTERACTION_CHAT", "Chat with {0}", lastSetCritterTemplate.name));
				break;
			case 1:
				uiText_button_chat.setText(PoMgr._po("CRITTER_INTERACTION_CHAT_ANNOYED", "{0} is getting annoyed.", lastSetCritterTemplate.name));
				break;
			case 2:
				uiText_button_chat.setText(PoMgr._po("CRITTER_INTERACTION_CHAT_DISABLED", "{0} doesn't want to chat.", lastSetCritterTemplate.name));
				break;
			case 3:
				uiText_button_chat.setText(PoMgr._po("CRITTER_INTERACTION_CHAT_STILL_ACTIVE", "{0} is still talking.", lastSetCritterTemplate.name));
				break;
			default:
				Debug.LogError("MISSING IMPLEMENTATION");
				break;
			}
			critterDoesntTalkAnymore = b == 2;
			refreshTalkButtonState();
			_cache_chatState = b;
		}
		// While any voice line is playing, the chat, pet, pick-up and all quest buttons are made
		// non-interactive.
		byte b2 = (byte)(NarrativeManager.isVoiceLinePlaying() ? 1 : 0);
		if (_cache_isDialoguePlaying != b2)
		{
			buttonState = b2 == 0;
			refreshTalkButtonState();
			uiButton_pet.button.interactable = buttonState;
			uiButton_pickUp.button.interactable = buttonState;
			foreach (AvailableQuestEntry list_availableQuestEntry in list_availableQuestEntries)
			{
				list_availableQuestEntry.uiButton.interactable = buttonState;
			}
			foreach (AvailableQuestEntry list_activeQuestEntry in list_activeQuestEntries)
			{
				list_activeQuestEntry.uiButton.interactable = buttonState;
			}
			_cache_isDialoguePlaying = b2;
		}
		// When the tracker's visibility flips, it is rebuilt, and the container is then shown or
		// hidden to match.
		bool flag = questTrackerTemplate != null;
		if (container_questObjectiveContainer.activeSelf != flag)
		{
			initQuestTracker(questTrackerTemplate);
			container_questObjectiveContainer.SetActive(flag);
		}
		// Covers a switch between two non-null quests while the container is already visible.
		if (questTrackerTemplate_active != questTrackerTemplate)
		{
			initQuestTracker(questTrackerTemplate);
		}
		if (!(questTrackerTemplate_active != null))
		{
			return;
		}
		// Indexes the objective entries by condition index, relying on initQuestTracker having
		// created exactly one entry per condition of the active template.
		for (int i = 0; i < questTrackerTemplate_active.conditions.Length; i++)
		{
			list_questObjectiveEntries[i].setConditionState(NarrativeQuestSystem.validateCondition(questTrackerTemplate_active.conditions[i]));
		}
	}

	/// <summary>
	/// Replaces all objective entries with one per condition of qt, each showing its current state;
	/// a null qt leaves the list empty and clears the active template.
	/// </summary>
	private void initQuestTracker(QuestTemplate qt)
	{
		foreach (QuestObjectiveEntry list_questObjectiveEntry in list_questObjectiveEntries)
		{
			UnityEngine.Object.Destroy(list_questObjectiveEntry.gameObject);
		}
		list_questObjectiveEntries.Clear();
		if (qt != null)
		{
			QuestTemplate.QuestCondition[] conditions = qt.conditions;
			foreach (QuestTemplate.QuestCondition condition in conditions)
			{
				QuestObjectiveEntry component = UnityEngine.Object.Instantiate(ResourceDB.ui_questObjectiveEntry, container_questObjectiveContainer.transform, worldPositionStays: false).GetComponent<QuestObjectiveEntry>();
				component.init(condition);
				component.setConditionState(NarrativeQuestSystem.validateCondition(condition));
				list_questObjectiveEntries.Add(component);
			}
		}
		questTrackerTemplate_active = qt;
	}

	private void refreshTalkButtonState()
	{
		uiButton_chat.button.interactable = (buttonState && !critterDoesntTalkAnymore);
	}

	/// <summary>
	/// Ignored while the frame is closed; hiding clears the tracked quest, and _refreshUI applies
	/// the change on its next run.
	/// </summary>
	public static void setQuestTrackerState(bool shouldBeVisible, QuestTemplate qt)
	{
		if (!(singleton == null) && isActive())
		{
			if (!shouldBeVisible)
			{
				singleton.questTrackerTemplate = null;
			}
			else
			{
				singleton.questTrackerTemplate = qt;
			}
		}
	}

	/// <summary>
	/// The frame closes right after queuing; the chat outcome is decided when the lockstep event is
	/// processed.
	/// </summary>
	public void onClick_chat()
	{
		GameRoot.addLockstepEvent(new CritterChatEvent(GameRoot.getClientUsernameHash(), lastSetCritterId, lastSetCritterTemplate.id));
		hideFrame();
	}

	/// <summary>
	/// Petting is a type 1 interaction with a timer of 300.
	/// </summary>
	public void onClick_pet()
	{
		GameRoot.addLockstepEvent(new CritterInteractionEvent(GameRoot.getClientUsernameHash(), lastSetCritterId, 300, 1));
		hideFrame();
	}

	public void onClick_pickUp()
	{
		GameRoot.addLockstepEvent(new CritterPickUpEvent(GameRoot.getClientUsernameHash(), lastSetCritterId));
		hideFrame();
	}

	public void onClick_close()
	{
		hideFrame();
	}

	/// <summary>
	/// Enabling registers the frame for escape-closing and restarts the scale-in animation each
	/// time it opens.
	/// </summary>
	public virtual void OnEnable()
	{
		iec_registerFrameOpening();
		StartCoroutine(ScaleAnimation(ResourceDB.resourceLinker.scaleInCurveUI));
	}

	public virtual void OnDisable()
	{
		iec_registerFrameClosing();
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
		hideFrame();
	}
}
