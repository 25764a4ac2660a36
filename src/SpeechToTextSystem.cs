/*
 * Wraps a Whisper speech model and a microphone recorder in one static singleton. init loads the
 * model and hooks the recorder's stop event, while startRecording and stopRecording drive the
 * microphone. Each finished recording is transcribed and posted as a chat lockstep event for the
 * local character. The recording calls return quietly until init has finished, and shutdown
 * unhooks the event and drops the singleton.
 */
using System;
using Whisper;
using Whisper.Utils;

public class SpeechToTextSystem
{
    /// <summary>
    /// This is async void, so the caller cannot await loading; isInitialized is set only after
    /// InitModel completes, and recording calls made before then return without effect.
    /// </summary>
    public static async void init(WhisperManager whisper, MicrophoneRecord record, Action cb_onError)
    {
        if(singleton != null && singleton.isInitialized) return;
        if(!isEnabledAndIsMicrophoneDeviceValid()) return;
        
        singleton = new SpeechToTextSystem()
        {
            whisper = whisper,
            record = record,
        };

        await singleton.whisper.InitModel();
        singleton.record.OnRecordStop += onRecordStop;
        // The settings index was checked against Microphone.devices.Length just before the
        // singleton was created.
        singleton.record.SelectedMicDevice = UnityEngine.Microphone.devices[GlobalStateManager.getSettingsData().stt_device];
        singleton.cb_onError = cb_onError;
        singleton.isInitialized = true;
    }

    public static void startRecording()
    {
        if(singleton == null || !singleton.isInitialized) return;
        if(singleton.record.IsRecording) return;
        try
        {
            singleton.record.StartRecord();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log($"[STT] Unsupported microphone device: {singleton.record.SelectedMicDevice}");
            singleton.cb_onError?.Invoke();
        }
    }

    public static void stopRecording()
    {
        if(singleton == null || !singleton.isInitialized) return;
        if(!singleton.record.IsRecording) return;
        singleton.record.StopRecord();
    }

    static async void onRecordStop(AudioChunk recordedAudio)
    {
        // Empty recordings are dropped, as are blank transcripts and text arriving when there is
        // no client character.
        if(recordedAudio.Data.Length == 0) return;
        
        WhisperResult res = await singleton.whisper.GetTextAsync(recordedAudio.Data, recordedAudio.Frequency, recordedAudio.Channels);
        if(string.IsNullOrWhiteSpace(res.Result)) return;

        Character character = GameRoot.getClientCharacter();
        if(character == null) return;
        GameRoot.addLockstepEvent(new GameRoot.ChatMessageEvent(
            character.usernameHash,
            res.Result,
            0,
            GlobalStateManager.getSettingsData().enableChat == 0
        ));
    }

    public static void shutdown()
    {
        if(singleton != null && singleton.record != null) singleton.record.OnRecordStop -= onRecordStop;
        singleton = null;
    }
    

    public static bool isEnabledAndIsMicrophoneDeviceValid()
    {
        return GlobalStateManager.getSettingsData().enable_stt == 1 &&
               GlobalStateManager.getSettingsData().stt_device < UnityEngine.Microphone.devices.Length;
    }
    
    private static SpeechToTextSystem singleton;
    private bool isInitialized;
    private WhisperManager whisper;
    private MicrophoneRecord record;
    private Action cb_onError;
}
