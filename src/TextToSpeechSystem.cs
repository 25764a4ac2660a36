/*
 * Turns queued text into speech audio on a background task and plays the results one clip at a
 * time through AudioManager. queueText splits text into fragments of at most 100 characters and
 * pushes them onto textQueue. processText, started by init, polls that queue, synthesises each
 * fragment and puts the PCM result on dataQueue. playNext, on the caller's thread, turns one
 * queued result into an AudioClip. All state lives on a static singleton, and isInitialized serves
 * both as the readiness flag and as the worker's stop signal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SpeechGenerationSystem;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class TextToSpeechSystem
{
    private static TextToSpeechSystem singleton;

    private bool isInitialized;

    private SgsApi ttsSystem = new SgsApi();
    private Task textProcessingTask;

    private ConcurrentQueue<PcmData> dataQueue = new ConcurrentQueue<PcmData>();
    private ConcurrentQueue<string> textQueue = new ConcurrentQueue<string>();

    public static void init()
    {
        // A singleton that exists but is not initialized is replaced by a new one.
        if (singleton is { isInitialized: true })
        {
            // Text to speech system is already initialized
            return;
        }

        if (AudioManager.isTTSEnabled() == false)
        {
            return;
        }

        singleton = new TextToSpeechSystem();

        var dataPath = Application.streamingAssetsPath + "/SGS/espeak-ng-data/";
        var modelPath = Application.streamingAssetsPath + "/SGS/voices/en_US-ryan-high.onnx";
        var configPath = Application.streamingAssetsPath + "/SGS/voices/en_US-ryan-high.onnx.json";

        singleton.ttsSystem.Init(dataPath, modelPath, configPath, 0);

        // Set before the task starts; processText exits as soon as it reads this as false, so
        // shutdown clears it first.
        singleton.isInitialized = true;
        singleton.textProcessingTask = Task.Run(processText);
    }

    public static void shutdown()
    {
        if (singleton == null)
        {
            // Not initialized, so not shutting down
            return;
        }

        // Clearing the flag first lets processText leave its loop, and Wait blocks until it has,
        // so the synthesiser is not disposed while the worker may still be using it.
        singleton.isInitialized = false;
        singleton.textProcessingTask?.Wait();
        singleton.textProcessingTask = null;
        singleton.ttsSystem?.Dispose();
        singleton.ttsSystem = null;
        singleton.dataQueue?.Clear();
        singleton.dataQueue = null;
        singleton.textQueue?.Clear();
        singleton.textQueue = null;
        singleton = null;
    }

    private static async Task processText()
    {
        // Rechecked on each iteration, so the loop ends within one poll or one synthesis after
        // shutdown clears the flag.
        while (singleton is { isInitialized: true })
        {
            if (!singleton.textQueue.TryDequeue(out var text))
            {
                // Polls every 100 ms while no text is queued.
                await Task.Delay(100);
                continue;
            }

            // Failed fragments are dropped without retry.
            if (!singleton.ttsSystem.GenerateSpeech(text))
            {
                // failed to generate
                continue;
            }

            singleton.dataQueue.Enqueue(singleton.ttsSystem.PcmData);
        }
    }

    public static async void queueText(string text)
    {
        // Each call reconciles the singleton with the current setting, starting it if TTS was
        // turned on and shutting it down if it was turned off.
        if (AudioManager.isTTSEnabled())
        {
            if (singleton is not { isInitialized: true })
            {
                init();
            }
        }
        else
        {
            if (singleton is { isInitialized: true })
            {
                shutdown();
            }
        }

        if (singleton is not { isInitialized: true })
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        // Fragmenting runs on the thread pool, and fragments are enqueued only after it finishes,
        // in their original order.
        var fragments = await fragmentText(text);

        fragments = fragments.Where(fragment => !string.IsNullOrWhiteSpace(fragment)).ToList();
        foreach (var fragment in fragments)
        {
            singleton.textQueue.Enqueue(fragment);
        }
    }

    private static async Task<List<string>> fragmentText(string text)
    {
        var fragments = new List<string>();
        var currentIndex = 0;
        await Task.Run(() =>
        {
            while (currentIndex < text.Length)
            {
                // The remaining tail fits within 100 characters, so it becomes the last fragment.
                if (currentIndex + 100 >= text.Length)
                {
                    fragments.Add(text[currentIndex..]);
                    return;
                }

                var endOfFragmentIndex = currentIndex + 100;
                // Walks back from the 100th character to the nearest space without reaching
                // currentIndex itself. Example: with a space at index 95, text[0..95] is emitted
                // and the next fragment starts at 96.
                while (endOfFragmentIndex > currentIndex && text[endOfFragmentIndex] != ' ')
                {
                    endOfFragmentIndex--;
                }

                // No space was found, so the cut falls at exactly 100 characters, splitting the
                // word, and the next fragment continues from that character.
                if (endOfFragmentIndex == currentIndex)
                {
                    endOfFragmentIndex = currentIndex + 100;
                }

                fragments.Add(text[currentIndex..endOfFragmentIndex]);
                currentIndex = text[endOfFragmentIndex] == ' ' ? endOfFragmentIndex + 1 : endOfFragmentIndex;
            }
        });
        return fragments;
    }

    // Public Methods
    public static void playNext()
    {
        if (singleton is not { isInitialized: true })
        {
            return;
        }

        // Only one clip plays at a time; a playing TTS clip or voice line defers the next one to a
        // later call.
        if (AudioManager.isTTSPlaying() || AudioManager.isVoiceLinePlaying())
        {
            return;
        }

        // The previous clip is destroyed before a new one is dequeued.
        AudioManager.destroyTTSClip();

        if (!singleton.dataQueue.TryDequeue(out var pcmData))
        {
            return;
        }

        var clip = AudioClip.Create("tts", pcmData.Length, pcmData.Channels, pcmData.SampleRate, false);
        clip.SetData(pcmData.Value, 0);
        AudioManager.playTTS(clip);
    }
}
