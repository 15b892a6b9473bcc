using System.Diagnostics;

/// <summary>
/// Keeps the saved login's password in the macOS keychain through `security`, so it is not
/// written to PlayerPrefs in plain text.
/// </summary>
public static class MacKeychain
{
    private const string Service = "Launcher login";

    public static void Save(string account, string password)
    {
        Run("add-generic-password", "-U", "-a", account, "-s", Service, "-w", password);
    }

    /// <summary>
    /// Returns an empty string when the keychain holds no password for the account.
    /// </summary>
    public static string Load(string account)
    {
        return Run("find-generic-password", "-a", account, "-s", Service, "-w").TrimEnd('\n');
    }

    public static void Delete(string account)
    {
        Run("delete-generic-password", "-a", account, "-s", Service);
    }

    private static string Run(params string[] arguments)
    {
        var startInfo = new ProcessStartInfo("security")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        foreach (var argument in arguments)
        {
            startInfo.ArgumentList.Add(argument);
        }
        try
        {
            using (Process process = Process.Start(startInfo))
            {
                _ = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode == 0 ? output : "";
            }
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogError("Keychain: " + ex.Message);
            return "";
        }
    }
}
