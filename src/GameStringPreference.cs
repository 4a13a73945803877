using UnityEngine;

/// <summary>
/// A string kept in PlayerPrefs under key; value reads the saved text, or the default when none is
/// saved, and every set writes through.
/// </summary>
public class GameStringPreference
{
    string key;
    string defaultValue;

    public GameStringPreference(string key, string defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    public string value
    {
        get { return PlayerPrefs.GetString(key, defaultValue); }
        set { PlayerPrefs.SetString(key, value); }
    }
}
