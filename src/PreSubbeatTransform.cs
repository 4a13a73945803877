using UnityEngine;

/// <summary>
/// The combo marker of a tile: Subbeat counts the combo taps still pending.
/// </summary>
public class PreSubbeatTransform : MonoBehaviour
{
    public int Subbeat;
}
