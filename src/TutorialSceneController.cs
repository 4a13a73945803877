using UnityEngine;

/// <summary>
/// The tutorial scene: it pauses play to show the player where to tap.
/// </summary>
public class TutorialSceneController : MonoBehaviour
{
    public StartCountController startCountController;
    public HoldGuideController HoldGuide;

    public void Pause()
    {
        Time.timeScale = 0;
    }
}
