using UnityEngine;

/// <summary>
/// Marks a tile image; isDoneGame is set once the whole map is shown at the end.
/// </summary>
public class TileLayerRegister : MonoBehaviour
{
    public bool isDoneGame;
}
