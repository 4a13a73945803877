using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One tile of a track. TouchDown tells whether landing here takes a press (else a release); combo
/// taps (PreSubbeat), extra beats (Subbeats) and heartbeat dots take a tap each while the ball stays.
/// </summary>
public class TileController : MonoBehaviour
{
    public enum TileType { Normal, Jump, Down, Up, EndTile }
    /// <summary>
    /// In the order a tile goes through them; a state never goes back.
    /// </summary>
    public enum State { Hidden, InitBegin, Begin, Prepair, Footprint }

    [Serializable]
    public class TileEvent
    {
        public UnityEvent OnFootPrint = new UnityEvent();
    }

    /// <summary>
    /// The camera offset this tile moves to when stepped on; an infinite component leaves that axis.
    /// </summary>
    [Serializable]
    public class TileCameraOffset
    {
        public Vector3 Offset = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        public float Duration = 1;
        public AnimationCurve MoveCurve;
    }

    [NonSerialized]
    public int Index;
    [NonSerialized]
    public TrackController Track;
    public bool TouchDown;
    public TileType SpriteType;
    [NonSerialized]
    public State TileState;
    public int PreSubbeat;
    public PreSubbeatTransform PreSubbeatTransform;
    [NonSerialized]
    public int presubbeatPressed;
    public List<GameObject> Subbeats = new List<GameObject>();
    public HeartBeatTransform HeartBeatTransform;
    [NonSerialized]
    public int HeartBeatJump;
    public TileCameraOffset CameraOffset = new TileCameraOffset();
    public TileEvent Event = new TileEvent();
    [NonSerialized]
    public float FootprintTime;

    public float HalfCycleDuration
    {
        get { return Track.CycleDuration / 2; }
    }

    /// <summary>
    /// The tile offset places further along the track, or null off either end.
    /// </summary>
    public TileController getTile(int offset)
    {
        int index = Index + offset;
        if (index < 0 || index >= Track.Tiles.Length)
        {
            return null;
        }
        return Track.Tiles[index];
    }

    /// <summary>
    /// Degrees the moving ball turns around this tile, in the spin's sense, from the side of the
    /// previous tile to the tile to; a tile with no previous one is left from the opposite side.
    /// </summary>
    public float TravelAngle(TileController to, float spin)
    {
        TileController from = getTile(-1);
        float toAngle = Direction(to);
        float fromAngle = from == null ? toAngle + 180 : Direction(from);
        float angle = Mathf.Repeat(spin * (toAngle - fromAngle), 360);
        return angle <= 0.01f ? 360 : angle;
    }

    float Direction(TileController to)
    {
        Vector3 delta = to.transform.position - transform.position;
        return Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Shows the combo marker; with consume, one pending combo tap is taken.
    /// </summary>
    public void ActivePreSubbeat(bool consume)
    {
        if (PreSubbeatTransform == null)
        {
            return;
        }
        PreSubbeatTransform.gameObject.SetActive(true);
        if (consume && PreSubbeatTransform.Subbeat > 0)
        {
            PreSubbeatTransform.Subbeat--;
        }
    }

    public void ActiveSubbeat()
    {
        if (Subbeats.Count > 0)
        {
            Subbeats[0].SetActive(false);
            Subbeats.RemoveAt(0);
        }
    }

    public void ActiveHeartBeat()
    {
        if (HeartBeatTransform != null && HeartBeatTransform.Dots.Count - 1 > HeartBeatJump)
        {
            HeartBeatJump++;
            HeartBeatTransform.Dots[HeartBeatJump].SetActive(true);
        }
    }

    /// <summary>
    /// A tile takes one footprint; later calls change nothing.
    /// </summary>
    public void TileFootPrint(bool missed = false)
    {
        if (TileState == State.Footprint)
        {
            return;
        }
        TileState = State.Footprint;
        Event.OnFootPrint.Invoke();
    }

    public void TileInitBegin(bool animated)
    {
        gameObject.SetActive(true);
        Advance(State.InitBegin);
    }

    public void TileBegin(bool animated)
    {
        gameObject.SetActive(true);
        Advance(State.Begin);
    }

    public void TilePrepair()
    {
        Advance(State.Prepair);
    }

    void Advance(State state)
    {
        if (TileState < state)
        {
            TileState = state;
        }
    }

    /// <summary>
    /// Puts the tap effect prefab at this tile, offset by x and y, under parent; a ReadyEffect on it
    /// follows this tile.
    /// </summary>
    public void CreateEffect(float x, float y, GameObject parent, GameObject prefab)
    {
        if (prefab == null)
        {
            return;
        }
        GameObject effect = Instantiate(prefab, parent != null ? parent.transform : null);
        effect.transform.position = transform.position + new Vector3(x, y, 0);
        ReadyEffect ready = effect.GetComponent<ReadyEffect>();
        if (ready != null)
        {
            ready.objParent = gameObject;
        }
    }
}
