// Stand-in for GoKitLite's easing classes (namespace GoKitLiteEasing): f(t, d) maps elapsed time t of duration d to progress, 0 at t = 0 and 1 at t = d.
using UnityEngine;

namespace GoKitLiteEasing
{
	static class Ease
	{
		public static float In(float x, float n) { return Mathf.Pow(x, n); }
		public static float Out(float x, float n) { return 1f - Mathf.Pow(1f - x, n); }
		public static float InOut(float x, float n) { return x < 0.5f ? 0.5f * Mathf.Pow(2f * x, n) : 1f - 0.5f * Mathf.Pow(2f - 2f * x, n); }
	}

	public static class Linear
	{
		public static float EaseNone(float t, float d) { return t / d; }
	}

	public static class Quadratic
	{
		public static float EaseIn(float t, float d) { return Ease.In(t / d, 2f); }
		public static float EaseOut(float t, float d) { return Ease.Out(t / d, 2f); }
		public static float EaseInOut(float t, float d) { return Ease.InOut(t / d, 2f); }
	}

	public static class Cubic
	{
		public static float EaseIn(float t, float d) { return Ease.In(t / d, 3f); }
		public static float EaseOut(float t, float d) { return Ease.Out(t / d, 3f); }
		public static float EaseInOut(float t, float d) { return Ease.InOut(t / d, 3f); }
	}

	public static class Quartic
	{
		public static float EaseIn(float t, float d) { return Ease.In(t / d, 4f); }
		public static float EaseOut(float t, float d) { return Ease.Out(t / d, 4f); }
		public static float EaseInOut(float t, float d) { return Ease.InOut(t / d, 4f); }
	}

	public static class Quintic
	{
		public static float EaseIn(float t, float d) { return Ease.In(t / d, 5f); }
		public static float EaseOut(float t, float d) { return Ease.Out(t / d, 5f); }
		public static float EaseInOut(float t, float d) { return Ease.InOut(t / d, 5f); }
	}

	public static class Sinusoidal
	{
		public static float EaseIn(float t, float d) { return 1f - Mathf.Cos(t / d * Mathf.PI * 0.5f); }
		public static float EaseOut(float t, float d) { return Mathf.Sin(t / d * Mathf.PI * 0.5f); }
		public static float EaseInOut(float t, float d) { return 0.5f - 0.5f * Mathf.Cos(t / d * Mathf.PI); }
	}

	public static class Exponential
	{
		public static float EaseIn(float t, float d) { return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t / d - 1f)); }
		public static float EaseOut(float t, float d) { return t >= d ? 1f : 1f - Mathf.Pow(2f, -10f * t / d); }

		public static float EaseInOut(float t, float d)
		{
			if (t <= 0f) return 0f;
			if (t >= d) return 1f;
			float x = t / d;
			return x < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * x - 10f) : 1f - 0.5f * Mathf.Pow(2f, 10f - 20f * x);
		}
	}

	public static class Circular
	{
		public static float EaseIn(float t, float d) { float x = t / d; return 1f - Mathf.Sqrt(1f - x * x); }
		public static float EaseOut(float t, float d) { float x = t / d - 1f; return Mathf.Sqrt(1f - x * x); }

		public static float EaseInOut(float t, float d)
		{
			float x = 2f * t / d;
			if (x < 1f) return 0.5f * (1f - Mathf.Sqrt(1f - x * x));
			x -= 2f;
			return 0.5f * (1f + Mathf.Sqrt(1f - x * x));
		}
	}

	public static class Back
	{
		const float S = 1.70158f;

		public static float EaseIn(float t, float d) { float x = t / d; return x * x * ((S + 1f) * x - S); }
		public static float EaseOut(float t, float d) { float x = t / d - 1f; return x * x * ((S + 1f) * x + S) + 1f; }

		public static float EaseInOut(float t, float d)
		{
			const float s = S * 1.525f;
			float x = 2f * t / d;
			if (x < 1f) return 0.5f * x * x * ((s + 1f) * x - s);
			x -= 2f;
			return 0.5f * (x * x * ((s + 1f) * x + s) + 2f);
		}
	}

	public static class Bounce
	{
		public static float EaseOut(float t, float d)
		{
			float x = t / d;
			if (x < 1f / 2.75f) return 7.5625f * x * x;
			if (x < 2f / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
			if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
			x -= 2.625f / 2.75f;
			return 7.5625f * x * x + 0.984375f;
		}

		public static float EaseIn(float t, float d) { return 1f - EaseOut(d - t, d); }
		public static float EaseInOut(float t, float d) { return t < d * 0.5f ? 0.5f * EaseIn(2f * t, d) : 0.5f * EaseOut(2f * t - d, d) + 0.5f; }
	}

	public static class Elastic
	{
		const float P = 0.3f;

		public static float EaseIn(float t, float d)
		{
			if (t <= 0f) return 0f;
			if (t >= d) return 1f;
			float x = t / d - 1f;
			return -Mathf.Pow(2f, 10f * x) * Mathf.Sin((x - P / 4f) * 2f * Mathf.PI / P);
		}

		public static float EaseOut(float t, float d)
		{
			if (t <= 0f) return 0f;
			if (t >= d) return 1f;
			float x = t / d;
			return Mathf.Pow(2f, -10f * x) * Mathf.Sin((x - P / 4f) * 2f * Mathf.PI / P) + 1f;
		}

		public static float EaseInOut(float t, float d)
		{
			if (t <= 0f) return 0f;
			if (t >= d) return 1f;
			const float p = P * 1.5f;
			float x = 2f * t / d - 1f;
			float s = Mathf.Sin((x - p / 4f) * 2f * Mathf.PI / p);
			return x < 0f ? -0.5f * Mathf.Pow(2f, 10f * x) * s : 0.5f * Mathf.Pow(2f, -10f * x) * s + 1f;
		}

		// Swings out and back: 0 at both ends.
		public static float Punch(float t, float d)
		{
			if (t <= 0f || t >= d) return 0f;
			float x = t / d;
			return Mathf.Pow(2f, -10f * x) * Mathf.Sin(x * 2f * Mathf.PI / P);
		}
	}
}
