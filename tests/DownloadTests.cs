/*
 * Drives song track loading through its sources: a track in Resources, a bundle fetched over HTTP
 * from the local Server and saved under DataPath as song.<id>, and that saved file on later loads.
 * Load follows any downloader the song registers and blocks on each live request so frames and
 * network never overlap. Test bundles are a header line followed by asset names, paired with
 * objects registered through RegisterBundleAsset. The remaining tests cover eviction by last play
 * time and the failure paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 4, 5 and 6: song tracks from Resources, cloud bundles downloaded from a server of the test's
/// own on 127.0.0.1, saved, reused and evicted.
/// </summary>
public class DownloadTests : EngineTest
{
    /// <summary>Serves Files by path; a path under /stall/ never answers; any other path is 404.
    /// Counts requests.</summary>
    sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public int Requests;

        public Server()
        {
            // Port 0 lets the system pick a free port; the probe is stopped so HttpListener can
            // bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(Serve, null);
        }

        void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            // The next accept is armed before this request is handled, so requests can be served
            // concurrently. After Close, EndGetContext throws and the loop ends.
            try { context = listener.EndGetContext(result); listener.BeginGetContext(Serve, null); }
            catch (Exception) { return; }
            Interlocked.Increment(ref Requests);
            // A /stall/ request is counted but never answered, so the client waits until the
            // downloader gives up.
            if (context.Request.Url.AbsolutePath.StartsWith("/stall/")) return;
            byte[] body;
            Files.TryGetValue(context.Request.Url.AbsolutePath, out body);
            // Unknown paths get an empty 404, which the WWW stub reports as "404 Not Found".
            if (body == null) context.Response.StatusCode = 404;
            context.Response.Close(body ?? new byte[0], false);
        }

        public void Dispose() { listener.Close(); }
    }

    readonly Server server = new Server();

    public override void Dispose()
    {
        server.Dispose();
        base.Dispose();
    }

    static TrackController Track(string name)
    {
        return new GameObject(name).AddComponent<TrackController>();
    }

    static byte[] Bundle(params string[] names)
    {
        return Encoding.UTF8.GetBytes("AssetBundle\n" + string.Join("\n", names) + "\n");
    }

    /// <summary>Runs LoadTrack to onDone, checking that a download starts at once only for a song
    /// without a saved bundle. Frames run far faster than real time and the downloader takes 7 s of
    /// them without progress for a stall, so no frame runs while a request is in flight.</summary>
    static (bool ok, string error) Load(DanceTree.Song song, List<float> progress = null)
    {
        // This is read before loading, since a finished download makes the bundle available.
        bool downloads = !song.isAssetAvailable();
        (bool ok, string error)? result = null;
        WWW request = null;
        song.LoadTrack(p => progress?.Add(p), (ok, error) => result = (ok, error));
        Assert.Equal(downloads, LevelBundleDownloadController.GetProcessingDownloadSong(song) != null);
        LevelBundleDownloadController downloader = null;
        Assert.True(RunUntil(() =>
        {
            // A download that a saved bundle's failure starts later is caught before its Start too.
            if (downloader == null && (downloader = LevelBundleDownloadController.GetProcessingDownloadSong(song)) != null)
                downloader.onDownloading += www => request = www;
            // This blocks for up to 10 s on the captured request, then lets the loop stop only
            // once onDone has reported.
            return SpinWait.SpinUntil(() => request == null || request.isDone, 10000) && result.HasValue;
        }));
        Assert.Null(LevelBundleDownloadController.GetProcessingDownloadSong(song));
        return result.Value;
    }

    [Fact]
    public void BuiltinTrackLoadsFromResourcesWithProgressThenDone()
    {
        // The resource is registered as the song id plus .e, the name the load resolves.
        TrackController track = Track("unity.e");
        Engine.RegisterResource("unity.e", track.gameObject);
        DanceTree.Song song = SongList.GetSong("unity");
        var progress = new List<float>();
        bool done = false;
        int seenAtDone = -1;
        song.LoadTrack(p => progress.Add(p), (ok, error) => { done = ok; seenAtDone = progress.Count; });
        Assert.True(RunUntil(() => seenAtDone >= 0));

        Assert.True(done);
        Assert.Same(track, song.GetTrack());
        // onDone sees every progress report. The last is exactly 1, and earlier ones include a
        // value strictly between 0 and 1, none reaching 1.
        Assert.Equal(progress.Count, seenAtDone);
        Assert.Equal(1f, progress[progress.Count - 1]);
        Assert.Contains(progress.GetRange(0, progress.Count - 1), p => p > 0 && p < 1);
        Assert.DoesNotContain(progress.GetRange(0, progress.Count - 1), p => p == 1);
    }

    [Fact]
    public void CloudTrackIsDownloadedSavedRecordedAndThenReusedFromTheSavedBundle()
    {
        TrackController track = Track("surge.e");
        Engine.RegisterBundleAsset("surge.e", track.gameObject);
        // The base has no trailing slash yet the path is /cdn/Android/song.surge, so a separator
        // is inserted; bases ending in a slash below get no doubled slash.
        server.Files["/cdn/Android/song.surge"] = Bundle("surge.e", "surge.h");
        SongList.danceTree.CloudFile = new[] { server.Url + "cdn" };
        DanceTree.Song song = SongList.GetSong("surge");
        var progress = new List<float>();

        Assert.Equal((true, ""), Load(song, progress));
        Assert.Same(track, song.GetTrack());
        Assert.Equal(1f, progress[progress.Count - 1]);
        Assert.Equal(Bundle("surge.e", "surge.h"), File.ReadAllBytes(Path.Combine(DataPath, "song.surge")));
        Assert.True(song.AssetSizePreference.value > 0);
        Assert.True(song.LastPlayTime > 0);
        Assert.Equal(1, server.Requests);

        // With the loaded objects emptied, the second load must open the saved file, and the
        // request count stays 1.
        FuncLevelBundle.UnloadAsset();
        Assert.Empty(GameplayController.ResourcesObject);
        Assert.Equal((true, ""), Load(song));
        Assert.Same(track, song.GetTrack());
        Assert.Equal(1, server.Requests);
    }

    [Fact]
    public void DeleteUnuseAssetEvictsLeastRecentlyPlayedAtMostFiveAndKeepsTheTwoNewest()
    {
        CachePref.cache = 1;
        string[] ids = { "amber", "echo", "surge", "kombat", "smash", "realms", "moveon", "hopup" };
        int[] lastPlay = { 6, 2, 8, 1, 4, 7, 3, 5 };
        for (int i = 0; i < ids.Length; i++)
        {
            DanceTree.Song song = SongList.GetSong(ids[i]);
            File.WriteAllBytes(Path.Combine(DataPath, "song." + ids[i]), Bundle());
            song.AssetSizePreference.value = 3;
            song.LastPlayTime = lastPlay[i];
        }

        // The five least recently played go, files and sizes alike: kombat 1, echo 2, moveon 3,
        // smash 4 and hopup 5. That leaves amber 6, realms 7 and surge 8.
        DeleteUnuseAsset.Delete();
        Assert.Equal(new[] { "amber", "surge", "realms" }, Array.FindAll(ids, id => SongList.GetSong(id).isAssetAvailable()));
        Assert.Equal(new[] { "amber", "surge", "realms" }, Array.FindAll(ids, id => SongList.GetSong(id).AssetSizePreference.value > 0));

        // A second run evicts only amber, keeping the two newest, surge 8 and realms 7.
        DeleteUnuseAsset.Delete();
        Assert.Equal(new[] { "surge", "realms" }, Array.FindAll(ids, id => SongList.GetSong(id).isAssetAvailable()));
    }

    [Fact]
    public void MirrorsFallThroughAndFailuresReachOnDone()
    {
        TrackController track = Track("echo.e");
        Engine.RegisterBundleAsset("echo.e", track.gameObject);
        Engine.RegisterBundleAsset("amber.e", Track("amber.e").gameObject);
        server.Files["/up/Android/song.echo"] = Bundle("echo.e");
        server.Files["/up/Android/song.amber"] = Bundle("amber.h");
        string missingFolder = new Uri(Path.Combine(DataPath, "nothing")).AbsoluteUri;

        // First mirror down, second up.
        SongList.danceTree.CloudFile = new[] { server.Url + "down/", server.Url + "up/" };
        Assert.Equal((true, ""), Load(SongList.GetSong("echo")));
        Assert.Same(track, SongList.GetSong("echo").GetTrack());
        Assert.Equal(2, server.Requests);

        // Every mirror down: the first mirror's error.
        SongList.danceTree.CloudFile = new[] { server.Url + "down/", missingFolder };
        // Both mirrors fail: the server returns 404 and the file address names a missing folder.
        // The first mirror's error is what onDone reports.
        Assert.Equal((false, "404 Not Found"), Load(SongList.GetSong("kombat")));

        // A bundle without the track (its bytes name only the hard one).
        SongList.danceTree.CloudFile = new[] { server.Url + "up/" };
        // The served bundle lists only amber.h, so the load fails and no size is recorded.
        Assert.False(Load(SongList.GetSong("amber")).ok);
        Assert.Equal(0, SongList.GetSong("amber").AssetSizePreference.value);

        // A saved bundle that doesn't open is downloaded again.
        Engine.RegisterBundleAsset("moveon.e", Track("moveon.e").gameObject);
        server.Files["/up/Android/song.moveon"] = Bundle("moveon.e");
        File.WriteAllText(Path.Combine(DataPath, "song.moveon"), "broken");
        Assert.Equal((true, ""), Load(SongList.GetSong("moveon")));
        Assert.Equal(Bundle("moveon.e"), File.ReadAllBytes(Path.Combine(DataPath, "song.moveon")));

        // A mirror that never answers times out, and onDone hears it once.
        SongList.danceTree.CloudFile = new[] { server.Url + "stall/" };
        var results = new List<(bool, string)>();
        // One frame starts the request, a single 8 s frame passes the stall limit, and two more
        // frames deliver exactly one onDone.
        SongList.GetSong("smash").LoadTrack(p => { }, (ok, error) => results.Add((ok, error)));
        Frames(1);
        Frames(1, 8f);
        Frames(2);
        Assert.Equal(new[] { (false, "Time out") }, results);
        Assert.Null(LevelBundleDownloadController.GetProcessingDownloadSong(SongList.GetSong("smash")));
    }
}
