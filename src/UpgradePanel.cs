/*
 * Shows a pause-time overlay where the player picks one of a set of randomly drawn upgrades.
 * ShowUpgradeOptions sets the time scale to zero, finds the UpgradeSystem if it is not yet known,
 * builds one button per upgrade and fades the panel in. A button click goes to OnUpgradeSelected,
 * which removes the buttons, plays a sound, applies the upgrade, tells any UpgradeDisplay about
 * it, then fades out. After the fade it hides the panel and restores the time scale. The isShowing
 * flag and the currentButtons list are the shared state that stop a second opening or a second
 * pick while one is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradePanel : MonoBehaviour
{
    [Header("UI References")]
    [Tooltip("Main panel GameObject")]
    public GameObject panelObject;
    /// <summary>
    /// When assigned, each button is a copy of this prefab and keeps the container's own layout. It
    /// needs a Text somewhere in its hierarchy for the label and a Button on its root for the
    /// click. When null, buttons are built in code and placed by hand.
    /// </summary>
    [Tooltip("Upgrade button prefab (or buttons if already in scene)")]
    public GameObject upgradeButtonPrefab;
    [Tooltip("Container for upgrade buttons")]
    public Transform buttonContainer;
    [Tooltip("Title text")]
    public Text titleText;
    [Tooltip("Fade component for smooth transitions")]
    public CanvasGroup canvasGroup;
    
    /// <summary>
    /// Both durations are in unscaled seconds, because time is paused while the panel is shown. A
    /// duration of zero skips the loop, and the alpha is set straight to its end value.
    /// </summary>
    [Header("Settings")]
    [Tooltip("Fade in duration")]
    public float fadeInDuration = 0.3f;
    [Tooltip("Fade out duration")]
    public float fadeOutDuration = 0.3f;
    
    [Header("Font Settings")]
    [Tooltip("Custom font (Truth and Ideals) - will be auto-loaded if null")]
    public Font customFont;

    private UpgradeSystem upgradeSystem;
    /// <summary>
    /// Holds the buttons of the current offer. OnUpgradeSelected treats an empty list as "already
    /// picked" and ignores further clicks.
    /// </summary>
    private List<GameObject> currentButtons = new List<GameObject>();
    /// <summary>
    /// Set true when the panel opens and false only in ResumeGame. This blocks any new
    /// ShowUpgradeOptions call until the fade-out has finished, not just while the buttons are
    /// visible.
    /// </summary>
    private bool isShowing = false;
    private PlayerAttack playerAttack;
    private AudioSource audioSource;
    private AudioClip upgradeSound;

    void Start()
    {
        // Find upgrade system
        FindUpgradeSystem();
        
        // Find player attack component
        playerAttack = FindAnyObjectByType<PlayerAttack>();
        
        // Get or create CanvasGroup for fade effects
        if (canvasGroup == null && panelObject != null)
        {
            // An existing CanvasGroup on the panel is reused, so a second group is never added.
            canvasGroup = panelObject.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = panelObject.AddComponent<CanvasGroup>();
            }
        }

        // Hide panel initially
        if (panelObject != null)
        {
            // The panel starts inactive and at zero alpha, so the first FadeIn rises from fully
            // transparent.
            panelObject.SetActive(false);
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 0f;
            }
        }
        
        // Set up audio source
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.playOnAwake = false;
        
        // Load upgrade sound
        upgradeSound = Resources.Load<AudioClip>("upgrade");
        // A second resource path is tried only when the first returns nothing. If both fail, the
        // click simply plays no sound.
        if (upgradeSound == null)
        {
            upgradeSound = Resources.Load<AudioClip>("my assets/upgrade");
        }
    }
    
    /// <summary>
    /// Called from Start and again on every show, so an UpgradeSystem that appears later in the
    /// scene is still picked up. Once found, no further search runs. While it is missing, each call
    /// logs the error again.
    /// </summary>
    void FindUpgradeSystem()
    {
        // Find upgrade system if not already found
        if (upgradeSystem == null)
        {
            upgradeSystem = FindAnyObjectByType<UpgradeSystem>();
            if (upgradeSystem == null)
            {
                Debug.LogError("UpgradePanel: UpgradeSystem not found! Please add an UpgradeSystem component to a GameObject in the scene.");
            }
            else
            {
                Debug.Log("UpgradePanel: Found UpgradeSystem!");
            }
        }
    }

    public void ShowUpgradeOptions()
    {
        // The win check comes before the isShowing check and the pause, so a blocked call leaves
        // the time scale untouched.
        GameWinManager gwm = FindAnyObjectByType<GameWinManager>();
        if (gwm != null && gwm.IsGameWin)
        {
            Debug.Log("UpgradePanel: Blocked - win screen is showing");
            return;
        }
        
        if (isShowing) return;
        
        isShowing = true;
        // The pause is set before the UpgradeSystem lookup. The failure path therefore has to call
        // ResumeGame, which undoes both the pause and isShowing.
        Time.timeScale = 0f; // Pause game
        
        // Make sure upgrade system is found
        FindUpgradeSystem();
        
        // If still not found, fail gracefully
        if (upgradeSystem == null)
        {
            Debug.LogError("UpgradePanel: Cannot show upgrades - UpgradeSystem not found! Please add an UpgradeSystem component to a GameObject in the scene.");
            ResumeGame();
            return;
        }

        // Get random upgrades
        List<UpgradeSystem.UpgradeData> availableUpgrades = upgradeSystem.GetRandomUpgrades(3);
        
        // Show panel
        if (panelObject != null)
        {
            panelObject.SetActive(true);
            
            // Make panel background more opaque for better visibility
            Image panelImage = panelObject.GetComponent<Image>();
            if (panelImage != null)
            {
                // The panel's Image colour is overwritten on every show, replacing any colour set
                // on the asset.
                panelImage.color = new Color(0f, 0f, 0f, 0.85f);
            }
        }

        if (titleText != null)
        {
            titleText.text = "Choose an Upgrade";
        }

        // Clear existing buttons
        ClearButtons();

        // Create buttons for each upgrade
        CreateUpgradeButtons(availableUpgrades);
        
        // Start fade in
        StartCoroutine(FadeIn());
    }

    void CreateUpgradeButtons(List<UpgradeSystem.UpgradeData> upgrades)
    {
        if (buttonContainer == null)
        {
            Debug.LogError("UpgradePanel: Button container not assigned!");
            return;
        }
        
        // Remove any layout components for manual positioning; prefab buttons are not positioned
        // here, so they keep the container's layout
        RectTransform containerRect = buttonContainer.GetComponent<RectTransform>();
        // Layout components are removed only for buttons built in code, because those are placed
        // by anchoredPosition and a layout group would override it. Destroy takes effect at the
        // end of the frame. The container is collapsed to zero size at its parent's centre, so
        // button offsets are measured from that centre.
        if (containerRect != null && upgradeButtonPrefab == null)
        {
            // Remove vertical layout if it exists
            VerticalLayoutGroup layoutGroup = buttonContainer.GetComponent<VerticalLayoutGroup>();
            if (layoutGroup != null)
            {
                Destroy(layoutGroup);
            }
            
            // Remove content size fitter
            ContentSizeFitter contentSizeFitter = buttonContainer.GetComponent<ContentSizeFitter>();
            if (contentSizeFitter != null)
            {
                Destroy(contentSizeFitter);
            }
            
            // Set container to center
            containerRect.anchorMin = new Vector2(0.5f, 0.5f);
            containerRect.anchorMax = new Vector2(0.5f, 0.5f);
            containerRect.pivot = new Vector2(0.5f, 0.5f);
            containerRect.anchoredPosition = Vector2.zero;
            containerRect.sizeDelta = Vector2.zero;
        }

        // Only buttons built in code use and advance this index. Prefab buttons are left to the
        // container layout.
        int index = 0;
        foreach (var upgrade in upgrades)
        {
            GameObject buttonObj;
            
            if (upgradeButtonPrefab != null)
            {
                // Instantiate prefab
                buttonObj = Instantiate(upgradeButtonPrefab, buttonContainer);
            }
            else
            {
                // Create button from scratch
                buttonObj = new GameObject("UpgradeButton");
                buttonObj.transform.SetParent(buttonContainer);
                
                // Add button component
                Button button = buttonObj.AddComponent<Button>();
                
                // Add image
                Image buttonImage = buttonObj.AddComponent<Image>();
                // Grey background for attack upgrades
                bool isAttackUpgrade = (upgrade.type == UpgradeSystem.UpgradeType.PunchAttack ||
                                       upgrade.type == UpgradeSystem.UpgradeType.AutoAimAttack ||
                                       upgrade.type == UpgradeSystem.UpgradeType.BeamAttack ||
                                       upgrade.type == UpgradeSystem.UpgradeType.DashAttack ||
                                       upgrade.type == UpgradeSystem.UpgradeType.AreaAttack ||
                                       upgrade.type == UpgradeSystem.UpgradeType.TrailAttack);
                
                // Darker grey background for effect upgrades
                bool isEffectUpgrade = (upgrade.type == UpgradeSystem.UpgradeType.ChainLightning ||
                                       upgrade.type == UpgradeSystem.UpgradeType.LingeringDamage ||
                                       upgrade.type == UpgradeSystem.UpgradeType.DoubleHit ||
                                       upgrade.type == UpgradeSystem.UpgradeType.Lifesteal ||
                                       upgrade.type == UpgradeSystem.UpgradeType.Fracture ||
                                       upgrade.type == UpgradeSystem.UpgradeType.Rainbow);
                
                if (isAttackUpgrade)
                {
                    // Light grey background for attack upgrades
                    buttonImage.color = new Color(0.8f, 0.8f, 0.8f, 1f);
                }
                else if (isEffectUpgrade)
                {
                    // Darker grey background for effect upgrades
                    buttonImage.color = new Color(0.4f, 0.4f, 0.4f, 1f);
                }
                else
                {
                    // Default dark grey
                    buttonImage.color = new Color(0.1f, 0.1f, 0.1f, 1f);
                }
                
                // Add text child
                GameObject textObj = new GameObject("Text");
                textObj.transform.SetParent(buttonObj.transform);
                Text buttonText = textObj.AddComponent<Text>();
                
                // Load and apply custom font
                Font fontToUse = null;
                if (GameSettings.useCustomFont)
                {
                    if (customFont == null)
                    {
                        // Try to auto-load the font
                        Font[] allFonts = Resources.FindObjectsOfTypeAll<Font>();
                        foreach (Font font in allFonts)
                        {
                            if (font != null && (font.name.Contains("Truth") || font.name.Contains("Ideals")))
                            {
                                fontToUse = font;
                                customFont = font; // Cache it
                                break;
                            }
                        }
                    }
                    else
                    {
                        fontToUse = customFont;
                    }
                }
                
                // Apply font to button text
                if (fontToUse != null)
                {
                    buttonText.font = fontToUse;
                }
                else
                {
                    // If no custom font is chosen or found, the built-in legacy runtime font is
                    // used, so the Text always has a font.
                    buttonText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
                }
                buttonText.fontSize = 24;
                buttonText.color = Color.white;
                buttonText.alignment = TextAnchor.MiddleCenter;
                // Best fit lets the label shrink or grow between 18 and 28. This means two-line
                // name and description text can fit the fixed button size.
                buttonText.resizeTextForBestFit = true;
                buttonText.resizeTextMinSize = 18;
                buttonText.resizeTextMaxSize = 28;
                
                RectTransform textRect = textObj.GetComponent<RectTransform>();
                // The text rect is stretched to fill the whole button.
                textRect.anchorMin = Vector2.zero;
                textRect.anchorMax = Vector2.one;
                textRect.sizeDelta = Vector2.zero;
                textRect.anchoredPosition = Vector2.zero;
                
                // Set button rect - make it larger for better visibility
                RectTransform buttonRect = buttonObj.GetComponent<RectTransform>();
                buttonRect.sizeDelta = new Vector2(500, 120);
                // Set pivot and anchor to center for proper positioning
                buttonRect.anchorMin = new Vector2(0.5f, 0.5f);
                buttonRect.anchorMax = new Vector2(0.5f, 0.5f);
                buttonRect.pivot = new Vector2(0.5f, 0.5f);
                
                // Position buttons vertically - space them out more
                float spacing = 140f;
                // The buttons are centred as a column about the container's centre. Example: with
                // 3 upgrades, totalHeight is 2 × 140 = 280, so the y positions are 140, 0 and
                // -140. With 1 upgrade, totalHeight is 0 and the button sits at y 0.
                float totalHeight = (upgrades.Count - 1) * spacing;
                buttonRect.anchoredPosition = new Vector2(0, (totalHeight / 2f) - (index * spacing));
                index++;
            }

            // Setup button
            Text text = buttonObj.GetComponentInChildren<Text>();
            if (text != null)
            {
                text.text = upgrade.name + "\n" + upgrade.description;
            }

            Button btn = buttonObj.GetComponent<Button>();
            if (btn != null)
            {
                // Each listener captures its own copy of the type, so every button applies the
                // upgrade of its own card.
                UpgradeSystem.UpgradeType upgradeType = upgrade.type; // Capture for closure
                btn.onClick.AddListener(() => OnUpgradeSelected(upgradeType));
            }

            // Both prefab and code-built buttons are tracked, so ClearButtons can destroy either
            // kind.
            currentButtons.Add(buttonObj);
        }
    }

    void ClearButtons()
    {
        foreach (GameObject button in currentButtons)
        {
            // Buttons destroyed elsewhere compare equal to null in Unity and are skipped.
            if (button != null)
            {
                Destroy(button);
            }
        }
        currentButtons.Clear();
    }

    /// <summary>
    /// The cards are cleared on the first pick, so a second click before the panel hides does
    /// nothing.
    /// </summary>
    void OnUpgradeSelected(UpgradeSystem.UpgradeType upgradeType)
    {
        // Clearing comes before anything else, so a second click in the same offer returns here
        // and applies nothing twice.
        if (currentButtons.Count == 0) return;
        ClearButtons();

        // Play upgrade sound
        if (audioSource != null && upgradeSound != null)
        {
            audioSource.PlayOneShot(upgradeSound, SoundEffectManager.GetVolume());
        }
        
        // Apply the selected upgrade
        if (upgradeSystem != null)
        {
            // If the UpgradeSystem is missing, no upgrade is applied, but the panel still fades
            // out and the game resumes.
            upgradeSystem.ApplyUpgrade(upgradeType);
        }
        
        // Notify upgrade display about the applied upgrade
        UpgradeDisplay upgradeDisplay = FindAnyObjectByType<UpgradeDisplay>();
        if (upgradeDisplay != null)
        {
            Debug.Log($"UpgradePanel: Notifying UpgradeDisplay of upgrade: {upgradeType}");
            upgradeDisplay.OnUpgradeApplied(upgradeType);
        }
        else
        {
            Debug.LogWarning("UpgradePanel: UpgradeDisplay not found! Effect upgrades won't be displayed.");
        }
        
        // The game stays paused until the fade-out coroutine ends and calls ResumeGame.
        StartCoroutine(FadeOutAndResume());
    }
    
    IEnumerator FadeIn()
    {
        if (canvasGroup == null) yield break;
        
        float elapsed = 0f;
        // elapsed / fadeInDuration can pass 1 on the last frame; Mathf.Lerp clamps it. The
        // assignment after the loop fixes the final alpha at exactly 1.
        while (elapsed < fadeInDuration)
        {
            elapsed += Time.unscaledDeltaTime;
            canvasGroup.alpha = Mathf.Lerp(0f, 1f, elapsed / fadeInDuration);
            yield return null;
        }
        canvasGroup.alpha = 1f;
    }
    
    IEnumerator FadeOutAndResume()
    {
        if (canvasGroup != null)
        {
            // Fade out
            float elapsed = 0f;
            while (elapsed < fadeOutDuration)
            {
                elapsed += Time.unscaledDeltaTime;
                canvasGroup.alpha = Mathf.Lerp(1f, 0f, elapsed / fadeOutDuration);
                yield return null;
            }
            // The alpha is pinned to 0 after the loop so the next FadeIn starts from transparent.
            canvasGroup.alpha = 0f;
        }
        
        // Hide panel
        if (panelObject != null)
        {
            panelObject.SetActive(false);
        }
        
        ResumeGame();
    }

    void ResumeGame()
    {
        // The time scale is always set to 1, not back to whatever value it held before the panel
        // opened.
        Time.timeScale = 1f; // Resume game
        isShowing = false;
    }
}
