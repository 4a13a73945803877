using UnityEngine;

/// <summary>
/// The song list of one album (AlbumID). OnAwaked runs once in Start, then is cleared.
/// </summary>
public class SelectSongController : MonoBehaviour
{
    public static SelectSongController i;
    public static System.Action OnAwaked = () => { };
    public static int AlbumID;
    public SelectAlbumCoverAllController CoverAll;

    private void Awake()
    {
        i = this;
    }

    private void Start()
    {
        OnAwaked();
        OnAwaked = () => { };
    }
}
