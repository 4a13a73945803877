using UnityEngine;

/// <summary>
/// The setting screen.
/// </summary>
public class SettingController : MonoBehaviour
{
    public static Sprite GetBackgroundImage()
    {
        return Resources.Load<Sprite>("Setting.background");
    }
}
