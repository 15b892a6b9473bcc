/*
 * Checks the launcher's self-update prompt and its single-instance guard. The update test sets an
 * older version and a fake app bundle before Engine.Start. It then expects the confirmation, a
 * quit, and a replaced executable. The instance test holds the named mutex and runs a second
 * launcher as a separate process to read its output.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The launcher's own update, and its single instance.</summary>
public class UpdateTests
{
    [Fact]
    public void AnOlderLauncherAsksThenReplacesItsAppAndQuits()
    {
        using var launcher = new Launcher(scene: false);
        // Set before Engine.Start so the version check sees 0.9 as older than the current
        // launcher.
        Environment.SetEnvironmentVariable("LAUNCHER_VERSION", "0.9");
        string app = Path.Combine(launcher.Home, "Launcher.app");
        Directory.CreateDirectory(Path.Combine(app, "Contents", "MacOS"));
        File.WriteAllText(Path.Combine(app, "Contents", "MacOS", "old"), "0.9");
        Engine.Start();
        launcher.Login();
        Assert.Equal("A new version of the launcher is available.", launcher.Text("Confirmation(Clone)/Message1"));
        Assert.Equal("Do you want to update now?", launcher.Text("Confirmation(Clone)/Message2"));
        launcher.Do("click Yes");
        // Polls until the engine has quit, which the update does after writing the new app.
        Assert.True(launcher.Until(() => Engine.HasQuit));
        Assert.True(File.Exists(Path.Combine(app, "Contents", "MacOS", "Launcher")));
        Assert.False(File.Exists(Path.Combine(app, "Contents", "MacOS", "old")));
    }

    [Fact]
    public void TheSameVersionAsksNothing()
    {
        using var launcher = new Launcher();
        launcher.Login();
        Assert.False(launcher.Shows("Confirmation(Clone)"));
    }

    [Fact]
    public void ASecondLauncherExitsWithItsMessage()
    {
        // The launcher's own name for its single instance, held here as a running launcher holds it.
        using var running = new System.Threading.Mutex(true, "com.EvteDor.Launcher", out _);
        // A separate process is needed because a mutex is owned per thread, so a check from this
        // process would not see it as held by someone else.
        var second = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "LauncherStart.dll"))
        {
            RedirectStandardOutput = true, RedirectStandardInput = true, UseShellExecute = false
        });
        // Closes the child's input so it cannot wait on the console.
        second.StandardInput.Close();
        // Output is read fully before WaitForExit so a full pipe buffer cannot block the child
        // from exiting.
        string output = second.StandardOutput.ReadToEnd();
        second.WaitForExit();
        Assert.Contains("Another instance is already running. Exiting...", output);
    }
}
