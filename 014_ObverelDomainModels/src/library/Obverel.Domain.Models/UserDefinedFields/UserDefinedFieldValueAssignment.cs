/*
 * Typed user-defined field values keyed by the field Id: text, date, or list option id. The
 * abstract base can be serialized polymorphically.
 */
using System;
using System.Text.Json.Serialization;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields;

[JsonDerivedType(typeof(TextUserDefinedFieldValue))]
[JsonDerivedType(typeof(DateUserDefinedFieldValue))]
[JsonDerivedType(typeof(ListUserDefinedFieldValue))]
public abstract class UserDefinedFieldValue
{
    public int Id { get; set; }
}

public class TextUserDefinedFieldValue : UserDefinedFieldValue
{
    public string? Value { get; set; }
}

public class DateUserDefinedFieldValue : UserDefinedFieldValue
{
    public DateTime? Value { get; set; }
}

public class ListUserDefinedFieldValue : UserDefinedFieldValue
{
    /// <summary>
    /// Holds the selected option's Id as a non-nullable int. The list helper treats 0 as no
    /// selection.
    /// </summary>
    public int Value { get; set; }
}
