/*
 * Checks how a run ends: the win screen after the boss dies, the game-over screen after death, the
 * victory panel shown directly, and the background music. StartBossFight gets the boss out early
 * in a seeded GameScene, and Die deals 1000 damage to kill the player in one call. Each case then
 * checks time scale, panels, spawners and scene changes after pressing the named buttons. Music is
 * read through the BackgroundMusicManager instance, so the checks follow the music across scene
 * loads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EndTests
{
    static AudioSource Music { get { return BackgroundMusicManager.GetInstance().GetComponent<AudioSource>(); } }
    static EnemySpawner[] Spawners() { return Object.FindObjectsByType<EnemySpawner>(FindObjectsSortMode.None); }
    /// <summary>
    /// 1000 is far above the 100 full health the player starts with, so one call kills.
    /// </summary>
    static void Die() { Play.Player.GetComponent<PlayerHealth>().TakeDamage(1000); }

    // The boss spawns at once; the music has started by then.
    static Enemy StartBossFight()
    {
        Random.InitState(8);
        Play.Start("GameScene");
        Play.Find<BossSpawner>().requiredDifficultyLevel = 0;
        Play.Seconds(0.5f);
        // Found by name: the object spawned by the BossSpawner must be named exactly Boss.
        return GameObject.Find("Boss").GetComponent<Enemy>();
    }

    static void KillTheBoss()
    {
        StartBossFight().TakeDamage(1000);
        Play.Frames(2);
    }

    [Fact]
    public void KillingTheBossShowsTheWinScreenAndContinueResumesWithTheSpawnersOn()
    {
        KillTheBoss();
        Assert.True(Play.Find<GameWinManager>().IsGameWin);
        Assert.True(GameObject.Find("GameWinPanel").activeInHierarchy);
        // A win pauses the game: the time scale is 0 and the music has stopped.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Music.isPlaying);

        Play.Do("press ContinueButton");
        Play.Frames(1);
        // GameObject.Find returns only active objects, so null here means the panel has been
        // hidden.
        Assert.Null(GameObject.Find("GameWinPanel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.All(Spawners(), s => Assert.True(s.enabled));
    }

    [Fact]
    public void WinScreenMainMenuLoadsTheMenu()
    {
        KillTheBoss();
        Play.Do("press MainMenuButton");
        Play.Frames(1);
        // Build index 0 is the main menu, and the time scale must be back at 1 so the menu is not
        // left paused.
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void DeathShowsGameOverWhereRestartReloadsTheGameAndMainMenuLoadsTheMenu()
    {
        Play.Start("GameScene");
        var player = Play.Player;
        Die();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(GameObject.Find("GameOverPanel").activeInHierarchy);

        Play.Do("press RestartButton");
        Play.Frames(2);
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        // Restart must build a new player object, back at 100 health.
        Assert.NotEqual(player, Play.Player);
        Assert.Equal(100, Play.Player.GetComponent<PlayerHealth>().currentHealth);
        Assert.Null(GameObject.Find("GameOverPanel"));
        Assert.Equal(1f, Time.timeScale);

        Die();
        Play.Do("press MainMenuButton");
        Play.Frames(1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheBuiltDeathBannerAndButtonLabelsHaveAFont()
    {
        Play.Start("GameScene");
        Die();
        // Unity's built-in LegacyRuntime.ttf; each named object's first Text must use exactly this
        // font.
        var font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
        foreach (var name in new[] { "GameOverText", "MainMenuButton", "RestartButton" })
            Assert.Equal(font, GameObject.Find(name).GetComponentInChildren<Text>().font);
    }

    [Fact]
    public void MusicPlaysAtTheSetVolumePausesOnDeathAndFollowsTheSettingsSlider()
    {
        Play.Start("MainMenu");
        // Set before PLAY, so the volume must carry into the game scene the music plays in.
        GameSettings.musicVolume = 0.3f;
        Play.Do("press PLAY");
        Play.Seconds(3f);
        Assert.True(Music.isPlaying);
        Assert.Equal(0.3f, Music.volume);

        Die();
        Assert.False(Music.isPlaying);

        Play.Do("press MainMenuButton");
        Play.Seconds(2f);
        Play.Do("press SETTINGS");
        Play.Seconds(2f);
        // Moving the settings slider to 0.8 must change the volume of the running music source at
        // once.
        Play.Do("set MusicVolumeSlider 0.8");
        Assert.Equal(0.8f, Music.volume);
    }

    [Fact]
    public void ShowVictoryPausesBehindItsPanelContinueTurnsTheSpawnersBackOnAndMainMenuLoadsTheMenu()
    {
        StartBossFight();
        var victory = Play.Find<VictoryManager>();
        // Called directly rather than through a boss kill; it must pause the game and fill
        // victoryText with YOU WON.
        victory.ShowVictory();
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("YOU WON", victory.victoryText.text);
        Assert.True(victory.victoryPanel.activeInHierarchy);

        Play.Do("press ContinueButton");
        Assert.Equal(1f, Time.timeScale);
        // activeSelf, because the panel is reached through its field and is inactive once Continue
        // has been pressed.
        Assert.False(victory.victoryPanel.activeSelf);
        Assert.All(Spawners(), s => Assert.True(s.enabled));

        victory.ShowVictory();
        Play.Do("press MainMenuButton");
        Play.Frames(1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }
}
