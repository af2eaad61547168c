/*
 * Checks the numeric rules behind the game's jobs through the same command-driven scene: control
 * smoothing and velocity blending, potion points and counters, win ratings, the last-level reload,
 * the counter reset on death, bolt removal, and when trap and enemy counters take effect.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests : SceneTest {
    [Fact]
    public void ControlsOneIsSmoothedAndTwoBlendsInPastVelocity() {
        // With the controls counter at 1, holding right for a second settles the x velocity at 19,
        // checked to three decimal places.
        Play("space", "down 0.4", "wait 1", "right 1");
        Rigidbody2D body = Player().GetComponent<Rigidbody2D>();
        Assert.Equal(1u, gc.difficultyControls);
        Assert.Equal(19, body.velocity.x, 3);
        Play("wait 1", "t", "down 1", "wait 1", "right 1");
        Assert.Equal(2u, gc.difficultyControls);
        body = Player().GetComponent<Rigidbody2D>();
        float past = gc.pastVelocityX;
        // One frame of input at controls 2 blends 80% of 19 with 20% of the saved past velocity;
        // with past = 15 that gives 15.2 + 3 = 18.2.
        Play("right 0.0167");
        Assert.Equal(0.8f * 19 + 0.2f * past, body.velocity.x, 3);
    }

    [Fact]
    public void EachPotionAddsItsPoints() {
        // All four Level0 potions lift the score from 50 to 190 and every counter to 1; Level1's
        // potions add 79 or 80, allowing for a point of drain.
        Play("space", "up 0.4", "down 0.8");
        Assert.Equal("190", gc.scoreText.text);
        Assert.Equal(new uint[] { 1, 1, 1, 1 }, new[] { gc.difficultyTraps, gc.difficultyEnemies, gc.difficultyControls, gc.difficultyVisuals });
        Play("t");
        int before = int.Parse(gc.scoreText.text);
        Play("down 1");
        Assert.InRange(int.Parse(gc.scoreText.text) - before, 79, 80);
    }

    [Theory]
    [InlineData("Not much a challenge without hazards", "t", "t")]
    [InlineData("Your result is really pathetic!", "up 0.2", "t", "wait 51", "t")]
    [InlineData("Did you even try?", "up 0.2", "t", "t")]
    [InlineData("I've seen better", "up 0.4", "t", "t")]
    [InlineData("You are close to being magnificent!", "up 0.4", "down 0.8", "t", "up 1", "wait 1", "t")]
    [InlineData("You have a true heart of a WARRIOR!", "up 0.4", "down 0.8", "t", "up 1", "down 2", "wait 3", "t")]
    public void WinRatingFollowsTheScoreUnlessNoHazards(string rating, params string[] route) {
        // Each route sets the counters and score before walking right into the orb; the first
        // route takes no potion and gets the no-hazards text.
        Play("space");
        Play(route);
        Play("right 1");
        Assert.Equal(GameController.GameState.WIN, gc.currentState);
        Assert.Equal(rating, gc.winText.text);
    }

    [Fact]
    public void LastLevelReloads() {
        // On the last level t builds a new Level2 container rather than advancing.
        GameController last = Host.Build(2);
        GameObject level = last.currentLevelContainer;
        Host.Run(last, "t");
        Assert.NotSame(level, last.currentLevelContainer);
        Assert.Equal("Level2(Clone)", last.currentLevelContainer.name);
    }

    [Fact]
    public void DeathOnLevel0ResetsTheCounters() {
        // A death on Level0 returns the traps counter from 1 to 0, and the score ends at 90.
        Play("space", "up 0.2", "down 0.2", "y", "left 0.35");
        Assert.Equal(1u, gc.difficultyTraps);
        Play("wait 2.5");
        Assert.Equal(0u, gc.difficultyTraps);
        Assert.Equal("90", gc.scoreText.text);
    }

    [Fact]
    public void BoltIsGoneOnAnyContact() {
        // A bolt exists 2.5 s into Level2 and is gone 0.8 s later, while the game stays in GAME.
        Play("space", "up 0.2", "t", "up 0.2", "t", "wait 2.5");
        Assert.Single(Object.FindObjectsOfType<PoisonBolt>());
        Play("wait 0.8");
        Assert.Empty(Object.FindObjectsOfType<PoisonBolt>());
        Assert.Equal(GameController.GameState.GAME, gc.currentState);
    }

    [Fact]
    public void TrapsAndEnemiesApplyFromTheNextSpawn() {
        // A potion taken on Level0 does not start the spikes there; the slimes are active only
        // after t loads the next level.
        Play("space", "up 0.4", "wait 2");
        Assert.False(gc.currentLevelContainer.GetComponentInChildren<SpikeHolder>().animator.GetBool("attacking"));
        Play("t");
        Assert.True(gc.currentLevelContainer.transform.Find("Slimes").gameObject.activeSelf);
    }
}
