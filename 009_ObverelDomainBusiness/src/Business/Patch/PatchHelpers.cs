/*
 * Resolves a patch request path to a PatchDefinition and parses its optional index segment. The
 * path is normalized first. An exact match on a definition without an index is tried, then a base
 * path followed by one segment that must parse as the definition's index value type. ConvertIndex
 * then turns that segment into a typed value.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Patch;

namespace Obverel.Domain.Business.Patch
{
   public abstract class PatchHelpers
   {
      public static bool TryGetDefinition(PatchRequest operation, IReadOnlyList<PatchDefinition> definitions, out PatchDefinition? definition, out string? indexSegment)
      {
         var normalizedPath = NormalizePath(operation.Path);

         indexSegment = default;
         // An out parameter cannot be captured by a lambda, so a local receives the segment from
         // TryMatchIndexedPath.
         string? tempIndexSegment = indexSegment;

         // Definitions without an index take precedence, and within each pass the first match in
         // list order wins.
         definition = definitions.FirstOrDefault(pd => pd.Index == null && string.Equals(normalizedPath, pd.BasePath, StringComparison.OrdinalIgnoreCase))
                      ?? definitions.FirstOrDefault(pd => pd.Index != null &&
                                                          TryMatchIndexedPath(normalizedPath, pd, out tempIndexSegment!)
                      );
         // The value comes from the last match attempt, so it is meaningful only when the method
         // returns true.
         indexSegment = tempIndexSegment;
         return definition != null;
      }

      /// <summary>
      /// A segment that fails to parse yields null rather than throwing; only an index type outside
      /// the listed ones throws NotSupportedException.
      /// </summary>
      public static object? ConvertIndex(string? indexSegment, Type? indexType)
      {
         if (indexType == null || indexSegment == null)
            return null;

         if (indexType == typeof(int) || indexType == typeof(int?))
            return int.TryParse(indexSegment, out int iv) ? iv : (int?)null;

         if (indexType == typeof(long) || indexType == typeof(long?))
            return long.TryParse(indexSegment, out long lv) ? lv : (long?)null;

         if (indexType == typeof(Guid))
            return Guid.TryParse(indexSegment, out Guid gv) ? gv : (Guid?)null;

         if (indexType == typeof(string))
            return indexSegment;

         throw new NotSupportedException($"Unsupported index type: {indexType}");
      }

      /// <summary>
      /// Unlike ConvertIndex, an unsupported type returns false instead of throwing, so the
      /// definition simply fails to match.
      /// </summary>
      public static bool CanParseIndex(string segment, Type? indexType)
      {
         if (indexType == null) return false;

         if (indexType == typeof(int) || indexType == typeof(int?))
            return int.TryParse(segment, out _);

         if (indexType == typeof(long) || indexType == typeof(long?))
            return long.TryParse(segment, out _);

         if (indexType == typeof(Guid))
            return Guid.TryParse(segment, out _);

         if (indexType == typeof(string))
            return true;

         return false;
      }

      /// <summary>
      /// Example: BasePath "/items" with path "/ITEMS/42" gives remainder "42", and it matches if
      /// 42 parses as the index type.
      /// </summary>
      public static bool TryMatchIndexedPath(string normalizedPath, PatchDefinition definition, out string? indexSegment)
      {
         indexSegment = null;

         // Must start with basePath + "/"
         if (!normalizedPath.StartsWith(definition.BasePath + "/", StringComparison.OrdinalIgnoreCase))
            return false;

         // Extract the remainder after "basePath/"
         var remainder = normalizedPath[(definition.BasePath.Length + 1)..];

         // Path "/items/" passes the prefix check but leaves an empty remainder.
         if (remainder.Length == 0)
            return false;

         // Must not contain any further '/' (exactly one index segment)
         if (remainder.Contains('/'))
            return false;

         // The segment is set before the parse check, so a failed match can still leave it
         // non-null.
         indexSegment = remainder!;

         return CanParseIndex(remainder, definition.Index?.ValueType);
      }

      /// <summary>
      /// Example: "  items " becomes "/items", and null or whitespace becomes an empty string; a
      /// trailing slash is kept.
      /// </summary>
      public static string NormalizePath(string? path)
      {
         var normalizedPath = (path ?? string.Empty).Trim();

         if (normalizedPath.Length == 0)
         {
            return string.Empty;
         }

         if (!normalizedPath.StartsWith("/"))
         {
            return "/" + normalizedPath;
         }

         return normalizedPath;
      }
   }
}
