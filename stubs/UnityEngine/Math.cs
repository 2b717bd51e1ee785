// Stand-in for the Unity engine: vectors, rotations and the few number helpers the scripts call.
using System;

namespace UnityEngine;

/// <summary>
/// This stub defines no == operator, whereas Unity's Vector3 == treats vectors within about 1e-5 as
/// equal. Comparisons here go through the exact field-wise struct Equals.
/// </summary>
public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;

    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 forward => new(0, 0, 1);
    public static Vector3 right => new(1, 0, 0);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

    public static Vector3 Normalize(Vector3 value)
    {
        float length = MathF.Sqrt(value.x * value.x + value.y * value.y + value.z * value.z);
        return length > 1e-5f ? value * (1 / length) : zero;
    }

    public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})");
}

public struct Quaternion(float x, float y, float z, float w)
{
    public float x = x, y = y, z = z, w = w;

    public static Quaternion identity => new(0, 0, 0, 1);

    // Degrees, applied about Z, then X, then Y.
    public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);

    static Quaternion Axis(float x, float y, float z, float degrees)
    {
        float half = degrees * MathF.PI / 360, sin = MathF.Sin(half);
        return new Quaternion(x * sin, y * sin, z * sin, MathF.Cos(half));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
        var r = rotation * new Quaternion(point.x, point.y, point.z, 0) * new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        return new Vector3(r.x, r.y, r.z);
    }
}

public static class Mathf
{
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
}

public static class Random
{
    static readonly System.Random random = new System.Random();

    // The minimum included, the maximum excluded; the minimum when they are equal.
    public static int Range(int min, int max) => random.Next(min, max);
}
