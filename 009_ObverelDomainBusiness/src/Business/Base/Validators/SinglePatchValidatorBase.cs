/*
 * Validates a single patch request (operation, path and value) against the public properties of an
 * entity type by using FluentValidation. The constructor first registers fixed checks on the
 * operation and the path. It then registers a custom rule that walks the path one segment at a
 * time through the properties, found by reflection. The walk goes into nested objects and into
 * generic enumerables, where the segment after the collection must be an integer index. When the
 * last segment names an enum or a basic property, the value must convert to that type, unless the
 * operation is Remove. Subclasses supply exact-match allowed and forbidden paths, plus rules for
 * each operation, which only run when that operation is requested.
 */
using System.Reflection;
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Base.Validators;

public abstract class SinglePatchValidatorBase<TEntity>: AbstractValidator<PatchRequest> where
    TEntity : class
{
    /// <summary>
    /// Scalar types: a value aimed at one of these is checked by parsing, and a collection of one
    /// of these ends the path walk.
    /// </summary>
    private readonly Type[] _basicTypes = [
        typeof(int),
        typeof(string),
        typeof(long),
        typeof(double),
        typeof(bool),
        typeof(TimeSpan),
        typeof(DateTime)
    ];

    protected SinglePatchValidatorBase()
    {
        RuleFor(x => x.Op)
            .IsInEnum()
            .WithMessage("Operation is invalid.");

        // Stop cascade means the first failure ends the chain, so StartsWith never runs on an
        // empty path. Fewer than 6 slashes allows "/a/b/c/d/e" (5) but rejects "/a/b/c/d/e/f" (6).
        RuleFor(x => x.Path)
            .Cascade(CascadeMode.Stop)
            .NotEmpty()
            .WithMessage("Path is required.")
            .MaximumLength(50)
            .Must(path => path.StartsWith("/"))
            .WithMessage("Path must start with a forward slash.")
            .Must(path => path.Count(c => c == '/') < 6)
            .WithMessage("Path must contain less than 6 tokens.");

        Validate();
    }

    /// <summary>
    /// The condition is checked at validation time, so any path equal to the match, ignoring case,
    /// gets this failure.
    /// </summary>
    protected void RuleForPathIsAlwaysInvalid(string match, string? message = null)
    {
        When(x => x.Path.Equals(match, StringComparison.OrdinalIgnoreCase), () =>
        {
            RuleFor(x => x.Path)
                .Must(_ => false)
                .WithMessage(message ?? "Path is invalid.");
        });

    }

    /// <summary>
    /// Lets a subclass attach rules to Value that apply only when the path equals the match,
    /// ignoring case.
    /// </summary>
    protected void WhenPathRuleForValue(string match, Action<IRuleBuilderInitial<PatchRequest, object>> expression)
    {
        When(x => x.Path.Equals(match, StringComparison.OrdinalIgnoreCase), () =>
        {
            expression(RuleFor(x => x.Value));
        });
    }

    private void Validate()
    {
        // Reflection runs once, here, and the root properties are captured by the rule below.
        var properties = typeof(TEntity).GetProperties();

        RuleFor(x => x.Path)
            .Custom((request, path, validationContext) =>
            {
                ValidatePath(properties, request, path, validationContext);
            });

        When(p => p.Op == PatchOperation.Replace,
            ValidatePropertyReplace);

        When(p => p.Op == PatchOperation.Add,
            ValidatePropertyAdd);

        When(p => p.Op == PatchOperation.Remove,
            ValidatePropertyRemove);
    }

    /// <summary>
    /// Example: for "/items/3/name", where Items is a List&lt;Item&gt;, "items" matches an
    /// enumerable, "3" parses as an index, Item is not basic and "name" remains, so Item's
    /// properties are searched. "name" is then the last segment, so the value type check applies.
    /// </summary>
    private void ValidatePath(PropertyInfo[] properties, PatchRequest request, string path, ValidationContext<PatchRequest> validationContext)
    {
        if (path is null)
        {
            return;
        }
        // Exact, case-sensitive list lookup that bypasses the property walk entirely.
        if (AdditionalValidPaths.Contains(path))
        {
            return;
        }

        if (AdditionalInValidPaths.Contains(path))
        {
            validationContext.AddFailure("Path is invalid.");
            return;
        }

        // Trim drops the outer slashes, so "/" becomes one empty segment, which matches no
        // property.
        var pathQueue = new Queue<string>(path.Trim('/').Split('/'));

        while (true)
        {
            if (pathQueue.Any() == false)
            {
                validationContext.AddFailure("Path is invalid.");
                return;
            }

            var pathPart = pathQueue.Dequeue();

            var matchingProperty = GetMatchingProperty(properties, pathPart);

            if (matchingProperty == null)
            {
                validationContext.AddFailure("Path does not point to a valid property.");
                return;
            }

            if (pathQueue.Any() == false)
            {
                // Remove carries no meaningful value, and complex or collection targets accept any
                // value here.
                if (IsSimpleType(matchingProperty)
                    && request.Op != PatchOperation.Remove
                    && IsMatchingType(matchingProperty.PropertyType, request.Value) == false)
                {
                    validationContext.AddFailure("Value", "Value type does not match property type.");
                }

                return;
            }

            if (IsEnumerable(matchingProperty))
            {
                // Only the format of the index is checked, not whether it is within the
                // collection's bounds.
                if (int.TryParse(pathQueue.Dequeue(), out int _) == false)
                {
                    validationContext.AddFailure("Path contains non numeric id reference.");
                    return;
                }

                // The first generic argument is taken as the element type, for example Item for
                // List<Item>.
                var value = matchingProperty.PropertyType.GetGenericArguments()[0];

                // Ends the walk when the path stops at an index or the element is basic, and does
                // so without a value check.
                if (pathQueue.Any() == false
                    || _basicTypes.Contains(value))
                {
                    return;
                }

                properties = value.GetProperties();
                continue;
            }

            // A scalar cannot have sub-properties, so further segments are rejected.
            if (IsSimpleType(matchingProperty))
            {
                validationContext.AddFailure("Path does not point to a valid property.");
                return;
            }

            properties = matchingProperty.PropertyType.GetProperties();
        }


        // The first property whose name matches, ignoring case.
        PropertyInfo? GetMatchingProperty(PropertyInfo[] properties, string pathPart)
        {
            return properties.FirstOrDefault(p => p.Name.Equals(pathPart, StringComparison.OrdinalIgnoreCase));
        }

    }

    /// <summary>
    /// Nullable wrappers are stripped first, so int? counts as int.
    /// </summary>
    private bool IsSimpleType(PropertyInfo property)
    {
        return property.PropertyType.IsEnum
               || _basicTypes.Contains(ExtractNullable(property.PropertyType));
    }

    private static Type ExtractNullable(Type type)
    {
        return Nullable.GetUnderlyingType(type) ?? type;
    }

    /// <summary>
    /// A null value matches only string or Nullable&lt;T&gt;. Other values are tested by parsing
    /// their ToString output: "42" passes for int, 3.5 fails.
    /// </summary>
    private static bool IsMatchingType(Type property, object value)
    {
        if (value is null)
        {
            return property == typeof(string) || Nullable.GetUnderlyingType(property) != null;
        }
        var typeToFunc = new Dictionary<Type, Func<object, bool>>
        {
            { typeof(int), v => int.TryParse(v.ToString(), out int _) },
            { typeof(long), v => long.TryParse(v.ToString(), out long _) },
            { typeof(double), v => double.TryParse(v.ToString(), out double _) },
            { typeof(bool), v => bool.TryParse(v.ToString(), out bool _) },
            { typeof(TimeSpan), v => TimeSpan.TryParse(v.ToString(), out TimeSpan _) },
            { typeof(DateTime), v => DateTime.TryParse(v.ToString(), out DateTime _) },
            { typeof(string), _ => true }
        };

        if (property.IsEnum == false)
        {
            // Property types missing from the table, such as float, always fail.
            return typeToFunc.TryGetValue(ExtractNullable(property), out Func<object, bool>? func)
                   && func(value);
        }

        try
        {
            // Any Enum instance passes. Otherwise IsDefined matches a name or an underlying value,
            // and a value of the wrong numeric type throws ArgumentException, which gives false.
            return value is Enum || Enum.IsDefined(property, value);
        }
        catch (Exception e) when (e is InvalidOperationException or ArgumentException)
        {
            return false;
        }
    }

    private static bool IsEnumerable(PropertyInfo property)
    {
        // Covers IEnumerable<T> itself and any generic type that implements it. String is not
        // generic, so it stays a scalar.
        return property.PropertyType.IsGenericType
               && (property.PropertyType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                   || property.PropertyType.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)));
    }

    /// <summary>
    /// These hooks are registered inside When blocks during base construction, before any subclass
    /// constructor body runs.
    /// </summary>
    protected abstract void ValidatePropertyReplace();

    protected abstract void ValidatePropertyAdd();

    protected abstract void ValidatePropertyRemove();

    /// <summary>
    /// Paths listed here pass without the property walk. Paths in the next list fail the same way.
    /// </summary>
    protected abstract IList<string> AdditionalValidPaths { get; }
    
    protected abstract IList<string> AdditionalInValidPaths { get; }
}
