// Stand-in for Unity's math value types (Unity engine): Mathf, Random, Color, Ray, LayerMask.
// Public members are the ones the game calls; the rest are internal helpers for the other stand-ins.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        internal const float Deg2Rad = MathF.PI / 180f;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static int FloorToInt(float f) { return (int)MathF.Floor(f); }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        internal static float Clamp01(float value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }

        // Goes 0 -> length -> 0 as t runs over each 2 * length.
        public static float PingPong(float t, float length)
        {
            float period = length * 2f;
            t -= MathF.Floor(t / period) * period;
            return length - MathF.Abs(t - length);
        }
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        // Max is exclusive; Range(n, n) gives n.
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            return min < max ? generator.Next(min, max) : max + 1 + generator.Next(min - max);
        }

        // Both ends are included.
        public static float Range(float min, float max)
        {
            float t = generator.Next(0, (1 << 24) + 1) / (float)(1 << 24);
            return min + (max - min) * t;
        }
    }

    public struct Color
    {
        internal float r;
        internal float g;
        internal float b;
        internal float a;

        internal Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color blue { get { return new Color(0, 0, 1); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color grey { get { return gray; } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
    }

    public struct Ray
    {
        internal Vector3 origin;
        internal Vector3 direction;

        // The direction is normalized, as Unity does.
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct LayerMask
    {
        // Bit n set means layer n is in the mask.
        internal int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }
    }
}
