using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using Swashbuckle.Swagger;
using Obverel.DataModels;
using System.Reflection;
using Obverel.API.Data.Models.CacheManagement;
using ProductProperties = Obverel.Domain.Common.Properties;
using Security = Obverel.Domain.Business.Security;
using CacheManagement = Obverel.API.Data.Models.CacheManagement.CacheManagement;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    /// This type contains the business logic to add
    /// property descriptions from the DTOPropertyDescriptionAttribute 
    /// to swagger apiExplorer descriptions at runtime.
    /// </summary>
    internal class AddPropertyDescriptionsSchemaFilter : ISchemaFilter
    {
        /// <summary>
        /// This method contains the business logic to retrieve
        /// DTOPropertyDescriptionAttributes from the properties of a type provided by swashbuckle at runtime.
        ///
        /// Note: This method utilizes reflection to retrieve type information and does not need to implement an interface.
        /// As a result and because of the number of times this method is likely to be accessed, the implementation includes a caching
        /// mechanism utilizing the CacheManagement Class.
        /// </summary>
        /// <param name="type">Provides the backing type data to search for in order to determine how to present items to the end developer.</param>
        /// <returns>A validated nullable IEnumerable&lt;Tuple&lt;string, DTOPropertyDescriptionAttribute&gt;&gt; which determines what to present to the end developer.</returns>
        private static IEnumerable<Tuple<string, DTOPropertyDescriptionAttribute>> GetFirstDTOPropertyDescriptionAttributesForType(Type type)
        {
            IEnumerable<Tuple<string, DTOPropertyDescriptionAttribute>> firstDTOPropertyDescriptionAttributes = null;

            if(type != null)
            {
                firstDTOPropertyDescriptionAttributes = CacheManagement.RetrieveFromCache(
                        new CacheManagementSettings<IEnumerable<Tuple<string, DTOPropertyDescriptionAttribute>>>(
                            cacheKeyForItemIfCachingIsEnabled: () => Obverel.Domain.Business.Security.Hashing.ComputeHash<SHA512Managed>("Cache-Key-For-GetFirstDTOPropertyDescriptionAttributesForType-For-" + type.FullName, Obverel.Domain.Business.Security.Hashing.SHA512HashGenerator),
                            retrieveMethod: () => {
                            List<Tuple<string, DTOPropertyDescriptionAttribute>> dtoPropertyDescriptionAttributes = new List<Tuple<string, DTOPropertyDescriptionAttribute>>();

                            type.GetProperties().ToList().ForEach((PropertyInfo propInfo) => {
                                DTOPropertyDescriptionAttribute dtoPropertyAttribute = propInfo.GetCustomAttributes<DTOPropertyDescriptionAttribute>().FirstOrDefault();

                                if (dtoPropertyAttribute != null)
                                {
                                    dtoPropertyDescriptionAttributes.Add(new Tuple<string, DTOPropertyDescriptionAttribute>(propInfo.Name, dtoPropertyAttribute));
                                }

                            });

                            return dtoPropertyDescriptionAttributes;
                                },
                            retrieveAsyncMethod: null,
                            dateTimeOffsetMethodForItemCacheExpiration: () => DateTime.Now.AddSeconds(ProductProperties.CommonSettings.Default.SwaggerConfigurationCacheTimeInSeconds),
                            cacheExpirationOption: CacheManagement.CacheExpirationOption.DynamicExpiringCacheUsingCacheExpirationDelegateMethod, 
                            applicationRestartWhenCachedItemChanges: false));
            }

            return firstDTOPropertyDescriptionAttributes;
        }

        /// <summary>
        /// This method contains the business logic required to
        /// implement the desired behavior of adding DTOPropertyDescriptionAttributes assigned
        /// to properties of a DTO to the Swagger Model for that type.
        /// </summary>
        /// <param name="schema">Contain the schema value for which to add the description to if a DTO attribute is found.</param>
        /// <param name="schemaRegistry">Not Used.</param>
        /// <param name="type">Contains type information for the purpose of fetching the DTOPropertyDescriptionAttributes of its properties.</param>
        public void Apply(Schema schema, SchemaRegistry schemaRegistry, Type type)
        {
            IEnumerable<Tuple<string, DTOPropertyDescriptionAttribute>> dtoPropertyDescriptionAttributes = GetFirstDTOPropertyDescriptionAttributesForType(type);

            if (dtoPropertyDescriptionAttributes != null)
            {
                foreach (Tuple<string, DTOPropertyDescriptionAttribute> descriptionAttribute in dtoPropertyDescriptionAttributes)
                {
                    schema.properties[descriptionAttribute.Item1].description = descriptionAttribute.Item2.Description;
                }
            }
        }
    }
}
