/*
 * Exercises the calibration screen and the scene switches around it: the practice track that
 * replays itself, the immortal lead-in, the plus and minus buttons that nudge and repeat the
 * stored offset, the back button's destinations, async loads, the shop overlay, and the
 * line-driven Program.Run. Most tests begin with OpenCalibrate, which registers the Calibrate
 * builder and runs one frame so the switch has happened before controllers are looked up. Other
 * destination scenes get small inline builders that wire only the fields under test, keeping the
 * object inactive until it is wired.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CalibrationTests : EngineTest
{
    /// <summary>
    /// The previous screen is set first because the back button reads it to choose where to return;
    /// null leads to Select Album.
    /// </summary>
    static void OpenCalibrate(string lastScreen = null)
    {
        NaturallyCalibrateController.LastScreen = lastScreen;
        Engine.RegisterScene("Calibrate", Program.BuildCalibrateScene);
        SceneSwitch.Calibrate();
        Frames(1);
    }

    static string Scene { get { return SceneManager.GetActiveScene().name; } }

    [Fact]
    public void PracticeTrackReplaysAfterCompletionAndAfterFail()
    {
        OpenCalibrate();
        TrackPlayController first = TrackPlayController.i;
        float completedAt = 0, failedAt = 0;
        // The handlers record when each event fired, and zero means it has not fired yet.
        first.OnComplete += () => completedAt = Time.time;
        Assert.True(RunUntil(() => completedAt > 0, 600));
        // These changes go on the prefab, so only the next spawned instance plays by hand and can
        // fail from its first tile.
        NaturallyCalibrateController.i.PlayControllerPrefab.AutomaticPlay = false;
        NaturallyCalibrateController.i.PlayControllerPrefab.LevelInitializer.TrackPrefab.ImmortalStart = 0; // a lead-in never fails
        // first == null turns true once the finished instance is destroyed, through
        // UnityEngine.Object's equality. Its replacement comes 3 s after completion, with 0.05 s
        // allowed.
        Assert.True(RunUntil(() => first == null));
        Assert.InRange(Time.time - completedAt, 3, 3.05f);

        TrackPlayController second = TrackPlayController.i;
        Assert.False(second.AutomaticPlay);
        second.OnFail += () => failedAt = Time.time;
        Assert.True(RunUntil(() => failedAt > 0, 600));
        Assert.True(RunUntil(() => second == null));
        // After a fail the replacement comes after 1 s instead of 3.
        Assert.InRange(Time.time - failedAt, 1, 1.05f);
        Assert.NotNull(TrackPlayController.i);
    }

    [Fact]
    public void WithAnImmortalLeadInPlayStartsOnTheFirstFootprintPastIt()
    {
        OpenCalibrate();
        // With two immortal tiles the track is not started while tile 1 shows its footprint. It
        // starts when tile 2 does, with tile 3 being prepared next.
        NaturallyCalibrateController.i.PlayControllerPrefab.LevelInitializer.TrackPrefab.ImmortalStart = 2;
        NaturallyCalibrateController.i.Play();
        TrackPlayController play = TrackPlayController.i;
        Assert.True(RunUntil(() => play.Track.Tiles[1].TileState == TileController.State.Footprint, 120));
        Assert.False(play.Track.isStarted);
        Assert.True(RunUntil(() => play.Track.isStarted, 120));
        Assert.Equal(TileController.State.Footprint, play.Track.Tiles[2].TileState);
        Assert.Equal(TileController.State.Prepair, play.Track.Tiles[3].TileState);
        // The one play that is not a one-shot starts within 0.05 s of the song's start, so the
        // lead-in skips no music.
        Assert.InRange(play.TrackMusicPlayer.BackgroundAudioSource.played.Single(p => !p.oneShot).from, 0, 0.05f);
    }

    [Fact]
    public void PlusAndMinusNudgeTheOffsetRepeatWhileHeldAndReplay()
    {
        OpenCalibrate();
        NatruallyCalibrateHandEdit edit = UnityEngine.Object.FindObjectOfType<NatruallyCalibrateHandEdit>();
        Assert.Equal("0.1", edit.text.text);
        TrackPlayController playing = TrackPlayController.i;

        // A press steps at once by 0.005, so 0.1 becomes 0.105.
        edit.AddDown();
        Assert.Equal(0.105f, CalibratePref.Calibrate);
        // Holding for 30 frames repeats the step to 0.125–0.135, that is four to six more steps,
        // and the label shows the value's ToString.
        Frames(30);
        edit.AddUp();
        float held = CalibratePref.Calibrate;
        Assert.InRange(held, 0.125f, 0.135f);
        Assert.Equal(held.ToString(), edit.text.text);
        // After release the value stays put, and the practice track has been replaced by a fresh
        // instance.
        Frames(30);
        Assert.Equal(held, CalibratePref.Calibrate);
        Assert.True(playing == null);
        Assert.NotNull(TrackPlayController.i);

        edit.MinusDown();
        // A 6-frame hold is too short to start repeating, leaving only the press's step: held
        // minus 0.005, compared to three decimals.
        Frames(6);
        edit.MinusUp();
        Frames(30);
        Assert.Equal(held - 0.005f, CalibratePref.Calibrate, 3);

        // Plus and minus pressed together: no repeat goes on after both are released.
        edit.AddDown();
        Frames(6);
        edit.MinusDown();
        Frames(30);
        edit.AddUp();
        edit.MinusUp();
        float released = CalibratePref.Calibrate;
        Frames(30);
        Assert.Equal(released, CalibratePref.Calibrate);

        edit.OpenTool();
        Frames(1);
        Assert.Equal("Calibrate Tool", Scene);
    }

    [Fact]
    public void BackButtonLeavesOnceForTheScreenItCameFrom()
    {
        var setting = new Sprite { name = "setting" };
        Engine.RegisterResource("Setting.background", setting);
        OpenCalibrate("Setting");
        NaturallyCalibrateController.i.BackButton();
        // The second press must not start a second switch.
        NaturallyCalibrateController.i.BackButton();
        Frames(1);
        Assert.Same(setting, NaturallyCalibrateController.i.CoverAll.Background.sprite);
        // The cover holds the screen for a while: after 20 frames the scene is still Calibrate,
        // and it reaches Setting within 10 more.
        Frames(20);
        Assert.Equal("Calibrate", Scene);
        Assert.True(RunUntil(() => Scene == "Setting", 10));

        // These are the sprites Album1.background to Album5.background. The check accepts any of
        // them, so it does not pin which one AlbumID 1 picks.
        var backgrounds = Enumerable.Range(1, 5).Select(i => new Sprite { name = "Album" + i + ".background" }).ToList();
        backgrounds.ForEach(sprite => Engine.RegisterResource(sprite.name, sprite));
        Engine.RegisterScene("Select Song", () =>
        {
            var songs = new GameObject("Select Song");
            songs.SetActive(false);
            SelectSongController controller = songs.AddComponent<SelectSongController>();
            controller.CoverAll = PracticeTrack.Child<SelectAlbumCoverAllController>(songs, "Cover");
            controller.CoverAll.Background = controller.CoverAll.gameObject.AddComponent<Image>();
            songs.SetActive(true);
        });
        SelectSongController.AlbumID = 1;
        OpenCalibrate("Select Song");
        NaturallyCalibrateController.i.BackButton();
        Assert.True(RunUntil(() => Scene == "Select Song", 120));
        Frames(1);
        Assert.Contains(SelectSongController.i.CoverAll.Background.sprite, backgrounds);

        OpenCalibrate("Tutorial");
        NaturallyCalibrateController.i.BackButton();
        // Back to Tutorial takes a single frame with no cover delay.
        Frames(1);
        Assert.Equal("Tutorial", Scene);

        Engine.RegisterScene("Select Album", () =>
        {
            var albums = new GameObject("Select Album");
            albums.SetActive(false);
            albums.AddComponent<SelectAlbumController>().Albums = PracticeTrack.Child<Transform>(albums, "Albums").gameObject;
            // Child 0, the Albums object here, starts inactive; the final assertion shows that
            // coming back turns it on.
            albums.transform.GetChild(0).gameObject.SetActive(false);
            albums.SetActive(true);
        });
        OpenCalibrate();
        NaturallyCalibrateController.i.BackButton();
        Assert.True(RunUntil(() => Scene == "Select Album", 120));
        Frames(1);
        Assert.True(SelectAlbumController.i.Albums.activeSelf);
    }

    [Fact]
    public void AsyncLoadsReportProgressAwaitTheLaterOfLoadAndDelayAndActivateOnDemand()
    {
        var progress = new List<float>();
        var done = new List<AsyncOperation>();
        // With a 0.5 delay, after 10 frames progress has risen in order but stays below 0.9, and
        // done has not been called.
        SceneSwitch.SelectAlbum(progress.Add, done.Add, 0.5f);
        Frames(10);
        Assert.Empty(done);
        Assert.True(progress.Count >= 2 && progress.Last() < 0.9f);
        Assert.Equal(progress.OrderBy(p => p), progress);
        // By frame 30 done has fired once, yet the scene stays inactive until allowSceneActivation
        // is set. Two frames then finish the load without a second done.
        Frames(20);
        Assert.Single(done);
        Assert.Equal("", Scene);
        done[0].allowSceneActivation = true;
        Frames(2);
        Assert.Equal("Select Album", Scene);
        Assert.Single(done);

        // With no delay, done comes within 20 frames and the operation holds at 0.9 while
        // activation is not allowed.
        SceneSwitch.SelectSong(progress.Add, done.Add, 0);
        Assert.True(RunUntil(() => done.Count == 2, 20));
        Assert.Equal(0.9f, done[1].progress);

        // The trial flag is set at once, before the load finishes.
        SceneSwitch.Gameplay(progress.Add, done.Add, true);
        Assert.True(GameplayController.playingInfo.Trial);
        Assert.True(RunUntil(() => done.Count == 3, 20));
        done[2].allowSceneActivation = true;
        Frames(2);
        Assert.Equal("Gameplay", Scene);
    }

    [Fact]
    public void ShopOpensOverTheSceneOnceThenOnlySwitchesTab()
    {
        int shopsBuilt = 0;
        Engine.RegisterScene("Shop", () =>
        {
            shopsBuilt++;
            var shop = new GameObject("Shop");
            shop.SetActive(false);
            ShopController controller = shop.AddComponent<ShopController>();
            controller.anim = PracticeTrack.Child<ShopAnimation>(shop, "Panel");
            controller.anim.TabsController = PracticeTrack.Child<TabsController>(shop, "Tabs");
            controller.anim.TabsController.Tabs = Enumerable.Range(0, 3).Select(i => new GameObject("Tab " + i)).ToArray();
            shop.SetActive(true);
        });
        SceneSwitch.Setting();
        Frames(1);
        var settingObject = new GameObject("Setting Screen");
        // The shop loads over Setting: the active scene and existing objects stay, and only tab 2
        // is on.
        SceneSwitch.Shop(2);
        Frames(2);
        Assert.Equal("Setting", Scene);
        Assert.True(settingObject);
        Assert.Equal(new[] { false, false, true }, ShopController.i.anim.TabsController.Tabs.Select(t => t.activeSelf));

        // Opening again with tab 0 switches tab without building the shop a second time.
        SceneSwitch.Shop(0);
        Frames(2);
        Assert.Equal(1, shopsBuilt);
        Assert.Equal(0, ShopController.i.anim.TabsController.ActiveTab);
        Assert.True(ShopController.i.anim.TabsController.Tabs[0].activeSelf);
    }

    [Fact]
    public void TheStartPlaysTheScreenAndTurnsLinesIntoButtons()
    {
        var output = new StringWriter();
        // Each input line acts as one button press, in order.
        Program.Run(new StringReader("plus\nminus\nplus\nclap\nback\n"), output, DataPath, false);
        string text = output.ToString();
        Assert.Contains("scene: Calibrate", text);
        Assert.Contains("footprint: tile 1", text);
        // Plus moves the offset to 0.105 and minus back to 0.1, each shown as stored. The final
        // back, with no previous screen, ends in Select Album.
        Assert.Contains("offset: 0.105 (shown 0.105)", text);
        Assert.Contains("offset: 0.1 (shown 0.1)", text);
        Assert.Contains("clap", text);
        Assert.EndsWith("scene: Select Album", text.Trim());

        // The count-in notes of the replay after the first plus sound 5 ms earlier.
        string[] replays = text.Split("practice track played again");
        // Part 1 follows the replay after the first plus, and part 2 the replay after minus.
        Assert.Contains("offset: 0.105", replays[1]);
        // This takes the first count-in time logged in a part. The offsets 0.105 and 0.1 differ by
        // 0.005, which must show within 1 ms.
        Func<int, float> firstNote = replay => float.Parse(Regex.Match(replays[replay], @"count-in note: ([\d.]+) s").Groups[1].Value, CultureInfo.InvariantCulture);
        Assert.InRange(firstNote(1) - firstNote(2), 0.004f, 0.006f);
    }
}
