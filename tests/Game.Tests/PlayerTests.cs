/*
 * Drives the game scene through Play's host commands and checks player movement, the map border,
 * camera follow, enemy spawning and chasing, contact damage with its per-enemy cooldown, the
 * minimap, the health bar and god mode. Each test starts the scene fresh, then steps whole frames.
 * Play.Seconds turns seconds into frames at 60 a second, rounding up, so the timings below are
 * frame counts. Tests that read a spawned enemy seed Random first so the spawn repeats.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void HoldingDForASecondMovesThePlayerAboutFiveUnitsRight()
    {
        Play.Start("GameScene");
        Play.Do("hold D");
        Play.Frames(60);
        Play.Do("release D");
        // Sixty frames, one second, of holding D should cover about five units, so the range
        // brackets 5 with a little slack.
        Assert.InRange(Play.Player.transform.position.x, 4.7f, 5.1f);
        Assert.Equal(0f, Play.Player.transform.position.y, 3);
    }

    [Fact]
    public void TheMapBorderStopsThePlayerAtTheEdge()
    {
        Play.Start("GameScene");
        // The player starts three units short of x = 50 and moves about five units a second, so it
        // would pass 50 within the second if nothing stopped it.
        Play.Player.transform.position = new Vector3(47f, 0f, 0f);
        Play.Do("hold D");
        Play.Seconds(1f);
        Assert.InRange(Play.Player.transform.position.x, 49f, 50f);
    }

    [Fact]
    public void TheCameraTrailsThePlayerThenCatchesUp()
    {
        Play.Start("GameScene");
        var camera = Camera.main.transform;
        Play.Do("hold D");
        Play.Seconds(2f);
        Play.Do("release D");
        // After two seconds the player is near x = 10. The camera must have moved at least one
        // unit but still trail the player by a unit or more.
        Assert.InRange(camera.position.x, 1f, Play.Player.transform.position.x - 1f);
        Play.Seconds(4f);
        // Precision 1 compares after rounding to one decimal place, so four more seconds must
        // bring the camera level with the player.
        Assert.Equal(Play.Player.transform.position.x, camera.position.x, 1);
        Assert.Equal(-10f, camera.position.z);
    }

    [Fact]
    public void AnEnemySpawnsAfterTheIntervalFifteenToTwentyFiveUnitsAway()
    {
        Random.InitState(1);
        Play.Start("GameScene");
        // 2.9 s is 174 frames and the later 0.2 s adds 12, so with seed 1 the first spawn lands
        // between about 2.9 and 3.1 seconds in.
        Play.Seconds(2.9f);
        Assert.Null(Play.Find<Enemy>());
        Play.Seconds(0.2f);
        var enemy = Play.Find<Enemy>();
        Assert.NotNull(enemy);
        Assert.InRange(Vector3.Distance(enemy.transform.position, Play.Player.transform.position), 15f, 25f);
    }

    [Fact]
    public void AnEnemyChasesThePlayerAtItsSpeed()
    {
        Random.InitState(1);
        Play.Start("GameScene");
        Play.Seconds(3.1f);
        var enemy = Play.Find<Enemy>();
        float before = Vector3.Distance(enemy.transform.position, Play.Player.transform.position);
        Play.Seconds(1f);
        float after = Vector3.Distance(enemy.transform.position, Play.Player.transform.position);
        // The player never moves, so the gap shrinking by 2 in one second gives the enemy's chase
        // speed as two units a second.
        Assert.Equal(before - 2f, after, 1);
    }

    [Fact]
    public void AnEnemyKilledBeforeItsFirstFrameIsRemovedAndCounted()
    {
        Arena.Begin();
        int kills = EnemyKillTracker.GetTotalKills();
        var enemy = Arena.Enemy(5f, 0f);
        // The enemy has not been stepped yet, so its health is set by hand. The 100 damage then
        // exceeds the 50 that Arena.Enemy gives it.
        enemy.currentHealth = enemy.maxHealth;
        enemy.TakeDamage(100);
        Play.Frames(1);
        // Unity's == reports a destroyed object as null, and Destroy only takes effect once the
        // frame is stepped.
        Assert.True(enemy == null);
        // The kill count is static and carries over between tests, so it is compared with the
        // value read before the kill.
        Assert.Equal(kills + 1, EnemyKillTracker.GetTotalKills());
    }

    [Fact]
    public void ATouchingEnemyTakesTenHealthOnceASecondAndTheHealthBarShrinks()
    {
        Play.Start("GameScene");
        var health = Play.Player.GetComponent<PlayerHealth>();
        Play.Seconds(1f);
        Arena.Enemy(1f, 0f, speed: 2f);
        // The enemy starts one unit away and walks in, so the first hit lands within three frames:
        // 100 minus 10 is 90, shown as nine blocks of ten.
        Play.Frames(3);
        Assert.Equal(90, health.currentHealth);
        Assert.Equal(9, HealthBlocksShown());
        Play.Seconds(0.9f);
        Assert.Equal(90, health.currentHealth);
        // The second hit comes between 0.9 and 1.1 seconds after the first, 54 to 66 frames, so
        // the contact cooldown is about a second.
        Play.Seconds(0.2f);
        Assert.Equal(80, health.currentHealth);
        Assert.Equal(8, HealthBlocksShown());
    }

    [Fact]
    public void TheMinimapShowsThePlayerDotAndADotPerEnemy()
    {
        Random.InitState(1);
        Play.Start("GameScene");
        Play.Do("hold D");
        Play.Seconds(1f);
        Play.Do("release D");
        // One second of walking plus 2.2 s of waiting puts the run at 3.2 s, past the seeded first
        // spawn.
        Play.Seconds(2.2f);
        var enemy = Play.Find<Enemy>();
        var playerDot = GameObject.Find("PlayerDot").GetComponent<RectTransform>();
        var enemyDots = Object.FindObjectsByType<Image>(FindObjectsSortMode.None).Where(i => i.name == "EnemyDot").ToList();
        // Minimap positions are world positions times two. Only x is checked for the player, since
        // holding D leaves y at 0.
        Assert.Equal(Play.Player.transform.position.x * 2f, playerDot.anchoredPosition.x, 2);
        var dot = Assert.Single(enemyDots).rectTransform.anchoredPosition;
        Assert.Equal(enemy.transform.position.x * 2f, dot.x, 1);
        Assert.Equal(enemy.transform.position.y * 2f, dot.y, 1);
    }

    [Fact]
    public void TheLastHealthBlockEndsInsideTheBarsPadding()
    {
        Play.Start("GameScene");
        var last = GameObject.Find("HealthBlock_9").GetComponent<RectTransform>();
        // HealthBlock_9 is the last of the ten blocks, and its anchored x plus its width must put
        // its right edge at 194.
        Assert.Equal(194f, last.anchoredPosition.x + last.sizeDelta.x, 3);
    }

    [Fact]
    public void GodModeIgnoresDamageAndLevelsUpOnOneXp()
    {
        Play.Start("GameScene");
        GameSettings.godMode = true;
        // A frame is stepped after setting the flag, and again after clearing it, before its
        // effects are checked.
        Play.Frames(1);
        var health = Play.Player.GetComponent<PlayerHealth>();
        var levels = Play.Find<PlayerLevelSystem>();
        health.TakeDamage(50);
        Assert.Equal(health.maxHealth, health.currentHealth);
        levels.GainExperience(1);
        Assert.Equal(1, levels.GetLevel());
        // With god mode on, a single experience point reaches level 1 and the next level needs
        // only 1 more.
        Assert.Equal(1, levels.GetRequiredExperience());
        GameSettings.godMode = false;
        Play.Frames(1);
        // Clearing the flag must leave max health at the normal 100.
        Assert.Equal(100, health.maxHealth);
    }

    [Fact]
    public void EachTouchingEnemyKeepsItsOwnDamageCooldown()
    {
        Play.Start("GameScene");
        var health = Play.Player.GetComponent<PlayerHealth>();
        Play.Seconds(1f);
        Arena.Enemy(1f, 0f, speed: 2f);
        Play.Seconds(0.5f);
        Arena.Enemy(-1f, 0f, speed: 2f);
        Play.Frames(3);
        // Each enemy lands its first hit on contact, the right one at about 1 s and the left one
        // half a second later, so health reads 80.
        Assert.Equal(80, health.currentHealth);
        Play.Seconds(0.55f);
        // The extra 0.55 s puts the right enemy about 1.1 s past its first hit, so it hits again.
        // The left one, at about 0.6 s, does not.
        Assert.Equal(70, health.currentHealth);
        Play.Seconds(0.5f);
        // Another 0.5 s puts the left enemy about 1.05 s past its first hit, so it hits on its own
        // cooldown.
        Assert.Equal(60, health.currentHealth);
    }

    static int HealthBlocksShown()
    {
        // A block counts as shown only while its Image is enabled. FindObjectsByType still returns
        // images whose component is disabled.
        return Object.FindObjectsByType<Image>(FindObjectsSortMode.None).Count(i => i.name.StartsWith("HealthBlock_") && i.enabled);
    }
}
