using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part for this code. It makes what the first scene holds
/// (MainGameController, ShowAds, ServiceControl), registers the Calibrate scene (the calibration
/// screen over a practice track that plays itself after a lead-in), opens it with
/// SceneSwitch.Calibrate and runs frames, printing each count-in note as it sounds. Each typed line is
/// a button of the screen: plus, minus, clap or back; lines are taken at most one a second, and the
/// end of input ends the run two seconds later.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string dataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "practice-calibration");
        Run(Console.In, Console.Out, dataPath, true);
    }

    public static void Run(TextReader input, TextWriter output, string dataPath, bool realTime)
    {
        Directory.CreateDirectory(dataPath);
        Engine.Reset(dataPath);
        Engine.OnLog = message => output.WriteLine("log: " + message);
        Engine.RegisterScene("Calibrate", BuildCalibrateScene);
        BuildStartScene();

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = input.ReadLine()) != null;)
            {
                lines.Add(line.Trim());
            }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        SceneSwitch.Calibrate();
        string scene = "";
        TrackPlayController shown = null;
        int notes = 0;
        float lastLine = 0, end = float.MaxValue;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        const float frame = 1f / 1000f; // short frames, so that a 5 ms change of the offset shows in the notes
        while (Time.unscaledTime < end)
        {
            Engine.RunFrames(1, frame);
            if (realTime && Time.unscaledTime > clock.Elapsed.TotalSeconds)
            {
                Thread.Sleep(1);
            }
            if (SceneManager.GetActiveScene().name != scene)
            {
                scene = SceneManager.GetActiveScene().name;
                output.WriteLine("scene: " + scene);
            }
            if (TrackPlayController.i != shown && TrackPlayController.i != null && TrackPlayController.i.Track != null)
            {
                shown = TrackPlayController.i;
                notes = 0;
                Watch(shown, output);
            }
            if (shown)
            {
                notes = PrintNotes(shown, notes, output);
            }
            if (Time.unscaledTime - lastLine >= 1 && lines.TryTake(out string command))
            {
                lastLine = Time.unscaledTime;
                Press(command, output);
            }
            if (lines.IsCompleted && end == float.MaxValue)
            {
                end = Time.unscaledTime + 2;
            }
        }
    }

    static void Watch(TrackPlayController play, TextWriter output)
    {
        output.WriteLine("practice track played again");
        foreach (TileController tile in play.Track.Tiles)
        {
            tile.Event.OnFootPrint.AddListener(() => output.WriteLine("footprint: tile " + tile.Index + " at " + Time.time.ToString("F2") + " s"));
        }
        play.OnComplete += () => output.WriteLine("practice track complete");
        play.OnFail += () => output.WriteLine("practice track failed");
    }

    /// <summary>Prints each count-in note that the music's AudioSource played since the last call, with
    /// its time from the track's begin; returns how many sounds it has played.</summary>
    static int PrintNotes(TrackPlayController play, int printed, TextWriter output)
    {
        List<AudioSource.Played> played = play.TrackMusicPlayer.BackgroundAudioSource.played;
        foreach (AudioSource.Played note in played.Skip(printed).Where(p => p.clip == play.Track.StartAudio.Clip))
        {
            output.WriteLine("count-in note: " + (note.time - play.Track.TrackBeginTime).ToString("F3") + " s after the track began");
        }
        return played.Count;
    }

    static void Press(string command, TextWriter output)
    {
        NatruallyCalibrateHandEdit edit = UnityEngine.Object.FindObjectOfType<NatruallyCalibrateHandEdit>();
        switch (command)
        {
            case "plus":
                edit.AddDown();
                edit.AddUp();
                break;
            case "minus":
                edit.MinusDown();
                edit.MinusUp();
                break;
            case "clap":
                NaturallyCalibrateController.i.TapClap();
                output.WriteLine("clap");
                return;
            case "back":
                NaturallyCalibrateController.i.BackButton();
                return;
            default:
                output.WriteLine("buttons: plus, minus, clap, back");
                return;
        }
        output.WriteLine("offset: " + CalibratePref.Calibrate + " (shown " + edit.text.text + ")");
    }

    static void BuildStartScene()
    {
        new GameObject("Main Game").AddComponent<MainGameController>();
        new GameObject("Ads").AddComponent<ShowAds>();
        var services = new GameObject("Services");
        services.SetActive(false);
        services.AddComponent<UnityEngine.Video.VideoPlayer>();
        ServiceControl control = services.AddComponent<ServiceControl>();
        control.input = new AdsInfor(0, "", "", "");
        control.tv = PracticeTrack.Child<Transform>(services, "TV").gameObject;
        control.obcrossinstall = PracticeTrack.Child<Transform>(services, "Cross Install").gameObject;
        control.txtShowName = PracticeTrack.Child<Text>(services, "Name");
        services.SetActive(true);
    }

    /// <summary>
    /// What the Calibrate scene holds: the practice track (a count-in note, music, a clap, playing
    /// itself), the screen and its offset editor.
    /// </summary>
    public static void BuildCalibrateScene()
    {
        TrackPlayController practice = PracticeTrack.Build("DUDUDDUU");
        practice.LevelInitializer.TrackPrefab.ImmortalStart = 4; // a lead-in: the count-in sounds until its last footprint
        practice.AutomaticPlay = true;
        var screen = new GameObject("Calibrate Screen");
        screen.SetActive(false);
        NaturallyCalibrateController calibrate = screen.AddComponent<NaturallyCalibrateController>();
        calibrate.PlayControllerPrefab = practice;
        calibrate.CoverAll = PracticeTrack.Child<SelectAlbumCoverAllController>(screen, "Cover All");
        calibrate.CoverAll.Background = calibrate.CoverAll.gameObject.AddComponent<Image>();
        NatruallyCalibrateHandEdit edit = PracticeTrack.Child<NatruallyCalibrateHandEdit>(screen, "Offset");
        edit.text = edit.gameObject.AddComponent<Text>();
        screen.SetActive(true);
    }
}
