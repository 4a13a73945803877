using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Root of a track: its tiles in play order, the seek tile play starts from, how many tiles are shown
/// ahead of the ball, the time of a full turn and the count-in note. Init numbers the tiles, times
/// each footprint and reveals the first tiles.
/// </summary>
public class TrackController : MonoBehaviour
{
    /// <summary>
    /// The count-in note, played by TrackStartAudioPlayController on each half cycle.
    /// </summary>
    [Serializable]
    public class TrackStartAudio
    {
        public AudioClip Clip;

        public void PlayNote(MonoBehaviour host, AudioSource source, float delay)
        {
            host.StartCoroutine(FuncGO.delayCoroutine(() => { source.PlayOneShot(Clip); }, delay));
        }
    }

    public TileController[] Tiles;
    public int Seek;
    public int BeginTile = 3;
    public int InitTile = 2;
    public int ImmortalStart;
    /// <summary>
    /// Seconds the moving ball takes for a full turn; a straight step is half of it.
    /// </summary>
    public float CycleDuration = 1;
    public bool Clockwise;
    public TrackStartAudio StartAudio = new TrackStartAudio();
    public AudioClip FirstTileAudio;

    [NonSerialized]
    public bool Initialized;
    public Action OnInitialized = () => { };
    [NonSerialized]
    public float TrackBeginTime, TrackStartTime;
    [NonSerialized]
    public bool isBegan, isStarted;

    /// <summary>
    /// Footprint times count from the first tile, each step taking the angle the ball turns around
    /// its pivot. Tiles up to BeginTile past the seek tile are shown, the next InitTile start to
    /// appear, the rest stay hidden until the ball comes near.
    /// </summary>
    public void Init(int seek)
    {
        Seek = seek;
        float time = 0;
        for (int i = 0; i < Tiles.Length; i++)
        {
            TileController tile = Tiles[i];
            tile.Index = i;
            tile.Track = this;
            if (tile.PreSubbeatTransform != null)
            {
                tile.PreSubbeatTransform.Subbeat = tile.PreSubbeat;
            }
        }
        for (int i = 0; i < Tiles.Length; i++)
        {
            if (i > 0)
            {
                time += Tiles[i - 1].TravelAngle(Tiles[i], Clockwise ? -1 : 1) / 360f * CycleDuration;
            }
            Tiles[i].FootprintTime = time;
            if (i <= seek + BeginTile - 1)
            {
                Tiles[i].TileBegin(false);
            }
            else if (i <= seek + BeginTile + InitTile - 1)
            {
                Tiles[i].TileInitBegin(false);
            }
            else
            {
                Tiles[i].gameObject.SetActive(false);
            }
        }
        Initialized = true;
        OnInitialized();
    }
}
