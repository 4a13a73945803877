using System;
using UnityEngine;
using UnityEngine.Events;
using static ScoreCountController;

/// <summary>
/// The two balls: one rests on the pivot Tile while the other turns around it at TorqueSpeed degrees a
/// second (the sign is the spin). RotateAngle is how far the moving ball is past the next tile, in
/// the spin's sense times the sign: negative while it is still on its way.
/// </summary>
public class FireAndIceController : MonoBehaviour
{
    [NonSerialized]
    public TileController Tile;
    [NonSerialized]
    public float TorqueSpeed;
    [NonSerialized]
    public float RotateAngle;
    [NonSerialized]
    public bool Flipable;
    public bool isClap = true;
    public AudioSource ClapAudioSource;
    public AudioClip ClapSound;
    public StartCountController StartCountController;
    public TrackPlayController PlayController;
    /// <summary>
    /// Timing windows, in degrees either side of the next tile.
    /// </summary>
    public float PerfectAngle = 15, GreatAngle = 30, BadAngle = 60;
    public UnityEvent onFinishTrack = new UnityEvent();

    private bool rotating;
    private TileController aimedFrom;

    public void Init()
    {
        TorqueSpeed = (Tile.Track.Clockwise ? -360f : 360f) / Tile.Track.CycleDuration;
        RotateAngle = 0;
        aimedFrom = null;
        rotating = false;
        Flipable = false;
        SetEnd(Tile, -1);
    }

    public void StartRotate()
    {
        rotating = true;
        Flipable = true;
    }

    void Update()
    {
        if (rotating)
        {
            RotateAngle += TorqueSpeed * Time.deltaTime;
        }
    }

    public bool Flip()
    {
        bool missed = false;
        return Flip(ref missed);
    }

    /// <summary>
    /// Lands the moving ball on the next tile when it is within BadAngle of it; the timing error stays
    /// in RotateAngle for the next step, and the landing is scored. missed is set on a Bad landing.
    /// Landing on the last tile finishes the track.
    /// </summary>
    public bool Flip(ref bool missed)
    {
        TileController next = Tile.getTile(1);
        if (!Flipable || next == null)
        {
            return false;
        }
        float late = FuncMath.laydau(TorqueSpeed) * RotateAngle;
        if (Mathf.Abs(late) > BadAngle)
        {
            return false;
        }
        ScoreType score = Mathf.Abs(late) <= PerfectAngle ? ScoreType.Perfect : Mathf.Abs(late) <= GreatAngle ? ScoreType.Great : ScoreType.Bad;
        missed = score == ScoreType.Bad;
        Tile = next;
        SetEnd(Tile, -1);
        PlayController.AddScore(score);
        if (Tile.getTile(1) == null)
        {
            Flipable = false;
            rotating = false;
            onFinishTrack.Invoke();
        }
        return true;
    }

    /// <summary>
    /// Aims the orbit around tile at the tile after it (or at Tiles[endIndex]): the angle still to
    /// turn is taken off RotateAngle. Aiming again from the same tile changes nothing.
    /// </summary>
    public void SetEnd(TileController tile, int endIndex)
    {
        if (tile == aimedFrom)
        {
            return;
        }
        aimedFrom = tile;
        TileController end = endIndex < 0 ? tile.getTile(1) : tile.Track.Tiles[endIndex];
        if (end == null)
        {
            return;
        }
        RotateAngle -= FuncMath.laydau(TorqueSpeed) * tile.TravelAngle(end, FuncMath.laydau(TorqueSpeed));
    }

    public void Clap()
    {
        if (isClap)
        {
            PlayClapSound();
        }
    }

    public void PlayClapSound()
    {
        if (ClapAudioSource != null && ClapSound != null)
        {
            ClapAudioSource.PlayOneShot(ClapSound);
        }
    }
}
