/// <summary>
/// Number helpers.
/// </summary>
public static class FuncMath
{
    /// <summary>
    /// The sign of a number: -1 below zero, else 1.
    /// </summary>
    public static float laydau(float value)
    {
        return value < 0 ? -1 : 1;
    }
}
