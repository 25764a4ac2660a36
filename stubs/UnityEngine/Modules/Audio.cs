// Stand-in for the engine's audio module: nothing is heard; clips keep their samples, sources and mixers keep their state.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public struct AudioConfiguration
	{
		public AudioSpeakerMode speakerMode;
		public int sampleRate;
	}

	public sealed class AudioSettings
	{
		public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);

		public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;

		static AudioConfiguration configuration = new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo, sampleRate = 48000 };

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
		[SerializeField] float[] data = new float[0];

		[field: SerializeField] public int samples { get; private set; }
		[field: SerializeField] public int channels { get; private set; }
		[field: SerializeField] public int frequency { get; private set; }
		public float length => frequency == 0 ? 0f : (float)samples / frequency;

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

	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip playing;
		bool paused;
		float startedAt;
		float playedBefore;

		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public float volume { get; set; } = 1f;
		[field: SerializeField] public float pitch { get; set; } = 1f;
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public bool playOnAwake { get; set; } = true;
		[field: SerializeField] public AudioRolloffMode rolloffMode { get; set; }
		[field: SerializeField] public float spatialBlend { get; set; }
		[field: SerializeField] public float maxDistance { get; set; } = 500f;
		[field: SerializeField] public AudioMixerGroup outputAudioMixerGroup { get; set; }

		float elapsed => playedBefore + (playing != null && !paused ? (Time.time - startedAt) * Math.Abs(pitch) : 0f);

		// The position in the clip, in seconds: nothing is heard, but the clip runs in game time.
		public float time
		{
			get
			{
				if (playing == null || playing.length <= 0f)
					return 0f;
				return loop ? elapsed % playing.length : Math.Min(elapsed, playing.length);
			}
			set
			{
				playedBefore = value;
				startedAt = Time.time;
			}
		}

		// Playing until the clip has run to its end, or for ever when it loops.
		public bool isPlaying
		{
			get
			{
				if (playing != null && !paused && !loop && elapsed >= playing.length)
					playing = null;
				return playing != null && !paused;
			}
		}

		public void Play()
		{
			playing = clip;
			paused = false;
			playedBefore = 0f;
			startedAt = Time.time;
		}

		// One-shots overlap whatever the source plays and are not kept.
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		public void Stop()
		{
			playing = null;
			paused = false;
		}

		public void Pause()
		{
			if (playing != null && !paused)
			{
				playedBefore = elapsed;
				paused = true;
			}
		}

		public void UnPause()
		{
			if (paused)
			{
				startedAt = Time.time;
				paused = false;
			}
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}

	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			parameters[name] = value;
			return true;
		}


		// The groups are kept in the mixer's asset, which the stand-in does not read: none is found.
		public AudioMixerGroup[] FindMatchingGroups(string subPath) => new AudioMixerGroup[0];
	}
}
