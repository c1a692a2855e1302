using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class GameWinManager : MonoBehaviour
{
    [Header("UI References")]
    [Tooltip("The game win panel (will be created if null)")]
    public GameObject gameWinPanel;
    [Tooltip("The 'YOU WON' text (will be created if null)")]
    public Text gameWinText;
    [Tooltip("The 'YOU WON' visual sprite/image (from you_won asset)")]
    public Image youWonImage;
    [Tooltip("The 'YOU WON' sprite to display (assign in Inspector or leave null to auto-load)")]
    public Sprite youWonSprite;
    [Tooltip("Button to continue playing")]
    public Button continueButton;
    [Tooltip("Button to return to main menu")]
    public Button mainMenuButton;
    
    [Header("Fade Settings")]
    [Tooltip("Fade in duration (in seconds)")]
    public float fadeInDuration = 1f;
    [Tooltip("Color of the game win panel background")]
    public Color panelColor = new Color(0f, 0f, 0f, 0.9f);
    
    // Canvas the win screen is shown on
    private Canvas canvas;
    
    // Public property to check if game win is showing
    public bool IsGameWin => isGameWin;
    private Image panelImage;
    private CanvasGroup panelCanvasGroup;
    private bool isGameWin = false;
    
    void Update()
    {
        // Check if the boss is dead (only if win hasn't been triggered yet)
        if (!isGameWin && GameSettings.bossFightActive)
        {
            CheckBossDeath();
        }
    }
    
    void CheckBossDeath()
    {
        // Searched every frame while the boss fight is active. Only the first BossEnemy found is
        // checked.
        BossEnemy boss = Object.FindAnyObjectByType<BossEnemy>();
        if (boss != null)
        {
            Enemy bossEnemy = boss.GetComponent<Enemy>();
            // A maxHealth of 0 means the Enemy has not been set up yet. Skipping it stops a fresh
            // boss from counting as dead on its first frame.
            if (bossEnemy != null && bossEnemy.maxHealth > 0) // Ensure boss was initialized
            {
                // Check if boss is dead
                if (bossEnemy.IsDead() && !GameSettings.bossDefeated && !isGameWin)
                {
                    // Boss is defeated - trigger win screen
                    GameSettings.bossDefeated = true;
                    // Clearing bossFightActive stops Update from calling CheckBossDeath again
                    // after the win.
                    GameSettings.bossFightActive = false;
                    Debug.Log("GameWinManager: Boss defeated detected - triggering win screen");
                    Time.timeScale = 0f;
                    ShowGameWin();
                }
            }
        }
    }
    
    void Start()
    {
        // Find the existing "GameWin stuff" canvas
        GameObject gameWinCanvas = GameObject.Find("GameWin stuff");
        
        if (gameWinCanvas != null)
        {
            canvas = gameWinCanvas.GetComponent<Canvas>();
            if (canvas == null)
            {
                // Try to find canvas in parent
                canvas = gameWinCanvas.GetComponentInParent<Canvas>();
                if (canvas == null)
                {
                    // Create a new canvas if none found
                    GameObject canvasObj = new GameObject("GameWinCanvas");
                    canvas = canvasObj.AddComponent<Canvas>();
                    canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                    canvas.sortingOrder = 2000; // High priority to show over everything
                    canvasObj.AddComponent<CanvasScaler>();
                    canvasObj.AddComponent<GraphicRaycaster>();
                    // Moves the found object under the new canvas so its UI elements can render.
                    gameWinCanvas.transform.SetParent(canvas.transform, false);
                }
            }
            
            // Find buttons
            Button[] buttons = gameWinCanvas.GetComponentsInChildren<Button>();
            foreach (Button btn in buttons)
            {
                // Matches by substring on the button name. When several buttons match, the last
                // one in hierarchy order wins.
                if (btn.name.Contains("Continue") || btn.name.Contains("continue"))
                {
                    continueButton = btn;
                }
                else if (btn.name.Contains("Main Menu") || btn.name.Contains("MainMenu"))
                {
                    mainMenuButton = btn;
                }
            }
            
            // Find text
            Text[] texts = gameWinCanvas.GetComponentsInChildren<Text>(true);
            foreach (Text txt in texts)
            {
                // Names are lowercased so "GameWinText" and "You Won" match in any casing. The
                // first match is used.
                string nameLower = txt.name.ToLower();
                
                if (nameLower.Contains("gamewintext") || nameLower.Contains("you won"))
                {
                    gameWinText = txt;
                    gameWinText.text = "YOU WON";
                    break;
                }
            }
        }
    }
    
    // Force show win screen (for debugging or manual trigger)
    public void ShowGameWin()
    {
        // Pause background music when game is won
        BackgroundMusicManager musicManager = BackgroundMusicManager.GetInstance();
        if (musicManager != null)
        {
            musicManager.PauseMusic();
        }
        
        // If already showing the win screen, just ensure it's properly displayed
        if (isGameWin)
        {
            Debug.Log("GameWinManager: Already showing win screen, forcing update...");
            // Force update the win screen to ensure it's visible
            if (gameWinPanel != null)
            {
                gameWinPanel.SetActive(true);
                CanvasGroup cg = gameWinPanel.GetComponent<CanvasGroup>();
                if (cg != null)
                {
                    cg.alpha = 1f;
                    cg.interactable = true;
                    cg.blocksRaycasts = true;
                }
            }
            return;
        }
        
        isGameWin = true;
        
        Debug.Log("GameWinManager: ShowGameWin() called - setting up win screen");
        
        // Show cursor
        Cursor.visible = true;
        
        // Pause the game (but keep win screen visible)
        Time.timeScale = 0f;
        
        // Find canvas in parent, or create one
        canvas = GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            // No canvas, create one with very high priority
            GameObject canvasObj = new GameObject("GameWinCanvas");
            canvas = canvasObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Set to 3000 so the win screen draws above other overlay canvases, including the 2000
            // canvas that Start may create.
            canvas.sortingOrder = 3000; // Very high priority to ensure it's on top
            canvasObj.AddComponent<CanvasScaler>();
            canvasObj.AddComponent<GraphicRaycaster>();
            Debug.Log("GameWinManager: Created new canvas with high priority (3000)");
        }
        else
        {
            // Ensure existing canvas has high priority
            // Don't let pause menu or other systems override this
            canvas.sortingOrder = 3000;
            // Make sure the canvas has a GraphicRaycaster for button clicks to work
            if (canvas.GetComponent<GraphicRaycaster>() == null)
            {
                // Without a GraphicRaycaster on the canvas, the buttons get no pointer events.
                canvas.gameObject.AddComponent<GraphicRaycaster>();
            }
            // Ensure canvas is active
            canvas.gameObject.SetActive(true);
            Debug.Log("GameWinManager: Set canvas priority to 3000");
        }
        
        // Create or show the win panel
        SetupGameWinPanel();
        
        // Make sure panel is visible and active BEFORE fade starts
        if (gameWinPanel != null)
        {
            gameWinPanel.SetActive(true);
            // Ensure CanvasGroup starts at full alpha (fade will animate it)
            CanvasGroup cg = gameWinPanel.GetComponent<CanvasGroup>();
            if (cg == null)
            {
                cg = gameWinPanel.AddComponent<CanvasGroup>();
            }
            // FadeInGameWin reads panelCanvasGroup, so it must be set here even when the panel
            // came from the scene rather than from SetupGameWinPanel.
            panelCanvasGroup = cg;
            // Start at full alpha - FadeInGameWin will handle the fade
            cg.alpha = 1f;
            // The panel group itself does not take clicks during the fade. The buttons still
            // respond because their own groups ignore parent groups.
            cg.interactable = false; // Don't block interactions during fade
            cg.blocksRaycasts = false; // Don't block raycasts during fade
            Debug.Log("GameWinManager: Win panel forced visible");
        }
        
        // Setup buttons AFTER panel is active but BEFORE fade
        // This ensures buttons are on the same layer as YOU WON sprite
        SetupButtonsAboveFade();
        
        // Start fade in (background fade only, not texts or buttons)
        StartCoroutine(FadeInGameWin());
    }
    
    void SetupGameWinPanel()
    {
        // Create the game win panel if it doesn't exist
        if (gameWinPanel == null)
        {
            gameWinPanel = new GameObject("GameWinPanel");
            // Requires canvas to be set, which ShowGameWin does before calling this.
            gameWinPanel.transform.SetParent(canvas.transform, false);
            
            // Add background (fades)
            panelImage = gameWinPanel.AddComponent<Image>();
            panelImage.color = panelColor;
            // Enable raycastTarget so it can receive click events
            panelImage.raycastTarget = true;
            
            panelCanvasGroup = gameWinPanel.AddComponent<CanvasGroup>();
            panelCanvasGroup.blocksRaycasts = true;
        }
        
        // Ensure panel fills the screen
        RectTransform panelRect = gameWinPanel.GetComponent<RectTransform>();
        panelRect.anchorMin = Vector2.zero;
        panelRect.anchorMax = Vector2.one;
        panelRect.sizeDelta = Vector2.zero;
        panelRect.anchoredPosition = Vector2.zero;
        
        // Load you_won sprite if not assigned
        if (youWonSprite == null)
        {
            youWonSprite = Resources.Load<Sprite>("you_won");
            
            // If not in Resources, try to find by searching common sprite names
            if (youWonSprite == null)
            {
                // This fallback loads every Sprite under Resources and picks the first whose name
                // contains you_won or youwon, in any casing.
                Sprite[] sprites = Resources.LoadAll<Sprite>("");
                foreach (Sprite sprite in sprites)
                {
                    if (sprite.name.ToLower().Contains("you_won") || sprite.name.ToLower().Contains("youwon"))
                    {
                        youWonSprite = sprite;
                        break;
                    }
                }
            }
        }
        
        // Create YOU WON visual (using the you_won image)
        if (youWonSprite != null && youWonImage == null)
        {
            GameObject youWonObj = new GameObject("YouWonImage");
            youWonObj.transform.SetParent(gameWinPanel.transform, false);
            
            youWonImage = youWonObj.AddComponent<Image>();
            youWonImage.sprite = youWonSprite;
            youWonImage.preserveAspect = true;
            
            // Position at top of screen
            RectTransform youWonRect = youWonObj.GetComponent<RectTransform>();
            youWonRect.anchorMin = new Vector2(0.5f, 1f);
            youWonRect.anchorMax = new Vector2(0.5f, 1f);
            youWonRect.pivot = new Vector2(0.5f, 1f);
            // The pivot is at the top edge, so the 400-high image spans from 150 to 550 units
            // below the top of the canvas.
            youWonRect.anchoredPosition = new Vector2(0f, -150f);
            youWonRect.sizeDelta = new Vector2(1200f, 400f);
        }
        
        // Create "YOU WON" text if it doesn't exist (as fallback/additional text)
        if (gameWinText == null)
        {
            GameObject textObj = new GameObject("GameWinText");
            textObj.transform.SetParent(gameWinPanel.transform, false);
            
            gameWinText = textObj.AddComponent<Text>();
            gameWinText.text = "YOU WON";
            gameWinText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            gameWinText.fontSize = 72;
            gameWinText.color = Color.white;
            gameWinText.alignment = TextAnchor.MiddleCenter;
            gameWinText.fontStyle = FontStyle.Bold;
            
            RectTransform textRect = textObj.GetComponent<RectTransform>();
            textRect.anchorMin = new Vector2(0.5f, 0.5f);
            textRect.anchorMax = new Vector2(0.5f, 0.5f);
            textRect.pivot = new Vector2(0.5f, 0.5f);
            textRect.anchoredPosition = new Vector2(0f, 50f);
            textRect.sizeDelta = new Vector2(600f, 100f);
            
            // Hide text if sprite is available (sprite is more visual)
            if (youWonImage != null && youWonImage.sprite != null)
            {
                // The sprite takes the place of the text. The text object still exists as a
                // fallback for when no sprite loads.
                textObj.SetActive(false);
            }
        }
        else
        {
            // If text exists but we have sprite, hide text
            if (youWonImage != null && youWonImage.sprite != null)
            {
                gameWinText.gameObject.SetActive(false);
            }
        }
        
        // Create Continue button if it doesn't exist
        if (continueButton == null)
        {
            GameObject buttonObj = new GameObject("ContinueButton");
            buttonObj.transform.SetParent(gameWinPanel.transform, false);
            
            continueButton = buttonObj.AddComponent<Button>();
            Image buttonImage = buttonObj.AddComponent<Image>();
            buttonImage.color = new Color(0.2f, 0.6f, 0.2f, 1f);
            buttonImage.raycastTarget = true;
            
            GameObject buttonTextObj = new GameObject("Text");
            buttonTextObj.transform.SetParent(buttonObj.transform, false);
            
            Text buttonText = buttonTextObj.AddComponent<Text>();
            buttonText.text = "Continue";
            buttonText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            buttonText.fontSize = 24;
            buttonText.color = Color.white;
            buttonText.alignment = TextAnchor.MiddleCenter;
            
            RectTransform buttonRect = buttonObj.GetComponent<RectTransform>();
            buttonRect.anchorMin = new Vector2(0.5f, 0.5f);
            buttonRect.anchorMax = new Vector2(0.5f, 0.5f);
            buttonRect.pivot = new Vector2(0.5f, 0.5f);
            // The Continue and Main Menu buttons sit at x = -150 and x = 150. At a width of 200
            // each, they leave a 100-unit gap between them, 100 units below the centre.
            buttonRect.anchoredPosition = new Vector2(-150f, -100f);
            buttonRect.sizeDelta = new Vector2(200f, 60f);
            
            RectTransform buttonTextRect = buttonTextObj.GetComponent<RectTransform>();
            buttonTextRect.anchorMin = Vector2.zero;
            buttonTextRect.anchorMax = Vector2.one;
            buttonTextRect.sizeDelta = Vector2.zero;
            
            continueButton.onClick.AddListener(ContinueGame);
            
            // Ensure button starts fully visible and active
            buttonObj.SetActive(true);
            buttonImage.enabled = true;
            buttonText.enabled = true;
            // Ensure it's rendered on top
            buttonObj.transform.SetAsLastSibling();
            
            Debug.Log("GameWinManager: Created Continue button");
        }
        else
        {
            // Ensure existing button is always on top and visible
            continueButton.gameObject.SetActive(true);
            Image buttonImage = continueButton.GetComponent<Image>();
            if (buttonImage != null)
            {
                buttonImage.enabled = true;
            }
            continueButton.transform.SetAsLastSibling();
            Debug.Log("GameWinManager: Continue button already exists, ensuring it's active");
        }
        
        // Create Main Menu button if it doesn't exist
        if (mainMenuButton == null)
        {
            GameObject buttonObj = new GameObject("MainMenuButton");
            buttonObj.transform.SetParent(gameWinPanel.transform, false);
            
            mainMenuButton = buttonObj.AddComponent<Button>();
            Image buttonImage = buttonObj.AddComponent<Image>();
            buttonImage.color = new Color(0.6f, 0.2f, 0.2f, 1f);
            buttonImage.raycastTarget = true;
            
            GameObject buttonTextObj = new GameObject("Text");
            buttonTextObj.transform.SetParent(buttonObj.transform, false);
            
            Text buttonText = buttonTextObj.AddComponent<Text>();
            buttonText.text = "Main Menu";
            buttonText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            buttonText.fontSize = 24;
            buttonText.color = Color.white;
            buttonText.alignment = TextAnchor.MiddleCenter;
            
            RectTransform buttonRect = buttonObj.GetComponent<RectTransform>();
            buttonRect.anchorMin = new Vector2(0.5f, 0.5f);
            buttonRect.anchorMax = new Vector2(0.5f, 0.5f);
            buttonRect.pivot = new Vector2(0.5f, 0.5f);
            buttonRect.anchoredPosition = new Vector2(150f, -100f);
            buttonRect.sizeDelta = new Vector2(200f, 60f);
            
            RectTransform buttonTextRect = buttonTextObj.GetComponent<RectTransform>();
            buttonTextRect.anchorMin = Vector2.zero;
            buttonTextRect.anchorMax = Vector2.one;
            buttonTextRect.sizeDelta = Vector2.zero;
            
            mainMenuButton.onClick.AddListener(GoToMainMenu);
            
            // Ensure button starts fully visible and active
            buttonObj.SetActive(true);
            buttonImage.enabled = true;
            buttonText.enabled = true;
            // Ensure it's rendered on top
            buttonObj.transform.SetAsLastSibling();
            
            Debug.Log("GameWinManager: Created Main Menu button");
        }
        else
        {
            // Ensure existing button is always on top and visible
            mainMenuButton.gameObject.SetActive(true);
            Image buttonImage = mainMenuButton.GetComponent<Image>();
            if (buttonImage != null)
            {
                buttonImage.enabled = true;
            }
            mainMenuButton.transform.SetAsLastSibling();
            Debug.Log("GameWinManager: Main Menu button already exists, ensuring it's active");
        }
        
        // Ensure panel is active AFTER buttons are set up
        gameWinPanel.SetActive(true);
    }
    
    void SetupButtonsAboveFade()
    {
        // Ensure buttons are ready to display when YOU WON sprite shows
        // Buttons will appear AFTER the YOU WON sprite (on top of it)
        
        // Setup Continue Button - ensure it's active and interactive
        if (continueButton != null)
        {
            // Make sure it's a child of the panel (so it's hierarchically AFTER the sprite)
            if (continueButton.transform.parent != gameWinPanel.transform)
            {
                continueButton.transform.SetParent(gameWinPanel.transform, false);
            }
            
            // Set as LAST sibling so it appears AFTER (on top of) the YOU WON sprite
            continueButton.transform.SetAsLastSibling();
            continueButton.gameObject.SetActive(true);
            continueButton.enabled = true;
            
            // Ensure button is interactable
            continueButton.interactable = true;
            
            // Ensure button has proper raycast settings
            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(ContinueGame);
            
            // Ensure CanvasGroup allows interactions (no blocking during fade)
            CanvasGroup buttonCG = continueButton.GetComponent<CanvasGroup>();
            if (buttonCG == null)
            {
                buttonCG = continueButton.gameObject.AddComponent<CanvasGroup>();
            }
            buttonCG.blocksRaycasts = true;
            buttonCG.interactable = true;
            buttonCG.alpha = 1f; // Always visible
            // ignoreParentGroups keeps the panel CanvasGroup's fading alpha and its interactable =
            // false from reaching the button, so the button stays clickable and fully opaque while
            // the background fades.
            buttonCG.ignoreParentGroups = true;
            
            // Ensure button image and components are fully visible and interactable
            Image buttonImage = continueButton.GetComponent<Image>();
            if (buttonImage != null)
            {
                // Only alpha is forced to 1; the button keeps its RGB tint.
                buttonImage.color = new Color(buttonImage.color.r, buttonImage.color.g, buttonImage.color.b, 1f);
                buttonImage.raycastTarget = true; // Ensure raycast target for clicks
            }
            
            // Ensure text is also visible
            Text buttonText = continueButton.GetComponentInChildren<Text>();
            if (buttonText != null)
            {
                // Make sure button text has its own CanvasGroup to stay visible
                CanvasGroup textCG = buttonText.GetComponent<CanvasGroup>();
                if (textCG == null)
                {
                    textCG = buttonText.gameObject.AddComponent<CanvasGroup>();
                }
                textCG.alpha = 1f;
                // The text gets its own group that ignores parents, so the panel fade does not dim
                // the label during the fade.
                textCG.ignoreParentGroups = true;
            }
        }
        
        // Setup Main Menu Button - ensure it's active and interactive
        if (mainMenuButton != null)
        {
            // Make sure it's a child of the panel (so it's hierarchically AFTER the sprite)
            if (mainMenuButton.transform.parent != gameWinPanel.transform)
            {
                mainMenuButton.transform.SetParent(gameWinPanel.transform, false);
            }
            
            // Set as LAST sibling so it appears AFTER (on top of) the YOU WON sprite
            mainMenuButton.transform.SetAsLastSibling();
            mainMenuButton.gameObject.SetActive(true);
            mainMenuButton.enabled = true;
            
            // Ensure button is interactable
            mainMenuButton.interactable = true;
            
            // Ensure button has proper raycast settings
            mainMenuButton.onClick.RemoveAllListeners();
            mainMenuButton.onClick.AddListener(GoToMainMenu);
            
            // Ensure CanvasGroup allows interactions (no blocking during fade)
            CanvasGroup buttonCG = mainMenuButton.GetComponent<CanvasGroup>();
            if (buttonCG == null)
            {
                buttonCG = mainMenuButton.gameObject.AddComponent<CanvasGroup>();
            }
            buttonCG.blocksRaycasts = true;
            buttonCG.interactable = true;
            buttonCG.alpha = 1f; // Always visible
            buttonCG.ignoreParentGroups = true;
            
            // Ensure button image and components are fully visible and interactable
            Image buttonImage = mainMenuButton.GetComponent<Image>();
            if (buttonImage != null)
            {
                buttonImage.color = new Color(buttonImage.color.r, buttonImage.color.g, buttonImage.color.b, 1f);
                buttonImage.raycastTarget = true; // Ensure raycast target for clicks
            }
            
            // Ensure text is also visible
            Text buttonText = mainMenuButton.GetComponentInChildren<Text>();
            if (buttonText != null)
            {
                // Make sure button text has its own CanvasGroup to stay visible
                CanvasGroup textCG = buttonText.GetComponent<CanvasGroup>();
                if (textCG == null)
                {
                    textCG = buttonText.gameObject.AddComponent<CanvasGroup>();
                }
                textCG.alpha = 1f;
                textCG.ignoreParentGroups = true;
            }
        }
        
        Debug.Log("GameWinManager: Buttons setup on same layer as YOU WON sprite - not darkened");
    }
    
    IEnumerator FadeInGameWin()
    {
        // Start from 30% visibility so buttons show immediately and fade is visible
        panelCanvasGroup.alpha = 0.3f;
        
        float timer = 0f;
        // Uses unscaled delta time because Time.timeScale is 0 while the win screen shows; with
        // scaled time the timer would never advance and the loop would never end. A fadeInDuration
        // of zero or less skips the loop, leaving the alpha at 1.
        while (timer < fadeInDuration)
        {
            timer += Time.unscaledDeltaTime;
            // Fade from 30% to 100%
            panelCanvasGroup.alpha = Mathf.Lerp(0.3f, 1f, timer / fadeInDuration);
            yield return null;
        }
        
        // Snaps to exactly 1 because the loop exits on the time check, not on the alpha value.
        panelCanvasGroup.alpha = 1f;
    }
    
    public void ContinueGame()
    {
        Debug.Log("ContinueGame called - resuming game");
        
        // Resume game
        Time.timeScale = 1f;
        // Resume the background music that ShowGameWin paused
        BackgroundMusicManager musicManager = BackgroundMusicManager.GetInstance();
        if (musicManager != null)
        {
            musicManager.PlayMusic();
        }
        // Clearing the flag lets a later call to ShowGameWin run full setup again. bossFightActive
        // stays false, so Update will not trigger it by itself.
        isGameWin = false;
        
        // Hide the win panel
        if (gameWinPanel != null)
        {
            gameWinPanel.SetActive(false);
        }
        
        // Hide canvas
        if (canvas != null)
        {
            // This hides the whole canvas. If it is shared with other UI, that UI is hidden too,
            // and a later ShowGameWin re-activates the canvas.
            canvas.gameObject.SetActive(false);
        }
        
        // Hide buttons
        if (continueButton != null)
        {
            continueButton.gameObject.SetActive(false);
        }
        if (mainMenuButton != null)
        {
            mainMenuButton.gameObject.SetActive(false);
        }
        
        // Let spawners continue spawning
        EnemySpawner[] spawners = Object.FindObjectsByType<EnemySpawner>(FindObjectsSortMode.None);
        foreach (EnemySpawner spawner in spawners)
        {
            if (spawner != null)
            {
                // Spawners are enabled explicitly, so play continues with enemies after the win.
                spawner.enabled = true; // Keep enemies spawning
            }
        }
        
        BatSpawner[] batSpawners = Object.FindObjectsByType<BatSpawner>(FindObjectsSortMode.None);
        foreach (BatSpawner batSpawner in batSpawners)
        {
            if (batSpawner != null)
            {
                batSpawner.enabled = true; // Keep bats spawning
            }
        }
    }
    
    public void GoToMainMenu()
    {
        Debug.Log("GoToMainMenu called");
        // Reset game settings
        GameSettings.ResetToDefaults();
        
        // Resume time before loading scene
        Time.timeScale = 1f;
        isGameWin = false;
        
        // Stop any coroutines
        StopAllCoroutines();
        
        // Load main menu (build index 0)
        SceneManager.LoadScene(0);
    }
    
}
