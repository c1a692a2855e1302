/*
 * Drives a level label, an experience bar and an optional leveling on/off toggle from the scene's
 * PlayerLevelSystem. Start finds the system, fills in a missing label and subscribes to its
 * experience and level-up events. It also prepares the fill image for either fill method and
 * schedules a first refresh. Every later refresh goes through UpdateUI, which reads level and
 * progress straight from the system rather than from event arguments. The toggle is either built
 * at runtime by CreateLevelingToggle or, when one is assigned, only shown or hidden according to
 * the game setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUI : MonoBehaviour
{
    [Header("UI References")]
    [Tooltip("Text component for level display")]
    public Text levelText;
    
    [Tooltip("Image component for experience bar fill")]
    public Image expBarFill;
    
    [Tooltip("Background image for experience bar (optional)")]
    public Image expBarBackground;

    [Tooltip("Toggle button to enable/disable leveling")]
    public Toggle levelingToggle;

    [Header("Settings")]
    [Tooltip("Prefix text for level (e.g., 'Level: ')")]
    public string levelPrefix = "Level ";
    
    [Tooltip("Color of the experience bar")]
    public Color expBarColor = new Color(0.2f, 0.6f, 1f, 1f); // Blue

    [Header("Fill Method")]
    [Tooltip("Use RectTransform width instead of Image fillAmount (if Image Type option not available)")]
    public bool useWidthMethod = false;

    /// <summary>
    /// Stays null if Start found no system, which makes UpdateUI and the toggle callback do
    /// nothing.
    /// </summary>
    private PlayerLevelSystem levelSystem;
    /// <summary>
    /// Limits the missing-label warning in UpdateUI to one log for this component's lifetime.
    /// </summary>
    private bool levelTextWarningShown = false;

    private void Start()
    {
        // Find player level system
        levelSystem = FindAnyObjectByType<PlayerLevelSystem>();
        // With no system found Start returns here, so no listeners, no bar setup and no scheduled
        // refresh happen.
        if (levelSystem == null)
        {
            Debug.LogError("LevelUI: PlayerLevelSystem not found! Make sure PlayerLevelSystem component is added to the player GameObject.");
            return;
        }

        Debug.Log("LevelUI: Found PlayerLevelSystem, setting up UI...");

        // Auto-find level text if not assigned
        if (levelText == null)
        {
            // First try GetComponentInChildren
            levelText = GetComponentInChildren<Text>();
            // GetComponentInChildren skips inactive objects by default, so the lookup of a direct
            // child named LevelText can still find a label on an inactive child.
            if (levelText == null)
            {
                // Try to find it in children
                Transform child = transform.Find("LevelText");
                if (child != null)
                {
                    levelText = child.GetComponent<Text>();
                }
            }
            // Don't automatically create - require manual assignment
        }

        // Subscribe to level system events
        levelSystem.OnExperienceGained.AddListener(OnExperienceGained);
        // Both handlers ignore their arguments and call UpdateUI, so the display reflects what the
        // system reports at that moment.
        levelSystem.OnLevelUp.AddListener(OnLevelUp);

        // Setup UI
        if (expBarFill != null)
        {
            // Set fill color
            expBarFill.color = expBarColor;
            
            // Setup fill method
            if (useWidthMethod)
            {
                // Use RectTransform width method
                RectTransform fillRect = expBarFill.GetComponent<RectTransform>();
                // The width method needs the background to size against; without it the fill's
                // layout is left untouched here.
                if (fillRect != null && expBarBackground != null)
                {
                    RectTransform bgRect = expBarBackground.GetComponent<RectTransform>();
                    float bgHeight = bgRect.rect.height;
                    
                    // Anchor fill to the left
                    fillRect.anchorMin = new Vector2(0f, 0f);
                    // Pins the fill to its parent's left edge with a vertical stretch, sets its
                    // height to the background's and its width to zero, so UpdateUI only has to
                    // grow the width.
                    fillRect.anchorMax = new Vector2(0f, 1f);
                    fillRect.pivot = new Vector2(0f, 0.5f);
                    fillRect.anchoredPosition = new Vector2(0f, 0f);
                    fillRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bgHeight);
                    fillRect.sizeDelta = new Vector2(0f, fillRect.sizeDelta.y); // Start at 0 width
                }
            }
            else
            {
                // Use Image fillAmount method (requires Image Type = Filled)
                expBarFill.fillAmount = 0f;
            }
        }
        else
        {
            Debug.LogWarning("LevelUI: expBarFill not assigned!");
        }

        if (levelText != null)
        {
            // Shows the level right away; UpdateUI rewrites the same text later.
            levelText.text = levelPrefix + levelSystem.GetLevel().ToString();
            // Center text above bar
            CenterTextAboveBar();
        }
        else
        {
            Debug.LogWarning("LevelUI: levelText not assigned! Please assign the levelText field in the Inspector.");
        }

        // Only create level-up toggle if enabled
        if (levelingToggle == null && GameSettings.showLevelUpToggle)
        {
            // A toggle is built only when none is assigned and the setting allows it; with the
            // setting off and none assigned, no toggle exists.
            CreateLevelingToggle();
        }
        else if (levelingToggle != null)
        {
            // Set visibility based on GameSettings
            SetLevelUpToggleVisible(GameSettings.showLevelUpToggle);
        }

        // Update UI after a short delay to ensure everything is initialized
        Invoke("UpdateUI", 0.1f);
        Debug.Log("LevelUI: Initial UI update complete.");
    }

    private void CreateLevelingToggle()
    {
        // Without the bar background there is nowhere to place the toggle, so none is created and
        // levelingToggle stays null.
        if (expBarBackground == null) return;

        // Find canvas
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            canvas = FindAnyObjectByType<Canvas>();
        }

        // The canvas is only checked for existence; the toggle is parented to the bar background's
        // parent, not to this canvas.
        if (canvas == null)
        {
            return; // Can't create toggle without canvas
        }

        // Create toggle GameObject
        GameObject toggleObj = new GameObject("LevelingToggle");
        toggleObj.transform.SetParent(expBarBackground.transform.parent, false);

        Toggle toggle = toggleObj.AddComponent<Toggle>();
        // The starting state is set before the listener is added at the end, so this assignment
        // does not call OnLevelingToggleChanged.
        toggle.isOn = levelSystem != null && levelSystem.IsLevelingEnabled();

        // Create toggle background
        Image toggleBg = toggleObj.AddComponent<Image>();
        toggleBg.color = new Color(0.2f, 0.2f, 0.2f, 0.8f);
        // The background image is what the toggle tints on hover and press, and the checkmark is
        // the graphic it shows or hides with isOn.
        toggle.targetGraphic = toggleBg;

        // Create checkmark
        GameObject checkmark = new GameObject("Checkmark");
        checkmark.transform.SetParent(toggleObj.transform, false);
        Image checkmarkImage = checkmark.AddComponent<Image>();
        checkmarkImage.color = Color.green;
        toggle.graphic = checkmarkImage;

        // Create label
        GameObject label = new GameObject("Label");
        label.transform.SetParent(toggleObj.transform, false);
        Text labelText = label.AddComponent<Text>();
        labelText.text = "Level Up";
        // Uses Unity's built-in legacy font so the label renders without a font asset in the
        // project.
        labelText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
        labelText.fontSize = 16;
        labelText.color = Color.white;
        labelText.alignment = TextAnchor.MiddleLeft;

        // Position toggle next to exp bar
        RectTransform toggleRect = toggleObj.GetComponent<RectTransform>();
        RectTransform expBarRect = expBarBackground.GetComponent<RectTransform>();

        // Anchor to top-right corner
        toggleRect.anchorMin = new Vector2(1f, 1f);
        toggleRect.anchorMax = new Vector2(1f, 1f);
        toggleRect.pivot = new Vector2(1f, 1f);
        
        // Position below exp bar with some spacing
        if (expBarRect != null)
        {
            toggleRect.anchoredPosition = new Vector2(-10f, expBarRect.anchoredPosition.y - 60f); // 60 pixels below exp bar
        }
        else
        {
            toggleRect.anchoredPosition = new Vector2(-10f, -80f); // Default position if exp bar not found
        }
        toggleRect.sizeDelta = new Vector2(140f, 30f);

        // Position checkmark in toggle
        RectTransform checkmarkRect = checkmark.GetComponent<RectTransform>();
        // The checkmark is 20 units wide and centred 15 in, so it spans 5 to 25 from the toggle's
        // left edge and runs the full height.
        checkmarkRect.anchorMin = new Vector2(0f, 0f);
        checkmarkRect.anchorMax = new Vector2(0f, 1f);
        checkmarkRect.pivot = new Vector2(0.5f, 0.5f);
        checkmarkRect.anchoredPosition = new Vector2(15f, 0f);
        checkmarkRect.sizeDelta = new Vector2(20f, 0f);

        // Position label in toggle
        RectTransform labelRect = label.GetComponent<RectTransform>();
        // The label stretches over the whole toggle and is shifted 30 units right, so its text
        // begins just past the checkmark.
        labelRect.anchorMin = new Vector2(0f, 0f);
        labelRect.anchorMax = new Vector2(1f, 1f);
        labelRect.pivot = new Vector2(0f, 0.5f);
        labelRect.anchoredPosition = new Vector2(30f, 0f);
        labelRect.sizeDelta = Vector2.zero;

        // Set up toggle callback
        toggle.onValueChanged.AddListener(OnLevelingToggleChanged);

        // Stored so SetLevelUpToggleVisible can reach the created toggle.
        levelingToggle = toggle;
    }

    private void OnLevelingToggleChanged(bool enabled)
    {
        if (levelSystem != null)
        {
            // Passes the toggle state to the level system; does nothing if Start found no system.
            levelSystem.SetLevelingEnabled(enabled);
        }
    }

    private void CenterTextAboveBar()
    {
        // Needs both the label and the bar; otherwise the label keeps its own position.
        if (levelText == null || expBarBackground == null) return;

        RectTransform textRect = levelText.GetComponent<RectTransform>();
        RectTransform barRect = expBarBackground.GetComponent<RectTransform>();

        if (textRect != null && barRect != null)
        {
            // Position text above the bar, centered horizontally
            Vector2 barPos = barRect.anchoredPosition;
            
            // Set text position above bar
            textRect.anchoredPosition = new Vector2(barPos.x, barPos.y + 25f); // 25 pixels above bar
            
            // Center text horizontally
            textRect.anchorMin = new Vector2(0.5f, 0.5f);
            textRect.anchorMax = new Vector2(0.5f, 0.5f);
            textRect.pivot = new Vector2(0.5f, 0.5f);
        }
    }

    private void UpdateUI()
    {
        // Called by name through Invoke from Start about 0.1 seconds after start, and by both
        // event handlers; renaming it breaks the delayed call. Returns at once when no level
        // system was found.
        if (levelSystem == null) return;

        // Update level text (try to find it if still null)
        if (levelText == null)
        {
            // Try GetComponentInChildren again
            levelText = GetComponentInChildren<Text>();
            if (levelText == null)
            {
                // Try to find it in children
                Transform child = transform.Find("LevelText");
                if (child != null)
                {
                    levelText = child.GetComponent<Text>();
                }
            }
        }

        // The search above repeats Start's lookup on each call, so a label added or activated
        // later is picked up here.
        if (levelText != null)
        {
            string levelString = levelPrefix + levelSystem.GetLevel().ToString();
            levelText.text = levelString;
        }
        else if (!levelTextWarningShown)
        {
            Debug.LogWarning("LevelUI: levelText is null! Cannot update level display. Please assign levelText in the Inspector.");
            levelTextWarningShown = true;
        }

        // Update experience bar
        if (expBarFill != null)
        {
            // Progress is clamped to 0 to 1 so an out-of-range value from the system cannot give a
            // negative or overlong bar.
            float progress = levelSystem.GetExperienceProgress();
            
            // Clamp progress between 0 and 1
            progress = Mathf.Clamp01(progress);
            
            if (useWidthMethod)
            {
                // Use RectTransform width method
                RectTransform fillRect = expBarFill.GetComponent<RectTransform>();
                // Reapplies the left-pinned layout each call, then sets the width as a share of
                // the background: 200 wide at 0.35 progress gives 70.
                if (fillRect != null && expBarBackground != null)
                {
                    RectTransform bgRect = expBarBackground.GetComponent<RectTransform>();
                    float bgWidth = bgRect.rect.width;
                    float bgHeight = bgRect.rect.height;
                    
                    fillRect.anchorMin = new Vector2(0f, 0f);
                    fillRect.anchorMax = new Vector2(0f, 1f);
                    fillRect.pivot = new Vector2(0f, 0.5f);
                    fillRect.anchoredPosition = new Vector2(0f, 0f);
                    fillRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bgHeight);
                    fillRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bgWidth * progress);
                }
            }
            else
            {
                // Use Image fillAmount method
                expBarFill.fillAmount = progress;
            }
            
            // Logs every update, with the percentage to one decimal alongside the raw experience
            // and requirement.
            Debug.Log($"LevelUI: Updated XP bar to {progress * 100f:F1}% ({levelSystem.GetExperience()}/{levelSystem.GetRequiredExperience()} XP)");
        }
    }

    private void OnExperienceGained(int currentXP, int requiredXP)
    {
        UpdateUI();
    }

    private void OnLevelUp(int level)
    {
        UpdateUI();
    }

    private void OnDestroy()
    {
        if (levelSystem != null)
        {
            // Removes both listeners added in Start; when Start returned early, none were added
            // and levelSystem is null.
            levelSystem.OnExperienceGained.RemoveListener(OnExperienceGained);
            levelSystem.OnLevelUp.RemoveListener(OnLevelUp);
        }
    }

    /// <summary>
    /// Show or hide the level-up toggle button
    /// </summary>
    public void SetLevelUpToggleVisible(bool visible)
    {
        // Shows or hides by activating the toggle's GameObject; does nothing if no toggle was
        // assigned or created.
        if (levelingToggle != null)
        {
            levelingToggle.gameObject.SetActive(visible);
        }
    }
}
