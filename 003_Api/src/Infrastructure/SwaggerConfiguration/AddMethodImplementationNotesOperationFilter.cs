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
    /// method notes from the MethodImplementationNotesAttribute 
    /// to swagger apiExplorer descriptions at runtime.
    /// </summary>
    internal class AddMethodImplementationNotesOperationFilter : IOperationFilter
    {

        /// <summary>
        /// This method contains the business logic to retrieve
        /// MethodImplementationNotesAttributes from properly decorated API Controller routes during execution.
        ///
        /// Note: This method utilizes reflection to retrieve type information and does not need to implement an interface.
        /// As a result and because of the number of times this method is likely to be accessed, the implementation includes a caching
        /// mechanism utilizing the CacheManagement Class.
        /// </summary>
        /// <param name="apiDescription">Provides the backing data to search for in order to determine how to map API doc attributes to controller routes.</param>
        /// <returns>A validated nullable instance of MethodImplementationNotesAttribute which determines what to present to the end developer.</returns>
        private static MethodImplementationNotesAttribute GetMethodImplementationNotesAttributesForAPIDescription(ApiDescription apiDescription)
        {
            MethodImplementationNotesAttribute methodImplementationNotesAttributeToUseInExplorerDescription = null;

            if (apiDescription != null && apiDescription.RelativePath != null)
            {
                methodImplementationNotesAttributeToUseInExplorerDescription = CacheManagement.RetrieveFromCache(
                    new CacheManagementSettings<MethodImplementationNotesAttribute>(
                        cacheKeyForItemIfCachingIsEnabled: () => "Cache-Key-For-GetMethodImplementationNotesAttributesForAPIDescription-For-" + apiDescription.RelativePath + "-" + apiDescription.HttpMethod,
                        retrieveMethod: () => apiDescription.ActionDescriptor.GetCustomAttributes<MethodImplementationNotesAttribute>().FirstOrDefault(),
                        retrieveAsyncMethod: null,
                        dateTimeOffsetMethodForItemCacheExpiration: () => DateTime.Now.AddSeconds(ProductProperties.CommonSettings.Default.SwaggerConfigurationCacheTimeInSeconds),
                        cacheExpirationOption: CacheManagement.CacheExpirationOption.DynamicExpiringCacheUsingCacheExpirationDelegateMethod,
                        applicationRestartWhenCachedItemChanges: false
                        ));
            }

            return methodImplementationNotesAttributeToUseInExplorerDescription;
        }

        /// <summary>
        /// This method contains the business logic required to
        /// implement the desired behavior of adding MethodImplementationNotesAttributes assigned
        /// to API Controller methods to the Swagger Notes Property.
        /// </summary>
        /// <param name="operation">Provided for accessing Swagger Method Specific Documentation Information.</param>
        /// <param name="schemaRegistry">Not Used.</param>
        /// <param name="apiDescription">Provided for accessing Swagger Method Specific Explorer Information.</param>
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            MethodImplementationNotesAttribute methodImplementationNotesAttribute = GetMethodImplementationNotesAttributesForAPIDescription(apiDescription);
            
            if(methodImplementationNotesAttribute != null)
            {
                operation.description = methodImplementationNotesAttribute.Notes ?? string.Empty;
            }
        }
	}
}
