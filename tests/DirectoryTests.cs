/*
 * These tests check the record that PlatformDirectoryManager keeps of which game number is
 * installed in which folder, stored as JSON in the launcher's data folder. They also check how it
 * reads versions from download URLs and how it matches recorded folders against Content items,
 * then how ContentMetadata sorts games. Most tests build a Launcher without a scene only to get a
 * fresh data folder. The saved JSON is read straight from disk, so the assertions see what was
 * written rather than what the manager holds in memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using alter.learning;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>PlatformDirectoryManager's saved install paths and MacDirectory's reading of them.</summary>
public class DirectoryTests
{
    /// <summary>
    /// Every call gives a separate manager, so a second manager made after Engine.Reset can only
    /// know what the first one wrote to the file.
    /// </summary>
    private static PlatformDirectoryManager NewManager() => new GameObject().AddComponent<PlatformDirectoryManager>();

    /// <summary>
    /// Deserialises the file itself, with no help from the manager, so a record that stays only in
    /// memory fails these checks.
    /// </summary>
    private static List<GameDownloadPath> Saved(Launcher launcher) =>
        JsonConvert.DeserializeObject<GameDownloadPathList>(File.ReadAllText(Path.Combine(launcher.Data, "gameDownloadPaths.json"))).Paths;

    [Fact]
    public void SavedPathsAreAddedOverwrittenRemovedAndReadBack()
    {
        using var launcher = new Launcher(scene: false);
        var manager = NewManager();
        manager.AddOrUpdateGameDownloadPath("2", "/games/Alpha_1.0");
        manager.AddOrUpdateGameDownloadPath("3", "/games/Bravo_1.0");
        // Adding game 2 a second time replaces its path instead of adding a record, and removing 3
        // then leaves exactly one entry, "2:/games/Alpha_1.1".
        manager.AddOrUpdateGameDownloadPath("2", "/games/Alpha_1.1");
        manager.RemoveGameDownloadPath("3");
        Assert.Equal(new[] { "2:/games/Alpha_1.1" }, Saved(launcher).Select(p => p.GameNumber + ":" + p.DownloadPath));

        // The scene is cleared, so the new manager learns of game 2 only from the file; the empty
        // list after removing it shows the file was read back.
        Engine.Reset();
        var readBack = NewManager();
        readBack.RemoveGameDownloadPath("2");
        Assert.Empty(Saved(launcher));
    }

    [Theory]
    [InlineData("null")]
    [InlineData("{\"Paths\":[{\"GameNumber\":\"2\",")]
    public void AFileHoldingNullOrBrokenJsonGivesAnEmptyList(string json)
    {
        using var launcher = new Launcher(scene: false);
        File.WriteAllText(Path.Combine(launcher.Data, "gameDownloadPaths.json"), json);
        NewManager().AddOrUpdateGameDownloadPath("2", "/games/Alpha_1.0");
        Assert.Single(Saved(launcher));
    }

    /// <summary>
    /// The version comes from the file name: "Game_1.2.zip" gives "1.2", a name with no underscore
    /// gives "", and an underscore just before ".zip" also gives "".
    /// </summary>
    [Theory]
    [InlineData("http://host/files/games/Game_1.2.zip", "1.2")]
    [InlineData("http://host/files/games/Game.zip", "")]
    [InlineData("http://host/files/games/Game_.zip", "")]
    public void TheVersionIsTheTextAfterTheLastUnderscore(string url, string version)
    {
        using var launcher = new Launcher(scene: false);
        Assert.Equal(version, NewManager().ExtractVersionFromURl(url));
    }

    /// <summary>
    /// The version goes after the last underscore of the URL, so Game("3", "1.3") advertises a
    /// newer version than a folder named Game_1.2.
    /// </summary>
    private static Content Game(string number, string version) =>
        new Content { gameNumber = number, GameName = "Game", MACDownloadUrl = "http://host/files/games/Game_" + version + ".zip" };

    [Fact]
    public void ARecordedFolderWithItsAppIsInstalledWithTheFoldersVersion()
    {
        using var launcher = new Launcher(scene: false);
        string folder = Path.Combine(launcher.Data, "Game_1.2");
        Directory.CreateDirectory(Path.Combine(folder, "Game.app"));
        var manager = NewManager();
        // Both games point at the same folder, whose name carries version 1.2 and which holds
        // Game.app.
        manager.AddOrUpdateGameDownloadPath("2", folder);
        manager.AddOrUpdateGameDownloadPath("3", folder);
        var current = Game("2", "1.2");
        var newer = Game("3", "1.3");
        manager.FeedGameDirectoryInfo(new List<Content> { current, newer });

        Assert.True(current.IsDownloaded);
        Assert.Equal("1.2", current.DownloadedVersion);
        Assert.Equal(folder, current.gameFolder);
        Assert.False(current.IsUpdateAvailable);
        // Game 2's URL also says 1.2, so it needs no update; game 3's URL says 1.3, which is newer
        // than the folder, so it shows an update.
        Assert.True(newer.IsUpdateAvailable);
        Assert.EndsWith("Game.app", manager.SearchForExecutableFile(current));
    }

    [Fact]
    public void BrokenOrMissingInstallsAreDroppedAndUnrecordedGamesAreNotInstalled()
    {
        using var launcher = new Launcher(scene: false);
        string withoutApp = Path.Combine(launcher.Data, "Empty_1.0");
        Directory.CreateDirectory(withoutApp);
        var manager = NewManager();
        // One recorded folder exists but has no app, one recorded folder does not exist, and game
        // 4 has no record at all.
        manager.AddOrUpdateGameDownloadPath("2", withoutApp);
        manager.AddOrUpdateGameDownloadPath("3", Path.Combine(launcher.Data, "Gone_1.0"));
        var games = new List<Content> { Game("2", "1.0"), Game("3", "1.0"), Game("4", "1.0") };
        manager.FeedGameDirectoryInfo(games);

        Assert.All(games, g => Assert.False(g.IsDownloaded));
        // A folder without its app is deleted, and both broken records are dropped from the file,
        // not only ignored.
        Assert.False(Directory.Exists(withoutApp));
        Assert.Empty(Saved(launcher));
    }

    [Fact]
    public void GamesSortByName()
    {
        var metadata = new ContentMetadata
        {
            AlterGames = new[] { "Bravo", "Alpha", "Charlie" }.Select(n => new Content { GameName = n }).ToList(),
            Swevensville = new List<Swevensville>()
        };
        metadata.SortGamesByName();
        Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, metadata.AlterGames.Select(g => g.GameName));
        metadata.SortGamesByName(desc: true);
        Assert.Equal(new[] { "Charlie", "Bravo", "Alpha" }, metadata.AlterGames.Select(g => g.GameName));
    }
}
