using System;
using System.Linq;
using System.Collections.Generic;
using System.Web.Http.Description;
using Swashbuckle.Swagger;
using Obverel.API.Data.Models.CacheManagement;
using ProductProperties = Obverel.Domain.Common.Properties;
using CacheManagement = Obverel.API.Data.Models.CacheManagement.CacheManagement;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    /// This type contains the business logic to add
    /// parameter descriptions from the ParameterDescriptionAttribute 
    /// to swagger apiExplorer descriptions at runtime.
    /// </summary>
    internal class AddParameterDescriptionsOperationFilter : IOperationFilter
    {
        /// <summary>
        /// This method contains the business logic to retrieve
        /// ParameterDescriptionAttributes from properly decorated API Controller routes during execution.
        ///
        /// Note: This method utilizes reflection to retrieve type information and does not need to implement an interface.
        /// As a result and because of the number of times this method is likely to be accessed, the implementation includes a caching
        /// mechanism utilizing the CacheManagement Class.
        /// </summary>
        /// <param name="apiDescription">Provides the backing data to search for in order to determine how to map API route information to API controller routes.</param>
        /// <returns>A validated nullable instance of IEnumerable&lt;ParameterDescriptionAttribute&gt; which determines what to present to the end developer.</returns>
        private static IEnumerable<ParameterDescriptionAttribute> GetParameterDescriptionAttributesForAPIDescription(ApiDescription apiDescription)
        {
            IEnumerable<ParameterDescriptionAttribute> parameterDescriptionAttributesToUseInExplorerDescription = null;

            if (apiDescription != null && apiDescription.RelativePath != null)
            {
                parameterDescriptionAttributesToUseInExplorerDescription = CacheManagement.RetrieveFromCache(
                    new CacheManagementSettings<IEnumerable<ParameterDescriptionAttribute>>(
                        cacheKeyForItemIfCachingIsEnabled: () => "Cache-Key-For-GetParameterDescriptionAttributesForAPIDescription-For-" + apiDescription.RelativePath + "-" + apiDescription.HttpMethod,
                        retrieveMethod: () => apiDescription.ActionDescriptor.GetCustomAttributes<ParameterDescriptionAttribute>(),
                        retrieveAsyncMethod: null,
                        dateTimeOffsetMethodForItemCacheExpiration: () => DateTime.Now.AddSeconds(ProductProperties.CommonSettings.Default.SwaggerConfigurationCacheTimeInSeconds),
                        cacheExpirationOption: CacheManagement.CacheExpirationOption.DynamicExpiringCacheUsingCacheExpirationDelegateMethod, 
                        applicationRestartWhenCachedItemChanges: false
                        ));
            }

            return parameterDescriptionAttributesToUseInExplorerDescription;
        }

        /// <summary>
        /// This method contains the business logic required to
        /// implement the desired behavior of adding ParameterDescriptionAttributes assigned
        /// to API Controller methods to the appropriate Swagger query parameter.
        /// </summary>
        /// <param name="operation">Provided for accessing Swagger Method Specific Documentation Information.</param>
        /// <param name="schemaRegistry">Not Used.</param>
        /// <param name="apiDescription">Provided for accessing Swagger Method Specific Explorer Information.</param>
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            IEnumerable<ParameterDescriptionAttribute> parameterDescriptionAttributes = GetParameterDescriptionAttributesForAPIDescription(apiDescription);
            
            if (parameterDescriptionAttributes != null)
            {
                foreach (ParameterDescriptionAttribute descriptionAttribute in parameterDescriptionAttributes)
                {
                    Parameter swaggerParamForReplacement = operation.parameters.FirstOrDefault(p => p.name == descriptionAttribute.ParameterName);

                    if (swaggerParamForReplacement != null && string.IsNullOrEmpty(swaggerParamForReplacement.description))
                    {
                        swaggerParamForReplacement.description = descriptionAttribute.Description ?? string.Empty;
                    }
                }
            }
        }
    }
}
