/*
 * Draws a minimap panel in the top-left corner of the screen, with a player dot, one dot per enemy
 * and a health bar placed below it. Start finds the player and builds any missing UI pieces under
 * a Canvas. Each Update then maps the x/y world position of the player and of each Enemy found in
 * the scene onto the panel. The mapping subtracts mapCenter, divides by half of mapSize, clamps to
 * [-1, 1] and scales by half of minimapSize. Enemy dots are pooled in two parallel lists that grow
 * or shrink each frame to match the number of enemies found.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Minimap : MonoBehaviour
{
    [Header("References")]
    [Tooltip("The player transform to track")]
    public Transform player;
    
    [Tooltip("The minimap image/panel (UI Image component)")]
    public Image minimapImage;
    
    [Tooltip("The player dot indicator (UI Image component)")]
    public Image playerDot;
    
    [Header("Map Settings")]
    [Tooltip("Size of the entire map in world units")]
    public Vector2 mapSize = new Vector2(100, 100);
    
    [Tooltip("Position of the map's center in world space")]
    public Vector2 mapCenter = Vector2.zero;
    
    [Header("UI Settings")]
    [Tooltip("Size of the minimap on screen (in pixels)")]
    public Vector2 minimapSize = new Vector2(200, 200);
    
    [Tooltip("Color of the minimap background")]
    public Color minimapBackgroundColor = new Color(0.2f, 0.3f, 0.2f, 0.8f);
    
    [Tooltip("Color of the player dot")]
    public Color playerDotColor = Color.red;
    
    [Tooltip("Size of the player dot (in pixels)")]
    public float playerDotSize = 8f;
    
    [Header("Health Bar Settings")]
    [Tooltip("Health bar component (will be created if null)")]
    public HealthBar healthBar;
    
    [Tooltip("Size of the health bar (in pixels)")]
    public Vector2 healthBarSize = new Vector2(200, 20);
    
    [Tooltip("Spacing between minimap and health bar")]
    public float healthBarSpacing = 10f;
    
    [Header("Enemy Display Settings")]
    [Tooltip("Color of enemy dots on minimap")]
    public Color enemyDotColor = Color.red;
    
    [Tooltip("Size of enemy dots (in pixels)")]
    public float enemyDotSize = 6f;
    
    // Store enemy dots
    private List<Image> enemyDots = new List<Image>();
    /// <summary>
    /// Parallel to enemyDots: index i in both lists is the same dot, so every add and every remove
    /// must touch both lists together.
    /// </summary>
    private List<RectTransform> enemyDotRects = new List<RectTransform>();
    
    private RectTransform minimapRect;
    private RectTransform playerDotRect;
    
    void Start()
    {
        // Auto-find player if not assigned
        if (player == null)
        {
            // The tag lookup comes first and the name "player" is the fallback. If neither finds
            // anything, player stays null and Update returns early every frame.
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj == null)
            {
                playerObj = GameObject.Find("player");
            }
            if (playerObj != null)
            {
                player = playerObj.transform;
            }
        }
        
        SetupMinimap();
    }
    
    void SetupMinimap()
    {
        // First, ensure we have a Canvas
        Canvas canvas = FindAnyObjectByType<Canvas>();
        // This reuses whichever Canvas is found first. A new Canvas is created only when the scene
        // has none.
        if (canvas == null)
        {
            GameObject canvasObj = new GameObject("MinimapCanvas");
            canvas = canvasObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Order 50 is set in both branches, so an existing canvas's sorting order is
            // overwritten as well.
            canvas.sortingOrder = 50;
            
            CanvasScaler scaler = canvasObj.AddComponent<CanvasScaler>();
            GraphicRaycaster raycaster = canvasObj.AddComponent<GraphicRaycaster>();
        }
        else
        {
            // Ensure existing canvas has proper sorting order
            canvas.sortingOrder = 50;
        }
        
        // Ensure the canvas's CanvasGroup does not ignore parent groups
        CanvasGroup mainCanvasGroup = canvas.GetComponent<CanvasGroup>();
        // The flag is only cleared here, never set. A canvas without a CanvasGroup is left as it
        // is.
        if (mainCanvasGroup != null && mainCanvasGroup.ignoreParentGroups)
        {
            mainCanvasGroup.ignoreParentGroups = false;
        }
        
        // Setup minimap panel
        if (minimapImage == null)
        {
            GameObject minimapObj = new GameObject("MinimapPanel");
            minimapObj.transform.SetParent(canvas.transform, false);
            minimapImage = minimapObj.AddComponent<Image>();
            minimapImage.color = minimapBackgroundColor;
        }
        
        // The layout below is applied to an assigned panel too, so its anchors, position and size
        // in the scene are replaced.
        minimapRect = minimapImage.GetComponent<RectTransform>();
        // Anchor to top-left
        minimapRect.anchorMin = new Vector2(0, 1);
        minimapRect.anchorMax = new Vector2(0, 1);
        minimapRect.pivot = new Vector2(0, 1);
        // Anchor and pivot are both at the top-left, so (10, -10) puts the panel's top-left corner
        // 10px right of and 10px below the canvas corner.
        minimapRect.anchoredPosition = new Vector2(10, -10); // Small margin from edges
        minimapRect.sizeDelta = minimapSize;
        
        // Setup player dot
        if (playerDot == null)
        {
            GameObject dotObj = new GameObject("PlayerDot");
            // The dot is parented to the panel, so its anchoredPosition is measured inside the
            // panel.
            dotObj.transform.SetParent(minimapImage.transform, false);
            playerDot = dotObj.AddComponent<Image>();
            playerDot.color = playerDotColor;
        }
        
        playerDotRect = playerDot.GetComponent<RectTransform>();
        // With the anchor and pivot at the centre, an anchoredPosition of (0,0) is the panel
        // centre, which matches the [-1, 1] mapping in UpdatePlayerDot.
        playerDotRect.anchorMin = new Vector2(0.5f, 0.5f);
        playerDotRect.anchorMax = new Vector2(0.5f, 0.5f);
        playerDotRect.pivot = new Vector2(0.5f, 0.5f);
        playerDotRect.sizeDelta = new Vector2(playerDotSize, playerDotSize);
        
        // Setup health bar
        SetupHealthBar(canvas);
    }
    
    void SetupHealthBar(Canvas canvas)
    {
        // Create health bar if not assigned
        if (healthBar == null)
        {
            GameObject healthBarObj = new GameObject("HealthBar");
            healthBarObj.transform.SetParent(canvas.transform, false);
            healthBar = healthBarObj.AddComponent<HealthBar>();
        }
        
        // Position health bar below minimap
        RectTransform healthBarRect = healthBar.GetComponent<RectTransform>();
        // A GameObject made with new GameObject has a plain Transform, so
        // GetComponent<RectTransform> can return null. Adding a RectTransform replaces that
        // Transform.
        if (healthBarRect == null)
        {
            healthBarRect = healthBar.gameObject.AddComponent<RectTransform>();
        }
        
        healthBarRect.anchorMin = new Vector2(0, 1);
        healthBarRect.anchorMax = new Vector2(0, 1);
        healthBarRect.pivot = new Vector2(0, 1);
        // With the defaults (minimapSize.y 200, spacing 10), y = -200 - 10 - 10 = -220. The panel
        // spans -10 to -210, so a 10px gap is left above the bar.
        healthBarRect.anchoredPosition = new Vector2(10, -minimapSize.y - healthBarSpacing - 10);
        healthBarRect.sizeDelta = healthBarSize;
    }
    
    void Update()
    {
        // Update skips the whole frame, including the enemy dots, when the player was never found.
        if (player == null || minimapImage == null || playerDot == null)
            return;
        
        UpdatePlayerDot();
        UpdateEnemyDots();
    }
    
    void UpdatePlayerDot()
    {
        // Convert world position to minimap position
        Vector2 worldPos = new Vector2(player.position.x, player.position.y);
        // Only x and y are used, so world z has no effect on the minimap.
        Vector2 relativePos = worldPos - mapCenter;
        
        // Normalize to -1 to 1 range based on map size
        float normalizedX = relativePos.x / (mapSize.x / 2f);
        float normalizedY = relativePos.y / (mapSize.y / 2f);
        
        // Clamp to map bounds
        normalizedX = Mathf.Clamp(normalizedX, -1f, 1f);
        normalizedY = Mathf.Clamp(normalizedY, -1f, 1f);
        
        // Convert to minimap UI space (centered at minimap center)
        float uiX = normalizedX * (minimapSize.x / 2f);
        float uiY = normalizedY * (minimapSize.y / 2f);
        
        // Set player dot position (centered at minimap center)
        playerDotRect.anchoredPosition = new Vector2(uiX, uiY);
    }
    
    void UpdateEnemyDots()
    {
        // Find all enemies in the scene
        Enemy[] enemies = FindObjectsByType<Enemy>(FindObjectsSortMode.None);
        
        // Ensure we have enough enemy dots
        while (enemyDots.Count < enemies.Length)
        {
            // New dots are created until there is one per enemy. The loop only appends to the
            // pool, so existing dots are reused.
            CreateEnemyDot();
        }
        
        // Remove extra dots if enemies were killed
        while (enemyDots.Count > enemies.Length)
        {
            // Dots are removed from the end, so the remaining indices still line up with the start
            // of the enemies array.
            int lastIndex = enemyDots.Count - 1;
            // The dot object may already have been destroyed elsewhere. In that case only the list
            // entries are removed.
            if (enemyDots[lastIndex] != null)
            {
                Destroy(enemyDots[lastIndex].gameObject);
            }
            enemyDots.RemoveAt(lastIndex);
            enemyDotRects.RemoveAt(lastIndex);
        }
        
        // Update positions for all enemies
        for (int i = 0; i < enemies.Length; i++)
        {
            // A null or dead enemy keeps its slot. Its dot is hidden and not moved this frame.
            if (enemies[i] == null || enemies[i].IsDead())
            {
                // The slot keeps its index, so the enemy after it still maps to dot i + 1.
                if (enemyDots[i] != null) enemyDots[i].gameObject.SetActive(false);
                continue;
            }
            
            // Convert world position to minimap position
            Vector2 worldPos = new Vector2(enemies[i].transform.position.x, enemies[i].transform.position.y);
            Vector2 relativePos = worldPos - mapCenter;
            
            // Normalize to -1 to 1 range based on map size
            float normalizedX = relativePos.x / (mapSize.x / 2f);
            float normalizedY = relativePos.y / (mapSize.y / 2f);
            
            // Clamp to map bounds
            normalizedX = Mathf.Clamp(normalizedX, -1f, 1f);
            normalizedY = Mathf.Clamp(normalizedY, -1f, 1f);
            
            // Convert to minimap UI space
            float uiX = normalizedX * (minimapSize.x / 2f);
            float uiY = normalizedY * (minimapSize.y / 2f);
            
            // Set enemy dot position
            if (i < enemyDotRects.Count && enemyDotRects[i] != null)
            {
                // Dots are matched to enemies by index only, and the search does not sort its
                // results. The dot is therefore reactivated here in case an earlier frame hid it
                // for a dead enemy in the same slot.
                enemyDotRects[i].anchoredPosition = new Vector2(uiX, uiY);
                enemyDots[i].gameObject.SetActive(true);
            }
        }
        
        // Hide any remaining dots
        for (int i = enemies.Length; i < enemyDots.Count; i++)
        {
            if (enemyDots[i] != null)
            {
                enemyDots[i].gameObject.SetActive(false);
            }
        }
    }
    
    void CreateEnemyDot()
    {
        GameObject dotObj = new GameObject("EnemyDot");
        // Enemy dots use the same centred anchor and pivot as the player dot, so the same uiX/uiY
        // mapping applies to them.
        dotObj.transform.SetParent(minimapImage.transform, false);
        Image dotImage = dotObj.AddComponent<Image>();
        dotImage.color = enemyDotColor;
        
        RectTransform dotRect = dotObj.GetComponent<RectTransform>();
        dotRect.anchorMin = new Vector2(0.5f, 0.5f);
        dotRect.anchorMax = new Vector2(0.5f, 0.5f);
        dotRect.pivot = new Vector2(0.5f, 0.5f);
        dotRect.sizeDelta = new Vector2(enemyDotSize, enemyDotSize);
        
        // Both lists are appended at once, which keeps indices aligned for the trimming loop in
        // UpdateEnemyDots.
        enemyDots.Add(dotImage);
        enemyDotRects.Add(dotRect);
    }
    
    // Method to set map bounds from an external source
    public void SetMapBounds(Vector2 size, Vector2 center)
    {
        // Both dot updates read these fields every frame, so new bounds take effect on the next
        // Update without rebuilding any dots.
        mapSize = size;
        mapCenter = center;
    }
}
