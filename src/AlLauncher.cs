using System;
using alter.learning;

/// <summary>
/// Downloads, installs, updates, uninstalls and starts games through the platform's handlers.
/// </summary>
public class AlLauncher : Singleton<AlLauncher>, IPersistentSingleton
{
    private IDownloadHandler _downloadHandler;
    private IUninstaller _uninstaller;
    private ILauncher _launcher;

    protected override void Awake()
    {
        base.Awake();
        _downloadHandler = new MacDownloadHandler(new MacInstaller());
        _uninstaller = new MacUninstaller();
        _launcher = new MacLauncher();
    }

    public void DownloadAndInstallGame(Content content, Action<string> onComplete, Action<string> onError)
    {
        _downloadHandler.DownloadGame(content, onComplete, onError);
    }

    public void UpdateGame(Content content, Action<string> onComplete, Action<string> onError)
    {
        _downloadHandler.UpdateGame(content, onComplete, onError);
    }

    public void UninstallGame(Content content, Action<bool> result)
    {
        _uninstaller.UninstallGame(content, result);
    }

    /// <summary>
    /// Starts the game with the name and password the user logged in with.
    /// </summary>
    public void LaunchGame(string path)
    {
        var login = Singleton<LoginManager>.Instance;
        _launcher.LaunchGame(path, login.username.text, login.password.text);
    }
}
