using UnityEngine;

/// <summary>
/// Plays by itself once started: when the moving ball reaches the next tile it presses or releases
/// through the play controller, taking any pending combo and extra-beat taps first.
/// </summary>
public class FireAndIceAutomaticPlay : MonoBehaviour
{
    public TrackPlayController PlayController;
    private bool playing;

    public void StartPlay()
    {
        playing = true;
    }

    void Update()
    {
        FireAndIceController balls = PlayController.FireAndIce;
        if (!playing || !balls.Flipable || FuncMath.laydau(balls.TorqueSpeed) * balls.RotateAngle < 0)
        {
            return;
        }
        TileController from = balls.Tile;
        TileController next = from.getTile(1);
        while (next != null && balls.Tile == from && (next.TouchDown || HasPendingTaps(from) ? PlayController.FlipFireAndIceDown() : PlayController.FlipFireAndIceUp()))
        {
        }
    }

    /// <summary>Combo taps, extra beats or heartbeat dots that still take a press on this tile.</summary>
    static bool HasPendingTaps(TileController tile)
    {
        return tile.PreSubbeat > 0 && tile.PreSubbeatTransform != null && tile.PreSubbeatTransform.Subbeat > 0 || tile.Subbeats.Count > 0
            || tile.HeartBeatTransform != null && tile.HeartBeatTransform.Dots.Count - 1 > tile.HeartBeatJump;
    }
}
