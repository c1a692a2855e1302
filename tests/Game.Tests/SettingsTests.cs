/*
 * Drives the Settings scene's sliders and buttons through host commands and checks the
 * GameSettings values and label texts they produce. It also checks that the back controls and
 * Escape load the main menu. Play.Start resets GameSettings first, so every test begins from the
 * defaults.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    static Slider SliderNamed(string name) => GameObject.Find(name).GetComponent<Slider>();
    static string Label(string name) => GameObject.Find(name).GetComponentInChildren<Text>().text;

    [Theory]
    [InlineData("MusicVolumeSlider", "MusicVolumeLabel", "Music Volume: 76%")]
    [InlineData("SoundEffectVolumeSlider", "SoundEffectVolumeLabel", "Sound Effect Volume: 76%")]
    public void VolumeSlidersSetTheirVolumeAndPercentLabel(string slider, string label, string text)
    {
        Play.Start("Settings");
        Play.Do("set " + slider + " 0.756");
        float volume = slider == "MusicVolumeSlider" ? GameSettings.musicVolume : GameSettings.soundEffectVolume;
        // 0.756 is stored as given, but the label shows 75.6 rounded to 76%.
        Assert.Equal(0.756f, volume, 4);
        Assert.Equal(text, Label(label));
    }

    [Fact]
    public void BrightnessSliderSetsTheBrightness()
    {
        Play.Start("Settings");
        Play.Do("set BrightnessSlider 0.3");
        Assert.Equal(0.3f, GameSettings.brightness, 4);
    }

    [Fact]
    public void DifficultySliderStepsMapToTheirSecondsAndLabels()
    {
        Play.Start("Settings");
        string[] labels = { "0:30", "0:45", "1:00", "1:15", "1:30", "1:45", "2:00", "2:15", "2:30" };
        for (int step = 0; step < labels.Length; step++)
        {
            Play.Do("set DifficultyIntervalSlider " + step);
            // Each whole step adds 15 s to a base of 30 s. Step 5 is 105 s, shown as 1:45.
            Assert.Equal(30f + 15f * step, GameSettings.difficultyIncreaseInterval);
            Assert.Equal("Difficulty Interval: " + labels[step], Label("DifficultyIntervalLabel"));
        }
    }

    [Fact]
    public void DifficultySliderStartsOnTheStoredStep()
    {
        Play.Start("Settings");
        var slider = SliderNamed("DifficultyIntervalSlider");
        // Step 2 is 60 s, the interval left by the reset in Play.Start, so the slider starts
        // there. Its nine steps run from 0 to 8.
        Assert.Equal(2f, slider.value);
        Assert.Equal(0f, slider.minValue);
        Assert.Equal(8f, slider.maxValue);
        Assert.Equal("Difficulty Interval: 1:00", Label("DifficultyIntervalLabel"));
    }

    [Theory]
    [InlineData("GodModeButton", "God Mode: ON")]
    [InlineData("LimitEffectUpgradesButton", "Limit Effects (3): OFF")]
    [InlineData("ShowLevelUpToggleButton", "Show Level Up Toggle: ON")]
    [InlineData("ShowUpgradeListButton", "Show Upgrade List: OFF")]
    public void EachToggleButtonFlipsItsSettingAndLabel(string button, string label)
    {
        Play.Start("Settings");
        bool before = Flag(button);
        Play.Do("press " + button);
        Assert.NotEqual(before, Flag(button));
        // The label shows the new state, so the expected texts mean God Mode and Show Level Up
        // Toggle start off and the other two start on.
        Assert.Equal(label, Label(button));
    }

    /// <summary>
    /// Maps each toggle button to its GameSettings flag. Any name not listed, ShowUpgradeListButton
    /// included, falls to showUpgradeList.
    /// </summary>
    static bool Flag(string button) => button switch
    {
        "GodModeButton" => GameSettings.godMode,
        "LimitEffectUpgradesButton" => GameSettings.limitEffectUpgrades,
        "ShowLevelUpToggleButton" => GameSettings.showLevelUpToggle,
        _ => GameSettings.showUpgradeList,
    };

    [Fact]
    public void ABackButtonAssignedInTheInspectorReturnsToTheMainMenu()
    {
        // Boots without the first step so the back button is assigned before SettingsManager runs
        // a frame. Play.Start would step once.
        GameSettings.ResetToDefaults(); Scenes.Register(); Engine.Boot("Settings");
        var back = new GameObject("AssignedBack");
        back.transform.SetParent(GameObject.Find("SettingsCanvas").transform, false);
        back.AddComponent<Image>().rectTransform.anchoredPosition = new Vector2(-550f, -400f);
        Play.Find<SettingsManager>().backButton = back.AddComponent<Button>();
        Engine.Step();
        Play.Do("press AssignedBack");
        Play.Frames(2);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData("press BACK")]
    [InlineData("tap Escape")]
    public void BackAndEscapeReturnToTheMainMenu(string command)
    {
        Play.Start("Settings");
        Play.Do(command);
        Play.Frames(2);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }
}
