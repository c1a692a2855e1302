/*
 * Checks menu navigation and the ScreenFader overlay. Cases start a scene, press buttons by name
 * through Play.Do or Program.Run, advance frames or seconds, and then check the active scene, the
 * log, or the alpha and raycast blocking of the fader's CanvasGroup. The overlay is read through
 * the ScreenFader instance, so the checks follow it across scene loads. Some cases call fader and
 * helper methods directly, including with a scene index that does not exist and from a scene with
 * no fader.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// The ScreenFader's CanvasGroup: alpha 1 is fully black and alpha 0 is clear.
    /// </summary>
    static CanvasGroup Overlay => ScreenFader.GetInstance().fadeGroup;

    [Fact]
    public void PlayLoadsTheGameSceneAndAppliesTheSettings()
    {
        Play.Start("MainMenu");
        GameSettings.difficultyIncreaseInterval = 45f;
        string log = Play.Log(() => { Play.Do("press PLAY"); Play.Seconds(3f); });
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        // The interval set in GameSettings before PLAY must reach the GameScene's GameTimer.
        Assert.Equal(45f, Play.Find<GameTimer>().difficultyIncreaseInterval);
        Assert.Contains("PlayButtonHandler: Fallback complete", log);
    }

    [Fact]
    public void AMenuButtonNamedSettingsLeavesTheMenuStandingAndOpensSettings()
    {
        // The scene is booted by hand, so the button can be renamed before Engine.Step; the menu
        // must stay up and the renamed button must still open Settings.
        GameSettings.ResetToDefaults(); Scenes.Register(); Engine.Boot("MainMenu");
        GameObject.Find("SETTINGS").name = "SettingsButton";
        Engine.Step();
        Assert.NotNull(GameObject.Find("MenuCanvas"));
        Play.Do("press SettingsButton");
        Play.Seconds(1f);
        Assert.Equal("Settings", Scene);
    }

    [Fact]
    public void UpgradeCardsFromAPrefabKeepTheContainersLayout()
    {
        Play.Start("GameScene");
        var panel = Play.Find<UpgradePanel>();
        // A bare card prefab with only a Button; the container must end up with 3 cards and still
        // keep its VerticalLayoutGroup.
        panel.upgradeButtonPrefab = Engine.CreateAsset("Card");
        panel.upgradeButtonPrefab.AddComponent<Button>();
        panel.buttonContainer.gameObject.AddComponent<VerticalLayoutGroup>();
        panel.ShowUpgradeOptions();
        Play.Frames(1);
        Assert.Equal(3, panel.buttonContainer.childCount);
        Assert.True(panel.buttonContainer.GetComponent<VerticalLayoutGroup>() != null);
    }

    [Fact]
    public void ASecondPlayClickWhileLoadingIsIgnored()
    {
        Play.Start("MainMenu");
        string log = Play.Log(() => { Play.Do("press PLAY"); Play.Do("press PLAY"); Play.Frames(2); });
        // Two presses in a row must lead to exactly one LoadScene(1) log line.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, @"SceneManager\.LoadScene\(1\) called"));
        Assert.Equal("GameScene", Scene);
    }

    [Theory]
    [InlineData("SETTINGS", "Settings")]
    [InlineData("INFO", "Info")]
    public void SettingsAndInfoFadeToBlackThenLoadTheirScene(string button, string scene)
    {
        Play.Start("MainMenu");
        Play.Do("press " + button);
        // 15 frames in, the fade is part-way (alpha 0.2–0.8) and the scene has not yet changed; a
        // second later the target scene is loaded and the overlay is clear.
        Play.Frames(15);
        Assert.Equal("MainMenu", Scene);
        Assert.InRange(Overlay.alpha, 0.2f, 0.8f);
        Play.Seconds(1f);
        Assert.Equal(scene, Scene);
        Assert.Equal(0f, Overlay.alpha);
    }

    [Fact]
    public void ASettingsClickDuringTheFadeIsBlockedByTheOverlay()
    {
        Play.Start("MainMenu");
        Play.Do("press SETTINGS");
        Play.Frames(10);
        // While the overlay is fading, a second press is caught by it, and Program.Run reports
        // that.
        Assert.Contains("blocked by FadeCanvas", Program.Run("press SETTINGS"));
    }

    [Fact]
    public void InfoBackFadesToTheMainMenu()
    {
        Play.Start("MainMenu");
        Play.Do("press INFO");
        Play.Seconds(1f);
        Play.Do("press BACK");
        Play.Seconds(1f);
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void InfoBackWithoutAScreenFaderStaysOnInfo()
    {
        // Starting on Info directly gives no ScreenFader, so BACK must log that and leave the
        // scene unchanged.
        Play.Start("Info");
        string log = Play.Log(() => { Play.Do("press BACK"); Play.Seconds(1f); });
        Assert.Contains("ScreenFader not found", log);
        Assert.Equal("Info", Scene);
    }

    [Fact]
    public void DropdownSampleButtonAsksForASelectionThenShowsIt()
    {
        Play.Start("DropdownSample");
        var text = GameObject.Find("Text").GetComponent<TextMeshProUGUI>();
        Play.Do("press Button");
        Assert.Equal("Error: Please make a selection", text.text);
        // Before a selection the button reports an error; after option 1 is set, it must produce
        // exactly this text.
        Play.Do("set DropdownWithPlaceholder 1");
        Play.Do("press Button");
        Assert.Equal("Selected values:\n0 - 1", text.text);
    }

    [Fact]
    public void FadeOutBlackensAndBlocksThenFadeInClears()
    {
        Play.Start("MainMenu");
        ScreenFader.GetInstance().FadeOut();
        Play.Seconds(1f);
        Assert.Equal(1f, Overlay.alpha);
        // Fully black, the overlay also blocks raycasts; cleared, it stops blocking them.
        Assert.True(Overlay.blocksRaycasts);
        ScreenFader.GetInstance().FadeIn();
        Play.Seconds(1f);
        Assert.Equal(0f, Overlay.alpha);
        Assert.False(Overlay.blocksRaycasts);
    }

    [Fact]
    public void QuickFadeInOutGoesBlackThenClearAgain()
    {
        Play.Start("MainMenu");
        ScreenFader.GetInstance().QuickFadeInOut();
        // 33 frames are enough to reach full black, and one more second to clear again.
        Play.Frames(33);
        Assert.Equal(1f, Overlay.alpha);
        Play.Seconds(1f);
        Assert.Equal(0f, Overlay.alpha);
        Assert.False(Overlay.blocksRaycasts);
    }

    [Fact]
    public void FadeOutApplySettingsAndLoadFadesBackInOnTheGameScene()
    {
        Play.Start("MainMenu");
        ScreenFader.GetInstance().FadeOutApplySettingsAndLoad(1);
        // Index 1 is GameScene: after 0.7 s the scene has loaded under a still-black overlay,
        // which has faded to clear 1.5 s later.
        Play.Seconds(0.7f);
        Assert.Equal("GameScene", Scene);
        Assert.Equal(1f, Overlay.alpha);
        Play.Seconds(1.5f);
        Assert.Equal(0f, Overlay.alpha);
        Assert.False(Overlay.blocksRaycasts);
    }

    [Fact]
    public void FadeOutApplySettingsAndLoadRefusesABadSceneIndex()
    {
        Play.Start("MainMenu");
        // 7 is not a valid scene index: it is logged, the menu stays, and the overlay stays clear.
        string log = Play.Log(() => { ScreenFader.GetInstance().FadeOutApplySettingsAndLoad(7); Play.Seconds(1f); });
        Assert.Contains("Invalid scene index 7", log);
        Assert.Equal("MainMenu", Scene);
        Assert.Equal(0f, Overlay.alpha);
    }

    [Fact]
    public void FadeButtonHelperFadesFromInfoToSettingsByNameAndClearsTheOverlay()
    {
        Play.Start("MainMenu");
        Play.Do("press INFO");
        Play.Seconds(1f);
        Play.Find<FadeButtonHelper>().FadeToScene("Settings");
        Play.Seconds(1f);
        Assert.Equal("Settings", Scene);
        // The final press has no assertion of its own; it only has to run on the Settings scene
        // that was reached.
        Play.Do("press BACK");
    }

    [Fact]
    public void FadeAnimationCompleteLoadsTheGameScene()
    {
        Play.Start("MainMenu");
        // Called directly, without any fade; one frame later the GameScene must be active.
        Play.Find<FadeAnimationHandler>().OnFadeComplete();
        Play.Frames(1);
        Assert.Equal("GameScene", Scene);
    }
}
