/*
 * Validates one patch operation against the fixed set of PatchDefinition entries chosen by the
 * generic request type, and converts its value to the definition's type along the way. Three
 * independent rules run for each operation: the path must be present and match a definition, the
 * operation must be allowed for that path, and for Replace and Add the value must fit the
 * definition. Definitions are looked up from the normalized path, with an exact non-indexed match
 * preferred over an indexed one. ValuePresenceIsValid writes a typed value back into
 * operation.Value, so a request that passes validation carries a converted value rather than raw
 * JSON.
 */
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using FluentValidation;
using Obverel.Domain.Models.Patch;

namespace Obverel.Domain.Business.Patch.Validators
{
   using Models;
   using Models.Issue;
   using Models.Issue.Update;

   /// <summary>
   /// T only selects which definition list is loaded, and PatchIssueRequest is the only type
   /// handled, so constructing this validator for any other T throws NotSupportedException.
   /// </summary>
   public class PatchOperationsValidator<T> : AbstractValidator<PatchRequest> where T : class, IPatch
   {
      /// <summary>
      /// Loaded once in the constructor and shared by all three rules, so every check on an
      /// operation sees the same definitions.
      /// </summary>
      private readonly IReadOnlyList<PatchDefinition> _definitions;

      public PatchOperationsValidator()
      {
         _definitions = GetPatchDefinitionsForRequestType<T>();

         // Cascade Stop only applies inside this chain, so an empty path reports "Path is
         // required." and skips IsValidPath; the two rules below still run.
         RuleFor(op => op.Path)
             .Cascade(CascadeMode.Stop)
             .NotEmpty()
                           .WithMessage("Path is required.")
             .Must(IsValidPath)
                           .WithMessage("{PropertyValue} is not valid path.");

         // IsAllowedOperationForPath returns false when no definition matches, so an unknown path
         // also produces this message alongside the invalid path message.
         RuleFor(op => op)
            .Cascade(CascadeMode.Stop)
            .Must(IsAllowedOperationForPath)
            .WithMessage(op => $"Operation '{op.Op}' is not allowed for path '{op.Path}'.");

         // This rule runs even when the earlier rules failed; ValuePresenceIsValid repeats the
         // definition lookup and fails by itself if none is found.
         RuleFor(op => op)
            .Cascade(CascadeMode.Stop)
            .Must(ValuePresenceIsValid)
            .WithMessage(op => $"The value supplied is not valid for operation '{op.Op}' on path '{op.Path}'.");
      }

      /// <summary>
      /// Matching is by exact type equality, so a type derived from PatchIssueRequest falls through
      /// to the exception.
      /// </summary>
      private static IReadOnlyList<PatchDefinition> GetPatchDefinitionsForRequestType<TRequest>() where TRequest : class, IPatch
      {
         if (typeof(TRequest) == typeof(PatchIssueRequest))
         {
            return PatchIssueRequest.Definitions;
         }

         throw new NotSupportedException($"No definitions found for type {typeof(TRequest)}");
      }

      /// <summary>
      /// A path that is null or normalizes to an empty string is rejected; otherwise it is valid
      /// when at least one definition accepts it, either exactly or as an indexed path.
      /// </summary>
      private bool IsValidPath(string? path)
      {
         var normalizedPath = PatchHelpers.NormalizePath(path);

         if (string.IsNullOrEmpty(normalizedPath)) return false;

         return _definitions.Any(d =>
         {
            // A null Index marks a definition that addresses a single fixed path rather than a
            // collection element.
            if (d.Index == null)
            {
               // Non‐indexed pattern: must exactly match BasePath
               return string.Equals(normalizedPath, d.BasePath, StringComparison.OrdinalIgnoreCase);
            }
            else
            {
               // Indexed pattern: match BasePath + "/{someIndex}"
               return PatchHelpers.TryMatchIndexedPath(normalizedPath, d, out _);
            }
         });
      }

      /// <summary>
      /// For a single operation, checks that the operation.Path matches a known definition
      /// and that operation.Op is in that definition’s AllowedOperations.
      /// </summary>
      private bool IsAllowedOperationForPath(PatchRequest op)
      {
         // The path is normalized the same way as in IsValidPath, so both rules agree on which
         // definition a path belongs to.
         var normalizedPath = PatchHelpers.NormalizePath(op.Path);

         PatchDefinition? definition = FindDefinition(normalizedPath, _definitions);

         if (definition == null) return false;

         // A definition with null AllowedOperations is treated as allowing no operation at all.
         return definition.AllowedOperations?.Contains(op.Op) ?? false;
      }

      /// <summary>
      /// Only Replace and Add are checked; every other operation returns true here without looking
      /// at Value. On success operation.Value may have been replaced by a converted object of the
      /// definition's type.
      /// </summary>
      private bool ValuePresenceIsValid(PatchRequest operation)
      {
         if (operation.Op == PatchOperation.Replace || operation.Op == PatchOperation.Add)
         {
            var definition = FindDefinition(PatchHelpers.NormalizePath(operation.Path), _definitions);

            if (definition == null) return false;

            // Handle the case where Value is null
            if (operation.Value == null)
            {
               // A null value needs both AllowEmpty and a type that can hold null: with AllowEmpty
               // set, an int target fails while int? or string passes.
               if (!definition.AllowEmpty) return false;

               if (definition.ValueType.IsValueType && Nullable.GetUnderlyingType(definition.ValueType) == null)
               {
                  return false; // Non-nullable value type cannot be null
               }

               return true;
            }

            // Handle JsonElement conversion
            if (operation.Value is JsonElement element)
            {
               // A JSON number for a numeric target is parsed from its raw text as decimal first
               // to keep precision, then as double for values beyond decimal range. For example
               // "1e30" fails decimal parsing, parses as double, and is then rejected for an int
               // target because the range check cannot convert it to decimal.
               if (element.ValueKind == JsonValueKind.Number && IsNumericType(definition.ValueType))
               {
                  var raw = element.GetRawText();

                  // Determine target numeric type (unwrap nullable if needed)
                  var targetType = Nullable.GetUnderlyingType(definition.ValueType) ?? definition.ValueType;

                  if (decimal.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal decVal))
                  {
                     // The range is checked before conversion, so 300 for a byte target returns
                     // false here instead of reaching Convert.ChangeType.
                     if (!IsValueInRange(decVal, definition.ValueType)) return false;

                     // Convert decimal to appropriate numeric type
                     try
                     {
                        // A fractional number is not rejected for an integer target at this step;
                        // the conversion determines the stored value.
                        operation.Value = Convert.ChangeType(decVal, targetType, CultureInfo.InvariantCulture);
                     }
                     catch
                     {
                        try
                        {
                           // If the numeric conversion throws, the JSON element itself is
                           // deserialized to the definition's type as a second attempt.
                           operation.Value = JsonSerializer.Deserialize(element, definition.ValueType);
                        }
                        catch { return false; }
                     }
                  }
                  else if (double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleVal))
                  {
                     if (!IsValueInRange(doubleVal, definition.ValueType)) return false;
                     try
                     {
                        operation.Value = Convert.ChangeType(doubleVal, targetType, CultureInfo.InvariantCulture);
                     }
                     catch
                     {
                        try
                        {
                           operation.Value = JsonSerializer.Deserialize(element, definition.ValueType);
                        }
                        catch { return false; }
                     }
                  }
                  else return false;
               }
               else if (element.ValueKind == JsonValueKind.String)
               {
                  // JSON strings are accepted for numeric, Guid, date, bool and enum targets, so
                  // "42" can patch an int field.
                  var str = element.GetString();
                  // Nullable targets are unwrapped so that, for example, a Guid? definition parses
                  // with Guid.TryParse.
                  var targetType = Nullable.GetUnderlyingType(definition.ValueType) ?? definition.ValueType;

                  // For numeric types, try to parse the string as a number
                  if (IsNumericType(definition.ValueType))
                  {
                     if (decimal.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal decVal))
                     {
                        if (!IsValueInRange(decVal, definition.ValueType)) return false;
                        try
                        {
                           operation.Value = Convert.ChangeType(decVal, targetType, CultureInfo.InvariantCulture);
                        }
                        catch { return false; }
                     }
                     else if (double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleVal))
                     {
                        if (!IsValueInRange(doubleVal, definition.ValueType)) return false;
                        try
                        {
                           operation.Value = Convert.ChangeType(doubleVal, targetType, CultureInfo.InvariantCulture);
                        }
                        catch { return false; }
                     }
                     else return false;
                  }

                  // For non-numeric types (Guid, DateTime, etc.), parse appropriately
                  else if (targetType == typeof(Guid))
                  {
                     if (Guid.TryParse(str, out Guid g))
                     {
                        operation.Value = g;
                     }
                     else return false;
                  }
                  else if (targetType == typeof(DateTime))
                  {
                     // RoundtripKind keeps the kind a string carries, so a trailing Z yields a UTC
                     // DateTime rather than a local one.
                     if (DateTime.TryParse(str, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime dt))
                     {
                        operation.Value = dt;
                     }
                     else return false;
                  }
                  else if (targetType == typeof(DateTimeOffset))
                  {
                     if (DateTimeOffset.TryParse(str, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTimeOffset dto))
                     {
                        operation.Value = dto;
                     }
                     else return false;
                  }
                  else if (targetType == typeof(bool))
                  {
                     // bool.TryParse accepts "true" or "False" in any letter case but not "1" or
                     // "yes".
                     if (bool.TryParse(str, out bool b))
                     {
                        operation.Value = b;
                     }
                     else return false;
                  }
                  else if (targetType.IsEnum)
                  {
                     try
                     {
                        // Enum.Parse accepts names in any letter case and also numeric strings
                        // such as "7"; the IsDefined check then rejects numbers or combinations
                        // that are not declared members.
                        var parsedEnum = Enum.Parse(targetType, str!, ignoreCase: true);
                        if (!Enum.IsDefined(targetType, parsedEnum)) return false;
                        operation.Value = parsedEnum;
                     }
                     catch { return false; }
                  }
                  else if (targetType == typeof(string))
                  {
                     // String type, the string is already correct
                     operation.Value = str;
                  }
                  else
                  {
                     // For any other type, try generic conversion
                     try
                     {
                        // Target types that have no dedicated parser get the JSON string
                        // deserialized directly into the definition's type.
                        operation.Value = JsonSerializer.Deserialize(element, definition.ValueType);
                     }
                     catch { return false; }
                  }
               }
               else
               {
                  // For other JSON types, deserialize to target type
                  try
                  {
                     // Objects, arrays, JSON true or false, JSON null, and numbers for non-numeric
                     // targets are deserialized directly; a JSON number for a string target throws
                     // and returns false.
                     operation.Value = JsonSerializer.Deserialize(element, definition.ValueType);
                  }
                  catch { return false; }
               }

               // Re-check for null after conversion
               if (operation.Value == null)
               {
                  // Deserializing a JSON null yields null, which is rejected here even when the
                  // definition allows empty values.
                  return false; // Conversion failed, value is null
               }
            }

            // At this point, operation.Value should be a proper C# type
            // Check if value is a string that might need further conversion (for non-JSON input)
            if (operation.Value is string strValue && !definition.ValueType.IsAssignableFrom(typeof(string)))
            {
               // If we're here, Value is still a string but the target type isn't string
               // This could happen if the raw value was already provided as a string instead of JSON
               var targetType = Nullable.GetUnderlyingType(definition.ValueType) ?? definition.ValueType;

               // Reached when Value was supplied as a plain string rather than a JsonElement and
               // the target is not a string type. The parsing mirrors the JSON string branch, but
               // there is no generic deserialization fallback, so any other target type returns
               // false.
               if (IsNumericType(definition.ValueType))
               {
                  if (decimal.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal decVal))
                  {
                     if (!IsValueInRange(decVal, definition.ValueType)) return false;
                     try
                     {
                        operation.Value = Convert.ChangeType(decVal, targetType, CultureInfo.InvariantCulture);
                     }
                     catch { return false; }
                  }
                  else if (double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleVal))
                  {
                     if (!IsValueInRange(doubleVal, definition.ValueType)) return false;
                     try
                     {
                        operation.Value = Convert.ChangeType(doubleVal, targetType, CultureInfo.InvariantCulture);
                     }
                     catch { return false; }
                  }
                  else return false;
               }
               else if (targetType == typeof(Guid))
               {
                  if (Guid.TryParse(strValue, out Guid g))
                  {
                     operation.Value = g;
                  }
                  else return false;
               }
               else if (targetType == typeof(DateTime))
               {
                  if (DateTime.TryParse(strValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime dt))
                  {
                     operation.Value = dt;
                  }
                  else return false;
               }
               else if (targetType == typeof(DateTimeOffset))
               {
                  if (DateTimeOffset.TryParse(strValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTimeOffset dto))
                  {
                     operation.Value = dto;
                  }
                  else return false;
               }
               else if (targetType == typeof(bool))
               {
                  if (bool.TryParse(strValue, out bool b))
                  {
                     operation.Value = b;
                  }
                  else return false;
               }
               else if (targetType.IsEnum)
               {
                  try
                  {
                     var parsedEnum = Enum.Parse(targetType, strValue, ignoreCase: true);
                     if (!Enum.IsDefined(targetType, parsedEnum)) return false;
                     operation.Value = parsedEnum;
                  }
                  catch { return false; }
               }
               else return false;
            }

            // Value cannot be null at this point: a null value returned earlier and null
            // conversion results were rejected above.
            var valueType = operation.Value.GetType();

            // Values that arrive already typed are not widened, so a boxed long for an int
            // definition fails here even if the number would fit.
            if (!definition.ValueType.IsAssignableFrom(valueType))
            {
               return false;
            }

            // Additional numeric range validation
            if (!IsValueInRange(operation.Value, definition.ValueType))
            {
               // For values that were supplied already typed this is the first range check; it
               // also rejects NaN and infinities for float and double targets.
               return false;
            }

            // Check if empty value is allowed
            if (!definition.AllowEmpty && IsEmptyValue(operation.Value)) return false;
         }

         return true;
      }

      // Helper method to check if a type is numeric
      private static bool IsNumericType(Type type)
      {
         // Nullable numeric types count as numeric, so int? is handled like int.
         var targetType = Nullable.GetUnderlyingType(type) ?? type;

         return targetType == typeof(byte) || targetType == typeof(sbyte) ||
                targetType == typeof(short) || targetType == typeof(ushort) ||
                targetType == typeof(int) || targetType == typeof(uint) ||
                targetType == typeof(long) || targetType == typeof(ulong) ||
                targetType == typeof(float) || targetType == typeof(double) || targetType == typeof(decimal);
      }

      // Helper method to check if a value is within the valid range for its type
      private static bool IsValueInRange(object? value, Type targetType)
      {
         // A null value passes here; whether null is acceptable is decided by the caller's
         // AllowEmpty checks.
         if (value == null) return true;

         var underlyingType = Nullable.GetUnderlyingType(targetType) ?? targetType;

         if (!IsNumericType(underlyingType))
         {
            return true; // Non-numeric types don't need range checking
         }

         try
         {
            // Float and double are checked through double because their range exceeds what decimal
            // can hold; float.MaxValue is about 3.4e38 while decimal stops near 7.9e28.
            if (underlyingType == typeof(float))
            {
               var doubleValue = Convert.ToDouble(value);
               return !double.IsNaN(doubleValue) && doubleValue >= float.MinValue && doubleValue <= float.MaxValue;
            }
            else if (underlyingType == typeof(double))
            {
               var doubleValue = Convert.ToDouble(value);
               // Infinities fail this comparison, and NaN is excluded explicitly because it fails
               // every comparison.
               return !double.IsNaN(doubleValue) && doubleValue >= double.MinValue && doubleValue <= double.MaxValue;
            }

            // Convert.ToDecimal throws for NaN, infinity or values beyond decimal range, so 1e30
            // checked against a long target lands in the catch and returns false.
            var decimalValue = Convert.ToDecimal(value);

            // Check if the decimal value fits within the target type's range
            if (underlyingType == typeof(byte))
            {
               return decimalValue >= byte.MinValue && decimalValue <= byte.MaxValue;
            }
            else if (underlyingType == typeof(sbyte))
            {
               return decimalValue >= sbyte.MinValue && decimalValue <= sbyte.MaxValue;
            }
            else if (underlyingType == typeof(short))
            {
               return decimalValue >= short.MinValue && decimalValue <= short.MaxValue;
            }
            else if (underlyingType == typeof(ushort))
            {
               return decimalValue >= ushort.MinValue && decimalValue <= ushort.MaxValue;
            }
            else if (underlyingType == typeof(int))
            {
               return decimalValue >= int.MinValue && decimalValue <= int.MaxValue;
            }
            else if (underlyingType == typeof(uint))
            {
               return decimalValue >= uint.MinValue && decimalValue <= uint.MaxValue;
            }
            else if (underlyingType == typeof(long))
            {
               return decimalValue >= long.MinValue && decimalValue <= long.MaxValue;
            }
            else if (underlyingType == typeof(ulong))
            {
               // The ulong bounds are cast to decimal explicitly so the comparison happens in
               // decimal without any ulong arithmetic.
               return decimalValue >= (decimal)ulong.MinValue && decimalValue <= (decimal)ulong.MaxValue;
            }
            else if (underlyingType == typeof(decimal))
            {
               // Any value that converted to decimal without throwing is already within decimal
               // range, so this comparison succeeds.
               return decimalValue >= decimal.MinValue && decimalValue <= decimal.MaxValue;
            }

            return true;
         }
         catch
         {
            // Any conversion failure, including overflow, counts as out of range.
            return false;
         }
      }

      /// <summary>
      /// Only null and strings that are empty or whitespace count as empty, so 0, false or
      /// Guid.Empty pass the AllowEmpty check.
      /// </summary>
      private static bool IsEmptyValue(object? value)
      {
         if (value == null) return true;

         if (value is string text) return string.IsNullOrWhiteSpace(text);

         return false;
      }

      /// <summary>
      /// Locates the PatchDefinition matching normalizedPath, either by exact BasePath match (nonindexed)
      /// or by pattern+index match (indexed).
      /// </summary>
      private PatchDefinition? FindDefinition(string normalizedPath, IReadOnlyList<PatchDefinition> definitions)
      {
         // Non-indexed definitions are searched first, so a path matching both an exact BasePath
         // and an indexed pattern resolves to the exact definition; among several matches of the
         // same kind the first in list order wins.
         return definitions.FirstOrDefault(d => d.Index == null && normalizedPath.Equals(d.BasePath, StringComparison.OrdinalIgnoreCase)) ??
            definitions.FirstOrDefault(d => d.Index != null && PatchHelpers.TryMatchIndexedPath(normalizedPath, d, out _));
      }
   }
}
