// Stand-in for the Unity engine: a visual effect that keeps its values and prints a line when it plays.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.VFX;

public class VisualEffect : Behaviour
{
    readonly Dictionary<string, float> values = new();

    public void SetFloat(string name, float value) => values[name] = value;
    public void SetInt(string name, int value) => values[name] = value;
    public int GetInt(string name) => (int)values.GetValueOrDefault(name);
    public void Play() => Debug.Log($"{gameObject.name} plays ({string.Join(", ", values.Select(v => $"{v.Key} {v.Value}"))})");
}
