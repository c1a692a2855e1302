using UnityEngine;
using UnityEngine.Events;

public class PlayerLevelSystem : MonoBehaviour
{
    [Header("Level Settings")]
    [Tooltip("Starting level (0-based)")]
    public int currentLevel = 0;
    
    [Tooltip("Current experience points")]
    public int currentExperience = 0;
    
    [Tooltip("Base experience required for first level up (should be 3x regular enemy XP)")]
    public int baseExperienceRequired = 30;
    
    [Tooltip("Experience multiplier per level (makes leveling harder)")]
    public float experienceMultiplier = 1.2f;
    
    [Tooltip("Experience gain multiplier (increased by upgrades)")]
    public float experienceGainMultiplier = 1f;
    
    [Header("References")]
    [Tooltip("Upgrade panel UI")]
    public UpgradePanel upgradePanel;
    
    [Header("Events")]
    [Tooltip("Called when player gains experience")]
    public UnityEvent<int, int> OnExperienceGained; // current, required
    
    [Tooltip("Called when player levels up")]
    public UnityEvent<int> OnLevelUp; // new level
    
    private int experienceRequiredForNextLevel;
    private bool levelingEnabled = true;
    private bool godModeApplied = false;
    
    private void Start()
    {
        // Initialize level and experience
        if (currentLevel < 0) currentLevel = 0;
        // Negative Inspector values are clamped before the first requirement is calculated.
        if (currentExperience < 0) currentExperience = 0;
        
        // Calculate required experience for next level
        CalculateRequiredExperience();
        
        Debug.Log($"PlayerLevelSystem: Starting at level {currentLevel}, {currentExperience}/{experienceRequiredForNextLevel} XP");
        
        // Apply God Mode if enabled
        if (GameSettings.godMode)
        {
            ApplyGodMode();
        }
        
        // Find upgrade panel automatically if not assigned
        if (upgradePanel == null)
        {
            // The upgrade panel is optional. Without one, levels are still gained and only the
            // panel step is skipped.
            upgradePanel = FindAnyObjectByType<UpgradePanel>();
            if (upgradePanel == null)
            {
                Debug.LogWarning("PlayerLevelSystem: UpgradePanel not found! Level ups will not show upgrade options.");
            }
        }
    }
    
    private void Update()
    {
        // Check if God Mode status has changed
        if (GameSettings.godMode && !godModeApplied)
        {
            ApplyGodMode();
        }
        else if (!GameSettings.godMode && godModeApplied)
        {
            RemoveGodMode();
        }
        
        // Ensure experience requirement is constant in God Mode
        if (GameSettings.godMode && experienceRequiredForNextLevel != 1)
        {
            // Force the experience requirement back to 1
            experienceRequiredForNextLevel = 1;
        }
    }
    
    private void CalculateRequiredExperience()
    {
        // If God Mode is enabled, always use 1 experience point
        if (GameSettings.godMode)
        {
            experienceRequiredForNextLevel = 1;
            return;
        }
        
        // Cost grows geometrically from level 0; with base 30 and multiplier 1.2, levels cost 30,
        // 36, then 43 (43.2 rounded).
        experienceRequiredForNextLevel = Mathf.RoundToInt(baseExperienceRequired * Mathf.Pow(experienceMultiplier, currentLevel));
    }
    
    public void GainExperience(int amount)
    {
        // Zero and negative gains are ignored, so experience never drops through this path.
        if (amount <= 0) return;
        
        // Apply experience gain multiplier (unless God Mode is enabled)
        int finalAmount = GameSettings.godMode ? amount : Mathf.RoundToInt(amount * experienceGainMultiplier);
        
        currentExperience += finalAmount;
        Debug.Log($"PlayerLevelSystem: Gained {finalAmount} XP! Current: {currentExperience}/{experienceRequiredForNextLevel}");
        
        OnExperienceGained?.Invoke(currentExperience, experienceRequiredForNextLevel);
        
        // Check for level up
        if (levelingEnabled)
        {
            // Several levels can be gained from one large gain, and each runs LevelUp, so the
            // upgrade panel is shown once per level. The loop ends only while the requirement
            // stays positive, so baseExperienceRequired must be above zero.
            while (currentExperience >= experienceRequiredForNextLevel)
            {
                LevelUp();
            }
        }
    }
    
    // Method to increase experience gain multiplier (called by upgrade system)
    public void IncreaseExperienceGain(float multiplier)
    {
        experienceGainMultiplier += multiplier;
    }
    
    private void LevelUp()
    {
        // Subtract the experience required for this level up
        currentExperience -= experienceRequiredForNextLevel;
        currentLevel++;
        
        // Calculate new experience requirement
        CalculateRequiredExperience();
        
        Debug.Log($"PlayerLevelSystem: LEVEL UP! Now level {currentLevel}. Next level requires {experienceRequiredForNextLevel} XP");
        
        // Trigger level up events
        OnLevelUp?.Invoke(currentLevel);

        if (upgradePanel != null)
        {
            Debug.Log("PlayerLevelSystem: Showing upgrade panel...");
            upgradePanel.ShowUpgradeOptions();
        }
        else
        {
            Debug.LogWarning("PlayerLevelSystem: UpgradePanel not found! Cannot show upgrade options.");
        }
    }
    
    // Getters
    public int GetLevel() => currentLevel;
    public int GetExperience() => currentExperience;
    public int GetRequiredExperience() => experienceRequiredForNextLevel;
    /// <summary>
    /// A zero requirement reports full progress instead of dividing by zero. The ratio is clamped
    /// because experience can exceed the requirement while leveling is disabled.
    /// </summary>
    public float GetExperienceProgress() => experienceRequiredForNextLevel > 0 ? Mathf.Clamp01((float)currentExperience / experienceRequiredForNextLevel) : 1f;
    
    // Method to enable/disable leveling
    public void SetLevelingEnabled(bool enabled)
    {
        levelingEnabled = enabled;
        Debug.Log($"PlayerLevelSystem: Leveling {(enabled ? "enabled" : "disabled")}");
        
        // If enabling leveling, check if we can level up
        if (enabled && currentExperience >= experienceRequiredForNextLevel)
        {
            while (currentExperience >= experienceRequiredForNextLevel)
            {
                LevelUp();
            }
        }
    }
    
    // Method to check if leveling is enabled
    public bool IsLevelingEnabled() => levelingEnabled;

    // Apply God Mode - Reduce experience requirements to 1
    public void ApplyGodMode()
    {
        // Repeat calls do nothing, so Start and Update can both call this method.
        if (godModeApplied) return;
        
        CalculateRequiredExperience();
        godModeApplied = true;
        Debug.Log("PlayerLevelSystem: God mode applied - Only 1 XP needed per level");
    }
    
    public void RemoveGodMode()
    {
        if (!godModeApplied) return;
        
        godModeApplied = false;
        // Back to the scaled requirement; the gain multiplier, upgrades included, applies again.
        CalculateRequiredExperience();
        Debug.Log("PlayerLevelSystem: God mode removed - Experience gain multiplier restored to " + experienceGainMultiplier);
    }
} 
