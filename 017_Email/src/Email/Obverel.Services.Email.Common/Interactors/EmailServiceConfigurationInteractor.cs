/*
 * Loads the e-mail service settings from an XML file and derives the values that outgoing
 * processing needs from them. The constructor takes the file path, and the path is expanded for
 * environment variables the first time it is used. ReadEmailConfigurationFromConfigurationFile
 * must run first, because it produces the EmailConfiguration that the other two methods read. One
 * of those methods turns the outgoing polling interval from minutes into milliseconds. The other
 * picks the sites that are active for outgoing mail and whose version matches this service's
 * version.
 */
using Obverel.Services.Email.Common.Configuration;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Obverel.Services.Email.Common.Interactors
{
    public class EmailServiceConfigurationInteractor : IEmailServiceConfigurationInteractor
    {
        const int _millisecondsInOneMinute = 60000;

        private readonly string _serviceConfigurationFilePath;
        private readonly ILogger<EmailServiceConfigurationInteractor> _logger;
        /// <summary>
        /// Compared, ignoring case, with each site's Version so that only sites configured for this
        /// service version are returned for outgoing processing.
        /// </summary>
        private readonly string _serviceVersion;

        /// <summary>
        /// Expands references such as %NAME% only once, on first read, and caches the result in the
        /// backing field below; later reads reuse that path even if the environment changes.
        /// </summary>
        private string EnvironmentExpandedServiceConfigurationFilePath => _environmentExpandedServiceConfigurationFilePath ??
                                                                          (_environmentExpandedServiceConfigurationFilePath =
                                                                              Environment.ExpandEnvironmentVariables(_serviceConfigurationFilePath));
        string _environmentExpandedServiceConfigurationFilePath;

        public EmailServiceConfigurationInteractor(string serviceConfigurationFilePath, ILogger<EmailServiceConfigurationInteractor> logger, string serviceVersion)
        {
            _serviceConfigurationFilePath = serviceConfigurationFilePath;
            _logger = logger;
            _serviceVersion  = serviceVersion;  
        }

        public EmailConfiguration ReadEmailConfigurationFromConfigurationFile()
        {
            try
            {
                // A missing file is turned into an IOException inside the try block, so it goes
                // through the same log-and-rethrow path as a failure to read or parse the XML.
                if (File.Exists(EnvironmentExpandedServiceConfigurationFilePath))
                {
                    using (var reader = new StreamReader(EnvironmentExpandedServiceConfigurationFilePath))
                    {
                        var deserializer = new XmlSerializer(typeof(EmailConfiguration));
                        // The as cast yields null instead of throwing when the deserialized object
                        // is not an EmailConfiguration.
                        return deserializer.Deserialize(reader) as EmailConfiguration;
                    }
                }
                else
                {
                    throw new IOException("EmailConfiguration.xml not found.");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "There was a failure reading the e-mail service configuration file from '{configurationFilePath}'.",
                    EnvironmentExpandedServiceConfigurationFilePath ?? "Unknown Configuration File Path");
                // Rethrows the original exception with its stack trace after logging, so callers
                // still see and must handle the failure.
                throw;
            }
        }

        public double ReadOutgoingEmailServicePollingIntervalAsMilliseconds(EmailConfiguration emailConfiguration)
        {

            // Only a positive value is accepted; for example 5 minutes returns 5 * 60000 = 300000
            // milliseconds, while 0 or a negative value is logged and rejected with a plain
            // Exception.
            if (emailConfiguration.PollingIntervalMinutes.OutgoingInterval > 0)
            {
                return emailConfiguration.PollingIntervalMinutes.OutgoingInterval * _millisecondsInOneMinute;
            }

            _logger.LogError($"The PollingIntervalMinutes Outgoing attribute is not an acceptable value.");
            throw new Exception();
        }

        public IEnumerable<Site> RetrieveSiteInstancesConfiguredForOutgoingEmailProcessing(EmailConfiguration emailConfiguration)
        {
            var countOfOutgoingMessagesToProcessPerIteration = emailConfiguration.Sites.CountOfOutgoingMessagesToProcessPerIteration;

            // Copies each matching site into a new Site and substitutes the sites-wide count when
            // the site's own count is zero or less: with a global count of 50, a site set to 0
            // gets 50 and a site set to 20 keeps 20. ToList runs the query at once, so which sites
            // are in the returned list is fixed at the time of the call.
            return emailConfiguration.Sites.SiteSet.Where(site => site.IsOutgoingActive  && string.Compare(site.Version, _serviceVersion, StringComparison.InvariantCultureIgnoreCase) == 0)
                .Select(site => new Site
                            {
                                                ConfigurationFilePath = site.ConfigurationFilePath,
                                                ConnectionStringName = site.ConnectionStringName,
                                                CountOfOutgoingMessagesToProcessPerIterationForSite = site.CountOfOutgoingMessagesToProcessPerIterationForSite <= 0
                                                                                                                        ? countOfOutgoingMessagesToProcessPerIteration
                                                                                                                        : site.CountOfOutgoingMessagesToProcessPerIterationForSite,
                                                Version = site.Version,
                                                IsIncomingActive = site.IsIncomingActive,
                                                IsOutgoingActive = site.IsOutgoingActive,
                                                SiteProcessingMaxDegreeOfParallelism = site.SiteProcessingMaxDegreeOfParallelism,
                                                WebRootPath = site.WebRootPath,
                                                Name = site.Name,
                                            }
                                ).ToList();
        }
    }
}
