using UnityEngine;

/// <summary>
/// Counts the landings of a play by how well they were timed.
/// </summary>
public class ScoreCountController : MonoBehaviour
{
    public enum ScoreType { Perfect, Great, Bad }
}
