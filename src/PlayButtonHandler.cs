using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// Keeps the main menu usable. It removes leftover settings overlays, forces the menu canvas and
/// its buttons to take clicks, wires the Play, Settings and Info buttons, and loads the game scene
/// before applying saved settings.
/// </summary>
public class PlayButtonHandler : MonoBehaviour
{
    [Tooltip("Game scene index to load (default: 1)")]
    public int gameSceneIndex = 1;
    
    public Animator fadeAnimator; // Reference to the fade animation canvas
    
    /// <summary>
    /// Set when Play is first handled so repeat clicks are ignored. It goes back to false only in
    /// OnEnable or when LoadScene throws.
    /// </summary>
    private bool isFading = false; // Prevent multiple clicks during fade
    
    void Start()
    {
        Debug.Log("PlayButtonHandler: Start() called - cleaning up and enabling input");
        
        // Validate scene build settings
        Debug.Log($"PlayButtonHandler: Game scene index set to: {gameSceneIndex}");
        Debug.Log($"PlayButtonHandler: Total scenes in build: {SceneManager.sceneCountInBuildSettings}");
        
        // Valid build indices run from 0 to sceneCountInBuildSettings - 1. The fallback value 1 is
        // not checked again here, so it is valid only if the build has at least two scenes.
        if (gameSceneIndex < 0 || gameSceneIndex >= SceneManager.sceneCountInBuildSettings)
        {
            Debug.LogError($"PlayButtonHandler: Invalid scene index {gameSceneIndex}! Defaulting to 1");
            gameSceneIndex = 1;
        }
        
        // Explicitly clean up any settings UI that might exist
        CleanupSettingsUI();
        
        // Ensure time scale is normal
        Time.timeScale = 1f;
        
        // Ensure fade overlay is NOT blocking everything initially (transparent = can see background, but clickable elsewhere)
        ScreenFader fader = ScreenFader.GetInstance();
        if (fader != null && fader.fadeGroup != null)
        {
            // A transparent overlay can still swallow clicks. Alpha and blocksRaycasts are both
            // cleared so the buttons underneath receive input.
            fader.fadeGroup.alpha = 0f;
            fader.fadeGroup.blocksRaycasts = false; // Allow clicks through when transparent
            Debug.Log("PlayButtonHandler: Fade overlay cleared");
        }
        else
        {
            Debug.LogWarning("PlayButtonHandler: ScreenFader not found - fade may not work");
        }
        
        // Ensure EventSystem exists for UI interactions
        EventSystem eventSystem = FindAnyObjectByType<EventSystem>();
        if (eventSystem == null)
        {
            // An EventSystem on its own delivers no clicks. The StandaloneInputModule is what
            // turns mouse and keyboard input into UI events.
            GameObject eventSystemObj = new GameObject("EventSystem");
            eventSystemObj.AddComponent<EventSystem>();
            eventSystemObj.AddComponent<StandaloneInputModule>();
            Debug.Log("PlayButtonHandler: Created EventSystem");
        }
        else
        {
            // Ensure EventSystem is active
            if (!eventSystem.gameObject.activeSelf)
            {
                eventSystem.gameObject.SetActive(true);
            }
            Debug.Log("PlayButtonHandler: EventSystem found and active");
        }
        
        // Enable UI input on all UI elements in the scene
        EnsureUIInputEnabled();
        
        // Also wire up button via script (backup in case OnClick doesn't work)
        WirePlayButton();
        WireSettingsButton();
        WireInfoButton();
        
        Debug.Log("PlayButtonHandler: Setup complete - buttons should be clickable");
    }
    
    /// <summary>
    /// Uses the Button on this object if there is one. Otherwise it takes the first Button whose
    /// name contains "play", ignoring case. The search is unsorted, so if several names match,
    /// which one is picked is not defined.
    /// </summary>
    void WirePlayButton()
    {
        // Find the Play button (should be on this GameObject or elsewhere in the scene)
        Button button = GetComponent<Button>();
        if (button == null)
        {
            // Try to find it in the scene
            Button[] buttons = FindObjectsByType<Button>(FindObjectsSortMode.None);
            foreach (Button btn in buttons)
            {
                if (btn.name.ToLower().Contains("play"))
                {
                    button = btn;
                    break;
                }
            }
        }
        
        // RemoveAllListeners clears only listeners added from script, not the ones set in the
        // inspector. Re-adding the handler therefore never stacks duplicates, even when called
        // again from Update.
        if (button != null)
        {
            // Remove any existing listeners to avoid duplicates
            button.onClick.RemoveAllListeners();
            
            // Wire up the button via script
            button.onClick.AddListener(OnPlayButtonClicked);
            
            // Ensure button is interactable and active
            button.interactable = true;
            button.enabled = true;
            button.gameObject.SetActive(true);
            
            // Ensure Image is visible and raycastable
            Image buttonImage = button.GetComponent<Image>();
            if (buttonImage != null)
            {
                buttonImage.raycastTarget = true;
            }
        }
    }
    
    /// <summary>
    /// GameObject.Find matches only active objects with the exact name "SETTINGS". The fallback
    /// scan also catches inactive-by-name variants such as "SettingsButton".
    /// </summary>
    void WireSettingsButton()
    {
        // Find Settings button by name
        GameObject settingsObj = GameObject.Find("SETTINGS");
        Button settingsButton = null;
        
        if (settingsObj != null)
        {
            settingsButton = settingsObj.GetComponent<Button>();
        }
        
        if (settingsButton == null)
        {
            Button[] allButtons = FindObjectsByType<Button>(FindObjectsSortMode.None);
            foreach (Button btn in allButtons)
            {
                if (btn.name.ToUpper().Contains("SETTINGS"))
                {
                    settingsButton = btn;
                    break;
                }
            }
        }
        
        if (settingsButton != null)
        {
            // Remove any existing listeners and reattach
            settingsButton.onClick.RemoveAllListeners();
            settingsButton.onClick.AddListener(OnSettingsButtonClicked);
            settingsButton.interactable = true;
            settingsButton.enabled = true;
            settingsButton.gameObject.SetActive(true);
            
            // Ensure CanvasGroup allows clicks
            CanvasGroup buttonCanvasGroup = settingsButton.GetComponent<CanvasGroup>();
            // A CanvasGroup is added if the button has none, so the overrides below always take
            // effect.
            if (buttonCanvasGroup == null)
            {
                buttonCanvasGroup = settingsButton.gameObject.AddComponent<CanvasGroup>();
            }
            buttonCanvasGroup.blocksRaycasts = true;
            buttonCanvasGroup.interactable = true;
            buttonCanvasGroup.alpha = 1f;
            // With ignoreParentGroups set, a parent group's blocksRaycasts, interactable and alpha
            // settings no longer reach this button.
            buttonCanvasGroup.ignoreParentGroups = true; // Ignore any parent CanvasGroup that might block
            
            Debug.Log("PlayButtonHandler: Settings button wired to OnSettingsButtonClicked");
        }
        else
        {
            Debug.LogWarning("PlayButtonHandler: Settings button not found!");
        }
    }
    
    void WireInfoButton()
    {
        // Find Info button by name
        GameObject infoObj = GameObject.Find("INFO");
        Button infoButton = null;
        
        if (infoObj != null)
        {
            infoButton = infoObj.GetComponent<Button>();
        }
        
        if (infoButton == null)
        {
            Button[] allButtons = FindObjectsByType<Button>(FindObjectsSortMode.None);
            foreach (Button btn in allButtons)
            {
                if (btn.name.ToUpper().Contains("INFO"))
                {
                    infoButton = btn;
                    break;
                }
            }
        }
        
        if (infoButton != null)
        {
            // Remove any existing listeners and reattach
            infoButton.onClick.RemoveAllListeners();
            infoButton.onClick.AddListener(OnInfoButtonClicked);
            infoButton.interactable = true;
            infoButton.enabled = true;
            infoButton.gameObject.SetActive(true);
            
            // Ensure CanvasGroup allows clicks
            CanvasGroup buttonCanvasGroup = infoButton.GetComponent<CanvasGroup>();
            if (buttonCanvasGroup == null)
            {
                buttonCanvasGroup = infoButton.gameObject.AddComponent<CanvasGroup>();
            }
            buttonCanvasGroup.blocksRaycasts = true;
            buttonCanvasGroup.interactable = true;
            buttonCanvasGroup.alpha = 1f;
            buttonCanvasGroup.ignoreParentGroups = true; // Ignore any parent CanvasGroup that might block
            
            Debug.Log("PlayButtonHandler: Info button wired to OnInfoButtonClicked");
        }
        else
        {
            Debug.LogWarning("PlayButtonHandler: Info button not found!");
        }
    }
    
    /// <summary>
    /// Removes anything left from the settings screen that could cover the menu and catch clicks.
    /// </summary>
    void CleanupSettingsUI()
    {
        Debug.Log("PlayButtonHandler: Cleaning up settings UI");
        
        // Remove SettingsPanel if it exists
        GameObject settingsPanel = GameObject.Find("SettingsPanel");
        if (settingsPanel != null)
        {
            Debug.Log("PlayButtonHandler: Found SettingsPanel - disabling it");
            // Destroy runs only at the end of the frame. Deactivating the object and switching off
            // its raycasting first stops it from catching clicks during the current frame.
            settingsPanel.SetActive(false);
            
            // Disable all raycasting immediately
            GraphicRaycaster raycaster = settingsPanel.GetComponent<GraphicRaycaster>();
            if (raycaster != null) raycaster.enabled = false;
            
            CanvasGroup canvasGroup = settingsPanel.GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.blocksRaycasts = false;
                canvasGroup.interactable = false;
            }
            
            // Destroy it completely
            Destroy(settingsPanel);
        }
        
        // Also check for any SettingsCanvas
        Canvas[] settingsCanvases = FindObjectsByType<Canvas>(FindObjectsSortMode.None);
        foreach (Canvas settingsCanvas in settingsCanvases)
        {
            if (settingsCanvas != null && settingsCanvas.name == "SettingsCanvas")
            {
                Debug.Log("PlayButtonHandler: Found SettingsCanvas - disabling and destroying it");
                settingsCanvas.gameObject.SetActive(false);
                
                GraphicRaycaster raycaster = settingsCanvas.GetComponent<GraphicRaycaster>();
                if (raycaster != null) raycaster.enabled = false;
                
                // Destroy canvas too
                Destroy(settingsCanvas.gameObject);
            }
        }
        
        // CRITICAL: Find and disable ANY images/background panels that might be blocking clicks
        // Look for large background images with raycastTarget enabled across the entire scene
        Image[] allImages = FindObjectsByType<Image>(FindObjectsSortMode.None);
        int disabledCount = 0;
        foreach (Image img in allImages)
        {
            if (img != null && img.gameObject != null)
            {
                // Check if this image is part of a settings UI
                if (img.transform.root.name.Contains("Settings"))
                {
                    Debug.Log($"PlayButtonHandler: Found settings-related image {img.name} - disabling parent");
                    img.transform.root.gameObject.SetActive(false);
                    Destroy(img.transform.root.gameObject);
                }
                // DON'T disable raycastTarget for button images - they need it to be clickable!
                else if (img.GetComponent<Button>() == null && img.GetComponentInParent<Button>() == null)
                {
                    // Check if it's a large background panel (not a button)
                    if (img.name.Contains("Panel") || img.name.Contains("Background"))
                    {
                        if (img.raycastTarget)
                        {
                            img.raycastTarget = false;
                            disabledCount++;
                        }
                    }
                }
            }
        }
        
        if (disabledCount > 0)
        {
            Debug.Log($"PlayButtonHandler: Disabled raycastTarget on {disabledCount} background images");
        }
    }
    
    /// <summary>
    /// Makes every non-settings canvas and button accept input, and raises the topmost canvas above
    /// the rest.
    /// </summary>
    void EnsureUIInputEnabled()
    {
        // FIRST: Remove ALL Settings-related UI objects
        Canvas[] allCanvases = FindObjectsByType<Canvas>(FindObjectsSortMode.None);
        foreach (Canvas canvas in allCanvases)
        {
            if (canvas != null && canvas.name == "SettingsCanvas")
            {
                Debug.Log($"PlayButtonHandler: Destroying SettingsCanvas in EnsureUIInputEnabled");
                // DestroyImmediate, unlike Destroy, removes the canvas at once. The
                // FindObjectsByType call below therefore no longer returns it.
                DestroyImmediate(canvas.gameObject);
            }
        }
        
        // Ensure all Canvas components have a GraphicRaycaster (except Settings)
        Canvas[] canvases = FindObjectsByType<Canvas>(FindObjectsSortMode.None);
        Canvas mainMenuCanvas = null;
        
        foreach (Canvas canvas in canvases)
        {
            if (canvas != null && canvas.name != "SettingsCanvas")
            {
                // Track the main menu canvas
                if (mainMenuCanvas == null || canvas.sortingOrder > mainMenuCanvas.sortingOrder)
                {
                    mainMenuCanvas = canvas;
                }
                
                if (canvas.GetComponent<GraphicRaycaster>() == null)
                {
                    canvas.gameObject.AddComponent<GraphicRaycaster>();
                }
                
                // Ensure canvas is active
                if (!canvas.gameObject.activeSelf)
                {
                    canvas.gameObject.SetActive(true);
                }
            }
        }
        
        // Force the main menu canvas to be on top
        if (mainMenuCanvas != null)
        {
            // Lifts the chosen canvas well above typical sorting orders so it draws, and takes
            // clicks, in front of the other canvases.
            mainMenuCanvas.sortingOrder = 1000; // Very high to ensure it's on top
            Debug.Log($"PlayButtonHandler: Main menu canvas '{mainMenuCanvas.name}' has sorting order {mainMenuCanvas.sortingOrder}");
        }
        
        // Ensure all Button components are interactable (except settings-related ones)
        Button[] buttons = FindObjectsByType<Button>(FindObjectsSortMode.None);
        foreach (Button btn in buttons)
        {
            if (btn != null)
            {
                // Skip settings-related buttons
                bool isSettingsButton = btn.name.Contains("Settings") || btn.transform.root.name.Contains("Settings");
                
                if (!isSettingsButton)
                {
                    btn.interactable = true;
                    btn.enabled = true;
                    
                    // Make sure button is active
                    if (!btn.gameObject.activeSelf)
                    {
                        btn.gameObject.SetActive(true);
                    }
                    
                    // Ensure CanvasGroup allows clicks
                    CanvasGroup btnCanvasGroup = btn.GetComponent<CanvasGroup>();
                    if (btnCanvasGroup != null)
                    {
                        btnCanvasGroup.blocksRaycasts = true;
                        btnCanvasGroup.interactable = true;
                    }
                }
            }
        }
        
        Debug.Log($"PlayButtonHandler: Ensured {buttons.Length} buttons are interactable");
    }
    
    /// <summary>
    /// Runs before Start each time the object is enabled. It resets the click guard and time scale
    /// so a returning menu starts usable.
    /// </summary>
    void OnEnable()
    {
        Debug.Log("PlayButtonHandler: OnEnable() called");
        
        // Reset fade state
        isFading = false;
        
        // Reset time scale
        Time.timeScale = 1f;
        
        // Ensure no fade is blocking
        ScreenFader fader = ScreenFader.GetInstance();
        if (fader != null && fader.fadeGroup != null)
        {
            fader.fadeGroup.alpha = 0f;
            fader.fadeGroup.blocksRaycasts = false;
        }
        
        // Disable raycast on fade animator's background initially
        if (fadeAnimator != null)
        {
            FadeAnimationHandler fadeHandler = fadeAnimator.GetComponent<FadeAnimationHandler>();
            if (fadeHandler != null && fadeHandler.fadeImage != null)
            {
                // The fade image must not catch clicks while the menu is shown. If there is no
                // FadeAnimationHandler, the Image on the animator object is used instead.
                fadeHandler.fadeImage.raycastTarget = false;
            }
            else
            {
                Image fadeImage = fadeAnimator.GetComponent<Image>();
                if (fadeImage != null)
                {
                    fadeImage.raycastTarget = false;
                }
            }
        }
        
        // Ensure no settings UI blocks input
        CleanupSettingsUI();
        
        // Ensure UI input is enabled on all elements in the scene
        EnsureUIInputEnabled();
    }
    
    void Update()
    {
        // Re-wire buttons periodically
        if (Time.frameCount % 60 == 0)
        {
            WirePlayButton();
            WireSettingsButton();
            WireInfoButton();
        }
        
        // Only do cleanup every 60 frames to avoid spam
        if (Time.frameCount % 60 == 0)
        {
            // Continuously monitor and disable Settings UI if it somehow appears
            GameObject settingsPanel = GameObject.Find("SettingsPanel");
            // Only objects that are themselves active are found and switched off. An object that
            // is active but sits under an inactive parent is not returned by GameObject.Find.
            if (settingsPanel != null && settingsPanel.activeSelf)
            {
                Debug.LogWarning("PlayButtonHandler: SettingsPanel found active - disabling it");
                settingsPanel.SetActive(false);
            }
            
            GameObject settingsCanvas = GameObject.Find("SettingsCanvas");
            if (settingsCanvas != null && settingsCanvas.activeSelf)
            {
                Debug.LogWarning("PlayButtonHandler: SettingsCanvas found active - disabling it");
                settingsCanvas.SetActive(false);
                
                GraphicRaycaster raycaster = settingsCanvas.GetComponent<GraphicRaycaster>();
                if (raycaster != null) raycaster.enabled = false;
            }
            
            // Monitor button state
            Button button = GetComponent<Button>();
            if (button == null)
            {
                foreach (Button btn in FindObjectsByType<Button>(FindObjectsSortMode.None))
                {
                    if (btn.name.ToLower().Contains("play"))
                    {
                        button = btn;
                        break;
                    }
                }
            }
            
            if (button != null)
            {
                // Turns the Play button back on if anything disabled it. It uses the same lookup
                // rule as WirePlayButton.
                if (!button.interactable || !button.enabled || !button.gameObject.activeSelf)
                {
                    Debug.LogWarning($"PlayButtonHandler: Play button is not interactable! interactable={button.interactable}, enabled={button.enabled}, active={button.gameObject.activeSelf}");
                    // Re-enable it
                    button.interactable = true;
                    button.enabled = true;
                    button.gameObject.SetActive(true);
                }
            }
        }
    }
    
    public void OnPlayButtonClicked()
    {
        Debug.Log("========================================");
        Debug.Log("PlayButtonHandler: OnPlayButtonClicked() CALLED!");
        Debug.Log($"PlayButtonHandler: Target scene index: {gameSceneIndex}");
        Debug.Log($"PlayButtonHandler: Current scene: {SceneManager.GetActiveScene().name} (index {SceneManager.GetActiveScene().buildIndex})");
        Debug.Log("========================================");
        
        // Prevent multiple clicks
        if (isFading)
        {
            Debug.LogWarning("PlayButtonHandler: Already loading, ignoring click");
            return;
        }
        
        isFading = true;
        
        // Ensure time scale is normal
        Time.timeScale = 1f;
        Debug.Log("PlayButtonHandler: Time scale set to 1");
        
        // Validate scene index
        if (gameSceneIndex < 0 || gameSceneIndex >= SceneManager.sceneCountInBuildSettings)
        {
            Debug.LogError($"PlayButtonHandler: Invalid scene index {gameSceneIndex}! Scene count: {SceneManager.sceneCountInBuildSettings}");
            Debug.LogError($"PlayButtonHandler: Defaulting to scene index 1");
            gameSceneIndex = 1;
        }
        
        // Load scene immediately with settings, without the fade animation
        Debug.Log("PlayButtonHandler: Loading scene directly with settings");
        
        // Apply settings through the scene load coroutine, run on the ScreenFader when there is
        // one: it survives the load, which destroys this menu object and its coroutines.
        ScreenFader fader = ScreenFader.GetInstance();
        (fader != null ? (MonoBehaviour)fader : this).StartCoroutine(LoadSceneWithSettingsFallback());
    }
    
    public void OnSettingsButtonClicked()
    {
        Debug.Log("PlayButtonHandler: OnSettingsButtonClicked() called - loading settings scene");
        
        // Use ScreenFader for smooth transition to settings scene
        ScreenFader fader = ScreenFader.GetInstance();
        if (fader != null)
        {
            // The settings and info scenes use fixed build indices 2 and 3, which are not checked
            // against the build scene count.
            fader.FadeOutToSceneIndex(2); // Settings scene is index 2
        }
        else
        {
            // Fallback to direct load
            SceneManager.LoadScene(2);
        }
    }
    
    public void OnInfoButtonClicked()
    {
        Debug.Log("PlayButtonHandler: OnInfoButtonClicked() called - loading info scene");
        
        // Use ScreenFader for smooth transition to info scene
        ScreenFader fader = ScreenFader.GetInstance();
        if (fader != null)
        {
            fader.FadeOutToSceneIndex(3); // Info scene is index 3
        }
        else
        {
            // Fallback to direct load
            SceneManager.LoadScene(3);
        }
    }
    
    /// <summary>
    /// Loads the game scene, waits for its objects to initialise, then applies the saved settings.
    /// </summary>
    IEnumerator LoadSceneWithSettingsFallback()
    {
        Debug.Log("========================================");
        Debug.Log("PlayButtonHandler: FALLBACK MODE - Loading scene directly");
        Debug.Log($"PlayButtonHandler: Loading scene index {gameSceneIndex}");
        Debug.Log("========================================");
        
        // Load the scene immediately
        try
        {
            // LoadScene finishes on the following frame, which is why the steps below wait. On an
            // exception the guard is cleared so Play can be clicked again.
            SceneManager.LoadScene(gameSceneIndex);
            Debug.Log($"PlayButtonHandler: SceneManager.LoadScene({gameSceneIndex}) called");
        }
        catch (System.Exception e)
        {
            Debug.LogError($"PlayButtonHandler: ERROR loading scene: {e.Message}");
            Debug.LogError($"PlayButtonHandler: Stack trace: {e.StackTrace}");
            isFading = false;
            yield break;
        }
        
        // Wait one frame for scene to actually load
        yield return null;
        
        Debug.Log("PlayButtonHandler: Waited one frame for scene load");
        
        // Wait additional time for Awake() and Start() methods to complete
        yield return new WaitForSeconds(0.2f);
        
        Debug.Log("PlayButtonHandler: Waited 0.2 seconds for components to initialize");
        
        // Apply settings using GameSettingsApplier as final step
        Debug.Log("PlayButtonHandler: Applying settings in fallback mode");
        try
        {
            // A failure is only logged. The time scale is still reset below, so the game does not
            // stay paused.
            GameSettingsApplier.ApplyAllSettings();
        }
        catch (System.Exception e)
        {
            Debug.LogError($"PlayButtonHandler: ERROR applying settings: {e.Message}");
        }
        
        // Ensure game is running
        Time.timeScale = 1f;
        
        Debug.Log("========================================");
        Debug.Log("PlayButtonHandler: Fallback complete - game should be ready");
        Debug.Log("========================================");
    }
    
    IEnumerator LoadSceneFallback()
    {
        // After 2 s, if the active scene is still build index 0, the game scene is loaded
        // directly.
        yield return new WaitForSeconds(2f);
        // Check if scene still not loaded (index 0 = menu)
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            Debug.Log("PlayButtonHandler: Fade animation didn't load scene, loading directly...");
            SceneManager.LoadScene(gameSceneIndex);
        }
    }
}
