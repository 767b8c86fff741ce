using System;
using System.Collections.Generic;

/// <summary>
/// Parses a configuration string into an enum value, ignoring case and surrounding spaces.
/// </summary>
public static class EnumExtensions
{
    public static T GetParsedEnumValue<T>(this string value) where T : struct
    {
        return (T)Enum.Parse(typeof(T), value.Trim(), true);
    }

    /// <summary>
    /// Every single flag of the enum that is set in the value; a zero member is never listed.
    /// </summary>
    public static IEnumerable<T> GetFlags<T>(this Enum value) where T : struct
    {
        foreach (Enum flag in Enum.GetValues(value.GetType()))
        {
            if (Convert.ToInt64(flag) != 0 && value.HasFlag(flag))
            {
                yield return (T)(object)flag;
            }
        }
    }

    /// <summary>
    /// The value with the given flags added to it.
    /// </summary>
    public static T SetFlags<T>(this T value, T flags) where T : struct
    {
        return (T)Enum.ToObject(typeof(T), Convert.ToInt64(value) | Convert.ToInt64(flags));
    }
}
