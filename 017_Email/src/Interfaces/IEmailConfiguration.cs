/*
 * Shape of the top-level email configuration: processing time limits, the site list, polling
 * intervals and settings for notifying when mailbox processing runs too long.
 */
using Obverel.Services.Email.Common.Configuration;

namespace Obverel.Services.Email.Common.Interfaces
{
    public interface IEmailConfiguration
    {
        IemProcessingTimeLimits IemProcessingTimeLimits { get; set; }
        Sites Sites { get; set; }
        PollingIntervalMinutes PollingIntervalMinutes { get; set; }
        MailboxProcessingTimeExceededNotificationSettings MailboxProcessingTimeExceededNotificationSettings { get; set; }
    }
}
