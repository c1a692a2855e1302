using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void PlayLoadsTheGameSceneAndAppliesTheSettings()
    {
        Play.Start("MainMenu");
        GameSettings.difficultyIncreaseInterval = 45f;
        Play.Do("press PLAY");
        Play.Seconds(3f);
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.Equal(45f, Play.Find<GameTimer>().difficultyIncreaseInterval);
    }
}
