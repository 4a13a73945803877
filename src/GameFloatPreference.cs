using UnityEngine;

/// <summary>
/// A float kept in PlayerPrefs under key; value reads the saved number, or the default when none is
/// saved, and every set writes through.
/// </summary>
public class GameFloatPreference
{
    string key;
    float defaultValue;

    public GameFloatPreference(string key, float defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    public float value
    {
        get { return PlayerPrefs.GetFloat(key, defaultValue); }
        set { PlayerPrefs.SetFloat(key, value); }
    }
}
