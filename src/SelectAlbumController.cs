using UnityEngine;

/// <summary>
/// The album list. OnAwaked runs once in Start, then is cleared; Show brings the albums in.
/// </summary>
public class SelectAlbumController : MonoBehaviour
{
    public static SelectAlbumController i;
    public static System.Action OnAwaked = () => { };
    public GameObject Albums;

    private void Awake()
    {
        i = this;
    }

    private void Start()
    {
        OnAwaked();
        OnAwaked = () => { };
    }

    public void Show()
    {
        Albums.SetActive(true);
    }
}
