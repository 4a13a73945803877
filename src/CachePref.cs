/// <summary>
/// Size limit of the downloaded song bundles, in MB, kept in preferences.
/// </summary>
public static class CachePref
{
    static GameFloatPreference CachePreference = new GameFloatPreference("cache", 100);

    public static float cache
    {
        get { return CachePreference.value; }
        set { CachePreference.value = value; }
    }
}
