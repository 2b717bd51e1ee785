using UnityEngine;
using Xunit;

// The engine stand-in is one static scene: tests run one after another from an empty scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    public JobTests() => Simulation.Clear();

    [Fact]
    public void PlayerWalksAlongItsFacing()
    {
        var player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<FPSMovementScript>().playerCamera = new GameObject("Camera").AddComponent<Camera>();
        Simulation.Objects.Add(player);
        Simulation.Held["Vertical"] = 1;
        Simulation.Run(1);
        Assert.Equal(6, player.transform.position.z, 0.01);
    }
}
