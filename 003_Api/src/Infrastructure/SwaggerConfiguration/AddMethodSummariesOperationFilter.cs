using System.Linq;
using System.Web.Http.Description;
using Swashbuckle.Swagger;
using Obverel.API.Data.Models.CacheManagement;
using ProductProperties = Obverel.Domain.Common.Properties;
using CacheManagement = Obverel.API.Data.Models.CacheManagement.CacheManagement;
using System;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    /// This type contains the business logic to add
    /// method summaries from the MethodSummaryAttribute 
    /// to swagger apiExplorer descriptions at runtime.
    /// </summary>
    internal class AddMethodSummariesOperationFilter : IOperationFilter
    {
        /// <summary>
        /// This method contains the business logic to retrieve
        /// MethodSummaryAttributes from properly decorated API Controller routes during execution.
        ///
        /// Note: This method utilizes reflection to retrieve type information and does not need to implement an interface.
        /// As a result and because of the number of times this method is likely to be accessed, the implementation includes a caching
        /// mechanism utilizing the CacheManagement Class.
        /// </summary>
        /// <param name="apiDescription">Provides the backing data to search for in order to determine how to map API doc attributes to controller routes.</param>
        /// <returns>A validated nullable instance of MethodSummaryAttribute which determines what to present to the end developer.</returns>
        private static MethodSummaryAttribute GetMethodSummaryAttributeForAPIDescription(ApiDescription apiDescription)
        {
            MethodSummaryAttribute methodSummaryAttributeToUseInExplorerDescription = null;

            if (apiDescription != null && apiDescription.RelativePath != null)
            {
                methodSummaryAttributeToUseInExplorerDescription = CacheManagement.RetrieveFromCache(
                    new CacheManagementSettings<MethodSummaryAttribute>(
                        cacheKeyForItemIfCachingIsEnabled: () => "Cache-Key-For-GetMethodSummaryAttributeForAPIDescription-For-" + apiDescription.RelativePath + "-" + apiDescription.HttpMethod,
                        retrieveMethod: () => apiDescription.ActionDescriptor.GetCustomAttributes<MethodSummaryAttribute>().FirstOrDefault(),
                        retrieveAsyncMethod: null,
                        dateTimeOffsetMethodForItemCacheExpiration: () => DateTime.Now.AddSeconds(ProductProperties.CommonSettings.Default.SwaggerConfigurationCacheTimeInSeconds),
                        cacheExpirationOption: CacheManagement.CacheExpirationOption.DynamicExpiringCacheUsingCacheExpirationDelegateMethod, 
                        applicationRestartWhenCachedItemChanges: false
                        ));
            }

            return methodSummaryAttributeToUseInExplorerDescription;
        }

        /// <summary>
        /// This method contains the business logic required to
        /// implement the desired behavior of adding MethodSummaryAttributes assigned
        /// to API Controller methods to the Swagger Summary Property.
        /// </summary>
        /// <param name="operation">Provided for accessing Swagger Method Specific Documentation Information.</param>
        /// <param name="schemaRegistry">Not Used.</param>
        /// <param name="apiDescription">Provided for accessing Swagger Method Specific Explorer Information.</param>
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            MethodSummaryAttribute methodSummaryAttribute = GetMethodSummaryAttributeForAPIDescription(apiDescription);
            if(methodSummaryAttribute != null)
            {
                operation.summary = methodSummaryAttribute.Summary;
            }
        }
	}
}
