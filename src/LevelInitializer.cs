using System;
using UnityEngine;

/// <summary>
/// Makes the playable copy of the track prefab under this object.
/// </summary>
public class LevelInitializer : MonoBehaviour
{
    public TrackController TrackPrefab;
    [NonSerialized]
    public TrackController Track;

    public void Init()
    {
        Track = Instantiate(TrackPrefab, transform);
        Track.gameObject.SetActive(true);
    }
}
