/*
 * Keeps one MainGameController alive across scene loads: the first instance survives through
 * DontDestroyOnLoad, and any later duplicate destroys its own GameObject.
 */
using UnityEngine;

public class MainGameController : MonoBehaviour
{
    private void Awake()
    {
        if (i == null)
        {
            i = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public static UnityEngine.UI.Image BackgroundImage;
    public static MainGameController i;

    // Use this for initialization
    void Start ()
    {
            
    } 
}
