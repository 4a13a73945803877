using UnityEngine;

/// <summary>
/// Holds no logic; it only serves as a component marker.
/// </summary>
public class WEcrossinstall : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
