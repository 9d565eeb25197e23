/*
 * Lower-cases the first letter of each name in a schema's required list so it matches camel-case
 * property names, e.g. "IssueId" becomes "issueId". Names that are empty or already start
 * lower-case are kept.
 */
using System;
using System.Linq;
using Microsoft.OpenApi;
using NuGet.Packaging;

namespace Obverel.ApiV2.Site.Extensions.SwaggerFilters
{
    public class CorrectCasingOnRequiredFields : Swashbuckle.AspNetCore.SwaggerGen.ISchemaFilter
    {
        static string MakeFirstCharacterLowerCase(string str) =>
            (string.IsNullOrEmpty(str) || char.IsLower(str[0])) ? str : char.ToLower(str[0]) + str[1..];

        public void Apply(IOpenApiSchema schema, Swashbuckle.AspNetCore.SwaggerGen.SchemaFilterContext context)
        {
            if (schema.Required != null)
            {
                // The list is materialized before Clear, because the Select reads the same
                // collection that is being emptied.
                var camelCasedItems = schema.Required.Select(MakeFirstCharacterLowerCase).ToList();
                schema.Required.Clear();
                schema.Required.AddRange(camelCasedItems);
            }
        }
    }
}
