/*
 * Pairs a value with a flag recording whether it was set, so an explicitly set null differs from
 * no value at all; both default and NoValue have HasValue false.
 */
using System;

namespace Obverel.Domain.Models;

public struct Optional<TType>
{
    public static readonly Optional<TType> NoValue = default;

    private readonly TType _value;

    public bool HasValue { get; }

    public Optional(TType value)
    {
        _value = value;
        HasValue = true;
    }

    /// <summary>
    /// Throws when HasValue is false, which means the implicit conversion to TType throws in the
    /// same case.
    /// </summary>
    public TType Value => HasValue ? _value : throw new ArgumentNullException();

    public static implicit operator Optional<TType>(TType value) => new Optional<TType>(value);
    public static implicit operator TType(Optional<TType> t) => t.Value;

    public override string ToString()
    {
        if (!HasValue)
        {
            return "No Value Set";
        }

        return Value is null ? "Null" : Value.ToString()!;
    }
}
