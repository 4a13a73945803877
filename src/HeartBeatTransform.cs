using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The heartbeat marker of a tile: one dot a beat, lit one by one as the taps come.
/// </summary>
public class HeartBeatTransform : MonoBehaviour
{
    public List<GameObject> Dots = new List<GameObject>();
}
