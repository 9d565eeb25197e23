/*
 * Marks each generated OpenAPI operation as needing the ApiToken security scheme unless its action
 * method has AllowAnonymousAttribute.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using IOperationFilter = Swashbuckle.AspNetCore.SwaggerGen.IOperationFilter;

namespace Obverel.ApiV2.Site.Extensions.SwaggerFilters
{
    public class AnonymousAuthorizationFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            // Only attributes on the method itself, including ones inherited from overridden
            // methods, are checked; an AllowAnonymous placed on the controller class is not seen
            // here.
            var allowAnonymous = (context.MethodInfo.GetCustomAttributes(true)).OfType<AllowAnonymousAttribute>().Any();
            if (!allowAnonymous)
            {
                // Replaces any requirements already on the operation. The scope list is empty
                // because scopes apply only to OAuth-style schemes.
                operation.Security = new List<OpenApiSecurityRequirement>
                {
                    new() {
                        {
                            new OpenApiSecuritySchemeReference("ApiToken", context.Document),
                            new List<string>()
                        }
                    }
                };
            }
        }
    }
}
