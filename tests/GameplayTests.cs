/*
 * Drives practice tracks built by PracticeTrack.Build from a string of taps, 'D' for a press and
 * 'U' for a release, through the shared engine frames, and checks what the player sees and scores.
 * Most tests build a track and let Begin initialize it and wait for the music. They then alternate
 * ToBeat, which runs frames until the balls reach the next beat, with a flip in the tap's
 * direction. Prefab tiles are edited before Begin, so the spawned track carries combo, extra-beat,
 * camera-offset or lead-in settings; the camera and curved-line tests add their own objects next
 * to the track.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static ScoreCountController;

public class GameplayTests : EngineTest
{
    /// <summary>Initializes the track, waits for the music, begins and (unless told not to) starts play.</summary>
    static TrackPlayController Begin(TrackPlayController play, int seek = 0, bool start = true)
    {
        bool ready = false;
        play.Init(seek);
        // Attached after Init yet still seen, because total initialization completes on a later
        // frame; RunUntil waits up to 3000 frames for it and the test fails if it never comes.
        play.OnTotalInitialized += () => ready = true;
        Assert.True(RunUntil(() => ready));
        if (start)
        {
            // Hooked to OnStarted before BeginPlay so play starts as soon as the lead-in ends;
            // with start false the count-in keeps running and the caller starts play itself.
            play.OnStarted += () => play.StartPlay(0);
        }
        play.BeginPlay();
        // Five frames let the start take effect, with the time scale going from 0 to 1, before the
        // caller taps.
        Frames(5);
        return play;
    }

    static void ToBeat(TrackPlayController play)
    {
        FireAndIceController balls = play.FireAndIce;
        // Runs at most 200 frames until FuncMath.laydau of the torque speed times the rotate angle
        // is zero or positive, the point at which the flips accept a tap as on the beat.
        Assert.True(RunUntil(() => FuncMath.laydau(balls.TorqueSpeed) * balls.RotateAngle >= 0, 200));
    }

    static GameObject Camera(out CameraFollower follower)
    {
        follower = new GameObject("Camera").AddComponent<CameraFollower>();
        // The tests read this z of -8 back later to check that following keeps the camera's depth.
        follower.transform.position = new Vector3(10, 10, -8);
        return follower.gameObject;
    }

    [Fact]
    public void PlaysToCompletionByPressesAndReleasesOnTheBeat()
    {
        // Eight taps give nine tiles, the first of them the start tile, so the footprint times
        // below run 0, 0.5, and so on up to 4.0 seconds.
        const string taps = "DUUDDUDU";
        TrackPlayController play = PracticeTrack.Build(taps);
        play.blueEff = new GameObject("Blue Effect");
        play.blueEff.AddComponent<ReadyEffect>();
        play.grab = new GameObject("Grab");
        var events = new List<string>();
        play.OnTrackInitialized += () => events.Add("track");
        play.Init(0);
        play.OnTotalInitialized += () => events.Add("total");
        // Only the track event has fired by now; total initialization finishes in later frames.
        Assert.Equal(new[] { "track" }, events);
        Assert.Equal(Enumerable.Range(0, 9).Select(i => i * 0.5f), play.Track.Tiles.Select(t => t.FootprintTime));
        // Tiles ahead start hidden; tile 5 is shown once the ball reaches tile 1, which the loop
        // below checks.
        Assert.False(play.Track.Tiles[5].gameObject.activeSelf);

        var footprints = new List<int>();
        foreach (TileController tile in play.Track.Tiles)
        {
            tile.Event.OnFootPrint.AddListener(() => footprints.Add(tile.Index));
        }
        var scores = new List<ScoreType>();
        play.OnAddScore += scores.Add;
        int completed = 0, failed = 0;
        play.OnComplete += () => completed++;
        play.OnFail += () => failed++;
        play.OnStarted += () => play.StartPlay(0);
        play.BeginPlay();
        // Time stays frozen at 0 until play starts, then runs at 1.
        Assert.Equal(0, Time.timeScale);
        Assert.True(RunUntil(() => events.Count == 2));
        Frames(5);
        Assert.Equal(1, Time.timeScale);
        Assert.True(play.Track.isStarted);
        // The background music was started exactly once, from the beginning.
        Assert.Equal(0f, play.TrackMusicPlayer.BackgroundAudioSource.played.Single().from);

        foreach (char tap in taps)
        {
            ToBeat(play);
            Assert.True(tap == 'D' ? play.FlipFireAndIceDown() : play.FlipFireAndIceUp());
            if (play.FireAndIce.Tile.Index == 1)
            {
                Assert.True(play.Track.Tiles[5].gameObject.activeSelf);
            }
        }
        Frames(120);
        // Every tile after the start tile got one footprint, in order; with each tap on the beat,
        // all eight are scored Perfect and the track completes once without failing.
        Assert.Equal(Enumerable.Range(1, 8), footprints);
        Assert.Equal(8, scores.Count(score => score == ScoreType.Perfect));
        Assert.Equal(1, completed);
        Assert.Equal(0, failed);

        // The ready effect spawned under grab is tied to tile 2 and follows its parent's position
        // on the next frame.
        ReadyEffect effect = play.grab.transform.GetChild(0).GetComponent<ReadyEffect>();
        Assert.Same(play.Track.Tiles[2].gameObject, effect.objParent);
        effect.objParent.transform.position = new Vector3(5, 5, 0);
        Frames(1);
        Assert.Equal(new Vector3(5, 5, 0), effect.transform.position);
    }

    [Fact]
    public void FailsOnceWhenNobodyTaps()
    {
        TrackPlayController play = Begin(PracticeTrack.Build("DUDU"));
        int failed = 0;
        play.OnFail += () => failed++;
        // At 45 frames (0.75 s) the first tap is still allowed; by 165 frames the missed beat has
        // failed the track exactly once and the ball never left tile 0.
        Frames(45);
        Assert.Equal(0, failed);
        Frames(120);
        Assert.Equal(1, failed);
        Assert.Equal(0, play.FireAndIce.Tile.Index);
    }

    [Fact]
    public void CountInNotesSoundEachHalfCycleEarlyByTheCalibrationUntilPlayStarts()
    {
        // With a calibration of 0.15 s and no StartPlay, the two count-in notes land at 0.5 - 0.15
        // = 0.35 s and 1.0 - 0.15 = 0.85 s after TrackBeginTime, each allowed a frame's slack of
        // 1/59 s.
        CalibratePref.Calibrate = 0.15f;
        TrackPlayController play = Begin(PracticeTrack.Build("DUDU"), 0, false);
        float begin = play.Track.TrackBeginTime;
        Assert.True(play.Track.isBegan);
        Frames(70);
        AudioClip note = play.Track.StartAudio.Clip;
        var notes = play.TrackMusicPlayer.BackgroundAudioSource.played.Where(p => p.clip == note).Select(p => p.time - begin).ToList();
        Assert.Equal(2, notes.Count);
        Assert.InRange(notes[0], 0.35f, 0.35f + 1 / 59f);
        Assert.InRange(notes[1], 0.85f, 0.85f + 1 / 59f);

        // Once play has started, no further count-in note sounds over the next two seconds.
        play.StartPlay(0);
        Frames(120);
        Assert.Equal(2, play.TrackMusicPlayer.BackgroundAudioSource.played.Count(p => p.clip == note));
    }

    [Fact]
    public void CameraFollowsThePivotAndTakesEachTilesOffset()
    {
        TrackPlayController play = PracticeTrack.Build("DUDU");
        TileController[] prefabTiles = play.LevelInitializer.TrackPrefab.Tiles;
        // An infinite component leaves that axis of the camera offset as it was: tile 1's (1, 2,
        // inf) gives (1, 2, 0), and tile 3's (5, inf, 0) then gives (5, 2, 0).
        prefabTiles[1].CameraOffset.Offset = new Vector3(1, 2, float.PositiveInfinity);
        prefabTiles[3].CameraOffset.Offset = new Vector3(5, float.PositiveInfinity, 0);
        // Tile 3's offset eases in over half a second instead of jumping.
        prefabTiles[3].CameraOffset.Duration = 0.5f;
        GameObject camera = Camera(out CameraFollower follower);
        var mover = new GameObject("Camera Move").AddComponent<ManualCameraMoveController>();
        mover.CameraFollower = follower;
        mover.CameraLug = new GameObject("Lug").AddComponent<CameraLocalFollower>();
        mover.LugDistance = 2;

        // Seeks to tile 1 so that its offset applies straight away.
        Begin(play, 1);
        mover.ApplyMove(play);
        Assert.Equal(new Vector3(1, 2, 0), follower.Offset);
        Assert.Equal(new Vector3(2, 2, -8), camera.transform.position);

        foreach (char tap in "UD")
        {
            ToBeat(play);
            Assert.True(tap == 'D' ? play.FlipFireAndIceDown() : play.FlipFireAndIceUp());
        }
        // Right after reaching tile 3 the x offset has not moved yet; a second later the
        // half-second ease is done.
        Assert.Equal(1f, follower.Offset.x);
        Frames(60);
        Assert.Equal(new Vector3(5, 2, 0), follower.Offset);
        Assert.InRange(camera.transform.position.x, 7.9f, 8.01f);

        // Lug pushes the lug target out by LugDistance (2) and drops it back to 0 within 10
        // frames, while the local position is still on its way; that position settles near 0
        // later.
        mover.Lug(1);
        Assert.Equal(2f, mover.CameraLug.ToPosition.z);
        Frames(10);
        Assert.Equal(0f, mover.CameraLug.ToPosition.z);
        Assert.True(mover.CameraLug.transform.localPosition.z > 0);
        Frames(120);
        Assert.InRange(mover.CameraLug.transform.localPosition.z, 0, 0.01f);

        // Following a point over the game moves the camera into the asserted range near x = 20.8,
        // but its z stays at -8.
        follower.FollowCameraOverGame(new Vector3(20, 1, 0));
        Frames(120);
        Assert.InRange(camera.transform.position.x, 20.79f, 20.81f);
        Assert.Equal(-8f, camera.transform.position.z);
    }

    [Fact]
    public void ShowMapFitsTheWholeTrackAndShowsEveryTile()
    {
        TrackPlayController play = Begin(PracticeTrack.Build("DUDUDUDU"));
        Camera(out CameraFollower follower);
        follower.Init(play);
        var scaleDown = new GameObject("Scale Down").AddComponent<ScaleDown>();
        scaleDown.trackPlayController = play;
        scaleDown.cameraFollower = follower;
        // Tile 8, the last one, is still hidden before the map is shown.
        Assert.False(play.Track.Tiles[8].gameObject.activeSelf);

        // After ShowMap and 150 frames, every tile is active, the last tile's image is on the UI
        // sorting layer and marked done, the track is scaled down and the camera has moved along
        // x.
        scaleDown.ShowMap();
        Frames(150);
        Assert.All(play.Track.Tiles, tile => Assert.True(tile.gameObject.activeSelf));
        GameObject image = play.Track.Tiles[8].transform.Find("View/Image").gameObject;
        Assert.Equal("UI", image.GetComponent<SpriteRenderer>().sortingLayerName);
        Assert.True(image.GetComponent<TileLayerRegister>().isDoneGame);
        Assert.Equal(12.758f / 8, play.Track.transform.localScale.x, 4);
        Assert.InRange(follower.transform.position.x, 6.379f + 0.79f, 6.379f + 0.81f);
    }

    [Fact]
    public void AutomaticPlayPlaysTheWholeTrackItself()
    {
        TrackPlayController play = PracticeTrack.Build("DUUDDU");
        TileController combo = play.LevelInitializer.TrackPrefab.Tiles[2]; // followed by a release tile
        combo.PreSubbeat = 2;
        combo.PreSubbeatTransform = PracticeTrack.Child<PreSubbeatTransform>(combo.gameObject, "Combo");
        Camera(out play.cameraFollower);
        // With AutomaticPlay the controller taps by itself, including the combo taps on tile 2, so
        // the run must complete once within 400 frames, with no miss or fail and every tile after
        // the start stepped on.
        play.AutomaticPlay = true;
        int completed = 0, misses = 0, failed = 0;
        play.OnComplete += () => completed++;
        play.OnMissTap += count => misses++;
        play.OnFail += () => failed++;
        Begin(play);
        Assert.True(RunUntil(() => completed == 1, 400));
        Assert.Equal(0, misses + failed);
        Assert.All(play.Track.Tiles.Skip(1), tile => Assert.Equal(TileController.State.Footprint, tile.TileState));
    }

    [Fact]
    public void TapRules()
    {
        // An early tap is a miss and moves nothing; a press where a release is needed does not flip.
        TrackPlayController play = Begin(PracticeTrack.Build("DUDU"));
        var misses = new List<int>();
        play.OnMissTap += misses.Add;
        // Three frames in is well before the first beat: the press is refused, the ball stays put
        // and OnMissTap reports 1.
        Frames(3);
        Assert.False(play.FlipFireAndIceDown());
        Assert.Equal(new[] { 1 }, misses);
        ToBeat(play);
        Assert.True(play.FlipFireAndIceDown());
        ToBeat(play);
        // Tile 2 needs a release, so a press at its beat returns false and leaves the ball on tile
        // 1; the release then moves it on.
        Assert.False(play.FlipFireAndIceDown());
        Assert.Equal(1, play.FireAndIce.Tile.Index);
        Assert.True(play.FlipFireAndIceUp());
        Assert.Equal(2, play.FireAndIce.Tile.Index);

        // Holding the button flips on each beat through CheckJump.
        Engine.SetMouseButton(0, true);
        ToBeat(play);
        // With the button held, CheckJump flips onto tile 3, which needs a press.
        play.CheckJump();
        Assert.Equal(3, play.FireAndIce.Tile.Index);
    }

    [Fact]
    public void ComboAndExtraBeatTilesTakeATapEachBeforeTheBallMovesOn()
    {
        TrackPlayController play = PracticeTrack.Build("UDD");
        TileController[] prefabTiles = play.LevelInitializer.TrackPrefab.Tiles;
        // Tile 1 becomes a combo that needs two more taps and tile 2 gets two extra beats, both
        // set on the prefab before Begin spawns the track.
        prefabTiles[1].PreSubbeat = 2;
        prefabTiles[1].PreSubbeatTransform = PracticeTrack.Child<PreSubbeatTransform>(prefabTiles[1].gameObject, "Combo");
        prefabTiles[2].Subbeats.Add(new GameObject("Beat 1"));
        prefabTiles[2].Subbeats.Add(new GameObject("Beat 2"));
        Camera(out play.cameraFollower);
        Begin(play);
        ToBeat(play);
        Assert.True(play.FlipFireAndIceUp());
        TileController combo = play.FireAndIce.Tile;
        // The combo counter starts at PreSubbeat; two presses within the same beat use it up,
        // leave the ball on the combo tile and mark that tile stepped on.
        Assert.Equal(2, combo.PreSubbeatTransform.Subbeat);
        Assert.True(play.FlipFireAndIceDown());
        Assert.True(play.FlipFireAndIceDown());
        Assert.Same(combo, play.FireAndIce.Tile);
        Assert.Equal(TileController.State.Footprint, combo.TileState);
        ToBeat(play);
        Assert.True(play.FlipFireAndIceDown());
        TileController extra = play.FireAndIce.Tile;
        // Landing on tile 2 uses one of its two extra beats; the next press uses the other, again
        // without moving the ball, and only the press on the following beat reaches tile 3.
        Assert.Single(extra.Subbeats);
        Assert.True(play.FlipFireAndIceDown());
        Assert.Same(extra, play.FireAndIce.Tile);
        Assert.Empty(extra.Subbeats);
        ToBeat(play);
        Assert.True(play.FlipFireAndIceDown());
        Assert.Equal(3, play.FireAndIce.Tile.Index);
    }

    [Fact]
    public void APressBeforeASingleComboTapMovesTheCameraByAFiniteStep()
    {
        TrackPlayController play = PracticeTrack.Build("DD");
        TileController combo = play.LevelInitializer.TrackPrefab.Tiles[1];
        // A combo of a single tap: the press that lands on it must leave the camera's position and
        // rotation finite after 10 frames.
        combo.PreSubbeat = 1;
        combo.PreSubbeatTransform = PracticeTrack.Child<PreSubbeatTransform>(combo.gameObject, "Combo");
        Camera(out play.cameraFollower);
        Begin(play);
        ToBeat(play);
        Assert.True(play.FlipFireAndIceDown());
        Frames(10);
        Assert.True(float.IsFinite(play.cameraFollower.transform.position.z));
        Assert.True(float.IsFinite(play.cameraFollower.transform.eulerAngles.z));
    }

    [Fact]
    public void ImmortalLeadInWindsBackInsteadOfFailingUntilPlayStarts()
    {
        TrackPlayController play = PracticeTrack.Build("DUDU");
        // The lead-in is immortal for 2, play is never started and the count-in is forced
        // complete, so for 240 frames the balls wind back instead of failing and the beat product
        // stays between -180 and 186.
        play.LevelInitializer.TrackPrefab.ImmortalStart = 2;
        Begin(play, 0, false);
        play.FireAndIce.StartCountController.StartCountComplete = true;
        int failed = 0;
        play.OnFail += () => failed++;
        Frames(240);
        Assert.Equal(0, failed);
        Assert.InRange(FuncMath.laydau(play.FireAndIce.TorqueSpeed) * play.FireAndIce.RotateAngle, -180, 186);
        // Once play starts, the untapped track is no longer protected and fails once within a
        // second.
        play.StartPlay(0);
        Frames(60);
        Assert.Equal(1, failed);
    }

    [Fact]
    public void CurvedLinePointDrawsItsGizmoAndRedrawsItsParentLine()
    {
        var curve = new GameObject("Curve");
        LineRenderer line = curve.AddComponent<LineRenderer>();
        curve.AddComponent<CurvedLineRenderer>();
        var points = new[] { new Vector3(0, 0, 0), new Vector3(1, 1, 0), new Vector3(2, 0, 0) }.Select((p, i) =>
        {
            CurvedLinePoint point = PracticeTrack.Child<CurvedLinePoint>(curve, "Point " + i);
            point.transform.localPosition = p;
            return point;
        }).ToArray();
        // Drawing the middle point's gizmos records three of them and fills the parent line with
        // more than three positions, the last one on the final point.
        Engine.DrawGizmos(points[1].gameObject);
        Assert.Equal(3, Gizmos.drawn.Count);
        Assert.True(line.positionCount > 3);
        Assert.Equal(new Vector3(2, 0, 0), line.GetPosition(line.positionCount - 1));

        // Moving the last point is picked up on the next frame.
        points[2].transform.localPosition = new Vector3(4, 0, 0);
        Frames(1);
        Assert.Equal(new Vector3(4, 0, 0), line.GetPosition(line.positionCount - 1));
    }
}
