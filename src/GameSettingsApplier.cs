/*
 * Copies the static GameSettings values onto whichever scene components are present, and is called
 * from GameSceneSettingsApplier once the game scene has had a frame and a short delay to start up.
 * ApplyAllSettings looks up one instance each of six component types with FindAnyObjectByType and
 * pushes the matching setting into each one it finds. God mode, brightness and the difficulty
 * interval log a warning when their component is absent, while the two visibility settings are
 * skipped silently. Nothing is stored between calls, so it can be run again after settings change.
 */
using UnityEngine;

/// <summary>
/// Applies game settings to all relevant components in the current scene
/// </summary>
public static class GameSettingsApplier
{
    /// <summary>
    /// Applies all settings to components in the current scene
    /// </summary>
    public static void ApplyAllSettings()
    {
        Debug.Log("GameSettingsApplier: ===== APPLYING ALL GAME SETTINGS =====");
        Debug.Log($"GameSettingsApplier: God Mode = {GameSettings.godMode}");
        Debug.Log($"GameSettingsApplier: Brightness = {GameSettings.brightness}");
        Debug.Log($"GameSettingsApplier: Difficulty Interval = {GameSettings.difficultyIncreaseInterval}");

        // Counts components found and updated, not settings changed: with only PlayerHealth and
        // GameTimer in the scene the final log reports 2.
        int appliedCount = 0;

        // Apply god mode to player components
        PlayerHealth playerHealth = Object.FindAnyObjectByType<PlayerHealth>();
        if (playerHealth != null)
        {
            // Both branches call into the component, so turning god mode off actively clears it
            // instead of leaving an earlier ApplyGodMode in effect.
            if (GameSettings.godMode)
            {
                playerHealth.ApplyGodMode();
                Debug.Log("GameSettingsApplier: ✓ God mode applied to PlayerHealth");
            }
            else
            {
                playerHealth.RemoveGodMode();
                Debug.Log("GameSettingsApplier: ✓ God mode removed from PlayerHealth");
            }
            appliedCount++;
        }
        else
        {
            Debug.LogWarning("GameSettingsApplier: ✗ PlayerHealth not found in scene");
        }

        // Apply god mode to level system
        PlayerLevelSystem levelSystem = Object.FindAnyObjectByType<PlayerLevelSystem>();
        if (levelSystem != null)
        {
            if (GameSettings.godMode)
            {
                levelSystem.ApplyGodMode();
                Debug.Log("GameSettingsApplier: ✓ God mode applied to PlayerLevelSystem");
            }
            else
            {
                levelSystem.RemoveGodMode();
                Debug.Log("GameSettingsApplier: ✓ God mode removed from PlayerLevelSystem");
            }
            appliedCount++;
        }
        else
        {
            Debug.LogWarning("GameSettingsApplier: ✗ PlayerLevelSystem not found in scene");
        }

        // Apply brightness
        BrightnessManager brightnessManager = Object.FindAnyObjectByType<BrightnessManager>();
        if (brightnessManager != null)
        {
            brightnessManager.ApplyBrightness();
            Debug.Log("GameSettingsApplier: ✓ Brightness applied");
            appliedCount++;
        }
        else
        {
            Debug.LogWarning("GameSettingsApplier: ✗ BrightnessManager not found in scene");
        }

        // Apply difficulty interval
        GameTimer gameTimer = Object.FindAnyObjectByType<GameTimer>();
        if (gameTimer != null)
        {
            // GameTimer also calls this from Start and every Update, so this call only makes the
            // new interval take effect before its next frame.
            gameTimer.ApplyDifficultyInterval();
            Debug.Log("GameSettingsApplier: ✓ Difficulty interval applied to GameTimer");
            appliedCount++;
        }
        else
        {
            Debug.LogWarning("GameSettingsApplier: ✗ GameTimer not found in scene");
        }

        // Apply level up toggle visibility
        LevelUI levelUI = Object.FindAnyObjectByType<LevelUI>();
        // No warning branch here or for UpgradeDisplay: a missing LevelUI just leaves the count
        // lower.
        if (levelUI != null)
        {
            levelUI.SetLevelUpToggleVisible(GameSettings.showLevelUpToggle);
            Debug.Log($"GameSettingsApplier: ✓ Level up toggle visibility set to {GameSettings.showLevelUpToggle}");
            appliedCount++;
        }

        // Apply upgrade list visibility
        UpgradeDisplay upgradeDisplay = Object.FindAnyObjectByType<UpgradeDisplay>();
        if (upgradeDisplay != null)
        {
            upgradeDisplay.SetVisible(GameSettings.showUpgradeList);
            Debug.Log($"GameSettingsApplier: ✓ Upgrade list visibility set to {GameSettings.showUpgradeList}");
            appliedCount++;
        }

        // With every component present the count reaches its maximum of 6.
        Debug.Log($"GameSettingsApplier: ===== SETTINGS APPLIED: {appliedCount} components updated =====");
    }
}
