using UnityEngine;

/// <summary>
/// An int kept in PlayerPrefs under key; value reads the saved number, or the default when none is
/// saved, and every set writes through.
/// </summary>
public class GameIntegerPreference
{
    string key;
    int defaultValue;

    public GameIntegerPreference(string key, int defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    public int value
    {
        get { return PlayerPrefs.GetInt(key, defaultValue); }
        set { PlayerPrefs.SetInt(key, value); }
    }
}
