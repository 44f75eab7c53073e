/*
 * Parses a string into an enum value, ignoring case, and yields the default value when parsing
 * fails.
 */
namespace qualelia.MS.Server.Database.Utilities;

internal static class GenericValueConverter
{
    public static T ToEnum<T>(this string input) where T : struct
    {
        if (Enum.TryParse(input, true, out T output))
            return output;

        return default(T);
    }
}
