// Stand-in for the Unity engine: the host side, which puts objects into play, steps simulated time in
// frames of Time.deltaTime and empties the scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public static class Simulation
{
    public static readonly List<GameObject> Objects = new();
    // Inputs held down by name (axes, buttons, KeyCode names).
    public static readonly Dictionary<string, float> Held = new();
    // The time of the frame that runs now, or next.
    public static double Now => frame * (double)Time.deltaTime;

    internal static int frame;
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<GameObject> destroying = new();
    static readonly HashSet<(SphereCollider, SphereCollider)> contacts = new();

    public static void Run(float seconds)
    {
        for (int frames = (int)MathF.Round(seconds / Time.deltaTime); frames > 0; frames--) Frame();
    }

    public static void Clear()
    {
        Objects.Clear();
        Held.Clear();
        coroutines.Clear();
        frame = 0;
    }

    static void Frame()
    {
        var live = Objects.ToList();
        foreach (var behaviour in live.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled && !b.started).ToList())
        {
            behaviour.started = true;
            behaviour.Call("Start");
        }
        live.ForEach(o => o.SendMessage("FixedUpdate"));
        Step(live);
        live.ForEach(o => o.SendMessage("Update"));
        foreach (var coroutine in coroutines.ToList())
            if (!coroutine.owner) coroutine.done = true;
            else if (!coroutine.done && frame > coroutine.frame && Now >= coroutine.resumeAt - 1e-4) coroutine.Step();
        coroutines.RemoveAll(c => c.done);
        foreach (var obj in destroying)
        {
            obj.destroyed = true;
            obj.components.ForEach(c => c.destroyed = true);
            Objects.Remove(obj);
        }
        destroying.Clear();
        frame++;
    }

    // Moves the free bodies; a trigger's object gets OnTriggerStay for each collider it overlaps, and two
    // solid colliders, one with a body, each get OnCollisionEnter when they first touch.
    static void Step(List<GameObject> live)
    {
        foreach (var body in live.Select(o => o.GetComponent<Rigidbody>()))
            if (body != null && !body.isKinematic && body.constraints != RigidbodyConstraints.FreezeAll)
                body.transform.position += body.velocity * Time.deltaTime;
        var colliders = live.SelectMany(o => o.components).OfType<SphereCollider>().ToList();
        for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                SphereCollider a = colliders[i], b = colliders[j];
                if (a.gameObject == b.gameObject) continue;
                var d = a.transform.position - b.transform.position;
                bool touching = a.enabled && b.enabled && d.x * d.x + d.y * d.y + d.z * d.z <= (a.radius + b.radius) * (a.radius + b.radius);
                if (a.isTrigger || b.isTrigger)
                {
                    if (touching && a.isTrigger) a.gameObject.SendMessage("OnTriggerStay", b);
                    if (touching && b.isTrigger) b.gameObject.SendMessage("OnTriggerStay", a);
                }
                else if (!touching) contacts.Remove((a, b));
                else if ((a.attachedRigidbody != null || b.attachedRigidbody != null) && contacts.Add((a, b)))
                {
                    a.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = b.gameObject });
                    b.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = a.gameObject });
                }
            }
    }
}
