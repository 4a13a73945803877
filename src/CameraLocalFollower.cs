/*
 * Snaps the object's local position to ToPosition at Start, then eases it toward ToPosition each
 * frame at a frame-rate-scaled rate, so a changed ToPosition makes it glide to the new point.
 */
using UnityEngine;
 
public class CameraLocalFollower : MonoBehaviour {
    public float trackingSpeed = 2;
    public Vector3 ToPosition;

    void Start() {
        transform.localPosition = ToPosition;
    }

    void Update() {
        Vector3 TargetDestination = ToPosition;
        Vector3 offset = Vector3.Lerp(transform.localPosition, TargetDestination, trackingSpeed * 3*Time.deltaTime);
        transform.localPosition = offset;
    }
}
