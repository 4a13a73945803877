/*
 * Animates the camera offsets used by CameraFollower as the player steps on tiles, and pushes a
 * local child camera along z for a short effect. ApplyMove applies the offsets of tiles up to the
 * track's Seek at once, then subscribes the footprint event of every tile after the first to tween
 * Offset.x and Offset.y toward that tile's value. An infinite component in an offset means that
 * axis is left alone. Each axis runs one tween at a time; a new one replaces the old and starts
 * from the offset's current value.
 */
using UnityEngine;
 
public class ManualCameraMoveController : MonoBehaviour {
    public CameraFollower CameraFollower;
    public CameraLocalFollower CameraLug;
    public float LugDistance;
    public float LugDuration= 0.1f;
    private TweenAction TransformOffsetActionX, TransformOffsetActionY;
    private TweenAction LugAction;
    private TrackPlayController PlayController;
    
    void Start() {
    }

    /// <summary>
    /// Moves the lug target to Force*LugDistance on local z, and sets it back to zero when a tween
    /// of LugDuration*Force ends, e.g. Force 0.5 and LugDistance 2 give 1 unit for 0.05.
    /// CameraLocalFollower eases toward both points. The tween's step callback is empty, so it only
    /// serves as a timer.
    /// </summary>
    public void Lug(float Force) {
        if (LugAction != null) {
            Destroy(LugAction);
        }
        float Distance = Force * LugDistance;
        CameraLug.ToPosition = new Vector3(0, 0, Distance);
        LugAction = TweenAction.addTweenAction(gameObject, (float value) => {
            
        }, new Vector2(0, 1), LugDuration * Force);
        LugAction.onFinish += () => {
            CameraLug.ToPosition = Vector3.zero;
        };
    }
    
    private void UpdateOffset(Vector3 offset, float Duration, AnimationCurve curve = null) {
        if (!float.IsInfinity(offset.x)) {
            UpdateOffsetX(offset.x, Duration, curve);
        }
        if (!float.IsInfinity(offset.y)) {
            UpdateOffsetY(offset.y, Duration, curve);
        }
    }

    private void UpdateOffsetX(float offset, float Duration, AnimationCurve curve = null) {
        if (TransformOffsetActionX != null) {
            Destroy(TransformOffsetActionX);
        }
        // The start value is captured now, so the tween runs from wherever the offset is at this
        // moment, even partway through an earlier tween.
        float currentOffset = CameraFollower.Offset.x;
        TransformOffsetActionX = TweenAction.addTweenAction(gameObject, (float value) => {
            float NewOffset = Lerp(currentOffset, offset, value);
            if (!float.IsInfinity(NewOffset)) {
                CameraFollower.Offset.x = NewOffset;
            }
        }, new Vector2(0, 1), Duration, curve);
    }

    private void UpdateOffsetY(float offset, float Duration, AnimationCurve curve = null) {
        if (TransformOffsetActionY != null) {
            Destroy(TransformOffsetActionY);
        }
        float currentOffset = CameraFollower.Offset.y;
        TransformOffsetActionY = TweenAction.addTweenAction(gameObject, (float value) => {
            float NewOffset = Lerp(currentOffset, offset, value);
            if (!float.IsInfinity(NewOffset)) {
                CameraFollower.Offset.y = NewOffset;
            }
        }, new Vector2(0, 1), Duration, curve);
    }

    private Vector3 Lerp(Vector3 a, Vector3 b, float t) {
        return new Vector3(
            Lerp(a.x, b.x, t),
            Lerp(a.y, b.y, t),
            Lerp(a.z, b.z, t)
        );
    }
    
    /// <summary>
    /// An infinite end keeps the start, and an infinite start jumps to the end, e.g. Lerp(Infinity,
    /// 3, 0.2) is 3 and Lerp(1, Infinity, 0.2) is 1.
    /// </summary>
    private float Lerp(float a, float b, float t) {
        if (float.IsInfinity(a)) {
            return b;
        }
        if (float.IsInfinity(b)) {
            return a;
        }
        return Mathf.Lerp(a, b, t);
    }
   
    private bool isInfinity(Vector3 vector) {
        return float.IsInfinity(vector.x) || float.IsInfinity(vector.y) || float.IsInfinity(vector.z);
    }

    private void UpdateVectorOffset(Vector3 NewOffset) {
        if (!float.IsInfinity(NewOffset.x)) {
            CameraFollower.Offset.x = NewOffset.x;
        }
        if (!float.IsInfinity(NewOffset.y)) {
            CameraFollower.Offset.y = NewOffset.y;
        }
    }

    public void ApplyMove(TrackPlayController PlayController, bool Force = true) {
        this.PlayController = PlayController;
        // Tile 0's offset is applied now, and so are those of tiles up to Seek, in order, so the
        // last tile already passed sets each finite axis. E.g. with Seek 3, tiles 0 to 3 apply and
        // tile 3 wins.
        Vector3 NewOffset = PlayController.Track.Tiles[0].CameraOffset.Offset;
        UpdateVectorOffset(NewOffset);
        for (int i = 1; i < PlayController.Track.Tiles.Length; i++) {
            if(i <= PlayController.Track.Seek) {
                UpdateVectorOffset(PlayController.Track.Tiles[i].CameraOffset.Offset);
            }
            TileController Tile = PlayController.Track.Tiles[i];
            float Duration = Tile.CameraOffset.Duration;
            // A custom curve is used only when it has more than two keys; otherwise the tween gets
            // null.
            AnimationCurve curve = Tile.CameraOffset.MoveCurve != null && Tile.CameraOffset.MoveCurve.keys.Length > 2 ? Tile.CameraOffset.MoveCurve : null;
            // These locals are fresh on each pass of the loop, so each listener keeps its own
            // tile's values.
            Vector3 offset = Tile.CameraOffset.Offset;
            Tile.Event.OnFootPrint.AddListener(() => {
                UpdateOffset(offset, Duration, curve);
            });
        }
        
        // With Force false and a target already set, only the target is swapped and the camera
        // glides over; otherwise Init snaps the camera onto the new target's tile.
        if(CameraFollower.target != null && !Force) {
            CameraFollower.target = PlayController;
        }
        else {
            CameraFollower.Init(PlayController);
        }
    }
}
