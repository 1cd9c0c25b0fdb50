// Stand-in for Unity's Vector2, Vector3, Quaternion, Mathf and Random.
using System;

namespace UnityEngine;

public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);
    public static Vector3 up => new Vector3(0f, 1f, 0f);
    public static Vector3 down => new Vector3(0f, -1f, 0f);
    public static Vector3 left => new Vector3(-1f, 0f, 0f);

    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

    public Vector3 normalized => magnitude > 1E-05f ? this * (1f / magnitude) : zero;

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

/// <summary>
/// A rotation kept as Euler angles in degrees; nothing here composes rotations.
/// </summary>
public struct Quaternion
{
    public Vector3 eulerAngles;

    public static Quaternion identity => default;

    public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
}

public static class Mathf
{
    public const float Deg2Rad = (float)(Math.PI / 180.0);

    public static float Sin(float f) => (float)Math.Sin(f);

    public static float Cos(float f) => (float)Math.Cos(f);

    public static float Max(float a, float b) => Math.Max(a, b);

    public static float Clamp01(float value) => Math.Max(0f, Math.Min(1f, value));

    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
}

public static class Random
{
    private static readonly System.Random s_Random = new System.Random();

    /// <summary>
    /// The maximum is exclusive.
    /// </summary>
    public static int Range(int minInclusive, int maxExclusive) => minInclusive >= maxExclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);

    /// <summary>
    /// NextDouble is below 1, so the maximum is never returned in this stub, unlike Unity, where
    /// the float maximum is inclusive.
    /// </summary>
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)s_Random.NextDouble() * (maxInclusive - minInclusive);

    /// <summary>
    /// Independent uniform Euler angles do not give uniformly spread rotations, unlike Unity's
    /// Random.rotation, which is uniform.
    /// </summary>
    public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));

    public static Vector3 onUnitSphere
    {
        get
        {
            float z = Range(-1f, 1f);
            float angle = Range(0f, 2f * (float)Math.PI);
            float r = (float)Math.Sqrt(1f - z * z);
            return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
        }
    }
}
