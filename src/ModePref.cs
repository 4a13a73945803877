/// <summary>
/// Persists the chosen difficulty under key "mode" through a preference created on first access,
/// defaulting to Easy; DanceTree reads it when loading to pick ".e" or ".h" tracks.
/// </summary>
public static class ModePref
{
    public enum Mode { Easy, Hard }

    static GameIntegerPreference _modePreference;
    public static Mode mode
    {
        get { return (Mode)ModePreference.value; }
        set { ModePreference.value = (int)value; }
    }

    static GameIntegerPreference ModePreference
    {
        get
        {
            if (_modePreference == null)
            {
                _modePreference = new GameIntegerPreference("mode", (int)Mode.Easy);
            }
            return _modePreference;
        }
    }
}
