using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gameplay scene: what the scene switch tells it (playingInfo), the assets loaded from bundles
/// (ResourcesObject, released by FuncLevelBundle.UnloadAsset), its count-in and its spectrum.
/// </summary>
public class GameplayController : MonoBehaviour
{
    public class PlayingInfo
    {
        public bool Trial;
    }

    public static PlayingInfo playingInfo = new PlayingInfo();
    public static List<Object> ResourcesObject = new List<Object>();
    public StartCountController StartCount;
    public SpectrumLiveController SpectrumLive;
}
