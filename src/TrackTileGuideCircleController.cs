using UnityEngine;

/// <summary>
/// The guide circle drawn around the pivot tile.
/// </summary>
public class TrackTileGuideCircleController : MonoBehaviour
{
}
