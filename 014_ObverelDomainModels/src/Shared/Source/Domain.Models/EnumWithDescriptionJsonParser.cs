/*
 * A System.Text.Json converter that reads an enum from either its member name or its Description
 * attribute text. When writing, it uses the Description text if one exists and otherwise the
 * member name. Reading tries a case-insensitive name parse first, then scans the fields for a
 * matching description, and throws JsonException for a non-string token or when nothing matches.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Obverel.Domain.Models;

public class EnumWithDescriptionJsonParser<TEnum> : JsonConverter<TEnum> where TEnum : struct, Enum
{
    #region Overrides

    public override TEnum Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.String)
        {
            throw new JsonException($"Expected string value for enum {typeof(TEnum).Name}");
        }

        var value = reader.GetString();

        // Enum.TryParse also accepts numeric strings, so "2" succeeds even when no member has that
        // value.
        if (Enum.TryParse(value, true, out TEnum result))
        {
            return result;
        }

        foreach (var field in typeof(TEnum).GetFields())
        {
            if (field.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() is DescriptionAttribute attribute)
            {
                if (attribute.Description.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    return (TEnum)field.GetValue(null)!;
                }
            }
        }

        throw new JsonException($"Unable to convert \"{value}\" to enum {typeof(TEnum).Name}");
    }

    public override void Write(Utf8JsonWriter writer, TEnum value, JsonSerializerOptions options)
    {
        // A combined or undefined value has no field of that name, so GetField returns null and
        // the ToString text is written.
        var attribute = typeof(TEnum).GetField(value.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;
        writer.WriteStringValue(attribute?.Description ?? value.ToString());
    }

    #endregion
}
