using UnityEngine;

/// <summary>
/// Stores game settings that persist across scene loads
/// </summary>
public static class GameSettings
{
    // Display settings
    public static float brightness = 1.0f; // 0.0 to 1.0
    /// <summary>
    /// All fields are static, so values live for the whole process and survive scene loads, but are
    /// not written to disk here.
    /// </summary>
    public static bool useCustomFont = true; // Whether to use custom font or default

    // Gameplay settings
    public static float difficultyIncreaseInterval = 60f; // Time in seconds between difficulty increases
    /// <summary>
    /// Read by GameSettingsApplier, which sends it to both PlayerHealth and PlayerLevelSystem.
    /// </summary>
    public static bool godMode = false; // Player doesn't take damage when true
    /// <summary>
    /// When true, the total number of combined effect upgrades is limited.
    /// </summary>
    public static bool limitEffectUpgrades = true;
    public static bool showLevelUpToggle = false; // Whether to show the level up toggle button
    public static bool showUpgradeList = true; // Whether to show the upgrade list at the bottom

    // Boss fight settings
    public static bool bossFightActive = false; // Whether a boss fight is currently active (other enemies should be dead)
    /// <summary>
    /// The two boss flags are runtime state kept next to the options, so ResetToDefaults clears
    /// them as well.
    /// </summary>
    public static bool bossDefeated = false; // Whether the boss has been defeated

    // Audio settings
    public static float musicVolume = 0.05f; // 0.0 to 1.0
    /// <summary>
    /// Volumes use a 0 to 1 range; the defaults are kept low, with music below sound effects.
    /// </summary>
    public static float soundEffectVolume = 0.69f; // 0.0 to 1.0

    /// <summary>
    /// Resets all settings to default values
    /// </summary>
    public static void ResetToDefaults()
    {
        // These values must match the field initialisers above, or a reset gives different values
        // from a fresh start.
        brightness = 1.0f;
        useCustomFont = true;
        difficultyIncreaseInterval = 60f;
        godMode = false;
        limitEffectUpgrades = true;
        showLevelUpToggle = false;
        showUpgradeList = true;
        bossFightActive = false;
        bossDefeated = false;
        musicVolume = 0.05f;
        soundEffectVolume = 0.69f;
    }
}
