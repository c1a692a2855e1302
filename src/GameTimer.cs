using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Displays game time and increases difficulty over time
/// </summary>
public class GameTimer : MonoBehaviour
{
    /// <summary>
    /// Any UI reference left empty is found by name or built at Start, so the timer also works in a
    /// scene with no prepared UI.
    /// </summary>
    [Header("UI References")]
    [Tooltip("Font to use for timer text (if null, uses default)")]
    public Font customFont;
    [Tooltip("Timer text display (will be created if null)")]
    public Text timerText;
    [Tooltip("Timer background panel (will be created if null)")]
    public Image timerBackground;
    [Tooltip("Difficulty bar background image (will be created if null)")]
    public Image difficultyBarBackground;
    
    [Header("Timer Settings")]
    [Tooltip("Display format: MM:SS")]
    public bool useMMSSFormat = true;

    [Header("Difficulty Scaling")]
    [Tooltip("Time interval to increase difficulty (in seconds)")]
    public float difficultyIncreaseInterval = 90f;
    [Tooltip("Amount to decrease spawn interval each difficulty increase")]
    public float spawnIntervalDecrease = 0.2f;
    [Tooltip("Amount to increase max enemies each difficulty increase")]
    public int maxEnemiesIncrease = 2;
    [Tooltip("Difficulty bar blocks (will be created if null)")]
    public List<Image> difficultyBlocks = new List<Image>();

    [Header("Visual Effects")]
    [Tooltip("Color to flash when difficulty increases")]
    public Color flashColor = Color.red;
    [Tooltip("Duration of difficulty message display (in seconds)")]
    public float messageDisplayDuration = 3f;

    [Header("References")]
    [Tooltip("Enemy spawner to modify (auto-detected if null)")]
    public EnemySpawner enemySpawner;

    /// <summary>
    /// Counts only frames where this component updates, so the clock is scaled by Time.timeScale.
    /// </summary>
    private float gameTime = 0f;
    private float lastDifficultyIncrease = 0f;
    /// <summary>
    /// Kept from the spawner at Start so ResetTimer can undo all difficulty steps.
    /// </summary>
    private float initialSpawnInterval;
    private int initialMaxEnemies;
    private Color originalTextColor;
    private float flashTimer = 0f;
    private int currentDifficultyLevel = 0;
    /// <summary>
    /// Ten steps; it sets both the number of bar blocks and the highest difficulty level.
    /// </summary>
    private const int maxDifficultyLevel = 10;
    private bool difficultyIncreaseStopped = false; // Whether difficulty increase has been stopped (e.g., boss spawned)

    /// <summary>
    /// The interval is taken from settings first, so the first Update already compares against the
    /// chosen value.
    /// </summary>
    void Start()
    {
        // Apply difficulty interval from settings
        ApplyDifficultyInterval();
        // Find enemy spawner if not assigned
        if (enemySpawner == null)
        {
            enemySpawner = FindAnyObjectByType<EnemySpawner>();
        }

        // Store initial values
        if (enemySpawner != null)
        {
            initialSpawnInterval = enemySpawner.spawnInterval;
            initialMaxEnemies = enemySpawner.maxEnemies;
        }

        // Setup UI
        SetupTimerUI();
        ApplyFontSetting(); // Apply font setting after UI is set up
    }

    /// <summary>
    /// Applies the current font setting to the timer text
    /// </summary>
    private void ApplyFontSetting()
    {
        if (timerText != null)
        {
            if (GameSettings.useCustomFont && customFont != null)
            {
                timerText.font = customFont;
            }
            else
            {
                // With the custom font turned off or unassigned, the built-in font is forced,
                // replacing whatever font the text had.
                timerText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            }
        }
    }

    /// <summary>
    /// Each element is first searched by name before a new one is made, so a scene that holds them
    /// already does not get copies.
    /// </summary>
    void SetupTimerUI()
    {
        // Find or create Canvas
        Canvas canvas = FindFirstObjectByType<Canvas>();
        if (canvas == null)
        {
            GameObject canvasObj = new GameObject("TimerCanvas");
            canvas = canvasObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 100;
            canvasObj.AddComponent<UnityEngine.UI.CanvasScaler>();
            canvasObj.AddComponent<UnityEngine.UI.GraphicRaycaster>();
        }

        // Create timer background if not assigned
        GameObject bgObj = null;
        if (timerBackground == null)
        {
            // Check if timer background already exists in scene
            bgObj = GameObject.Find("TimerBackground");
            if (bgObj == null)
            {
                bgObj = new GameObject("TimerBackground");
                bgObj.transform.SetParent(canvas.transform, false);
            }
            
            timerBackground = bgObj.GetComponent<Image>();
            if (timerBackground == null)
            {
                timerBackground = bgObj.AddComponent<Image>();
            }
            
            // Semi-transparent dark background
            timerBackground.color = new Color(0f, 0f, 0f, 0.7f);
            
            // Position background - positioned to the right of upgrade list (which takes space on left)
            // Position at top-right of upgrade list (upgrade list is at 200px wide on left)
            RectTransform bgRect = bgObj.GetComponent<RectTransform>();
            if (bgRect == null)
            {
                bgRect = bgObj.AddComponent<RectTransform>();
            }
            bgRect.anchorMin = new Vector2(0, 1);
            bgRect.anchorMax = new Vector2(0, 1);
            bgRect.pivot = new Vector2(0, 1);
            // The 220 px x offset keeps the panel right of a list roughly 200 px wide on the left
            // edge.
            bgRect.anchoredPosition = new Vector2(220, -10); // Offset to the right of upgrade list
            bgRect.sizeDelta = new Vector2(150, 80); // Smaller size - just enough for timer and difficulty bar
            
            // Place it first among its siblings and make sure it's active
            bgObj.transform.SetAsFirstSibling();
            bgObj.SetActive(true);
        }
        else
        {
            bgObj = timerBackground.gameObject;
        }

        // Create timer text if not assigned
        GameObject textObj = null;
        if (timerText == null)
        {
            // Check if timer text already exists in scene
            textObj = GameObject.Find("TimerText");
            if (textObj == null)
            {
                textObj = new GameObject("TimerText");
                textObj.transform.SetParent(bgObj.transform, false);
            }
            
            timerText = textObj.GetComponent<Text>();
            if (timerText == null)
            {
                timerText = textObj.AddComponent<Text>();
            }
            
            // Use custom font if enabled, otherwise use default
            if (GameSettings.useCustomFont && customFont != null)
            {
                timerText.font = customFont;
            }
            else if (timerText.font == null)
            {
                timerText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
                if (timerText.font == null)
                {
                    // Fallback
                    Font[] fonts = Resources.FindObjectsOfTypeAll<Font>();
                    if (fonts.Length > 0) timerText.font = fonts[0];
                }
            }
            timerText.text = "00:00";
            timerText.fontSize = 24;
            timerText.color = Color.white;
            // timerText is assigned here, so the null check below only affects a text that was set
            // in the inspector.
            timerText.alignment = TextAnchor.UpperLeft; // UpperLeft to match upgrades text
            timerText.fontStyle = FontStyle.Bold; // Make it more visible
            timerText.horizontalOverflow = HorizontalWrapMode.Overflow;
            timerText.verticalOverflow = VerticalWrapMode.Overflow;
            
            // Store original color
            originalTextColor = Color.white;
            
            // Position at top of background, left-aligned like upgrades text
            RectTransform textRect = textObj.GetComponent<RectTransform>();
            if (textRect == null)
            {
                textRect = textObj.AddComponent<RectTransform>();
            }
            textRect.anchorMin = new Vector2(0, 1);
            textRect.anchorMax = new Vector2(1, 1);
            textRect.pivot = new Vector2(0, 1); // Pivot at top-left to match upgrades text
            textRect.anchoredPosition = new Vector2(5, -5); // Small padding from top and left
            textRect.sizeDelta = new Vector2(-10, 30); // Smaller height for timer text
            
            // Ensure text is visible
            textObj.SetActive(true);
        }

        // Ensure text color is set if text exists
        if (timerText != null)
        {
            // A default Color is all zeros, so an inspector text keeps its own colour as the base
            // for the flash.
            if (originalTextColor == default(Color))
            {
                originalTextColor = timerText.color;
            }
        }

        // Create difficulty bar if not assigned
        GameObject difficultyBarBgObj = null;
        if (difficultyBarBackground == null)
        {
            // Check if difficulty bar background already exists in scene
            difficultyBarBgObj = GameObject.Find("DifficultyBarBackground");
            if (difficultyBarBgObj == null)
            {
                difficultyBarBgObj = new GameObject("DifficultyBarBackground");
                difficultyBarBgObj.transform.SetParent(bgObj.transform, false);
            }
            
            difficultyBarBackground = difficultyBarBgObj.GetComponent<Image>();
            if (difficultyBarBackground == null)
            {
                difficultyBarBackground = difficultyBarBgObj.AddComponent<Image>();
            }
            
            // Semi-transparent dark background for the bar
            difficultyBarBackground.color = new Color(0.2f, 0.2f, 0.2f, 0.5f);
            
            // Position at bottom of background
            RectTransform barBgRect = difficultyBarBgObj.GetComponent<RectTransform>();
            if (barBgRect == null)
            {
                barBgRect = difficultyBarBgObj.AddComponent<RectTransform>();
            }
            barBgRect.anchorMin = new Vector2(0, 0);
            barBgRect.anchorMax = new Vector2(1, 0);
            barBgRect.pivot = new Vector2(0, 0);
            barBgRect.anchoredPosition = new Vector2(5, 5);
            barBgRect.sizeDelta = new Vector2(-10, 15);
            
            // Ensure it's visible
            difficultyBarBgObj.SetActive(true);
        }
        else
        {
            difficultyBarBgObj = difficultyBarBackground.gameObject;
        }

        // Create difficulty blocks if empty
        bool needsBlocks = difficultyBlocks == null || difficultyBlocks.Count == 0;
        if (needsBlocks)
        {
            // Clear existing blocks
            difficultyBlocks.Clear();
            
            // Destroy any existing child blocks first
            List<GameObject> toDestroy = new List<GameObject>();
            for (int i = 0; i < difficultyBarBgObj.transform.childCount; i++)
            {
                Transform child = difficultyBarBgObj.transform.GetChild(i);
                if (child.name.Contains("DifficultyBlock"))
                {
                    toDestroy.Add(child.gameObject);
                }
            }
            foreach (GameObject obj in toDestroy)
            {
                if (Application.isPlaying)
                    UnityEngine.Object.Destroy(obj);
                else
                    UnityEngine.Object.DestroyImmediate(obj);
            }
            
            // Width comes from the laid-out rect; if the layout has not run, the rect can be zero
            // and the blocks get a negative width.
            float blockWidth = (difficultyBarBgObj.GetComponent<RectTransform>().rect.width - 10) / maxDifficultyLevel;
            float blockSpacing = 1f;
            
            for (int i = 0; i < maxDifficultyLevel; i++)
            {
                GameObject blockObj = new GameObject("DifficultyBlock_" + i);
                blockObj.transform.SetParent(difficultyBarBgObj.transform, false);
                
                Image block = blockObj.AddComponent<Image>();
                block.color = Color.red;
                block.enabled = false; // Start hidden, will show when difficulty increases
                
                RectTransform blockRect = blockObj.GetComponent<RectTransform>();
                blockRect.anchorMin = new Vector2(0, 0);
                blockRect.anchorMax = new Vector2(0, 1);
                blockRect.pivot = new Vector2(0, 0.5f);
                // With a 140 px bar, (140 - 10) / 10 gives 13 px per block, so block 3 starts at 5
                // + 3 * 14 = 47 px and is 12 px wide.
                blockRect.anchoredPosition = new Vector2(5 + (i * (blockWidth + blockSpacing)), 0);
                blockRect.sizeDelta = new Vector2(blockWidth - blockSpacing, -4);
                
                difficultyBlocks.Add(block);
            }
        }

        // Ensure all UI is active at the end
        if (bgObj != null)
        {
            bgObj.SetActive(true);
        }
        if (textObj != null)
        {
            textObj.SetActive(true);
        }
    }

    /// <summary>
    /// An assigned custom font is forced every frame while useCustomFont is on.
    /// </summary>
    void Update()
    {
        // Apply custom font if enabled and assigned (update each frame to ensure it's applied)
        if (GameSettings.useCustomFont && customFont != null && timerText != null)
        {
            if (timerText.font != customFont)
            {
                timerText.font = customFont;
            }
        }
        
        // Check for difficulty interval changes at runtime
        ApplyDifficultyInterval();
        
        // Update game time
        gameTime += Time.deltaTime;

        // Update timer display
        UpdateTimerDisplay();

        // Update flash effect
        if (flashTimer > 0)
        {
            flashTimer -= Time.deltaTime;
            // With flashTimer counting down from 1, sin(t * 20) gives about three swings between
            // the base and flash colours in one second.
            float flashProgress = Mathf.Sin(flashTimer * 20f) * 0.5f + 0.5f;
            if (timerText != null)
            {
                timerText.color = Color.Lerp(originalTextColor, flashColor, flashProgress);
            }
        }
        else if (timerText != null && timerText.color != originalTextColor)
        {
            timerText.color = originalTextColor;
        }

        // Update difficulty bar
        UpdateDifficultyBar();

        // Check if it's time to increase difficulty (skip if stopped, e.g., boss spawned)
        if (!difficultyIncreaseStopped && currentDifficultyLevel < maxDifficultyLevel && gameTime - lastDifficultyIncrease >= difficultyIncreaseInterval)
        {
            IncreaseDifficulty();
            lastDifficultyIncrease = gameTime;
        }
    }

    void UpdateTimerDisplay()
    {
        if (timerText == null) return;

        if (useMMSSFormat)
        {
            int minutes = Mathf.FloorToInt(gameTime / 60f);
            // 125.7 seconds gives 2 and 5, shown as "02:05".
            int seconds = Mathf.FloorToInt(gameTime % 60f);
            timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
        }
        else
        {
            timerText.text = gameTime.ToString("F1");
        }
    }

    void UpdateDifficultyBar()
    {
        if (difficultyBlocks == null || difficultyBlocks.Count == 0) return;

        // One block per difficulty level reached, so the bar stops when the level stops rising
        int blocksToShow = currentDifficultyLevel;
        blocksToShow = Mathf.Clamp(blocksToShow, 0, maxDifficultyLevel);

        // Update visibility of blocks
        for (int i = 0; i < difficultyBlocks.Count; i++)
        {
            if (difficultyBlocks[i] != null)
            {
                difficultyBlocks[i].enabled = (i < blocksToShow);
            }
        }
    }

    void IncreaseDifficulty()
    {
        // With no spawner the level does not go up, but lastDifficultyIncrease is still moved
        // forward by the caller.
        if (enemySpawner == null || currentDifficultyLevel >= maxDifficultyLevel) return;

        currentDifficultyLevel++;

        // Decrease spawn interval (enemies spawn faster)
        enemySpawner.spawnInterval -= spawnIntervalDecrease;
        // Spawning never gets faster than every 0.5 seconds; maxEnemies has no upper limit, but 10
        // steps of +2 add at most 20.
        if (enemySpawner.spawnInterval < 0.5f)
            enemySpawner.spawnInterval = 0.5f; // Minimum spawn interval

        // Increase max enemies
        enemySpawner.maxEnemies += maxEnemiesIncrease;

        // Visual feedback
        flashTimer = 1f;
        
        Debug.Log($"Difficulty increased to level {currentDifficultyLevel}! Spawn interval: {enemySpawner.spawnInterval:F2}s, Max enemies: {enemySpawner.maxEnemies}");
    }

    /// <summary>
    /// Gets the current game time
    /// </summary>
    public float GetGameTime()
    {
        return gameTime;
    }

    /// <summary>
    /// Gets the current difficulty level (0 to maxDifficultyLevel)
    /// </summary>
    public int GetDifficultyLevel()
    {
        return Mathf.Clamp(currentDifficultyLevel, 0, maxDifficultyLevel);
    }

    /// <summary>
    /// Resets the game timer
    /// </summary>
    public void ResetTimer()
    {
        // The level and the stop flag go back to the start with the spawner's values, so
        // difficulty rises again from zero.
        gameTime = 0f;
        lastDifficultyIncrease = 0f;
        currentDifficultyLevel = 0;
        difficultyIncreaseStopped = false;
        
        // Reset spawn settings
        if (enemySpawner != null)
        {
            enemySpawner.spawnInterval = initialSpawnInterval;
            enemySpawner.maxEnemies = initialMaxEnemies;
        }
    }

    /// <summary>
    /// Applies difficulty interval from GameSettings
    /// </summary>
    public void ApplyDifficultyInterval()
    {
        float newInterval = GameSettings.difficultyIncreaseInterval;
        // Called every frame, so the log line only appears when the setting has really changed.
        if (difficultyIncreaseInterval != newInterval)
        {
            difficultyIncreaseInterval = newInterval;
            Debug.Log($"GameTimer: Difficulty increase interval set to {difficultyIncreaseInterval} seconds");
        }
    }
    
    /// <summary>
    /// Stops difficulty increase (called when boss is spawned)
    /// </summary>
    public void StopDifficultyIncrease()
    {
        difficultyIncreaseStopped = true;
        Debug.Log("GameTimer: Difficulty increase stopped (boss spawned)");
    }
}
