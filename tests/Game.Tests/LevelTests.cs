/*
 * Checks player levelling: experience from kills and GainExperience, the level text, the level-up
 * panel with its three cards, the stat changes each upgrade card makes, the levelling toggle, and
 * how the required experience grows. Levels and Upgrades find the scene's PlayerLevelSystem and
 * UpgradeSystem again on each use, so they stay valid after Play.Start loads a new scene. Most
 * cases apply cards straight through UpgradeSystem.ApplyUpgrade and compare stats against exact
 * expected values.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    static PlayerLevelSystem Levels { get { return Play.Find<PlayerLevelSystem>(); } }
    static UpgradeSystem Upgrades { get { return Play.Find<UpgradeSystem>(); } }

    [Fact]
    public void PunchingAnEnemyToDeathGivesXpAndTheLevelTextShowsTheNewLevel()
    {
        Play.Start("GameScene");
        // 20 XP is 10 short of the 30 the first level needs, so the level must come from the kill
        // below.
        Levels.GainExperience(20);
        Play.Seconds(2f);
        var enemy = Arena.Enemy(1f, 0f, health: 10);
        Play.Frames(1);
        Arena.AttackToward(1f, 0f);
        Play.Frames(1);
        Assert.True(enemy == null);
        Assert.Equal(1, Levels.GetLevel());
        Assert.Equal("Level 1", GameObject.Find("LevelText").GetComponent<Text>().text);
    }

    [Fact]
    public void ALevelUpPausesOnThreeCardsAndTheThirdPickAloneAppliesAndListsIt()
    {
        Random.InitState(5);
        Play.Start("GameScene");
        Levels.GainExperience(30);
        Play.Seconds(0.5f);
        Assert.Equal(0f, Time.timeScale);
        var cards = GameObject.Find("ButtonContainer").GetComponentsInChildren<Button>();
        Assert.Equal(3, cards.Length);
        // The seed set above fixes the hand: Health Boost first, Enemy Spawn Increase third.
        Assert.StartsWith("Health Boost", cards[0].GetComponentInChildren<Text>().text);
        Assert.StartsWith("Enemy Spawn Increase", cards[2].GetComponentInChildren<Text>().text);
        // Asking for a fourth card with three on screen must return this message and press
        // nothing.
        Assert.Equal("no Button or Toggle number 4 named UpgradeButton (3 active)", Program.Run("press UpgradeButton 4"));
        Play.Do("press UpgradeButton 3");
        // This unnumbered press comes after the pick and must change nothing: max health stays 100
        // even though card 1 was Health Boost.
        Program.Run("press UpgradeButton");
        Play.Seconds(0.5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameObject.Find("HUD").transform.Find("UpgradePanel").gameObject.activeSelf);
        Assert.Equal(100, Play.Player.GetComponent<PlayerHealth>().maxHealth);
        // Only the picked card is listed, under an object named after its upgrade type.
        Assert.Null(GameObject.Find("UpgradeText_IncreaseHealth"));
        Assert.Equal("Enemy Spawn Increase", GameObject.Find("UpgradeText_IncreaseEnemySpawn").GetComponent<Text>().text);
    }

    [Fact]
    public void AttackMovementAndXpCardsRaiseTheirStats()
    {
        Play.Start("GameScene");
        var player = Play.Player;
        var attack = player.GetComponent<PlayerAttack>();
        // Each card is applied once, and the values below are the stats after one of each; for
        // example, 10 XP under the experience card counts as 11.
        foreach (var card in new[] { UpgradeSystem.UpgradeType.IncreaseSpeed, UpgradeSystem.UpgradeType.IncreaseDamage,
            UpgradeSystem.UpgradeType.IncreaseAttackRange, UpgradeSystem.UpgradeType.IncreaseAttackWidth,
            UpgradeSystem.UpgradeType.DecreaseCooldown, UpgradeSystem.UpgradeType.DecreasePlayerSize,
            UpgradeSystem.UpgradeType.IncreaseExperienceGain })
            Upgrades.ApplyUpgrade(card);
        Assert.Equal(5.3f, player.GetComponent<Player2DController>().moveSpeed, 3);
        Assert.Equal(15, attack.GetCurrentAttackType().GetDamage());
        Assert.Equal(2f, attack.GetCurrentAttackType().GetRange(), 3);
        Assert.Equal(1.8f, attack.GetCurrentAttackType().GetCooldown(), 3);
        Assert.Equal(0.9f, player.transform.localScale.x, 3);
        Levels.GainExperience(10);
        Assert.Equal(11, Levels.GetExperience());
    }

    [Fact]
    public void TheSmallerSizeCardShrinksTheHitboxAsMuchAsTheSprite()
    {
        Play.Start("GameScene");
        Upgrades.ApplyUpgrade(UpgradeSystem.UpgradeType.DecreasePlayerSize);
        Upgrades.ApplyUpgrade(UpgradeSystem.UpgradeType.DecreasePlayerSize);
        // One card scales the player to 0.9, so two give 0.9 × 0.9 = 0.81, and 0.405 is half of
        // that: sprite and collider must both shrink as a 1-unit shape.
        Assert.Equal(0.405f, Play.Player.GetComponent<SpriteRenderer>().bounds.extents.x, 3);
        Assert.Equal(0.405f, Play.Player.GetComponent<CircleCollider2D>().bounds.extents.x, 3);
    }

    [Fact]
    public void HealthArmourDodgeAndRegenCardsProtectThePlayer()
    {
        Play.Start("GameScene");
        var health = Play.Player.GetComponent<PlayerHealth>();
        // Leaves 70; the health card must raise both max and current health by 20, to 120 and 90.
        health.TakeDamage(30);
        foreach (var card in new[] { UpgradeSystem.UpgradeType.IncreaseHealth, UpgradeSystem.UpgradeType.Armor,
            UpgradeSystem.UpgradeType.IncreaseDodgeChance })
            Upgrades.ApplyUpgrade(card);
        Assert.Equal(120, health.maxHealth);
        Assert.Equal(90, health.currentHealth);
        Assert.Equal(0.05f, health.GetDodgeChance(), 3);
        // Seed 2 keeps the 5 % dodge from triggering on the next hit, so armour alone turns 10
        // damage into 9 (90 to 81).
        Random.InitState(2);
        health.TakeDamage(10);
        Assert.Equal(81, health.currentHealth);
        Upgrades.ApplyUpgrade(UpgradeSystem.UpgradeType.HealthRegeneration);
        // Just over 4 s of regeneration must restore 2 health, from 81 to 83.
        Play.Seconds(4.1f);
        Assert.Equal(83, health.currentHealth);
    }

    [Fact]
    public void TheLevelUpToggleFromTheSettingsSwitchesLevellingOff()
    {
        Play.Start("MainMenu");
        // Set before PLAY so the game scene shows the toggle, which must start on.
        GameSettings.showLevelUpToggle = true;
        Play.Do("press PLAY");
        Play.Seconds(3f);
        var toggle = GameObject.Find("LevelingToggle");
        Assert.NotNull(toggle);
        Assert.True(toggle.GetComponent<Toggle>().isOn);
        // Switched off, 30 XP must not raise the level; switched back on, the held level-up must
        // apply and reach level 1.
        Play.Do("press LevelingToggle");
        Levels.GainExperience(30);
        Assert.Equal(0, Levels.GetLevel());
        Play.Do("press LevelingToggle");
        Assert.Equal(1, Levels.GetLevel());
    }

    [Fact]
    public void TheLevelUpLogStatesTheNewRequirement()
    {
        Play.Start("GameScene");
        string log = Play.Log(() => Levels.GainExperience(30));
        Assert.Contains("LEVEL UP! Now level 1. Next level requires 36 XP", log);
    }

    [Fact]
    public void EachLevelCostsTwentyPercentMoreRoundedAndOneGainCanCrossSeveral()
    {
        Play.Start("GameScene");
        Levels.GainExperience(30);
        // 30 × 1.2 = 36.
        Assert.Equal(36, Levels.GetRequiredExperience());
        // 84 XP crosses two levels: 36 reaches level 2, the next requirement 36 × 1.2 = 43.2
        // rounds to 43 and reaches level 3, and 5 is left over, with 43 × 1.2 = 51.6 rounding to
        // 52 next.
        Levels.GainExperience(36 + 43 + 5);
        Assert.Equal(3, Levels.GetLevel());
        Assert.Equal(5, Levels.GetExperience());
        Assert.Equal(52, Levels.GetRequiredExperience());
    }
}
