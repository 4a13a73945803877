using UnityEngine;
using DG.Tweening;

/// <summary>
/// The spectrum bars; they jump on each beat that the player hits.
/// </summary>
public class SpectrumView : MonoBehaviour
{
    public void SetSpectrumViaBeat()
    {
        transform.DOPunchScale(new Vector3(0, 0.3f, 0), 0.15f, 1, 0);
    }
}
