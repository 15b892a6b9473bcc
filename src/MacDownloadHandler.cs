/*
 * Fetches a game's macOS zip on a worker thread, streaming it into the platform download folder,
 * then hands the zip's path to the injected installer, whose result becomes onComplete with the
 * game folder or onError. UpdateGame wraps DownloadGame and removes the previous install
 * afterwards. Download also works alone with a null content, as the launcher's self-update uses
 * it, and returns its outcome through UnityMainThreadDispatcher.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using alter.learning;

/// <summary>
/// Downloads a game's zip for macOS into the download folder and hands it to the installer.
/// </summary>
public class MacDownloadHandler : IDownloadHandler
{
    private static readonly HttpClient Client = new HttpClient();
    private readonly IInstaller _installer;

    public MacDownloadHandler(IInstaller installer)
    {
        _installer = installer;
    }

    public void DownloadGame(Content content, Action<string> onComplete, Action<string> onError)
    {
        Download(content.MACDownloadUrl, content, (zipPath) =>
        {
            _installer.InstallGame(zipPath, (installed) =>
            {
                if (installed)
                {
                    // MacInstaller sets content.gameFolder before it reports success, so this is
                    // the new install's folder.
                    onComplete(content.gameFolder);
                }
                else
                {
                    onError("Could not install " + content.GameName);
                }
            }, content);
        }, onError);
    }

    /// <summary>
    /// Installs the catalogue's version, then deletes the folder of the version before.
    /// </summary>
    public void UpdateGame(Content content, Action<string> onComplete, Action<string> onError)
    {
        // Captured before the install, because MacInstaller overwrites content.gameFolder with the
        // new folder.
        string oldFolder = content.gameFolder;
        DownloadGame(content, (newFolder) =>
        {
            // An update that lands in the same folder was replaced in place, so that folder is
            // kept.
            if (oldFolder != newFolder && Directory.Exists(oldFolder))
            {
                Directory.Delete(oldFolder, true);
            }
            onComplete(newFolder);
        }, onError);
    }

    /// <summary>
    /// Streams the file to the download folder, keeping content.DownloadPrecent up to date when a
    /// content is given; the outcome is handed back on the main thread.
    /// </summary>
    public void Download(string url, Content content, Action<string> onDownloaded, Action<string> onError)
    {
        var dispatcher = UnityMainThreadDispatcher.Instance();
        // The zip keeps the file name of the URL's path without its query: .../Delta_1.2.zip?t=1
        // gives Delta_1.2.zip. This runs outside the try, so a URL that Uri rejects throws to the
        // caller.
        string filePath = Path.Combine(Singleton<PlatformDirectoryManager>.Instance.GetDefaultDownloadFolderPath(),
            Path.GetFileName(new Uri(url).LocalPath));
        Task.Run(async () =>
        {
            try
            {
                // Completing on headers lets the body stream through a 16 KB buffer instead of
                // being held whole.
                using var response = await Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();
                long total = response.Content.Headers.ContentLength ?? 0, received = 0;
                using (var input = await response.Content.ReadAsStreamAsync())
                using (var output = File.Create(filePath))
                {
                    var buffer = new byte[16384];
                    int count;
                    while ((count = await input.ReadAsync(buffer)) > 0)
                    {
                        await output.WriteAsync(buffer.AsMemory(0, count));
                        received += count;
                        if (content != null && total > 0)
                        {
                            // Set from the worker thread: 8192 of 32768 bytes gives 0.25. Without
                            // a Content-Length, total is 0 and the value is left unchanged.
                            content.DownloadPrecent = (float)received / total;
                        }
                    }
                }
                dispatcher.Enqueue(() => onDownloaded(filePath));
            }
            catch (Exception e)
            {
                dispatcher.Enqueue(() => onError(e.Message));
            }
        });
    }
}
