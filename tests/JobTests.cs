/*
 * xUnit tests that build the player, bubbles and cubes with Program's builders and put them into
 * the simulated scene. They play to chosen times and check positions, velocities, renderer state,
 * material values and printed lines. The constructor empties the scene and redirects Console into
 * a StringWriter, so Debug.Log, gizmo and effect lines can be searched through Printed. Time only
 * moves forward, through At, in whole 0.02 s frames. Most bubbles are built with equal minimum and
 * maximum pop seconds, so their pop time is fixed at that value.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static scene: tests run one after another from an empty scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    readonly StringWriter output = new();

    public JobTests()
    {
        Simulation.Clear();
        Console.SetOut(output);
    }

    // Plays every frame up to and including the one at time t.
    static void At(double t) => Simulation.Run((float)(t - Simulation.Now) + Time.deltaTime);

    static void Play(params Component[] scripts) => Simulation.Objects.AddRange(scripts.Select(s => s.gameObject));

    string Printed => output.ToString();

    static bool Hidden(Component bubble) => !bubble.GetComponent<MeshRenderer>().enabled;

    // At 1 s the bubble pops: it hides, its effect plays, and it holds still from then on.
    void PopsAtOneSecond(Component bubble, string effect)
    {
        At(1);
        Assert.True(Hidden(bubble));
        Assert.Contains(effect + " plays", Printed);
        // Five frames later, at 1.1 s, the position must match exactly, since Vector3 equality
        // here compares exact fields.
        var popped = bubble.transform.position;
        At(1.1);
        Assert.Equal(popped, bubble.transform.position);
    }

    // The bubble stays until time t, then logs "Popped" and is gone.
    void GoesAt(double t, Component bubble)
    {
        // The object must survive the frame just before t and be destroyed by the end of frame t.
        // Destruction applies at frame end, which is when the object's bool conversion turns
        // false.
        At(t - Time.deltaTime);
        Assert.True(bubble.gameObject);
        At(t);
        Assert.False(bubble.gameObject);
        Assert.Contains("Popped", Printed);
    }

    // A child's collider whose parent holds the body, both in play.
    static Rigidbody BodyOfChildCollider(Vector3 position)
    {
        // The child has no Rigidbody of its own, so any push must reach the parent's body through
        // attachedRigidbody. The parent's position does not matter, since parents carry no pose
        // here.
        var child = new GameObject("Child").AddComponent<SphereCollider>();
        child.transform.position = position;
        child.transform.parent = new GameObject("Body").transform;
        var body = child.transform.parent.gameObject.AddComponent<Rigidbody>();
        Play(child, body);
        return body;
    }

    [Fact]
    public void PlayerWalksRunsCrouchesJumpsAndLooks()
    {
        var player = Program.Player(Vector3.zero);
        var controller = player.GetComponent<CharacterController>();
        Play(player);
        Simulation.Held["Vertical"] = 1;
        // Now starts at 0, so Run gets 0.98 + 0.02 = 1 s and plays frames 0 to 49.
        At(0.98);
        Assert.Equal(6, player.transform.position.z, 0.01);
        Assert.True(Cursor.lockState == CursorLockMode.Locked && !Cursor.visible);
        Simulation.Held["LeftShift"] = 1;
        At(1.98);
        // Holding LeftShift adds 12 units in the second second, against the 6 of plain walking.
        Assert.Equal(18, player.transform.position.z, 0.01);
        Simulation.Held["R"] = 1;
        At(2.98);
        Assert.Equal(1, controller.height);
        // Crouching halves the controller height to 1 and adds only about 3 units in the third
        // second.
        Assert.Equal(21, player.transform.position.z, 0.2);
        Simulation.Held.Clear();
        Simulation.Held["Jump"] = 1;
        At(3.48);
        Assert.InRange(player.transform.position.y, 2, 2.5);
        Simulation.Held.Clear();
        At(4.98);
        // Once Jump and R are released, the player is back on the y = 0 plane and at full height
        // 2.
        Assert.True(controller.isGrounded && player.transform.position.y == 0);
        Assert.Equal(2, controller.height);
        Simulation.Held["Mouse X"] = 45;
        Simulation.Held["Mouse Y"] = 100;
        At(5);
        // After one frame of Mouse X 45, the body faces +x, a 90° turn. With Mouse Y 100, the
        // camera's forward has y = √0.5, a 45° tilt.
        Assert.Equal(1, player.transform.TransformDirection(Vector3.forward).x, 0.001);
        Assert.Equal(MathF.Sqrt(0.5f), (player.playerCamera.transform.localRotation * Vector3.forward).y, 0.001);
    }

    [Fact]
    public void VortexBubbleSinksPopsPullsAndFades()
    {
        var vortex = Program.Vortex("Vortex", new Vector3(0, 2, 0), 1, 1);
        var pulled = Program.Cube("Pulled", new Vector3(2, 2, 0));
        var player = Program.Cube("Player", new Vector3(-2, 2, 0), "Player");
        var fixedCube = new GameObject("Fixed").AddComponent<SphereCollider>();
        fixedCube.transform.position = new Vector3(0, 2, 2);
        Play(vortex, pulled.transform, player.transform, fixedCube);
        var body = BodyOfChildCollider(new Vector3(0, 2, -2));
        At(0.98);
        // Before popping, the vortex sinks from y 2 to between 1.9 and 1.99.
        Assert.InRange(vortex.transform.position.y, 1.9, 1.99);
        PopsAtOneSecond(vortex, "Vortex swirl");
        // BubbleSize 3 matches vortexRadius and lastduratio 4 matches sukkingtime, both among the
        // values played.
        Assert.Contains("(SpawnRate 32, BubbleSize 3, lastduratio 4)", Printed);
        // The untagged cube at +x is drawn toward the bubble, and the Player-tagged cube is left
        // at rest. The body at −z is pushed toward +z, that is, toward the bubble.
        Assert.True(pulled.GetComponent<Rigidbody>().velocity.x < 0 && pulled.transform.position.x < 2);
        Assert.Equal(Vector3.zero, player.GetComponent<Rigidbody>().velocity);
        Assert.True(body.velocity.z > 0);
        // SpawnRate is still 32 at 3.58 s and 0 one frame later, at 3.6 s.
        At(3.58);
        Assert.Equal(32, vortex.sukk.GetInt("SpawnRate"));
        At(3.6);
        Assert.Equal(0, vortex.sukk.GetInt("SpawnRate"));
        GoesAt(5, vortex);
    }

    [Fact]
    public void PressuredExplosionBubblePopsPullsAndGoes()
    {
        var bubble = Program.PressuredExplosion("Pressured", new Vector3(0, 2, 0), 1, 1);
        var pulled = Program.Cube("Pulled", new Vector3(0, 2, 2));
        Play(bubble, pulled.transform);
        var body = BodyOfChildCollider(new Vector3(0, 2, -2));
        PopsAtOneSecond(bubble, "Pressured blow");
        Assert.True(pulled.transform.position.z < 2 && body.velocity.z > 0);
        GoesAt(4, bubble);
    }

    [Fact]
    public void MeetingVortexBubbleTurnsBothIntoADeleteBubble()
    {
        var bubble = Program.PressuredExplosion("Pressured", new Vector3(0, 2, 0), 1, 1);
        var vortex = Program.Vortex("Vortex", new Vector3(1, 2, 0), 1, 1);
        var tagged = Program.Cube("Tagged", new Vector3(0, 2, 2), "Object");
        Play(bubble, vortex, tagged.transform);
        // At(0) plays only frame 0. The bubbles' centres are 1 apart, so their solid colliders
        // meet there.
        At(0);
        Assert.False(bubble.gameObject || vortex.gameObject);
        // Single also shows that only one delete bubble is made, although both bubbles receive
        // OnCollisionEnter.
        var delete = Simulation.Objects.Single(o => o.GetComponent<DeleteScript>() != null);
        Assert.Equal(bubble.transform.position, delete.transform.position);
        At(1.04);
        Assert.False(tagged);
    }

    [Fact]
    public void DeleteBubblePopsDestroysTaggedObjectsAndGoes()
    {
        var bubble = Program.Delete("Delete", new Vector3(0, 2, 0), 1, 1);
        var tagged = Program.Cube("Tagged", new Vector3(2, 2, 0), "Object");
        var untagged = Program.Cube("Untagged", new Vector3(-2, 2, 0));
        Play(bubble, tagged.transform, untagged.transform);
        PopsAtOneSecond(bubble, "Delete explosion");
        Assert.False(tagged);
        Assert.True(untagged);
        GoesAt(6, bubble);
    }

    /// <summary>
    /// One bubble of each kind, 10 units apart along z so none of them meet; x shifts the whole
    /// row.
    /// </summary>
    static Component[] EachBubble(int minSecondsToPop, int maxSecondsToPop, float x = 0) =>
    [
        Program.Vortex("Vortex", new Vector3(x, 2, 0), minSecondsToPop, maxSecondsToPop),
        Program.PressuredExplosion("Pressured", new Vector3(x, 2, 10), minSecondsToPop, maxSecondsToPop),
        Program.Delete("Delete", new Vector3(x, 2, 20), minSecondsToPop, maxSecondsToPop),
    ];

    [Fact]
    public void HitBubbleWobblesAndEasesBack()
    {
        // Pop times of 9 s keep the bubbles whole for the whole test. Each hitting cube starts 0.9
        // from its bubble's centre, within the 0.5 + 0.5 collider reach, so every bubble is hit in
        // frame 0.
        var bubbles = EachBubble(9, 9);
        Play(bubbles);
        Play(bubbles.Select(b => Program.Cube("Hitting", b.transform.position + Vector3.right * 0.9f).transform).ToArray());
        float Wobble(Component bubble) => bubble.GetComponent<MeshRenderer>().material.GetFloat("_WobbleScale");
        At(0);
        Assert.All(bubbles, b => Assert.InRange(Wobble(b), 0.19, 0.2));
        At(0.18);
        // 0.115 is halfway from the hit value 0.2 to the resting value 0.03.
        Assert.All(bubbles, b => Assert.Equal(0.115, Wobble(b), 0.0001));
        Play(bubbles.Select(b => Program.Cube("Hitting again", b.transform.position - Vector3.right * 0.9f).transform).ToArray());
        At(0.2);
        // A second hit from the other side restarts the wobble at about 0.2.
        Assert.All(bubbles, b => Assert.InRange(Wobble(b), 0.19, 0.2));
        At(0.7);
        // By 0.7 s the wobble has eased all the way back to 0.03.
        Assert.All(bubbles, b => Assert.Equal(0.03, Wobble(b), 0.0001));
    }

    [Fact]
    public void EachBubbleDrawsAWireSphereOfItsRadius()
    {
        foreach (var bubble in EachBubble(1, 1)) bubble.gameObject.SendMessage("OnDrawGizmos");
        foreach (var z in new[] { "0.00", "10.00", "20.00" })
            Assert.Contains($"wire sphere at (0.00, 2.00, {z}), radius 3", Printed);
    }

    // Integer Random.Range: equal bounds give that second; the maximum is excluded.
    [Fact]
    public void PopTimeIsAWholeSecondFromMinimumBelowMaximum()
    {
        // Range(2, 3) can only give 2, so all six bubbles must still show at 1.98 s and be hidden
        // at 2 s.
        var bubbles = EachBubble(2, 2).Concat(EachBubble(2, 3, 10)).ToArray();
        Play(bubbles);
        At(1.98);
        Assert.DoesNotContain(bubbles, Hidden);
        At(2);
        Assert.All(bubbles, b => Assert.True(Hidden(b)));
    }
}
