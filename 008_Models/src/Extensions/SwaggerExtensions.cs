/*
 * Wires Swashbuckle in two steps. The IServiceCollection overload registers the v2 document, its
 * metadata, the ApiToken header scheme and all custom filters. The IApplicationBuilder overload
 * serves the document with its server URL rebuilt for each request. Swashbuckle runs filters of
 * one kind in the order added. So operation descriptions are localized before the PatchIssue
 * filter appends its table, and required names are camel-cased before schema descriptions are
 * localized.
 */
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Reflection;
using Swashbuckle.AspNetCore.Swagger;
using Obverel.ApiV2.Site.Extensions.SwaggerFilters;

namespace Obverel.ApiV2.Site.Extensions
{
    public static class SwaggerExtensions
    {
        /// <summary>
        /// Must equal the scheme id written in AnonymousAuthorizationFilter, or operations would
        /// refer to a scheme that is not defined.
        /// </summary>
        internal const string TokenAuthId = "ApiToken";

        public static IServiceCollection AddSwagger(this IServiceCollection services)
        {
            return services.AddSwaggerGen(c =>
            {
                c.SwaggerDoc("v2",
                    new OpenApiInfo
                    {
                        Title = "Obverel Api",
                        Version = "v2",
                        Contact = new OpenApiContact
                        {
                            Email = "support@vendor.example",
                            Url = new Uri("https://support.vendor.example"),
                            Name = "Obverel Technical Support"
                        },
                        Extensions = new Dictionary<string, IOpenApiExtension>
                        {
                            { "x-logo", new JsonNodeExtension(new System.Text.Json.Nodes.JsonObject
                            {
                                ["url"] = "https://api.vendor.example/logo.png"
                            }) }
                        },
                        TermsOfService = new Uri("https://helpcenter.vendor.example/home/terms-of-service")
                    }        
                );
                c.EnableAnnotations();
                var xmlFilename = $"{Assembly.GetExecutingAssembly().GetName().Name}.xml";
                // Reads the XML documentation file named after this assembly from the output
                // folder. Controller-level comments are not used for tag descriptions.
                c.IncludeXmlComments(Path.Combine(AppContext.BaseDirectory, xmlFilename), includeControllerXmlComments: false);
                // Clients send the token in the X-Api-Key request header.
                c.AddSecurityDefinition(TokenAuthId, new OpenApiSecurityScheme
                {
                    Type = SecuritySchemeType.ApiKey,
                    In = ParameterLocation.Header,
                    Description = "This token can be created through the 'API v2 Tokens' page. Available to all authorized users.",
                    Name = "X-Api-Key"
                });
                // DateOnly is described as a string with format "date" instead of as an object
                // with year, month and day members.
                c.MapType<DateOnly>(() => new OpenApiSchema { Type = JsonSchemaType.String, Format = "date" });
                c.DocumentFilter<DocumentLocalization>();
                c.OperationFilter<AnonymousAuthorizationFilter>();
                c.OperationFilter<DocumentLocalization>();
                c.OperationFilter<PatchIssuePathsOperationFilter>();
                // Schema ids are built by GetModifiedTypeName below.
                c.CustomSchemaIds(GetModifiedTypeName);
                c.SchemaFilter<CorrectCasingOnRequiredFields>();
                c.SchemaFilter<DocumentLocalization>();
            });
        }

        public static IApplicationBuilder AddSwagger(this IApplicationBuilder app)
        {
            return app.UseSwagger(c =>
            {
                // Serializes the served document as OpenAPI 3.0.
                c.OpenApiVersion = Microsoft.OpenApi.OpenApiSpecVersion.OpenApi3_0;
                c.PreSerializeFilters.Add((swagger, httpReq) =>
                {
                    var scheme = httpReq.Scheme;
                    var host = httpReq.Host.Value;
                    // Keeps the path of the first server entry and prefixes it with the current
                    // request's scheme and host. With no server entry, the URL is just the scheme,
                    // "://" and the host.
                    var path = swagger.Servers.FirstOrDefault()?.Url;
                    var serverUrl = scheme + "://" + host + path;
                    swagger.Servers = new List<OpenApiServer>
                    {
                        new OpenApiServer { Url = serverUrl }
                    };
                });
            });
        }

        /// <summary>
        /// Builds a schema id by cutting the name at the first "DTO", then at the generic backtick,
        /// then appending the argument names. E.g. "IssueDTO" becomes "Issue". List&lt;IssueDTO&gt;
        /// goes "List`1", then "List", then "ListOfIssueDTO", since argument names are not trimmed.
        /// </summary>
        private static string GetModifiedTypeName(Type type)
        {
            var typeName = type.Name;
            string RemoveUpToString(string stringToFind)
            {
                // Returns the part before the first ordinal match, or the whole name when the text
                // does not occur.
                return typeName[..(typeName.IndexOf(stringToFind, StringComparison.Ordinal) != -1 ? typeName.IndexOf(stringToFind, StringComparison.Ordinal) : typeName.Length)];
            }

            string AddGenericInformation()
            {
                // Several arguments are joined with "And", e.g. Dictionary<String, Int32> becomes
                // "DictionaryOfStringAndInt32".
                return !type.GenericTypeArguments.Any() ? typeName : $"{typeName}Of{string.Join("And", type.GenericTypeArguments.Select(x => x.Name))}";
            }

            typeName = RemoveUpToString("DTO");
            typeName = RemoveUpToString("`");
            typeName = AddGenericInformation();

            return typeName;
        }

    }
}
