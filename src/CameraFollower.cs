/*
 * Moves the camera each frame toward the tile held by the target's FireAndIce plus Offset, or
 * toward a fixed point once FollowCameraOverGame has been called. Init must run first to set the
 * target and snap the camera there, and the camera's own z is always kept.
 */
using UnityEngine;
 
public class CameraFollower : MonoBehaviour {
    [System.NonSerialized]
    public TrackPlayController target;
    public float trackingSpeed = 2;
    public Vector3 Offset;
    public bool isUsedNewTarget= false;
    public Vector3 newTargetPosition;
 
    void Start() {
 
    }
 
    public void Init(TrackPlayController target) {
        this.target = target;

        Vector3 TargetDestination = target.FireAndIce.Tile.transform.position + Offset;
        transform.position = new Vector3(TargetDestination.x, TargetDestination.y, transform.position.z);
    }
 
    void Update() {

        if (target != null) {
            Vector3 TargetDestination = target.FireAndIce.Tile.transform.position + Offset;
            if(isUsedNewTarget == true)
            {
                // Once switched, Offset no longer applies and the camera heads for the stored
                // point shifted 0.8 units along x.
                TargetDestination = newTargetPosition+ Vector3.right*0.8f;
            }
            // The lerp factor is trackingSpeed*3*deltaTime, so at the default 2 and 60 fps it
            // closes about a tenth of the remaining gap per frame; the destination z is passed in
            // but discarded below.
            Vector3 offset = Vector3.Lerp(transform.position, new Vector3(TargetDestination.x, TargetDestination.y, TargetDestination.z), trackingSpeed * 3*Time.deltaTime);
            transform.position = new Vector3(offset.x, offset.y, transform.position.z);
        }
    }
     
    public void FollowCameraOverGame(Vector3 newTargetPosition)
    {
        isUsedNewTarget = true;
        this.newTargetPosition = newTargetPosition;
    }
}
