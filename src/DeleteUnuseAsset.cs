/*
 * Frees disk space by deleting downloaded song bundles in ascending LastPlayTime order while their
 * recorded sizes in MB add up to more than the cache limit from CachePref. It deletes at most five
 * per call and keeps at least two downloaded songs.
 */
using System.Linq;
 
public static class DeleteUnuseAsset {
    public static void Delete() {
        float Cache = CachePref.cache;
        var songs = SongList.danceTree.Albums.Aggregate(new System.Collections.Generic.List<DanceTree.Song>(), (result, album) => {
            result.AddRange(album.Songs);
            return result;
        }).Where((song) => {
            return song.AssetSizePreference.value > 0;
        }).OrderBy((song) => {
            return song.LastPlayTime;
        }).Reverse().ToList();
        // The two reversals cancel, leaving ascending LastPlayTime order, so index 0 is the song
        // with the smallest value.
        songs.Reverse();
        float totalSizeMB = songs.Aggregate(0.0f, (result, value) => {
            result += value.AssetSizePreference.value;
            return result;
        });
        for (int i = 0; i < 5; i++) {
            if(totalSizeMB <= Cache || songs.Count <= 2) {
                break;
            }
            totalSizeMB -= songs[0].AssetSizePreference.value;
            FuncLevelBundle.Delete(DanceTree.AssetBundlePrefix + songs[0].AssetID);
            // Zeroing the recorded size marks the song as not downloaded, so the size filter above
            // drops it on later calls.
            songs[0].AssetSizePreference.value = 0;
            songs.RemoveAt(0);
        }
 
    }
}
