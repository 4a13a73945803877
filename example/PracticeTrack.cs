using UnityEngine;

/// <summary>
/// The engine's part for a track: scenes and prefabs are not written here, so the objects that a
/// practice track's prefab holds are made in code, joined as the game's scripts expect them.
/// </summary>
public static class PracticeTrack
{
    /// <summary>
    /// A straight track of taps.Length + 1 tiles, one unit apart: after the first tile, 'D' is a tile
    /// landed by a press and 'U' one landed by a release; the last tile ends the track.
    /// </summary>
    public static TrackPlayController Build(string taps, float cycleDuration = 1)
    {
        var trackObject = new GameObject("Practice Track");
        trackObject.SetActive(false);
        TrackController track = trackObject.AddComponent<TrackController>();
        track.CycleDuration = cycleDuration;
        track.StartAudio.Clip = Clip("count-in note", 0.2f);
        track.Tiles = new TileController[taps.Length + 1];
        for (int i = 0; i <= taps.Length; i++)
        {
            TileController tile = Child<TileController>(trackObject, "Tile " + i);
            tile.transform.localPosition = new Vector3(i, 0, 0);
            tile.TouchDown = i > 0 && taps[i - 1] == 'D';
            tile.SpriteType = i == taps.Length ? TileController.TileType.EndTile : tile.TouchDown ? TileController.TileType.Down : TileController.TileType.Up;
            GameObject image = Child<SpriteRenderer>(Child<Transform>(tile.gameObject, "View").gameObject, "Image").gameObject;
            image.AddComponent<TileLayerRegister>();
            track.Tiles[i] = tile;
        }

        var root = new GameObject("Practice Play Controller");
        TrackPlayController play = root.AddComponent<TrackPlayController>();
        play.LevelInitializer = Child<LevelInitializer>(root, "Level");
        play.LevelInitializer.TrackPrefab = track;

        FireAndIceController balls = Child<FireAndIceController>(root, "Fire And Ice");
        balls.ClapAudioSource = balls.gameObject.AddComponent<AudioSource>();
        balls.ClapSound = Clip("clap", 0.1f);
        balls.StartCountController = Child<StartCountController>(root, "Start Count");
        balls.PlayController = play;
        play.FireAndIce = balls;

        play.TrackMusicPlayer = Child<TrackMusicPlayer>(root, "Music");
        play.TrackMusicPlayer.BackgroundAudioSource = play.TrackMusicPlayer.gameObject.AddComponent<AudioSource>();
        play.TrackMusicPlayer.BackgroundAudioSource.clip = Clip("practice music", taps.Length * cycleDuration / 2 + 2);
        play.StartAudioPlayer = Child<TrackStartAudioPlayController>(root, "Count-in");
        play.StartAudioPlayer.main = play;
        play.AutomaticPlayController = Child<FireAndIceAutomaticPlay>(root, "Automatic Play");
        play.AutomaticPlayController.PlayController = play;
        return play;
    }

    public static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    /// <summary>
    /// A new child object of parent holding a component T (its Transform when T is Transform).
    /// </summary>
    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return typeof(T) == typeof(Transform) ? (T)(Component)child.transform : child.AddComponent<T>();
    }
}
