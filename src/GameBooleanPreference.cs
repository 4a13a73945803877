using UnityEngine;

/// <summary>
/// A bool kept in PlayerPrefs under key as 1 or 0; value reads the default when none is saved, and
/// every set writes through.
/// </summary>
public class GameBooleanPreference
{
    string key;
    bool defaultValue;

    public GameBooleanPreference(string key, bool defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    public bool value
    {
        get { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1; }
        set { PlayerPrefs.SetInt(key, value ? 1 : 0); }
    }
}
