// Stand-in for the Unity engine: time, input, cursor, drawing and logging, replaced by values the host
// holds and by lines printed to the console.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum KeyCode { LeftShift, R }

public enum CursorLockMode { None, Locked }

public static class Time
{
    /// <summary>
    /// Fixed at 0.02 s in this stub, where Unity gives each frame's measured length.
    /// </summary>
    public static float deltaTime => 0.02f;
}

public static class Input
{
    public static float GetAxis(string axisName) => Simulation.Held.GetValueOrDefault(axisName);
    public static bool GetButton(string buttonName) => GetAxis(buttonName) != 0;
    public static bool GetKey(KeyCode key) => GetAxis(key.ToString()) != 0;
}

public static class Cursor
{
    public static CursorLockMode lockState;
    public static bool visible = true;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine($"[{Simulation.Now:0.00}s] {message}");
}

public static class Gizmos
{
    public static void DrawWireSphere(Vector3 center, float radius) => Console.WriteLine($"wire sphere at {center}, radius {radius}");
}

public class Camera : Behaviour { }

public class Material
{
    readonly Dictionary<string, float> floats = new();
    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.GetValueOrDefault(name);
}

public class MeshRenderer : Component
{
    public Material material = new Material();
}
