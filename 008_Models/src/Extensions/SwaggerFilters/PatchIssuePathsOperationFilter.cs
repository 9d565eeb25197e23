/*
 * Documents the allowed PATCH paths for the operation with id "PatchIssue", taking every row from
 * PatchIssueRequest.Definitions. It builds a collapsible Markdown table of path, operations, value
 * type and the empty and multiple flags. The table is appended to the operation description and to
 * each request-body schema description. The plain path list is also emitted as the
 * x-allowed-patch-paths extension. FormatType renders each ValueType with C#-style names for the
 * table.
 */
using System.Text;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;

namespace Obverel.ApiV2.Site.Extensions.SwaggerFilters;

public class PatchIssuePathsOperationFilter : Swashbuckle.AspNetCore.SwaggerGen.IOperationFilter
{
    public void Apply(Microsoft.OpenApi.OpenApiOperation operation, Swashbuckle.AspNetCore.SwaggerGen.OperationFilterContext context)
    {
        // Only an operation whose id is exactly "PatchIssue", compared case-sensitively, is
        // changed; all others return untouched.
        if (!string.Equals(operation.OperationId, "PatchIssue", StringComparison.Ordinal))
            return;


        var builder = new StringBuilder();
        // The details and summary HTML tags let renderers that accept inline HTML show the table
        // collapsed behind a clickable line.
        builder.AppendLine("<details>");
        builder.AppendLine("<summary>Click to expand allowed patch paths</summary>");
        builder.AppendLine();
        builder.AppendLine("**Format:** `/path[/subpath][/index]`");
        builder.AppendLine();
        builder.AppendLine("**Allows Empty Value** indicates whether a field can be cleared. When `True`, you can clear the field by sending `null` as the value (or an empty string for string fields). When `False`, the field is required and cannot be cleared. See the [PATCH Endpoints](#sec-patch) section for more details and examples.");
        builder.AppendLine();
        builder.AppendLine("| **Path** | **Operations** | **Value Type** | **Allows Empty Value** | **Allows Multiple** |");
        builder.AppendLine("|---|------|------|------|------|");

        foreach (var pathDef in PatchIssueRequest.Definitions)
        {
            var pathStr = pathDef.BasePath;
            // Indexed definitions get an "{index}" segment, e.g. a base of "/labels/" becomes
            // "/labels/{index}". TrimEnd prevents a double slash.
            if (pathDef.Index != null)
                pathStr = pathStr.TrimEnd('/') + "/{index}";

            // Operations are listed by their ToString text, separated by commas.
            var operations = string.Join(", ", pathDef.AllowedOperations.Select(o => o.ToString()));

            builder.AppendLine(
                $"| `{pathStr}` | `{operations}` | `{FormatType(pathDef.ValueType)}` | `{pathDef.AllowEmpty}` | `{pathDef.AllowMultiple}` |");
        }

        builder.AppendLine("</details>");

        var newDescription = builder.ToString();

        // Appends after any existing description, such as one set earlier by the localization
        // filter, with a blank line between.
        operation.Description =
            string.IsNullOrWhiteSpace(operation.Description)
                ? newDescription
                : operation.Description + "\n\n" + newDescription;
        
        
        var allowedPatchPathsArray = new System.Text.Json.Nodes.JsonArray();

        // Builds the same path strings as the table loop, so the extension and the table list the
        // same paths in the same order.
        foreach (var pathDef in PatchIssueRequest.Definitions)
        {
            var pathStr = pathDef.Index != null ? pathDef.BasePath.TrimEnd('/') + "/{index}" : pathDef.BasePath;
            allowedPatchPathsArray.Add(pathStr);
        }

        // Creates the extension map only when absent, keeping entries added by other filters.
        operation.Extensions ??= new Dictionary<string, Microsoft.OpenApi.IOpenApiExtension>();
        operation.Extensions["x-allowed-patch-paths"] = new Microsoft.OpenApi.JsonNodeExtension(allowedPatchPathsArray);

        if (operation.RequestBody != null)
        {
            // Each request-body media type gets the same table on its schema; the ! requires every
            // media type to have a schema.
            foreach (var mediaType in operation.RequestBody.Content.Values)
                mediaType.Schema!.Description = string.IsNullOrWhiteSpace(mediaType.Schema.Description)
                            ? newDescription
                            : mediaType.Schema.Description + "\n\n" + newDescription;
        }
    }

    /// <summary>
    /// Renders a type name recursively: arrays add [], Nullable&lt;T&gt; adds ?, mapped primitives
    /// use C# keywords, and generics use angle brackets. E.g. List&lt;int?&gt;[] gives "List" plus
    /// "&lt;int?&gt;", then "[]".
    /// </summary>
    private static string FormatType(Type t)
    {
        // A null type is shown as "object".
        if (t == null)
            return "object";

        if (t.IsArray)
            return FormatType(t.GetElementType()!) + "[]";

        var underlying = Nullable.GetUnderlyingType(t);
        if (underlying != null)
            return FormatType(underlying) + "?";

        var primitiveMap = new Dictionary<Type, string>
        {
            { typeof(bool), "bool" },
            { typeof(byte), "byte" },
            { typeof(sbyte), "sbyte" },
            { typeof(char), "char" },
            { typeof(decimal), "decimal" },
            { typeof(double), "double" },
            { typeof(float), "float" },
            { typeof(int), "int" },
            { typeof(uint), "uint" },
            { typeof(long), "long" },
            { typeof(ulong), "ulong" },
            { typeof(object), "object" },
            { typeof(short), "short" },
            { typeof(ushort), "ushort" },
            { typeof(string), "string" }
        };

        if (primitiveMap.TryGetValue(t, out var primitiveName))
            return primitiveName;

        if (t.IsGenericType)
        {
            var genericTypeName = t.GetGenericTypeDefinition().Name;
            var tick = genericTypeName.IndexOf('`');
            // Strips the arity suffix, e.g. "Dictionary`2" becomes "Dictionary".
            if (tick > 0)
                genericTypeName = genericTypeName[..tick];
            var args = t.GetGenericArguments().Select(FormatType);
            return genericTypeName + "<" + string.Join(", ", args) + ">";
        }

        // Any other type falls back to its bare name without namespace, e.g. "Guid".
        return t.Name;
    }
}
