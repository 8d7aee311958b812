/*
 * Plays the example's Scene under xUnit, advancing Engine in 0.1 s frames through Run and checking
 * the creature's clip, position and heading, the health bar's fill, the T-rex clip and the ads'
 * console output. Engine keeps its objects, invokes and quit flag in static fields, and each Scene
 * constructor resets them through NewScene. Parallel runs are turned off so that no two tests
 * share that state at once.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene from a new start.
public class ScriptTests
{
    private static readonly Vector3 home = new(200, 6, 300), forward = new(0, 0, 1);
    private readonly Scene scene = new();
    private NavMeshAgent agent => scene.creature.GetComponent<NavMeshAgent>();
    private Vector3 position => scene.creature.transform.position;
    private string clip => Scene.Clip(scene.creature);
    private float bar => scene.healthbar.GetComponent<Image>().fillAmount;

    // Runs frames of 0.1 s for the given seconds or until the condition holds; false once the game has quit.
    private bool Run(float seconds, Func<bool> until = null)
    {
        // Frames are counted as seconds × 10, rounded, so 19.9 gives 199 frames. The condition is
        // checked before each frame, so a condition that already holds runs none. The method
        // returns false as soon as Frame reports that the game has quit.
        for (int frame = 0; frame < Math.Round(seconds * 10) && (until == null || !until()); frame++)
            if (!Engine.Frame(0.1f)) return false;
        return true;
    }

    /// <summary>
    /// Rotated vectors pass through float quaternions, so they are compared by distance within
    /// 0.01, not exactly.
    /// </summary>
    private static void AssertNear(Vector3 expected, Vector3 actual) => Assert.InRange(Vector3.Distance(expected, actual), 0, 0.01);

    [Fact]
    public void Wander_IdlesWalksArrivesAndWalksAgain()
    {
        // 199 frames, then 2 more: the test expects walking to start between 19.9 s and 20.1 s,
        // with no movement before then.
        Run(19.9f);
        Assert.Equal("idle", clip);
        Assert.Equal(home, position);
        Run(0.2f);
        Assert.Equal("walk", clip);
        Vector3 destination = agent.destination;
        // Up to 3000 frames, stopping once idle; the creature must then be within 5 of the
        // destination read when it set out.
        Run(300, () => clip == "idle");
        Assert.InRange(Vector3.Distance(position, destination), 0, 5);
        Vector3 arrived = position;
        Run(19.8f);
        Assert.Equal(arrived, position);
        Run(1, () => clip == "walk");
        Run(1);
        Assert.NotEqual(arrived, position);
    }

    [Fact]
    public void Wander_DestinationsLieOnTheMap()
    {
        Run(0.1f);
        for (int i = 0; i < 200; i++)
        {
            scene.creature.SendMessage("setDest");
            // Expected bounds for each of 200 random destinations: x from −3 to 457, height fixed
            // at 6, z from 20 to 670.
            Assert.InRange(agent.destination.x, -3, 457);
            Assert.Equal(6, agent.destination.y);
            Assert.InRange(agent.destination.z, 20, 670);
        }
    }

    [Fact]
    public void Wander_IsSkippedByACreatureDefendingWhenTheWaitEnds()
    {
        // Meeting at 10 s and running past the 20 s mark, the creature must still be swinging at
        // home.
        Run(10);
        scene.Meet(10);
        Run(15);
        Assert.Equal("swing", clip);
        Assert.Equal(home, position);
    }

    [Fact]
    public void Heading_FacesTheSteeringTargetAndLeansUpToTheTerrainNormal()
    {
        // The creature starts facing +x. It must keep that heading while idle for 19 s, then face
        // the horizontal direction to its steering target once walking.
        scene.creature.transform.rotation = Quaternion.FromToRotation(forward, new(1, 0, 0));
        Run(19);
        AssertNear(new(1, 0, 0), scene.creature.transform.rotation * forward);
        Run(4);
        Vector3 toTarget = agent.steeringTarget - position;
        AssertNear(new(toTarget.x / toTarget.magnitude, 0, toTarget.z / toTarget.magnitude), scene.creature.transform.rotation * forward);
        // (0.6, 0.8, 0) has length 1, so it can be compared directly with the rotated unit up
        // vector.
        scene.terrain.terrainData.normal = new(0.6f, 0.8f, 0);
        Run(2);
        AssertNear(scene.terrain.terrainData.normal, scene.creature.transform.rotation * Vector3.up);
    }

    [Fact]
    public void Defend_StandsFacingThePlayerBitingEvery2sUntilThePlayerSteps17Away()
    {
        Run(1);
        // The player stands at +x, so the creature should face +x. The fill should stay 1 at 1.9
        // s, then lose 0.1 per bite at about 2 s and 4 s, each bite taking 100 of 1000 health.
        scene.Meet(16.5f);
        Run(1.9f);
        Assert.Equal("swing", clip);
        Assert.Equal(1, bar);
        AssertNear(new(1, 0, 0), scene.creature.transform.rotation * forward);
        Run(0.2f);
        Assert.Equal(0.9f, bar, 3);
        Run(2);
        Assert.Equal(0.8f, bar, 3);
        Assert.Equal(home, position);
        // At 17 away the creature is expected to switch to running at speed 3.
        scene.Stand(17);
        Run(0.2f);
        Assert.Equal("run", clip);
        Assert.Equal(3, agent.speed);
    }

    [Fact]
    public void Defend_HarmlessCreatureTakesNothing()
    {
        scene.creature.GetComponent<dinobrain>().dangerous = false;
        Run(1);
        scene.Meet(10);
        Run(5);
        Assert.Equal("swing", clip);
        Assert.Equal(1, bar);
    }

    [Fact]
    public void Flee_RunsFastUntilThePlayerIs300AwayThenWandersAgain()
    {
        Run(1);
        // Meeting at 17.5 should make it flee at speed 9. It should still run at 295 away, stop at
        // 301, and walk again 20 s later.
        scene.Meet(17.5f);
        Run(1);
        Assert.Equal("run", clip);
        Assert.Equal(9, agent.speed);
        Assert.NotEqual(home, position);
        scene.Stand(295);
        Run(0.2f);
        Assert.Equal("run", clip);
        scene.Stand(301);
        Run(0.2f);
        Assert.Equal("idle", clip);
        Run(20.1f);
        Assert.Equal("walk", clip);
    }

    [Fact]
    public void Death_FourthHitKillsEndsTheGameAndTheDeadIgnoreThePlayer()
    {
        // Three hits leave the game running; the fourth must kill, empty the bar and quit. A later
        // meeting must leave the clip and the speed of 3.5 unchanged.
        for (int hit = 0; hit < 3; hit++)
        {
            scene.creature.SendMessage("ApplyDamage");
            Assert.True(Run(0.1f));
        }
        Assert.Equal("idle", clip);
        scene.creature.SendMessage("ApplyDamage");
        Assert.False(Run(0.1f));
        Assert.Equal("die", clip);
        Assert.Equal(0, bar);
        scene.Meet(10);
        Assert.Equal("die", clip);
        Assert.Equal(3.5f, agent.speed);
    }

    [Fact]
    public void Death_DieKills()
    {
        scene.creature.SendMessage("die");
        Assert.False(Run(0.1f));
        Assert.Equal("die", clip);
    }

    [Fact]
    public void HealthBar_ShowsWhatIsLeftAndOnlyEmptyQuits()
    {
        // 999 leaves health 1, fill 0.001, and the game runs on. 1000 more clamps health to 0, and
        // the next frame returns false.
        scene.healthbar.SendMessage("ModifyHealth", 999);
        Assert.Equal(0.001f, bar, 5);
        Assert.True(Run(0.1f));
        scene.healthbar.SendMessage("ModifyHealth", 1000);
        Assert.Equal(0, bar);
        Assert.False(Run(0.1f));
    }

    [Fact]
    public void TRex_WalksWhenMovedAtLeast005InAFrame()
    {
        Run(0.1f);
        // A move of 0.05 in one frame should give walkFW, and a frame without moving should give
        // idle. The later move from 0.05 to 0.09 is only 0.04, so the T-rex stays idle.
        scene.trex.transform.position = new(0.05f, 0, 0);
        Run(0.1f);
        Assert.Equal("walkFW", Scene.Clip(scene.trex));
        Run(0.1f);
        Assert.Equal("idle", Scene.Clip(scene.trex));
        scene.trex.transform.position = new(0.09f, 0, 0);
        Run(0.1f);
        Assert.Equal("idle", Scene.Clip(scene.trex));
    }

    [Fact]
    public void Ads_FirstLoadedShowsItselfThenShowAdShowsTheNextAndQuitQuits()
    {
        StringWriter output = new();
        // Console output is captured; splitting on "ad shown" gives one part more than the number
        // of ads shown, so 2 parts means one ad.
        Console.SetOut(output);
        Run(1);
        Assert.Equal(2, output.ToString().Split("ad shown").Length);
        GameObject.Find("ads").SendMessage("showAd");
        Assert.Equal(3, output.ToString().Split("ad shown").Length);
        GameObject.Find("ads").SendMessage("quit");
        Assert.False(Run(0.1f));
    }
}
