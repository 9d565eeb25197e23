/*
 * Maps the root EmailConfiguration XML element, which has no namespace, to an object through
 * XmlSerializer. Each of its four child elements of the same name fills one property, and an
 * element missing from the file leaves that property null.
 */
using System.Xml.Serialization;
using Obverel.Services.Email.Common.Interfaces;

namespace Obverel.Services.Email.Common.Configuration
{
    [XmlRoot("EmailConfiguration", Namespace = "", IsNullable = false)]
    public class EmailConfiguration : IEmailConfiguration
    {
        [XmlElement("IemProcessingTimeLimits")]
        public IemProcessingTimeLimits IemProcessingTimeLimits { get; set; }

        [XmlElement("Sites")]
        public Sites Sites { get; set; }

        [XmlElement("PollingIntervalMinutes")]
        public PollingIntervalMinutes PollingIntervalMinutes { get; set; }

        [XmlElement("MailboxProcessingTimeExceededNotificationSettings")]
        public MailboxProcessingTimeExceededNotificationSettings MailboxProcessingTimeExceededNotificationSettings { get; set; }
    }
}
