/*
 * Small list helpers for the UI scripts.
 */
using System.Collections.Generic;

public static class CommonTools
{
    /// <summary>
    /// The list's own entry equal to item, or the default when the list does not hold it.
    /// </summary>
    public static T GetFirstOrDefault<T>(T item, List<T> list)
    {
        var index = list.IndexOf(item);
        return index >= 0 ? list[index] : default;
    }
}
