/*
 * Drives a fresh GameController scene through text commands and checks each game job end to end:
 * the menu, spawning, movement, level changes, potions, traps, enemies, death, score drain and the
 * end screens. SceneTest builds one controller for each test instance through Host.Build, and Play
 * feeds commands one by one to Host.Run, handing back only the status line of the last command.
 * Tests read that line (state, level, score and player position) along with live objects found in
 * the scene, so the order of commands in each Play call is the order the game receives them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One world per process, as in Unity.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh copy of the example's scene for each test, driven by the example's commands.
/// </summary>
public abstract class SceneTest {
    /// <summary>
    /// Built in a field initializer, and xUnit creates a new instance for each test, so every test
    /// gets its own controller; Host.Build with no argument starts at the menu, while Host.Build(2)
    /// opens on Level2.
    /// </summary>
    protected readonly GameController gc = Host.Build();

    /// <summary>
    /// Runs the commands in order against the same controller and returns only the final status
    /// line; earlier lines are dropped, and with no commands the result is null.
    /// </summary>
    protected string Play(params string[] commands) {
        string line = null;
        foreach(string command in commands) {
            line = Host.Run(gc, command);
        }
        return line;
    }

    /// <summary>
    /// Single throws unless exactly one MainChar exists, so any caller also fails if a reload
    /// leaves a second player in the scene.
    /// </summary>
    protected static GameObject Player() => UnityEngine.Object.FindObjectsOfType<MainChar>().Single().gameObject;
}

/// <summary>
/// One test for each job of the game.
/// </summary>
public class JobTests : SceneTest {
    [Fact]
    public void MenuShowsUntilSpaceStartsLevel0() {
        Assert.True(gc.initialMenu.activeSelf);
        Assert.False(gc.gameUI.activeSelf);
        // Waiting a second leaves the game on the menu with no level loaded; only space moves it
        // to GAME on Level0 with a score of 50.
        Assert.StartsWith("state=MENU level=none", Play("wait 1"));
        Assert.Contains("state=GAME level=Level0(Clone)", Play("space"));
        Assert.False(gc.initialMenu.activeSelf);
        Assert.Equal("50", gc.scoreText.text);

        // Building with index 2 skips the menu and loads Level2 directly.
        GameController skipped = Host.Build(2);
        Assert.False(skipped.initialMenu.activeSelf);
        Assert.Equal("Level2(Clone)", skipped.currentLevelContainer.name);
    }

    [Fact]
    public void SpawnPlacesPlayerPotionsAndGrid() {
        Assert.Contains("player=0.0,0.0", Play("space"));
        Potion[] potions = UnityEngine.Object.FindObjectsOfType<Potion>();
        // Both sequences are compared in order, so the found potions must line up as green, blue,
        // red, yellow in sprite and type alike.
        Assert.Equal(new[] { "pg1", "pb1", "pr1", "py1" }, potions.Select(p => p.GetComponent<SpriteRenderer>().sprite.name));
        Assert.Equal(new[] { Potion.potionTypes.g1, Potion.potionTypes.b1, Potion.potionTypes.r1, Potion.potionTypes.y1 }, potions.Select(p => p.pType));
        Assert.All(potions, p => Assert.Same(gc, p.gc));
        // Level0 writes 12 into cell (0,0) and 3 into cell (1,1), and keeps the score text
        // disabled.
        Assert.Equal(12, gc.gridData[0, 0]);
        Assert.Equal(3, gc.gridData[1, 1]);
        Assert.False(gc.scoreText.enabled);

        // Two t commands reach Level2, where the orb must refer back to this controller, the angel
        // must target the current player, and the angels start inactive.
        Play("t", "t");
        Transform level = gc.currentLevelContainer.transform;
        Assert.Same(gc, level.Find("Orb").GetComponent<FinalOrb>().gc);
        Assert.Same(Player().transform, level.Find("Angels").Find("Angel").GetComponent<Angel>().target);
        Assert.False(level.Find("Angels").gameObject.activeSelf);
    }

    [Fact]
    public void ArrowsMoveAndTurnThePlayer() {
        // Holding right for 0.2 s sets both the body's x velocity and the animator's Speed to 15
        // and starts the player's audio; a short left press flips the sprite, and a pause with no
        // input stops the sound.
        Play("space", "right 0.2");
        GameObject player = Player();
        Assert.Equal(15, player.GetComponent<Rigidbody2D>().velocity.x);
        Assert.Equal(15, player.GetComponent<Animator>().GetFloat("Speed"));
        Assert.True(player.GetComponent<AudioSource>().isPlaying);
        Assert.Contains("player=1.8,0.0", Play("left 0.1"));
        Assert.True(player.GetComponent<SpriteRenderer>().flipX);
        Play("wait 0.1");
        Assert.False(player.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void StairsAndTLoadTheNextLevel() {
        // Walking right for 0.4 s reaches the stairs on Level0; t then loads Level2 with the
        // player at the origin and the score one below Level0's 50.
        Assert.Contains("level=Level1(Clone)", Play("space", "right 0.4"));
        Assert.Contains("level=Level2(Clone) score=49 player=0.0,0.0", Play("t"));
    }

    [Fact]
    public void PotionRaisesItsCounterAndTheScore() {
        // Walking up for 0.2 s takes the green potion: the traps counter goes to 1, the score
        // rises from 50 to 100, and the potion hides its sprite and collider while its particles
        // and sound play.
        Play("space", "up 0.2");
        Potion green = UnityEngine.Object.FindObjectsOfType<Potion>().First(p => p.pType == Potion.potionTypes.g1);
        Assert.Equal(1u, gc.difficultyTraps);
        Assert.Equal("100", gc.scoreText.text);
        Assert.True(green.transform.Find("pg").GetComponent<ParticleSystem>().isPlaying);
        Assert.True(green.GetComponent<AudioSource>().isPlaying);
        Assert.False(green.GetComponent<SpriteRenderer>().enabled);
        Assert.False(green.GetComponent<CapsuleCollider2D>().enabled);
    }

    [Fact]
    public void RedPotionsShowTrianglesThenCloudsAndTheMoverPingPongs() {
        // The menu's Mover slides while the menu waits: 4.5 s in it sits near x = -963, and 4.6 s
        // later its sprite is flipped for the way back.
        Transform mover = gc.initialMenu.transform.Find("Mover");
        Play("wait 4.5");
        Assert.InRange(mover.localPosition.x, -964, -962);
        Play("wait 4.6");
        Assert.True(mover.GetComponent<SpriteRenderer>().flipX);
        Play("space");
        Assert.False(gc.triangleHost.activeSelf);
        // The red potion turns the triangles on at once; the clouds appear only after the next
        // level's red potion, and the triangle's z angle keeps growing in between.
        Play("down 0.2");
        Assert.True(gc.triangleHost.activeSelf);
        Assert.False(gc.cloudHost.activeSelf);
        Transform triangle = gc.triangleHost.transform.Find("Triangle");
        float angle = triangle.localEulerAngles.z;
        Play("t", "down 0.2");
        Assert.True(gc.cloudHost.activeSelf);
        Assert.True(triangle.localEulerAngles.z > angle);
    }

    [Fact]
    public void SpikesStartedByYDamageThePlayerInside() {
        // y starts the spikes; stepping left into them does not kill at once, only after another
        // second.
        Play("space", "y", "left 0.35");
        Assert.False(Player().GetComponent<Animator>().GetBool("Dead"));
        Play("wait 1");
        Assert.True(Player().GetComponent<Animator>().GetBool("Dead"));
    }

    [Fact]
    public void PoisonBoltHitsThePlayerAfterTrapsTwo() {
        // A green potion on each of two levels brings traps to 2; on Level2 a single poison bolt
        // exists after a second, and it kills the player within 1.1 s more.
        Play("space", "up 0.2", "t", "up 0.2", "t", "left 0.4", "wait 1");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<PoisonBolt>());
        Play("wait 1.1");
        Assert.True(Player().GetComponent<Animator>().GetBool("Dead"));
    }

    [Fact]
    public void SlimesAndAngelsWakeWithTheEnemyCounter() {
        // Within 3 s the player is back at the origin with more than 10 points lost; replacing the
        // slime's points with one target then shows it walks to that spot.
        Play("space", "up 0.4", "t", "left 0.4");
        float score = float.Parse(gc.scoreText.text);
        Assert.Contains("player=0.0,0.0", Play("wait 3"));
        Assert.True(float.Parse(gc.scoreText.text) < score - 10);
        Slime slime = gc.currentLevelContainer.GetComponentInChildren<Slime>();
        slime.points = new[] { new Vector3(-6, -2) };
        Play("wait 3");
        Assert.Equal(new Vector3(-6, -2), slime.transform.localPosition);
        Play("up 0.4", "t");
        // After raising the enemies counter again, the angels on Level2 are active on load and
        // kill the player within a few seconds.
        Assert.True(gc.currentLevelContainer.transform.Find("Angels").gameObject.activeSelf);
        Play("down 0.2", "wait 4");
        Assert.True(Player().GetComponent<Animator>().GetBool("Dead"));
    }

    [Fact]
    public void DeathStopsInputThenReloadsTheLevelTenPointsDown() {
        // This route leaves the player dead on Level2; right input then leaves x velocity at 0,
        // and a second later the same level reloads with the player at the origin and the score 10
        // lower, or 11 if drain took a point.
        Play("space", "t", "up 0.4", "t", "up 0.3", "wait 1");
        GameObject player = Player();
        float score = float.Parse(gc.scoreText.text);
        Assert.True(player.GetComponent<Animator>().GetBool("Dead"));
        Play("right 0.2");
        Assert.Equal(0, player.GetComponent<Rigidbody2D>().velocity.x);
        string line = Play("wait 1");
        Assert.Contains("level=Level2(Clone)", line);
        Assert.Contains("player=0.0,0.0", line);
        Assert.InRange(float.Parse(gc.scoreText.text), score - 11, score - 10);
    }

    [Fact]
    public void ScoreDrainsAfterLevel0ToFail() {
        // Level0 holds the score at 50; after leaving it the score falls to 44 within five
        // seconds, and given enough time the status line reads FAIL.
        Play("space", "wait 5");
        Assert.Equal("50", gc.scoreText.text);
        Assert.Contains("score=44", Play("t", "wait 5"));
        Assert.Contains("score=FAIL", Play("wait 45"));
    }

    [Fact]
    public void OrbEndsTheGameAndSpaceStartsAgain() {
        // Touching the orb sets WIN, shows the win screen and a rating; space then restarts at
        // Level0 and hides that screen.
        Play("space", "up 0.4", "t", "up 0.4", "t", "right 0.4");
        Assert.Equal(GameController.GameState.WIN, gc.currentState);
        Assert.True(gc.screenWin.activeSelf);
        Assert.Equal("I see some real potential in you!", gc.winText.text);
        Assert.Contains("level=Level0(Clone)", Play("space"));
        Assert.False(gc.screenWin.activeSelf);

        // Reaching the orb after the score has drained to FAIL gives LOSS instead, and space again
        // starts a new game on Level0.
        Play("t", "wait 50", "t", "right 0.4");
        Assert.Equal(GameController.GameState.LOSS, gc.currentState);
        Assert.True(gc.screenLoss.activeSelf);
        Assert.Contains("state=GAME level=Level0(Clone)", Play("space"));
    }
}
