/*
 * Builds and runs an in-game settings screen in Unity. On Start it finds or creates a canvas,
 * builds a panel, a title and any controls not assigned in the Inspector, fills them from the
 * static GameSettings values, and then wires the handlers. Each handler writes one GameSettings
 * field and refreshes its label. The volume and display-toggle handlers also push the value into a
 * live manager or scene component when one is found. The canvas and fallback font set in
 * SetupCanvas are shared state that the later steps depend on, so the call order in Start matters.
 * Leaving by the BACK button or Escape hides the settings UI, restores time scale, input and the
 * fade overlay, loads scene index 0, and then runs a coroutine that repairs main-menu input after
 * the load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// Manages the settings UI and provides debugging controls
/// Includes volume sliders, brightness slider, difficulty interval slider, god mode button and display toggles
/// </summary>
public class SettingsManager : MonoBehaviour
{
    /// <summary>
    /// For each of these left empty, except the font toggle pair, CreateUIElements builds a
    /// replacement inside the settings panel. An assigned one keeps its Inspector layout but still
    /// gets its value from InitializeUI and its handler wired by this class.
    /// </summary>
    [Header("UI References (Optional - will be created if null)")]
    [Tooltip("Brightness slider")]
    public Slider brightnessSlider;
    
    [Tooltip("Font toggle button")]
    public Button fontToggleButton;
    
    [Tooltip("Font toggle button text")]
    public Text fontToggleText;
    
    [Tooltip("Difficulty interval slider (tiled)")]
    public Slider difficultyIntervalSlider;
    
    [Tooltip("Difficulty interval display text")]
    public Text difficultyIntervalText;
    
    [Tooltip("God mode toggle button")]
    public Button godModeButton;
    
    [Tooltip("God mode button text")]
    public Text godModeText;
    
    [Tooltip("Limit effect upgrades button")]
    public Button limitEffectUpgradesButton;
    
    [Tooltip("Limit effect upgrades button text")]
    public Text limitEffectUpgradesText;
    
    [Tooltip("Show level up toggle button")]
    public Button showLevelUpToggleButton;
    
    [Tooltip("Show level up toggle button text")]
    public Text showLevelUpToggleText;
    
    [Tooltip("Show upgrade list button")]
    public Button showUpgradeListButton;
    
    [Tooltip("Show upgrade list button text")]
    public Text showUpgradeListText;
    
    [Tooltip("Music volume slider")]
    public Slider musicVolumeSlider;
    
    [Tooltip("Music volume display text")]
    public Text musicVolumeText;
    
    [Tooltip("Sound effect volume slider")]
    public Slider soundEffectVolumeSlider;
    
    [Tooltip("Sound effect volume display text")]
    public Text soundEffectVolumeText;
    
    [Tooltip("Back button")]
    public Button backButton;
    
    /// <summary>
    /// Passed to CreateText for every label it builds. The label's rect height is this size plus
    /// 10, so 18 gives a 400 by 28 box.
    /// </summary>
    [Header("UI Settings")]
    [Tooltip("Font size for labels")]
    public int labelFontSize = 18;
    
    /// <summary>
    /// Used for all generated buttons, including the BACK button when it has to be created. Buttons
    /// taken from the Inspector or found in the scene keep their own text size.
    /// </summary>
    [Tooltip("Font size for button text")]
    public int buttonFontSize = 16;
    
    [Header("Font Settings")]
    [Tooltip("Custom font (Truth and Ideals)")]
    public Font customFont;
    
    /// <summary>
    /// Set by SetupCanvas and used as the parent for the panel, title and BACK button. On leaving,
    /// it is deactivated directly only when its name is SettingsCanvas, because the fallback search
    /// may pick up some other canvas in the scene.
    /// </summary>
    private Canvas canvas;
    /// <summary>
    /// Built-in LegacyRuntime font loaded in SetupCanvas. It must be loaded before CreateUIElements
    /// runs, or generated texts would be assigned no font.
    /// </summary>
    private Font defaultFont;
    
    // Difficulty interval values (in seconds)
    private readonly float[] difficultyIntervals = { 30f, 45f, 60f, 75f, 90f, 105f, 120f, 135f, 150f };
    /// <summary>
    /// Parallel to the seconds table above: the slider's whole-number value is an index into both,
    /// so they must keep the same length and order. For example, index 4 means 90 seconds and shows
    /// 1:30. The slider's maximum is derived from the seconds table's length.
    /// </summary>
    private readonly string[] difficultyIntervalLabels = { "0:30", "0:45", "1:00", "1:15", "1:30", "1:45", "2:00", "2:15", "2:30" };
    
    /// <summary>
    /// SetupCanvas supplies the canvas and fallback font that CreateUIElements needs. InitializeUI
    /// then writes the saved values into the sliders before the brightness and difficulty handlers
    /// below are attached. As a result, those writes do not call OnBrightnessChanged or
    /// OnDifficultyIntervalChanged, and nothing is written back to GameSettings.
    /// </summary>
    void Start()
    {
        SetupCanvas();
        CreateUIElements();
        InitializeUI();
        
        // Set up event listeners
        if (brightnessSlider != null)
        {
            brightnessSlider.onValueChanged.AddListener(OnBrightnessChanged);
        }
        
        if (difficultyIntervalSlider != null)
        {
            difficultyIntervalSlider.onValueChanged.AddListener(OnDifficultyIntervalChanged);
        }
        
        if (godModeButton != null)
        {
            godModeButton.onClick.AddListener(ToggleGodMode);
        }
        
        if (limitEffectUpgradesButton != null)
        {
            limitEffectUpgradesButton.onClick.AddListener(ToggleLimitEffectUpgrades);
        }
        
        if (showLevelUpToggleButton != null)
        {
            showLevelUpToggleButton.onClick.AddListener(ToggleShowLevelUpToggle);
        }
        
        if (showUpgradeListButton != null)
        {
            showUpgradeListButton.onClick.AddListener(ToggleShowUpgradeList);
        }
        
        if (musicVolumeSlider != null)
        {
            // CreateUIElements has already attached this handler to a slider it built, while an
            // Inspector slider has none from this class yet. Clearing first leaves exactly one
            // runtime listener, so each change calls OnMusicVolumeChanged once. RemoveAllListeners
            // leaves listeners set up in the Inspector in place.
            musicVolumeSlider.onValueChanged.RemoveAllListeners();
            musicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeChanged);
        }
        
        if (soundEffectVolumeSlider != null)
        {
            // Same reset as for the music slider, so OnSoundEffectVolumeChanged runs once per
            // change.
            soundEffectVolumeSlider.onValueChanged.RemoveAllListeners();
            soundEffectVolumeSlider.onValueChanged.AddListener(OnSoundEffectVolumeChanged);
        }
    }
    
    /// <summary>
    /// Setup canvas if it doesn't exist
    /// </summary>
    private void SetupCanvas()
    {
        // Try to find existing canvas
        GameObject settingsCanvasObj = GameObject.Find("SettingsCanvas");
        // GameObject.Find only sees active objects, so an inactive SettingsCanvas is not reused
        // here and the search falls through to any other canvas.
        if (settingsCanvasObj != null)
        {
            canvas = settingsCanvasObj.GetComponent<Canvas>();
        }
        
        // The fallback takes whatever active canvas is found first, and that canvas then hosts the
        // settings panel. Its name decides how GoBackToMainMenu hides it later.
        if (canvas == null)
        {
            // Try to find any canvas
            canvas = FindAnyObjectByType<Canvas>();
        }
        
        if (canvas == null)
        {
            // Create settings canvas
            GameObject canvasObj = new GameObject("SettingsCanvas");
            // Created only when the scene has no active canvas at all. Overlay mode draws it in
            // screen space without a camera, and sorting order 100 puts it above overlay canvases
            // with a lower order.
            canvas = canvasObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 100; // Above other UI
            
            // The scaler is left at its default constant-pixel settings, so the fixed positions
            // used below are not scaled with resolution.
            CanvasScaler scaler = canvasObj.AddComponent<CanvasScaler>();
            
            // Without a GraphicRaycaster, the sliders and buttons on this canvas would receive no
            // pointer clicks.
            GraphicRaycaster raycaster = canvasObj.AddComponent<GraphicRaycaster>();
        }
        
        // Get default font
        defaultFont = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
    }
    
    /// <summary>
    /// Create UI elements programmatically if they don't exist
    /// </summary>
    private void CreateUIElements()
    {
        // Create settings panel background
        GameObject panelObj = new GameObject("SettingsPanel");
        // The panel is built every time, with no check for an existing one. It is parented with
        // worldPositionStays false so the anchors and size below are taken in canvas space.
        panelObj.transform.SetParent(canvas.transform, false);
        Image panelImage = panelObj.AddComponent<Image>();
        panelImage.color = new Color(0.1f, 0.1f, 0.1f, 0.9f); // Dark transparent background
        panelImage.raycastTarget = false; // Don't block clicks
        
        RectTransform panelRect = panelObj.GetComponent<RectTransform>();
        panelRect.anchorMin = new Vector2(0.5f, 0.5f);
        panelRect.anchorMax = new Vector2(0.5f, 0.5f);
        panelRect.pivot = new Vector2(0.5f, 0.5f);
        // The panel is 1200 by 900 and centred on the canvas, so it spans x -600 to 600 and y -450
        // to 450 around the screen centre. The controls are placed using the same centre-relative
        // coordinates.
        panelRect.sizeDelta = new Vector2(1200f, 900f);
        panelRect.anchoredPosition = Vector2.zero;
        
        // Calculate positions for UI elements with proper spacing
        float topY = 300f; // Positive since UI elements are at screen center
        float centerX = 0f;
        // Each row moves 80 units down: the title at 300, music at 220, sound effects at 140,
        // brightness at 60, difficulty at -20, then the four buttons at -100, -180, -260 and -340.
        // Most labels sit 25 above their row and sliders 15 below it, for example a music label at
        // y 245 and its slider at 205.
        float elementSpacing = 80f;
        float currentY = topY; // Start from top
        
        // Create title
        GameObject titleObj = new GameObject("SettingsTitle");
        // The title is parented to the canvas rather than the panel, so it sits beside the panel
        // in the hierarchy instead of inside it.
        titleObj.transform.SetParent(canvas.transform, false);
        Text titleText = titleObj.AddComponent<Text>();
        // Use custom font if enabled, otherwise use default
        Font titleFont = GameSettings.useCustomFont && customFont != null ? customFont : defaultFont;
        titleText.font = titleFont;
        titleText.text = "SETTINGS";
        titleText.fontSize = 40;
        titleText.color = Color.white;
        titleText.alignment = TextAnchor.MiddleCenter;
        
        RectTransform titleRect = titleObj.GetComponent<RectTransform>();
        titleRect.anchorMin = new Vector2(0.5f, 0.5f);
        titleRect.anchorMax = new Vector2(0.5f, 0.5f);
        titleRect.pivot = new Vector2(0.5f, 0.5f);
        titleRect.anchoredPosition = new Vector2(centerX, currentY);
        titleRect.sizeDelta = new Vector2(400f, 50f);
        
        // Later siblings render over earlier ones, so this keeps the title above the panel that
        // was added to the canvas just before it.
        titleObj.transform.SetAsLastSibling();
        
        currentY -= elementSpacing;
        
        // Music Volume Slider
        if (musicVolumeText == null)
        {
            // The label is built from the current saved volume, so 0.75 shows Music Volume: 75%.
            // InitializeUI later rewrites it through UpdateMusicVolumeText with the same rounding.
            int musicVolumePercent = Mathf.RoundToInt(GameSettings.musicVolume * 100f);
            musicVolumeText = CreateText("MusicVolumeLabel",
                string.Format("Music Volume: {0}%", musicVolumePercent),
                labelFontSize, new Vector2(centerX, currentY + 25f), panelObj.transform, Color.white);
        }
        
        if (musicVolumeSlider == null)
        {
            // Range and value are set before the handler is attached, so placing the saved volume
            // here does not call OnMusicVolumeChanged. CreateSlider's own default of 1 is
            // overwritten at once.
            musicVolumeSlider = CreateSlider("MusicVolumeSlider", new Vector2(centerX, currentY - 15f), panelObj.transform);
            musicVolumeSlider.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, 20f);
            musicVolumeSlider.minValue = 0f;
            musicVolumeSlider.maxValue = 1f;
            musicVolumeSlider.value = GameSettings.musicVolume;
            musicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeChanged);
        }
        
        currentY -= elementSpacing;
        
        // Sound Effect Volume Slider
        if (soundEffectVolumeText == null)
        {
            // Same pattern as the music row, built from GameSettings.soundEffectVolume.
            int soundEffectVolumePercent = Mathf.RoundToInt(GameSettings.soundEffectVolume * 100f);
            soundEffectVolumeText = CreateText("SoundEffectVolumeLabel",
                string.Format("Sound Effect Volume: {0}%", soundEffectVolumePercent),
                labelFontSize, new Vector2(centerX, currentY + 25f), panelObj.transform, Color.white);
        }
        
        if (soundEffectVolumeSlider == null)
        {
            soundEffectVolumeSlider = CreateSlider("SoundEffectVolumeSlider", new Vector2(centerX, currentY - 15f), panelObj.transform);
            soundEffectVolumeSlider.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, 20f);
            soundEffectVolumeSlider.minValue = 0f;
            soundEffectVolumeSlider.maxValue = 1f;
            soundEffectVolumeSlider.value = GameSettings.soundEffectVolume;
            soundEffectVolumeSlider.onValueChanged.AddListener(OnSoundEffectVolumeChanged);
        }
        
        currentY -= elementSpacing;
        
        // Create brightness slider
        CreateText("BrightnessLabel", "Brightness", labelFontSize, new Vector2(centerX, currentY + 15f), panelObj.transform, Color.white);
        // The brightness label is created unconditionally and not kept in a field, so its text
        // never changes. A created slider keeps CreateSlider's 0 to 1 range, and its value is set
        // in InitializeUI.
        if (brightnessSlider == null)
        {
            brightnessSlider = CreateSlider("BrightnessSlider", new Vector2(centerX, currentY - 15f), panelObj.transform);
            brightnessSlider.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, 20f);
        }
        
        currentY -= elementSpacing;
        
        // Create difficulty interval slider
        if (difficultyIntervalText == null)
        {
            // The 1:30 text is only a placeholder; InitializeUI replaces it with the label for the
            // saved interval.
            difficultyIntervalText = CreateText("DifficultyIntervalLabel", "Difficulty Interval: 1:30", labelFontSize, new Vector2(centerX, currentY + 25f), panelObj.transform, Color.white);
        }
        
        if (difficultyIntervalSlider == null)
        {
            // Created with CreateSlider's 0 to 1 range. InitializeUI widens it to whole-number
            // indices 0 to 8 before placing the saved value.
            difficultyIntervalSlider = CreateSlider("DifficultyIntervalSlider", new Vector2(centerX, currentY - 15f), panelObj.transform);
            difficultyIntervalSlider.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, 20f);
        }
        
        currentY -= elementSpacing;
        
        // Create god mode button
        if (godModeButton == null)
        {
            // Button labels start with fixed ON/OFF wording and are corrected from GameSettings in
            // InitializeUI. The child Text is stored so the toggle handlers can rewrite it.
            godModeButton = CreateButton("GodModeButton", "God Mode: OFF", new Vector2(centerX, currentY), panelObj.transform, buttonFontSize);
            godModeText = godModeButton.GetComponentInChildren<Text>();
            godModeButton.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 60f);
        }
        
        currentY -= elementSpacing;
        
        // Create limit effect upgrades button
        if (limitEffectUpgradesButton == null)
        {
            // The text reference is taken from the generated button's child. A button assigned in
            // the Inspector without its text field set gets no label updates, because every update
            // checks that field for null.
            limitEffectUpgradesButton = CreateButton("LimitEffectUpgradesButton", "Limit Effects (3): ON", new Vector2(centerX, currentY), panelObj.transform, buttonFontSize);
            limitEffectUpgradesText = limitEffectUpgradesButton.GetComponentInChildren<Text>();
            limitEffectUpgradesButton.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 60f);
        }
        
        currentY -= elementSpacing;
        
        // Create show level up toggle button
        if (showLevelUpToggleButton == null)
        {
            showLevelUpToggleButton = CreateButton("ShowLevelUpToggleButton", "Show Level Up Toggle: ON", new Vector2(centerX, currentY), panelObj.transform, buttonFontSize);
            showLevelUpToggleText = showLevelUpToggleButton.GetComponentInChildren<Text>();
            showLevelUpToggleButton.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 60f);
        }
        
        currentY -= elementSpacing;
        
        // Create show upgrade list toggle button
        if (showUpgradeListButton == null)
        {
            showUpgradeListButton = CreateButton("ShowUpgradeListButton", "Show Upgrade List: ON", new Vector2(centerX, currentY), panelObj.transform, buttonFontSize);
            showUpgradeListText = showUpgradeListButton.GetComponentInChildren<Text>();
            showUpgradeListButton.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 60f);
        }
        
        // An assigned button is kept. Otherwise a scene object named BACK is adopted, given a
        // Button component if it lacks one, and moved under the settings canvas. Only active
        // objects are found, so an inactive BACK object is not adopted and a new button is created
        // instead.
        if (backButton == null)
        {
            // Try to find existing BACK button in scene first
            GameObject existingBackButton = GameObject.Find("BACK");
            if (existingBackButton != null)
            {
                backButton = existingBackButton.GetComponent<Button>();
                
                // If button doesn't have Button component, add it
                if (backButton == null)
                {
                    backButton = existingBackButton.AddComponent<Button>();
                }
                
                // Ensure the BACK button is on this canvas
                existingBackButton.transform.SetParent(canvas.transform, false);
            }
            else
            {
                // Create BACK button in settings panel (bottom left)
                backButton = CreateButton("BACK", "BACK", new Vector2(-550f, -400f), canvas.transform, buttonFontSize);
                // Placed relative to the canvas centre at x -550 and y -400, near the panel's
                // lower-left corner, and shrunk from CreateButton's default 300 by 50.
                backButton.GetComponent<RectTransform>().sizeDelta = new Vector2(150f, 50f);
            }
        }
        
        // Clearing first keeps a single GoBackToMainMenu handler, even if an adopted or assigned
        // button already had runtime listeners. Moving it to the last sibling draws it above the
        // panel and title.
        if (backButton != null)
        {
            // Remove any existing listeners
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(GoBackToMainMenu);
            // Ensure button is on top
            backButton.transform.SetAsLastSibling();
        }
    }
    
    /// <summary>
    /// Create a text UI element
    /// </summary>
    private Text CreateText(string name, string text, int fontSize, Vector2 position, Transform parent, Color color)
    {
        // The rect is anchored and pivoted at the parent's centre, so position is an offset from
        // that centre. The box is 400 wide and fontSize plus 10 high, with the text centred
        // inside.
        GameObject textObj = new GameObject(name);
        textObj.transform.SetParent(parent, false);
        Text textComp = textObj.AddComponent<Text>();
        // Use custom font if enabled, otherwise use default
        Font fontToUse = GameSettings.useCustomFont && customFont != null ? customFont : defaultFont;
        textComp.font = fontToUse;
        textComp.text = text;
        textComp.fontSize = fontSize;
        textComp.color = color;
        textComp.alignment = TextAnchor.MiddleCenter;
        
        RectTransform rect = textObj.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(0.5f, 0.5f);
        rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.pivot = new Vector2(0.5f, 0.5f);
        rect.anchoredPosition = position;
        rect.sizeDelta = new Vector2(400f, fontSize + 10);
        
        return textComp;
    }
    
    /// <summary>
    /// Create a slider UI element
    /// </summary>
    private Slider CreateSlider(string name, Vector2 position, Transform parent)
    {
        // Builds the child hierarchy a UGUI Slider needs: a full-size background used as its
        // target graphic, a fill area holding the fill rect, and a handle slide area holding the
        // handle. The Slider moves the fill and handle anchors from its value.
        GameObject sliderObj = new GameObject(name);
        sliderObj.transform.SetParent(parent, false);
        // A new GameObject has a plain Transform; adding a RectTransform replaces it so the object
        // can be laid out on the canvas.
        RectTransform sliderRect = sliderObj.AddComponent<RectTransform>();
        sliderRect.anchorMin = new Vector2(0.5f, 0.5f);
        sliderRect.anchorMax = new Vector2(0.5f, 0.5f);
        sliderRect.pivot = new Vector2(0.5f, 0.5f);
        sliderRect.anchoredPosition = position;
        sliderRect.sizeDelta = new Vector2(400f, 20f);
        
        Slider slider = sliderObj.AddComponent<Slider>();
        
        // Background
        GameObject bgObj = new GameObject("Background");
        bgObj.transform.SetParent(sliderObj.transform, false);
        Image bgImage = bgObj.AddComponent<Image>();
        bgImage.color = new Color(0.2f, 0.2f, 0.2f, 1f);
        RectTransform bgRect = bgObj.GetComponent<RectTransform>();
        bgRect.anchorMin = Vector2.zero;
        bgRect.anchorMax = Vector2.one;
        bgRect.sizeDelta = Vector2.zero;
        slider.targetGraphic = bgImage;
        
        // Fill Area - required for slider to work
        GameObject fillAreaObj = new GameObject("Fill Area");
        fillAreaObj.transform.SetParent(sliderObj.transform, false);
        // This object gets no Graphic, so nothing has added a RectTransform yet and GetComponent
        // returns null; the check below adds one. The same check on the Fill and Handle objects
        // finds the RectTransform that their Image already brought with it.
        RectTransform fillAreaRect = fillAreaObj.GetComponent<RectTransform>();
        if (fillAreaRect == null)
        {
            fillAreaRect = fillAreaObj.AddComponent<RectTransform>();
        }
        // The fill area spans the full width but only the middle half of the height, for example
        // 10 of a 20-unit-high slider.
        fillAreaRect.anchorMin = new Vector2(0f, 0.25f);
        fillAreaRect.anchorMax = new Vector2(1f, 0.75f);
        fillAreaRect.anchoredPosition = Vector2.zero;
        fillAreaRect.sizeDelta = Vector2.zero;
        
        // Fill
        GameObject fillObj = new GameObject("Fill");
        fillObj.transform.SetParent(fillAreaObj.transform, false);
        Image fillImage = fillObj.AddComponent<Image>();
        fillImage.color = new Color(0.2f, 0.6f, 1f, 1f);
        RectTransform fillRect = fillObj.GetComponent<RectTransform>();
        if (fillRect == null)
        {
            fillRect = fillObj.AddComponent<RectTransform>();
        }
        fillRect.anchorMin = Vector2.zero;
        fillRect.anchorMax = Vector2.one;
        fillRect.sizeDelta = Vector2.zero;
        slider.fillRect = fillRect;
        
        // Handle Slide Area - required for slider to work
        GameObject handleSlideAreaObj = new GameObject("Handle Slide Area");
        handleSlideAreaObj.transform.SetParent(sliderObj.transform, false);
        RectTransform handleSlideAreaRect = handleSlideAreaObj.GetComponent<RectTransform>();
        if (handleSlideAreaRect == null)
        {
            handleSlideAreaRect = handleSlideAreaObj.AddComponent<RectTransform>();
        }
        // The slide area stretches over the whole slider so the handle can travel its full width.
        handleSlideAreaRect.anchorMin = Vector2.zero;
        handleSlideAreaRect.anchorMax = Vector2.one;
        handleSlideAreaRect.sizeDelta = Vector2.zero;
        
        // Handle
        GameObject handleObj = new GameObject("Handle");
        handleObj.transform.SetParent(handleSlideAreaObj.transform, false);
        Image handleImage = handleObj.AddComponent<Image>();
        handleImage.color = Color.white;
        RectTransform handleRect = handleObj.GetComponent<RectTransform>();
        if (handleRect == null)
        {
            handleRect = handleObj.AddComponent<RectTransform>();
        }
        handleRect.anchorMin = new Vector2(0.5f, 0.5f);
        handleRect.anchorMax = new Vector2(0.5f, 0.5f);
        handleRect.pivot = new Vector2(0.5f, 0.5f);
        // The handle keeps a fixed 20 by 20 size; only its anchors follow the value.
        handleRect.sizeDelta = new Vector2(20f, 20f);
        slider.handleRect = handleRect;
        
        // Every slider starts with range 0 to 1 and value 1, and callers overwrite these as
        // needed.
        slider.minValue = 0f;
        slider.maxValue = 1f;
        slider.value = 1f;
        
        return slider;
    }
    
    /// <summary>
    /// Create a button UI element
    /// </summary>
    private Button CreateButton(string name, string buttonText, Vector2 position, Transform parent, int fontSize)
    {
        // The Image serves as both the button's raycast target and its transition graphic. The
        // label is a child stretched over the button's whole rect.
        GameObject buttonObj = new GameObject(name);
        buttonObj.transform.SetParent(parent, false);
        Image buttonImage = buttonObj.AddComponent<Image>();
        buttonImage.color = new Color(0.3f, 0.3f, 0.3f, 1f);
        Button button = buttonObj.AddComponent<Button>();
        button.targetGraphic = buttonImage;
        
        GameObject textObj = new GameObject("Text");
        textObj.transform.SetParent(buttonObj.transform, false);
        Text textComp = textObj.AddComponent<Text>();
        // Use custom font if enabled, otherwise use default
        Font fontToUse = GameSettings.useCustomFont && customFont != null ? customFont : defaultFont;
        textComp.font = fontToUse;
        textComp.text = buttonText;
        textComp.fontSize = fontSize;
        textComp.color = Color.white;
        textComp.alignment = TextAnchor.MiddleCenter;
        
        RectTransform textRect = textObj.GetComponent<RectTransform>();
        textRect.anchorMin = Vector2.zero;
        textRect.anchorMax = Vector2.one;
        textRect.sizeDelta = Vector2.zero;
        
        RectTransform buttonRect = buttonObj.GetComponent<RectTransform>();
        buttonRect.anchorMin = new Vector2(0.5f, 0.5f);
        buttonRect.anchorMax = new Vector2(0.5f, 0.5f);
        buttonRect.pivot = new Vector2(0.5f, 0.5f);
        buttonRect.anchoredPosition = position;
        buttonRect.sizeDelta = new Vector2(300f, 50f);
        
        // Add hover effect
        ColorBlock colors = button.colors;
        colors.normalColor = new Color(0.3f, 0.3f, 0.3f, 1f);
        colors.highlightedColor = new Color(0.4f, 0.4f, 0.4f, 1f);
        colors.pressedColor = new Color(0.2f, 0.2f, 0.2f, 1f);
        button.colors = colors;
        
        return button;
    }
    
    /// <summary>
    /// Initialize UI elements with current settings
    /// </summary>
    private void InitializeUI()
    {
        if (brightnessSlider != null)
        {
            // A created slider has range 0 to 1, so the stored brightness is placed on that scale.
            // An assigned slider keeps its own range, and the Slider clamps the value to it.
            brightnessSlider.value = GameSettings.brightness;
        }
        
        if (difficultyIntervalSlider != null)
        {
            // Configure slider range to the available intervals before the value is set
            difficultyIntervalSlider.minValue = 0;
            // With nine entries the maximum is 8. If the value were set first under the default 0
            // to 1 range, an index such as 4 would be clamped to 1.
            difficultyIntervalSlider.maxValue = difficultyIntervals.Length - 1;
            difficultyIntervalSlider.wholeNumbers = true;
            // Find the current interval index
            int currentIndex = GetDifficultyIntervalIndex(GameSettings.difficultyIncreaseInterval);
            // No handler is attached yet, so an interval missing from the table shows as 1:00
            // while GameSettings keeps its own value until the slider is moved.
            difficultyIntervalSlider.value = currentIndex;
            UpdateDifficultyIntervalText(currentIndex);
        }
        
        // Each toggle label is rewritten from the current flag, replacing the fixed text the
        // generated buttons started with.
        UpdateGodModeText();
        
        if (limitEffectUpgradesText != null)
        {
            limitEffectUpgradesText.text = GameSettings.limitEffectUpgrades ? 
                "Limit Effects (3): ON" : "Limit Effects (3): OFF";
        }
        
        if (showLevelUpToggleText != null)
        {
            showLevelUpToggleText.text = GameSettings.showLevelUpToggle ? 
                "Show Level Up Toggle: ON" : "Show Level Up Toggle: OFF";
        }
        
        if (showUpgradeListText != null)
        {
            showUpgradeListText.text = GameSettings.showUpgradeList ? 
                "Show Upgrade List: ON" : "Show Upgrade List: OFF";
        }
        
        // Initialize music volume slider
        if (musicVolumeSlider != null)
        {
            musicVolumeSlider.value = GameSettings.musicVolume;
            UpdateMusicVolumeText(GameSettings.musicVolume);
        }
        
        // Initialize sound effect volume slider
        if (soundEffectVolumeSlider != null)
        {
            soundEffectVolumeSlider.value = GameSettings.soundEffectVolume;
            UpdateSoundEffectVolumeText(GameSettings.soundEffectVolume);
        }
    }
    
    /// <summary>
    /// Get the index of a difficulty interval value
    /// </summary>
    private int GetDifficultyIntervalIndex(float interval)
    {
        // Linear search using Mathf.Approximately, so a small float error still matches: 90
        // returns 4. A value not in the table, such as 100, falls back to index 2.
        for (int i = 0; i < difficultyIntervals.Length; i++)
        {
            if (Mathf.Approximately(difficultyIntervals[i], interval))
            {
                return i;
            }
        }
        // Default to 1:00 (60 seconds) if not found
        return 2; // Index of 60
    }
    
    /// <summary>
    /// Called when brightness slider value changes
    /// </summary>
    private void OnBrightnessChanged(float value)
    {
        // Only stores the value; nothing in this class applies brightness to the screen.
        GameSettings.brightness = value;
    }
    
    /// <summary>
    /// Called when difficulty interval slider value changes
    /// </summary>
    private void OnDifficultyIntervalChanged(float value)
    {
        // Clamp value to valid range
        int index = Mathf.RoundToInt(value);
        // wholeNumbers already limits the slider, but rounding and clamping keep the table lookup
        // in range for any float. For example, 3.0 becomes index 3, which is 75 seconds with label
        // 1:15.
        index = Mathf.Clamp(index, 0, difficultyIntervals.Length - 1);
        
        // Update setting
        GameSettings.difficultyIncreaseInterval = difficultyIntervals[index];
        
        // Update text
        UpdateDifficultyIntervalText(index);
        
        Debug.Log($"SettingsManager: Difficulty interval set to {GameSettings.difficultyIncreaseInterval} seconds. Will be applied to GameTimer when game starts.");
    }
    
    /// <summary>
    /// Update difficulty interval text
    /// </summary>
    private void UpdateDifficultyIntervalText(int index)
    {
        if (difficultyIntervalText != null && index >= 0 && index < difficultyIntervalLabels.Length)
        {
            difficultyIntervalText.text = "Difficulty Interval: " + difficultyIntervalLabels[index];
        }
    }
    
    /// <summary>
    /// Called when music volume slider value changes
    /// </summary>
    private void OnMusicVolumeChanged(float value)
    {
        // The value is stored in GameSettings whether or not a music manager exists. When
        // GetInstance returns one, that manager also gets the value at once. The log shows the
        // percentage without decimals, so 0.456 logs 46%.
        GameSettings.musicVolume = value;
        UpdateMusicVolumeText(value);
        
        // Apply to BackgroundMusicManager if it exists
        BackgroundMusicManager musicManager = BackgroundMusicManager.GetInstance();
        if (musicManager != null)
        {
            musicManager.SetVolume(value);
        }
        else
        {
            Debug.LogWarning("SettingsManager: BackgroundMusicManager not found - volume will be applied when manager is created");
        }
        
        Debug.Log($"SettingsManager: Music volume set to {value * 100f:F0}%");
    }
    
    /// <summary>
    /// Update music volume text
    /// </summary>
    private void UpdateMusicVolumeText(float value)
    {
        if (musicVolumeText != null)
        {
            // Rounded to the nearest whole percent, so 0.333 gives 33.
            int percent = Mathf.RoundToInt(value * 100f);
            musicVolumeText.text = string.Format("Music Volume: {0}%", percent);
        }
    }
    
    /// <summary>
    /// Called when sound effect volume slider value changes
    /// </summary>
    private void OnSoundEffectVolumeChanged(float value)
    {
        // Same flow as the music handler, but against SoundEffectManager.
        GameSettings.soundEffectVolume = value;
        UpdateSoundEffectVolumeText(value);
        
        // Apply to SoundEffectManager if it exists
        SoundEffectManager soundManager = SoundEffectManager.GetInstance();
        if (soundManager != null)
        {
            soundManager.SetVolume(value);
        }
        else
        {
            Debug.LogWarning("SettingsManager: SoundEffectManager not found - volume will be applied when manager is created");
        }
        
        Debug.Log($"SettingsManager: Sound effect volume set to {value * 100f:F0}%");
    }
    
    /// <summary>
    /// Update sound effect volume text
    /// </summary>
    private void UpdateSoundEffectVolumeText(float value)
    {
        if (soundEffectVolumeText != null)
        {
            int percent = Mathf.RoundToInt(value * 100f);
            soundEffectVolumeText.text = string.Format("Sound Effect Volume: {0}%", percent);
        }
    }
    
    /// <summary>
    /// Toggle god mode
    /// </summary>
    private void ToggleGodMode()
    {
        // Flips the flag and rewrites the label; nothing here applies it to a running game.
        GameSettings.godMode = !GameSettings.godMode;
        UpdateGodModeText();
        
        Debug.Log($"SettingsManager: God mode toggled to {GameSettings.godMode}. Effects will be applied when game starts.");
    }
    
    /// <summary>
    /// Update god mode button text
    /// </summary>
    private void UpdateGodModeText()
    {
        if (godModeText != null)
        {
            godModeText.text = GameSettings.godMode ? "God Mode: ON" : "God Mode: OFF";
        }
    }
    
    /// <summary>
    /// Toggle limit effect upgrades
    /// </summary>
    private void ToggleLimitEffectUpgrades()
    {
        // Only the flag and its label change here; no scene object is updated.
        GameSettings.limitEffectUpgrades = !GameSettings.limitEffectUpgrades;
        
        Debug.Log($"SettingsManager: Limit effect upgrades toggled to {GameSettings.limitEffectUpgrades}.");
        
        if (limitEffectUpgradesText != null)
        {
            limitEffectUpgradesText.text = GameSettings.limitEffectUpgrades ? 
                "Limit Effects (3): ON" : "Limit Effects (3): OFF";
        }
    }
    
    /// <summary>
    /// Toggle show level up toggle
    /// </summary>
    private void ToggleShowLevelUpToggle()
    {
        GameSettings.showLevelUpToggle = !GameSettings.showLevelUpToggle;
        
        Debug.Log($"SettingsManager: Show level up toggle toggled to {GameSettings.showLevelUpToggle}.");
        
        if (showLevelUpToggleText != null)
        {
            showLevelUpToggleText.text = GameSettings.showLevelUpToggle ? 
                "Show Level Up Toggle: ON" : "Show Level Up Toggle: OFF";
        }
        
        // Update immediately if LevelUI exists in scene
        LevelUI levelUI = FindAnyObjectByType<LevelUI>();
        // Found by a scene-wide search at click time. When no LevelUI is loaded, only the flag
        // changes.
        if (levelUI != null)
        {
            levelUI.SetLevelUpToggleVisible(GameSettings.showLevelUpToggle);
        }
    }
    
    /// <summary>
    /// Toggle show upgrade list
    /// </summary>
    private void ToggleShowUpgradeList()
    {
        GameSettings.showUpgradeList = !GameSettings.showUpgradeList;
        
        Debug.Log($"SettingsManager: Show upgrade list toggled to {GameSettings.showUpgradeList}.");
        
        if (showUpgradeListText != null)
        {
            showUpgradeListText.text = GameSettings.showUpgradeList ? 
                "Show Upgrade List: ON" : "Show Upgrade List: OFF";
        }
        
        // Update immediately if UpgradeDisplay exists in scene
        UpgradeDisplay upgradeDisplay = FindAnyObjectByType<UpgradeDisplay>();
        // Same pattern as the level-up toggle: a loaded UpgradeDisplay is shown or hidden at once,
        // otherwise only the flag changes.
        if (upgradeDisplay != null)
        {
            upgradeDisplay.SetVisible(GameSettings.showUpgradeList);
        }
    }
    
    /// <summary>
    /// Handle escape key to go back to main menu
    /// </summary>
    void Update()
    {
        // Escape goes through the same exit path as the BACK button. GetKeyDown is true only on
        // the frame of the press, so holding the key triggers it once.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GoBackToMainMenu();
        }
    }
    
    /// <summary>
    /// Go back to main menu - cleans up settings UI and loads main menu
    /// </summary>
    private void GoBackToMainMenu()
    {
        // Exit sequence: restore time scale, clear the fade overlay, hide the settings panel and
        // canvas, make sure an EventSystem exists, load scene index 0, then start a follow-up
        // coroutine. Time scale is reset before that coroutine starts because its WaitForSeconds
        // runs on scaled time and would not finish at a scale of 0.
        Debug.Log("SettingsManager: Going back to main menu - cleaning up UI");
        
        // Reset Time.timeScale to normal
        Time.timeScale = 1f;
        
        // Ensure fade overlay is hidden when going back to main menu
        ScreenFader screenFader = ScreenFader.GetInstance();
        // Alpha 0 hides the overlay, and blocksRaycasts false stops it from catching clicks meant
        // for the menu.
        if (screenFader != null && screenFader.fadeGroup != null)
        {
            screenFader.fadeGroup.alpha = 0f;
            screenFader.fadeGroup.blocksRaycasts = false;
            Debug.Log("SettingsManager: Fade overlay cleared");
        }
        
        // Hide settings panel
        GameObject settingsPanel = GameObject.Find("SettingsPanel");
        // Only an active panel is found, so one already hidden is skipped. CreateUIElements adds
        // neither a GraphicRaycaster nor a CanvasGroup to the panel, so the two checks below act
        // only on components present for other reasons.
        if (settingsPanel != null)
        {
            Debug.Log("SettingsManager: Disabling SettingsPanel");
            settingsPanel.SetActive(false);
            
            GraphicRaycaster panelRaycaster = settingsPanel.GetComponent<GraphicRaycaster>();
            if (panelRaycaster != null)
            {
                panelRaycaster.enabled = false;
            }
            
            // Also disable CanvasGroup if it exists
            CanvasGroup panelCanvasGroup = settingsPanel.GetComponent<CanvasGroup>();
            if (panelCanvasGroup != null)
            {
                panelCanvasGroup.blocksRaycasts = false;
                panelCanvasGroup.interactable = false;
            }
        }
        
        // Hide settings canvas
        if (canvas != null && canvas.name == "SettingsCanvas")
        {
            Debug.Log("SettingsManager: Disabling SettingsCanvas");
            canvas.gameObject.SetActive(false); // Keep canvas in scene but disabled
            
            GraphicRaycaster canvasRaycaster = canvas.GetComponent<GraphicRaycaster>();
            if (canvasRaycaster != null)
            {
                canvasRaycaster.enabled = false;
            }
        }
        else
        {
            // Also check for SettingsCanvas by name
            GameObject settingsCanvas = GameObject.Find("SettingsCanvas");
            // Covers the case where SetupCanvas picked some other canvas: that one stays active,
            // and the canvas named SettingsCanvas is hidden instead.
            if (settingsCanvas != null)
            {
                Debug.Log("SettingsManager: Found and disabling SettingsCanvas");
                settingsCanvas.SetActive(false);
                
                GraphicRaycaster canvasRaycaster = settingsCanvas.GetComponent<GraphicRaycaster>();
                if (canvasRaycaster != null)
                {
                    canvasRaycaster.enabled = false;
                }
            }
        }
        
        // Ensure EventSystem is active in main menu
        EventSystem eventSystem = FindAnyObjectByType<EventSystem>();
        // A newly created EventSystem is marked DontDestroyOnLoad so it survives the scene load
        // below and the menu buttons can take input.
        if (eventSystem == null)
        {
            // Create EventSystem if it doesn't exist
            GameObject eventSystemObj = new GameObject("EventSystem");
            eventSystemObj.AddComponent<EventSystem>();
            eventSystemObj.AddComponent<StandaloneInputModule>();
            DontDestroyOnLoad(eventSystemObj);
            Debug.Log("SettingsManager: Created EventSystem for main menu");
        }
        else
        {
            // An existing EventSystem is reactivated together with its input module, since a
            // disabled EventSystem or module sends no pointer events.
            if (!eventSystem.gameObject.activeSelf)
            {
                eventSystem.gameObject.SetActive(true);
            }
            eventSystem.enabled = true;
            
            // Ensure StandaloneInputModule is active
            StandaloneInputModule inputModule = eventSystem.GetComponent<StandaloneInputModule>();
            if (inputModule != null)
            {
                inputModule.enabled = true;
            }
            Debug.Log("SettingsManager: EventSystem found and active");
        }
        
        // Load main menu scene
        Debug.Log("SettingsManager: Loading main menu scene");
        // LoadScene without a mode completes on a later frame, so the remaining code still runs in
        // this frame.
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        
        // After scene loads, ensure main menu buttons work; run on the ScreenFader when there is
        // one, as the load destroys this object and its coroutines
        (screenFader != null ? (MonoBehaviour)screenFader : this).StartCoroutine(EnsureMainMenuButtonsWork());
    }
    
    /// <summary>
    /// When script is destroyed, ensure cleanup (fallback, but GoBackToMainMenu should handle it)
    /// </summary>
    void OnDestroy()
    {
        // Runs whenever this object is destroyed, including by the scene load in GoBackToMainMenu,
        // and repeats that cleanup without the input repair. Objects already hidden are inactive
        // and not found by GameObject.Find, so the repeated panel and canvas steps then do
        // nothing.
        Debug.Log("SettingsManager: OnDestroy() called - cleaning up");
        
        // Reset Time.timeScale
        Time.timeScale = 1f;
        
        // Ensure fade overlay is hidden
        ScreenFader screenFader = ScreenFader.GetInstance();
        if (screenFader != null && screenFader.fadeGroup != null)
        {
            screenFader.fadeGroup.alpha = 0f;
            screenFader.fadeGroup.blocksRaycasts = false;
        }
        
        // Disable settings UI as fallback
        GameObject settingsPanel = GameObject.Find("SettingsPanel");
        if (settingsPanel != null)
        {
            settingsPanel.SetActive(false);
        }
        
        if (canvas != null && canvas.name == "SettingsCanvas")
        {
            canvas.gameObject.SetActive(false);
        }
        else
        {
            GameObject settingsCanvas = GameObject.Find("SettingsCanvas");
            if (settingsCanvas != null)
            {
                settingsCanvas.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Ensure main menu buttons work by enabling all UI elements and EventSystem
    /// </summary>
    private IEnumerator EnsureMainMenuButtonsWork()
    {
        // Wait until the end of the frame for scene to load
        yield return new WaitForEndOfFrame();
        
        // Wait briefly to ensure all UI elements are initialized
        yield return new WaitForSeconds(0.1f);
        
        // Ensure EventSystem is active and fully functional
        EventSystem eventSystem = FindAnyObjectByType<EventSystem>();
        // By the time the waits end, the new scene is loaded. The EventSystem is forced active and
        // given a StandaloneInputModule if it lacks one, since without both the menu's buttons get
        // no clicks.
        if (eventSystem != null)
        {
            eventSystem.gameObject.SetActive(true);
            eventSystem.enabled = true;
            
            // Ensure StandaloneInputModule is active and enabled
            StandaloneInputModule inputModule = eventSystem.GetComponent<StandaloneInputModule>();
            if (inputModule != null)
            {
                inputModule.enabled = true;
            }
            else
            {
                eventSystem.gameObject.AddComponent<StandaloneInputModule>();
            }
            Debug.Log("SettingsManager: EventSystem enabled for main menu after scene load");
        }
        else
        {
            // Create EventSystem if it doesn't exist
            GameObject eventSystemObj = new GameObject("EventSystem");
            // Unlike the one made in GoBackToMainMenu, this EventSystem is not marked
            // DontDestroyOnLoad, so it lives only in the loaded menu scene.
            eventSystemObj.AddComponent<EventSystem>();
            eventSystemObj.AddComponent<StandaloneInputModule>();
            Debug.Log("SettingsManager: Created EventSystem for main menu after scene load");
        }
        
        // Find and ensure main menu buttons are interactable
        GameObject settingsButton = GameObject.Find("SETTINGS");
        // The menu buttons are looked up by the names SETTINGS and INFO. Only active objects are
        // found, and a missing object or Button component is skipped without error.
        if (settingsButton != null)
        {
            Button btn = settingsButton.GetComponent<Button>();
            if (btn != null)
            {
                btn.interactable = true;
                btn.enabled = true;
                settingsButton.SetActive(true);
                
                // Ensure CanvasGroup allows interaction
                CanvasGroup canvasGroup = settingsButton.GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                {
                    canvasGroup.interactable = true;
                    canvasGroup.blocksRaycasts = true;
                }
                
                Debug.Log("SettingsManager: Settings button enabled");
            }
        }
        
        GameObject infoButton = GameObject.Find("INFO");
        // Same steps as for SETTINGS: the button is made interactable, and any CanvasGroup on it
        // is opened for interaction and raycasts.
        if (infoButton != null)
        {
            Button btn = infoButton.GetComponent<Button>();
            if (btn != null)
            {
                btn.interactable = true;
                btn.enabled = true;
                infoButton.SetActive(true);
                
                // Ensure CanvasGroup allows interaction
                CanvasGroup canvasGroup = infoButton.GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                {
                    canvasGroup.interactable = true;
                    canvasGroup.blocksRaycasts = true;
                }
                
                Debug.Log("SettingsManager: Info button enabled");
            }
        }
        
        // Ensure all canvases have GraphicRaycaster
        Canvas[] canvases = FindObjectsByType<Canvas>(FindObjectsSortMode.None);
        // FindObjectsByType skips inactive objects by default, and None leaves the result
        // unsorted. Each active canvas gets a GraphicRaycaster added or re-enabled, since UI on a
        // canvas without one receives no pointer events.
        foreach (Canvas c in canvases)
        {
            if (c != null && c.gameObject.activeSelf)
            {
                GraphicRaycaster raycaster = c.GetComponent<GraphicRaycaster>();
                if (raycaster == null)
                {
                    c.gameObject.AddComponent<GraphicRaycaster>();
                }
                else
                {
                    raycaster.enabled = true;
                }
                Debug.Log($"SettingsManager: Canvas '{c.name}' has GraphicRaycaster enabled");
            }
        }
        
        // Reset Time.timeScale to ensure game is not paused
        Time.timeScale = 1f;
    }
}
