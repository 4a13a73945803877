/// <summary>
/// Text helpers.
/// </summary>
public static class FuncStr
{
    /// <summary>
    /// Reads a whole number; text that is not one gives 0.
    /// </summary>
    public static long parseLong(string text)
    {
        long result;
        return long.TryParse(text, out result) ? result : 0;
    }
}
