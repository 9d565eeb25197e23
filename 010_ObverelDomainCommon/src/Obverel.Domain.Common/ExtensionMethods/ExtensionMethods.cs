/*
 * Null-tolerant helpers for the domain layer: most treat a null string, sequence or dictionary as
 * empty or absent instead of throwing, and several build on EmptyEnumerableIfNull and
 * ForEachWithIndex. The expression helpers turn a predicate tree into SQL-like filter text by
 * walking it recursively. GenerateTextRepresentation picks a case for each node type,
 * BinaryOperatorText supplies the operator word, and ValueText formats any value evaluated from
 * constants or captured variables.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Obverel.Domain.Common.ExtensionMethods;

/// <summary>
/// General-purpose extension methods for strings, sequences, dictionaries, objects and expressions.
/// </summary>
public static class ExtensionMethods
{
    public static bool IsNullOrEmpty(this string text) => string.IsNullOrEmpty(text);

    /// <summary>
    /// A null source counts as empty; Any() starts enumerating, so a lazy sequence runs up to its
    /// first element here.
    /// </summary>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();

    /// <summary>
    /// Returns false for null text and, through EmptyEnumerableIfNull, for a null or empty regex
    /// set.
    /// </summary>
    public static bool DoesMatchAnyRegexInSet(this string text, IEnumerable<Regex> regexSet) =>
        text != null && regexSet.EmptyEnumerableIfNull().Any(regex => regex.IsMatch(text));

    public static IEnumerable<T> EmptyEnumerableIfNull<T>(this IEnumerable<T> source) => source ?? Enumerable.Empty<T>();

    /// <summary>Runs the action for each element with its index; does nothing for a null or empty sequence.</summary>
    public static void ForEachIfNonEmpty<T>(this IEnumerable<T> source, Action<T, int> action)
    {
        if (source != null)
        {
            source.ForEachWithIndex(action);
        }
    }

    /// <summary>Runs the action for each element with its index.</summary>
    public static void ForEachWithIndex<T>(this IEnumerable<T> source, Action<T, int> action)
    {
        var index = 0;
        // Iterates over a ToList snapshot, so the action may add to or remove from the underlying
        // collection without breaking the loop; indexes start at 0.
        foreach (var element in source.ToList())
        {
            action(element, index++);
        }
    }

    /// <summary>
    /// A null source gives an empty collection, and the ToList copy keeps later changes to the
    /// source from showing through.
    /// </summary>
    public static ReadOnlyCollection<T> ToReadOnlyCollection<T>(this IEnumerable<T> source) =>
        new ReadOnlyCollection<T>(source.EmptyEnumerableIfNull().ToList());

    /// <summary>The elements joined by the delimiter, or null for a null sequence.</summary>
    public static string DelimitedTextIfNonNull<T>(this IEnumerable<T> source, string delimiter = ",") =>
        source == null ? null : string.Join(delimiter, source);

    /// <summary>
    /// A null dictionary or null key yields defaultValue; the key is checked before TryGetValue
    /// because the standard dictionaries throw on a null key.
    /// </summary>
    public static TValue ValueForKeyOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default) =>
        dictionary != null && key != null && dictionary.TryGetValue(key, out var value) ? value : defaultValue;

    public static TValue ValueForKeyOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default) =>
        dictionary != null && key != null && dictionary.TryGetValue(key, out var value) ? value : defaultValue;

    /// <summary>The value, or <see cref="DBNull.Value"/> for null (for database parameters).</summary>
    public static object ValueOrDBNull<T>(this T value) => value == null ? DBNull.Value : value;

    /// <summary>
    /// Example: ("abcdef", 4) gives "abcd"; null text, or text no longer than the maximum, comes
    /// back unchanged.
    /// </summary>
    public static string TruncateIfLengthGreaterThanMaximum(this string text, int maximumLength) =>
        text != null && text.Length > maximumLength ? text.Substring(0, maximumLength) : text;

    /// <summary>Splits the text into consecutive pieces of at most <paramref name="chunkSize"/> characters.</summary>
    public static IEnumerable<string> SplitStringIntoSizedChunks(this string text, int chunkSize)
    {
        // This is an iterator, so the check runs only when enumeration starts, not when the method
        // is called.
        if (chunkSize <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(chunkSize));
        }

        // Null text is read as empty and yields nothing; "abcdefg" with size 3 yields "abc",
        // "def", "g", the last chunk taking the Math.Min remainder.
        for (var start = 0; start < (text ?? string.Empty).Length; start += chunkSize)
        {
            yield return text.Substring(start, Math.Min(chunkSize, text.Length - start));
        }
    }

    public static bool ContainsRegardlessOfCasing(this string text, string value) =>
        text != null && value != null && text.Contains(value, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Two null strings count as equal; a null and a non-null string do not.
    /// </summary>
    public static bool AreEqualRegardlessOfCasing(this string text, string other) =>
        string.Equals(text, other, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Null entries in prefixes are skipped rather than passed to StartsWith.
    /// </summary>
    public static bool DoesStartWithAtLeastOnePrefix(this string text, StringComparison comparison, params string[] prefixes) =>
        text != null && prefixes.Any(prefix => prefix != null && text.StartsWith(prefix, comparison));

    public static string ReplaceTextUsingRegEx(this string text, Regex pattern, string replacement) =>
        text == null ? null : pattern.Replace(text, replacement);

    /// <summary>Replaces the value of every readable and writable property of type <typeparamref name="TProperty"/>.</summary>
    public static void ModifyAllPropertiesInObjectOfType<TObject, TProperty>(this TObject instance, Func<TProperty, TProperty> modifier)
    {
        if (instance == null)
        {
            return;
        }

        // Only public instance properties whose declared type is exactly TProperty qualify, so one
        // typed as a subclass or interface does not; indexers are left out because GetValue would
        // need index arguments.
        foreach (var property in instance.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                     .Where(p => p.PropertyType == typeof(TProperty) && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
        {
            property.SetValue(instance, modifier((TProperty)property.GetValue(instance)));
        }
    }

    /// <summary>
    /// A readable filter text of a predicate, e.g. <c>(ClassID &gt; 0)</c>: members of the lambda's parameter by name,
    /// captured values by their value.
    /// </summary>
    public static string GenerateTextRepresentation(this Expression expression)
    {
        // Case order matters: MemberExpression and MethodCallExpression each match two cases, and
        // the first match wins, so members of the parameter print as names before the fallback
        // evaluates everything else. Example: x => x.ClassID > 0 && x.Name == s, with captured s =
        // "it's", gives ((ClassID > 0) AND (Name = 'it''s')).
        switch (expression)
        {
            case null:
                return string.Empty;
            case LambdaExpression lambda:
                return lambda.Body.GenerateTextRepresentation();
            case BinaryExpression binary:
                return $"({binary.Left.GenerateTextRepresentation()} {BinaryOperatorText(binary.NodeType)} {binary.Right.GenerateTextRepresentation()})";
            case UnaryExpression { NodeType: ExpressionType.Not } not:
                return $"NOT {not.Operand.GenerateTextRepresentation()}";
            // Casts are dropped, so a lifted comparison such as a nullable int against 5 prints
            // only the operand.
            case UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } convert:
                return convert.Operand.GenerateTextRepresentation();
            // Only the last member name is printed, so x.Owner.Name becomes Name.
            case MemberExpression member when IsParameterMember(member):
                return member.Member.Name;
            case ParameterExpression parameter:
                return parameter.Name;
            // A static call that takes a parameter member is printed, so
            // string.IsNullOrEmpty(x.Name) becomes String.IsNullOrEmpty(Name); any other call
            // falls through and is evaluated.
            case MethodCallExpression call when call.Object == null && call.Arguments.Any(a => a is MemberExpression m && IsParameterMember(m)):
                return $"{call.Method.DeclaringType?.Name}.{call.Method.Name}({string.Join(", ", call.Arguments.Select(a => a.GenerateTextRepresentation()))})";
            case ConstantExpression or MemberExpression or MethodCallExpression or NewArrayExpression:
                // Wraps the node in a parameterless lambda, compiles it and runs it, so captured
                // variables appear as their current value.
                return ValueText(Expression.Lambda(expression).Compile().DynamicInvoke());
            default:
                return expression.ToString();
        }
    }

    private static bool IsParameterMember(MemberExpression member) =>
        member.Expression is ParameterExpression || (member.Expression is MemberExpression inner && IsParameterMember(inner));

    /// <summary>
    /// DateTime is matched before IFormattable, which it implements, so it is quoted in the
    /// yyyy-MM-ddTHH:mm:ss form. Other formattable values such as 3.5m print unquoted in invariant
    /// culture, and single quotes inside strings are doubled.
    /// </summary>
    private static string ValueText(object value) => value switch
    {
        null => "NULL",
        string text => $"'{text.Replace("'", "''")}'",
        bool flag => flag ? "1" : "0",
        DateTime date => $"'{date.ToString("s", CultureInfo.InvariantCulture)}'",
        IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
        _ => $"'{value}'"
    };

    /// <summary>
    /// Node types not listed fall back to their enum name, so Modulo prints as Modulo.
    /// </summary>
    private static string BinaryOperatorText(ExpressionType nodeType) => nodeType switch
    {
        ExpressionType.Equal => "=",
        ExpressionType.NotEqual => "<>",
        ExpressionType.GreaterThan => ">",
        ExpressionType.GreaterThanOrEqual => ">=",
        ExpressionType.LessThan => "<",
        ExpressionType.LessThanOrEqual => "<=",
        ExpressionType.AndAlso or ExpressionType.And => "AND",
        ExpressionType.OrElse or ExpressionType.Or => "OR",
        ExpressionType.Add => "+",
        ExpressionType.Subtract => "-",
        ExpressionType.Multiply => "*",
        ExpressionType.Divide => "/",
        _ => nodeType.ToString()
    };
}
