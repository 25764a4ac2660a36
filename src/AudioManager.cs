/*
 * Routes the game's audio through AudioSource components, each created as a child of this object
 * and sent to a group of one AudioMixer. Init stores the instance in a static field and builds the
 * fixed UI, voice-line and text-to-speech sources. Every static method goes through that field and
 * returns quietly, or reports false, while it is unset. Positioned effects borrow from a pool that
 * grows on demand and is kept for the object's life. The background-music source belongs to the
 * current scene: it is registered from outside, resumed on state entry and forgotten on state
 * exit, so each scene must register its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays the game's sounds: UI sounds on one source, positioned sound effects on a pool of
/// sources, voice lines and text-to-speech on their own sources, and the background music of the
/// current scene. Volumes are in decibels and go to the mixer's exposed parameters.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public AudioMixer audioMixer;
    public AudioMixerGroup mixerGroup_ui;
    public AudioMixerGroup mixerGroup_sfx;
    public AudioMixerGroup mixerGroup_voice;
    public AudioMixerGroup mixerGroup_tts;
    /// <summary>
    /// Cycled by NextTrack in array order; the index starts at 0, so the first call plays element
    /// 1.
    /// </summary>
    public AudioClip[] musicTracks;

    /// <summary>
    /// Set only by Init; until then every static call does nothing.
    /// </summary>
    private static AudioManager singleton;

    private AudioSource audioSource_ui;
    private AudioSource audioSource_voiceLine;
    private AudioSource audioSource_tts;
    private AudioSource audioSource_backgroundMusic;
    private readonly List<AudioSource> sfxSources = new List<AudioSource>();
    /// <summary>
    /// Index of the track last assigned by NextTrack.
    /// </summary>
    private int musicTrackIdx;
    private bool ttsEnabled;
    private bool underwater;

    /// <summary>
    /// Must run before the static methods are used; calling it again replaces the instance and
    /// creates another set of fixed sources.
    /// </summary>
    public void Init()
    {
        singleton = this;
        audioSource_ui = createSource("UI", mixerGroup_ui);
        audioSource_voiceLine = createSource("VoiceLine", mixerGroup_voice);
        audioSource_tts = createSource("TTS", mixerGroup_tts);
    }

    private AudioSource createSource(string name, AudioMixerGroup group)
    {
        var go = new GameObject("AudioSource_" + name);
        go.transform.SetParent(transform, false);
        var source = go.AddComponent<AudioSource>();
        // Sources play only when told to, never on creation.
        source.playOnAwake = false;
        source.outputAudioMixerGroup = group;
        return source;
    }

    public static void playUISoundEffect(AudioClip clip, float volume = 1f)
    {
        if (singleton == null || clip == null)
            return;
        singleton.audioSource_ui.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// Plays the clip at a world position on a free pooled source; the sound fades out to silence
    /// at maxDistance.
    /// </summary>
    public static void playSoundEffectAtPosition(AudioClip clip, Vector3 position, float volume = 1f, float maxDistance = 15f)
    {
        if (singleton == null || clip == null)
            return;
        // Picks the first pooled source that is idle, so a finished effect's source is reused
        // before the pool grows.
        AudioSource source = null;
        foreach (var s in singleton.sfxSources)
        {
            if (!s.isPlaying)
            {
                source = s;
                break;
            }
        }
        // Every source is busy: a new one is added, named by the pool size (SFX0, SFX1, ...), made
        // fully 3D with linear falloff. The pool never shrinks.
        if (source == null)
        {
            source = singleton.createSource("SFX" + singleton.sfxSources.Count, singleton.mixerGroup_sfx);
            source.spatialBlend = 1f;
            source.rolloffMode = AudioRolloffMode.Linear;
            singleton.sfxSources.Add(source);
        }
        // Position, range, clip and volume are set on every play because a reused source still
        // holds the values of its last effect.
        source.transform.position = position;
        source.maxDistance = maxDistance;
        source.clip = clip;
        source.volume = volume;
        source.Play();
    }

    public static void playSoundEffectAtCharacterHash(AudioClip clip, ulong characterHash, Vector3 offset, float volume, float maxDistance)
    {
        // Characters that cannot be found or have nothing rendered are skipped quietly; the offset
        // is added to the rendered position in world space.
        Character character = CharacterManager.getByUsernameHash(characterHash);
        if (character == null || character.renderCharacter == null)
            return;
        playSoundEffectAtPosition(clip, character.renderCharacter.transform.position + offset, volume, maxDistance);
    }

    public static bool isAudioSourceUsedByAudioManager(AudioSource source)
    {
        if (singleton == null)
            return false;
        // Covers every source this class plays through, including pooled effect sources and the
        // scene's music source while it is registered.
        return source == singleton.audioSource_ui || source == singleton.audioSource_voiceLine || source == singleton.audioSource_tts ||
            source == singleton.audioSource_backgroundMusic || singleton.sfxSources.Contains(source);
    }

    /// <summary>
    /// Sources in asset bundles point at a copy of the mixer; they are pointed at the groups of the
    /// same name in the game's mixer.
    /// </summary>
    public static void fixAssetBundleAudioMixerReferences(AudioMixer mixer, Object[] assets)
    {
        if (mixer == null)
            return;
        foreach (var asset in assets)
        {
            var go = asset as GameObject;
            if (go == null)
                continue;
            // Includes inactive children; sources with no group are left as they are.
            foreach (var source in go.GetComponentsInChildren<AudioSource>(true))
            {
                if (source.outputAudioMixerGroup == null)
                    continue;
                // With several matching groups the first result is taken; with no match the source
                // keeps its old group.
                var groups = mixer.FindMatchingGroups(source.outputAudioMixerGroup.name);
                if (groups != null && groups.Length > 0)
                    source.outputAudioMixerGroup = groups[0];
            }
        }
    }

    /* scene state */
    public static void registerBackgroundMusicAudioSource(AudioSource source)
    {
        if (singleton == null)
            return;
        singleton.audioSource_backgroundMusic = source;
    }

    /// <summary>
    /// Runs restoreDefaults so a new state never starts with the underwater filter on, then resumes
    /// the registered music if it is not already playing.
    /// </summary>
    public static void prepareAudioManagerForStateEntry()
    {
        if (singleton == null)
            return;
        restoreDefaults();
        if (singleton.audioSource_backgroundMusic != null && !singleton.audioSource_backgroundMusic.isPlaying)
            singleton.audioSource_backgroundMusic.Play();
    }

    public static void prepareAudioManagerForStateExit()
    {
        if (singleton == null)
            return;
        // The pooled effect sources are stopped but kept for reuse. The music source is only
        // forgotten, not stopped, so the next state must register its own.
        stopVoiceLine();
        destroyTTSClip();
        foreach (var source in singleton.sfxSources)
            source.Stop();
        singleton.audioSource_backgroundMusic = null;
    }

    public static void setMusicOffset(float seconds)
    {
        if (singleton == null || singleton.audioSource_backgroundMusic == null)
            return;
        // Seeks within the clip already on the registered music source.
        singleton.audioSource_backgroundMusic.time = seconds;
    }

    public static void NextTrack()
    {
        if (singleton == null || singleton.audioSource_backgroundMusic == null || singleton.musicTracks == null || singleton.musicTracks.Length == 0)
            return;
        // Wraps around: with three tracks, index 2 goes back to 0.
        singleton.musicTrackIdx = (singleton.musicTrackIdx + 1) % singleton.musicTracks.Length;
        singleton.audioSource_backgroundMusic.clip = singleton.musicTracks[singleton.musicTrackIdx];
        singleton.audioSource_backgroundMusic.Play();
    }

    /* voice lines */
    public static void playVoiceLine(AudioClip clip)
    {
        if (singleton == null || clip == null)
            return;
        // A new line replaces one still playing on the same source.
        singleton.audioSource_voiceLine.clip = clip;
        singleton.audioSource_voiceLine.Play();
    }

    public static void stopVoiceLine()
    {
        if (singleton == null)
            return;
        singleton.audioSource_voiceLine.Stop();
    }

    public static bool isVoiceLinePlaying()
    {
        return singleton != null && singleton.audioSource_voiceLine.isPlaying;
    }

    /* text to speech */
    public static void setTTSEnabled(bool enabled)
    {
        if (singleton == null)
            return;
        // Only stored for isTTSEnabled; playTTS plays regardless of it.
        singleton.ttsEnabled = enabled;
    }

    public static bool isTTSEnabled()
    {
        return singleton != null && singleton.ttsEnabled;
    }

    public static void playTTS(AudioClip clip)
    {
        if (singleton == null || clip == null)
            return;
        singleton.audioSource_tts.clip = clip;
        singleton.audioSource_tts.Play();
    }

    public static bool isTTSPlaying()
    {
        return singleton != null && singleton.audioSource_tts.isPlaying;
    }

    /// <summary>
    /// The clip of a spoken text is made for it alone, so it is destroyed once played.
    /// </summary>
    public static void destroyTTSClip()
    {
        // The source is stopped before its clip is destroyed, and the reference is cleared so a
        // second call, for instance from prepareAudioManagerForStateExit, returns at this guard.
        if (singleton == null || singleton.audioSource_tts.clip == null)
            return;
        singleton.audioSource_tts.Stop();
        Destroy(singleton.audioSource_tts.clip);
        singleton.audioSource_tts.clip = null;
    }

    /* filters and volumes */
    public static void setUnderwaterFilter(bool isUnderwater)
    {
        if (singleton == null)
            return;
        // The flag is kept on the instance, and the mixer parameter is switched between two fixed
        // values, one for each state.
        singleton.underwater = isUnderwater;
        setMixerFloat("UnderwaterLowpass", isUnderwater ? 800f : 22000f);
    }

    /// <summary>
    /// Undoes only the underwater filter; the volume parameters are left as they are.
    /// </summary>
    public static void restoreDefaults()
    {
        setUnderwaterFilter(false);
    }

    /// <summary>
    /// Each setter writes one exposed mixer parameter by name, so these names must match the mixer
    /// asset exactly.
    /// </summary>
    public static void setMasterVolume(float dB) => setMixerFloat("MasterVolume", dB);
    public static void setMusicVolume(float dB) => setMixerFloat("MusicVolume", dB);
    public static void setSfxVolume(float dB) => setMixerFloat("SfxVolume", dB);
    public static void setSfxFoostepVolume(float dB) => setMixerFloat("SfxFootstepVolume", dB);
    public static void setUIVolume(float dB) => setMixerFloat("UIVolume", dB);
    public static void setVoiceLineVolume(float dB) => setMixerFloat("VoiceVolume", dB);
    public static void setTTSVolume(float dB) => setMixerFloat("TTSVolume", dB);

    private static void setMixerFloat(string exposedParameter, float value)
    {
        // SetFloat returns false for a name the mixer does not expose, and that result is ignored,
        // so nothing changes.
        if (singleton == null || singleton.audioMixer == null)
            return;
        singleton.audioMixer.SetFloat(exposedParameter, value);
    }
}
