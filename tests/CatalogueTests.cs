/*
 * Checks the preference wrappers and the song catalogue: the calibration offset's default, lower
 * clamp, three-decimal rounding and survival across a restart; the mode stored as an int; a
 * first-run unlock that SongList.Init does not repeat; and case-insensitive lookups whose progress
 * fresh song objects read back.
 */
using UnityEngine;
using Xunit;

public class CatalogueTests : EngineTest
{
    [Fact]
    public void CalibrateDefaultsClampsRoundsAndSurvivesARestart()
    {
        Assert.Equal(0.1f, CalibratePref.Calibrate);
        CalibratePref.Calibrate = -0.5f;
        Assert.Equal(0f, CalibratePref.Calibrate);
        CalibratePref.Calibrate = 0.12345f;
        // 0.12345 is kept as 0.123, just as -0.5 above became 0.
        Assert.Equal(0.123f, CalibratePref.Calibrate);

        Restart();
        Assert.Equal(0.123f, CalibratePref.Calibrate);
    }

    [Fact]
    public void ModeIsEasyUntilHardIsChosen()
    {
        Assert.Equal(ModePref.Mode.Easy, ModePref.mode);
        ModePref.mode = ModePref.Mode.Hard;
        Assert.Equal(ModePref.Mode.Hard, ModePref.mode);
        Assert.Equal(1, PlayerPrefs.GetInt("mode"));
    }

    [Fact]
    public void FirstRunUnlocksOnceAndNeverAgain()
    {
        DanceTree tree = SongList.danceTree;
        foreach (DanceTree.Album album in tree.Albums)
        {
            Assert.Equal(DanceTree.Album.AlbumStatus.Available, album.status);
        }
        Assert.Equal(DanceTree.Song.SongStatus.Available, tree.Albums[0].Songs[1].status);
        Assert.Equal(DanceTree.Song.SongStatus.Locked, tree.Albums[0].Songs[2].status);

        tree.Albums[1].status = DanceTree.Album.AlbumStatus.Locked;
        // Init keeps the album locked, so the first-run unlock is not redone.
        SongList.Init();
        Assert.Equal(DanceTree.Album.AlbumStatus.Locked, SongList.danceTree.Albums[1].status);
    }

    [Fact]
    public void LookupsIgnoreCaseAndSongProgressReadsBack()
    {
        Assert.Equal("Album2", SongList.GetAlbum("ALBUM2").AlbumAssetID);
        Assert.Null(SongList.GetAlbum("Album9"));
        Assert.Null(SongList.GetSong("nosuchsong"));

        DanceTree.Song song = SongList.GetSong("SURGE");
        Assert.Equal("surge", song.AssetID);
        song.HardRank = DanceTree.Song.SongRank.A;
        song.EasyScorePreference.value = 1234;
        SongList.Init();
        DanceTree.Song again = SongList.GetSong("surge");
        // Init builds new song objects; rank and score come back from storage, and the untouched
        // easy rank reads None.
        Assert.NotSame(song, again);
        Assert.Equal(DanceTree.Song.SongRank.A, again.HardRank);
        Assert.Equal(DanceTree.Song.SongRank.None, again.EasyRank);
        Assert.Equal(1234, again.EasyScorePreference.value);
    }
}
