// Test harness: one run of the game as the player starts it, against an in-process server stand-in, in temporary folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using GameServerStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed partial class GameRun : IDisposable
{
    public readonly GameServer Server;
    public readonly string Data, Assets, Www;

    /// <summary>Copies the game's StreamingAssets and the server's www (pointed at a free port), then builds "Update".</summary>
    public GameRun(Action<GameRun> beforeStart = null, string data = null, int port = 0)
    {
        Engine.Reset();
        FreshProcess();
        string root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Data = data ?? Path.Combine(root, "data");
        Assets = Copy(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), Path.Combine(root, "assets"));
        Www = Copy(Path.Combine(AppContext.BaseDirectory, "www"), Path.Combine(root, "www"));
        Server = new GameServer(port, Www, null);
        foreach (string local in new[] { Path.Combine(Assets, "version.manifest"), Path.Combine(Assets, "url.json") })
            File.WriteAllText(local, File.ReadAllText(local).Replace("127.0.0.1:8090", "127.0.0.1:" + Server.Port));
        Directory.CreateDirectory(Data);
        Application.persistentDataPath = Data;
        Application.streamingAssetsPath = Assets;
        beforeStart?.Invoke(this);
        Scenes.Register();
        SceneManager.LoadScene("Update");
        Engine.Step();
    }

    // Each start of the player is a new process: the game's statics start over.
    static void FreshProcess()
    {
        StreamingAssetsManager.luaList.Clear();
        StreamingAssetsManager.version = null;
        typeof(MetaManager).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(ResourceURL).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        MainUI.CanGotoOtherPage = true;
        Facebook.Unity.FB.NextResult = null;
        typeof(Facebook.Unity.FB).GetProperty("IsInitialized").SetValue(null, false);
        typeof(Facebook.Unity.FB).GetField("loadedFrom", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Debug.Lines.Clear();
        Application.OpenedUrls.Clear();
        typeof(PlayerPrefs).GetField("values", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null); // read again from disk
    }

    static string Copy(string from, string to)
    {
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(f, target);
        }
        return to;
    }

    /// <summary>Logs in with a stored account (a seed player) as a returning player does, and waits for the main screen.</summary>
    public void LoginAs(long userId, string pass)
    {
        Assert.True(Until(() => Scene == "Login" && Screen().Contains("Version:") && Click("AccountLoginBtn")));
        PlayerPrefs.SetString("UserId", userId.ToString());
        PlayerPrefs.SetString("Password", pass);
        Assert.True(Click("RightBtn"));
        Assert.True(Until(() => Scene == "MainGameUI" && Screen().Contains("MapTab")));
        Engine.Step();
    }

    /// <summary>A copy of the server's request log, safe while requests still come in.</summary>
    public List<string> Requests { get { lock (Server.Requests) return Server.Requests.ToList(); } }
    public string Scene { get { return SceneManager.GetActiveScene().name; } }
    public bool Until(Func<bool> done, float seconds = 20) { return Engine.RunUntil(done, seconds); }
    public bool Logged(string text) { lock (Debug.Lines) return Debug.Lines.Any(l => l.Contains(text)); }
    public string Screen() { return Program.Screen(); }
    public bool Click(string name) { return Program.Click(name); }
    /// <summary>Clicks as soon as the object can be clicked (input is off while a request is on its way).</summary>
    public bool Tap(string name) { return Until(() => Click(name)); }
    /// <summary>Runs a harness tap as soon as it lands: not in the frame that showed its target, nor while input is off
    /// (a request is out).</summary>
    public bool TapWhenInputOn(Func<bool> tap)
    {
        Engine.Step();
        return Until(() => EventSystem.current != null && tap());
    }

    /// <summary>Edits a JSON manifest of the server's www as text.</summary>
    public void EditWww(string file, Func<string, string> edit)
    {
        string path = Path.Combine(Www, file);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, edit(File.Exists(path) ? File.ReadAllText(path) : ""));
    }

    public void Dispose()
    {
        PlayerPrefs.Save(); // as the player does when it quits
        Engine.Reset();
        Server.Dispose();
    }
}
