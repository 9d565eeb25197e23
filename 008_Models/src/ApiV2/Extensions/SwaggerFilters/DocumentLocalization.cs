/*
 * Fills Swagger text from resource localizers, with one instance acting as operation, schema and
 * document filter. It looks up operation descriptions by operation id, schema descriptions by a
 * "__"-prefixed key, and tag descriptions by tag name. Camel-case tag names are split into words
 * on both operations and document tags, so the two still match. The document filter also puts a
 * development banner before the document description when the in-development feature flag is set.
 */
using System;
using System.Linq;
using Obverel.Domain.Business;
using Microsoft.Extensions.Localization;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Obverel.ApiV2.Site.Extensions.SwaggerFilters
{
    public partial class DocumentLocalization : IOperationFilter, ISchemaFilter, Swashbuckle.AspNetCore.SwaggerGen.IDocumentFilter
    {
        private readonly IStringLocalizer<SwaggerOperations> _operations;
        private readonly IStringLocalizer<SwaggerSchemas> _schemas;
        private readonly IStringLocalizer<SwaggerTags> _tags;
        private readonly IFeatureFlags _featureFlags;

        public DocumentLocalization(IStringLocalizer<SwaggerOperations> operations, IStringLocalizer<SwaggerSchemas> schemas, IStringLocalizer<SwaggerTags> tags, IFeatureFlags featureFlags)
        {
            _operations = operations;
            _schemas = schemas;
            _tags = tags;
            _featureFlags = featureFlags;
        }

        /// <summary>
        /// Returns null when the key is blank or the localizer yields a blank string, so callers
        /// can fall back with ??. Line endings are normalized to \n.
        /// </summary>
        string? GetDescription(IStringLocalizer localizer, string localizationId)
        {
            return (string.IsNullOrWhiteSpace(localizationId) || string.IsNullOrWhiteSpace(localizer[localizationId])) 
                ? null 
                : localizer[localizationId]?.Value?.ReplaceLineEndings("\n");
        }

        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            operation.Description = GetDescription(_operations, operation.OperationId!) ?? operation.Description;
            // Example: the tag "IssueTypes" becomes "Issue Types", the same rename the document
            // filter applies to the document's tag list.
            operation.Tags = operation.Tags.Select(tag => new OpenApiTagReference(SplitCamelCase(tag.Name!))).ToHashSet();
        }

        public void Apply(IOpenApiSchema schema, Swashbuckle.AspNetCore.SwaggerGen.SchemaFilterContext context)
        {
            // Only descriptions starting with "__" are treated as localization keys. Other schema
            // descriptions are left as written.
            if (schema.Description?.StartsWith("__") == true)
            {
                schema.Description = GetDescription(_schemas, schema.Description)
                                     ?? schema.Description;
            }
        }

        public void Apply(OpenApiDocument swaggerDoc, Swashbuckle.AspNetCore.SwaggerGen.DocumentFilterContext context)
        {
            string developmentMessage = "";
            if (_featureFlags.IsFlagSet(Flags.FEATURE_INDEV))
            {
                developmentMessage = "# DEVELOPMENT VERSION\n\n";
            }
            // When "__document" yields null, only the banner or an empty string remains, because
            // concatenating null adds nothing.
            swaggerDoc.Info!.Description = developmentMessage + GetDescription(_operations, "__document");
            foreach (var tag in swaggerDoc.Tags!)
            {
                // The description must be looked up before the rename on the next line, since the
                // localizer key is the original camel-case name.
                tag.Description = GetDescription(_tags, tag.Name!)!;
                tag.Name = SplitCamelCase(tag.Name!);
            }
        }

        [System.Text.RegularExpressions.GeneratedRegex("([A-Z])")]
        private static partial System.Text.RegularExpressions.Regex SplitCamelCaseRegex();

        private static string SplitCamelCase(string str)
        {
            // Inserts a space before every capital and trims the leading one. Consecutive capitals
            // split one by one, e.g. "APIToken" becomes "A P I Token".
            return SplitCamelCaseRegex().Replace(str, " $1").Trim();
        }
    }
}
