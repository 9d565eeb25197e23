/*
 * Holds one site's settings as read by XmlSerializer from a Site element. Every on/off flag is
 * kept as its raw attribute text and exposed through a bool view that parses that text. The
 * serializer builds the object first and then sets only the attributes it finds, so the
 * constructor's defaults survive for any attribute the element omits. Paths and the connection
 * string are derived on first read through SiteExtensionMethods and cached in private fields, so
 * later reads return the same value.
 */
using Obverel.Services.Email.Common.Interfaces;
using System;
using System.Xml.Serialization;

namespace Obverel.Services.Email.Common.Configuration
{
    [XmlRoot("Site", Namespace = "", IsNullable = false)]
    public class Site : ISite
    {
        /// <summary>
        /// Caches filled on first read by the matching properties below; null means not yet
        /// computed.
        /// </summary>
        private string _environmentExpandedConfigurationFilePath;
        private string _environmentExpandedAttachmentsFilePath;
        private string _connectionString;

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Version")]
        public string Version { get; set; }

        [XmlAttribute("IncomingActive")]
        public string IncomingActiveText { get; set; }

        [XmlIgnore]
        public bool? IsIncomingActive
        {
            // Missing or unparseable text gives null here rather than false, so callers can tell
            // an unset incoming flag from an explicit False. Setting null clears the text.
            get => TryParseBoolean(IncomingActiveText);
            set => IncomingActiveText = value?.ToString();
        }

        [XmlAttribute("OutgoingActive")]
        public string OutgoingActiveText { get; set; }

        [XmlIgnore]
        public bool IsOutgoingActive
        {
            // Text that bool.TryParse rejects, such as "yes" or an empty attribute, reads as
            // false. The setter writes "True" or "False", and the other flags below follow the
            // same pattern.
            get => TryParseBoolean(OutgoingActiveText) ?? false;
            set => OutgoingActiveText = value.ToString();
        }

        [XmlAttribute("WebRootPath")]
        public string WebRootPath { get; set; }

        [XmlAttribute("SiteProcessingMaxDegreeOfParallelism")]
        public int SiteProcessingMaxDegreeOfParallelism { get; set; }

        [XmlAttribute("CountOfOutgoingMessagesToProcessPerIterationForSite")]
        public int CountOfOutgoingMessagesToProcessPerIterationForSite { get; set; }

        [XmlAttribute("ConfigurationFilePath")]
        public string ConfigurationFilePath { get; set; }

        [XmlAttribute("ConnectionStringName")]
        public string ConnectionStringName { get; set; }

        [XmlAttribute("AdImportActive")]
        public string AdImportActiveText { get; set; }

        [XmlIgnore]
        public bool AdImportActive
        {
            get => TryParseBoolean(AdImportActiveText) ?? false;
            set => AdImportActiveText = value.ToString();
        }

        [XmlAttribute("ScheduledReportsActive")]
        public string ScheduledReportsActiveText { get; set; }

        [XmlIgnore]
        public bool ScheduledReportsActive
        {
            get => TryParseBoolean(ScheduledReportsActiveText) ?? false;
            set => ScheduledReportsActiveText = value.ToString();
        }

        [XmlAttribute("RecurringIssuesActive")]
        public string RecurringIssuesActiveText { get; set; }

        [XmlIgnore]
        public bool RecurringIssuesActive
        {
            get => TryParseBoolean(RecurringIssuesActiveText) ?? false;
            set => RecurringIssuesActiveText = value.ToString();
        }

        [XmlAttribute("AssetAuditActive")]
        public string AssetAuditActiveText { get; set; }

        [XmlIgnore]
        public bool AssetAuditActive
        {
            get => TryParseBoolean(AssetAuditActiveText) ?? false;
            set => AssetAuditActiveText = value.ToString();
        }

        [XmlAttribute("IssueEscalationActive")]
        public string IssueEscalationActiveText { get; set; }

        [XmlIgnore]
        public bool IssueEscalationActive
        {
            get => TryParseBoolean(IssueEscalationActiveText) ?? false;
            set => IssueEscalationActiveText = value.ToString();
        }

        [XmlAttribute("SLANotificationsActive")]
        public string SLANotificationsActiveText { get; set; }

        [XmlIgnore]
        public bool SLANotificationsActive
        {
            get => TryParseBoolean(SLANotificationsActiveText) ?? false;
            set => SLANotificationsActiveText = value.ToString();
        }

        /// <summary>
        /// Returns ConnectionStringName unchanged, so both keys always match.
        /// </summary>
        [XmlIgnore]
        public string SecureKeyConfigurationElementKeyName => ConnectionStringName;

        [XmlIgnore]
        public string EnvironmentExpandedConfigurationFilePath => _environmentExpandedConfigurationFilePath ??=
            ExtensionMethods.SiteExtensionMethods.GenerateEnvironmentExpandedConfigurationFilePath(this);

        [XmlIgnore]
        public string EnvironmentExpandedAttachmentsFolderPath => _environmentExpandedAttachmentsFilePath ??=
            ExtensionMethods.SiteExtensionMethods.GenerateEnvironmentExpandedAttachmentsFolderPath(this);

        [XmlIgnore]
        public string ConnectionString
        {
            // The setter replaces the cached value; assigning null makes the next read call
            // ReadConnectionString again.
            get => _connectionString ??= ExtensionMethods.SiteExtensionMethods.ReadConnectionString(this);
            set => _connectionString = value;
        }

        private static bool? TryParseBoolean(string value)
        {
            // bool.TryParse ignores case and surrounding whitespace, so " true " and "TRUE" both
            // give true, while null or "1" give null.
            return bool.TryParse(value, out var result) ? result : null;
        }

        public Site()
        {
            // These setters fill the Text properties. A Site built by XmlSerializer without an
            // OutgoingActive attribute therefore keeps the text "True" and stays active, while a
            // missing IncomingActive leaves its text null.
            IsIncomingActive = null;
            IsOutgoingActive = true;
            AdImportActive = true;
            AdImportActive = true;
            ScheduledReportsActive = true;
            RecurringIssuesActive = true;
            AssetAuditActive = true;
            IssueEscalationActive = true;
            SLANotificationsActive = true;
        }
    }
}
