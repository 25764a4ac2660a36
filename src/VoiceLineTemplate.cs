/*
 * A voice line asset made of dialogue entries, each pairing an audio clip and a portrait with
 * localized text. onLoad looks up replacement clips for the current language and then loads the
 * localized text, and getTotalLength uses whichever clip each entry plays.
 */
using UnityEngine;
using RENMETIX;
using System;

[CreateAssetMenu(fileName = "NewVoiceLineTemplate", menuName = "FOUNDRY/VoiceLineTemplate")]
public class VoiceLineTemplate : RENMETIX.FoundryTemplate
{
	public const string idHash_prefix = "vlt_";

	public float postTriggerDelay;

	[System.Serializable]
	public class DialogueEntry
	{
		public AudioClip audioClip;
		public PortraitTemplate character;

		[Localize("VoiceLineTemplate/DialogueEntry, Header")]
		public string text_header;
		[Multiline]
		[Localize("VoiceLineTemplate/DialogueEntry, Text", true, "audioClip")]
		public string text_content;

		[NonSerialized] public AudioClip audioClip_localizedVoiceLine;

		public AudioClip getAudioClipForCurrentLanguage()
		{
			// Falls back to the base clip when onLoad found no language-specific match.
			if (audioClip_localizedVoiceLine != null) {
				return audioClip_localizedVoiceLine;
			} else {
				return audioClip;
			}
		}
	}
	public DialogueEntry[] dialogueEntries = new DialogueEntry[0];

	public void onLoad()
	{
		LanguageTemplate currentLanguage = PoMgr.getCurrentLanguageTemplate();
		if (currentLanguage != null) {
			// Clips are matched to entries by name, and the first match wins; a language with no
			// such resources leaves every entry on its base clip.
			AudioClip[] audioClips = Resources.LoadAll<AudioClip>("LocalizedVoiceLines/" + currentLanguage.ci_identifier);

			foreach (var dialogueEntry in dialogueEntries) {
				foreach (var clip in audioClips) {
					if (dialogueEntry.audioClip.name == clip.name) {
						dialogueEntry.audioClip_localizedVoiceLine = clip;
						break;
					}
				}
			}
		}

		PoMgr._loadLocalization(this);
	}

	public float getTotalLength(float paddingBetweenEntriesSec)
	{
		float f = 0;
		foreach (var dialogueEntry in dialogueEntries) {
			f += dialogueEntry.getAudioClipForCurrentLanguage().length;
		}
		// Padding counts only between entries: three 2-second clips with 0.5 s padding give 6 + 2
		// * 0.5 = 7; with no entries the result is minus the padding.
		f += (dialogueEntries.Length - 1) * paddingBetweenEntriesSec;
		return f;
	}

	public static ulong generateStringHash(string identifier)
	{
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
}
