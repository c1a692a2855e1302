// The host's part of the build scenes: each scene's objects, built in code from the game's real
// components with the names, tags and fields the scripts look up (the engine scenes are not written).
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Indices 0 to 3 follow the build order; DropdownSample is registered under -1 instead of a
    /// build index.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene(0, "MainMenu", MainMenu);
        Engine.RegisterScene(1, "GameScene", GameScene);
        Engine.RegisterScene(2, "Settings", Settings);
        Engine.RegisterScene(3, "Info", Info);
        Engine.RegisterScene(-1, "DropdownSample", DropdownSample);
    }

    static void MainMenu()
    {
        // Each scene builds its own EventSystem object, since every scene is built from nothing.
        EventSystemObject();

        // FadeCanvas is parented under the ScreenFader object at sortingOrder 100, so its black
        // Image draws above the menu at 0. Its CanvasGroup reaches the fader only through
        // fadeGroup. Since no Stretch is applied, the image keeps its default rect size.
        var fader = new GameObject("ScreenFader").AddComponent<ScreenFader>();
        var fadeCanvas = Canvas("FadeCanvas", 100, fader.transform);
        fader.fadeGroup = fadeCanvas.gameObject.AddComponent<CanvasGroup>();
        fadeCanvas.gameObject.AddComponent<Image>().color = Color.black;

        var menu = Canvas("MenuCanvas", 0, null);
        // The buttons sit 100 units apart, top to bottom PLAY, SETTINGS, INFO. Only PLAY gets a
        // component here.
        var play = MenuButton("PLAY", menu.transform, 100f);
        MenuButton("SETTINGS", menu.transform, 0f);
        MenuButton("INFO", menu.transform, -100f);
        var handler = play.gameObject.AddComponent<PlayButtonHandler>();

        // Fade covers the whole menu canvas through Stretch. Its clear colour keeps it out of
        // Screen's image list, which skips zero alpha. Its Animator is the one handed to
        // PlayButtonHandler.
        var fade = Child("Fade", menu.transform);
        Stretch(fade.AddComponent<Image>()).color = Color.clear;
        handler.fadeAnimator = fade.AddComponent<Animator>();
        fade.AddComponent<FadeAnimationHandler>();
    }

    static void GameScene()
    {
        // The MainCamera tag is what Camera.main looks up. Size 5 shows 10 world units of height,
        // and z of -10 keeps the z-0 sprites in front of the camera.
        var cameraObj = new GameObject("Main Camera");
        cameraObj.tag = "MainCamera";
        var camera = cameraObj.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5f;
        cameraObj.transform.position = new Vector3(0f, 0f, -10f);
        cameraObj.AddComponent<CameraFollow2D>();

        // Both the "Player" tag and the name "player" are set; BatSpawner tries the tag first and
        // falls back to the name.
        var player = new GameObject("player");
        player.tag = "Player";
        player.AddComponent<SpriteRenderer>().sprite = Placeholder();
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<CircleCollider2D>();
        player.AddComponent<Player2DController>();
        player.AddComponent<PlayerHealth>();
        player.AddComponent<PlayerAttack>();
        player.AddComponent<PlayerLevelSystem>();

        new GameObject("MapBounds").AddComponent<MapBounds>();

        // The enemy prefab gets Rigidbody2D before Enemy, which BatSpawner's code notes needs one.
        // Its SpriteRenderer is left with no sprite.
        var enemy = Engine.CreateAsset("Enemy");
        enemy.AddComponent<Rigidbody2D>();
        enemy.AddComponent<Enemy>();
        enemy.AddComponent<CircleCollider2D>();
        enemy.AddComponent<SpriteRenderer>();

        // All four spawners share one prefab and differ only in the fields set here. The two
        // special ones are gated at player levels 5 and 10.
        Spawner("EnemySpawner", enemy);
        Spawner("EnemySpawner2", enemy).requiredDifficultyLevel = 3;
        var special = Spawner("SpecialEnemySpawner", enemy);
        special.requiredPlayerLevel = 5;
        special.enemyTypeToRecycle = 1;
        special.sizeMultiplier = 1.5f;
        special.colorTint = new Color(0.6f, 0.4f, 1f);
        special.speedMultiplier = 1.2f;
        special.damageMultiplier = 1.5f;
        special.healthMultiplier = 2f;
        var special2 = Spawner("SpecialEnemySpawner2", enemy);
        special2.requiredPlayerLevel = 10;
        special2.enemyTypeToRecycle = 2;
        special2.colorTint = Color.red;

        new GameObject("BatSpawner").AddComponent<BatSpawner>();
        new GameObject("BossSpawner").AddComponent<BossSpawner>();
        new GameObject("GameTimer").AddComponent<GameTimer>();
        new GameObject("UpgradeSystem").AddComponent<UpgradeSystem>();
        new GameObject("GameOverManager").AddComponent<GameOverManager>();
        new GameObject("GameWinManager").AddComponent<GameWinManager>();
        new GameObject("VictoryManager").AddComponent<VictoryManager>();
        new GameObject("GameSceneSettingsApplier").AddComponent<GameSceneSettingsApplier>();
        new GameObject("BrightnessManager").AddComponent<BrightnessManager>();
        EventSystemObject();

        // The HUD components sit on the canvas object itself; UpgradePanel is then wired to its
        // panel, title and button container through its fields.
        var hud = Canvas("HUD", 0, null);
        hud.gameObject.AddComponent<CanvasScaler>();
        var upgradePanel = hud.gameObject.AddComponent<UpgradePanel>();
        hud.gameObject.AddComponent<HealthBar>();
        hud.gameObject.AddComponent<UpgradeDisplay>();
        hud.gameObject.AddComponent<Minimap>();

        var panel = Child("UpgradePanel", hud.transform);
        // A black overlay at 0.8 alpha stretched over the whole HUD.
        Stretch(panel.AddComponent<Image>()).color = new Color(0f, 0f, 0f, 0.8f);
        upgradePanel.panelObject = panel;
        upgradePanel.titleText = Label("Title", panel.transform, "");
        // Adding RectTransform to a plain GameObject replaces its Transform, giving the container
        // a UI rect.
        upgradePanel.buttonContainer = Child("ButtonContainer", panel.transform).AddComponent<RectTransform>();

        var levelUI = Child("LevelUI", hud.transform).AddComponent<LevelUI>();
        levelUI.levelText = Label("LevelText", levelUI.transform, "");
        levelUI.expBarBackground = Child("ExpBarBackground", levelUI.transform).AddComponent<Image>();
        levelUI.expBarFill = Child("ExpBarFill", levelUI.transform).AddComponent<Image>();
        // A Filled image draws only the fillAmount share of itself, which is what lets the bar
        // show partial progress.
        levelUI.expBarFill.type = Image.Type.Filled;
    }

    static void Settings()
    {
        EventSystemObject();
        // The settings canvas starts empty apart from its scaler; SettingsManager lives on a
        // separate object.
        Canvas("SettingsCanvas", 0, null).gameObject.AddComponent<CanvasScaler>();
        new GameObject("SettingsManager").AddComponent<SettingsManager>();
    }

    static void Info()
    {
        EventSystemObject();
        var canvas = Canvas("InfoCanvas", 0, null);
        // Screen prints this two-line text as one line joined by " / ".
        Label("InfoText", canvas.transform,
            "Move with WASD or the arrow keys. Attack with the left mouse button.\n" +
            "Pick an upgrade at each level, survive the rising difficulty and defeat the boss.");
        var back = MenuButton("BACK", canvas.transform, -300f);
        var helper = back.gameObject.AddComponent<FadeButtonHelper>();
        // The click listener is wired here in code, to a helper on the BACK object itself.
        back.onClick.AddListener(helper.FadeToMainMenu);
    }

    static void DropdownSample()
    {
        EventSystemObject();
        var canvas = Canvas("Canvas", 0, null);
        var sample = canvas.gameObject.AddComponent<DropdownSample>();
        var text = Child("Text", canvas.transform).AddComponent<TextMeshProUGUI>();
        var without = Dropdown("DropdownWithoutPlaceholder", canvas.transform, 0);
        // The second dropdown gets -1 instead of an option index.
        var with = Dropdown("DropdownWithPlaceholder", canvas.transform, -1);
        var button = MenuButton("Button", canvas.transform, -200f);
        button.onClick.AddListener(sample.OnButtonClick);
        // The sample's three fields are private and serialized, as the inspector sets them.
        var fields = typeof(DropdownSample);
        // If a field name stops matching, GetField returns null and SetValue throws, so these
        // strings must track the sample's field names.
        fields.GetField("text", Hidden).SetValue(sample, text);
        fields.GetField("dropdownWithoutPlaceholder", Hidden).SetValue(sample, without);
        fields.GetField("dropdownWithPlaceholder", Hidden).SetValue(sample, with);
    }

    const System.Reflection.BindingFlags Hidden = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

    // --- building blocks ---

    static Sprite placeholder;

    // Missing art: a plain white sprite.
    public static Sprite Placeholder()
    {
        // The sprite is built on first use and cached in a static field. The check uses Unity's
        // null, so a destroyed sprite is rebuilt. 32 pixels at 32 pixels per unit make one world
        // unit square, centred on its pivot.
        if (placeholder == null)
        {
            var tex = new Texture2D(32, 32);
            var pixels = new Color[32 * 32];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
            tex.SetPixels(pixels);
            tex.Apply();
            placeholder = Sprite.Create(tex, new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f), 32f);
        }
        return placeholder;
    }

    static void EventSystemObject()
    {
        var es = new GameObject("EventSystem");
        es.AddComponent<EventSystem>();
        // StandaloneInputModule lets the EventSystem route pointer and key input to the UI.
        es.AddComponent<StandaloneInputModule>();
    }

    static Canvas Canvas(string name, int sortingOrder, Transform parent)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        var canvas = go.AddComponent<Canvas>();
        // Overlay canvases draw over everything, stacked by sortingOrder. The GraphicRaycaster
        // lets their graphics receive pointer events.
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.sortingOrder = sortingOrder;
        go.AddComponent<GraphicRaycaster>();
        return canvas;
    }

    static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the child keeps its local position, rotation and scale
        // under the new parent.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// This needs a RectTransform, which adding a UI graphic such as Image supplies. Anchors at 0
    /// and 1 with zero sizeDelta make the rect fill its parent exactly. The same component is
    /// returned so calls can chain.
    /// </summary>
    static T Stretch<T>(T graphic) where T : Component
    {
        var rt = graphic.GetComponent<RectTransform>();
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        return graphic;
    }

    static Text Label(string name, Transform parent, string content)
    {
        var text = Child(name, parent).AddComponent<Text>();
        text.text = content;
        // The built-in font is set so the text has something to render with.
        text.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
        return text;
    }

    static Button MenuButton(string name, Transform parent, float y)
    {
        var go = Child(name, parent);
        var image = go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        button.targetGraphic = image;
        var rt = go.GetComponent<RectTransform>();
        // Each button is 240 by 60, centred horizontally, and placed y units from its parent's
        // centre.
        rt.sizeDelta = new Vector2(240f, 60f);
        rt.anchoredPosition = new Vector2(0f, y);
        // The label repeats the button's name and takes no raycasts, so clicks fall through to the
        // button's image.
        Label("Text", go.transform, name).raycastTarget = false;
        return button;
    }

    static TMP_Dropdown Dropdown(string name, Transform parent, int value)
    {
        var go = Child(name, parent);
        var dropdown = go.AddComponent<TMP_Dropdown>();
        dropdown.targetGraphic = go.AddComponent<Image>();
        foreach (var option in new[] { "Option A", "Option B", "Option C" })
            dropdown.options.Add(new TMP_Dropdown.OptionData { text = option });
        // The value is set after the three options are added, so 0 refers to "Option A".
        dropdown.value = value;
        return dropdown;
    }

    static EnemySpawner Spawner(string name, GameObject enemyPrefab)
    {
        var spawner = new GameObject(name).AddComponent<EnemySpawner>();
        spawner.enemyPrefab = enemyPrefab;
        return spawner;
    }
}
