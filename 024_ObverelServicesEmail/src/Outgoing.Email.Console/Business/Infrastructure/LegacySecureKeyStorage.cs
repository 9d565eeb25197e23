using Obverel.Domain.SecureStorage.Interfaces;
using System;
using System.Configuration;

namespace Obverel.Services.Email.Outgoing.Business.Infrastructure
{
    /// <summary>
    /// This class provides mechanisms to retrieve the user's key from the legacy structure, that is 
    /// keys stored in the configuration file.
    /// </summary>
    public class LegacySecureKeyStorage : ISecureKeyStorage
    {
        /// <summary>
        /// Configuration file location
        /// </summary>
        private readonly string _configurationLocation;

        /// <summary>
        /// The name of the key to read in the configuration file
        /// </summary>
        private readonly string _secureKeyConfigurationElementKeyName;

        /// <summary>
        /// The section name value
        /// </summary>
        private const string _sectionName = "SecureStorageKeys";

        /// <summary>
        /// This constructor sets the class to use the configuration file and the key name provided
        /// when attempting to retrieve the key
        /// </summary>
        /// <param name="configurationLocation">
        /// The location of the configuration file to read
        /// </param>
        /// <param name="secureKeyConfigurationElementKeyName">
        /// The exact name of the key to read in the configuration file
        /// </param>
        public LegacySecureKeyStorage(string configurationLocation, string secureKeyConfigurationElementKeyName)
        {
            // Neither value is checked here. A bad path or name shows up only when a key is
            // retrieved.
            _configurationLocation = configurationLocation;
            _secureKeyConfigurationElementKeyName = secureKeyConfigurationElementKeyName;
        }

        /// <summary>
        /// Retrieves the specific <see cref="AppSettingsSection"/> from the configuration file
        /// that we want.
        /// </summary>
        /// <param name="config">
        /// The pre-processed configuration file reference representing the configuration file in which
        /// the secure key settings are stored.
        /// </param>
        /// <returns>
        /// The desired <see cref="AppSettingsSection"/> instance from the passed <see cref="Configuration"/>
        /// instance
        /// </returns>
        private static AppSettingsSection GetSection(Configuration config)
        {
            // The 'as' cast gives null when the section is missing or is not an appSettings
            // section. RetrieveKey then throws when it reads Settings.
            return config.GetSection(_sectionName) as AppSettingsSection;
        }

        /// <summary>
        /// Generates a <see cref="Configuration"/> object given the application configuration
        /// location file
        /// </summary>
        /// <param name="configLocation">
        /// The location of the application configuration file
        /// </param>
        /// <returns>
        /// The <see cref="Configuration"/> object
        /// </returns>
        private static Configuration GenerateConfigurationManager(string configLocation)
        {
            // Get a reference to the config file
            var configurationFileMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = configLocation
            };

            // ConfigurationUserLevel.None reads only the mapped file itself. The file is opened
            // again on every retrieval, and nothing is cached here.
            return ConfigurationManager.OpenMappedExeConfiguration(
                configurationFileMap,
                ConfigurationUserLevel.None);
        }

        /// <summary>
        /// Retrieves the element name for a particular encrypter.
        /// </summary>
        /// <param name="encrypterId">
        /// The ID of the encrypter for which to generate the element name
        /// </param>
        /// <returns>
        /// The configuration file element name
        /// </returns>
        private static string GetElementName(int encrypterId)
        {
            // For example, encrypterId 3 gives "KeyForEncrypter-3".
            return $"KeyForEncrypter-{encrypterId}";
        }

        /// <summary>
        /// Retrieves the key from the legacy store (configuration settings in this case)
        /// using the settings that this class instance has been configured with.
        /// </summary>
        /// <returns>
        /// The secure key extracted from the appropriately configured location
        /// </returns>
        public byte[] RetrieveKey()
        {
            // ID 1 matters only when the configured element name is null, because a non-null name
            // overrides the generated one.
            return RetrieveKey(1, _configurationLocation, _secureKeyConfigurationElementKeyName);
        }

        /// <summary>
        /// Retrieves the key from the legacy store (configuration settings in this case)
        /// using the settings that this class instance has been configured with.
        /// </summary>
        /// <param name="encrypterId">
        /// The ID of the encrypter to retrieve the key for. 
        /// </param>
        /// <returns>
        /// The secure key extracted from the appropriately configured location
        /// </returns>
        public byte[] RetrieveKey(int encrypterId)
        {
            // When an element name was configured, every encrypterId reads that same setting.
            return RetrieveKey(encrypterId, _configurationLocation, _secureKeyConfigurationElementKeyName);
        }

        /// <summary>
        /// Retrieves the key from the legacy store (configuration settings in this case)
        /// using the settings that this class instance has been configured with.
        /// </summary>
        /// <param name="encrypterId">
        /// The ID of the encrypter to retrieve the key for.   
        /// </param>
        /// <param name="configLocation">
        /// The location of the config file to process
        /// </param>
        /// <param name="secureKeyConfigurationElementKeyName">
        /// Optional element name which may have been passed.   If it was passed it will
        /// be used instead of generating it.
        /// </param>
        /// <returns>
        /// The secure key extracted from the appropriately configured location
        /// </returns>
        private static byte[] RetrieveKey(int encrypterId, string configLocation, string secureKeyConfigurationElementKeyName = null)
        {
            var appsettings = GetSection(GenerateConfigurationManager(configLocation));

            // Only null falls back to the generated name. An empty configured name is used as it
            // is.
            var keyName = secureKeyConfigurationElementKeyName ?? GetElementName(encrypterId);

            // A missing setting yields null through ?. instead of throwing.
            var key = appsettings.Settings[keyName]?.Value;

            // A missing value is passed on as an empty string rather than null. Text that is not
            // valid Base64 throws FormatException.
            return Convert.FromBase64String(key ?? string.Empty);
        }
    }
}
