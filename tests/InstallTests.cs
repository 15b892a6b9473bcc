/*
 * These tests drive the whole scene through Launcher, using object paths and typed commands, and
 * check pop-up texts, button colours, the saved download paths and the files on disk. A white
 * button is expected on an action that can be used now, and any other colour on one that cannot.
 * Game installs are copied from the served data. Launching a game is checked through the
 * launched.txt file that the test expects the app to write.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using alter.learning;
using UnityEngine;
using Xunit;

/// <summary>Download, install, play, update and uninstall, through the rows and the game page.</summary>
public class InstallTests
{
    private static string PopUp(Launcher launcher) => launcher.LastPopUp();
    /// <summary>
    /// Gives the saved file as raw text, so the tests can search it for a path or compare it with
    /// an exact JSON string.
    /// </summary>
    private static string Saved(Launcher launcher) => File.ReadAllText(Path.Combine(launcher.Data, "gameDownloadPaths.json"));

    [Fact]
    public void APickedGameDownloadsInstallsAndPlaysWithTheUsersName()
    {
        using var launcher = new Launcher();
        launcher.Login();
        // The game is picked on the explore page first, so it gets a row in My Games; Play on a
        // row that is not yet downloaded only shows a hint.
        launcher.Do("toggle Alpha/Select", "click MyGames", "click MyGamesPage/Alpha/Play");
        Assert.Equal("First download to play", PopUp(launcher));
        launcher.Download("MyGamesPage/Alpha");
        Assert.Equal("Alpha is sucessfully downloaded", PopUp(launcher));
        Assert.Equal(Color.white, launcher.ColorOf("MyGamesPage/Alpha/Play"));
        Assert.Equal(Color.white, launcher.ColorOf("MyGamesPage/Alpha/Delete"));
        // After the install, Play and Delete become usable and Download does not.
        Assert.NotEqual(Color.white, launcher.ColorOf("MyGamesPage/Alpha/Download"));
        string folder = Path.Combine(launcher.Data, "Alpha_1.0");
        Assert.Contains(folder, Saved(launcher));

        launcher.Do("click MyGamesPage/Alpha/Play");
        string record = Path.Combine(folder, "Alpha.app", "Contents", "MacOS", "launched.txt");
        // The test waits for content as well as existence, because the file can appear before the
        // launched app has written to it.
        Assert.True(launcher.Until(() => File.Exists(record) && new FileInfo(record).Length > 0));
        // The app is expected to receive the user name and the password as its arguments.
        Assert.Equal("silver silver-pass", File.ReadAllText(record).Trim());

        // A restart keeps the data folder, so the saved record alone must make Alpha playable
        // again.
        launcher.Restart();
        launcher.WaitForCatalogue();
        launcher.Do("click MyGames");
        Assert.Equal(Color.white, launcher.ColorOf("MyGamesPage/Alpha/Play"));
    }

    [Fact]
    public void AnUnpickedGameIsNotDownloadedAndNoDoesNothing()
    {
        using var launcher = new Launcher();
        launcher.Login();
        // Download on the game page is refused while the game is not picked.
        launcher.Do("click Bravo", "click GamePage/Download");
        Assert.Equal("Please add game to your subscription first.", PopUp(launcher));
        launcher.Do("click GamePage/Close", "toggle Bravo/Select", "click MyGames", "click MyGamesPage/Bravo/Download", "click No");
        // Gives any work started by answering No time to show up before the checks that nothing
        // was saved and that Download stays usable.
        launcher.Wait(0.3f);
        Assert.False(File.Exists(Path.Combine(launcher.Data, "gameDownloadPaths.json")));
        Assert.Equal(Color.white, launcher.ColorOf("MyGamesPage/Bravo/Download"));
    }

    [Fact]
    public void TheGamePageUpdatesAnOlderVersionAndRunsTheNewOne()
    {
        using var launcher = new Launcher();
        string old = launcher.Install("Delta_1.0", "4");
        // Installs Delta 1.0 as game 4, and a picks file for silver marks game 4 as picked, so it
        // appears in My Games with an update mark.
        File.WriteAllText(Path.Combine(launcher.Data, "silver_localContentData.json"), "{\"LocalContents\":[{\"GameNumber\":\"4\",\"IsSelected\":true}]}");
        launcher.Login();
        launcher.Do("click MyGames");
        Assert.True(launcher.Shows("MyGamesPage/Delta/Play/UpdateMark"));
        launcher.Do("click MyGamesPage/Delta/Open", "click GamePage/Play");
        Assert.StartsWith("An update is available", launcher.Text("Confirmation(Clone)/Message1"));
        launcher.Do("click Yes");
        Assert.True(launcher.Until(() => PopUp(launcher) == "Delta is sucessfully updated"));
        // The update removes the old version's folder, and the next Play launches from Delta_1.1.
        Assert.False(Directory.Exists(old));
        Assert.False(launcher.Shows("GamePage/Play/UpdateMark"));
        launcher.Do("click GamePage/Play");
        Assert.True(launcher.Until(() => File.Exists(Path.Combine(launcher.Data, "Delta_1.1", "Delta.app", "Contents", "MacOS", "launched.txt"))));
    }

    [Fact]
    public void UninstallRemovesTheFolderAndTheRecordAndAnUnpickedGamesRow()
    {
        using var launcher = new Launcher();
        launcher.Login();
        launcher.Do("click Classroom");
        // The Classroom page offers a download without the game being picked first.
        launcher.Download("ClassroomPage/Classroom");
        launcher.Do("click ClassroomPage/Classroom/Delete", "click Yes");
        Assert.Equal("Classroom is sucessfully removed.", PopUp(launcher));
        Assert.False(Directory.Exists(Path.Combine(launcher.Data, "Classroom_3.0")));
        Assert.Equal(Color.white, launcher.ColorOf("ClassroomPage/Classroom/Download"));

        launcher.Do("click Explore", "toggle Alpha/Select", "click MyGames");
        launcher.Download("MyGamesPage/Alpha");
        // Toggling Alpha a second time un-picks it; its row stays in My Games while it is
        // installed.
        launcher.Do("click Explore", "toggle Alpha/Select", "click MyGames");
        Assert.True(launcher.Shows("MyGamesPage/Alpha"));
        launcher.Do("click MyGamesPage/Alpha/Delete", "click Yes");
        Assert.Equal("Alpha is sucessfully removed.", PopUp(launcher));
        launcher.Wait(0.1f);
        // Once the unpicked game is removed its row goes too; the short wait gives the row time to
        // be removed.
        Assert.False(launcher.Shows("MyGamesPage/Alpha"));
        Assert.Equal("{\"Paths\":[]}", Saved(launcher));
    }

    [Fact]
    public void AFailedDownloadPutsTheButtonsBack()
    {
        using var launcher = new Launcher();
        launcher.Login();
        // Removing the served folder makes the download fail on the server side.
        Directory.Delete(Path.Combine(launcher.ServerData, "games", "Charlie_1.0"), true);
        launcher.Do("toggle Charlie/Select", "click MyGames");
        launcher.Download("MyGamesPage/Charlie");
        Assert.Equal("Couldn't download Charlie", PopUp(launcher));
        Assert.Equal(Color.white, launcher.ColorOf("MyGamesPage/Charlie/Download"));
        Assert.NotEqual(Color.white, launcher.ColorOf("MyGamesPage/Charlie/Play"));
        // After a failure Download is usable again, Play is not, and the progress bar is hidden.
        Assert.False(launcher.Shows("MyGamesPage/Charlie/Download/Progress"));
    }

    [Fact]
    public void ABadZipOrOneWithoutAnAppIsNotInstalled()
    {
        using var launcher = new Launcher();
        // One file is not a zip, and the other is a valid zip that holds no .app.
        string broken = Path.Combine(launcher.Data, "Broken_1.0.zip");
        File.WriteAllText(broken, "not a zip");
        string noApp = Path.Combine(launcher.Data, "Plain_1.0.zip");
        Directory.CreateDirectory(Path.Combine(launcher.ServerData, "plain"));
        File.WriteAllText(Path.Combine(launcher.ServerData, "plain", "readme.txt"), "no app here");
        ZipFile.CreateFromDirectory(Path.Combine(launcher.ServerData, "plain"), noApp);
        foreach (var zip in new[] { broken, noApp })
        {
            bool? installed = null;
            // The installer is called directly, without the scene; Assert.False fails on null, so
            // the callback must run before InstallGame returns.
            new MacInstaller().InstallGame(zip, result => installed = result, new Content { gameNumber = "9" });
            Assert.False(installed);
            Assert.False(File.Exists(zip));
        }
        // Neither zip leaves an extracted folder in the data folder.
        Assert.Empty(Directory.GetDirectories(launcher.Data));
    }
}
