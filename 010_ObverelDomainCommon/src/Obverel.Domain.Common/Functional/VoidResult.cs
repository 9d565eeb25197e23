namespace Obverel.Domain.Common.Functional;

/// <summary>
/// The result of a function that has no value to return (the "unit" value).
/// </summary>
public readonly struct VoidResult
{
}
