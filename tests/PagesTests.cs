/*
 * Drives a Launcher test harness through the logged-in pages. Each step names a scene object by
 * its path and issues a "toggle" or "click" on it. Each test then checks what the scene shows and
 * what the picks file in the launcher's data folder holds. Every test builds its own Launcher in a
 * using declaration and logs in, and some seed the picks file before login so the loaded state is
 * known. Two helpers read state back: one from the explore page's toggles and one from the saved
 * JSON.
 */
using System.IO;
using System.Linq;
using alter.learning;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The explore, my games, classroom and Swevensville pages, the header and the game page.</summary>
public class PagesTests
{
    /// <summary>
    /// Reads the on-screen Select toggle of a game's explore item, so it reflects what the explore
    /// page shows rather than what was saved.
    /// </summary>
    private static bool Picked(Launcher launcher, string game) => launcher.Find("ExplorePage/Items/" + game + "/Select").GetComponent<Toggle>().isOn;

    /// <summary>
    /// Deserializes the user's localContentData file from launcher.Data and joins its entries in
    /// file order as game number plus "+" or "-". For example, games 2 and 4 saved as unpicked give
    /// "2-,4-".
    /// </summary>
    private static string SavedPicks(Launcher launcher, string user = "silver") =>
        string.Join(",", JsonConvert.DeserializeObject<LocalContentDataList>(File.ReadAllText(Path.Combine(launcher.Data, user + "_localContentData.json")))
            .LocalContents.Select(c => c.GameNumber + (c.IsSelected ? "+" : "-")));

    [Fact]
    public void ExploreListsTheCategorisedGamesByNameWithIconsAndTheAvatar()
    {
        using var launcher = new Launcher();
        launcher.Login();
        var items = launcher.Find("ExplorePage/Items").transform;
        // The names are compared as an ordered list, so this checks the order of the explore
        // children as well as their presence.
        Assert.Equal(new[] { "Alpha", "Bravo", "Charlie", "Delta" }, Enumerable.Range(0, items.childCount).Select(i => items.GetChild(i).name));
        // Sprite names are pixel sizes, so the icon and the avatar are told apart by the image
        // that was loaded.
        Assert.Equal("64x64", launcher.Find("Alpha/Icon").GetComponent<Image>().sprite.name);
        Assert.Equal("48x48", launcher.Find("Profile").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void APickFromTheItemIsCountedShownOnMyGamesSavedAndKeptAfterARestart()
    {
        using var launcher = new Launcher();
        launcher.Login();
        launcher.Do("toggle Charlie/Select");
        // The second number follows SubscriptionManager.MaxSelectedItems; lowering it to 1 later
        // gives "1 of 1".
        Assert.Equal("1 of 12 games selected", launcher.Text("ExplorePage/Info"));
        // The pick is saved as soon as it is toggled, before any page change, with Charlie stored
        // as game number 5.
        Assert.Equal("5+", SavedPicks(launcher));
        launcher.Do("click MyGames");
        Assert.True(launcher.Shows("MyGamesPage/Items/Charlie"));

        launcher.Restart();
        // Waits until the catalogue has loaded so the explore items exist before their restored
        // toggles are read.
        launcher.WaitForCatalogue();
        Assert.True(Picked(launcher, "Charlie"));
        Assert.Equal("1 of 12 games selected", launcher.Text("ExplorePage/Info"));
    }

    [Fact]
    public void APickFromTheGamePageAsksFirst()
    {
        using var launcher = new Launcher();
        launcher.Login();
        launcher.Do("click Bravo");
        // Opening a game replaces the explore page with the game page rather than showing both.
        Assert.False(launcher.Shows("ExplorePage"));
        Assert.Equal("Bravo", launcher.Text("GamePage/Name"));
        Assert.Equal("Fly the mountain routes.", launcher.Text("GamePage/Description"));
        // Steps run in order; answering No to the confirmation leaves the label at "select".
        launcher.Do("click GamePage/Select", "click No");
        Assert.Equal("select", launcher.Text("GamePage/Select/Label"));
        launcher.Do("click GamePage/Select", "click Yes");
        Assert.Equal("selected", launcher.Text("GamePage/Select/Label"));
        launcher.Do("click GamePage/Close");
        Assert.Equal("1 of 12 games selected", launcher.Text("ExplorePage/Info"));
        Assert.True(Picked(launcher, "Bravo"));
    }

    [Fact]
    public void APickFromTheGamePageOfAnInstalledUnpickedGamesRow()
    {
        using var launcher = new Launcher();
        // Installed before login, so Bravo is on disk with game number 3 and appears on My games
        // without being picked.
        launcher.Install("Bravo_2.1", "3");
        launcher.Login();
        launcher.Do("click MyGames", "click MyGamesPage/Bravo/Open", "click GamePage/Select", "click Yes");
        Assert.Equal("selected", launcher.Text("GamePage/Select/Label"));
        Assert.Equal(Color.white, launcher.ColorOf("GamePage/Play"));
        launcher.Do("click GamePage/Close", "click Explore");
        Assert.True(Picked(launcher, "Bravo"));
        Assert.Equal("3+", SavedPicks(launcher));
    }

    [Fact]
    public void TheClassroomGamesPageDownloadsIt()
    {
        using var launcher = new Launcher();
        launcher.Login();
        launcher.Do("click Classroom", "click ClassroomPage/Classroom/Open");
        // After the download, the game's folder is named from its name and version, as
        // Classroom_3.0.
        launcher.Download("GamePage");
        Assert.Equal(Color.white, launcher.ColorOf("GamePage/Play"));
        Assert.True(Directory.Exists(Path.Combine(launcher.Data, "Classroom_3.0")));
    }

    [Fact]
    public void PicksPastTheLimitAreRefused()
    {
        using var launcher = new Launcher();
        launcher.Login();
        // The limit is lowered after login, so the second toggle is refused and Bravo's toggle
        // stays off.
        launcher.Get<SubscriptionManager>().MaxSelectedItems = 1;
        launcher.Do("toggle Alpha/Select", "toggle Bravo/Select");
        Assert.False(Picked(launcher, "Bravo"));
        Assert.Equal("1 of 1 games selected", launcher.Text("ExplorePage/Info"));
        launcher.Do("click Charlie", "click GamePage/Select");
        // From the game page, a pick past the limit shows this pop-up instead of the Yes/No
        // confirmation.
        Assert.Equal("To select more games please upgrade your subscription", launcher.LastPopUp());
    }

    [Fact]
    public void ResetUnpicksEveryGameAndSavesThat()
    {
        using var launcher = new Launcher();
        launcher.Login();
        launcher.Do("toggle Alpha/Select", "toggle Delta/Select", "click ExplorePage/Reset");
        Assert.False(Picked(launcher, "Alpha") || Picked(launcher, "Delta"));
        Assert.Equal("0 of 12 games selected", launcher.Text("ExplorePage/Info"));
        // Reset keeps the entries in the file and marks them "-" instead of removing them: Alpha
        // is 2 and Delta is 4.
        Assert.Equal("2-,4-", SavedPicks(launcher));
        launcher.Do("click MyGames");
        Assert.Equal(0, launcher.Find("MyGamesPage/Items").transform.childCount);
    }

    [Fact]
    public void TabsSwitchPagesAndTheGamePageReturnsToThePageBefore()
    {
        using var launcher = new Launcher();
        launcher.Login();
        launcher.Do("toggle Alpha/Select", "click MyGames");
        Assert.False(launcher.Shows("ExplorePage"));
        launcher.Do("click MyGamesPage/Alpha/Open");
        Assert.False(launcher.Shows("MyGamesPage"));
        Assert.Equal("Alpha", launcher.Text("GamePage/Name"));
        Assert.Equal("selected", launcher.Text("GamePage/Select/Label"));
        // A picked game that is not installed shows Download in white and Play in another colour.
        Assert.Equal(Color.white, launcher.ColorOf("GamePage/Download"));
        Assert.NotEqual(Color.white, launcher.ColorOf("GamePage/Play"));
        // Close goes back to My games, the page the game page was opened from, not to Explore.
        launcher.Do("click Close");
        Assert.True(launcher.Shows("MyGamesPage"));

        launcher.Do("click Classroom");
        Assert.True(launcher.Shows("ClassroomPage/Items/Classroom"));
        Assert.False(launcher.Shows("MyGamesPage"));
        launcher.Do("click Swevensville");
        Assert.Equal("A town to explore together.", launcher.Text("SwevensvillePage/Description"));
        Assert.Equal("640x360", launcher.Find("SwevensvillePage/Background").GetComponent<Image>().sprite.name);
        Assert.Equal("200x200", launcher.Find("SwevensvillePage/Picture").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void PickRules()
    {
        using var launcher = new Launcher();
        // Seeds three picked entries before login: "1", "99", which the catalogue lacks, and "2".
        File.WriteAllText(Path.Combine(launcher.Data, "silver_localContentData.json"),
            "{\"LocalContents\":[{\"GameNumber\":\"1\",\"IsSelected\":true},{\"GameNumber\":\"99\",\"IsSelected\":true},{\"GameNumber\":\"2\",\"IsSelected\":true}]}");
        launcher.Login();
        var subscription = launcher.Get<SubscriptionManager>();
        var controller = launcher.Get<DownloadController>();
        // The catalogue is a private field of DownloadController, read by reflection so the test
        // can pass real Content objects to the pick methods.
        var metadata = (ContentMetadata)typeof(DownloadController).GetField("_metadata", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(controller);
        // Single throws if the name is missing or occurs twice in the catalogue.
        Content Game(string name) => metadata.AlterGames.Single(g => g.GameName == name);
        // Game "1" and a saved game that the catalogue no longer has are not counted.
        Assert.Equal(1, subscription.SelectedItemsCount);

        // Adding Alpha, already picked from the file, and removing Bravo, which is not picked,
        // both leave the count at 1.
        controller.AddSelectedGame(Game("Alpha"));
        controller.RemoveSelectedGame(Game("Bravo"));
        Assert.Equal(1, subscription.SelectedItemsCount);
        // With a limit of 2, Bravo fills the second slot, so Charlie is refused and its IsSelected
        // stays false.
        subscription.MaxSelectedItems = 2;
        controller.AddSelectedGame(Game("Bravo"));
        controller.AddSelectedGame(Game("Charlie"));
        Assert.Equal(2, subscription.SelectedItemsCount);
        Assert.False(Game("Charlie").IsSelected);
    }

    [Fact]
    public void ABrokenPicksFileIsDeletedAndTheSceneBuiltAgain()
    {
        using var launcher = new Launcher();
        File.WriteAllText(Path.Combine(launcher.Data, "silver_localContentData.json"), "{broken");
        // An unrelated file in the data folder shows that only the broken picks file is deleted.
        File.WriteAllText(Path.Combine(launcher.Data, "other.txt"), "kept");
        // Taken before login, so the wait below can tell when this scene's controller is
        // destroyed; Unity's == null is true for destroyed objects.
        var firstScene = launcher.Get<DownloadController>();
        launcher.Login();
        Assert.True(launcher.Until(() => firstScene == null && launcher.Shows("ExplorePage/Items/Delta")));
        Assert.False(File.Exists(Path.Combine(launcher.Data, "silver_localContentData.json")));
        Assert.True(File.Exists(Path.Combine(launcher.Data, "other.txt")));
        // Lets the rebuilt scene finish updating before the counter is read.
        launcher.Settle();
        Assert.Equal("0 of 12 games selected", launcher.Text("ExplorePage/Info"));
    }
}
