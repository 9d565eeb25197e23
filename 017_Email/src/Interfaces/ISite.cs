/*
 * Contract for one site's settings, implemented by Site. Each flag is paired with its raw text
 * member, and in Site both describe one stored value, so writing either changes what the other
 * returns.
 */
namespace Obverel.Services.Email.Common.Interfaces
{
    public interface ISite
    {
        string Name { get; set; }

        string Version { get; set; }

        /// <summary>
        /// Only the incoming flag is nullable, letting an unset value differ from false.
        /// </summary>
        bool? IsIncomingActive { get; set; }
        string IncomingActiveText { get; set; }

        bool IsOutgoingActive { get; set; }
        string OutgoingActiveText { get; set; }

        bool AdImportActive { get; set; }
        string AdImportActiveText { get; set; }

        bool ScheduledReportsActive { get; set; }
        string ScheduledReportsActiveText { get; set; }

        bool RecurringIssuesActive { get; set; }
        string RecurringIssuesActiveText { get; set; }

        bool AssetAuditActive { get; set; }
        string AssetAuditActiveText { get; set; }

        bool IssueEscalationActive { get; set; }
        string IssueEscalationActiveText { get; set; }

        bool SLANotificationsActive { get; set; }
        string SLANotificationsActiveText { get; set; }

        string WebRootPath { get; set; }
        int SiteProcessingMaxDegreeOfParallelism { get; set; }
        int CountOfOutgoingMessagesToProcessPerIterationForSite { get; set; }
        string ConfigurationFilePath { get; set; }
        string ConnectionStringName { get; set; }
        /// <summary>
        /// These three are read-only values derived from the members above; of the derived values,
        /// ConnectionString alone can also be set.
        /// </summary>
        string SecureKeyConfigurationElementKeyName { get; }
        string EnvironmentExpandedConfigurationFilePath { get; }
        string EnvironmentExpandedAttachmentsFolderPath { get; }

        string ConnectionString { get; set; }
    }
}
