/*
 * Builds and drives an on-screen boss health bar. Initialize, given the boss's Enemy, creates a
 * top-centre panel with a dark background, twenty block images and a "BOSS" label, then draws the
 * current health. Each frame Update redraws the blocks from current and maximum health. Once the
 * enemy is gone or dead, it pauses time, shows the win screen through a GameWinManager and
 * destroys the bar. The static GameSettings.bossDefeated flag is shared with BossEnemy, so only
 * the first of them to see the death shows the win screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BossHealthBar : MonoBehaviour
{
    [Header("Health Bar Settings")]
    [Tooltip("Color when health is high (>66%)")]
    public Color healthyColor = new Color(0.8f, 0f, 0f, 1f); // Red
    
    [Tooltip("Color when health is medium (33-66%)")]
    public Color mediumColor = new Color(0.6f, 0f, 0f, 1f); // Dark red
    
    [Tooltip("Color when health is low (<=33%)")]
    public Color lowColor = new Color(0.4f, 0f, 0f, 1f); // Very dark red
    
    /// <summary>
    /// Null until Initialize runs, and Update reads a null here as a destroyed boss, so Initialize
    /// must run before this component's first Update.
    /// </summary>
    private Enemy enemy;
    private Image healthBarBackground;
    private Text bossText;
    private RectTransform rectTransform;
    
    // Health blocks
    private List<Image> healthBlocks = new List<Image>();
    /// <summary>
    /// Serves both as the number of images built and as the divisor in the fill count, so changing
    /// it resizes and rescales the blocks together.
    /// </summary>
    private int maxHealthBlocks = 20; // 20 blocks = 5% per block

    /// <summary>
    /// Each call builds a new background, blocks and label under this object, so it is meant to run
    /// once.
    /// </summary>
    public void Initialize(Enemy bossEnemy)
    {
        enemy = bossEnemy;

        // Setup RectTransform
        rectTransform = GetComponent<RectTransform>();
        if (rectTransform == null)
        {
            rectTransform = gameObject.AddComponent<RectTransform>();
        }

        // Position at top center of screen
        rectTransform.anchorMin = new Vector2(0.5f, 1f);
        rectTransform.anchorMax = new Vector2(0.5f, 1f);
        rectTransform.pivot = new Vector2(0.5f, 1f);
        // Anchor and pivot both sit at the top centre, so the bar hangs 20 units below the
        // screen's top edge and stays centred at any width.
        rectTransform.anchoredPosition = new Vector2(0f, -20f);
        rectTransform.sizeDelta = new Vector2(480f, 48f); // Larger health bar

        // Create background (dark)
        GameObject bgObj = new GameObject("HealthBarBackground");
        bgObj.transform.SetParent(transform, false);
        healthBarBackground = bgObj.AddComponent<Image>();
        healthBarBackground.color = new Color(0.2f, 0f, 0f, 0.8f); // Dark red background

        RectTransform bgRect = bgObj.GetComponent<RectTransform>();
        if (bgRect == null)
        {
            bgRect = bgObj.AddComponent<RectTransform>();
        }
        // Full-stretch anchors with a zero sizeDelta make the background fill the 480 by 48 bar;
        // SetupHealthBlocks reads this width, so this must happen before it is called.
        bgRect.anchorMin = Vector2.zero;
        bgRect.anchorMax = Vector2.one;
        bgRect.sizeDelta = Vector2.zero;
        bgRect.anchoredPosition = Vector2.zero;
        
        // Setup health blocks (20 blocks = 5% per block)
        SetupHealthBlocks(bgObj);
        
        // Create "BOSS" text on the bar itself
        GameObject textObj = new GameObject("BossText");
        textObj.transform.SetParent(bgObj.transform, false);
        bossText = textObj.AddComponent<Text>();
        bossText.text = "BOSS";
        bossText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
        bossText.fontSize = 24;
        bossText.color = Color.white;
        bossText.alignment = TextAnchor.MiddleCenter;
        bossText.fontStyle = FontStyle.Bold;

        // Add outline
        Outline outline = textObj.AddComponent<Outline>();
        outline.effectColor = Color.black;
        outline.effectDistance = new Vector2(2, 2);

        RectTransform textRect = textObj.GetComponent<RectTransform>();
        if (textRect == null)
        {
            textRect = textObj.AddComponent<RectTransform>();
        }
        textRect.anchorMin = Vector2.zero;
        textRect.anchorMax = Vector2.one;
        textRect.sizeDelta = Vector2.zero;
        textRect.anchoredPosition = Vector2.zero;

        // Put text above the health blocks
        textObj.transform.SetAsLastSibling();
        
        UpdateHealthBar();
    }
    
    private void SetupHealthBlocks(GameObject parent)
    {
        healthBlocks.Clear();
        
        RectTransform parentRect = parent.GetComponent<RectTransform>();
        float parentWidth = parentRect.rect.width;
        // With a 480-wide background, blockWidth is (480 - 10) / 20 = 23.5, so block 0 starts at x
        // 5 and block 19 at 5 + 19 * 23.5 = 451.5, ending at 474 once the 1-unit gap is taken off.
        float blockWidth = (parentWidth - 10f) / maxHealthBlocks; // Account for padding
        float gap = 1f; // Gap between blocks
        
        for (int i = 0; i < maxHealthBlocks; i++)
        {
            GameObject blockObj = new GameObject("BossHealthBlock_" + i);
            blockObj.transform.SetParent(parent.transform, false);
            
            Image blockImage = blockObj.AddComponent<Image>();
            blockImage.color = healthyColor;
            blockImage.enabled = true;
            
            RectTransform blockRect = blockObj.GetComponent<RectTransform>();
            // Anchored to the left edge and stretched over the full height, so the x of
            // anchoredPosition is the offset from the left and the -4 height trims 2 units top and
            // bottom.
            blockRect.anchorMin = new Vector2(0f, 0f);
            blockRect.anchorMax = new Vector2(0f, 1f);
            blockRect.pivot = new Vector2(0f, 0.5f);
            
            // Position from left, accounting for gaps and padding
            float xPos = 5f + i * blockWidth;
            blockRect.anchoredPosition = new Vector2(xPos, 0f);
            blockRect.sizeDelta = new Vector2(blockWidth - gap, -4f); // Slight vertical padding
            
            healthBlocks.Add(blockImage);
        }
    }

    void Update()
    {
        // Unity's null check is also true for an Enemy whose object was destroyed, so a boss
        // removed from the scene counts as defeated.
        if (enemy == null)
        {
            // Enemy was destroyed, trigger victory
            TriggerWinScreen();
            Destroy(gameObject);
            return;
        }
        
        // Check if boss is dead
        if (enemy.IsDead() || enemy.currentHealth <= 0)
        {
            TriggerWinScreen();
            Destroy(gameObject);
            return;
        }

        UpdateHealthBar();
    }
    
    private void TriggerWinScreen()
    {
        // Whichever of this and BossEnemy.Update sees the death first pauses time and shows the
        // win screen; later calls return here.
        if (GameSettings.bossDefeated) return; // Already triggered
        
        GameSettings.bossDefeated = true;
        GameSettings.bossFightActive = false;
        Debug.Log("BossHealthBar: Boss defeated - triggering win screen");
        
        // Pause game immediately
        Time.timeScale = 0f;
        
        // Find or create GameWinManager and show victory immediately
        GameWinManager winManager = Object.FindAnyObjectByType<GameWinManager>();
        if (winManager == null)
        {
            GameObject winManagerObj = new GameObject("GameWinManager");
            winManager = winManagerObj.AddComponent<GameWinManager>();
            Debug.Log("BossHealthBar: Created GameWinManager");
        }
        
        // Show win screen directly (don't wait for manager to check)
        if (winManager != null)
        {
            winManager.ShowGameWin();
            Debug.Log("BossHealthBar: Called ShowGameWin()");
        }
    }

    private void UpdateHealthBar()
    {
        if (healthBlocks == null || healthBlocks.Count == 0 || enemy == null) return;

        // A maximum of zero or less gives 0% rather than a division by zero. Example: 51 of 100
        // gives 0.51, and ceil(0.51 * 20) = ceil(10.2) = 11 blocks. Rounding up keeps one block
        // for any health above zero (1 of 100 gives ceil(0.2) = 1), while zero or negative health
        // shows none.
        float healthPercent = enemy.maxHealth > 0 ? (float)enemy.currentHealth / enemy.maxHealth : 0f;
        
        // Calculate how many blocks should be filled based on health percentage
        // Each block = 5% of health
        int blocksToFill = Mathf.CeilToInt(healthPercent * maxHealthBlocks);
        
        // Change color based on health
        Color barColor;
        // Both bounds are inclusive, so exactly 33% is low and exactly 66% is medium.
        if (healthPercent <= 0.33f)
        {
            barColor = lowColor;
        }
        else if (healthPercent <= 0.66f)
        {
            barColor = mediumColor;
        }
        else
        {
            barColor = healthyColor;
        }
        
        // Update blocks based on health percentage
        for (int i = 0; i < healthBlocks.Count; i++)
        {
            if (healthBlocks[i] != null)
            {
                // Enable/disable blocks based on health
                healthBlocks[i].enabled = i < blocksToFill;
                if (healthBlocks[i].enabled)
                {
                    healthBlocks[i].color = barColor;
                }
            }
        }
    }
}
