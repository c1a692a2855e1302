/*
 * Builds an on-screen list of the player's current weapon and acquired upgrades as legacy UI Text
 * objects parented under one container on a canvas. Start resolves the player, upgrade system and
 * canvas, creates a top-left container if none is assigned, then creates the weapon line and
 * applies the saved visibility setting. Each call to OnUpgradeApplied either refreshes the weapon
 * line, adds or recounts a stackable stat upgrade shown as "xN", or adds a single cyan line for an
 * effect upgrade. After each call all upgrade lines are restacked in enum order below the weapon
 * line, and Update keeps the weapon name and custom font current every frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeDisplay : MonoBehaviour
{
    [Header("References")]
    [Tooltip("Reference to PlayerAttack component")]
    public PlayerAttack playerAttack;
    
    [Tooltip("Reference to UpgradeSystem component")]
    public UpgradeSystem upgradeSystem;
    
    [Tooltip("Parent container for upgrade text")]
    public RectTransform upgradeContainer;
    
    [Tooltip("Font size for upgrade text")]
    public int fontSize = 12;
    
    [Tooltip("Spacing between upgrade lines")]
    public float lineSpacing = 18f;
    
    [Header("Display Settings")]
    [Tooltip("Font to use for upgrade text (if null, uses default)")]
    public Font customFont;
    
    /// <summary>
    /// Always placed in row 0, at the top of the container, above every upgrade line.
    /// </summary>
    private Text weaponText;
    /// <summary>
    /// One Text per upgrade type that has a line; a key being present is what stops a second line
    /// being created for the same type.
    /// </summary>
    private Dictionary<UpgradeSystem.UpgradeType, Text> upgradeTexts = new Dictionary<UpgradeSystem.UpgradeType, Text>();
    private Canvas canvas;
    /// <summary>
    /// Times each stackable upgrade was applied; effect upgrades are recorded once as 1 and never
    /// incremented.
    /// </summary>
    private Dictionary<UpgradeSystem.UpgradeType, int> upgradeCounts = new Dictionary<UpgradeSystem.UpgradeType, int>();

    void Start()
    {
        // Find PlayerAttack if not assigned
        if (playerAttack == null)
        {
            // Looks up by the "Player" tag first and falls back to an object named "player"; if
            // neither exists, playerAttack stays null and the weapon line is never filled in.
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player == null)
                player = GameObject.Find("player");
            if (player != null)
                playerAttack = player.GetComponent<PlayerAttack>();
        }

        // Find UpgradeSystem if not assigned
        if (upgradeSystem == null)
        {
            upgradeSystem = FindAnyObjectByType<UpgradeSystem>();
        }

        // Find canvas
        canvas = GetComponentInParent<Canvas>();
        // A Canvas above this object is preferred; otherwise any Canvas in the scene is used.
        if (canvas == null)
            canvas = FindAnyObjectByType<Canvas>();
        if (canvas == null)
        {
            Debug.LogError("UpgradeDisplay: No canvas found!");
            // Returning here skips creating the container and the weapon line and skips
            // SetVisible, so the display stays empty.
            return;
        }
        
        // Create container if not assigned
        if (upgradeContainer == null)
        {
            GameObject containerObj = new GameObject("UpgradeContainer");
            containerObj.transform.SetParent(canvas.transform, false);
            // Adding a RectTransform to the new object replaces its plain Transform, which lets
            // the UI anchor fields below take effect.
            upgradeContainer = containerObj.AddComponent<RectTransform>();
            
            // Position at top left - use anchoredPosition instead of position for UI
            upgradeContainer.anchorMin = new Vector2(0, 1);
            upgradeContainer.anchorMax = new Vector2(0, 1);
            upgradeContainer.pivot = new Vector2(0, 1);
            // With anchors and pivot at the top-left corner (0,1), this places the container 10 px
            // right of and 240 px below the canvas's top-left corner.
            upgradeContainer.anchoredPosition = new Vector2(10, -240);
            // The container is 300 wide and 200 tall; child text uses overflow modes, so lines
            // past this box are still drawn.
            upgradeContainer.sizeDelta = new Vector2(300, 200);
        }

        // Create weapon text instance
        CreateWeaponText();
        
        // Set initial visibility based on settings
        SetVisible(GameSettings.showUpgradeList);
    }

    /// <summary>
    /// Create the text instance for weapon type
    /// </summary>
    void CreateWeaponText()
    {
        // Guards against building a second weapon line if this runs again.
        if (weaponText != null)
            return; // Already created
            
        GameObject textObj = new GameObject("WeaponText");
        textObj.transform.SetParent(upgradeContainer, false);
        
        weaponText = textObj.AddComponent<Text>();
        
            // Set font - use custom font from GameSettings if enabled, otherwise use default
            if (GameSettings.useCustomFont && customFont != null)
            {
                weaponText.font = customFont;
            }
            else
            {
                weaponText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            }
        weaponText.fontSize = fontSize;
        weaponText.color = Color.white;
        weaponText.alignment = TextAnchor.UpperLeft;
        // Overflow on both axes means text is never wrapped or clipped to the 300 px wide rect.
        weaponText.horizontalOverflow = HorizontalWrapMode.Overflow;
        weaponText.verticalOverflow = VerticalWrapMode.Overflow;
        
        // Add outline for visibility (text rendered on top)
        Outline outline = textObj.AddComponent<Outline>();
        outline.effectColor = Color.black;
        outline.effectDistance = new Vector2(1, 1);
        
        // Position at top left (reserve space at top for weapon display)
        RectTransform textRect = textObj.GetComponent<RectTransform>();
        textRect.anchorMin = new Vector2(0, 1);
        textRect.anchorMax = new Vector2(0, 1);
        textRect.pivot = new Vector2(0, 1);
        textRect.anchoredPosition = new Vector2(0, 0);
        // Row height is the larger of 1.5×fontSize and fontSize+10: size 12 gives max(18, 22) =
        // 22, size 30 gives max(45, 40) = 45; the two agree at size 20.
        textRect.sizeDelta = new Vector2(300, Mathf.Max(fontSize * 1.5f, fontSize + 10));
        
        // Fills in the label right away, so it shows the weapon name before the first Update.
        UpdateWeaponDisplay();
    }

    /// <summary>
    /// Update the weapon display with current weapon type
    /// </summary>
    void UpdateWeaponDisplay()
    {
        // Returns without changes when called before the text exists or when no PlayerAttack was
        // found.
        if (weaponText == null || playerAttack == null)
            return;
            
        UpgradeSystem.UpgradeType currentWeapon = playerAttack.GetCurrentWeaponType();
        string weaponName = GetWeaponName(currentWeapon);
        
        weaponText.text = $"Weapon: {weaponName}";
    }

    /// <summary>
    /// Get display name for weapon type
    /// </summary>
    string GetWeaponName(UpgradeSystem.UpgradeType weaponType)
    {
        switch (weaponType)
        {
            case UpgradeSystem.UpgradeType.PunchAttack:
                return "Punch";
            case UpgradeSystem.UpgradeType.AutoAimAttack:
                return "Auto Aim";
            case UpgradeSystem.UpgradeType.BeamAttack:
                return "Beam Attack";
            case UpgradeSystem.UpgradeType.DashAttack:
                return "Dash Attack";
            case UpgradeSystem.UpgradeType.AreaAttack:
                return "Area Attack";
            case UpgradeSystem.UpgradeType.TrailAttack:
                return "Trail";
            // Any value not listed, including non-weapon upgrade types, is shown as "Punch".
            default:
                return "Punch";
        }
    }

    /// <summary>
    /// Called when an upgrade is applied
    /// </summary>
    public void OnUpgradeApplied(UpgradeSystem.UpgradeType upgradeType)
    {
        // Check if it's a weapon type upgrade
        if (upgradeType == UpgradeSystem.UpgradeType.PunchAttack ||
            upgradeType == UpgradeSystem.UpgradeType.AutoAimAttack ||
            upgradeType == UpgradeSystem.UpgradeType.BeamAttack ||
            upgradeType == UpgradeSystem.UpgradeType.DashAttack ||
            upgradeType == UpgradeSystem.UpgradeType.AreaAttack ||
            upgradeType == UpgradeSystem.UpgradeType.TrailAttack)
        {
            // Weapon upgrades only refresh the weapon label; they add no upgrade line and skip
            // restacking.
            UpdateWeaponDisplay();
            return;
        }

        // Check if it's a base upgrade (can have multiple instances)
        bool isBaseUpgrade = upgradeType == UpgradeSystem.UpgradeType.IncreaseSpeed ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseDamage ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseAttackRange ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseHealth ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseExperienceGain ||
                             upgradeType == UpgradeSystem.UpgradeType.DecreaseCooldown ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseAttackWidth ||
                             upgradeType == UpgradeSystem.UpgradeType.DecreasePlayerSize ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseDodgeChance ||
                             upgradeType == UpgradeSystem.UpgradeType.HealthRegeneration ||
                             upgradeType == UpgradeSystem.UpgradeType.Armor ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseEnemySpawn;
        
        // Check if it's an effect upgrade (shown only once)
        bool isEffectUpgrade = upgradeType == UpgradeSystem.UpgradeType.ChainLightning ||
                               upgradeType == UpgradeSystem.UpgradeType.LingeringDamage ||
                               upgradeType == UpgradeSystem.UpgradeType.DoubleHit ||
                               upgradeType == UpgradeSystem.UpgradeType.Lifesteal ||
                               upgradeType == UpgradeSystem.UpgradeType.Fracture ||
                               upgradeType == UpgradeSystem.UpgradeType.Rainbow;

        // Stackable upgrades count every application: applying IncreaseDamage three times makes
        // the count 3 and the line read "Damage Boost x3".
        if (isBaseUpgrade)
        {
            // Track count for upgrades that can have multiple instances
            if (!upgradeCounts.ContainsKey(upgradeType))
            {
                // Seeding 0 and then incrementing makes the first application store 1.
                upgradeCounts[upgradeType] = 0;
            }
            upgradeCounts[upgradeType]++;

            // Create or update text
            if (!upgradeTexts.ContainsKey(upgradeType))
            {
                // The line is created only once per type; later applications just rewrite its
                // text.
                CreateUpgradeText(upgradeType, Color.white);
            }

            // Update existing text with count
            UpdateUpgradeText(upgradeType);
        }
        else if (isEffectUpgrade)
        {
            Debug.Log($"UpgradeDisplay: Effect upgrade detected: {upgradeType}");
            // Effect upgrades can only be applied once and are shown in cyan
            if (!upgradeTexts.ContainsKey(upgradeType))
            {
                Debug.Log($"UpgradeDisplay: Creating effect upgrade text for {upgradeType}");
                CreateUpgradeText(upgradeType, Color.cyan);
                // Only increment count if this is actually a new upgrade
                if (!upgradeCounts.ContainsKey(upgradeType))
                {
                    upgradeCounts[upgradeType] = 1;
                }
            }
            else
            {
                Debug.Log($"UpgradeDisplay: Effect upgrade {upgradeType} already exists, skipping");
            }
        }
        else
        {
            // Types in neither list get no line, but the existing lines are still restacked below.
            Debug.Log($"UpgradeDisplay: Unknown upgrade type: {upgradeType}");
        }

        // Update positions
        UpdateUpgradePositions();
    }

    /// <summary>
    /// Create a text instance for an upgrade
    /// </summary>
    void CreateUpgradeText(UpgradeSystem.UpgradeType upgradeType, Color textColor)
    {
        // The type name in the object name makes each line easy to find in the hierarchy.
        GameObject textObj = new GameObject("UpgradeText_" + upgradeType.ToString());
        textObj.transform.SetParent(upgradeContainer, false);
        
        Text upgradeText = textObj.AddComponent<Text>();
        
            // Set font - use custom font from GameSettings if enabled, otherwise use default
            if (GameSettings.useCustomFont && customFont != null)
            {
                upgradeText.font = customFont;
            }
            else
            {
                upgradeText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            }
        upgradeText.fontSize = fontSize;
        upgradeText.color = textColor;
        upgradeText.alignment = TextAnchor.UpperLeft;
        upgradeText.horizontalOverflow = HorizontalWrapMode.Overflow;
        upgradeText.verticalOverflow = VerticalWrapMode.Overflow;
        
        // Set text
        string upgradeName = GetUpgradeName(upgradeType);
        // The first text is the bare name; UpdateUpgradeText adds the "xN" suffix once the count
        // exceeds 1.
        upgradeText.text = upgradeName;
        
        // Add outline for visibility (text rendered on top)
        Outline outline = textObj.AddComponent<Outline>();
        outline.effectColor = Color.black;
        outline.effectDistance = new Vector2(1, 1);
        
        // Set up RectTransform - position will be updated in UpdateUpgradePositions
        RectTransform textRect = textObj.GetComponent<RectTransform>();
        textRect.anchorMin = new Vector2(0, 1);
        textRect.anchorMax = new Vector2(0, 1);
        textRect.pivot = new Vector2(0, 1);
        // Uses the same row height formula as the weapon line, so OnValidate can resize both
        // alike.
        textRect.sizeDelta = new Vector2(300, Mathf.Max(fontSize * 1.5f, fontSize + 10));
        
        // Make sure it's active
        textObj.SetActive(true);
        
        // Registering the Text here makes later ContainsKey checks skip creation and makes
        // UpdateUpgradePositions include this line; until that runs, the line sits at its default
        // position.
        upgradeTexts[upgradeType] = upgradeText;
        Debug.Log($"UpgradeDisplay: Created upgrade text for {upgradeType} with text '{upgradeName}'");
    }

    /// <summary>
    /// Update an existing upgrade text with count
    /// </summary>
    void UpdateUpgradeText(UpgradeSystem.UpgradeType upgradeType)
    {
        // Returns when the type has no line yet, so a count alone never creates text.
        if (!upgradeTexts.ContainsKey(upgradeType))
            return;

        Text upgradeText = upgradeTexts[upgradeType];
        string upgradeName = GetUpgradeName(upgradeType);
        
        // Add count if it's a base upgrade and has multiple instances
        bool isBaseUpgrade = upgradeType == UpgradeSystem.UpgradeType.IncreaseSpeed ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseDamage ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseAttackRange ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseHealth ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseExperienceGain ||
                             upgradeType == UpgradeSystem.UpgradeType.DecreaseCooldown ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseAttackWidth ||
                             upgradeType == UpgradeSystem.UpgradeType.DecreasePlayerSize ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseDodgeChance ||
                             upgradeType == UpgradeSystem.UpgradeType.HealthRegeneration ||
                             upgradeType == UpgradeSystem.UpgradeType.Armor ||
                             upgradeType == UpgradeSystem.UpgradeType.IncreaseEnemySpawn;
        
        // The suffix needs a count of at least 2, so a single application shows just the name;
        // effect types are not in the stackable list and never get a suffix.
        if (isBaseUpgrade && upgradeCounts.ContainsKey(upgradeType) && upgradeCounts[upgradeType] > 1)
        {
            upgradeText.text = $"{upgradeName} x{upgradeCounts[upgradeType].ToString()}";
        }
        else
        {
            upgradeText.text = upgradeName;
        }
    }

    /// <summary>
    /// Get display name for upgrade type
    /// </summary>
    string GetUpgradeName(UpgradeSystem.UpgradeType upgradeType)
    {
        switch (upgradeType)
        {
            case UpgradeSystem.UpgradeType.IncreaseSpeed:
                return "Speed Boost";
            case UpgradeSystem.UpgradeType.IncreaseDamage:
                return "Damage Boost";
            case UpgradeSystem.UpgradeType.IncreaseAttackRange:
                return "Range Boost";
            case UpgradeSystem.UpgradeType.IncreaseHealth:
                return "Health Boost";
            case UpgradeSystem.UpgradeType.IncreaseExperienceGain:
                return "XP Boost";
            case UpgradeSystem.UpgradeType.DecreaseCooldown:
                return "Faster Attacks";
            case UpgradeSystem.UpgradeType.IncreaseAttackWidth:
                return "Wider Attacks";
            case UpgradeSystem.UpgradeType.DecreasePlayerSize:
                return "Smaller Size";
            case UpgradeSystem.UpgradeType.IncreaseDodgeChance:
                return "Dodge Chance";
            case UpgradeSystem.UpgradeType.HealthRegeneration:
                return "Health Regen";
            case UpgradeSystem.UpgradeType.Armor:
                return "Armor";
            case UpgradeSystem.UpgradeType.IncreaseEnemySpawn:
                return "Enemy Spawn Increase";
            case UpgradeSystem.UpgradeType.DoubleHit:
                return "Double Strike";
            case UpgradeSystem.UpgradeType.LingeringDamage:
                return "Poison";
            case UpgradeSystem.UpgradeType.ChainLightning:
                return "Chain Lightning";
            case UpgradeSystem.UpgradeType.Lifesteal:
                return "Lifesteal";
            case UpgradeSystem.UpgradeType.Fracture:
                return "Fracture";
            case UpgradeSystem.UpgradeType.Rainbow:
                return "Rainbow";
            case UpgradeSystem.UpgradeType.TrailAttack:
                return "Trail";
            default:
                // Unlisted types, such as weapon types other than TrailAttack, show their enum
                // identifier.
                return upgradeType.ToString();
        }
    }

    /// <summary>
    /// Update positions of all upgrade texts (stacked vertically)
    /// Weapon text is at top (reserved space), upgrades start below it
    /// </summary>
    void UpdateUpgradePositions()
    {
        // The step is negative so each row moves downward: fontSize 12 and lineSpacing 18 give
        // -30, placing the first upgrade at y = -30 and the second at y = -60.
        float rowStep = -(fontSize + lineSpacing); // Start below weapon text (weapon text takes first line)
        
        // Weapon text is always at position 0 (top)
        if (weaponText != null)
        {
            RectTransform weaponRect = weaponText.GetComponent<RectTransform>();
            weaponRect.anchoredPosition = new Vector2(0, 0);
        }
        
        int index = 1; // Start at 1 since weapon text is at 0
        // OrderBy on the enum key sorts by its underlying value, so every line is reassigned a row
        // each time, in enum declaration order.
        foreach (var kvp in upgradeTexts.OrderBy(x => x.Key))
        {
            RectTransform textRect = kvp.Value.GetComponent<RectTransform>();
            // Use anchoredPosition instead of position for UI elements
            textRect.anchoredPosition = new Vector2(0, rowStep * index);
            index++;
        }
    }

    void Update()
    {
        // Update weapon display continuously
        if (playerAttack != null)
        {
            // Polling every frame shows weapon switches even when OnUpgradeApplied is not called
            // for them.
            UpdateWeaponDisplay();
        }

        // Apply custom font to all text elements continuously (in case font is assigned in scene)
        if (customFont != null)
        {
            // The inequality check avoids reassigning the font on frames where it is already set.
            if (weaponText != null && weaponText.font != customFont)
            {
                weaponText.font = customFont;
            }
            foreach (var kvp in upgradeTexts)
            {
                if (kvp.Value != null && kvp.Value.font != customFont)
                {
                    kvp.Value.font = customFont;
                }
            }
        }
    }

    /// <summary>
    /// Runs when inspector values change; it only resizes text that already exists and does not
    /// restack rows, so new spacing shows after the next OnUpgradeApplied.
    /// </summary>
    void OnValidate()
    {
        // Update display in editor when properties change
        if (weaponText != null)
        {
            weaponText.fontSize = fontSize;
            RectTransform textRect = weaponText.GetComponent<RectTransform>();
            if (textRect != null)
            {
                textRect.sizeDelta = new Vector2(300, Mathf.Max(fontSize * 1.5f, fontSize + 10));
            }
        }
        
        foreach (var kvp in upgradeTexts)
        {
            if (kvp.Value != null)
            {
                // Null entries are skipped because a Text in the dictionary may have been
                // destroyed.
                kvp.Value.fontSize = fontSize;
                RectTransform textRect = kvp.Value.GetComponent<RectTransform>();
                if (textRect != null)
                {
                    textRect.sizeDelta = new Vector2(300, Mathf.Max(fontSize * 1.5f, fontSize + 10));
                }
            }
        }
    }
    
    /// <summary>
    /// Enable or disable the upgrade text display
    /// </summary>
    public void SetVisible(bool visible)
    {
        if (upgradeContainer != null)
        {
            // All lines are children of the container, so this shows or hides the weapon line and
            // every upgrade line together.
            upgradeContainer.gameObject.SetActive(visible);
            Debug.Log($"UpgradeDisplay: SetVisible({visible}) - Container active: {upgradeContainer.gameObject.activeSelf}");
        }
        else
        {
            // Before Start creates the container, or after Start returned early, this only logs a
            // warning and visibility is unchanged.
            Debug.LogWarning("UpgradeDisplay: SetVisible called but upgradeContainer is null!");
        }
    }
}
