using System;

namespace Obverel.Domain.Models;

/// <summary>
/// A class that represents a JSON patch request that follows the RFC 6902 standard.
/// 
/// Fields like <paramref name="Op"/> and <paramref name="Path"/> are specifed by RFC 6902 and desrive the operation
/// and target path the patch request will perform. <paramref name="Value"/> is provided as <see cref="object"/> to ensure flexbility in the client caller.
/// </summary>
public class PatchRequest : PatchRequestValue
{
    /// <summary>
    /// The operation value that follow RFC 6902 standard.
    /// </summary>
    public PatchOperation Op { get; set; }
    /// <summary>
    /// Defaults to empty so an absent path is never null.
    /// </summary>
    public string Path { get; set; } = string.Empty;
}

/// <summary>
/// A class that contains only the value field from <see cref="PatchRequest"/>.
/// 
/// Since ASP.NET Core needs to be as generic as possible to allow for flexibility in the
/// request, this class became useful for helping to deserialize the underlying value object.
/// </summary>
public abstract class PatchRequestValue
{
    /// <summary>
    /// null! only silences nullable warnings; Value stays null until it is deserialized or set.
    /// </summary>
    public object Value { get; set; } = null!;

    /// <summary>
    /// Each typed view caches its first result here, so a later change to Value is not seen by a
    /// view that has already been read.
    /// </summary>
    private string? _stringValue;
    private int? _intValue;
    private bool? _boolValue;
    private DateTime? _dateValue;
    private DateTimeOffset? _dateTimeOffsetValue;
    private double? _doubleValue;

    /// <summary>
    /// Provides the string representation of the value object. This could have potentionally be the exact value however
    /// if in the client caller some JSON libraries may not escape the JSON strings propertly. Therefore this all string
    /// values are assumed to be strings and serialized to their proper type.
    /// </summary>
    public string? StringValue => _stringValue ??= Value as string ?? Value?.ToString();
    /// <summary>
    /// Provides the int32 representation of the value object. If the value object cannot convert a value then 0 is returned.
    /// </summary>
    public int IntValue => _intValue ??= Value as int? ?? (int.TryParse(StringValue, out var intValue) ? intValue : 0);
    /// <summary>
    /// Provides the boolean representation of the value object. If the value object cannot convert a value then false is returned.
    /// </summary>
    public bool BoolValue => _boolValue ??= Value as bool? ?? (bool.TryParse(StringValue, out var boolValue) && boolValue);
    /// <summary>
    /// Provides the <see cref="DateTime"/> representation of the value object. If the value object cannot convert a value then <see cref="DateTime.MinValue"/> is returned.
    /// </summary>
    public DateTime DateValue => _dateValue ??= Value as DateTime? ?? (DateTime.TryParse(StringValue, out var dateValue) ? dateValue : DateTime.MinValue);
    /// <summary>
    /// As with the other typed views, a Value of another type falls back to parsing StringValue
    /// with the current culture. Unparsable text gives MinValue rather than an error.
    /// </summary>
    public DateTimeOffset DateTimeOffsetValue => _dateTimeOffsetValue ??= Value as DateTimeOffset? ?? (DateTimeOffset.TryParse(StringValue, out var dateTimeOffSetValue) ? dateTimeOffSetValue : DateTimeOffset.MinValue);
    /// <summary>
    /// Parsing uses the current culture, so "1.5" and "1,5" may read differently by locale. Failure
    /// gives 0.
    /// </summary>
    public double DoubleValue => _doubleValue ??= (Value as double?) ?? (double.TryParse(StringValue, out var doubleValue) ? doubleValue : 0);
}
