using UnityEngine;

/// <summary>
/// Sets up a boss at run time: makes sure BossAI exists, builds the health bar, and handles defeat
/// once through GameSettings.bossDefeated.
/// </summary>
public class BossEnemy : MonoBehaviour
{
    private Enemy enemy;
    private BossHealthBar healthBar;
    private bool initialized = false;

    public void Initialize()
    {
        // The guard stays on even when Enemy is missing, so a later call does not retry.
        if (initialized) return;
        initialized = true;

        // Get Enemy component
        enemy = GetComponent<Enemy>();
        if (enemy == null)
        {
            Debug.LogError("BossEnemy: Enemy component not found! Make sure the boss has an Enemy component.");
            return;
        }

        Debug.Log($"BossEnemy: Initializing boss with {enemy.maxHealth} health");

        // Add boss AI if needed
        if (GetComponent<BossAI>() == null)
        {
            gameObject.AddComponent<BossAI>();
            Debug.Log("BossEnemy: Added BossAI component");
        }

        // Create health bar
        CreateHealthBar();
        Debug.Log("BossEnemy: Health bar created");
    }

    private void CreateHealthBar()
    {
        // Find or create Canvas
        Canvas canvas = Object.FindAnyObjectByType<Canvas>();
        if (canvas == null)
        {
            GameObject canvasObj = new GameObject("BossHealthBarCanvas");
            canvas = canvasObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 1000;
            canvasObj.AddComponent<UnityEngine.UI.CanvasScaler>();
            canvasObj.AddComponent<UnityEngine.UI.GraphicRaycaster>();
        }

        // Create health bar UI
        GameObject healthBarObj = new GameObject("BossHealthBar");
        healthBarObj.transform.SetParent(canvas.transform, false);
        healthBar = healthBarObj.AddComponent<BossHealthBar>();
        healthBar.Initialize(enemy);
    }
    
    void Update()
    {
        if (enemy == null)
            return;
        
        // Check if boss is dead
        if (enemy.IsDead() || enemy.currentHealth <= 0)
        {
            // Trigger victory screen
            if (!GameSettings.bossDefeated) // Only trigger once
            {
                GameSettings.bossDefeated = true;
                GameSettings.bossFightActive = false;
                Debug.Log("BossEnemy: Boss defeated! Pausing game and showing victory screen.");
                
                // Pause game immediately (like upgrade panel does)
                Time.timeScale = 0f;
                
                // Close upgrade panel if it's open
                UpgradePanel upgradePanel = Object.FindAnyObjectByType<UpgradePanel>();
                if (upgradePanel != null && upgradePanel.panelObject != null && upgradePanel.panelObject.activeSelf)
                {
                    upgradePanel.panelObject.SetActive(false);
                    // Set again after hiding the panel in case its hiding code changes timeScale.
                    Time.timeScale = 0f; // Ensure pause after closing
                    Debug.Log("BossEnemy: Closed upgrade panel to show win screen");
                }
                
                // Find or create GameWinManager immediately
                ShowWinScreenImmediately();
            }
            
            // Destroy health bar if it exists
            if (healthBar != null)
            {
                Destroy(healthBar.gameObject);
            }
            
            // Destroy this component (boss is dead)
            Destroy(this);
        }
    }
    
    private void ShowWinScreenImmediately()
    {
        // Find or create GameWinManager
        GameWinManager winManager = Object.FindAnyObjectByType<GameWinManager>();
        if (winManager == null)
        {
            GameObject winManagerObj = new GameObject("GameWinManager");
            winManager = winManagerObj.AddComponent<GameWinManager>();
            Debug.Log("BossEnemy: Created GameWinManager");
        }
        
        // Show win screen directly (don't wait for manager to check)
        // This ensures it shows immediately when boss dies
        if (winManager != null)
        {
            winManager.ShowGameWin();
            Debug.Log("BossEnemy: Called ShowGameWin() - same as Y key trigger");
        }
        else
        {
            Debug.LogError("BossEnemy: GameWinManager is null after creation!");
        }
    }
}
