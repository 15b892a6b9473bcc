using System.Diagnostics;

/// <summary>
/// Starts an .app as macOS does, with `open`, passing the user's name and password to it.
/// </summary>
public class MacLauncher : ILauncher
{
    public void LaunchGame(string path, string UserName, string Password)
    {
        var startInfo = new ProcessStartInfo("open") { UseShellExecute = false };
        foreach (var argument in new[] { "-n", path, "--args", UserName, Password })
        {
            startInfo.ArgumentList.Add(argument);
        }
        Process.Start(startInfo);
    }
}
