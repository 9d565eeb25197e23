namespace Obverel.Services.Email.Common.ExtensionMethods;

public static class IntExtensions
{
    /// <summary>
    /// Whether the value lies between <paramref name="start"/> and <paramref name="end"/>, both included.
    /// </summary>
    public static bool IsBetweenInclusive(this int value, int start, int end)
    {
        // Gives false whenever start is greater than end; for example, 3 with (1, 3) is true and 4
        // is false.
        return value >= start && value <= end;
    }
}
