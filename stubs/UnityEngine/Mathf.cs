// Stand-in for UnityEngine (Unity 4 API): Mathf and Random. Not Unity's code.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float Infinity = float.PositiveInfinity;

		public static float Abs(float f) => Math.Abs(f);
		public static float Max(float a, float b) => a > b ? a : b;
		public static float Cos(float f) => (float)Math.Cos(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);

		// Halves go to the even neighbour, as System.Math.Round does.
		public static int RoundToInt(float f) => (int)Math.Round(f);

		public static float Clamp(float value, float min, float max) => value < min ? min : (value > max ? max : value);

		public static int Clamp(int value, int min, int max) => value < min ? min : (value > max ? max : value);

		public static float Clamp01(float value) => Clamp(value, 0f, 1f);

		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

		public static float Repeat(float t, float length)
		{
			float r = t - (float)Math.Floor(t / length) * length;
			return r >= length ? 0f : r;
		}

		// Shortest signed difference from current to target, in (-180, 180].
		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360f);
			return delta > 180f ? delta - 360f : delta;
		}

		public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime) => SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);

		// A critically damped spring towards target (the exponential decay e^-x approximated by
		// 1 / (1 + x + 0.48x^2 + 0.235x^3)); it never overshoots the target.
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			if (deltaTime <= 0f)
			{
				return current;
			}
			smoothTime = Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float maxChange = maxSpeed * smoothTime;
			float change = Clamp(current - target, -maxChange, maxChange);
			float goal = current - change;
			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * decay;
			float output = goal + (change + temp) * decay;
			if ((target > current) == (output > target))
			{
				output = target;
				currentVelocity = 0f;
			}
			return output;
		}
	}

	public sealed class Random
	{
		static System.Random generator = new System.Random();

		internal static void Seed(int seed)
		{
			generator = new System.Random(seed);
		}

		// In [0, 1], both ends included.
		public static float value => (float)(generator.Next(0, 16777217) / 16777216.0);

		public static float Range(float min, float max) => min + (max - min) * value;

		// The top is excluded; an empty range gives min.
		public static int Range(int min, int max) => max > min ? generator.Next(min, max) : min;

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.magnitude <= 1f)
					{
						return v;
					}
				}
			}
		}
	}
}
