using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An empty host for coroutines and per-frame work: whatever listens to events.onUpdate runs on
/// every Update.
/// </summary>
public class BlankBehaviour : MonoBehaviour
{
    [System.Serializable]
    public class BlankEvents
    {
        public UnityEvent onUpdate = new UnityEvent();
    }

    public BlankEvents events = new BlankEvents();

    void Update()
    {
        events.onUpdate.Invoke();
    }
}
