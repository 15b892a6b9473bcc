/*
 * These tests open a game page and work its carousel of previews, the video display, the volume
 * settings and the theme. OpenGamePage logs in, opens a game and waits for every preview image, so
 * later checks are not disturbed by late loads. The video tests rely on the player being prepared
 * a frame after its file answers and on its time advancing frame by frame. Volume and theme are
 * set through the settings page and are expected to survive a Restart.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>The game page's carousel and video, the volume and the theme.</summary>
public class MediaTests
{
    /// <summary>
    /// The caller owns the Launcher that is returned and must dispose of it.
    /// </summary>
    private static Launcher OpenGamePage(string game)
    {
        var launcher = new Launcher();
        launcher.Login();
        launcher.Do("click " + game);
        launcher.Settle();
        // A preview that loads late shows its item again, which would restart a video under test.
        Assert.True(launcher.Until(() => Previews(launcher).All(p => p.Sprite != null)));
        return launcher;
    }

    private static PreviewButton[] Previews(Launcher launcher) =>
        Enumerable.Range(0, launcher.Find("Previews").transform.childCount)
            .Select(i => launcher.Find("Previews").transform.GetChild(i).GetComponent<PreviewButton>()).ToArray();

    /// <summary>
    /// Gives the position of the first preview that has a video URL, or -1 if none has one.
    /// </summary>
    private static int VideoIndex(Launcher launcher) => Previews(launcher).ToList().FindIndex(p => p.VideoUrl != null);

    [Fact]
    public void TheGamePageShowsAPreviewForEachMediaItItCanLoad()
    {
        using var launcher = OpenGamePage("Bravo");
        // Bravo has two media items that load; each sprite's name gives its size, and the display
        // starts on item 1.
        Assert.Equal(2, Previews(launcher).Length);
        Assert.All(Previews(launcher), p => Assert.Equal("320x180", p.Sprite.name));
        Assert.Equal("1 of 2", launcher.Text("Carousel/Index"));
        Assert.Equal("320x180", launcher.Find("Display/Picture").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void NextAndPreviousWrapAroundAndAClickShowsThatItem()
    {
        using var launcher = OpenGamePage("Alpha");
        int video = VideoIndex(launcher);
        // Alpha has three items, and this picks whichever of the first two is not the video.
        int image = video == 0 ? 1 : 0;
        launcher.Do("click Previous");
        // Previous from item 1 wraps round to 3, and Next from 3 wraps back to 1.
        Assert.Equal("3 of 3", launcher.Text("Carousel/Index"));
        launcher.Do("click Next");
        Assert.Equal("1 of 3", launcher.Text("Carousel/Index"));
        launcher.Do("click Previews/" + video);
        Assert.Equal((video + 1) + " of 3", launcher.Text("Carousel/Index"));
        Assert.False(launcher.Shows("Display/Picture"));
        Assert.EndsWith("trailer.mp4", launcher.Find("Display/Video").GetComponent<VideoPlayer>().url);
        launcher.Do("click Previews/" + image);
        Assert.False(launcher.Shows("Display/Video"));
        // The display shows the preview's own sprite object, not a copy of it.
        Assert.Same(Previews(launcher)[image].Sprite, launcher.Find("Display/Picture").GetComponent<Image>().sprite);
    }

    [Fact]
    public void TheVideoPreparesPlaysPausesAndSeeks()
    {
        using var launcher = OpenGamePage("Alpha");
        launcher.Do("click Previews/" + VideoIndex(launcher));
        // Loading stays up until the player reports that it is prepared.
        Assert.True(launcher.Shows("Display/Video/Loading"));
        var player = launcher.Find("Display/Video").GetComponent<VideoPlayer>();
        // A time past 0.5 shows that playback is advancing with frame time.
        Assert.True(launcher.Until(() => player.isPlaying && player.time > 0.5 && !launcher.Shows("Display/Video/Loading")));
        Assert.Equal("pause", launcher.Find("PlayPause").GetComponent<Image>().sprite.name);

        launcher.Do("click PlayPause");
        double pausedAt = player.time;
        launcher.Wait(0.3f);
        // While paused, time does not change across frames.
        Assert.Equal(pausedAt, player.time);
        Assert.Equal("play", launcher.Find("PlayPause").GetComponent<Image>().sprite.name);
        launcher.Do("click PlayPause");
        Assert.True(player.isPlaying);

        // Sent without a frame, so Loading is checked before the next frame reports the seek as
        // done.
        Engine.Command("slide VideoSlider 6");
        Assert.True(launcher.Shows("Display/Video/Loading"));
        Assert.True(launcher.Until(() => !launcher.Shows("Display/Video/Loading")));
        // The slider's value is taken in seconds; playback goes on after the seek, hence the range
        // from 6 to 7.
        Assert.InRange(player.time, 6, 7);
    }

    [Fact]
    public void TheVideoShownAgainAfterAnImageShowsItsClipFromWhereItStopped()
    {
        using var launcher = OpenGamePage("Alpha");
        launcher.Do("click Previews/" + VideoIndex(launcher));
        var player = launcher.Find("Display/Video").GetComponent<VideoPlayer>();
        var slider = launcher.Find("VideoSlider").GetComponent<Slider>();
        Assert.True(launcher.Until(() => player.time > 0.5));
        launcher.Do("click Next");
        // The slider's value is read after switching to the image, so it is where the video
        // stopped.
        float saved = slider.value;
        launcher.Do("click Previews/" + VideoIndex(launcher));
        Assert.True(launcher.Until(() => player.isPlaying && !launcher.Shows("Display/Video/Loading")));
        // The player names its texture after the clip's file, so this shows that the display shows
        // the clip's own frames.
        Assert.Equal("trailer.mp4", launcher.Find("Display/Video").GetComponent<RawImage>().texture?.name);
        Assert.InRange(player.time, saved, saved + 1);
    }

    [Fact]
    public void AfterADroppedPreviewEachPreviewShowsTheItemAtItsPlace()
    {
        using var launcher = new Launcher();
        launcher.Login();
        // The page is opened again and again until one of the first two previews made is dropped
        // after loading, so that later previews shift place.
        while (true)
        {
            launcher.Do("click Bravo");
            Engine.Frame();
            var spawned = Previews(launcher);
            launcher.Settle();
            var kept = Previews(launcher);
            if (System.Array.FindIndex(spawned, p => !kept.Contains(p)) is 0 or 1) break;
            launcher.Do("click GamePage/Close");
        }
        launcher.Do("click Previews/1");
        // After the drop, the preview at position 1 still shows item 2 and the one at 0 shows item
        // 1.
        Assert.Equal("2 of 2", launcher.Text("Carousel/Index"));
        launcher.Do("click Previews/0");
        Assert.Equal("1 of 2", launcher.Text("Carousel/Index"));
    }

    [Fact]
    public void TheVolumeReachesTheListenerAndTheVideoAndMuteRestoresIt()
    {
        using var launcher = OpenGamePage("Alpha");
        launcher.Do("click Previews/" + VideoIndex(launcher), "click Settings", "slide Volume 0.4");
        var player = launcher.Find("Display/Video").GetComponent<VideoPlayer>();
        // One slider value reaches the stored volume, the audio listener and the video's own
        // audio.
        Assert.Equal(0.4f, VolumeManager.Volume);
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.Equal(0.4f, player.directAudioVolume);
        launcher.Do("click Mute");
        Assert.Equal(0f, player.directAudioVolume);
        // Mute sets both the video and the slider to 0, and the second Mute brings back 0.4.
        Assert.Equal(0f, launcher.Find("Volume").GetComponent<Slider>().value);
        Assert.Equal("muted", launcher.Find("Mute").GetComponent<Image>().sprite.name);
        launcher.Do("click Mute");
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.Equal("sound-on", launcher.Find("Mute").GetComponent<Image>().sprite.name);

        launcher.Restart();
        launcher.WaitForCatalogue();
        launcher.Do("click Settings");
        // After a restart the kept volume is shown on the slider.
        Assert.Equal(0.4f, launcher.Find("Volume").GetComponent<Slider>().value);
    }

    [Fact]
    public void TheThemeRecoloursTheScreenAndIsKept()
    {
        using var launcher = new Launcher();
        launcher.Login();
        var theme = launcher.Get<ThemeManager>();
        var camera = Camera.main;
        Color Label() => launcher.Find("Explore/Label").GetComponent<TMP_Text>().color;
        Assert.Equal(theme.lightTheme.colorPalette.backgroundColor, camera.backgroundColor);
        // Option 1 of the theme list is dark and option 2 is light.
        launcher.Do("click Settings", "choose Theme 1");
        Assert.Equal(theme.darkTheme.colorPalette.backgroundColor, camera.backgroundColor);
        Assert.Equal(theme.darkTheme.colorPalette.primaryTextColor, Label());
        Assert.Equal(theme.darkTheme.colorPalette.backgroundColor, launcher.ColorOf("SettingsPage"));

        launcher.Restart();
        launcher.WaitForCatalogue();
        Assert.Equal(theme.darkTheme.colorPalette.primaryTextColor, Label());
        launcher.Do("click Settings");
        Assert.Equal(1, launcher.Find("Theme").GetComponent<TMP_Dropdown>().value);
        launcher.Do("choose Theme 2");
        Assert.Equal(theme.lightTheme.colorPalette.primaryTextColor, Label());

        // Launcher clears this variable at its start; set to Dark, it makes option 0 follow the
        // system into the dark theme.
        System.Environment.SetEnvironmentVariable("APPLE_INTERFACE_STYLE", "Dark");
        launcher.Do("choose Theme 0");
        Assert.Equal(theme.darkTheme.colorPalette.primaryTextColor, Label());
    }

    [Fact]
    public void AnUnknownSavedThemeHasNoIndex()
    {
        using var launcher = new Launcher();
        // A saved theme name that matches no theme gives -1 rather than a default index.
        PlayerPrefs.SetString("SelectedTheme", "Sepia");
        Assert.Equal(-1, launcher.Get<ThemeManager>().GetActiveThemeIndex());
    }
}
