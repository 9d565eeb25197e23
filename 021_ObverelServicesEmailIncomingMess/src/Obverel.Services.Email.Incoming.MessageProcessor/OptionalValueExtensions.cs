namespace Obverel.Services.Email.Incoming.MessageProcessor;

/// <summary>
/// Reads optional values for the CloneWith methods and the token mapper: the value, or the default / current one.
/// </summary>
public static class OptionalValueExtensions
{
    /// <summary>
    /// Absent yields default(TType), such as null or zero.
    /// </summary>
    public static TType Or<TType>(this Optional<TType> optional) => optional.HasValue ? optional.Value : default;

    /// <summary>
    /// Absent returns current itself; present appends its items after current's.
    /// </summary>
    public static IEnumerable<TItem> ConcatOr<TItem>(this Optional<IEnumerable<TItem>> additional, IEnumerable<TItem> current) =>
        additional.HasValue ? current.Concat(additional.Value) : current;
}
