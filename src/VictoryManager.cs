using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Manages the victory screen when player defeats the boss
/// </summary>
public class VictoryManager : MonoBehaviour
{
    /// <summary>
    /// Any reference left empty here is built in code the first time ShowVictory runs.
    /// </summary>
    [Header("UI References")]
    [Tooltip("The victory panel (will be created if null)")]
    public GameObject victoryPanel;
    [Tooltip("The 'YOU WON' text (will be created if null)")]
    public Text victoryText;
    [Tooltip("Button to continue playing")]
    public Button continueButton;
    [Tooltip("Button to return to main menu")]
    public Button mainMenuButton;

    [Header("Fade Settings")]
    [Tooltip("Fade in duration (in seconds)")]
    public float fadeInDuration = 1f;
    [Tooltip("Color of the victory panel background")]
    public Color panelColor = new Color(0f, 0f, 0f, 0.9f);

    private Canvas canvas;
    private Image panelImage;
    private CanvasGroup panelCanvasGroup;
    /// <summary>
    /// Stops the screen being set up twice. ContinueGame and GoToMainMenu clear it.
    /// </summary>
    private bool isVictory = false;

    void Start()
    {
        // Don't auto-show on start, wait for boss defeat
    }

    /// <summary>
    /// Show the victory screen with fade in effect
    /// </summary>
    public void ShowVictory()
    {
        if (isVictory) return; // Already showing
        isVictory = true;

        // Show cursor for UI interaction
        Cursor.visible = true;
        // Pauses gameplay, which is why the fade runs on unscaled time.
        Time.timeScale = 0f;

        // Setup UI if needed
        if (canvas == null) canvas = GetComponentInParent<Canvas>();
        // A canvas from an earlier call is kept. Else only a Canvas on this object or one of its
        // parents is used, and failing that a new overlay canvas is created.
        if (canvas == null)
        {
            // Create a canvas if none exists
            GameObject canvasObj = new GameObject("VictoryCanvas");
            canvas = canvasObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 2000; // Higher than death screen and upgrade screen
            canvasObj.AddComponent<CanvasScaler>();
            canvasObj.AddComponent<GraphicRaycaster>();
        }

        // Setup victory panel
        SetupVictoryPanel();
        
        // Start fade in
        StartCoroutine(FadeInVictory());
    }

    /// <summary>
    /// Setup the victory panel UI elements
    /// </summary>
    private void SetupVictoryPanel()
    {
        // Create panel if it doesn't exist
        if (victoryPanel == null)
        {
            victoryPanel = new GameObject("VictoryPanel");
            // worldPositionStays is false so the panel takes local UI layout instead of keeping
            // world coordinates.
            victoryPanel.transform.SetParent(canvas.transform, false);
            
            // panelImage and panelColor apply only to a panel built here. A panel assigned in the
            // Inspector keeps its own look and gets its CanvasGroup in FadeInVictory.
            panelImage = victoryPanel.AddComponent<Image>();
            panelImage.color = panelColor;
            
            panelCanvasGroup = victoryPanel.AddComponent<CanvasGroup>();
        }

        // Ensure panel covers entire screen
        RectTransform panelRect = victoryPanel.GetComponent<RectTransform>();
        // Stretch anchors with a zero sizeDelta make the panel fill its parent canvas.
        panelRect.anchorMin = Vector2.zero;
        panelRect.anchorMax = Vector2.one;
        panelRect.sizeDelta = Vector2.zero;
        panelRect.anchoredPosition = Vector2.zero;

        // Create victory text if it doesn't exist
        if (victoryText == null)
        {
            GameObject textObj = new GameObject("VictoryText");
            textObj.transform.SetParent(victoryPanel.transform, false);
            
            victoryText = textObj.AddComponent<Text>();
            victoryText.text = "YOU WON";
            victoryText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            victoryText.fontSize = 72;
            victoryText.color = Color.white;
            victoryText.alignment = TextAnchor.MiddleCenter;
            victoryText.fontStyle = FontStyle.Bold;
            
            RectTransform textRect = textObj.GetComponent<RectTransform>();
            textRect.anchorMin = new Vector2(0.5f, 0.5f);
            textRect.anchorMax = new Vector2(0.5f, 0.5f);
            textRect.pivot = new Vector2(0.5f, 0.5f);
            // The text sits 50 units above centre. The two buttons sit 100 below it, at -150 and
            // +150 across.
            textRect.anchoredPosition = new Vector2(0f, 50f);
            textRect.sizeDelta = new Vector2(600f, 100f);
        }

        // Create continue button if it doesn't exist
        if (continueButton == null)
        {
            GameObject buttonObj = new GameObject("ContinueButton");
            buttonObj.transform.SetParent(victoryPanel.transform, false);
            
            continueButton = buttonObj.AddComponent<Button>();
            Image buttonImage = buttonObj.AddComponent<Image>();
            buttonImage.color = new Color(0.2f, 0.6f, 0.2f, 1f);
            
            // Create button text
            GameObject buttonTextObj = new GameObject("Text");
            buttonTextObj.transform.SetParent(buttonObj.transform, false);
            Text buttonText = buttonTextObj.AddComponent<Text>();
            buttonText.text = "Continue";
            buttonText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            buttonText.fontSize = 24;
            buttonText.color = Color.white;
            buttonText.alignment = TextAnchor.MiddleCenter;
            
            // Position button
            RectTransform buttonRect = buttonObj.GetComponent<RectTransform>();
            buttonRect.anchorMin = new Vector2(0.5f, 0.5f);
            buttonRect.anchorMax = new Vector2(0.5f, 0.5f);
            buttonRect.pivot = new Vector2(0.5f, 0.5f);
            buttonRect.anchoredPosition = new Vector2(-150f, -100f);
            buttonRect.sizeDelta = new Vector2(200f, 60f);
            
            RectTransform buttonTextRect = buttonTextObj.GetComponent<RectTransform>();
            buttonTextRect.anchorMin = Vector2.zero;
            buttonTextRect.anchorMax = Vector2.one;
            buttonTextRect.sizeDelta = Vector2.zero;
            
            // Listeners are attached only to buttons built here. Buttons assigned in the Inspector
            // need their onClick wired there.
            continueButton.onClick.AddListener(ContinueGame);
        }

        // Create main menu button if it doesn't exist
        if (mainMenuButton == null)
        {
            GameObject buttonObj = new GameObject("MainMenuButton");
            buttonObj.transform.SetParent(victoryPanel.transform, false);
            
            mainMenuButton = buttonObj.AddComponent<Button>();
            Image buttonImage = buttonObj.AddComponent<Image>();
            buttonImage.color = new Color(0.6f, 0.2f, 0.2f, 1f);
            
            // Create button text
            GameObject buttonTextObj = new GameObject("Text");
            buttonTextObj.transform.SetParent(buttonObj.transform, false);
            Text buttonText = buttonTextObj.AddComponent<Text>();
            buttonText.text = "Main Menu";
            buttonText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            buttonText.fontSize = 24;
            buttonText.color = Color.white;
            buttonText.alignment = TextAnchor.MiddleCenter;
            
            // Position button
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
        }

        // Show panel
        victoryPanel.SetActive(true);
    }

    /// <summary>
    /// Coroutine to fade in the victory screen
    /// </summary>
    private IEnumerator FadeInVictory()
    {
        // The fade starts at 0.3 rather than 0, so the overlay shows from the first frame.
        if (panelCanvasGroup == null)
        {
            panelCanvasGroup = victoryPanel.GetComponent<CanvasGroup>();
            if (panelCanvasGroup == null)
            {
                panelCanvasGroup = victoryPanel.AddComponent<CanvasGroup>();
            }
        }

        // Start with low opacity
        panelCanvasGroup.alpha = 0.3f;
        
        // Fade in over time
        float timer = 0f;
        // If fadeInDuration is zero or less, the loop is skipped and alpha jumps straight to 1.
        while (timer < fadeInDuration)
        {
            timer += Time.unscaledDeltaTime; // Use unscaled time since game is paused
            // Lerp clamps t at 1, so overshoot on the last frame cannot push alpha past 1.
            panelCanvasGroup.alpha = Mathf.Lerp(0.3f, 1f, timer / fadeInDuration);
            yield return null;
        }
        panelCanvasGroup.alpha = 1f;
    }

    /// <summary>
    /// Continue playing after victory - allows survival until player dies
    /// </summary>
    public void ContinueGame()
    {
        // Clearing isVictory below lets ShowVictory run again later.
        Debug.Log("ContinueGame called");
        
        // Resume game
        Time.timeScale = 1f;
        isVictory = false;
        
        // Hide victory panel
        if (victoryPanel != null)
        {
            victoryPanel.SetActive(false);
        }

        // Re-enable enemy spawners
        EnemySpawner[] spawners = Object.FindObjectsByType<EnemySpawner>(FindObjectsSortMode.None);
        foreach (var spawner in spawners)
        {
            if (spawner != null)
            {
                // Every EnemySpawner in the scene is enabled, whatever had disabled it.
                spawner.enabled = true;
            }
        }
    }

    /// <summary>
    /// Return to main menu
    /// </summary>
    public void GoToMainMenu()
    {
        // GameSettings is static and Time.timeScale is global, and a scene load resets neither, so
        // both are restored first. Build index 0 must be the main menu scene.
        Debug.Log("GoToMainMenu called");
        
        // Reset game settings to defaults
        GameSettings.ResetToDefaults();
        
        // Resume game before switching scenes (required for scene loading)
        Time.timeScale = 1f;
        isVictory = false;
        
        // Stop all coroutines
        StopAllCoroutines();
        
        // Load the main menu scene (build index 0)
        SceneManager.LoadScene(0);
    }
}
