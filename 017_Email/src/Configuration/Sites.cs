/*
 * Root of the site list read by XmlSerializer. It holds two global outgoing-processing limits plus
 * Site elements placed directly beneath it with no wrapper element, as the XmlElement on the list
 * sets.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obverel.Services.Email.Common.Configuration
{
    [XmlType("Sites")]
    public class Sites
    {
        [XmlAttribute("OutgoingMaxDegreeOfParallelism")]
        public int OutgoingMaxDegreeOfParallelism { get; set; }

        [XmlAttribute("CountOfOutgoingMessagesToProcessPerIteration")]
        public int CountOfOutgoingMessagesToProcessPerIteration { get; set; }

        [XmlElement("Site")]
        public List<Site> SiteSet { get; set; }
    }
}
