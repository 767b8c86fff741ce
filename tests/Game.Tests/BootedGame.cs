using System;
using System.IO;
using System.Runtime.CompilerServices;
using Start;
using UnityEngine;

// A test that boots the game as the start does, on a save folder of its own, and opens the hospital view.
[Collection("Engine")]
public abstract class BootedGame : IDisposable
{
    protected readonly string _temp = Path.Combine(Path.GetTempPath(), "booted-game-" + Guid.NewGuid().ToString("N"));

    protected static string RepoRoot([CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

    protected BootedGame()
    {
        EngineLoop.Reset();
        Game.Tests.SdkTests.ResetSdk();
        Directory.CreateDirectory(_temp);
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        Game.Tests.SdkTests.ResetSdk();
        try { Directory.Delete(_temp, true); } catch (IOException) { }
    }

    // Boots with the given scene builders registered and runs until the hospital view is on screen.
    protected Boot BootToHospital(params Action<Boot>[] registers)
    {
        var boot = new Boot(RepoRoot(), _temp);
        foreach (Action<Boot> register in registers)
        {
            register(boot);
        }
        Boot.Result result = boot.Run(Boot.DefaultMaxFrames);
        Assert.True(result.HospitalViewOnScreen, result.Message);
        return boot;
    }
}
