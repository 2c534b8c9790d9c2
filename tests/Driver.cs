// The tests' driver: starts the server stand-in in-process and the game on the scene the example
// builds, advances frames with a fixed step, and types, clicks and reads the screen through the
// example's commands, each run inside a frame as the example runs them.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Driver : IDisposable
{
    public readonly GameServer.Server server = new GameServer.Server();
    public readonly string dataPath = Path.Combine(Path.GetTempPath(), "dungeon-test-" + Guid.NewGuid().ToString("N"));
    public Scene scene;
    public GameManager gm { get { return scene.gm; } }

    public Driver()
    {
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        Application.version = "1.0";
        Application.lastOpenedURL = null;
        server.Start(8012, 9000);
    }

    /// <summary>Starts the game as a fresh run of the app would (the game's static state as
    /// loaded) and waits for the version check.</summary>
    public void Start()
    {
        PlayerLoop.Quit();
        PlayerLoop.Clear();
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters) continue;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, null);
            if (type.TypeInitializer != null) type.TypeInitializer.Invoke(null, null);
        }
        scene = Scene.Build();
        Frame();
        Assert.True(Until(() => !gm.loadingPanel.activeSelf), "the version check did not end");
    }

    public void Frame(Action touches = null)
    {
        Commands.Frame(0.05f, touches);
    }

    /// <summary>Advances frames until the condition holds, at most the given count; sleeps a
    /// millisecond a frame so that network replies can arrive.</summary>
    public bool Until(Func<bool> condition, int frames = 3000)
    {
        for (int i = 0; i < frames && !condition(); i++)
        {
            Frame();
            Thread.Sleep(1);
        }
        return condition();
    }

    /// <summary>Runs the command in a frame; returns what `show` prints, otherwise null.</summary>
    public string Run(string command)
    {
        string shown = null;
        Frame(() => shown = Commands.Run(scene, command));
        return shown;
    }

    public string Show()
    {
        return Commands.Show(scene);
    }

    public void Dispose()
    {
        PlayerLoop.Quit();
        PlayerLoop.Clear();
        server.Stop();
        Directory.Delete(dataPath, true);
    }
}
