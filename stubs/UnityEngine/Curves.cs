// Stand-in for the Unity engine: curves and gradients that interpolate linearly between their keys.
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}

		public float time { get; set; }
		public float value { get; set; }
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	internal static class KeyInterpolation
	{
		/// <summary>
		/// Linear interpolation between the keys, sorted by time, around the given time; before the
		/// first key or after the last, that key's value.
		/// </summary>
		public static float Evaluate(float[] times, float[] values, float time)
		{
			if (times.Length == 0)
				return 0f;
			int next = Array.FindIndex(times, t => t > time);
			if (next == 0)
				return values[0];
			if (next < 0)
				return values[values.Length - 1];
			float ratio = (time - times[next - 1]) / (times[next] - times[next - 1]);
			return values[next - 1] + (values[next] - values[next - 1]) * ratio;
		}
	}

	public class AnimationCurve
	{
		private readonly float[] m_Times;
		private readonly float[] m_Values;

		public AnimationCurve(params Keyframe[] keys)
		{
			Array.Sort(keys, (a, b) => a.time.CompareTo(b.time));
			m_Times = Array.ConvertAll(keys, k => k.time);
			m_Values = Array.ConvertAll(keys, k => k.value);
		}

		public float Evaluate(float time)
		{
			return KeyInterpolation.Evaluate(m_Times, m_Values, time);
		}
	}

	/// <summary>
	/// White and opaque until its keys are set, as in the engine.
	/// </summary>
	public class Gradient
	{
		private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f) };
		private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f) };

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			m_ColorKeys = (GradientColorKey[])colorKeys.Clone();
			m_AlphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
			Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
			Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
		}

		public Color Evaluate(float time)
		{
			float[] colorTimes = Array.ConvertAll(m_ColorKeys, k => k.time);
			return new Color(
				KeyInterpolation.Evaluate(colorTimes, Array.ConvertAll(m_ColorKeys, k => k.color.r), time),
				KeyInterpolation.Evaluate(colorTimes, Array.ConvertAll(m_ColorKeys, k => k.color.g), time),
				KeyInterpolation.Evaluate(colorTimes, Array.ConvertAll(m_ColorKeys, k => k.color.b), time),
				KeyInterpolation.Evaluate(Array.ConvertAll(m_AlphaKeys, k => k.time), Array.ConvertAll(m_AlphaKeys, k => k.alpha), time));
		}
	}
}
