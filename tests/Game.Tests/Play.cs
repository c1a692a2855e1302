using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// The engine and the game keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts a scene the way the host does and steps it; the game's settings start at their defaults.
static class Play
{
    public static void Start(string scene)
    {
        GameSettings.ResetToDefaults();
        Scenes.Register();
        Engine.Boot(scene);
        Engine.Step();
    }

    public static void Frames(int n) { Engine.Step(n); }
    public static void Seconds(float s) { Engine.Step(Mathf.CeilToInt(s * 60f)); }

    // Runs a host command and fails the test if the host refuses it.
    public static void Do(string command)
    {
        string reply = Program.Run(command);
        Assert.True(reply == null || command == "screen", command + ": " + reply);
    }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindAnyObjectByType<T>(); }
    public static GameObject Player { get { return GameObject.Find("player"); } }

    // The game's log lines while action runs.
    public static string Log(Action action)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); } finally { Console.SetOut(old); }
        return writer.ToString();
    }
}

// The game scene with the first attack's cooldown run out, enemies placed by hand and cards applied
// as a picked card applies them.
static class Arena
{
    public static void Begin()
    {
        Play.Start("GameScene");
        Play.Seconds(2f);
    }

    // An enemy from the host's "Enemy" prefab, placed as EnemySpawner places it; speed 0 keeps it still.
    public static Enemy Enemy(float x, float y, int health = 50, float speed = 0f)
    {
        var prefab = Play.Find<EnemySpawner>().enemyPrefab;
        var enemy = UnityEngine.Object.Instantiate(prefab, new Vector2(x, y), Quaternion.identity).GetComponent<Enemy>();
        enemy.maxHealth = health;
        enemy.moveSpeed = speed;
        return enemy;
    }

    public static void Pick(UpgradeSystem.UpgradeType card) { Play.Find<UpgradeSystem>().ApplyUpgrade(card); }

    public static void Aim(float x, float y)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
        Play.Do(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", screen.x, screen.y));
    }

    public static void AttackToward(float x, float y)
    {
        Aim(x, y);
        Play.Do("click");
    }

    public static PlayerAttack Attack { get { return Play.Player.GetComponent<PlayerAttack>(); } }
}
