/*
 * Checks each weapon card in the game scene with enemies placed by hand. It covers which enemies a
 * hit reaches by direction and distance, how dash and trail move the player or leave things
 * behind, how cooldown cards carry over, and that one-off effect assets go away with the effect.
 * Every test starts with Arena.Begin, so the first attack is off cooldown. A hit is read as health
 * dropping from 50 to 40.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using U = UpgradeSystem.UpgradeType;

public class WeaponTests
{
    [Fact]
    public void AutoAimShootsTheNearestEnemyWhereverTheMousePoints()
    {
        Arena.Begin();
        // The enemy above is 2 units away and the aimed-at one is 2.3, so auto aim must choose by
        // distance and ignore the mouse.
        var nearest = Arena.Enemy(0f, 2f);
        var aimedAt = Arena.Enemy(-2.3f, 0f);
        Arena.Aim(-2.3f, 0f);
        Arena.Pick(U.AutoAimAttack);
        // No click is sent, so picking the card alone makes the weapon fire within half a second.
        Play.Seconds(0.5f);
        Assert.Equal(40, nearest.currentHealth);
        Assert.Equal(50, aimedAt.currentHealth);
    }

    [Fact]
    public void BeamHitsEnemiesFarAlongTheAimButNotBesideIt()
    {
        Arena.Begin();
        var inLine = Arena.Enemy(4f, 0f);
        // This enemy sits 2.5 units off the aim line and must be missed, while the one 4 units
        // along the line is hit.
        var beside = Arena.Enemy(2f, 2.5f);
        Arena.Pick(U.BeamAttack);
        Arena.AttackToward(5f, 0f);
        Assert.Equal(40, inLine.currentHealth);
        Assert.Equal(50, beside.currentHealth);
    }

    [Fact]
    public void DashMovesThePlayerAlongTheAimAndHandsControlBack()
    {
        Arena.Begin();
        Arena.Pick(U.DashAttack);
        Arena.AttackToward(0f, 5f);
        Play.Seconds(0.5f);
        // Aimed straight up, half a second of dash moves the player 1.3 to 1.6 units up with
        // almost no sideways drift.
        Assert.InRange(Play.Player.transform.position.y, 1.3f, 1.6f);
        Assert.InRange(Play.Player.transform.position.x, -0.2f, 0.2f);
        Assert.True(Play.Player.GetComponent<Player2DController>().enabled);
    }

    [Fact]
    public void DashesIntoTheRightWallLeaveThePlayerInsideTheMap()
    {
        Arena.Begin();
        Arena.Pick(U.DashAttack);
        // Both spawners are disabled, so the 7.5 s of dashing runs with no enemies about.
        Play.Find<EnemySpawner>().enabled = Play.Find<BatSpawner>().enabled = false;
        Play.Player.transform.position = new Vector3(48.5f, 0f, 0f);
        for (int i = 0; i < 5; i++)
        {
            Arena.AttackToward(Play.Player.transform.position.x + 5f, 0f);
            Play.Seconds(1.5f);
        }
        // Five dashes 1.5 s apart, each aimed five units past the player, must end between 48 and
        // 49.5, inside the edge that stops walking at 49 to 50.
        Assert.InRange(Play.Player.transform.position.x, 48f, 49.5f);
    }

    [Fact]
    public void AreaDamagesEnemiesAllAroundThePlayerWithinRange()
    {
        Arena.Begin();
        var behind = Arena.Enemy(1.2f, 0f);
        var below = Arena.Enemy(0f, -1.4f);
        var outside = Arena.Enemy(3f, 0f);
        Arena.Pick(U.AreaAttack);
        // The click aims left, away from the enemy at x = 1.2. Enemies at 1.2 and 1.4 are hit and
        // the one at 3 is not, so the range lies between 1.4 and 3.
        Arena.AttackToward(-5f, 0f);
        Assert.Equal(40, behind.currentHealth);
        Assert.Equal(40, below.currentHealth);
        Assert.Equal(50, outside.currentHealth);
    }

    [Fact]
    public void TrailLeavesDamagingPuddlesBehindTheMovingPlayerUntilAnotherWeaponIsPicked()
    {
        Arena.Begin();
        Arena.Pick(U.TrailAttack);
        Play.Do("hold D");
        Arena.AttackToward(5f, 0f);
        Play.Seconds(0.5f);
        var puddles = Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.None)
            .Where(r => r.name == "TrailPuddle").Select(r => r.transform.position.x).ToArray();
        // Half a second of moving right leaves three puddles, each more than half a unit apart and
        // all left of the player.
        Assert.Equal(3, puddles.Length);
        Assert.True(puddles[0] < puddles[1] - 0.5f && puddles[1] < puddles[2] - 0.5f);
        Assert.True(puddles[2] < Play.Player.transform.position.x);
        // An enemy is placed on the oldest puddle and the weapon is switched to punch. The three
        // puddles must stay and keep hurting it for the next second, with none added.
        var standing = Arena.Enemy(puddles[0], 0f);
        Arena.Pick(U.PunchAttack);
        Play.Seconds(1f);
        Assert.Equal(3, Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.None).Count(r => r.name == "TrailPuddle"));
        Assert.True(standing.currentHealth < 50);
    }

    [Fact]
    public void PunchCardGoesBackToAShortHitInFrontOnly()
    {
        Arena.Begin();
        var front = Arena.Enemy(1.2f, 0f);
        var behind = Arena.Enemy(-1.2f, 0f);
        var far = Arena.Enemy(3.5f, 0f);
        Arena.Pick(U.BeamAttack);
        // Picking beam first checks that the punch card replaces it. Only the enemy 1.2 units in
        // front is hit, not the one behind or the one 3.5 units ahead.
        Arena.Pick(U.PunchAttack);
        Arena.AttackToward(5f, 0f);
        Assert.Equal(40, front.currentHealth);
        Assert.Equal(50, behind.currentHealth);
        Assert.Equal(50, far.currentHealth);
    }

    [Fact]
    public void TrailCooldownIsKeptOnPlayerAttackSoFasterAttacksShortensIt()
    {
        Arena.Begin();
        Arena.Pick(U.TrailAttack);
        Assert.Equal(1.4f, Arena.Attack.cooldown, 4);
        Arena.Pick(U.DecreaseCooldown);
        // DecreaseCooldown takes 10% off: 1.4 times 0.9 is 1.26, and the trail attack type reports
        // the same value.
        Assert.Equal(1.26f, Arena.Attack.cooldown, 4);
        Assert.Equal(1.26f, Arena.Attack.GetCurrentAttackType().GetCooldown(), 4);
    }

    // The effect's texture and sprite (a projectile's core, glow and trail) and each chain lightning
    // bolt's material are made for it alone, so they must go when it does.
    [Theory]
    [InlineData(U.AreaAttack, 3)]
    [InlineData(U.BeamAttack, 4)]
    [InlineData(U.AutoAimAttack, 6)]
    public void EffectTexturesSpritesAndBoltMaterialsAreDestroyedWithTheEffect(U weapon, int count)
    {
        Arena.Begin();
        Arena.Enemy(1.2f, 0f);
        Arena.Enemy(2.5f, 0f);
        Arena.Pick(U.ChainLightning);
        Arena.Pick(weapon);
        Arena.AttackToward(5f, 0f);
        // Right after the attack, collects every sprite and texture outside enemies and the
        // player, plus each line renderer's material. The expected count differs per weapon.
        var made = Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.None)
            .Where(r => r.GetComponentInParent<Enemy>() == null && r.name != "player")
            .SelectMany(r => new Object[] { r.sprite, r.sprite.texture })
            .Concat(Object.FindObjectsByType<LineRenderer>(FindObjectsSortMode.None).Select(l => l.material)).ToList();
        Assert.Equal(count, made.Count);
        Play.Seconds(0.5f);
        // Unity's == reports destroyed objects as null, so every collected asset must be gone
        // within half a second.
        Assert.All(made, o => Assert.True(o == null));
    }
}
