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

namespace Obverel.API.Infrastructure
{
    /// <summary>
    /// This type contains the business logic to make all properties
    /// of a type required in swagger documentation at runtime.
    /// </summary>
    internal class RequireAllDataMembersSchemaFilter : ISchemaFilter
    {

        /// <summary>
        /// This method contains the business logic to retrieve
        /// PropertyInfo objects for a type.
        /// 
        /// Note: This method utilizes reflection to retrieve type information and does not need to implement an interface.
        /// As a result and because of the number of times this method is likely to be accessed, the implementation includes a caching
        /// mechanism utilizing the CacheManagement Class.
        /// </summary>
        /// <param name="type">Provides the backing swagger documentation type data to search for in order to determine which types to make required.</param>
        /// <returns>A validated nullable list of the public properties of the type for API documentation purposes.</returns>
        private static IEnumerable<PropertyInfo> GetPublicPropertiesForType(Type type)
        {
            // Stays null for a null type. Apply never calls this with a null type.
            IList<PropertyInfo> publicProperties = null;

            if (type != null)
            {
                // Uses the same caching scheme as RemoveIgnoredDataMembersSchemaFilter under a
                // different key prefix, so a type's full property list and its ignored list are
                // cached separately. GetProperties() returns every public property, static ones
                // included.
                publicProperties = CacheManagement.RetrieveFromCache(
                        new CacheManagementSettings<IList<PropertyInfo>>(
                                cacheKeyForItemIfCachingIsEnabled: () => Obverel.Domain.Business.Security.Hashing.ComputeHash<SHA512Managed>("Cache-Key-For-GetPublicPropertiesForType-For-" + type.FullName, Obverel.Domain.Business.Security.Hashing.SHA512HashGenerator),
                                retrieveMethod: () => type.GetProperties().ToList(),
                                retrieveAsyncMethod: null,
                                dateTimeOffsetMethodForItemCacheExpiration: () => DateTime.Now.AddSeconds(ProductProperties.CommonSettings.Default.SwaggerConfigurationCacheTimeInSeconds),
                                cacheExpirationOption: CacheManagement.CacheExpirationOption.DynamicExpiringCacheUsingCacheExpirationDelegateMethod, 
                                applicationRestartWhenCachedItemChanges: false));
            }

            return publicProperties;
        }

        /// <summary>
        /// This method contains the business logic required to
        /// implement the desired behavior of changing the application of properties to required fields
        /// until a feature is provided by Swashbuckle.
        /// </summary>
        /// <param name="schema">Contains type information for Swagger, the application (until a feature is introduced by Swashbuckle) of required data members to a swagger schema.</param>
        /// <param name="schemaRegistry">Not Used.</param>
        /// <param name="type">Contains type information for the purpose of fetching the public properties to mark as required.</param>
        public void Apply(Schema schema, SchemaRegistry schemaRegistry, Type type)
        {
            // Nothing is added when the schema has no required list yet; the list is appended to,
            // never created.
            if (schema != null && schema.required != null && type != null)
            {
                GetPublicPropertiesForType(type).ForEachIfNonEmpty((PropertyInfo propInfo, int index) =>
                {
                    // Add does not check for duplicates, so names already in the list are added
                    // again. The names come from the type, not the schema, so properties removed
                    // by RemoveIgnoredDataMembersSchemaFilter are still listed.
                    schema.required.Add(propInfo.Name);
                });
            }
        }
    }
}
