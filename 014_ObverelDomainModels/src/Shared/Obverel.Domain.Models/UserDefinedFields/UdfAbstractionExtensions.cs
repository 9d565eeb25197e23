/*
 * Extension helpers move user-defined field values between typed value lists and the flat column
 * values used for database operations. The Get methods take the single value with a given id from
 * a collection and read its typed value. They return null, or an empty string for text, when the
 * collection is null, has no match, or the match is another subtype. The Add methods append a
 * typed value only when an active definition with that id exists and the value counts as set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields;

public static class UdfAbstractionExtensions
{
    public static DateTime? GetDateValueForDatabaseOperation(this IEnumerable<UserDefinedFieldValue> udfs, int idOfDateField)
    {
        // SingleOrDefault throws InvalidOperationException if two values share the id. A match of
        // another subtype becomes null through the as cast.
        var udf = udfs?
            .SingleOrDefault(u => u.Id == idOfDateField) as DateUserDefinedFieldValue;

        // Keeps only the date part, with the time set to midnight.
        return udf?
            .Value?
            .Date;
    }

    public static void AddDateUdfToListIfEnabled(this List<UserDefinedFieldValue> formattedUdfs, DateTime? value, IEnumerable<UdfDefinition> activeUdfDefinitions, int udfId)
    {
        // A null value and DateTime.MinValue are both treated as unset and are skipped.
        if (activeUdfDefinitions.Any(u => u.Id == udfId) && value.HasValue && value != DateTime.MinValue)
        {
            formattedUdfs.Add(new DateUserDefinedFieldValue() { Id = udfId, Value = value.Value });
        }
    }
    
    public static string GetTextValueForDatabaseOperation(this IEnumerable<UserDefinedFieldValue> udfs, int id)
    {
        var udf = udfs?
            .SingleOrDefault(u => u.Id == id) as TextUserDefinedFieldValue;

        // A missing or mismatched value becomes an empty string rather than null.
        return udf == null ? string.Empty : udf.Value!;
    }
    
    public static void AddTextUdfToListIfEnabled(this List<UserDefinedFieldValue> formattedUdfs, string value, IEnumerable<UdfDefinition> activeUdfs, int udfId, Func<string, string> decoderFunc)
    {
        // Null or whitespace-only text is skipped before decoderFunc runs, so the decoder only
        // ever sees non-blank input.
        if (activeUdfs.Any(u => u.Id == udfId) && !string.IsNullOrWhiteSpace(value))
        {
            formattedUdfs.Add(new TextUserDefinedFieldValue() { Id = udfId, Value = decoderFunc.Invoke(value) });
        }
    }

    public static void AddListUdfToListIfEnabled(this List<UserDefinedFieldValue> formattedUdfs, int udfValue, IEnumerable<UdfDefinition> activeUdfs, int udfId)
    {
        // Zero counts as no selection. The first definition with the id is cast to
        // ListUdfDefinition, which throws InvalidCastException for any other type. The chosen
        // value must also be the Id of one of that definition's Options, so an option id the
        // definition does not offer is dropped.
        if (activeUdfs.Any(u => u.Id == udfId) && udfValue != 0 && ((ListUdfDefinition)activeUdfs.First(u => u.Id == udfId)).Options!.Any(o => o.Id == udfValue))
        {
            formattedUdfs.Add(new ListUserDefinedFieldValue() { Id = udfId, Value = udfValue });
        }
    }

    public static int? GetListValueForDatabaseOperation(this IEnumerable<UserDefinedFieldValue> udfs, int id)
    {
        var udf = udfs?
            .SingleOrDefault(u => u.Id == id) as ListUserDefinedFieldValue;

        var udfValue = udf?.Value;

        // Null when no list value with the id is found.
        return udfValue.HasValue ? udfValue : null;
    }
}
