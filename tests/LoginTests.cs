/*
 * These tests cover the start's scene, from the login panel through a saved login and log out to
 * the subscription limits. Each test starts a fresh Launcher with an empty data folder and a copy
 * of the served data, then types into or clicks on the scene. Several tests call Restart to show
 * what survives a new start, such as the saved login or its lack. The last test calls APIManager
 * directly to check how a failed status reaches its callbacks.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>The start's scene, login, saved login, log out and the subscription check.</summary>
public class LoginTests
{
    [Fact]
    public void TheSceneStartsWithTheLoginPanel()
    {
        using var launcher = new Launcher();
        launcher.Wait(0.2f);
        Assert.True(launcher.Shows("LoginPanel/Username"));
        Assert.False(launcher.Shows("HeaderPanel"));
        // The login button cannot be used before anything has been typed.
        Assert.False(launcher.Get<LoginManager>().loginButton.interactable);
    }

    [Fact]
    public void TheRightPasswordOpensTheHeaderAndTheCatalogue()
    {
        using var launcher = new Launcher();
        launcher.Login();
        Assert.False(launcher.Shows("LoginPanel"));
        Assert.True(launcher.Shows("HeaderPanel"));
        // silver's subscription allows 12 picked games, and none are picked at the start.
        Assert.Equal(12, launcher.Get<SubscriptionManager>().MaxSelectedItems);
        Assert.Equal("0 of 12 games selected", launcher.Text("ExplorePage/Info"));
    }

    [Fact]
    public void AWrongPasswordKeepsTheLoginPanelAndOnlyATypedTryShowsTheMessage()
    {
        using var launcher = new Launcher();
        launcher.Do("type Username silver", "type Password wrong", "click LoginButton");
        Assert.True(launcher.Until(() => launcher.Shows("WrongLogin")));
        Assert.False(launcher.Shows("HeaderPanel"));
        // The saved wrong password is tried by itself at the next start: that try shows no message.
        launcher.Restart();
        // The test waits for the splash to go, so the saved login's own try has finished before
        // checking that it showed no message.
        Assert.True(launcher.Until(() => launcher.Shows("LoginPanel/Username") && !launcher.Shows("Splash")));
        launcher.Settle();
        Assert.False(launcher.Shows("WrongLogin"));
        // The fields still hold the saved values, so this click is a typed try, and it must show
        // the message.
        launcher.Do("click LoginButton");
        Assert.True(launcher.Until(() => launcher.Shows("WrongLogin")));
    }

    [Fact]
    public void AnEmptyPasswordIsNotSubmitted()
    {
        using var launcher = new Launcher();
        // Return in an empty password field must not start a login, and no user name is saved.
        launcher.Do("type Username silver", "key Return", "click LoginButton");
        launcher.Wait(0.5f);
        Assert.False(launcher.Shows("Loading"));
        Assert.True(launcher.Shows("LoginPanel"));
        Assert.Equal("", PlayerPrefs.GetString("userName"));
    }

    [Fact]
    public void ASavedLoginLogsInByItselfUntilLogOut()
    {
        using var launcher = new Launcher();
        launcher.Login();
        // The password must not be stored as plain text in prefs.json.
        Assert.DoesNotContain("silver-pass", File.ReadAllText(Path.Combine(launcher.Home, "prefs.json")));
        launcher.Restart();
        launcher.WaitForCatalogue();

        launcher.Do("click LogOut");
        // Log out clears the typed user name, and after the next start the login panel stays.
        Assert.True(launcher.Until(() => launcher.Shows("LoginPanel/Username")));
        Assert.Equal("", launcher.Find("Username").GetComponent<TMPro.TMP_InputField>().text);
        Assert.False(launcher.Shows("HeaderPanel"));
        launcher.Restart();
        launcher.Wait(1);
        Assert.True(launcher.Shows("LoginPanel"));
    }

    [Fact]
    public void ALoginSubmittedAgainWhileItRunsBuildsTheCatalogueOnce()
    {
        using var launcher = new Launcher();
        // Return sends the login a second time while the first one is still running; the catalogue
        // must still hold 4 items, not a doubled set.
        launcher.Do("type Username silver", "type Password silver-pass", "click LoginButton", "key Return");
        launcher.WaitForCatalogue();
        Assert.Equal(4, launcher.Find("ExplorePage/Items").transform.childCount);
    }

    [Fact]
    public void ASavedLoginWhoseEventsFailStillHidesTheSplash()
    {
        using var launcher = new Launcher();
        launcher.Login();
        // Removing this served file makes a request of the automatic login fail; the splash must
        // still hide and the catalogue still arrive.
        File.Delete(Path.Combine(launcher.ServerData, "subscriptions.json"));
        launcher.Restart();
        launcher.WaitForCatalogue();
        Assert.False(launcher.Shows("Splash"));
    }

    [Theory]
    [InlineData("lapsed")]
    [InlineData("guest")]
    public void WithoutAnActiveSubscriptionNothingCanBePickedAndThePicksAreDeleted(string user)
    {
        using var launcher = new Launcher();
        string picks = Path.Combine(launcher.Data, user + "_localContentData.json");
        // A picks file that exists before login must be deleted for a user whose subscription is
        // lapsed, or who is a guest.
        File.WriteAllText(picks, "{\"LocalContents\":[{\"GameNumber\":\"2\",\"IsSelected\":true}]}");
        launcher.Login(user);
        Assert.Equal(0, launcher.Get<SubscriptionManager>().MaxSelectedItems);
        Assert.False(File.Exists(picks));
        Assert.Equal("Your subscription is not active. Please renew your subscription", launcher.Text("ExplorePage/Info"));
        launcher.Do("toggle Alpha/Select");
        // With a limit of 0, the toggle does not stay on.
        Assert.False(launcher.Find("Alpha/Select").GetComponent<UnityEngine.UI.Toggle>().isOn);
    }

    [Fact]
    public void AnErrorStatusReachesTheErrorCallbackWhichMayBeNull()
    {
        using var launcher = new Launcher();
        string error = null;
        bool succeeded = false;
        string url = Singleton<APIConfig>.Instance.ServerUrl + "files/nothing.png";
        // The missing file yields 404, and the error callback gets text starting with the status
        // code.
        Singleton<APIManager>.Instance.GetRequest(url, null, _ => succeeded = true, e => error = e);
        // Posts with a null error callback, which must not cause a call to the success callback as
        // the frames run.
        Singleton<APIManager>.Instance.PostRequest("login", "{}", null, _ => succeeded = true, null);
        Assert.True(launcher.Until(() => error != null));
        // Lets the post finish too, so the check on succeeded also covers it.
        launcher.Settle();
        Assert.StartsWith("404", error);
        Assert.False(succeeded);
    }
}
