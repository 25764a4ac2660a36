// Stand-in for the engine's animation module: nothing is posed; animators keep their parameters, layers and current state, clips keep their data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		[field: SerializeField] public float length { get; set; }
		[field: SerializeField] public float frameRate { get; set; } = 60f;
		[field: SerializeField] public WrapMode wrapMode { get; set; }
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash { get; internal set; }
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public float speed { get; internal set; }
		public bool loop { get; internal set; }
	}

	public sealed class AnimationEvent
	{
		public int intParameter { get; set; }
		public AnimatorClipInfo animatorClipInfo { get; internal set; }
	}

	public class RuntimeAnimatorController : Object
	{
		[field: SerializeField] public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		readonly List<string> layers = new List<string> { "Base Layer" };
		readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

		[field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		[field: SerializeField] public float speed { get; set; } = 1f;

		// The engine's hash of a state or parameter name: the CRC-32 of its UTF-8 bytes.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
		public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
		public void SetFloat(int id, float value) => parameters[id] = value;
		public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;

		// A trigger stays set: there is no state machine to consume it.
		public void SetTrigger(string name) => parameters[StringToHash(name)] = true;

		// Layers are named by the controller asset, which the stand-in has not got: a name gets the next index when first asked for.
		public int GetLayerIndex(string layerName)
		{
			// Unity answers -1 for an unknown layer name; here the name is appended, so the index
			// is never negative.
			int index = layers.IndexOf(layerName);
			if (index < 0)
			{
				layers.Add(layerName);
				index = layers.Count - 1;
			}
			return index;
		}

		public float GetLayerWeight(int layerIndex) => layerWeights.TryGetValue(layerIndex, out float w) ? w : (layerIndex == 0 ? 1f : 0f);
		public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;

		AnimationClip ClipOf(int stateHash)
		{
			if (runtimeAnimatorController == null)
				return null;
			foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
				if (clip != null && StringToHash(clip.name) == stateHash)
					return clip;
			return null;
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (layer < 0)
				layer = 0;
			AnimationClip clip = ClipOf(stateNameHash);
			// Negative infinity always restarts at 0, where Unity keeps a state that is already
			// playing at its current time.
			states[layer] = new AnimatorStateInfo
			{
				fullPathHash = stateNameHash,
				normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime,
				length = clip != null ? clip.length : 0f,
				speed = speed,
				loop = clip != null && (clip.wrapMode == WrapMode.Loop || clip.wrapMode == WrapMode.PingPong),
			};
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);

		// Play sets the state at once here, so there is nothing left to evaluate.
		public void Update(float deltaTime) { }

		public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
		{
			// No blend happens: the state switches at once, the duration and
			// normalizedTransitionTime are ignored, and the offset in seconds becomes normalized
			// time, so 0.5 s into a 2 s clip gives 0.25.
			Play(stateHashName, layer, 0f);
			AnimatorStateInfo info = states[layer < 0 ? 0 : layer];
			info.normalizedTime = info.length > 0f ? fixedTimeOffset / info.length : 0f;
			states[layer < 0 ? 0 : layer] = info;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => states.TryGetValue(layerIndex, out var info) ? info : default;

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			AnimationClip clip = states.TryGetValue(layerIndex, out var info) ? ClipOf(info.fullPathHash) : null;
			return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip, weight = GetLayerWeight(layerIndex) } };
		}
	}

	// The legacy Animation component: plays its clip by name, as state.
	public sealed class Animation : Behaviour
	{
		string playing;

		[field: SerializeField] public AnimationClip clip { get; set; }
		[field: SerializeField] public WrapMode wrapMode { get; set; }
		public bool isPlaying => playing != null;

		public bool Play() => Play(clip != null ? clip.name : "");

		public bool Play(string animation)
		{
			// Unity gives false when no clip has that name and ends isPlaying once a clip that
			// does not loop is done; here any name plays until Stop.
			playing = animation;
			return true;
		}

		public void Stop() => playing = null;
	}
}

namespace UnityEngine.Animations
{
	[Serializable]
	public struct ConstraintSource
	{
		[field: SerializeField] public Transform sourceTransform { get; set; }
	}

	public sealed class AimConstraint : Behaviour
	{
		[SerializeField] List<ConstraintSource> sources = new List<ConstraintSource>();

		[field: SerializeField] public bool constraintActive { get; set; }
		[field: SerializeField] public float weight { get; set; } = 1f;

		public ConstraintSource GetSource(int index) => sources[index];
		public void SetSource(int index, ConstraintSource source) => sources[index] = source;
	}
}
