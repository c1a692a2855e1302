/*
 * Holds the level-up card pool and applies a chosen card to the player. GetRandomUpgrades sorts
 * allUpgrades into three pools (stat boosts, special effects and weapon types), filters them by
 * the player's current weapon and active effects read from PlayerAttack, then draws cards by a
 * weighted roll without repeats. ApplyUpgrade finds the player by tag, or by name as a fallback,
 * and sends each upgrade type to the component it changes, using the per-upgrade amounts from the
 * Inspector fields. Apart from allUpgrades, the only state kept between calls is the count of
 * enemy-spawn upgrades, which rebuilds the spawner multiplier each time.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Manages the player's upgrade system with card choices between levels
/// </summary>
public class UpgradeSystem : MonoBehaviour
{
    /// <summary>
    /// One card definition: type decides both the pool GetRandomUpgrades places it in and the
    /// branch ApplyUpgrade runs, while name and description are display text only.
    /// </summary>
    [System.Serializable]
    public class UpgradeData
    {
        public UpgradeType type;
        public string name;
        public string description;
        public Sprite icon; // Optional: for UI display
    }

    // All possible upgrade types
    public enum UpgradeType
    {
        IncreaseSpeed,
        IncreaseDamage,
        IncreaseAttackRange,
        IncreaseHealth,
        IncreaseExperienceGain,
        DecreaseCooldown,
        IncreaseAttackWidth,
        DecreasePlayerSize,
        IncreaseDodgeChance,
        HealthRegeneration,
        Armor,
        IncreaseEnemySpawn,
        /// <summary>
        /// DoubleHit through ChainLightning are the six types GetRandomUpgrades treats as special
        /// effects and draws into the rare pool.
        /// </summary>
        DoubleHit,
        LingeringDamage,
        Lifesteal,
        Fracture,
        Rainbow,
        ChainLightning,
        /// <summary>
        /// The last six members are weapon types: they fill the epic pool, and ApplyUpgrade passes
        /// them to SwitchAttackType instead of changing a stat.
        /// </summary>
        AutoAimAttack,
        BeamAttack,
        DashAttack,
        AreaAttack,
        TrailAttack,
        PunchAttack
    }

    /// <summary>
    /// If this list is left empty in the Inspector, it is replaced by the default set. A filled
    /// list is used as it is and is never merged with the defaults.
    /// </summary>
    [Header("Upgrade Definitions")]
    [Tooltip("List of all possible upgrades")]
    public List<UpgradeData> allUpgrades = new List<UpgradeData>();

    /// <summary>
    /// These amounts are read each time ApplyUpgrade runs, so changing them during play affects
    /// later picks, but the default description strings keep the values they had when they were
    /// built.
    /// </summary>
    [Header("Upgrade Values")]
    [Tooltip("Speed increase per upgrade")]
    public float speedIncrease = 0.3f;
    [Tooltip("Damage increase per upgrade")]
    public int damageIncrease = 5;
    [Tooltip("Attack range increase per upgrade")]
    public float rangeIncrease = 0.3f;
    [Tooltip("Health increase per upgrade")]
    public int healthIncrease = 20;
    [Tooltip("Experience gain multiplier increase")]
    public float experienceGainIncrease = 0.1f;
    /// <summary>
    /// Fractions, not whole percents: 0.1 means 10%, which is how the default descriptions display
    /// them after multiplying by 100.
    /// </summary>
    [Tooltip("Cooldown decrease per upgrade (as percentage)")]
    public float cooldownDecrease = 0.1f;
    [Tooltip("Attack width increase per upgrade")]
    public float attackWidthIncrease = 0.2f;
    [Tooltip("Player size decrease per upgrade (as percentage)")]
    public float playerSizeDecrease = 0.1f;
    [Tooltip("Dodge chance increase per upgrade (as percentage)")]
    public float dodgeChanceIncrease = 0.05f;
    [Tooltip("Health regeneration rate per upgrade (HP per second)")]
    public float healthRegenRate = 0.5f;
    [Tooltip("Armor damage reduction per upgrade (as percentage)")]
    public float armorReduction = 0.1f;
    [Tooltip("Enemy spawn rate increase per upgrade (as multiplier)")]
    public float enemySpawnIncrease = 0.1f;
    
    // Track cumulative upgrades
    private Dictionary<UpgradeType, int> upgradeCounts = new Dictionary<UpgradeType, int>();

    /// <summary>
    /// Awake runs after the serialized Inspector values are loaded, so the default descriptions
    /// include the Inspector amounts rather than the field initializers.
    /// </summary>
    void Awake()
    {
        // Initialize default upgrades if none are set
        if (allUpgrades.Count == 0)
        {
            InitializeDefaultUpgrades();
        }
    }

    /// <summary>
    /// Initialize default upgrade definitions
    /// </summary>
    void InitializeDefaultUpgrades()
    {
        // Description text is built once from the current amounts, and percentage fields are
        // multiplied by 100 for display. Descriptions are not recomputed if the amounts change
        // afterwards.
        allUpgrades = new List<UpgradeData>
        {
            new UpgradeData { type = UpgradeType.IncreaseSpeed, name = "Speed Boost", description = "Increase movement speed by " + speedIncrease },
            new UpgradeData { type = UpgradeType.IncreaseDamage, name = "Damage Boost", description = "Increase attack damage by " + damageIncrease },
            new UpgradeData { type = UpgradeType.IncreaseAttackRange, name = "Range Boost", description = "Increase attack range by " + rangeIncrease },
            new UpgradeData { type = UpgradeType.IncreaseHealth, name = "Health Boost", description = "Increase max health by " + healthIncrease },
            new UpgradeData { type = UpgradeType.IncreaseExperienceGain, name = "XP Boost", description = "Increase experience gain by " + (experienceGainIncrease * 100) + "%" },
            new UpgradeData { type = UpgradeType.DecreaseCooldown, name = "Faster Attacks", description = "Reduce attack cooldown by " + (cooldownDecrease * 100) + "%" },
            new UpgradeData { type = UpgradeType.IncreaseAttackWidth, name = "Wider Attacks", description = "Increase attack width by " + attackWidthIncrease },
            new UpgradeData { type = UpgradeType.DecreasePlayerSize, name = "Smaller Size", description = "Reduce player size by " + (playerSizeDecrease * 100) + "%" },
            new UpgradeData { type = UpgradeType.IncreaseDodgeChance, name = "Dodge Chance", description = "Increase dodge chance by " + (dodgeChanceIncrease * 100) + "%" },
            new UpgradeData { type = UpgradeType.HealthRegeneration, name = "Health Regen", description = "Regenerate " + healthRegenRate + " HP per second" },
            new UpgradeData { type = UpgradeType.Armor, name = "Armor", description = "Reduce damage taken by " + (armorReduction * 100) + "%" },
            new UpgradeData { type = UpgradeType.IncreaseEnemySpawn, name = "Enemy Spawn Increase", description = "Increase enemy spawn rate" },
            new UpgradeData { type = UpgradeType.DoubleHit, name = "Double Strike", description = "Attack hits twice per click" },
            new UpgradeData { type = UpgradeType.LingeringDamage, name = "Poison", description = "Enemies take damage over time" },
            new UpgradeData { type = UpgradeType.Lifesteal, name = "Lifesteal", description = "Regain 2 HP after killing an enemy" },
            new UpgradeData { type = UpgradeType.Fracture, name = "Fracture", description = "Every 4th kill triggers 8-direction attack" },
            new UpgradeData { type = UpgradeType.Rainbow, name = "Rainbow", description = "Attacks apply random effects (freeze, poison, slow)" },
            new UpgradeData { type = UpgradeType.ChainLightning, name = "Chain Lightning", description = "Damage chains between enemies" },
            new UpgradeData { type = UpgradeType.AutoAimAttack, name = "Auto Aim", description = "Automatically aim at nearest enemy" },
            new UpgradeData { type = UpgradeType.BeamAttack, name = "Beam Attack", description = "Fire a narrow beam attack" },
            new UpgradeData { type = UpgradeType.DashAttack, name = "Dash Attack", description = "Dash forward and hit enemies" },
            new UpgradeData { type = UpgradeType.AreaAttack, name = "Area Attack", description = "Attack in a large area" },
            new UpgradeData { type = UpgradeType.TrailAttack, name = "Trail", description = "Leave damaging puddles behind you" },
            new UpgradeData { type = UpgradeType.PunchAttack, name = "Punch", description = "Basic punch attack" }
        };
    }

    /// <summary>
    /// Get 3 random upgrades for card selection
    /// </summary>
    /// <param name="count">Number of upgrades to return (default 3)</param>
    /// <returns>List of random upgrades</returns>
    public List<UpgradeData> GetRandomUpgrades(int count = 3)
    {
        // Same guard as in Awake, so a list that is empty when this is called is rebuilt before
        // any cards are drawn.
        if (allUpgrades.Count == 0)
        {
            InitializeDefaultUpgrades();
        }

        // Find player to get current weapon type
        PlayerAttack playerAttack = null;
        // The player is looked up by the "Player" tag first, then by the exact object name
        // "player". ApplyUpgrade uses the same order.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player == null)
        {
            player = GameObject.Find("player");
        }
        
        // If no player or no PlayerAttack is found, the weapon defaults to AutoAimAttack and there
        // are no active effects, so the AutoAimAttack card is left out and every special effect
        // stays eligible.
        UpgradeType currentWeaponType = UpgradeType.AutoAimAttack; // Default
        List<UpgradeType> activeEffects = new List<UpgradeType>();
        
        if (player != null)
        {
            playerAttack = player.GetComponent<PlayerAttack>();
            if (playerAttack != null)
            {
                currentWeaponType = playerAttack.GetCurrentWeaponType();
                activeEffects = playerAttack.GetSelectedEffects(); // Get current active effects
            }
        }

        // Organize upgrades into categories with weighted rarities
        List<UpgradeData> generalUpgrades = new List<UpgradeData>(); // Regular effects (75% chance)
        List<UpgradeData> rareUpgrades = new List<UpgradeData>(); // Limited effects (15% chance)
        List<UpgradeData> epicUpgrades = new List<UpgradeData>(); // Weapon upgrades (10% chance)
        
        // Each upgrade goes into exactly one pool: weapon types to epic, the six special effects
        // to rare, and everything else to general.
        foreach (var upgrade in allUpgrades)
        {
            bool isWeaponUpgrade = upgrade.type == UpgradeType.AutoAimAttack || 
                                   upgrade.type == UpgradeType.BeamAttack ||
                                   upgrade.type == UpgradeType.DashAttack || 
                                   upgrade.type == UpgradeType.AreaAttack ||
                                   upgrade.type == UpgradeType.TrailAttack ||
                                   upgrade.type == UpgradeType.PunchAttack;
            
            bool isSpecialUpgrade = upgrade.type == UpgradeType.ChainLightning ||
                                    upgrade.type == UpgradeType.LingeringDamage ||
                                    upgrade.type == UpgradeType.DoubleHit ||
                                    upgrade.type == UpgradeType.Lifesteal ||
                                    upgrade.type == UpgradeType.Fracture ||
                                    upgrade.type == UpgradeType.Rainbow;
            
            if (isWeaponUpgrade)
            {
                // Only show if player doesn't already have this weapon type
                if (upgrade.type != currentWeaponType)
                {
                    epicUpgrades.Add(upgrade);
                }
            }
            else if (isSpecialUpgrade)
            {
                // Limit special effects to 3 max (or exclude if player already has 3+ effects)
                bool shouldInclude = true;
                
                // Check if this specific effect is already active (exclude it)
                if (activeEffects.Contains(upgrade.type))
                {
                    // An effect that is already active is never offered again, whether or not the
                    // effect limit is enabled.
                    shouldInclude = false;
                }
                else if (GameSettings.limitEffectUpgrades)
                {
                    // If player has 3+ effects, exclude all special effects when limit is enabled
                    if (activeEffects.Count >= 3)
                    {
                        // With the limit on, three or more active effects leave the rare pool
                        // empty for this draw, and rare rolls then fall through to the general
                        // pool.
                        shouldInclude = false; // Player already has 3+ effects
                    }
                }
                // If limit is disabled, always include special effects (allow unlimited effects)
                
                if (shouldInclude)
                {
                    rareUpgrades.Add(upgrade);
                }
            }
            else
            {
                generalUpgrades.Add(upgrade);
            }
        }
        
        // If we need more cards, include rare and epic upgrades as fallback
        List<UpgradeData> availableUpgrades = new List<UpgradeData>();
        // Each pick is removed from its pool, so no card appears twice in one draw unless
        // allUpgrades itself contains the same entry twice.
        for (int i = 0; i < count; i++)
        {
            float roll = Random.value;
            // Random.value lies in [0,1]. Example: a roll of 0.05 with an empty epic pool skips
            // this branch and also fails the rare branch, which needs at least 0.1, so it takes a
            // general card. An effective epic chance of 10% therefore applies only while epic
            // cards remain.
            if (roll < 0.1f && epicUpgrades.Count > 0) // 10% chance for epic
            {
                int index = Random.Range(0, epicUpgrades.Count);
                availableUpgrades.Add(epicUpgrades[index]);
                epicUpgrades.RemoveAt(index);
            }
            else if (roll >= 0.1f && roll < 0.25f && rareUpgrades.Count > 0) // 15% chance for rare (10%-25%)
            {
                // Reached for rolls from 0.1 up to but not including 0.25. If the rare pool is
                // empty, a roll such as 0.2 goes to the general branch instead.
                int index = Random.Range(0, rareUpgrades.Count);
                availableUpgrades.Add(rareUpgrades[index]);
                rareUpgrades.RemoveAt(index);
            }
            else if (generalUpgrades.Count > 0) // 75% chance for general
            {
                // Any roll of 0.25 or more, and any roll whose chosen pool was empty, lands here
                // while general cards remain.
                int index = Random.Range(0, generalUpgrades.Count);
                availableUpgrades.Add(generalUpgrades[index]);
                generalUpgrades.RemoveAt(index);
            }
            else
            {
                // Fallback: use rare or epic if general is empty
                if (rareUpgrades.Count > 0)
                {
                    // Once the general pool is empty, rare cards are tried before epic ones,
                    // whatever the roll was.
                    int index = Random.Range(0, rareUpgrades.Count);
                    availableUpgrades.Add(rareUpgrades[index]);
                    rareUpgrades.RemoveAt(index);
                }
                else if (epicUpgrades.Count > 0)
                {
                    // If all three pools are empty, this iteration adds nothing, so the result can
                    // hold fewer than count cards.
                    int index = Random.Range(0, epicUpgrades.Count);
                    availableUpgrades.Add(epicUpgrades[index]);
                    epicUpgrades.RemoveAt(index);
                }
            }
        }

        // The result is empty when count is zero or negative, and shorter than count when the
        // pools run out first.
        return availableUpgrades;
    }

    /// <summary>
    /// Apply a single upgrade to the player
    /// </summary>
    /// <param name="upgradeType">The type of upgrade to apply</param>
    public void ApplyUpgrade(UpgradeType upgradeType)
    {
        // Find player
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        // Same tag-then-name lookup as GetRandomUpgrades.
        if (player == null)
        {
            player = GameObject.Find("player");
        }

        if (player == null)
        {
            // Without a player, nothing is applied and enemy-spawn upgrades are not counted.
            Debug.LogError("UpgradeSystem: Player not found!");
            return;
        }

        // Each case fetches its own component and silently does nothing if that component is
        // missing. Any enum value without a case also does nothing.
        switch (upgradeType)
        {
            case UpgradeType.IncreaseSpeed:
                Player2DController controller = player.GetComponent<Player2DController>();
                if (controller != null)
                {
                    // Additive: with the default 0.3, three picks add 0.9 to moveSpeed.
                    controller.moveSpeed += speedIncrease;
                }
                break;

            case UpgradeType.IncreaseDamage:
                PlayerAttack attack = player.GetComponent<PlayerAttack>();
                if (attack != null)
                {
                    attack.damage += damageIncrease;
                    // The active attack type keeps its own damage value, so it is set to the new
                    // total here. Otherwise only PlayerAttack.damage would change.
                    attack.GetCurrentAttackType()?.SetDamage(attack.damage);
                }
                break;

            case UpgradeType.IncreaseAttackRange:
                PlayerAttack rangeAttack = player.GetComponent<PlayerAttack>();
                if (rangeAttack != null)
                {
                    // The range is raised on PlayerAttack first, then copied to the current attack
                    // type so both hold the same value.
                    rangeAttack.attackRange += rangeIncrease;
                    // Update attack type range (includes laser range)
                    var currentType = rangeAttack.GetCurrentAttackType();
                    if (currentType != null)
                    {
                        currentType.SetRange(rangeAttack.attackRange);
                    }
                }
                break;

            case UpgradeType.IncreaseHealth:
                PlayerHealth health = player.GetComponent<PlayerHealth>();
                if (health != null)
                {
                    health.maxHealth += healthIncrease;
                    // Healing by the same amount keeps the distance to max health the same.
                    // Example: at 60 of 100 health, max becomes 120 and health is healed by 20.
                    health.Heal(healthIncrease); // Also heal the player
                }
                break;

            case UpgradeType.IncreaseExperienceGain:
                // The level system is searched for across the whole scene, not taken from the
                // player object.
                PlayerLevelSystem levelSystem = Object.FindAnyObjectByType<PlayerLevelSystem>();
                if (levelSystem != null)
                {
                    levelSystem.IncreaseExperienceGain(experienceGainIncrease);
                }
                break;

            case UpgradeType.DecreaseCooldown:
                PlayerAttack cooldownAttack = player.GetComponent<PlayerAttack>();
                if (cooldownAttack != null)
                {
                    // Multiplicative, so the cooldown approaches but never reaches zero: with 0.1,
                    // a cooldown of 1.0 becomes 0.9, then 0.81.
                    float newCooldown = cooldownAttack.cooldown * (1f - cooldownDecrease);
                    cooldownAttack.UpdateAttackTypeCooldown(newCooldown); // Updates both attackCooldown and component attackCooldown
                }
                break;

            case UpgradeType.IncreaseAttackWidth:
                PlayerAttack widthAttack = player.GetComponent<PlayerAttack>();
                if (widthAttack != null)
                {
                    // Update beam width specifically
                    var currentType = widthAttack.GetCurrentAttackType();
                    // Only a beam gets wider. Any other attack type gets its range raised by the
                    // width amount instead.
                    if (currentType is BeamAttack beamAttack)
                    {
                        beamAttack.SetBeamWidth(beamAttack.GetBeamWidth() + attackWidthIncrease);
                    }
                    else
                    {
                        // Fallback for other attack types
                        widthAttack.attackRange += attackWidthIncrease;
                        if (currentType != null)
                        {
                            // The new range here builds on the attack type's own range, not the
                            // value just written to PlayerAttack.attackRange, so the two can
                            // differ if they started out different.
                            currentType.SetRange(currentType.GetRange() + attackWidthIncrease);
                        }
                    }
                }
                break;

            case UpgradeType.DecreasePlayerSize:
                Transform playerTransform = player.transform;
                // Multiplicative on every axis: with 0.1, a scale of 1 becomes 0.9, then 0.81.
                playerTransform.localScale *= (1f - playerSizeDecrease);
                // The colliders are in local space, so they shrink with the scale alone.
                break;

            case UpgradeType.IncreaseDodgeChance:
                PlayerHealth dodgeHealthComponent = player.GetComponent<PlayerHealth>();
                if (dodgeHealthComponent != null)
                {
                    // Only the per-upgrade amount is passed on each pick. The running total is not
                    // stored here.
                    dodgeHealthComponent.AddDodgeChance(dodgeChanceIncrease);
                }
                break;

            case UpgradeType.HealthRegeneration:
                PlayerHealth regenHealthComponent = player.GetComponent<PlayerHealth>();
                if (regenHealthComponent != null)
                {
                    // Each pick passes another healthRegenRate to the health component.
                    regenHealthComponent.AddHealthRegeneration(healthRegenRate);
                }
                break;

            case UpgradeType.Armor:
                PlayerHealth armorHealthComponent = player.GetComponent<PlayerHealth>();
                if (armorHealthComponent != null)
                {
                    // Each pick passes another armorReduction to the health component.
                    armorHealthComponent.AddArmor(armorReduction);
                }
                break;

            case UpgradeType.IncreaseEnemySpawn:
                // This is the only upgrade type counted in upgradeCounts.
                if (!upgradeCounts.ContainsKey(UpgradeType.IncreaseEnemySpawn))
                {
                    upgradeCounts[UpgradeType.IncreaseEnemySpawn] = 0;
                }
                upgradeCounts[UpgradeType.IncreaseEnemySpawn]++;
                
                // Only spawners found in the scene at this moment receive the new multiplier.
                EnemySpawner[] spawners = Object.FindObjectsByType<EnemySpawner>(FindObjectsSortMode.None);
                foreach (var spawner in spawners)
                {
                    if (spawner != null)
                    {
                        // Apply cumulative spawn rate increase: each upgrade adds to existing multiplier
                        // Base is 1.0, each upgrade adds enemySpawnIncrease
                        float newMultiplier = 1f + (enemySpawnIncrease * upgradeCounts[UpgradeType.IncreaseEnemySpawn]);
                        spawner.SetSpawnRateMultiplier(newMultiplier);
                    }
                }
                break;
            
            case UpgradeType.AutoAimAttack:
            case UpgradeType.BeamAttack:
            case UpgradeType.DashAttack:
            case UpgradeType.AreaAttack:
            case UpgradeType.TrailAttack:
            case UpgradeType.PunchAttack:
                // Every weapon card switches the attack type. Because GetRandomUpgrades leaves out
                // the current weapon, a drawn weapon card is always a different one.
                PlayerAttack attackTypeComponent = player.GetComponent<PlayerAttack>();
                if (attackTypeComponent != null)
                {
                    attackTypeComponent.SwitchAttackType(upgradeType);
                }
                break;
            
            case UpgradeType.Lifesteal:
            case UpgradeType.Fracture:
            case UpgradeType.Rainbow:
            case UpgradeType.ChainLightning:
                PlayerAttack specialAttackComponent = player.GetComponent<PlayerAttack>();
                if (specialAttackComponent != null)
                {
                    // Lifesteal, Fracture, Rainbow and ChainLightning are added as special
                    // effects, which are the same effects GetRandomUpgrades later reads back to
                    // filter the rare pool.
                    specialAttackComponent.AddSpecialEffect(upgradeType);
                }
                break;
            
            case UpgradeType.DoubleHit:
            case UpgradeType.LingeringDamage:
                PlayerAttack specialEffectComponent = player.GetComponent<PlayerAttack>();
                if (specialEffectComponent != null)
                {
                    // DoubleHit and LingeringDamage go through the same AddSpecialEffect call as
                    // the other four special effects.
                    specialEffectComponent.AddSpecialEffect(upgradeType);
                }
                break;
        }
    }
}
