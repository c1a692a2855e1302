using System;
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
