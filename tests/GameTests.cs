using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game's scripts in the example's scene, run by the stand-in's loop.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Each test gets its own instance, so the constructor restarts the game and these references
    /// are looked up again for that test's scene.
    /// </summary>
    readonly PlayerMovement player;
    readonly Rigidbody2D body;
    readonly InputActionAsset actions;

    public GameTests()
    {
        // The game starts before the lookups because the player is found by object name in the
        // scene; the assembly attribute keeps tests from running in parallel over that shared
        // scene.
        Program.StartGame();
        player = GameObject.Find("Player").GetComponent<PlayerMovement>();
        body = player.GetComponent<Rigidbody2D>();
        actions = player.GetComponent<PlayerInput>().actions;
    }

    /// <summary>
    /// Each call to EngineLoop.Frame advances the game by one frame.
    /// </summary>
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Frame();
        }
    }

    [Fact]
    public void WalkingAcceleratesTowardsMovementSpeedAndFacesTheInput()
    {
        player.transform.position = new Vector3(30, 0.5f);
        actions["movement"].Perform(-1);
        // After 10 frames the speed must still be between -12 and -1, which shows the player is
        // still accelerating. After 50 frames it must be within 0.1 of -MovementSpeed.
        Frames(10);
        float early = player.Speed.x;
        Frames(40);

        Assert.InRange(early, -12f, -1f);
        Assert.InRange(player.Speed.x, -player.MovementSpeed, -player.MovementSpeed + 0.1f);
        Assert.Equal(-1, player.transform.localScale.x);
    }

    [Fact]
    public void AJumpFromTheGroundRisesAndReleasingEarlyFallsHarder()
    {
        player.JumpCount = 2;
        Frames(1);
        Assert.Equal(2, player.JumpsAvailable);

        // Jump speed is checked straight after Perform, with no frame run, so the jump takes
        // effect on input. Gravity scale is 2 while jump is held and 3 once it is released.
        actions["jump"].Perform();
        Assert.Equal(player.JumpForce, player.Speed.y);
        Frames(5);
        Assert.True(player.transform.position.y > 2);
        Assert.Equal(2f, body.gravityScale);

        actions["jump"].Cancel();
        Assert.Equal(3f, body.gravityScale);
    }

    [Fact]
    public void CoyoteTimeKeepsTheGroundForAFewTicksAfterWalkingOffAnEdge()
    {
        // Walks right from the ledge until the vertical speed first turns negative, giving up
        // after 100 frames. The later frame counts are measured from that point.
        void WalkOffTheLedge()
        {
            player.transform.position = GameObject.Find("Ledge").transform.position;
            body.linearVelocity = Vector2.zero;
            actions["movement"].Perform(1);
            for (int i = 0; i < 100 && player.Speed.y >= 0; i++)
            {
                EngineLoop.Frame();
            }
        }

        WalkOffTheLedge();
        // With coyote time on, the player still counts as on ground 4 frames later, even though y
        // is already below 0.4. By 6 frames it is not; with coyote time off it is not after 2
        // frames.
        Frames(4);
        Assert.True(player.OnGround);
        Assert.True(player.transform.position.y < 0.4f);
        Frames(2);
        Assert.False(player.OnGround);

        player.DoCoyoteTime = false;
        WalkOffTheLedge();
        Frames(2);
        Assert.False(player.OnGround);
    }

    [Fact]
    public void AgainstAWallTheFallIsHeldAndAJumpPushesAwayWithTheFastestRecentSpeed()
    {
        player.transform.position = new Vector3(2, 8);
        body.linearVelocity = new Vector2(13, 0);
        actions["movement"].Perform(1);
        // Frames run until the wall is touched, at most 100, then 3 more so the held fall is
        // measured. Its vertical speed must stay between -2.6 and 0.
        for (int i = 0; i < 100 && !player.OnWall; i++)
        {
            EngineLoop.Frame();
        }
        Frames(3);

        Assert.True(player.OnWall);
        Assert.InRange(player.Speed.y, -2.6f, 0);

        actions["jump"].Perform();
        // The push-off uses the 13 units of speed from before the wall was hit, not the speed at
        // the wall: -13 × 1.5 = -19.5, compared to 3 decimals.
        Assert.Equal(-13 * 1.5f, player.Speed.x, 3);
        Assert.Equal(player.JumpForce, player.Speed.y);
        Assert.Equal(-1, player.transform.localScale.x);
    }

    [Fact]
    public void ASlideOnTheGroundGivesOneBoostASlideAndBrakes()
    {
        player.transform.position = new Vector3(8, 0.5f);
        actions["movement"].Perform(1);
        Frames(30);
        float walking = player.Speed.x;

        actions["slide"].Perform();
        Assert.True(player.IsSliding);
        Assert.Equal(walking + 5, player.Speed.x, 3);
        // A second slide press while already sliding must not add another 5.
        actions["slide"].Perform();
        Assert.Equal(walking + 5, player.Speed.x, 3);

        Frames(80);
        Assert.InRange(player.Speed.x, 0.2f, walking / 2);

        // With velocity save off, walking takes over again after a boosted slide.
        actions["slide"].Cancel();
        player.DoVelocitySave = false;
        actions["slide"].Perform();
        actions["slide"].Cancel();
        // Movement has been held since the start of the test, so after 50 frames the speed is back
        // within 0.1 of MovementSpeed.
        Frames(50);
        Assert.InRange(player.Speed.x, player.MovementSpeed - 0.1f, player.MovementSpeed);
    }

    [Fact]
    public void OnTheSlopeTheCheckGivesItsAngleAndSlidingDownSavesVelocity()
    {
        player.transform.position = GameObject.Find("SlopeTop").transform.position;
        Frames(30);

        Assert.True(player.OnSlope);
        Assert.Equal(new Vector2(1.79f, -0.89f), player.RoundToPoint(player.SlopeAngle));
        float standing = player.Speed.x;

        actions["slide"].Perform();
        Frames(40);
        Assert.True(player.Speed.x > standing + 5);
    }

    [Fact]
    public void EnemyWithMovesOnTravelsAtSpeedTimesDirection()
    {
        Rigidbody2D enemy = GameObject.Find("Enemy").GetComponent<Rigidbody2D>();
        float start = enemy.transform.position.x;
        Frames(50);

        Assert.Equal(-2f, enemy.linearVelocity.x);
        // The enemy's x position must fall by 2 × fixedDeltaTime each frame, so every Frame call
        // counts as one fixed step.
        Assert.Equal(start - 50 * 2 * Time.fixedDeltaTime, enemy.transform.position.x, 3);
    }

    [Fact]
    public void StatsListerMakesItsNineLinesOnTheFirstFrameThenShowsThePlayersSpeedAndFlags()
    {
        Transform stats = GameObject.Find("Stats").transform;
        // The count is checked before this test runs any frame.
        Assert.Equal(9, stats.childCount);

        actions["movement"].Perform(-1);
        Frames(20);
        string[] lines = stats.Cast<Transform>().Select(stat => stat.GetComponent<TMP_Text>().text).ToArray();

        Assert.Equal(9, lines.Length);
        // The speed is printed as an absolute value with two decimals, so walking left at -7.5
        // reads "7.50 m /s".
        Assert.Equal(Mathf.Abs(player.Speed.x).ToString("n2") + " m /s", lines[0]);
        Assert.Equal("Accel", lines[2]);
        Assert.Equal("Grounded: True", lines[3]);
        Assert.Equal("Jumps: 1", lines[7]);
    }

    [Fact]
    public void VelocityHistoryGivesTheMaxAndAverageOfWhatItRecorded()
    {
        VelocityHistory history = player.GetComponent<VelocityHistory>();
        List<Vector2> speeds = new List<Vector2>();
        actions["movement"].Perform(-1);
        for (int i = 0; i < 30; i++)
        {
            // Movement is released halfway through, so speed rises and then falls. That way the
            // largest recorded value is not simply the latest one.
            if (i == 15)
                actions["movement"].Cancel();
            EngineLoop.Frame();
            speeds.Add(player.Speed);
        }

        // Each tick records the velocity that the tick before left.
        IEnumerable<Vector2> Recorded(int count) => speeds.SkipLast(1).TakeLast(count);
        // The max is picked by magnitude and compared as an exact Vector2.
        Assert.Equal(Recorded(10).MaxBy(v => v.magnitude), history.GetMaxOfPastFrames(10));
        Assert.Equal(Recorded(25).MaxBy(v => v.magnitude), history.GetMaxOfPastFrames(25));
        Assert.Equal(Recorded(5).Aggregate((a, b) => a + b).x / 5, history.GetAverageVal(5).x, 4);
    }
}
