using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the death screen: Start finds or builds the canvas, panel, banner and buttons and hides
/// them, and ShowGameOver pauses play and reveals them. Every missing piece is created in code, so
/// the scene needs no prior setup.
/// </summary>
public class GameOverManager : MonoBehaviour
{
    [Header("UI References")]
    [Tooltip("The game over panel (will be created if null)")]
    public GameObject gameOverPanel;
    [Tooltip("The 'YOU DIED' text (will be created if null)")]
    public Text gameOverText;
    [Tooltip("The 'YOU DIED' visual sprite/image (from you_died asset)")]
    public Image youDiedImage;
    [Tooltip("The 'YOU DIED' sprite to display (assign in Inspector or leave null to auto-load)")]
    public Sprite youDiedSprite;
    [Tooltip("Button to return to main menu")]
    public Button mainMenuButton;
    [Tooltip("Button to restart the game")]
    public Button restartButton;
    
    private Canvas canvas;
    private Image panelImage;
    private CanvasGroup panelCanvasGroup;
    /// <summary>
    /// Set by ShowGameOver and cleared only by GoToMainMenu and RestartGame, so a second death call
    /// before either is ignored.
    /// </summary>
    private bool isGameOver = false;

    [Header("Fade Settings")]
    [Tooltip("Fade in duration (in seconds)")]
    public float fadeInDuration = 1f;

    [Tooltip("Color of the game over panel background")]
    public Color panelColor = new Color(0f, 0f, 0f, 0.9f);
    
    private GameObject fadeOverlayCanvas;
    private Image fadeOverlayImage;

    /// <summary>
    /// Prefers an authored "GameOver stuff" object. Anything it lacks (canvas, panel image, text,
    /// buttons) is built afterwards, and the panel always ends hidden.
    /// </summary>
    void Start()
    {
        // Look for existing "GameOver stuff" panel from Unity UI
        GameObject existingGameOver = GameObject.Find("GameOver stuff");
        // GameObject.Find only returns active objects, so an authored panel that starts disabled
        // is not picked up here.
        if (existingGameOver != null)
        {
            // Get or create canvas
            canvas = existingGameOver.GetComponent<Canvas>();
            if (canvas == null)
            {
                // A canvas further up the hierarchy is reused. Only when none exists is the panel
                // re-parented under a new overlay canvas.
                canvas = existingGameOver.GetComponentInParent<Canvas>();
                if (canvas == null)
                {
                    GameObject canvasObj = new GameObject("GameOverCanvas");
                    canvas = canvasObj.AddComponent<Canvas>();
                    canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                    canvas.sortingOrder = 2000; // Higher than pause menu and other UI to ensure visibility
                    canvasObj.AddComponent<CanvasScaler>();
                    canvasObj.AddComponent<GraphicRaycaster>();
                    // Passing false keeps the panel's local layout values rather than its world
                    // position.
                    existingGameOver.transform.SetParent(canvas.transform, false);
                }
            }
            
            // Look for buttons in the panel
            Button[] buttons = existingGameOver.GetComponentsInChildren<Button>();
            // Names are matched case-sensitively. If several buttons match, the last one found
            // wins.
            foreach (Button btn in buttons)
            {
                if (btn.name.Contains("Main Menu") || btn.name.Contains("MainMenu"))
                {
                    mainMenuButton = btn;
                }
                else if (btn.name.Contains("Restart") || btn.name.Contains("restart"))
                {
                    restartButton = btn;
                }
            }
            
            // Look for game over text
            Text[] texts = existingGameOver.GetComponentsInChildren<Text>(true);
            foreach (Text txt in texts)
            {
                // The name match is case-insensitive and stops at the first hit.
                if (txt.name.ToLower().Contains("gameovertext") || txt.name.ToLower().Contains("gameover"))
                {
                    gameOverText = txt;
                    gameOverText.text = "YOU DIED";
                    gameOverText.fontSize = 72; // Much larger - appears above the buttons
                    gameOverText.color = Color.white;
                    gameOverText.alignment = TextAnchor.MiddleCenter;
                    gameOverText.fontStyle = FontStyle.Bold;
                    Debug.Log($"Found gameovertext: {txt.name}");
                    break;
                }
            }
            
            // Falls back to matching the displayed text, case-sensitively, so "You Died" written
            // in mixed case is not found.
            if (gameOverText == null)
            {
                // Try to find any text with "DIED"
                foreach (Text txt in texts)
                {
                    if (txt.text.Contains("DIED") || txt.text.Contains("GAME OVER"))
                    {
                        gameOverText = txt;
                        gameOverText.text = "YOU DIED";
                        gameOverText.fontSize = 72; // Much larger - appears above the buttons
                        gameOverText.color = Color.white;
                        gameOverText.alignment = TextAnchor.MiddleCenter;
                        gameOverText.fontStyle = FontStyle.Bold;
                        break;
                    }
                }
            }
            
            // Use it as the game over panel
            Image panelImg = existingGameOver.GetComponent<Image>();
            // The authored object is adopted as the panel only if it carries an Image. Otherwise
            // SetupGameOverPanel creates a fresh panel under the canvas.
            if (panelImg != null)
            {
                gameOverPanel = existingGameOver;
                panelImage = panelImg;
            }
        }
        
        // If no existing panel, create one
        if (canvas == null)
        {
            GameObject canvasObj = new GameObject("GameOverCanvas");
            canvas = canvasObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 2000; // Higher than pause menu and other UI to ensure visibility
            canvasObj.AddComponent<CanvasScaler>();
            canvasObj.AddComponent<GraphicRaycaster>();
        }

        SetupGameOverPanel();
        
        // Wire up buttons immediately if found
        if (mainMenuButton != null)
        {
            // RemoveAllListeners clears only listeners added at runtime, not persistent ones set
            // in the Inspector. It keeps repeated wiring from stacking duplicate calls.
            mainMenuButton.onClick.RemoveAllListeners();
            mainMenuButton.onClick.AddListener(GoToMainMenu);
            Debug.Log("Main Menu button wired up");
        }
        
        if (restartButton != null)
        {
            restartButton.onClick.RemoveAllListeners();
            restartButton.onClick.AddListener(RestartGame);
            Debug.Log("Restart button wired up");
        }
        
        // If buttons weren't found, search the panel again
        if (mainMenuButton == null && gameOverPanel != null)
        {
            Button[] panelButtons = gameOverPanel.GetComponentsInChildren<Button>(true);
            foreach (Button btn in panelButtons)
            {
                // Takes the first button whose lowercased name contains "main" or "menu".
                if (mainMenuButton == null && (btn.name.ToLower().Contains("main") || btn.name.ToLower().Contains("menu")))
                {
                    mainMenuButton = btn;
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(GoToMainMenu);
                    Debug.Log($"Found Main Menu button: {btn.name}");
                }
            }
        }
        
        if (restartButton == null && gameOverPanel != null)
        {
            Button[] panelButtons = gameOverPanel.GetComponentsInChildren<Button>(true);
            foreach (Button btn in panelButtons)
            {
                if (restartButton == null && btn.name.ToLower().Contains("restart"))
                {
                    restartButton = btn;
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(RestartGame);
                    Debug.Log($"Found Restart button: {btn.name}");
                }
            }
        }
        
        if (gameOverPanel != null)
        {
            // The panel, whether adopted or created, stays hidden until ShowGameOver.
            gameOverPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Runs after the canvas is known. Every panel, text and button created here hangs off canvas
    /// or gameOverPanel.
    /// </summary>
    void SetupGameOverPanel()
    {
        // Create panel if it doesn't exist
        if (gameOverPanel == null)
        {
            gameOverPanel = new GameObject("GameOverPanel");
            gameOverPanel.transform.SetParent(canvas.transform, false);
        }

        // Setup background panel sprite
        panelImage = gameOverPanel.GetComponent<Image>();
        if (panelImage == null)
        {
            panelImage = gameOverPanel.AddComponent<Image>();
        }
        panelImage.color = panelColor;

        // Setup canvas group for fading
        panelCanvasGroup = gameOverPanel.GetComponent<CanvasGroup>();
        if (panelCanvasGroup == null)
        {
            panelCanvasGroup = gameOverPanel.AddComponent<CanvasGroup>();
        }
        // Starts invisible and non-interactive, so the panel cannot catch input before
        // ShowGameOver.
        panelCanvasGroup.alpha = 0f;
        panelCanvasGroup.blocksRaycasts = false;
        panelCanvasGroup.interactable = false;

        // Setup panel rect transform (full screen)
        RectTransform panelRect = gameOverPanel.GetComponent<RectTransform>();
        if (panelRect == null)
        {
            panelRect = gameOverPanel.AddComponent<RectTransform>();
        }
        panelRect.anchorMin = Vector2.zero;
        panelRect.anchorMax = Vector2.one;
        // Anchors 0..1 with a zero sizeDelta and position make the panel stretch to fill its
        // parent exactly.
        panelRect.sizeDelta = Vector2.zero;
        panelRect.anchoredPosition = Vector2.zero;

        // Create "YOU DIED" text if it doesn't exist
        if (gameOverText == null)
        {
            GameObject textObj = new GameObject("GameOverText");
            textObj.transform.SetParent(gameOverPanel.transform, false);
            
            gameOverText = textObj.AddComponent<Text>();
            gameOverText.text = "YOU DIED";
            gameOverText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            gameOverText.fontSize = 72;
            gameOverText.color = Color.white;
            gameOverText.alignment = TextAnchor.MiddleCenter;
            gameOverText.fontStyle = FontStyle.Bold;
            
            RectTransform textRect = textObj.GetComponent<RectTransform>();
            textRect.anchorMin = new Vector2(0.5f, 0.5f);
            textRect.anchorMax = new Vector2(0.5f, 0.5f);
            textRect.pivot = new Vector2(0.5f, 0.5f);
            // Text is centred 50 units above the middle, with the buttons at -50 and the image at
            // +175.
            textRect.anchoredPosition = new Vector2(0, 50); // Below the image
            textRect.sizeDelta = new Vector2(600, 100);
            
            // Ensure text is visible even with unscaled time
            CanvasGroup textCanvasGroup = textObj.AddComponent<CanvasGroup>();
            textCanvasGroup.alpha = 1f;
            textCanvasGroup.ignoreParentGroups = true; // Ignore parent hierarchy fading
        }
        
        // Setup the "YOU DIED" image/sprite for fade in
        SetupYouDiedImage();

        // Create buttons if they don't exist
        CreateButtons();
    }

    void CreateButtons()
    {
        // Create Main Menu button
        if (mainMenuButton == null)
        {
            GameObject buttonObj = new GameObject("MainMenuButton");
            buttonObj.transform.SetParent(gameOverPanel.transform, false);
            
            mainMenuButton = buttonObj.AddComponent<Button>();
            Image buttonImg = buttonObj.AddComponent<Image>();
            buttonImg.color = new Color(0.2f, 0.2f, 0.2f, 1f);
            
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
            // The two buttons sit symmetrically at x = -120 and +120. At 200 wide, that leaves a
            // 40-unit gap between them.
            buttonRect.anchoredPosition = new Vector2(-120, -50);
            buttonRect.sizeDelta = new Vector2(200, 50);
            
            RectTransform textRect = buttonTextObj.GetComponent<RectTransform>();
            textRect.anchorMin = Vector2.zero;
            textRect.anchorMax = Vector2.one;
            textRect.sizeDelta = Vector2.zero;
            
            mainMenuButton.onClick.AddListener(GoToMainMenu);
        }

        // Create Restart button
        if (restartButton == null)
        {
            GameObject buttonObj = new GameObject("RestartButton");
            buttonObj.transform.SetParent(gameOverPanel.transform, false);
            
            restartButton = buttonObj.AddComponent<Button>();
            Image buttonImg = buttonObj.AddComponent<Image>();
            buttonImg.color = new Color(0.2f, 0.2f, 0.2f, 1f);
            
            GameObject buttonTextObj = new GameObject("Text");
            buttonTextObj.transform.SetParent(buttonObj.transform, false);
            Text buttonText = buttonTextObj.AddComponent<Text>();
            buttonText.text = "Restart";
            buttonText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            buttonText.fontSize = 24;
            buttonText.color = Color.white;
            buttonText.alignment = TextAnchor.MiddleCenter;
            
            RectTransform buttonRect = buttonObj.GetComponent<RectTransform>();
            buttonRect.anchorMin = new Vector2(0.5f, 0.5f);
            buttonRect.anchorMax = new Vector2(0.5f, 0.5f);
            buttonRect.pivot = new Vector2(0.5f, 0.5f);
            buttonRect.anchoredPosition = new Vector2(120, -50);
            buttonRect.sizeDelta = new Vector2(200, 50);
            
            RectTransform textRect = buttonTextObj.GetComponent<RectTransform>();
            textRect.anchorMin = Vector2.zero;
            textRect.anchorMax = Vector2.one;
            textRect.sizeDelta = Vector2.zero;
            
            restartButton.onClick.AddListener(RestartGame);
        }
    }

    /// <summary>
    /// Dims the scene on its own overlay canvas. Among screen-space overlay canvases, a higher
    /// sortingOrder draws on top, so 100 stays under the 2000 game-over canvas.
    /// </summary>
    void CreateFadeOverlay()
    {
        // Create a separate canvas for fade overlay that's below the game over panel
        if (fadeOverlayCanvas == null)
        {
            // Check if we already created one
            fadeOverlayCanvas = GameObject.Find("GameOverFadeOverlayCanvas");
            if (fadeOverlayCanvas == null)
            {
                fadeOverlayCanvas = new GameObject("GameOverFadeOverlayCanvas");
                Canvas overlayCanvas = fadeOverlayCanvas.AddComponent<Canvas>();
                overlayCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
                overlayCanvas.sortingOrder = 100; // Below the game over panel (panel is in canvas with sortingOrder 2000)
                fadeOverlayCanvas.AddComponent<CanvasScaler>();
                fadeOverlayCanvas.AddComponent<GraphicRaycaster>();
            }
        }
        
        // Make sure fade overlay canvas is active
        fadeOverlayCanvas.SetActive(true);
        
        // Make sure canvas is visible
        Canvas canvasComponent = fadeOverlayCanvas.GetComponent<Canvas>();
        if (canvasComponent != null)
        {
            // The order is re-applied in case a reused overlay was changed elsewhere.
            canvasComponent.sortingOrder = 100; // Below game over panel
        }
        
        // Create or find fade overlay image
        if (fadeOverlayImage == null)
        {
            Transform existingImage = fadeOverlayCanvas.transform.Find("FadeOverlayImage");
            if (existingImage != null)
            {
                fadeOverlayImage = existingImage.GetComponent<Image>();
            }
            
            if (fadeOverlayImage == null)
            {
                GameObject overlayObj = new GameObject("FadeOverlayImage");
                overlayObj.transform.SetParent(fadeOverlayCanvas.transform, false);
                
                fadeOverlayImage = overlayObj.AddComponent<Image>();
                RectTransform overlayRect = overlayObj.GetComponent<RectTransform>();
                overlayRect.anchorMin = Vector2.zero;
                overlayRect.anchorMax = Vector2.one;
                overlayRect.sizeDelta = Vector2.zero;
                overlayRect.anchoredPosition = Vector2.zero;
            }
        }
        
        // Set overlay to medium transparency (semi-transparent background) so game over text is readable
        if (fadeOverlayImage != null)
        {
            // Alpha 0.7 gives 70% black over the scene. The banner and buttons stay at full
            // brightness because they draw on the higher canvas.
            fadeOverlayImage.color = new Color(0f, 0f, 0f, 0.7f); // 70% opacity
            // With raycastTarget off, the full-screen dim image never swallows clicks meant for
            // the buttons.
            fadeOverlayImage.raycastTarget = false;
            fadeOverlayImage.gameObject.SetActive(true); // Make sure it's active
        }
    }

    /// <summary>
    /// The steps run in order: guard against repeats, pause music and time, dim the scene, raise
    /// the canvas, reveal the panel and image, lift the buttons, then fade.
    /// </summary>
    public void ShowGameOver()
    {
        if (isGameOver)
            return; // Already showing game over
        
        // The flag is set before anything else, so a call that re-enters during setup returns
        // immediately.
        isGameOver = true;

        // Stop background music using BackgroundMusicManager
        BackgroundMusicManager bgm = BackgroundMusicManager.GetInstance();
        if (bgm != null)
        {
            bgm.PauseMusic();
        }
        
        // Show cursor
        Cursor.visible = true;
        
        // Pause the game
        Time.timeScale = 0f;

        // Create fade overlay first
        CreateFadeOverlay();

        // Make sure canvas is active (pause menu might be hiding it)
        if (canvas != null)
        {
            canvas.gameObject.SetActive(true);
            // The order is re-asserted because other UI may have changed it or disabled the canvas
            // since Start.
            canvas.sortingOrder = 2000; // Ensure it's above pause menu
            
            // Ensure graphic raycaster is present for button clicks
            if (canvas.GetComponent<GraphicRaycaster>() == null)
            {
                canvas.gameObject.AddComponent<GraphicRaycaster>();
            }
        }

        // Show game over panel (this will be above the fade overlay)
        gameOverPanel.SetActive(true);
        
        // Make sure text is visible and active
        if (gameOverText != null)
        {
            gameOverText.gameObject.SetActive(true);
            gameOverText.enabled = true;
        }
        
        // Ensure panel is fully visible from the start (alpha 1.0) - fade overlay handles dimming
        // We want the game over stuff to be at full brightness
        panelCanvasGroup.alpha = 1f;
        // The buttons are moved out of the panel by SetupButtonsAboveFade, so this group's raycast
        // settings do not reach them.
        panelCanvasGroup.blocksRaycasts = false; // Panel still doesn't block raycasts (buttons are separate)
        panelCanvasGroup.interactable = false; // But panel itself isn't interactable
        
        // Set up you_died image if it exists
        if (youDiedImage == null)
        {
            SetupYouDiedImage();
        }
        
        if (youDiedImage != null)
        {
            youDiedImage.gameObject.SetActive(true);
            // Ensure it's also above the fade overlay
            if (youDiedImage.transform.parent != canvas.transform)
            {
                youDiedImage.transform.SetParent(canvas.transform, false);
            }
            // The last sibling draws last, which puts it on top within the canvas.
            youDiedImage.transform.SetAsLastSibling(); // Ensure it's on top
            
            // Ensure image alpha is visible
            CanvasGroup imageCanvasGroup = youDiedImage.GetComponent<CanvasGroup>();
            if (imageCanvasGroup == null)
            {
                imageCanvasGroup = youDiedImage.gameObject.AddComponent<CanvasGroup>();
            }
            imageCanvasGroup.alpha = 1f;
            // Keeps the image opaque regardless of any CanvasGroup alpha on its ancestors.
            imageCanvasGroup.ignoreParentGroups = true; // Ignore parent alpha
        }
        
        // IMPORTANT: Move buttons out of game over panel to canvas level AFTER fade overlay is created
        // Buttons need to be above the fade overlay to receive clicks
        SetupButtonsAboveFade();

        // Start fade in coroutine
        StartCoroutine(FadeInGameOver());
    }

    /// <summary>
    /// Creates the banner image once. It returns early if one exists, and otherwise leaves the new
    /// image inactive until ShowGameOver.
    /// </summary>
    void SetupYouDiedImage()
    {
        if (youDiedImage != null)
            return; // Already set up
        
        // Try to load sprite from Resources if not assigned
        Sprite spriteToUse = youDiedSprite;
        if (spriteToUse == null)
        {
            // An exact Resources path is tried first. The full scan below runs only when that
            // fails.
            spriteToUse = Resources.Load<Sprite>("you_died");
            if (spriteToUse == null)
            {
                // Try to find any sprite with "you_died" in the name
                Sprite[] allSprites = Resources.LoadAll<Sprite>("");
                foreach (Sprite s in allSprites)
                {
                    if (s.name.ToLower().Contains("you_died") || s.name.ToLower().Contains("youdied"))
                    {
                        spriteToUse = s;
                        break;
                    }
                }
            }
        }
        
        // Create "YOU DIED" image separate from text
        GameObject imageObj = new GameObject("YouDiedImage");
        // Prefers the canvas over the panel so the image does not inherit the panel's CanvasGroup.
        imageObj.transform.SetParent(canvas != null ? canvas.transform : gameOverPanel.transform, false);
        
        youDiedImage = imageObj.AddComponent<Image>();
        if (spriteToUse != null)
        {
            youDiedImage.sprite = spriteToUse;
            // preserveAspect fits the sprite inside the 800x400 rect without stretching it.
            youDiedImage.preserveAspect = true; // Keep aspect ratio
        }
        else
        {
            Debug.LogWarning("GameOverManager: you_died sprite not assigned in Inspector and not found in Resources. Image will be hidden. Please assign the sprite in the Inspector.");
            // Hide the image if sprite not found
            youDiedImage.enabled = false;
        }
        
        RectTransform imageRect = imageObj.GetComponent<RectTransform>();
        imageRect.anchorMin = new Vector2(0.5f, 0.5f);
        imageRect.anchorMax = new Vector2(0.5f, 0.5f);
        imageRect.pivot = new Vector2(0.5f, 0.5f);
        
        imageRect.anchoredPosition = new Vector2(0, 175); // Above the text and buttons
        imageRect.sizeDelta = new Vector2(800f, 400f);
        
        // Ensure image is visible even with unscaled time
        CanvasGroup imageCanvasGroup = imageObj.GetComponent<CanvasGroup>();
        if (imageCanvasGroup == null)
        {
            imageCanvasGroup = imageObj.AddComponent<CanvasGroup>();
        }
        imageCanvasGroup.alpha = 1f;
        imageCanvasGroup.ignoreParentGroups = true; // Ignore parent hierarchy fading
        
        // Kept inactive until ShowGameOver activates it.
        imageObj.SetActive(false);
    }
    
    /// <summary>
    /// Moves each button from the panel to the canvas root, brings it to the front, rewires it and
    /// forces full opacity. It then runs a second pass and starts the fade.
    /// </summary>
    void SetupButtonsAboveFade()
    {
        // Move buttons out of game over panel and to top canvas level
        if (mainMenuButton != null)
        {
            // Move button to top canvas if it's in the game over panel
            if (mainMenuButton.transform.parent == gameOverPanel.transform)
            {
                // Because the panel fills the canvas with zero offsets, a centre-anchored button
                // keeps the same on-screen position after re-parenting with false.
                mainMenuButton.transform.SetParent(canvas.transform, false);
            }
            // Bring it to the front of the canvas
            mainMenuButton.transform.SetAsLastSibling();
            mainMenuButton.gameObject.SetActive(true);
            mainMenuButton.enabled = true;
            mainMenuButton.interactable = true;
            mainMenuButton.onClick.RemoveAllListeners();
            mainMenuButton.onClick.AddListener(GoToMainMenu);
            
            // Ensure button visuals are visible
            CanvasGroup btnCanvasGroup = mainMenuButton.GetComponent<CanvasGroup>();
            if (btnCanvasGroup == null)
            {
                btnCanvasGroup = mainMenuButton.gameObject.AddComponent<CanvasGroup>();
            }
            // Together with ignoreParentGroups below, this keeps the button clickable even though
            // the panel's group has blocksRaycasts and interactable off.
            btnCanvasGroup.blocksRaycasts = true; // Button should block raycasts so it's clickable
            btnCanvasGroup.interactable = true;
            btnCanvasGroup.alpha = 1f;
            btnCanvasGroup.ignoreParentGroups = true; // Ignore parent hierarchy fading
            
            Image btnImage = mainMenuButton.GetComponent<Image>();
            if (btnImage != null)
            {
                // Only the alpha is forced to 1. The button's own tint is preserved.
                btnImage.color = new Color(btnImage.color.r, btnImage.color.g, btnImage.color.b, 1f);
            }
            
            // Ensure button text is visible
            Text btnText = mainMenuButton.GetComponentInChildren<Text>();
            if (btnText != null)
            {
                CanvasGroup textCanvasGroup = btnText.GetComponent<CanvasGroup>();
                if (textCanvasGroup == null)
                {
                    textCanvasGroup = btnText.gameObject.AddComponent<CanvasGroup>();
                }
                textCanvasGroup.alpha = 1f;
                textCanvasGroup.ignoreParentGroups = true;
            }
        }
        
        if (restartButton != null)
        {
            if (restartButton.transform.parent == gameOverPanel.transform)
            {
                restartButton.transform.SetParent(canvas.transform, false);
            }
            restartButton.transform.SetAsLastSibling();
            restartButton.gameObject.SetActive(true);
            restartButton.enabled = true;
            restartButton.interactable = true;
            restartButton.onClick.RemoveAllListeners();
            restartButton.onClick.AddListener(RestartGame);
            
            // Ensure button visuals are visible
            CanvasGroup btnCanvasGroup = restartButton.GetComponent<CanvasGroup>();
            if (btnCanvasGroup == null)
            {
                btnCanvasGroup = restartButton.gameObject.AddComponent<CanvasGroup>();
            }
            btnCanvasGroup.blocksRaycasts = true; // Button should block raycasts so it's clickable
            btnCanvasGroup.interactable = true;
            btnCanvasGroup.alpha = 1f;
            btnCanvasGroup.ignoreParentGroups = true; // Ignore parent hierarchy fading
            
            Image btnImage = restartButton.GetComponent<Image>();
            if (btnImage != null)
            {
                btnImage.color = new Color(btnImage.color.r, btnImage.color.g, btnImage.color.b, 1f);
            }
            
            // Ensure button text is visible
            Text btnText = restartButton.GetComponentInChildren<Text>();
            if (btnText != null)
            {
                CanvasGroup textCanvasGroup = btnText.GetComponent<CanvasGroup>();
                if (textCanvasGroup == null)
                {
                    textCanvasGroup = btnText.gameObject.AddComponent<CanvasGroup>();
                }
                textCanvasGroup.alpha = 1f;
                textCanvasGroup.ignoreParentGroups = true;
            }
        }
        
        // Second pass: make sure the main menu button is on the top canvas, active and clickable
        if (mainMenuButton.transform.parent == gameOverPanel.transform)
        {
            mainMenuButton.transform.SetParent(canvas.transform, false);
        }
        mainMenuButton.gameObject.SetActive(true);
        mainMenuButton.enabled = true;
        mainMenuButton.interactable = true;
        mainMenuButton.onClick.RemoveAllListeners();
        mainMenuButton.onClick.AddListener(GoToMainMenu);
        
        CanvasGroup menuCanvasGroup = mainMenuButton.GetComponent<CanvasGroup>();
        if (menuCanvasGroup == null)
        {
            menuCanvasGroup = mainMenuButton.gameObject.AddComponent<CanvasGroup>();
        }
        menuCanvasGroup.blocksRaycasts = true;
        menuCanvasGroup.interactable = true;
        menuCanvasGroup.alpha = 1f;
        menuCanvasGroup.ignoreParentGroups = true;
        
        Image menuImage = mainMenuButton.GetComponent<Image>();
        if (menuImage != null)
        {
            menuImage.color = new Color(menuImage.color.r, menuImage.color.g, menuImage.color.b, 1f);
        }
        
        Text menuText = mainMenuButton.GetComponentInChildren<Text>();
        if (menuText != null)
        {
            CanvasGroup menuTextCanvasGroup = menuText.GetComponent<CanvasGroup>();
            if (menuTextCanvasGroup == null)
            {
                menuTextCanvasGroup = menuText.gameObject.AddComponent<CanvasGroup>();
            }
            menuTextCanvasGroup.alpha = 1f;
            menuTextCanvasGroup.ignoreParentGroups = true;
        }
        
        // Second pass for the restart button
        if (restartButton != null)
        {
            if (restartButton.transform.parent == gameOverPanel.transform)
            {
                restartButton.transform.SetParent(canvas.transform, false);
            }
            restartButton.gameObject.SetActive(true);
            restartButton.enabled = true;
            restartButton.interactable = true;
            restartButton.onClick.RemoveAllListeners();
            restartButton.onClick.AddListener(RestartGame);
            
            CanvasGroup restartCanvasGroup = restartButton.GetComponent<CanvasGroup>();
            if (restartCanvasGroup == null)
            {
                restartCanvasGroup = restartButton.gameObject.AddComponent<CanvasGroup>();
            }
            restartCanvasGroup.blocksRaycasts = true;
            restartCanvasGroup.interactable = true;
            restartCanvasGroup.alpha = 1f;
            restartCanvasGroup.ignoreParentGroups = true;
            
            Image restartImage = restartButton.GetComponent<Image>();
            if (restartImage != null)
            {
                restartImage.color = new Color(restartImage.color.r, restartImage.color.g, restartImage.color.b, 1f);
            }
            
            Text restartText = restartButton.GetComponentInChildren<Text>();
            if (restartText != null)
            {
                CanvasGroup restartTextCanvasGroup = restartText.GetComponent<CanvasGroup>();
                if (restartTextCanvasGroup == null)
                {
                    restartTextCanvasGroup = restartText.gameObject.AddComponent<CanvasGroup>();
                }
                restartTextCanvasGroup.alpha = 1f;
                restartTextCanvasGroup.ignoreParentGroups = true;
            }
        }
        
        StartCoroutine(FadeInGameOver());
    }

    /// <summary>
    /// Raises the panel alpha linearly from 0.3 to 1 over fadeInDuration seconds.
    /// </summary>
    IEnumerator FadeInGameOver()
    {
        // Start the panel at a dim alpha and fade it up
        panelCanvasGroup.alpha = 0.3f;
        
        float timer = 0f;
        // If fadeInDuration is 0 or less, the loop is skipped and the alpha jumps straight to 1
        // below.
        while (timer < fadeInDuration)
        {
            // Scaled deltaTime is 0 while timeScale is 0, so without unscaled time the timer would
            // never advance.
            timer += Time.unscaledDeltaTime; // Use unscaled time since game is paused
            // With fadeInDuration 1 and 0.5 s elapsed, normalizedTime is 0.5, so the alpha is 0.3
            // + 0.7 × 0.5 = 0.65. Lerp clamps the overshoot on the last frame to 1.
            float normalizedTime = timer / fadeInDuration;
            
            // Panel fades to full
            panelCanvasGroup.alpha = Mathf.Lerp(0.3f, 1f, normalizedTime);
            
            yield return null;
        }
        
        // Pins the end value exactly, because the last step can land on either side of
        // fadeInDuration.
        panelCanvasGroup.alpha = 1f;
    }

    public void GoToMainMenu()
    {
        Debug.Log("GoToMainMenu called");
        GameSettings.ResetToDefaults();
        // timeScale is global and persists across scene loads. It must be restored before loading,
        // or the next scene would start frozen.
        Time.timeScale = 1f; // Reset time scale
        isGameOver = false; // Reset flag
        // Stops only coroutines started by this component, including the running fade.
        StopAllCoroutines(); // Stop fade coroutine
        
        // Find ScreenFader and use it for menu transitions
        ScreenFader screenFader = ScreenFader.GetInstance();
        if (screenFader != null)
        {
            screenFader.FadeOutToSceneIndex(0); // Menu is at index 0
        }
        else
        {
            // Fallback to regular scene load
            SceneManager.LoadScene(0);
        }
    }

    /// <summary>
    /// Reloads the active scene by its build index, restoring time and the guard flag first, as
    /// GoToMainMenu does.
    /// </summary>
    public void RestartGame()
    {
        Debug.Log("RestartGame called");
        GameSettings.ResetToDefaults();
        Time.timeScale = 1f; // Reset time scale
        isGameOver = false; // Reset flag
        // The index is read before the load begins, while the current scene is still active.
        int currentSceneIndex = SceneManager.GetActiveScene().buildIndex;
        
        // Use ScreenFader for consistent restart behavior if available
        ScreenFader screenFader = ScreenFader.GetInstance();
        if (screenFader != null)
        {
            screenFader.FadeOutToSceneIndex(currentSceneIndex);
        }
        else
        {
            // Fallback to regular scene load
            SceneManager.LoadScene(currentSceneIndex);
        }
    }
}
