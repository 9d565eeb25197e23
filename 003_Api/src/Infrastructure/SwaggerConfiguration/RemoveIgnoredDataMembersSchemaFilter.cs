using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using Swashbuckle.Swagger;
using Obverel.API.Data.Models.CacheManagement;
using Obverel.Domain.Common.ExtensionMethods;
using ProductProperties = Obverel.Domain.Common.Properties;
using CacheManagement = Obverel.API.Data.Models.CacheManagement.CacheManagement;
using Security = Obverel.Domain.Business.Security;
using System.Reflection;
using System.Runtime.Serialization;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    /// This type contains the business logic to remove
    /// properties with IgnoreDataMemberAttributes from swagger documentation at runtime.
    /// </summary>
    internal class RemoveIgnoredDataMembersSchemaFilter : ISchemaFilter
    {

        /// <summary>
        /// This method contains the business logic to retrieve
        /// IgnoreDataMemberAttribute applied properties from a Type object.
        /// 
        /// Note: This method utilizes reflection to retrieve type information and does not need to implement an interface.
        /// As a result and because of the number of times this method is likely to be accessed, the implementation includes a caching
        /// mechanism utilizing the CacheManagement Class.
        /// </summary>
        /// <param name="type">Provides the backing swagger documentation type data to search for in order to determine which types to exclude.</param>
        /// <returns>A validated nullable list of properties assigned IgnoreDataMemberAttributes for API documentation purposes.</returns>
        private static IEnumerable<PropertyInfo> GetPropertiesForTypeWithIgnoreDataMemberAttribute(Type type)
        {
            // Stays null for a null type, and that null is returned to the caller unchanged.
            IList<PropertyInfo> propertiesWithIgnoreDataMemberAttribute = null;

            if (type != null)
            {
                // Cached per type: the key hashes a fixed prefix plus the type's full name. The
                // prefix differs from the one in RequireAllDataMembersSchemaFilter, which keeps
                // the two lists apart. Expiry is local time plus
                // SwaggerConfigurationCacheTimeInSeconds. GetProperties() returns public
                // properties only, instance and static.
                propertiesWithIgnoreDataMemberAttribute = CacheManagement.RetrieveFromCache(
                        new CacheManagementSettings<IList<PropertyInfo>>(
                                cacheKeyForItemIfCachingIsEnabled: () => Obverel.Domain.Business.Security.Hashing.ComputeHash<SHA512Managed>("Cache-Key-For-GetPropertiesForTypeWithIgnoreDataMemberAttribute-For-" + type.FullName, Obverel.Domain.Business.Security.Hashing.SHA512HashGenerator),
                                retrieveMethod: () => type.GetProperties().Where(propInfo => propInfo.GetCustomAttributes<IgnoreDataMemberAttribute>().Any()).ToList(),
                                retrieveAsyncMethod: null,
                                dateTimeOffsetMethodForItemCacheExpiration: () => DateTime.Now.AddSeconds(ProductProperties.CommonSettings.Default.SwaggerConfigurationCacheTimeInSeconds),
                                cacheExpirationOption: CacheManagement.CacheExpirationOption.DynamicExpiringCacheUsingCacheExpirationDelegateMethod, 
                                applicationRestartWhenCachedItemChanges: false));
            }

            return propertiesWithIgnoreDataMemberAttribute;
        }

        /// <summary>
        /// This method contains the business logic required to
        /// implement the desired behavior of removing properties associated with IgnoreDataMemberAttributes.
        /// </summary>
        /// <param name="schema">Contains the swagger schema from which the ignored properties are removed.</param>
        /// <param name="schemaRegistry">Not Used.</param>
        /// <param name="type">Contains type information for the purpose of fetching properties with IgnoreDataMemberAttributes assigned.</param>
        public void Apply(Schema schema, SchemaRegistry schemaRegistry, Type type)
        {
            GetPropertiesForTypeWithIgnoreDataMemberAttribute(type).ForEachIfNonEmpty((PropertyInfo propInfo, int index) =>
            {
                // Removal is by CLR property name, so it only takes effect when the schema key
                // equals that name. A key that is absent is not an error.
                schema.properties.Remove(propInfo.Name);
            });
        }
    }
}
