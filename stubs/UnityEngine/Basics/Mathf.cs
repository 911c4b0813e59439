// Stand-in for the Unity 4 engine's Mathf and Random (written for this project from the game's calls).
using System;

namespace UnityEngine {
	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		/// <summary>
		/// Unity clamps the result to 0..length; nothing is clamped here, so float rounding can
		/// return length itself, as with a tiny negative t.
		/// </summary>
		public static float Repeat(float t, float length) { return t - Floor(t / length) * length; }
		public static float DeltaAngle(float current, float target) {
			float d = Repeat(target - current, 360f);
			return d > 180f ? d - 360f : d;
		}
		public static float LerpAngle(float a, float b, float t) { return a + DeltaAngle(a, b) * Clamp01(t); }
		public static float MoveTowards(float current, float target, float maxDelta) {
			return Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
		}
		public static float MoveTowardsAngle(float current, float target, float maxDelta) {
			float d = DeltaAngle(current, target);
			if (-maxDelta < d && d < maxDelta) return target;
			return MoveTowards(current, current + d, maxDelta);
		}
		// eases from `from` to `to`: slow at both ends (t*t*(3-2t), with t clamped to 0..1)
		public static float SmoothStep(float from, float to, float t) {
			t = Clamp01(t);
			return from + (to - from) * t * t * (3f - 2f * t);
		}
		// two floats count as equal here when they differ by less than Near (our own choice: a ten-thousandth)
		internal const float Near = 1e-4f;
		/// <summary>
		/// Unity's Approximately uses a much tighter tolerance that grows with the size of the
		/// numbers; this one is fixed.
		/// </summary>
		public static bool Approximately(float a, float b) { return Abs(a - b) < Near; }
	}

	public static class Random {
		static System.Random rng = new System.Random();
		public static float Range(float min, float max) { return min + (max - min) * (rng.Next(16777217) / 16777216f); }
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
	}
}
