/*
 * Exercises upgrade cards in a small arena and in the card draw. EffectTests starts each case with
 * Arena.Begin, places enemies at fixed coordinates, picks upgrades with Arena.Pick, attacks toward
 * a point and then advances time, checking enemy health, speed, particles or spawned projectiles.
 * CardDrawTests seeds Random, draws many three-card hands from UpgradeSystem.GetRandomUpgrades and
 * checks which card types appear and how often. Its weapon and effect tests depend on the order of
 * UpgradeSystem.UpgradeType: weapons come last, starting at AutoAimAttack, and effects run from
 * DoubleHit to ChainLightning.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using U = UpgradeSystem.UpgradeType;

public class EffectTests
{
    [Fact]
    public void DoubleStrikeHitsASecondTimeShortlyAfter()
    {
        Arena.Begin();
        // Three units out on +x, on the line of the attack aimed at (5,0).
        var enemy = Arena.Enemy(3f, 0f);
        Arena.Pick(U.BeamAttack);
        Arena.Pick(U.DoubleHit);
        Arena.AttackToward(5f, 0f);
        Assert.Equal(40, enemy.currentHealth);
        // 0.3 s gives the repeat strike time to land, and the drop from 40 to 30 means it deals as
        // much as the first hit.
        Play.Seconds(0.3f);
        Assert.Equal(30, enemy.currentHealth);
    }

    [Fact]
    public void PoisonKeepsDamagingAfterTheHit()
    {
        Arena.Begin();
        var enemy = Arena.Enemy(1.2f, 0f);
        Arena.Pick(U.LingeringDamage);
        Arena.AttackToward(5f, 0f);
        Assert.Equal(40, enemy.currentHealth);
        // With no further attack, just over a second of lingering damage must take the enemy from
        // 40 to 30.
        Play.Seconds(1.05f);
        Assert.Equal(30, enemy.currentHealth);
    }

    [Theory]
    [InlineData(U.AutoAimAttack)]
    [InlineData(U.DashAttack)]
    public void AutoAimAndDashHitAndPoisonAnEnemyInTheirPath(U weapon)
    {
        Arena.Begin();
        // Straight above the player, in the path of an attack aimed at (0,5).
        var enemy = Arena.Enemy(0f, 1.3f);
        Arena.Pick(U.LingeringDamage);
        Arena.Pick(weapon);
        Arena.AttackToward(0f, 5f);
        Play.Seconds(0.4f);
        Assert.Equal(40, enemy.currentHealth);
        // The weapon is swapped and no new attack is issued, yet 3 more seconds must take the
        // enemy from 40 to 10, so the poison outlives the weapon that applied it.
        Arena.Pick(U.PunchAttack);
        Play.Seconds(3f);
        Assert.Equal(10, enemy.currentHealth);
    }

    [Fact]
    public void LifestealHealsThePlayerOnAKill()
    {
        Arena.Begin();
        var health = Play.Player.GetComponent<PlayerHealth>();
        // From the 100 full health seen in the other tests, 20 damage leaves 80, so the expected
        // 82 means the kill heals 2.
        health.TakeDamage(20);
        Arena.Enemy(1.2f, 0f, health: 10);
        Arena.Pick(U.Lifesteal);
        Arena.AttackToward(5f, 0f);
        Assert.Equal(82, health.currentHealth);
    }

    [Fact]
    public void FractureSendsEightProjectilesFromTheFourthKill()
    {
        Arena.Begin();
        Arena.Pick(U.Fracture);
        Arena.Pick(U.AreaAttack);
        // Four enemies of 10 health, 1.2 units right, up, left and down, so one area attack kills
        // all four; the last one placed sits at (0,-1.2).
        foreach (var at in new[] { Vector2.right, Vector2.up, Vector2.left, Vector2.down })
            Arena.Enemy(at.x * 1.2f, at.y * 1.2f, health: 10);
        Arena.AttackToward(5f, 0f);
        // Only the fourth kill may fracture: exactly 8 shards must exist, all starting at that
        // kill's position, (0,-1.2,0).
        var shards = Object.FindObjectsByType<FractureProjectile>(FindObjectsSortMode.None);
        Assert.Equal(8, shards.Length);
        Assert.All(shards, s => Assert.Equal(new Vector3(0f, -1.2f, 0f), s.transform.position));
    }

    [Fact]
    public void RainbowFreezesPoisonsOrSlowsTheEnemiesItHits()
    {
        Arena.Begin();
        // Six enemies spaced every 60 degrees (i·π/3) on a circle of radius 1.4, each with speed
        // 2, so the area attack reaches all of them.
        var ring = Enumerable.Range(0, 6)
            .Select(i => Arena.Enemy(1.4f * Mathf.Cos(i * Mathf.PI / 3f), 1.4f * Mathf.Sin(i * Mathf.PI / 3f), speed: 2f))
            .ToList();
        Arena.Pick(U.AreaAttack);
        Arena.Pick(U.Rainbow);
        // Seeded after the picks and before the attack, so which effect each enemy receives
        // repeats from run to run.
        Random.InitState(3);
        Arena.AttackToward(5f, 0f);
        Play.Seconds(0.5f);
        // A frozen enemy is one with a child particle system whose start color maximum is cyan; a
        // slowed one has moveSpeed 1, half of the 2 given, and a poisoned one is below 40 health.
        var frozen = ring.Where(e => e.GetComponentsInChildren<ParticleSystem>().Any(p => p.main.startColor.colorMax == Color.cyan)).ToList();
        Assert.Contains(ring, e => e.moveSpeed == 1f);
        Assert.Contains(ring, e => e.currentHealth < 40);
        Assert.NotEmpty(frozen);
    }

    [Fact]
    public void AFreezeAfterASlowHoldsTheEnemyForTwoSecondsThenGivesBackItsFullSpeed()
    {
        Arena.Begin();
        var enemy = Arena.Enemy(4f, 0f, speed: 2f);
        Play.Frames(1);
        var effects = enemy.gameObject.AddComponent<EnemyStatusEffects>();
        effects.Initialize();
        effects.ApplySlow(0.5f);
        // Freeze after a 0.5 slow: for 1.5 s the enemy must hold x = 4 (to 2 decimals), and 1 s
        // later it must be at its full speed of 2 rather than the slowed 1 and have moved below x
        // = 3.5.
        effects.ApplyFreeze();
        Play.Seconds(1.5f);
        Assert.Equal(4f, enemy.transform.position.x, 2);
        Play.Seconds(1f);
        Assert.Equal(2f, enemy.moveSpeed);
        Assert.True(enemy.transform.position.x < 3.5f);
    }

    [Fact]
    public void ASlowOverAFreezeLeavesNoParticlesOnceItEnds()
    {
        Arena.Begin();
        var effects = Arena.Enemy(4f, 0f, speed: 2f).gameObject.AddComponent<EnemyStatusEffects>();
        effects.Initialize();
        effects.ApplyFreeze();
        effects.ApplySlow(0.5f);
        // 4.5 s is long enough for both effects to end, after which no ParticleSystem may remain
        // under the enemy.
        Play.Seconds(4.5f);
        Assert.Empty(effects.GetComponentsInChildren<ParticleSystem>());
    }

    [Fact]
    public void ChainLightningJumpsToAnotherEnemyNearby()
    {
        Arena.Begin();
        var struck = Arena.Enemy(1.2f, 0f);
        // Two units above the struck enemy. Both are made with the same defaults, so the jump must
        // cost it half the direct hit's loss (45 against 40).
        var nearby = Arena.Enemy(1.2f, 2f);
        Arena.Pick(U.ChainLightning);
        Arena.AttackToward(5f, 0f);
        Assert.Equal(40, struck.currentHealth);
        Assert.Equal(45, nearby.currentHealth);
    }
}

public class CardDrawTests
{
    /// <summary>
    /// Relies on enum order: every type from AutoAimAttack onward counts as a weapon.
    /// </summary>
    static bool IsWeapon(U card) { return card >= U.AutoAimAttack; }
    static bool IsEffect(U card) { return card >= U.DoubleHit && card <= U.ChainLightning; }

    /// <summary>
    /// Seeds Random and then draws count hands of three, keeping only the card types, so a given
    /// seed always gives the same hands.
    /// </summary>
    static List<List<U>> Hands(int count, int seed = 7)
    {
        var system = Play.Find<UpgradeSystem>();
        Random.InitState(seed);
        // Each call draws one three-card hand, so count calls give count × 3 cards.
        return Enumerable.Range(0, count).Select(_ => system.GetRandomUpgrades(3).Select(c => c.type).ToList()).ToList();
    }

    [Fact]
    public void EveryHandHoldsThreeDifferentCardsAndNeverTheEquippedWeaponOrAnOwnedEffect()
    {
        Play.Start("GameScene");
        Arena.Pick(U.BeamAttack);
        Arena.Pick(U.LingeringDamage);
        // 600 hands are enough for every card but the two owned to show up at least once.
        var hands = Hands(600);
        Assert.All(hands, hand => Assert.Equal(3, hand.Distinct().Count()));
        var offered = hands.SelectMany(h => h).Distinct().OrderBy(c => c);
        // GetValues returns the types in value order, matching the OrderBy on the offered cards.
        var expected = System.Enum.GetValues<U>().Where(c => c != U.BeamAttack && c != U.LingeringDamage);
        Assert.Equal(expected, offered);
    }

    [Fact]
    public void FirstCardIsAWeaponOneTimeInTenAnEffectOneInSevenAndOtherwiseAStatCard()
    {
        Play.Start("GameScene");
        var first = Hands(4000).Select(h => h[0]).ToList();
        // Over 4000 first cards, weapons must make up 8–12 % and effects 13–17 %, around one in
        // seven.
        Assert.InRange(first.Count(IsWeapon) / 4000f, 0.08f, 0.12f);
        Assert.InRange(first.Count(IsEffect) / 4000f, 0.13f, 0.17f);
    }

    [Fact]
    public void WithTheEffectLimitOnThreeOwnedEffectsStopEffectCardsAndTurningItOffLetsTheRestBack()
    {
        Play.Start("GameScene");
        Arena.Pick(U.DoubleHit);
        Arena.Pick(U.Lifesteal);
        // With two effects owned, effect cards are still offered.
        Assert.Contains(Hands(300).SelectMany(h => h), IsEffect);
        Arena.Pick(U.Fracture);
        // A third owned effect must stop effect cards completely under the default limit.
        Assert.DoesNotContain(Hands(300).SelectMany(h => h), IsEffect);
        GameSettings.limitEffectUpgrades = false;
        // With the limit off, exactly the three effects not yet owned come back.
        var offered = Hands(300).SelectMany(h => h).Where(IsEffect).Distinct().OrderBy(c => c);
        Assert.Equal(new[] { U.LingeringDamage, U.Rainbow, U.ChainLightning }, offered);
    }

    [Fact]
    public void WithoutStatCardsTheHandFillsFromEffectsBeforeWeapons()
    {
        Play.Start("GameScene");
        // Leaves only weapons and effects; 300 hands must still fill all 900 slots, with weapons
        // at 5–20 % of them.
        Play.Find<UpgradeSystem>().allUpgrades.RemoveAll(c => !IsWeapon(c.type) && !IsEffect(c.type));
        var cards = Hands(300).SelectMany(h => h).ToList();
        Assert.Equal(900, cards.Count);
        Assert.InRange(cards.Count(IsWeapon) / 900f, 0.05f, 0.2f);
    }
}
