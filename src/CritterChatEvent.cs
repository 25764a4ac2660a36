/*
 * Lockstep event that lets a character chat with a critter. When processed, it checks that the
 * character and critter template exist, then asks native code which kind of voice line to play. It
 * queues that line, marks the critter as talking until a tick derived from the line's length, and
 * applies two interaction updates through CritterInteractionEvent's native function. Native code
 * owns the chat state; this class only maps the returned code onto the template's voice line
 * identifiers.
 */
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;

[MessagePackObject(false)]
public class CritterChatEvent : GameRoot.LockstepEvent
{
	/// <summary>
	/// Integer keys define the MessagePack layout of the event, so renumbering them changes its
	/// serialized form.
	/// </summary>
	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public ulong critterEntityId;

	[Key(2)]
	public ulong critterTemplateId;

	/// <summary>
	/// Judging by processEvent, the result is 0 for no line, 1 for the normal list, 2 for the angry
	/// list and 3 for the single shutdown line; out_voiceLineIdxToPlay is an index into the chosen
	/// list.
	/// </summary>
	[DllImport("FoundryNative")]
	public static extern uint critterChatEvent_process(ulong critterEntityId, ulong characterHash, ulong tickId, int amountVoiceLines, int amountAngryVoiceLines, ref uint out_voiceLineIdxToPlay);

	[DllImport("FoundryNative")]
	public static extern void critterManager_setCritterTalking(ulong critterEntityId, ulong untilTickId);

	public CritterChatEvent(ulong characterHash, ulong critterEntityId, ulong critterTemplateId)
	{
		this.characterHash = characterHash;
		this.critterEntityId = critterEntityId;
		this.critterTemplateId = critterTemplateId;
	}

	public override void processEvent()
	{
		if (CharacterManager.getByUsernameHash(characterHash) == null)
		{
			Debug.LogWarning("CritterChatEvent: missing character hash \"" + characterHash + "\"");
			return;
		}
		CritterTemplate critterTemplate = ItemTemplateManager.getCritterTemplate(critterTemplateId);
		if (critterTemplate == null)
		{
			Debug.LogWarning("CritterChatEvent: invalid critter template \"" + critterTemplateId + "\"");
			return;
		}
		uint out_voiceLineIdxToPlay = 0u;
		// Both list lengths are passed so the native side can bound the index it writes back.
		uint num = critterChatEvent_process(critterEntityId, characterHash, GameRoot.LastProcessedLockstepTickId, critterTemplate.chat_vlt_identifier.Length, critterTemplate.chat_angry_vlt_identifier.Length, ref out_voiceLineIdxToPlay);
		if (num == 0)
		{
			return;
		}
		VoiceLineTemplate voiceLineTemplate = null;
		if (num == 1)
		{
			// The index is used without a range check, so it relies on the native side respecting
			// the length it was given.
			voiceLineTemplate = ItemTemplateManager.getVoiceLineTemplate(critterTemplate.chat_vlt_identifier[out_voiceLineIdxToPlay]);
			NarrativeManager.queueNarrativeVoiceLine(critterTemplate.chat_vlt_identifier[out_voiceLineIdxToPlay]);
		}
		else if (num == 2)
		{
			voiceLineTemplate = ItemTemplateManager.getVoiceLineTemplate(critterTemplate.chat_angry_vlt_identifier[out_voiceLineIdxToPlay]);
			NarrativeManager.queueNarrativeVoiceLine(critterTemplate.chat_angry_vlt_identifier[out_voiceLineIdxToPlay]);
		}
		else if (num == 3)
		{
			voiceLineTemplate = ItemTemplateManager.getVoiceLineTemplate(critterTemplate.chat_shutdown_vlt_identifier);
			NarrativeManager.queueNarrativeVoiceLine(critterTemplate.chat_shutdown_vlt_identifier);
		}
		// The talking duration is the line length plus 1.5, rounded, times 60: a length of 2.3
		// gives round(3.8) = 4, so 240. If no template is found it stays 0, and the critter is
		// marked talking only until the current tick.
		int num2 = 0;
		if (voiceLineTemplate != null)
		{
			num2 = Mathf.RoundToInt(voiceLineTemplate.getTotalLength(1f) + 1.5f) * 60;
		}
		else
		{
			Debug.LogError("CritterChatEvent: vlt was null (" + num + ")!");
		}
		critterManager_setCritterTalking(critterEntityId, GameRoot.LastProcessedLockstepTickId + (ulong)num2);
		float num3 = 4.5f;
		// Type 0 uses the talking duration and type 2 uses 4.5 * 60 = 270; both go straight to
		// native code inside this event instead of being queued as new lockstep events.
		CritterInteractionEvent.critterInteractionEvent_process(characterHash, critterEntityId, num2, 0);
		CritterInteractionEvent.critterInteractionEvent_process(characterHash, critterEntityId, (int)(num3 * 60f), 2);
	}
}
