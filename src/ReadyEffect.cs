/*
 * Each frame, while the flag is set, moves this object onto its parent's world position; with no
 * parent set it does nothing.
 */
using UnityEngine;

public class ReadyEffect : MonoBehaviour {
    public GameObject objParent;
    public SpriteRenderer spriteRenderer;
    public bool isUpdateFollowParent = true;
    void Start() {

    }   
    void Update() {
        if (objParent == null) return;
        if (isUpdateFollowParent) {
            transform.position = objParent.transform.position;
        }
    }
}
