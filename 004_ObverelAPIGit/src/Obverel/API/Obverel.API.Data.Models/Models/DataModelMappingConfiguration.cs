using AutoMapper;
using AutoMapper.Configuration;
using System;
using System.Linq;
using System.Linq.Expressions;
using Obverel.Domain.Common.ExtensionMethods;

namespace Obverel.DataModels
{
    /// <summary>
    /// Configures and builds auto mapper configurations for this class library's auto mapper profile definitions.
    /// </summary>
    internal static class DataModelMappingConfiguration
    {
        /// <summary>
        /// Type information for <see cref="DataModelMappingConfiguration" />.
        /// </summary>
        private static readonly Type _dataModelMappingConfigurationType = typeof(DataModelMappingConfiguration);

        /// <summary>
        /// Type information fro <see cref="Profile" />.
        /// </summary>
        private static readonly Type _autoMapperProfileType = typeof(Profile);

        /// <summary>
        /// Builds and returns the auto mapper configuration for this class library, which includes configurations
        /// found in all classes which subclass <see cref="Profile" />.
        /// </summary>
        private static readonly Lazy<MapperConfiguration> _mapperConfigurationLazy = new Lazy<MapperConfiguration>(() =>
        {
            // This runs once, on the first read of CurrentMapperConfiguration or CurrentMapper,
            // including the read made by Configure. The default Lazy mode is thread-safe, so
            // concurrent first reads build the configuration only once. If building throws, the
            // Lazy caches the exception and rethrows it on every later access instead of retrying.
            return new MapperConfiguration(configuration =>
                {
                    
                    
                    // Every type in this assembly that derives from Profile is instantiated, so
                    // each must be concrete and have a public parameterless constructor. Otherwise
                    // Expression.New throws and no configuration is built. A type that fails to
                    // load makes GetTypes throw a ReflectionTypeLoadException, which also stops
                    // the build.
                    _dataModelMappingConfigurationType
                        .Assembly
                        .GetTypes()
                        .Where(type => _autoMapperProfileType.IsAssignableFrom(type))
                        .ForEachIfNonEmpty((autoMapperProfileType, index) =>
                        {
                            // Create an expression lambda that constructs the Profile sub-type, making sure the 
                            // result is of type 'Profile'
                            //  () => (AutoMapper.Profile)new SubTypeOfProfile()
                            var profileFactoryExpressionLambda = Expression.Lambda(
                                typeof(Func<>).MakeGenericType(autoMapperProfileType),
                                Expression.New(autoMapperProfileType)
                            );

                            // Compile the expression lambda into a delegate and then DynamicInvoke the 
                            // resulting delegate, expecting something of type AutoMapper.Profile back
                            if (profileFactoryExpressionLambda.Compile()
                                .DynamicInvoke() is Profile autoMapperProfile)
                            {
                                // Finally, add it to the mapper configuration's list of Profiles
                                configuration.AddProfile(autoMapperProfile);
                            }
                        });
                }
            );
        });
        /// <summary>
        /// Builds and returns the default <see cref="IMapper" /> for this class library based on the <see cref="CurrentMapperConfiguration" />.
        /// </summary>
        private static readonly Lazy<IMapper> _mapperLazy = new Lazy<IMapper>(() => _mapperConfigurationLazy.Value.CreateMapper());

        /// <summary>
        /// Gets the current mapper configuration for the application;
        /// </summary>
        public static MapperConfiguration CurrentMapperConfiguration => _mapperConfigurationLazy.Value;

        /// <summary>
        /// Gets the current mapper for the application.
        /// </summary>
        public static IMapper CurrentMapper => _mapperLazy.Value;

        /// <summary>
        /// Configures the mapping data model within this class library.
        /// </summary>
        internal static void Configure() => AssertConfigurationIsValid();

        /// <summary>
        /// Checks to see if the current mapper configuration for this class library is valid.
        /// </summary>
        internal static void AssertConfigurationIsValid() => CurrentMapperConfiguration.AssertConfigurationIsValid();
    }
}
