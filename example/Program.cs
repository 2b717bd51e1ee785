// The Unity editor's part: builds the scene in code as the editor would load it, draws its gizmos once,
// then plays it for the seconds given with the named inputs held down:
//   dotnet run --project example -- SECONDS [NAME[=VALUE] ...]
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.VFX;

public static class Program
{
    /// <summary>
    /// Reads args[0] as a whole number of seconds. Each later argument, NAME or NAME=VALUE, goes
    /// into Simulation.Held, and a bare name holds 1. For example "Vertical=0.5" holds the Vertical
    /// axis at 0.5. Nothing clears Held, so every input stays held for the whole run. The value is
    /// parsed with the invariant culture, so it needs a dot as the decimal sign.
    /// </summary>
    public static void Main(string[] args)
    {
        foreach (var input in args.Skip(1).Select(a => a.Split('=')))
            Simulation.Held[input[0]] = input.Length > 1 ? float.Parse(input[1], CultureInfo.InvariantCulture) : 1;
        var player = BuildScene();
        // Gizmos are sent once, before any frame has run, so OnDrawGizmos reaches each script
        // before its Start has been called.
        Simulation.Objects.ForEach(o => o.SendMessage("OnDrawGizmos"));
        // Each pass plays one second, which Simulation.Run turns into 1 / 0.02 = 50 frames. It
        // then prints every object still in Simulation.Objects, so destroyed objects drop out of
        // the list and clones added during play appear in it.
        for (int second = 1; second <= int.Parse(args[0]); second++)
        {
            Simulation.Run(1);
            Console.WriteLine($"after {second} s:");
            Simulation.Objects.ForEach(o => Console.WriteLine($"  {o.name} at {o.transform.position}"));
            var bodyRotation = player.transform.rotation;
            // The camera object is not parented to the player and is never put into play. Its
            // world direction is therefore composed here from the body's rotation and the camera's
            // localRotation.
            Console.WriteLine($"  the player looks along {bodyRotation * Vector3.forward}, its camera along {bodyRotation * player.playerCamera.transform.localRotation * Vector3.forward}");
        }
    }

    /// <summary>
    /// Only the eleven listed objects are put into play. Effect objects and each
    /// pressured-explosion bubble's delete bubble are built but never added, so they get no frames.
    /// The meeting pair's centres are 1 apart, so their 0.5-radius solid colliders touch from the
    /// first frame.
    /// </summary>
    public static FPSMovementScript BuildScene()
    {
        var player = Player(Vector3.zero);
        Simulation.Objects.AddRange(new[]
        {
            player.gameObject,
            Vortex("Vortex bubble", new Vector3(0, 2, 10), 2, 5).gameObject,
            Cube("Cube 1", new Vector3(2, 2, 10), "Object"),
            Cube("Cube 2", new Vector3(0, 2, 12), "Object"),
            PressuredExplosion("Pressured-explosion bubble", new Vector3(10, 2, 0), 2, 5).gameObject,
            Cube("Cube 3", new Vector3(12, 2, 0), "Object"),
            Cube("Cube 4", new Vector3(10, 2, -2)),
            PressuredExplosion("Meeting pressured-explosion bubble", new Vector3(-10, 2, 0), 2, 5).gameObject,
            Vortex("Met vortex bubble", new Vector3(-11, 2, 0), 2, 5).gameObject,
            Cube("Tagged cube", new Vector3(-10, 2, 2), "Object"),
            Cube("Untagged cube", new Vector3(-10, 2, -2)),
        });
        return player;
    }

    /// <summary>
    /// The camera's GameObject is not added to Simulation.Objects, so it receives no Start, Update
    /// or collisions of its own.
    /// </summary>
    public static FPSMovementScript Player(Vector3 position)
    {
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = position;
        var script = player.AddComponent<FPSMovementScript>();
        script.playerCamera = new GameObject("Player camera").AddComponent<Camera>();
        return script;
    }

    /// <summary>
    /// Each cube gets a body at rest and a 0.5-radius solid collider. The tests expect delete
    /// bubbles to destroy only cubes tagged "Object".
    /// </summary>
    public static GameObject Cube(string name, Vector3 position, string tag = "Untagged")
    {
        var cube = new GameObject(name) { tag = tag };
        cube.transform.position = position;
        cube.AddComponent<Rigidbody>();
        cube.AddComponent<SphereCollider>();
        return cube;
    }

    /// <summary>
    /// sukk and sukkingtime are public and set directly; the private serialized fields go through
    /// Set. With a pop at 1 s, the tests expect the bubble gone at 5 s, sukkingtime 4 s later.
    /// </summary>
    public static VortexScript Vortex(string name, Vector3 position, int minSecondsToPop, int maxSecondsToPop)
    {
        var bubble = Bubble<VortexScript>(name, position, minSecondsToPop, maxSecondsToPop);
        bubble.sukk = Effect(name + " swirl");
        bubble.sukk.SetInt("SpawnRate", 32);
        bubble.sukkingtime = 4;
        return bubble;
    }

    public static PressuredExplosionScript PressuredExplosion(string name, Vector3 position, int minSecondsToPop, int maxSecondsToPop)
    {
        var bubble = Bubble<PressuredExplosionScript>(name, position, minSecondsToPop, maxSecondsToPop);
        bubble.blow = Effect(name + " blow");
        // With a pop at 1 s, the tests expect this bubble gone at 4 s, blowtime 3 s later.
        bubble.blowtime = 3;
        // The delete-bubble prefab, kept out of play.
        Set(bubble, "deleteBubble", Delete("Delete bubble", Vector3.zero, minSecondsToPop, maxSecondsToPop).transform);
        return bubble;
    }

    /// <summary>
    /// Called from PressuredExplosion, the bubble is made at the origin and stays out of play. The
    /// tests then see a DeleteScript object appear in play at the pressured bubble's position when
    /// a vortex meets it.
    /// </summary>
    public static DeleteScript Delete(string name, Vector3 position, int minSecondsToPop, int maxSecondsToPop)
    {
        var bubble = Bubble<DeleteScript>(name, position, minSecondsToPop, maxSecondsToPop);
        bubble.explosion = Effect(name + " explosion");
        return bubble;
    }

    /// <summary>
    /// T must declare each field named in the Set calls as an instance field. Otherwise GetField
    /// returns null and SetValue on it throws.
    /// </summary>
    static T Bubble<T>(string name, Vector3 position, int minSecondsToPop, int maxSecondsToPop) where T : MonoBehaviour
    {
        var bubble = new GameObject(name);
        bubble.transform.position = position;
        bubble.AddComponent<Rigidbody>();
        bubble.AddComponent<MeshRenderer>();
        // The solid collider is added before the trigger, so GetComponent<SphereCollider>() on the
        // bubble returns the solid one.
        var original = bubble.AddComponent<SphereCollider>();
        var detection = bubble.AddComponent<SphereCollider>();
        detection.isTrigger = true;
        // The simulation counts a disabled collider as touching nothing, so this trigger raises no
        // OnTriggerStay until it is enabled.
        detection.enabled = false;
        var script = bubble.AddComponent<T>();
        // Every bubble kind gets radius 3, the radius the tests find in its drawn wire sphere.
        Set(script, "vortexRadius", 3f);
        Set(script, "originalCollider", original);
        Set(script, "detectionCollider", detection);
        Set(script, "minSecondsToPop", minSecondsToPop);
        Set(script, "maxSecondsToPop", maxSecondsToPop);
        Set(script, "timeToRestoreWobble", 0.4f);
        return script;
    }

    // An effect on an object of its own, as a child object would hold it.
    static VisualEffect Effect(string name) => new GameObject(name).AddComponent<VisualEffect>();

    // Sets a private serialized field, as the scene loader does.
    static void Set(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
}
