// Stand-in for the engine's audio module: nothing is heard; clips keep their samples, sources and mixers keep their state.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	public struct AudioConfiguration
	{
		public AudioSpeakerMode speakerMode;
		public int dspBufferSize;
		public int sampleRate;
		public int numRealVoices;
		public int numVirtualVoices;
	}

	public sealed class AudioSettings
	{
		public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);

		public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;

		static AudioConfiguration configuration = new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo, dspBufferSize = 1024, sampleRate = 48000, numRealVoices = 32, numVirtualVoices = 512 };

		public static AudioSpeakerMode driverCapabilities => AudioSpeakerMode.Stereo;
		public static int outputSampleRate => configuration.sampleRate;
		public static double dspTime => Time.realtimeSinceStartupAsDouble;

		public static AudioConfiguration GetConfiguration() => configuration;

		// There is no device: the configuration is taken as it is, and the change is announced as a device's would be.
		public static bool Reset(AudioConfiguration config)
		{
			configuration = config;
			OnAudioConfigurationChanged?.Invoke(false);
			return true;
		}
	}

	public sealed class AudioClip : Object
	{
		float[] data = new float[0];

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency == 0 ? 0f : (float)samples / frequency;
		public AudioDataLoadState loadState => AudioDataLoadState.Loaded;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip
			{
				name = name,
				samples = lengthSamples,
				channels = channels,
				frequency = frequency,
				data = new float[lengthSamples * channels],
			};
		}

		// offsetSamples counts sample frames; the data interleaves the channels.
		public bool SetData(float[] source, int offsetSamples)
		{
			int start = offsetSamples * channels;
			if (start < 0 || start > data.Length)
				return false;
			Array.Copy(source, 0, data, start, Math.Min(source.Length, data.Length - start));
			return true;
		}

		public bool GetData(float[] destination, int offsetSamples)
		{
			int start = offsetSamples * channels;
			if (start < 0 || start > data.Length)
				return false;
			Array.Copy(data, start, destination, 0, Math.Min(destination.Length, data.Length - start));
			return true;
		}

		public bool LoadAudioData() => true;
		public bool UnloadAudioData() => true;
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip playing;
		bool paused;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float dopplerLevel { get; set; } = 1f;
		public float spread { get; set; }
		public int priority { get; set; } = 128;
		public AudioRolloffMode rolloffMode { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool bypassEffects { get; set; }
		public float time { get; set; }

		// A source plays its clip until it is stopped; with no audio output, time does not run on.
		public bool isPlaying => playing != null && !paused;

		public void Play()
		{
			playing = clip;
			paused = false;
			time = 0f;
		}

		public void Play(ulong delay) => Play();
		public void PlayDelayed(float delay) => Play();
		public void PlayScheduled(double time) => Play();

		// One-shots overlap whatever the source plays and are not kept.
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		public void Stop()
		{
			playing = null;
			paused = false;
		}

		public void Pause() => paused = true;
		public void UnPause() => paused = false;

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}

	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public bool SetFloat(string name, float value)
		{
			parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);

		public bool ClearFloat(string name) => parameters.Remove(name);

		// Groups by path: "Master/Music" finds the group named Music.
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			string last = subPath.Substring(subPath.LastIndexOf('/') + 1);
			AudioMixerGroup group = groups.Find(g => g.name == last);
			if (group == null)
			{
				group = new AudioMixerGroup { name = last, audioMixer = this };
				groups.Add(group);
			}
			return new[] { group };
		}
	}
}
