using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ApiServer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the launcher: its own data folder, a copy of the server stand-in's data served on
/// this machine, and the start's scene driven by the host's typed commands.
/// </summary>
public sealed class Launcher : IDisposable
{
    public static readonly string Repo = FindRepo();
    public readonly string Home = Temp();
    public readonly string ServerData = Temp();
    private readonly Server _server;

    static Launcher()
    {
        Engine.RegisterScene(SceneBuilder.Build, typeof(LoginManager).Assembly);
        Environment.SetEnvironmentVariable("PATH", Path.Combine(Repo, "stubs", "macos") + ":" + Environment.GetEnvironmentVariable("PATH"));
    }

    public Launcher(bool scene = true)
    {
        Environment.SetEnvironmentVariable("LAUNCHER_HOME", Home);
        Environment.SetEnvironmentVariable("LAUNCHER_VERSION", null);
        Environment.SetEnvironmentVariable("APPLE_INTERFACE_STYLE", null);
        Process.Start("cp", new[] { "-a", Path.Combine(Repo, "stubs", "ApiServer", "data") + "/.", ServerData }).WaitForExit();
        _server = new Server(ServerData, Server.ConfiguredPort());
        _server.Start();
        NewProcess();
        if (scene) Engine.Start();
    }

    public string Data => Application.persistentDataPath;

    /// <summary>A new start of the program on the same data folders.</summary>
    public void Restart()
    {
        Settle();
        NewProcess();
        Engine.Start();
    }

    /// <summary>What the end of the process clears: the scene, and the singletons' quitting flags.</summary>
    private static void NewProcess()
    {
        Engine.Reset();
        foreach (var type in typeof(LoginManager).Assembly.GetTypes().Where(t => t.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(Singleton<>)))
            type.BaseType.GetField("_isApplicationQuitting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
    }

    public void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Engine.Command(command);
            Engine.Frame();
        }
    }

    public void Wait(float seconds) => Until(() => false, seconds);

    public bool Until(Func<bool> done, float seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            if (done()) return true;
            Engine.Frame();
            System.Threading.Thread.Sleep(5);
        }
        return done();
    }

    public GameObject Find(string path) => GameObject.Find(path);
    public bool Shows(string path) => Find(path) != null;
    public string Text(string path) => Find(path).GetComponent<TMP_Text>().text;
    /// <summary>The message of the newest pop-up on the screen.</summary>
    public string LastPopUp() => UnityEngine.Object.FindObjectsOfType(typeof(PopUpText)).Select(p => ((PopUpText)p).GetComponentInChildren<TMP_Text>().text).LastOrDefault();
    public T Get<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);
    public Color ColorOf(string path) => Find(path).GetComponent<Image>().color;

    /// <summary>Clicks Download on a row or the game page, says Yes to its confirmation, and waits for the outcome's pop-up.</summary>
    public void Download(string row)
    {
        Do("click " + row + "/Download");
        Assert.Matches("Do you want to download .*\nFile Size: [1-9][0-9]+$", Text("Confirmation(Clone)/Message1"));
        Do("click Yes");
        Assert.True(Until(() => LastPopUp() is string text && (text.EndsWith("downloaded") || text.StartsWith("Couldn't"))));
    }

    /// <summary>Puts a served game folder into the data folder and records it, as the installer would; gives its path.</summary>
    public string Install(string folder, string gameNumber)
    {
        string installed = Path.Combine(Data, folder);
        Process.Start("cp", new[] { "-a", Path.Combine(ServerData, "games", folder), installed }).WaitForExit();
        Get<PlatformDirectoryManager>().AddOrUpdateGameDownloadPath(gameNumber, installed);
        return installed;
    }

    /// <summary>Logs in and waits for the explore page's games.</summary>
    public void Login(string user = "silver", string password = null)
    {
        Do("type Username " + user, "type Password " + (password ?? user + "-pass"), "click LoginButton");
        WaitForCatalogue();
    }

    public void WaitForCatalogue()
    {
        Assert.True(Until(() => Shows("ExplorePage/Items/Delta")), "the catalogue did not arrive");
        Settle();
    }

    /// <summary>Runs frames until no request is waiting to be answered.</summary>
    public void Settle() => Wait(0.4f);

    public void Dispose()
    {
        Settle();
        Engine.Reset();
        _server.Stop();
        Directory.Delete(Home, true);
        Directory.Delete(ServerData, true);
    }

    private static string Temp() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "launcher-test-" + Guid.NewGuid().ToString("N"))).FullName;

    private static string FindRepo()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Launcher.slnx"))) dir = dir.Parent;
        return dir.FullName;
    }
}
