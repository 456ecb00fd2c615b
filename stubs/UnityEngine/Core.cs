// Stand-in for the Unity engine's value types and static services that the plugins call: vectors,
// rotations, math, game time, random numbers, layers and the log. Not the engine itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0f, 1f, 0f);

        public float magnitude => MathF.Sqrt(Dot(this, this));

        public void Normalize()
        {
            float length = magnitude;
            this = length > 1E-05f ? this * (1f / length) : default;
        }

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1f };

        /// <summary>The turn about the up axis that faces the horizontal part of forward.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            float half = MathF.Atan2(forward.x, forward.z) / 2f;
            return new Quaternion { y = MathF.Sin(half), w = MathF.Cos(half) };
        }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
    }

    /// <summary>Game time in seconds; the host sets it, as the engine would each frame.</summary>
    public static class Time
    {
        public static float time;
    }

    public static class Random
    {
        private static readonly System.Random s_random = new System.Random();

        /// <summary>A float in [0, 1].</summary>
        public static float value => s_random.NextSingle();

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>An int in [min, max).</summary>
        public static int Range(int min, int max) => s_random.Next(min, max);
    }

    public struct LayerMask
    {
        private static readonly List<string> s_layers = new List<string>();

        /// <summary>One bit a layer name; a name is given the next free layer when first asked.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                if (!s_layers.Contains(name)) s_layers.Add(name);
                mask |= 1 << s_layers.IndexOf(name);
            }
            return mask;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
