// Stand-in for the engine's UnityEngine.AnimationCurve, Keyframe and Gradient: curves and colour ramps evaluated for real
// (Hermite segments between keys, clamped outside them; gradient keys blended linearly).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		float m_Time, m_Value, m_InTangent, m_OutTangent;

		public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }

		public float time { get => m_Time; set => m_Time = value; }
		public float value { get => m_Value; set => m_Value = value; }
		public float inTangent { get => m_InTangent; set => m_InTangent = value; }
		public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? Array.Empty<Keyframe>(); }
		public AnimationCurve() { m_Keys = Array.Empty<Keyframe>(); }

		public Keyframe[] keys
		{
			get => (Keyframe[])m_Keys.Clone();
			set
			{
				var sorted = new List<Keyframe>(value);
				sorted.Sort((a, b) => a.time.CompareTo(b.time));
				m_Keys = sorted.ToArray();
			}
		}
		public int length => m_Keys.Length;
		public Keyframe this[int index] => m_Keys[index];

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			// Outside the keys the end values are held, as Unity does with its default wrap modes;
			// this curve has no preWrapMode or postWrapMode to loop or ping-pong.
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			Keyframe last = m_Keys[m_Keys.Length - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
		}

	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}


	[Serializable]
	public class Gradient
	{
		[SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		[SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };


		float Blend<T>(T[] keys, Func<T, float> time, Func<T, float> value, float t)
		{
			if (keys.Length == 0) return 1f;
			if (t <= time(keys[0])) return value(keys[0]);
			for (int i = 1; i < keys.Length; i++)
			{
				if (t > time(keys[i])) continue;
				float span = time(keys[i]) - time(keys[i - 1]);
				float f = span <= 0f ? 1f : (t - time(keys[i - 1])) / span;
				return Mathf.LerpUnclamped(value(keys[i - 1]), value(keys[i]), f);
			}
			return value(keys[keys.Length - 1]);
		}

		/// <summary>
		/// Keys are always blended linearly, as in Unity's default Blend mode; there is no Fixed
		/// mode that steps from key to key.
		/// </summary>
		public Color Evaluate(float time)
		{
			return new Color(
				Blend(m_ColorKeys, k => k.time, k => k.color.r, time),
				Blend(m_ColorKeys, k => k.time, k => k.color.g, time),
				Blend(m_ColorKeys, k => k.time, k => k.color.b, time),
				Blend(m_AlphaKeys, k => k.time, k => k.alpha, time));
		}
	}
}
