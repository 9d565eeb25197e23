/*
 * Sets up Swashbuckle to build Swagger documents and serve the Swagger UI on the global Web API
 * configuration. Each comma-separated version from the common settings becomes its own document.
 * An action goes into a document when its relative route path starts with that version name. A
 * version's description comes from a Markdown resource embedded in this assembly, with tokens
 * replaced by the licensed version name and the current version number text. Schema and operation
 * filters then adjust the generated models and actions, and the UI is given an embedded stylesheet
 * and index page.
 */
using Obverel.API.Infrastructure;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Utilities;
using Swashbuckle.Application;
using Swashbuckle.Swagger;
using System;
using System.Text;
using System.Web.Http.Description;

namespace Obverel.API
{
    public class SwaggerConfig
    {
        #region Constants

        /// <summary>
        /// Schema type and description given to DateTime and nullable DateTime members, so they are
        /// documented as ISO 8601 strings.
        /// </summary>
        private const String _swaggerSchemaDatetimeTypeDescriptor = "string";
        private const String _swaggerSchemaDatetimeTypeDescription = "ISO 8601 string";
        /// <summary>
        /// Byte arrays are documented as Base64 strings in the same way.
        /// </summary>
        private const String _swaggerSchemaBytearrayTypeDescriptor = "string";
        private const String _swaggerSchemaBytearrayTypeDescription = "Base64 string";

        /// <summary>
        /// The {0} slot receives one version name, so "v2" gives
        /// "Obverel.API.Swagger_Resources.Descriptions.custom-API-v2-description.md", which must
        /// match an embedded resource name exactly.
        /// </summary>
        private const String _pathToCustomSwaggerUiDescriptionResourceTemplate = "Obverel.API.Swagger_Resources.Descriptions.custom-API-{0}-description.md";
        private const String _pathToCustomSwaggerUiStylesheetResource = "Obverel.API.Swagger_Resources.Stylesheets.custom-swagger-ui.css";
        private const String _pathToCustomSwaggerUiScriptResource = "Obverel.API.Swagger_Resources.Scripts.custom-swagger-ui-script.js";
        /// <summary>
        /// Placeholders in the description Markdown, replaced for each version before the text is
        /// attached.
        /// </summary>
        private const String _currentApiVersionTextReplacementToken = "!CurrentVersion!";
        private const String _currentApiVersionNumberTextReplacementToken = "!CurrentAPIVersionNumber!";

        #endregion //Constants

        #region Fields

        private static readonly Type _swaggerConfigType = typeof(SwaggerConfig);
        private static readonly System.Reflection.Assembly _swaggerConfigAssembly = _swaggerConfigType.Assembly;
        /// <summary>
        /// Read once and cached, so each version's lookup searches this array instead of querying
        /// the assembly again.
        /// </summary>
        private static readonly String[] _swaggerConfigAssemblyResourceNames = _swaggerConfigAssembly?.GetManifestResourceNames();

        #endregion //Fields

        #region Methods

        private static void ConfigureSwagger()
        {
            System.Web.Http.GlobalConfiguration.Configuration
                .EnableSwagger
                (
                    c =>
                    {
                        c.MapType<DateTime>(() => new Schema { type = _swaggerSchemaDatetimeTypeDescriptor, description = _swaggerSchemaDatetimeTypeDescription });
                        c.MapType<DateTime?>(() => new Schema { type = _swaggerSchemaDatetimeTypeDescriptor, description = _swaggerSchemaDatetimeTypeDescription });
                        c.MapType<byte[]>(() => new Schema { type = _swaggerSchemaBytearrayTypeDescriptor, description = _swaggerSchemaBytearrayTypeDescription });
                        // Each version declared in the callback gets its own document, and
                        // ResolveVersionSupportByRouteConstraint decides which actions it
                        // contains.
                        c.MultipleApiVersions(ResolveVersionSupportByRouteConstraint, vc =>
                        {
                            // Split on commas only, so "v1,v2" yields versions "v1" and "v2".
                            foreach (String apiVersion in CommonSettings.Default.APIVersions.Split(','))
                            {
                                // Every version document gets the same title, built from the
                                // current version number text rather than from apiVersion.
                                var apiVersionInformationBuilder = vc.Version(apiVersion, $"Obverel API {CommonSettings.Default.CurrentAPIVersionNumberText}");
                                String resourceName = String.Format(_pathToCustomSwaggerUiDescriptionResourceTemplate, apiVersion);
                                // A version with no matching embedded resource keeps no
                                // description, and the null-or-empty test comes before
                                // Array.Exists so that the search has an array to scan.
                                if (!_swaggerConfigAssemblyResourceNames.IsNullOrEmpty() && Array.Exists(_swaggerConfigAssemblyResourceNames, x => x == resourceName))
                                {
                                    // Replace on the builder swaps every occurrence of each token.
                                    var apiVersionInformationText = new StringBuilder(Utilities.ReadTextResource(_swaggerConfigAssembly, resourceName));
                                    apiVersionInformationText.Replace(_currentApiVersionTextReplacementToken, Obverel.API.Core.APILicensingMiddleware.ApplicationLicense.ApplicationVersionName);
                                    apiVersionInformationText.Replace(_currentApiVersionNumberTextReplacementToken, CommonSettings.Default.CurrentAPIVersionNumberText);
                                    apiVersionInformationBuilder.Description(apiVersionInformationText.ToString());
                                }
                            }
                        } );
                        // Schema filters adjust model schemas, and the operation filters below
                        // adjust each documented action.
                        c.SchemaFilter(() => new AddPropertyDescriptionsSchemaFilter());
                        c.SchemaFilter(() => new RemoveIgnoredDataMembersSchemaFilter());
                        c.SchemaFilter(() => new FixNamesWithGenericsSchemaFilter());
                        c.SchemaFilter(() => new RequireAllDataMembersSchemaFilter());
                        c.OperationFilter(() => new FixNamesWithGenericsOperationFilter());
                        c.OperationFilter(() => new AddMethodSummariesOperationFilter());
                        c.OperationFilter(() => new AddMethodImplementationNotesOperationFilter());
                        c.OperationFilter(() => new AddParameterDescriptionsOperationFilter());
                    }
                )
                .EnableSwaggerUi
                (
                    c =>
                    {
                        // Stops the UI from checking the generated document against an external
                        // validator.
                        c.DisableValidator();
                        // The stylesheet and index page are served from this assembly's embedded
                        // resources in place of the UI defaults.
                        c.InjectStylesheet(_swaggerConfigAssembly, _pathToCustomSwaggerUiStylesheetResource);
                        c.CustomAsset("index", _swaggerConfigAssembly, "Obverel.API.Swagger_Resources.Index.custom-swagger-index.html");
                    }
                );
        }

        /// <summary>
        /// Returns true when the action's relative route path begins with the version name,
        /// ignoring case, so "V2/items" matches "v2". A null description, path or version gives
        /// false, which leaves the action out of that document.
        /// </summary>
        public static Boolean ResolveVersionSupportByRouteConstraint(ApiDescription apiDesc, String targetApiVersion)
        {
            Boolean isVersionConstraintMatched = false;
            if (apiDesc != null && apiDesc.RelativePath != null && targetApiVersion != null)
            {
                isVersionConstraintMatched = apiDesc.RelativePath.StartsWith(targetApiVersion, StringComparison.InvariantCultureIgnoreCase);
            }
            return isVersionConstraintMatched;
        }
        /// <summary>
        /// Public entry point, and all the work happens in ConfigureSwagger on
        /// GlobalConfiguration.Configuration.
        /// </summary>
        public static void Register() { ConfigureSwagger(); }

        #endregion //Methods
    }
}
