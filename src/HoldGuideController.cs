using UnityEngine;

/// <summary>
/// The tutorial's hint that shows where to tap.
/// </summary>
public class HoldGuideController : MonoBehaviour
{
    public void ShowTap()
    {
        gameObject.SetActive(true);
    }
}
