/*
 * Adds enum helpers for testing flags, parsing with a fallback value, and reading a value's
 * DescriptionAttribute text, falling back to the value's name.
 */
using System.ComponentModel;

namespace Obverel.Domain.Common.ExtensionMethods;

public static class EnumExtensionMethods
{
    public static bool HasEitherSpecificFlagOrAllInclusiveFlag<T>(this T  enumInstance,
                                                                  Enum    specificFlag,
                                                                  Enum    allInclusiveFlag) where T : struct
    {
        if(!typeof(T).IsEnum)
        {
            throw new ArgumentException("T must represent an enumerated type.");
        }

        // Boxing through Convert.ChangeType lets Enum.HasFlag run on a generic struct. HasFlag
        // throws if a flag is of a different enum type.
        var typedValue = (Enum)Convert.ChangeType(enumInstance, typeof(Enum));

        // With Read=1 and All=7, a value of 3 fails HasFlag(All) but passes HasFlag(Read), so the
        // result is true.
        return typedValue.HasFlag(allInclusiveFlag) ||
               typedValue.HasFlag(specificFlag);
    }

    public static TEnum TryParseOrDefault<TEnum>(this Enum enumInstance, string? valueToAttemptToParse, TEnum defaultEnumValueIfParseFails)
        where TEnum : struct, IConvertible
    {
        // Enum.TryParse is case-sensitive here. A null string fails and yields the fallback, but
        // numeric text parses even when no member has that number.
        return Enum.TryParse<TEnum>(valueToAttemptToParse, out var parsedValue) ? parsedValue : defaultEnumValueIfParseFails;
    }

    public static string? GetDescription(this Enum value)
    {
        var att    = value.GetType().GetField(value.ToString());
        var desc   = (DescriptionAttribute[])att.GetCustomAttributes(typeof(DescriptionAttribute), false);
        // Without a DescriptionAttribute the member name is returned.
        if (0 == desc.Length)
        {
            return value.ToString();
        }

        return desc[0].Description;
    }
}
