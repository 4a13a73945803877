using System;
using UnityEngine;

/// <summary>
/// The count shown before play, placed at xNewCountPos; StartGame completes it, and only then can a
/// fall fail the level.
/// </summary>
public class StartCountController : MonoBehaviour
{
    [NonSerialized]
    public float xNewCountPos;
    [NonSerialized]
    public bool StartCountComplete;

    public void BeginGame()
    {
        StartCountComplete = false;
        gameObject.SetActive(true);
        transform.position = new Vector3(xNewCountPos, transform.position.y, transform.position.z);
    }

    public void StartGame(float offset)
    {
        StartCountComplete = true;
        DisableGo();
    }

    public void DisableGo()
    {
        gameObject.SetActive(false);
    }
}
