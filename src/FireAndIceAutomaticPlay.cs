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
        while (next != null && balls.Tile == from && (next.TouchDown ? PlayController.FlipFireAndIceDown() : PlayController.FlipFireAndIceUp()))
        {
        }
    }
}
