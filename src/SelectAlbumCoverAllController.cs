using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The full-screen cover shown while leaving a screen: it takes a background, then grows over the
/// screen.
/// </summary>
public class SelectAlbumCoverAllController : MonoBehaviour
{
    public Image Background;

    public void SetBackground(Sprite sprite)
    {
        Background.sprite = sprite;
    }

    public void AnimOut()
    {
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        transform.DOScale(1, 0.3f);
    }
}
