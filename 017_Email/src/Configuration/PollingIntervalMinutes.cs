/*
 * Maps the PollingIntervalMinutes element; its Outgoing attribute fills OutgoingInterval, which
 * stays 0 when the attribute is absent.
 */
using System.Xml.Serialization;

namespace Obverel.Services.Email.Common.Configuration
{
    [XmlType("PollingIntervalMinutes")]
    public class PollingIntervalMinutes
    {
        [XmlAttribute("Outgoing")]
        public int OutgoingInterval { get; set; }
    }
}
