using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh run of the program, with its saved data in a folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Reset();
    }

    /// <summary>A new run of the program: nothing in memory, the saved data kept.</summary>
    protected static void Reset()
    {
        Engine.Reset(typeof(GameManager).Assembly, typeof(Host).Assembly);
        Engine.Log = null;
        Engine.Out = null;
    }

    /// <summary>Starts the program as the README's start command does.</summary>
    protected static void StartGame()
    {
        Host.Start();
    }

    public void Dispose()
    {
        if (Directory.Exists(dataDir))
            Directory.Delete(dataDir, true);
    }
}
