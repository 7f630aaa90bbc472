using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads a host scene with its own save file and drives it with the host's commands; the engine is one
/// per process, so tests run one at a time. No script may have thrown when a test ends.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected Host host;
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

    protected idleHeroGameManager m => host.manager;
    protected UIController ui => host.manager.uiController;
    protected gameSaveData.gameSaveStatus data => host.manager.gameStutasData.gameData;

    protected void Load(string scene, Action<idleHeroGameManager> inspector = null)
    {
        PlayerPrefs.filePath = prefs;
        host = new Host(scene, inspector);
    }

    /// <summary>A save from an earlier run, as the game writes it on quit.</summary>
    protected void Saved(Action<gameSaveData.gameSaveStatus> change)
    {
        PlayerPrefs.filePath = prefs;
        Engine.Reset();
        var save = new GameObject("save").AddComponent<gameSaveData>();
        save.initGameSaveData();
        change(save.gameData);
        PlayerPrefs.SetString("gameSaveData", JsonUtility.ToJson(save.gameData));
        PlayerPrefs.Save();
    }

    protected string Do(params string[] commands)
    {
        string status = null;
        foreach (var c in commands)
        {
            status = host.Run(c);
            Assert.False(status.StartsWith("error"), c + ": " + status);
        }
        return status;
    }

    protected void Until(Func<bool> done, float seconds = 10)
    {
        for (float t = 0; t < seconds && !done(); t += Host.FrameTime) host.Wait(Host.FrameTime);
        Assert.True(done(), "not reached in " + seconds + " s");
    }

    protected static string Aim(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return FormattableString.Invariant($"aim {p.x} {p.y}");
    }

    protected bool Shows(GameObject group, string path) => group.transform.Find(path).gameObject.activeInHierarchy;

    public void Dispose()
    {
        File.Delete(prefs);
        Assert.Empty(Engine.exceptions.Select(e => e.ToString()));
    }
}
