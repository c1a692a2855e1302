/*
 * Checks how the game progresses over time: the timer and difficulty level, which spawners run at
 * which difficulty or player level, the boss and how it halts the other spawners, the spawn cap,
 * and how each difficulty step tightens spawning. Every test goes through StartGame, which seeds
 * Random with 8, starts the scene and sets the difficulty interval. A 60 s interval keeps
 * difficulty at 0 for the length of a test. Enemies are told apart by GameObject name, such as the
 * (Clone) suffix Unity gives instantiated objects, or by a health value set on one spawner.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressionTests
{
    static EnemySpawner Spawner(string name) { return GameObject.Find(name).GetComponent<EnemySpawner>(); }
    /// <summary>
    /// Matches the exact name, so enemies named Enemy_Special or Bat are not counted as
    /// Enemy(Clone).
    /// </summary>
    static Enemy[] Enemies(string name) { return Object.FindObjectsByType<Enemy>(FindObjectsSortMode.None).Where(e => e.name == name).ToArray(); }

    // Play.Start resets GameSettings, so the interval is set after it; GameTimer reads it every frame.
    static GameTimer StartGame(float interval)
    {
        Random.InitState(8);
        Play.Start("GameScene");
        GameSettings.difficultyIncreaseInterval = interval;
        return Play.Find<GameTimer>();
    }

    [Fact]
    public void TimerShowsMinutesAndSecondsAndDifficultyRisesOneLevelAndOneBlockPerInterval()
    {
        var timer = StartGame(2f);
        Play.Seconds(4.5f);
        // 4.5 s shows as 00:04, so part seconds are dropped rather than rounded. At one level per
        // 2 s the level is 2.
        Assert.Equal("00:04", timer.timerText.text);
        Assert.Equal(2, timer.GetDifficultyLevel());
        Assert.Equal(2, timer.difficultyBlocks.Count(b => b.enabled));
    }

    [Fact]
    public void SecondEnemySpawnerSpawnsNothingBeforeDifficultyThree()
    {
        var timer = StartGame(2f);
        // Health 77 marks enemies from the second spawner, since both spawners produce
        // Enemy(Clone).
        Spawner("EnemySpawner2").defaultEnemyHealth = 77;
        Play.Seconds(5.9f);
        // 5.9 s at 2 s per level is level 2. The further 1.5 s passes 6 s, which is level 3, when
        // the second spawner starts.
        Assert.Equal(2, timer.GetDifficultyLevel());
        Assert.DoesNotContain(Enemies("Enemy(Clone)"), e => e.maxHealth == 77);
        Play.Seconds(1.5f);
        Assert.Contains(Enemies("Enemy(Clone)"), e => e.maxHealth == 77);
    }

    [Fact]
    public void FromPlayerLevelFiveTheSpecialSpawnerRecyclesEnemy1BiggerTintedAndStronger()
    {
        StartGame(60f);
        Play.Seconds(3.5f);
        Assert.Single(Enemies("Enemy(Clone)"));
        Play.Player.GetComponent<PlayerLevelSystem>().GainExperience(230);
        Assert.Equal(5, Play.Player.GetComponent<PlayerLevelSystem>().GetLevel());
        Play.Do("press UpgradeButton");
        Play.Seconds(3.5f);
        var special = Assert.Single(Enemies("Enemy_Special"));
        Assert.Equal(Vector3.one * 1.5f, special.transform.localScale);
        // Bounds extents are in world space, so 0.75 is an unscaled half-width of 0.5 times the
        // 1.5 scale.
        Assert.Equal(0.75f, special.GetComponent<Collider2D>().bounds.extents.x, 3);
        Assert.Equal((100, 15), (special.maxHealth, special.damage));
        // 2.4 is 1.2 times the two units a second that a normal enemy chases at.
        Assert.Equal(2.4f, special.moveSpeed, 3);
        Assert.Equal(new Color(0.6f, 0.4f, 1f, 0.3f), special.transform.Find("ColorGlow").GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void BatsChaseThePlayerStopOnceTheBossSpawnsAndComeAgainAfterContinue()
    {
        StartGame(60f);
        var bats = Play.Find<BatSpawner>();
        // A 0.5 s interval puts the first bat out within the 0.7 s that follows.
        bats.spawnInterval = 0.5f;
        Play.Seconds(0.7f);
        var bat = Assert.Single(Enemies("Bat"));
        float before = Vector2.Distance(bat.transform.position, Play.Player.transform.position);
        Play.Seconds(0.5f);
        // Closing more than 1.5 units in 0.5 s means the bat moves toward the player at more than
        // three units a second.
        Assert.True(Vector2.Distance(bat.transform.position, Play.Player.transform.position) < before - 1.5f);

        // Level 0 is already reached, so the boss spawns on the next frame. The bat count is taken
        // then and must not grow over three more intervals.
        Play.Find<BossSpawner>().requiredDifficultyLevel = 0;
        Play.Frames(1);
        int count = Enemies("Bat").Length;
        Play.Seconds(1.5f);
        Assert.Equal(count, Enemies("Bat").Length);

        GameObject.Find("Boss").GetComponent<Enemy>().TakeDamage(1000);
        // The boss is killed with far more damage than needed. Two frames later the continue
        // button is pressed, and bat spawning must resume within 1.2 s.
        Play.Frames(2);
        Play.Do("press ContinueButton");
        Play.Seconds(1.2f);
        Assert.True(Enemies("Bat").Length > count);
    }

    [Fact]
    public void BossSpawnsAtItsDifficultyStopsTheOtherSpawnersAndShowsItsHealthAndAttacks()
    {
        StartGame(1f);
        Play.Find<BossSpawner>().requiredDifficultyLevel = 2;
        // With a 1 s interval, 1.5 s is only level 1. The next 0.6 s passes 2 s and the boss
        // appears.
        Play.Seconds(1.5f);
        Assert.Null(GameObject.Find("Boss"));
        Play.Seconds(0.6f);
        var boss = GameObject.Find("Boss").GetComponent<Enemy>();
        Assert.All(Object.FindObjectsByType<EnemySpawner>(FindObjectsSortMode.None), s => Assert.False(s.enabled));
        Assert.False(Play.Find<BatSpawner>().enabled);
        Assert.NotNull(boss.GetComponent<BossAI>());

        var bar = Play.Find<BossHealthBar>();
        System.Func<int> lit = () => bar.GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.name.StartsWith("BossHealthBlock") && i.enabled);
        // The bar starts with 20 blocks lit, and 500 damage halves that to 10.
        Assert.Equal(20, lit());
        boss.TakeDamage(500);
        Play.Frames(1);
        Assert.Equal(10, lit());

        var health = Play.Player.GetComponent<PlayerHealth>();
        Play.Seconds(2.5f);
        Assert.NotNull(GameObject.Find("BossProjectile"));
        Assert.True(health.currentHealth < health.maxHealth);
    }

    [Fact]
    public void TheBossSpawnsTenUnitsFromThePlayerTowardTheMapsCentre()
    {
        StartGame(60f);
        Play.Player.transform.position = new Vector3(45f, 0f, 0f);
        Play.Find<BossSpawner>().requiredDifficultyLevel = 0;
        Play.Frames(2);
        // The player stands at x = 45, and ten units toward the centre at 0 is 35. Precision 0
        // rounds to whole units.
        Assert.Equal(35f, GameObject.Find("Boss").transform.position.x, 0);
    }

    [Fact]
    public void DisabledSpawnerSpawnsNothingAndSpawnsAgainOnceEnabled()
    {
        StartGame(60f);
        var spawner = Spawner("EnemySpawner");
        spawner.enabled = false;
        // A disabled component is not updated, so 6.5 s passes with no spawn. At difficulty 0 the
        // second spawner spawns nothing either.
        Play.Seconds(6.5f);
        Assert.Empty(Enemies("Enemy(Clone)"));
        spawner.enabled = true;
        Play.Seconds(3f);
        // Once enabled, the spawner produces exactly one enemy within 3 s, about one base
        // interval.
        Assert.Single(Enemies("Enemy(Clone)"));
    }

    // --- spawn gating and the difficulty step ---

    [Fact]
    public void MaxEnemiesCapsTheLiveCountAndADeathFreesASlot()
    {
        StartGame(60f);
        var spawner = Spawner("EnemySpawner");
        spawner.maxEnemies = 2;
        // With the rate multiplied by 10, five seconds would bring many more than two enemies, so
        // a count of exactly 2 shows the cap.
        spawner.SetSpawnRateMultiplier(10f);
        Play.Seconds(5f);
        var live = Enemies("Enemy(Clone)");
        Assert.Equal(2, live.Length);
        // Killing one enemy frees a slot, and within a second the spawner fills it back to 2.
        live[0].TakeDamage(1000);
        Play.Seconds(1f);
        Assert.Equal(2, Enemies("Enemy(Clone)").Length);
    }

    [Fact]
    public void EachDifficultyStepShortensTheMainSpawnIntervalDownToHalfASecondAndRaisesItsCap()
    {
        var timer = StartGame(1f);
        // Level 99 keeps the boss from spawning, which would disable the spawners under test.
        Play.Find<BossSpawner>().requiredDifficultyLevel = 99;
        // With a 1 s interval and a decrease of 1 per step, level 2 at 2.1 s gives an interval of
        // 1 and a cap of 14. By level 4 at 4.1 s, two more steps of 1 would go below zero, so the
        // interval stops at the 0.5 floor while the cap reaches 18, two more per level.
        timer.spawnIntervalDecrease = 1f;
        var spawner = Spawner("EnemySpawner");
        Play.Seconds(2.1f);
        Assert.Equal((1f, 14), (spawner.spawnInterval, spawner.maxEnemies));
        Play.Seconds(2f);
        Assert.Equal((0.5f, 18), (spawner.spawnInterval, spawner.maxEnemies));
    }

    [Fact]
    public void DifficultyFollowsAnIntervalChangedMidGameUpToLevelTen()
    {
        var timer = StartGame(60f);
        Play.Find<BossSpawner>().requiredDifficultyLevel = 99;
        Play.Seconds(1f);
        Assert.Equal(0, timer.GetDifficultyLevel());
        // At 0.1 s per level, even the 2 s after the change would give 20 levels. The level stops
        // at 10, and so do the lit blocks.
        GameSettings.difficultyIncreaseInterval = 0.1f;
        Play.Seconds(2f);
        Assert.Equal(10, timer.GetDifficultyLevel());
        Assert.Equal(10, timer.difficultyBlocks.Count(b => b.enabled));
    }

    [Fact]
    public void ResetTimerAfterDifficultyWasStoppedRaisesItAgainFromLevelZero()
    {
        var timer = StartGame(1f);
        Play.Find<BossSpawner>().requiredDifficultyLevel = 99;
        Play.Seconds(2.1f);
        // Stopping and then resetting puts the level back to 0, and the rise resumes: 1.1 s later,
        // at 1 s per level, it is 1 again.
        timer.StopDifficultyIncrease();
        timer.ResetTimer();
        Assert.Equal(0, timer.GetDifficultyLevel());
        Play.Seconds(1.1f);
        Assert.Equal(1, timer.GetDifficultyLevel());
    }
}
